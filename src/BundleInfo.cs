/*
 * Holds the app's version strings and bundle identifiers, including a separate iPhone identifier,
 * as static read-only values.
 */
using UnityEngine;
	
public static class BundleInfo {
	public static readonly string version = "2.21";
	public static readonly string bundleVersion = "2.21";
	
	public static readonly string iPhoneBundleIdentifier = "com.example.thetalkingshell";
	public static readonly string bundleIdentifier = "com.example.thetalkingshell";
}
