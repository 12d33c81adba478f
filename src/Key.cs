/*
 * Builds PlayerPrefs key names. Bundle keys join the id and the lower-cased language with "_", so
 * "x" and "EN" give "x_en". Update and news keys add a suffix to private prefixes in the same way.
 */
using System.Text;
public static class Key {
	public const string LANGUAGE = "language";
	public const string MUTE = "mute";
	public const string DISABLED_BUNDLES = "disabledBundles";
	public const string PULL_COUNT = "pullCount";
	public const string RATED = "rated";
	public const string PURCHASED_BUNDLES = "purchasedBundles";
	const string LAST_BUNDLE_UPDATE = "bundleUpdated";
	const string NEWS = "news";

	public static string Bundle(Bundle bundle) {
		return Bundle(bundle.id, bundle.language);
	}

	public static string Bundle(string id, string languageCode) {
		var b = new StringBuilder();
		b.Append(id);
		b.Append("_");
		// Lower-casing maps language codes that differ only in case to one key; a null code
		// throws.
		b.Append(languageCode.ToLower());
		return b.ToString();
	}

	public static string LastBundleUpdate(string languageCode) {
		return LAST_BUNDLE_UPDATE + "_" + languageCode.ToLower();
	}

	public static string NewsPresented(string newsKey) {
		return NEWS + "_" + newsKey;
	}
}
