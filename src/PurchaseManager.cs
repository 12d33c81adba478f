/*
 * Sells the custom bundle slots as in-app products, one product id per slot, bought in a fixed
 * order. The only state is the purchase count in PlayerPrefs: it selects the next product id, and
 * raising it hides the ad banner. In the editor, product lookup and purchase are simulated with
 * delayed callbacks. On devices they go through the IAP plugin, which Awake initialises with the
 * configured public key.
 */
using UnityEngine;
using Prime31;
using System;

// ----------------------------------------------------------------------
public class PurchaseManager : MonoBehaviour
{
    // ------------------------------------------------------------------
    private static readonly string[] CUSTOM_BUNDLE_PRODUCT_IDS = new string[] {
        "custom_bundle_0",
        "custom_bundle_1",
        "custom_bundle_2",
    };

    // ------------------------------------------------------------------
    public string androidPublicKey;

    // ------------------------------------------------------------------
    void Awake()
    {
        // Without a key the plugin is not initialised; only a warning is logged.
        if (string.IsNullOrEmpty(androidPublicKey))
        {
            Analytics.LogWarning("android public key not provided");
        }
        else
        {
            IAP.init(androidPublicKey);
        }
    }

    // ------------------------------------------------------------------
    // true if purchased something earlier
    //
    public static bool didPurchaseSomething { get { return purchasedCustomBundles > 0; } }

    // ------------------------------------------------------------------
    // number of purchased custom bundles
    //
    public static int purchasedCustomBundles
    {
        get { return PlayerPrefs.GetInt("purchasedBundles", 0); }
        set
        {
            // Every change is saved to disk immediately and hides the ad banner, so the first
            // purchase removes the banner.
            PlayerPrefs.SetInt("purchasedBundles", value);
            PlayerPrefs.Save();
            
            Singelton<AdMobController>.Instance.HideBanner();
        }
    }

    // ------------------------------------------------------------------
    // for testing purchases
    //
    public static void Reset()
    {
        // Writes the count directly and skips the save and the banner call made by the property
        // setter.
        PlayerPrefs.SetInt("purchasedBundles", 0);
    }

    // ------------------------------------------------------------------
    // the next product id left to buy
    //
    public static string nextCustomBundleProductId
    {
        get { 
            // Example: with one bundle bought this is custom_bundle_1; with three or more bought
            // it is null.
            return purchasedCustomBundles < CUSTOM_BUNDLE_PRODUCT_IDS.Length ? CUSTOM_BUNDLE_PRODUCT_IDS[purchasedCustomBundles] : null; 
        }
    }

    // ------------------------------------------------------------------
    // request product data for the next available custom bundle purchase
    //
    public static void RequestNextCustomBundleProduct(Action<Product> success, Action fail = null)
    {
        if (nextCustomBundleProductId != null)
        {
            var productId = nextCustomBundleProductId;
            var skus = new string[] { productId };

            // There is no store in the editor, so after 1.5 seconds a fixed product priced 1.99
            // EUR is returned, with a localised title and description.
            if (Application.isEditor)
            {
                Toolkit.InvokeDelayedAction(1.5f, () =>
                {
                    // mock product for the editor
                    success(new Product(nextCustomBundleProductId, Localize.Text("BUY_CUSTOM_TITLE"), Localize.Text("BUY_CUSTOM_DESCRIPTION"), "1.99", "EUR"));
                });
            }
            else
            {
                // On success the first returned product is used. A null or empty list calls fail
                // if one was given. Both outcomes are logged with the product id.
                IAP.requestProductData(skus, skus, products =>
                {
                    if (products != null && products.Count > 0)
                    {
                        success(new Product(products[0]));
                        Analytics.LogEvent("Purchase", "Product Success", productId);
                    }
                    else
                    {
                        if (fail != null)
                        {
                            fail();
                        }
                        Analytics.LogEvent("Purchase", "Product Fail", productId);
                    }
                });
            }
        }
        else
        {
            // When every product id has been sold, fail is called immediately.
            if (fail != null)
            {
                fail();
            }
            Analytics.LogWarning("out of product ids");
        }
    }

    // ------------------------------------------------------------------
    // purchase the next available custom bundle
    //
    public static void PurchaseCustomBundle(Action<bool, string> completion = null)
    {
        // Read once before the purchase starts, so the product bought and the product logged are
        // the same id.
        var productId = nextCustomBundleProductId;

        if (Application.isEditor)
        {
            // The editor mock always succeeds after half a second and passes a null error.
            Toolkit.InvokeDelayedAction(0.5f, () => { 
                
                // mock: deliver product
                purchasedCustomBundles++;

                if (completion != null)
                {
                    completion(true, null);
                }
            });
        } else
        {
            IAP.purchaseNonconsumableProduct(productId, ( success,  error) => {

                // Only a successful purchase raises the count, which also moves
                // nextCustomBundleProductId on to the following id.
                if (success)
                {
                    // deliver product
                    purchasedCustomBundles++;
                    Analytics.LogEvent("Purchase", "Purchase Success", productId);
                } 
                else
                {
                    Analytics.LogEvent("Purchase", "Purchase Fail", productId);
                }

                if (completion != null)
                {
                    // completion receives the plugin's success flag and error text unchanged.
                    completion(success, error);
                }
            });
        }
    }
    
    // ------------------------------------------------------------------
    public static void RestorePurchases()
    {
        Debug.LogWarning("Not implemented yet!");
    }
}
