/*
 * Base for requests that carry a proof over their payload. It stamps the current UTC time and a
 * short hash of the payload's seal data, that time and a salt, and keeps both in public fields.
 * Subclasses such as BundleRequest pass a Sealable whose SealData supplies the string; changing
 * any of the three inputs changes the seal.
 */
using UnityEngine;
using System;

public class SecureRequest : JSONRequest
{
    // -----------------------------------------------------
    public SecureRequest(Sealable payload, string salt) 
        : this(payload.SealData(), salt)
    {
    }

    // -----------------------------------------------------
    public SecureRequest(string sealData, string salt)
    {
        // zulu is set first because the seal is computed over it.
        this.zulu = Zulu(DateTime.Now);
        this.seal = Seal(sealData, zulu, salt);
    }

    // -----------------------------------------------------
    // Convert into a standard Zulu DateTime.
    //
    public static string Zulu(DateTime date)
    {
        // Converts to UTC and formats as year-month-day, a literal T, then hours, minutes and
        // seconds with milliseconds and a trailing Z. The separators are quoted so culture
        // settings cannot change them.
        return date.ToUniversalTime().ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff'Z'");
    }

    // -----------------------------------------------------
    public static string Seal(string data, string zulu, string salt)
    {
        // explicit access to Toolkit's MD5Hash
        // service and server use lowercased MD5 hash..
        //
        return Toolkit.MD5Hash(data + "-" + zulu + "-" + salt).Substring(2, 8).ToLower();
    }

    public string zulu;

    public string seal;
}
