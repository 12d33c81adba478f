/*
 * When the settings dialog is disposed, compares the stored language and disabled-bundles values
 * with BundleManager's current ones. On any difference, or if dirty was set from outside, it
 * reloads the bundles, stores the new values and saves PlayerPrefs.
 */
using UnityEngine;
public class SettingsController : Singelton<SettingsController> {
	/// <summary>
	/// Others can set dirty to force a reload, but only this class reads it.
	/// </summary>
	public bool dirty {private get; set;}

	string language {
		get {return PlayerPrefs.GetString(Key.LANGUAGE);}
		set {PlayerPrefs.SetString(Key.LANGUAGE, value);}
	}

	string disabledBundles {
		get {return PlayerPrefs.GetString(Key.DISABLED_BUNDLES);}
		set {PlayerPrefs.SetString(Key.DISABLED_BUNDLES, value);}
	}

	void OnDispose() {
		MonoBehaviour.print("dispose");
		// With nothing stored yet, GetString returns an empty string, so the first dispose reloads
		// unless BundleManager's values are empty too.
		if (language != BundleManager.language) dirty = true;
		if (disabledBundles != BundleManager.DisabledBundlesString) dirty = true;
		if (dirty) {
			dirty = false;
            BundleManager.LoadBundles();
			language = BundleManager.language;
			disabledBundles = BundleManager.DisabledBundlesString;
			PlayerPrefs.Save();
		}
	}
}
