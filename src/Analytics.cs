/*
 * Wraps Unity console logging and a GoogleAnalyticsV4 tracker behind static calls, using fixed
 * category and action strings so events group the same way wherever they come from. Every method
 * checks the lazily found tracker first. When it is missing, screens, events, logs and exceptions
 * still reach the Unity console, while timings and session calls do nothing.
 */
using UnityEngine;

public static class Analytics {

	/// <summary>
	/// Members are sent as text through ToString, so renaming one changes the reported screen name.
	/// </summary>
	public enum Screen {
		Main,
		Settings,
		Interstitial,
		Banner,
		Rate,
		News,
		CreateBundle,
		EditBundle,
		EditAnswer
	}

	public const string CATEGORY_APP = "App";
	public const string CATEGORY_TALKING = "Talking";
	public const string CATEGORY_ADS = "Ads";
	public const string CATEGORY_BM = "Bundle Manager";
	public const string CATEGORY_IAP = "Purchase";
	
	public const string ACTION_APP_FPS = "FPS";
	public const string ACTION_APP_PULL_COUNT = "Pull Count";
	public const string ACTION_APP_LOG = "Log";
	public const string ACTION_APP_WARN = "Warn";
	public const string ACTION_APP_ERROR = "Error";
	public const string ACTION_APP_ALERT = "Alert";
	public const string ACTION_APP_RATE = "Rate";

	public const string ACTION_TALKING_FALLBACK = "Fallback";
	public const string ACTION_TALKING_TEXT = "Text";

	public const string ACTION_ADS_CACHE_MORE_APPS = "Cache More Apps";
	public const string ACTION_ADS_SHOW_BANNER = "Show Banner";
	public const string ACTION_ADS_CACHE_INTERSTITIAL = "Cache Interstitial";
	
	public const string ACTION_IAP_PRODUCT_SUCCESS = "Product Success";
	public const string ACTION_IAP_PRODUCT_FAIL = "Product Fail";
	public const string ACTION_IAP_PURCHASE_SUCCESS = "Purchase Success";
	public const string ACTION_IAP_PURCHASE_FAIL = "Purchase Fail";
	
	public const string ACTION_BM_PERSISTENT_DATA_PATH = "Persistent Data Path";
	public const string ACTION_BM_DOWNLOAD_DEFAULT_CLIP = "Download Default Clip";
	public const string ACTION_BM_DOWNLOAD_CUSTOM_CLIP = "Download Custom Clip";
	public const string ACTION_BM_DOWNLOAD_BUNDLE_UPDATE = "Download Bundle Update";

	private static GoogleAnalyticsV4 _googleAnalytics;
	
	/// <summary>
	/// The tracker is searched for only while playing outside the editor, so in the editor it stays
	/// null and nothing is sent. A failed search is repeated on each access until a tracker is
	/// found; after that the stored one is reused.
	/// </summary>
	private static GoogleAnalyticsV4 googleAnalytics {
		get {
			if (_googleAnalytics == null && Application.isPlaying && !Application.isEditor) {
				_googleAnalytics = Toolkit.FindObjectOfType<GoogleAnalyticsV4>(true);
			}
			
			return _googleAnalytics;
		}
	}
	
	public static void StartSession() {
		if (googleAnalytics != null) {
			googleAnalytics.StartSession ();
		}
	}

	public static void StopSession() {
		if (googleAnalytics != null) {
			googleAnalytics.StopSession ();
		}
	}

	public static void LogScreen(Screen screen) {
		Debug.Log ("Screen: " + screen.ToString ());

		if (googleAnalytics != null) {
			googleAnalytics.LogScreen (screen.ToString ());
		}
	}

	/// <summary>
	/// Label and value pass straight to the tracker; the console line reads category/action: label,
	/// e.g. "Talking/Fallback: " when no label is given.
	/// </summary>
	public static void LogEvent(string category, string action, string label = null, long value = 0) {
		Debug.Log (category + "/" + action + ": " + label);

		if (googleAnalytics != null) {
			googleAnalytics.LogEvent (category, action, label, value);
		}
	}
	
	/// <summary>
	/// Timings go to the tracker only and are never written to the console.
	/// </summary>
	public static void LogTime(string category, long interval, string name = null, string label = null) {
		if (googleAnalytics != null) {
			googleAnalytics.LogTiming(category, interval, name, label);
		}
	}
	
	public static void Log(string message) {
		Debug.Log (message);

		if (googleAnalytics != null) {
			googleAnalytics.LogEvent (CATEGORY_APP, ACTION_APP_LOG, message);
		}
	}

	public static void LogWarning(string warning) {
		Debug.LogWarning (warning);

		if (googleAnalytics != null) {
			googleAnalytics.LogEvent (CATEGORY_APP, ACTION_APP_WARN, warning);
		}
	}

	/// <summary>
	/// The description and exception reach the tracker as an exception hit carrying the fatal flag
	/// and also as an App/Error event, after both are written to the console.
	/// </summary>
	public static void LogException(System.Exception ex, string description, bool fatal = false) {
		Debug.LogError (description);
		Debug.LogException (ex);

		if (googleAnalytics != null) {
			googleAnalytics.LogException (description + "; " + ex, fatal);
		}

		if (googleAnalytics != null) {
			googleAnalytics.LogEvent (CATEGORY_APP, ACTION_APP_ERROR, description + "; " + ex);
		}
	}
}
