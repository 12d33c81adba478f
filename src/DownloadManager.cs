/*
 * Fetches textures by URL with Unity's WWW in a coroutine run through Toolkit, and keeps the
 * results in a cache limited by size and age. CachedTexture is meant for callers that poll: it
 * returns a cached texture at once, or starts a download and returns null, and a later call finds
 * the texture once the download has stored it. downloadQueue holds the URLs in flight so that
 * repeated polls don't start duplicate requests.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;

public static class DownloadManager
{
    const int TEXTURE_CACHE_MAX_ITEMS = 100;
    /// <summary>
    /// Expressed in seconds for ManagedCache, so one hour becomes 3600.
    /// </summary>
    static readonly double TEXTURE_CACHE_TTL = TimeSpan.FromHours(1).TotalSeconds;

    static ManagedCache<Texture2D> textureCache = new ManagedCache<Texture2D>(TEXTURE_CACHE_MAX_ITEMS, TEXTURE_CACHE_TTL, CleanupStrategy.CLEANUP_BY_REMAINING_TTL);
    static List<string> downloadQueue = new List<string>();

    private static IEnumerator _DownloadTexture(string url, Action<Texture2D> completion)
    {
        // A URL already in flight ends the coroutine without calling completion, so that caller
        // gets nothing and must ask again later.
        if (!downloadQueue.Contains(url))
        {
            Debug.Log("downloading: " + url);
            downloadQueue.Add(url);
            WWW www = new WWW(url);
            yield return www;
            downloadQueue.Remove(url);
            if (www.error != null)
            {
                Debug.LogWarning(www.error);
            }
            if (completion != null && www.error == null)
            {
                // Called only on success, so a failed URL is downloaded again on the next call.
                completion(www.texture);
            }
            www.Dispose();
        }
    }

    public static void DownloadTexture(string url, Action<Texture2D> completion)
    {
        Toolkit.StartCoroutine(_DownloadTexture(url, completion));
    }

    public static void AddCachedTexture(string url, Texture2D texture)
    {
        textureCache[url] = texture;
    }

    public static Texture2D CachedTexture(string url)
    {
        if (string.IsNullOrEmpty(url))
            return null;
        
        if (textureCache.ContainsKey(url))
        {
            return textureCache[url];
        }
        else
        {
            // The callback fills the cache, so the null returned now turns into a texture on a
            // later call for the same URL.
            DownloadTexture(url, delegate(Texture2D texture)
            {
                AddCachedTexture(url, texture);
            });
            return null;
        }
    }
}
