/*
 * Shows AdMob banner and interstitial ads through the Prime31 AdMob plugin from a single
 * controller instance. Start registers the test devices and requests an interstitial. Update shows
 * the start banner once after the delay and rebuilds the banner when the orientation changes. The
 * showing flags are set only by the Android manager events subscribed in OnEnable, so they follow
 * what the plugin reports rather than the show calls themselves.
 */
using UnityEngine;
using System; 
using System.Collections.Generic;
using Prime31;

public class AdMobController : Singelton<AdMobController>, DisplayableAd
{
	[Serializable]
	public class TestDevice {
		public string id;
		public string comment;
	}

	public string publisherId;

	public string androidAdUnitId;
	public string androidInterstitialUnitId;

	public string iosAdUnitId;
	public string iosInterstitialUnitId;

	public bool showBannerAtStart;
	public float delay;
	public AdMobLocation location = AdMobLocation.BottomCenter;
	public bool reloadOnOrientationChange;

	public TestDevice[] testDevices;

	private bool showingBanner;
	private bool showingInterstitial;
	private ScreenOrientation showAdOrientation;

	private void Start ()
	{
		if (GuardInstance ()) {			
			List<string> testDeviceIds = new List<string> ();
			foreach (TestDevice device in testDevices) {
				testDeviceIds.Add (device.id);
			}

			// Called before CacheInterstitial below, so the test device list is in place when the
			// first interstitial is requested.
			AdMob.setTestDevices (testDeviceIds.ToArray ());

			// An interstitial is requested when at least one platform has a unit id, and both ids
			// are passed to the plugin together.
			if (!String.IsNullOrEmpty (androidInterstitialUnitId) || !String.IsNullOrEmpty (iosInterstitialUnitId)) {
				CacheInterstitial ();
			}
		}
	}

	private void OnEnable ()
	{
		AdMobAndroidManager.receivedAdEvent += ReceivedAdEvent;
		AdMobAndroidManager.presentingScreenEvent += PresentingScreenEvent;
		AdMobAndroidManager.interstitialPresentingScreenEvent += InterstitialPresentingScreenEvent;
		AdMobAndroidManager.interstitialDismissingScreenEvent += InterstitialDismissingScreenEvent;
		AdMobAndroidManager.interstitialLeavingApplicationEvent += InterstitialLeavingApplicationEvent;
	}

	private void OnDisable ()
	{
		AdMobAndroidManager.receivedAdEvent -= ReceivedAdEvent;
		AdMobAndroidManager.presentingScreenEvent -= PresentingScreenEvent;
		AdMobAndroidManager.interstitialPresentingScreenEvent -= InterstitialPresentingScreenEvent;
		AdMobAndroidManager.interstitialDismissingScreenEvent -= InterstitialDismissingScreenEvent;
		AdMobAndroidManager.interstitialLeavingApplicationEvent -= InterstitialLeavingApplicationEvent;
	}

	private void ReceivedAdEvent (){
		Debug.Log( "ReceivedAdEvent" );
		// The banner counts as showing only once an ad has arrived, not when ShowBanner is called;
		// Update's start and orientation checks both read this flag.
		showingBanner = true;
	}

	private void PresentingScreenEvent (){
		Debug.Log( "PresentingScreenEvent" );
	}

	private void InterstitialPresentingScreenEvent (){
		Debug.Log( "InterstitialPresentingScreenEvent" );
		// Game audio stays paused while the interstitial is on screen, and either the dismiss or
		// the leave-application event resumes it.
		AudioListener.pause = true;
		showingInterstitial = true;
	}

	private void InterstitialDismissingScreenEvent (){
		Debug.Log( "InterstitialDismissingScreenEvent" );
		AudioListener.pause = false;
		showingInterstitial = false;
	}

	private void InterstitialLeavingApplicationEvent (){
		Debug.Log( "InterstitialLeavingApplicationEvent" );
		AudioListener.pause = false;
		showingInterstitial = false;
	}

	private void Update ()
	{
		// Runs once, because clearing showBannerAtStart stops it from repeating; with delay 3, the
		// banner is requested on the first frame after 3 seconds of play time.
		if (!showingBanner && showBannerAtStart && Time.time > delay) {
			showBannerAtStart = false;
			ShowBanner();
		}

		// With reloadOnOrientationChange, recreates the banner when the screen orientation differs
		// from the one at creation time; ShowBanner then records the new orientation, which stops
		// the loop.
		if (reloadOnOrientationChange && showingBanner && showAdOrientation != ScreenOrientation.Unknown && showAdOrientation != Screen.orientation) {
			HideBanner ();
			ShowBanner ();
		}
	}

	public bool IsShowingBanner ()
	{
		return showingBanner;
	}

	public bool IsShowingInterstitial ()
	{
		return showingInterstitial;
	}

	public void ShowBanner ()
	{
		Debug.Log("show AdMob");
		AdMob.createBanner(iosAdUnitId, androidAdUnitId, AdMobBanner.SmartBanner, location);
		// Recorded so that Update can tell when the screen orientation later differs from the one
		// this banner was created for.
		showAdOrientation = Screen.orientation;
	}

	public void HideBanner ()
	{
		Debug.Log("hide AdMob");
		AdMob.destroyBanner();
		showingBanner = false;
		// Also cancels a start banner that is still waiting for its delay, so a banner hidden
		// early stays hidden.
		showBannerAtStart = false;
	}

	public void CacheInterstitial ()
	{
		AdMob.requestInterstital( androidInterstitialUnitId, iosInterstitialUnitId );
	}

	public bool HasCachedInterstitial ()
	{
		return AdMob.isInterstitalReady ();
	}

	public void ShowInterstitial ()
	{
		// Shows whatever the plugin has cached; HasCachedInterstitial reports readiness
		// separately, and nothing here checks it first.
		AdMob.displayInterstital();
	}
}
