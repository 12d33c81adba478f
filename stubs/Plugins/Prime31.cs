// Stand-ins for Prime31's AdMob, Chartboost and IAP plug-ins: no ads are fetched and no store is
// reached. Ads load, show and close by themselves on the engine's frames; the store knows every
// product it is asked for and answers each purchase as not paid, unless a test's own call sets
// IAP.answerPaid.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
    /// <summary>
    /// Delivers the plug-ins' events on the engine's frames, after their delay in game time.
    /// </summary>
    public class PluginEvents : MonoBehaviour
    {
        static PluginEvents instance;
        readonly List<KeyValuePair<float, Action>> queue = new List<KeyValuePair<float, Action>>();

        internal static void Post(float delay, Action action)
        {
            if (instance == null)
            {
                var go = new GameObject("PluginEvents");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<PluginEvents>();
            }
            instance.queue.Add(new KeyValuePair<float, Action>(Time.time + delay, action));
        }

        void Update()
        {
            foreach (var item in queue.ToArray())
            {
                if (item.Key > Time.time) continue;
                queue.Remove(item);
                item.Value();
            }
        }
    }

    public enum AdMobBanner { SmartBanner }

    public enum AdMobLocation { BottomCenter }

    public static class AdMob
    {
        const float INTERSTITIAL_SECONDS = 2;
        static bool banner, interstitialReady;

        public static void setTestDevices(string[] testDevices)
        {
            Debug.Log("AdMob: test devices " + string.Join(",", testDevices));
        }

        public static void createBanner(string iosAdUnitId, string androidAdUnitId, AdMobBanner bannerType, AdMobLocation location)
        {
            Debug.Log("AdMob: banner " + bannerType + " at " + location + " for " + androidAdUnitId);
            banner = true;
            PluginEvents.Post(0, () => { if (banner) AdMobAndroidManager.Raise(AdMobAndroidManager.receivedAdEvent); });
        }

        public static void destroyBanner()
        {
            banner = false;
        }

        public static void requestInterstital(string androidInterstitialUnitId, string iosInterstitialUnitId)
        {
            PluginEvents.Post(0, () => interstitialReady = true);
        }

        public static bool isInterstitalReady()
        {
            return interstitialReady;
        }

        public static void displayInterstital()
        {
            if (!interstitialReady) return;
            interstitialReady = false;
            PluginEvents.Post(0, () => AdMobAndroidManager.Raise(AdMobAndroidManager.interstitialPresentingScreenEvent));
            PluginEvents.Post(INTERSTITIAL_SECONDS, () => AdMobAndroidManager.Raise(AdMobAndroidManager.interstitialDismissingScreenEvent));
        }
    }

    public static class AdMobAndroidManager
    {
        public static Action receivedAdEvent;
        public static Action presentingScreenEvent;
        public static Action interstitialPresentingScreenEvent;
        public static Action interstitialDismissingScreenEvent;
        public static Action interstitialLeavingApplicationEvent;

        internal static void Raise(Action handlers)
        {
            if (handlers != null) handlers();
        }
    }

    public static class Chartboost
    {
        const float INTERSTITIAL_SECONDS = 2;
        static readonly HashSet<string> cachedInterstitials = new HashSet<string>();
        static readonly HashSet<string> cachedMoreApps = new HashSet<string>();

        public static Action<string> didCacheInterstitialEvent;
        public static Action<string, string> didFinishInterstitialEvent;
        public static Action<string, string> didFailToCacheInterstitialEvent;
        public static Action<string, string> didFinishRewardedVideoEvent;
        public static Action<string, string> didFailToLoadRewardedVideoEvent;

        /// <summary>
        /// In this stub init only logs and ignores its other arguments, including
        /// shouldRequestInterstitialsInFirstSession, whereas the Chartboost plug-in starts its SDK
        /// here.
        /// </summary>
        public static void init(string androidAppId, string androidAppSignature, string iosAppId, string iosAppSignature, bool shouldRequestInterstitialsInFirstSession)
        {
            Debug.Log("Chartboost: init " + androidAppId);
        }

        public static void cacheInterstitial(string location)
        {
            PluginEvents.Post(0, () =>
            {
                cachedInterstitials.Add(location);
                if (didCacheInterstitialEvent != null) didCacheInterstitialEvent(location);
            });
        }

        public static bool hasCachedInterstitial(string location)
        {
            return cachedInterstitials.Contains(location);
        }

        /// <summary>
        /// Shows the cached interstitial, which closes by itself; without one the show fails.
        /// </summary>
        public static void showInterstitial(string location)
        {
            if (!cachedInterstitials.Remove(location))
            {
                PluginEvents.Post(0, () => { if (didFailToCacheInterstitialEvent != null) didFailToCacheInterstitialEvent(location, "no cached interstitial"); });
                return;
            }
            Debug.Log("Chartboost: interstitial shows at " + location);
            PluginEvents.Post(INTERSTITIAL_SECONDS, () => { if (didFinishInterstitialEvent != null) didFinishInterstitialEvent(location, null); });
        }

        public static void cacheMoreApps(string location)
        {
            PluginEvents.Post(0, () => cachedMoreApps.Add(location));
        }

        public static bool hasCachedMoreApps(string location)
        {
            return cachedMoreApps.Contains(location);
        }

        public static void showMoreApps(string location)
        {
            if (cachedMoreApps.Remove(location)) Debug.Log("Chartboost: more apps show at " + location);
        }
    }

    public class IAPProduct
    {
        public string productId;
        public string title;
        public string description;
        public string price;
        public string currencyCode;
    }

    public static class IAP
    {
        /// <summary>
        /// Only a test sets this, to have the store take the next purchases as paid.
        /// </summary>
        public static bool answerPaid;

        /// <summary>
        /// In this stub init only logs and ignores the key, whereas the plug-in's init connects to
        /// the store's billing service.
        /// </summary>
        public static void init(string androidPublicKey)
        {
            Debug.Log("IAP: init");
        }

        /// <summary>
        /// Every asked product is in the store; without network no product data comes.
        /// </summary>
        public static void requestProductData(string[] iosProductIdentifiers, string[] androidSkus, Action<List<IAPProduct>> completionHandler)
        {
            var products = new List<IAPProduct>();
            var online = Application.internetReachability != NetworkReachability.NotReachable;
            foreach (var sku in online ? androidSkus : new string[0])
            {
                // Every product gets the same listing here: its sku as title and a price of EUR
                // 0.99, whereas the plug-in returns the store's own title, description and price.
                products.Add(new IAPProduct { productId = sku, title = sku, description = "Store product " + sku, price = "EUR 0.99", currencyCode = "EUR" });
            }
            PluginEvents.Post(0, () => completionHandler(products));
        }

        public static void purchaseNonconsumableProduct(string productId, Action<bool, string> completionHandler)
        {
            var paid = answerPaid;
            PluginEvents.Post(0, () => completionHandler(paid, paid ? null : "purchase of " + productId + " not paid"));
        }
    }
}
