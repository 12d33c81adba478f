/*
 * Enlarges the attached ScreenLayout's vertical units while an AdMob banner shows, adding the
 * landscape or portrait banner height, and restores the original units otherwise.
 */
using UnityEngine;

public class ButtonBarController : MonoBehaviour {

	public float landscapeBannerHeight;
	public float portraitBannerHeight;
	
	private ScreenLayout screenLayout;
	private float verticalUnits;
	
	private bool lastShow;
	
	void Start() {
		screenLayout = gameObject.GetComponent<ScreenLayout>();
		// Units read at start are the base each later frame adds the banner height to, so repeated
		// frames do not compound it.
		verticalUnits = screenLayout.verticalUnits;
	}

	void Update () {
		if (AdMobController.Instance.IsShowingBanner()) {
			var landscape = Screen.orientation == ScreenOrientation.LandscapeLeft
				|| Screen.orientation == ScreenOrientation.LandscapeRight
				|| Screen.orientation == ScreenOrientation.Landscape;
			
			screenLayout.verticalUnits = verticalUnits + (landscape ? landscapeBannerHeight : portraitBannerHeight);
			
			// On the frame the banner appears, logs the Banner screen and event, then reports the
			// Main screen again one second later.
			if (!lastShow) {
				Analytics.LogScreen(Analytics.Screen.Banner);
				Analytics.LogEvent(Analytics.CATEGORY_ADS, Analytics.ACTION_ADS_SHOW_BANNER);

				Toolkit.InvokeDelayedAction(1f, () => { 
					Analytics.LogScreen(Analytics.Screen.Main);
				});
			}
		} else {
			screenLayout.verticalUnits = verticalUnits;
		}
		
		lastShow = AdMobController.Instance.IsShowingBanner();
	}
}
