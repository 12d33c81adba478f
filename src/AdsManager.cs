/*
 * Decides when to show a full-screen interstitial ad after a pick and tracks the ad until it
 * closes. OnPicked shows one only when nothing was purchased, the picked entry has a clip, no rate
 * dialog is pending and the stored pull count hits the configured slot. The ad is delayed until
 * the clip has played. A coroutine then follows the ad's showing state to log screens and cache
 * the next ad.
 */
using System.Collections;
using UnityEngine;
public class AdsManager : MonoBehaviour {
	public int adPopupPullCount;
	public int adPopupFirstImpression;

    void Start() {if (PurchaseManager.didPurchaseSomething) AdMobController.Instance.showBannerAtStart = false;}

	void OnPicked(Entry picked) {
        // Example: with adPopupPullCount 5 and adPopupFirstImpression 2, pulls 2, 7, 12 and so on
        // qualify; a zero adPopupPullCount makes the modulo throw.
        if (!PurchaseManager.didPurchaseSomething && picked != null && picked.clip != null && !RateManager.showRateDialog &&
			FlapController.pullCount % adPopupPullCount == adPopupFirstImpression) ShowInterstitial(picked.clip.length);
	}

	//---- interstitial

	void ShowInterstitial(float delay) {
		var displayableAd = Singelton<ChartboostController>.Instance;
		if (displayableAd.HasCachedInterstitial()) {
			// The delay is the clip length plus up to half a second, so the ad opens after the
			// picked clip has played.
			Toolkit.InvokeDelayedAction(Random.Range(delay, delay + 0.5F), () => {
				displayableAd.ShowInterstitial();
                StartCoroutine(WaitForInterstitial(displayableAd));
            });
		} else {
			// With no cached ad, this pick shows nothing; it only starts caching one for a later
			// pick.
			Analytics.LogWarning("no cached interstitial");
			displayableAd.CacheInterstitial();
            Analytics.LogEvent(Analytics.CATEGORY_ADS, Analytics.ACTION_ADS_CACHE_INTERSTITIAL);
		}
	}

	/// <summary>
	/// Polls once per frame, first until the ad reports showing and then until it stops; if it
	/// never reports showing, the coroutine keeps waiting.
	/// </summary>
	IEnumerator WaitForInterstitial(DisplayableAd displayableAd) {
		while (!displayableAd.IsShowingInterstitial()) yield return null;
		Analytics.LogScreen(Analytics.Screen.Interstitial);
		while (displayableAd.IsShowingInterstitial()) yield return null;
		Analytics.LogScreen(Analytics.Screen.Main);
		displayableAd.CacheInterstitial();
        Analytics.LogEvent(Analytics.CATEGORY_ADS, Analytics.ACTION_ADS_CACHE_INTERSTITIAL);
    }
}
