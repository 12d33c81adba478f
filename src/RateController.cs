using Tiny;
using UnityEngine;
public class RateController : Singelton<RateController> {
	public string iosRateURL;

	UIDialog dialog {get {return GetComponent<UIDialog>();}}

	public void Show() {
		dialog.Show();
	}

	void Awake() {
	}

	/// <summary>
	/// Every rating is logged, and the player counts as rated; only 5 stars opens the store page.
	/// </summary>
	void Rate() {
        Analytics.LogEvent(Analytics.CATEGORY_APP, Analytics.ACTION_APP_RATE, "" + RateStarAction.rating);
        RateManager.rated = true;
		if (RateStarAction.rating == 5) {
			var url = Application.platform == RuntimePlatform.IPhonePlayer ? iosRateURL : "market://details?id=" + BundleInfo.bundleIdentifier;
			Analytics.Log("open: " + url);
			Application.OpenURL(url);
		}
	}
}
