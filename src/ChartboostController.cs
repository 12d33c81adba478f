/*
 * Wraps the Prime31 Chartboost plugin for interstitials, rewarded video callbacks and the
 * more-apps page, from a single controller instance. Start initialises the plugin with the ids and
 * signatures for both platforms, then caches an interstitial. ShowInterstitial marks an
 * interstitial as showing and may pause audio. The finish and fail events subscribed in OnEnable
 * clear that flag and resume audio.
 */
using UnityEngine;
using Prime31;

public class ChartboostController : Singelton<ChartboostController>, DisplayableAd
{
	public string androidAppId;
	public string androidAppSignature;
	public string iosAppId;
	public string iosAppSignature;

	private bool showingInterstitial;

	private void Start ()
	{
		if (GuardInstance ()) {			
			Chartboost.init( androidAppId, androidAppSignature, iosAppId, iosAppSignature, true );
			CacheInterstitial ();
		}
	}

	private void OnEnable ()
	{
		Chartboost.didCacheInterstitialEvent += DidCacheInterstitialEvent;
		Chartboost.didFinishInterstitialEvent += DidFinishInterstitialEvent;
		Chartboost.didFailToCacheInterstitialEvent += DidFailToLoadInterstitialEvent;
		Chartboost.didFinishRewardedVideoEvent += DidFinishRewardVideoEvent;
		Chartboost.didFailToLoadRewardedVideoEvent += DidFailToLoadRewardVideoEvent;
	}

	private void OnDisable ()
	{
		Chartboost.didCacheInterstitialEvent -= DidCacheInterstitialEvent;
		Chartboost.didFinishInterstitialEvent -= DidFinishInterstitialEvent;
		Chartboost.didFailToCacheInterstitialEvent -= DidFailToLoadInterstitialEvent;
		Chartboost.didFinishRewardedVideoEvent -= DidFinishRewardVideoEvent;
		Chartboost.didFailToLoadRewardedVideoEvent -= DidFailToLoadRewardVideoEvent;
	}

	public bool IsShowingBanner ()
	{
		// No banner is shown through Chartboost here, so DisplayableAd callers always get false.
		return false;
	}

	public bool IsShowingInterstitial ()
	{
		return showingInterstitial;
	}

	private void DidCacheInterstitialEvent( string location )
	{
		// Only logs; whether an ad is cached is asked from the plugin through
		// HasCachedInterstitial.
		Debug.Log( "didCacheInterstitialEvent: " + location );
	}


	private void DidFinishInterstitialEvent( string param, string error )
	{
		Debug.Log( "didFinishInterstitialEvent: " + param );
		AudioListener.pause = false;
		showingInterstitial = false;
	}


	private void DidFailToLoadInterstitialEvent( string location, string error )
	{
		Debug.Log( "didFailToLoadInterstitialEvent: " + location );
		AudioListener.pause = false;
		showingInterstitial = false;
	}

	private void DidFinishRewardVideoEvent( string param, string error )
	{
		Debug.Log( "DidFinishRewardVideoEvent: " + param );
		AudioListener.pause = false;
		showingInterstitial = false;
	}

	private void DidFailToLoadRewardVideoEvent( string location, string error )
	{
		Debug.Log( "DidFailToLoadRewardVideoEvent: " + location );
		AudioListener.pause = false;
		showingInterstitial = false;
	}

	public void CacheInterstitial ()
	{
		// Uses the same location string as the check and show calls, so the ad cached here is the
		// one those calls look for.
		Chartboost.cacheInterstitial( "None" );
	}

	public bool HasCachedInterstitial ()
	{
		return Chartboost.hasCachedInterstitial( "None" );
	}

	public void ShowInterstitial ()
	{
		// Audio is paused only when an ad is cached and therefore expected to appear. The showing
		// flag is set either way, and a finish or fail event clears it again.
		AudioListener.pause = HasCachedInterstitial ();
		Chartboost.showInterstitial( "None" );
		showingInterstitial = true;
	}

	public bool HasCachedMoreAppsPage ()
	{
		return Chartboost.hasCachedMoreApps( "None" );
	}

	public void CacheMoreAppsPage ()
	{
		Chartboost.cacheMoreApps( "None" );
	}

	public void ShowMoreAppsPage ()
	{
		Chartboost.showMoreApps( "None" );
	}
}
