using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using Tiny;

/// <summary>
/// Static client for the backend: every request goes to the current base URL and moves down the
/// BASE_URLS list when a request fails while the device is online.
/// </summary>
public class ServiceClient
{
	// puzzle pieces that need to fit together
	private const string SALT = "YOUR_SALT_HERE";

	private const int ERROR_CODE_REQUEST_FAILED = 1;
	private const int ERROR_CODE_OFFLINE = 2;

	#region base urls
	private const string BASE_URL_DEBUG = "http://debug.service.example:8084/MagicShellServer/";		// only for debug purposes!
	private const string BASE_URL_BALANCED = "https://balanced.service.example/MagicShellServer/";
	private const string BASE_URL_FAILOVER_1 = "https://failover1.service.example/MagicShellServer/";
	private const string BASE_URL_FAILOVER_2 = "https://failover2.service.example/MagicShellServer/";
	// IMPORTANT: ADD NEW CENTRAL URLS AT THE END OF BASE_URL_FAILOVER_2 -> "..., BASE_URL_FAILOVER_2, NEW_URL"
	private static readonly string[]BASE_URLS = { BASE_URL_BALANCED, BASE_URL_FAILOVER_1, BASE_URL_FAILOVER_2 };
	/// <summary>
	/// Shared by all requests; it stays on the last URL that was switched to until the list is
	/// exhausted, then resets to 0.
	/// </summary>
	private static int urlIndex = 0;

	static ServiceClient ()
	{
		Environment.SetEnvironmentVariable ("MONO_REFLECTION_SERIALIZER", "yes");
	}

	public static bool online
	{
		// The editor always counts as online, so request errors there go down the failover path
		// and never get the offline alert.
		get { return Application.isEditor || Application.internetReachability != NetworkReachability.NotReachable; }
	}

	public static string GetSpeechRequestURL (string text, string language, string codec, bool custom)
	{
		string zulu = SecureRequest.Zulu (DateTime.Now);
		// The seal covers text, language, codec and the yes/no custom flag joined by ':', so
		// changing any query value below without changing this string breaks the signature.
		string raw = Toolkit.Base64Encode (text + ":" + language + ":" + codec + ":" + (custom ? "yes" : "no"));
		string seal = SecureRequest.Seal (raw, zulu, SALT); // security stuff

		StringBuilder sb = new StringBuilder ();
		sb.Append (baseURL).Append ("tts");
		sb.Append ("?text=").Append (WWW.EscapeURL (text));
		sb.Append ("&lang=").Append (WWW.EscapeURL (language));
		sb.Append ("&seal=").Append (WWW.EscapeURL (seal));
		sb.Append ("&zulu=").Append (WWW.EscapeURL (zulu));
		if (custom)
		{
			sb.Append ("&custom=").Append (WWW.EscapeURL ("yes"));
		}
		sb.Append ("&codec=").Append (WWW.EscapeURL (codec));
		return sb.ToString ();
	}

	public static string baseURL
	{
		get{ return BASE_URLS[urlIndex]; }
	}

	/// <summary>
	/// Returns true after moving to the next URL; at the last URL it wraps to index 0 and returns
	/// false, so a full round of failures ends in one error result.
	/// </summary>
	public static bool NextBaseURL ()
	{
		if (urlIndex < BASE_URLS.Length - 1) {
			++urlIndex;
			Analytics.LogWarning ("switched base url --> " + baseURL);
			return true;
		}

		urlIndex = 0;
		return false;
	}
	#endregion

	// construction of standard data like locale etc.
	private static ClientAttributes cachedClientAttributes;

	public static ClientAttributes clientAttributes
	{
		get
		{
			if (cachedClientAttributes == null) {
				cachedClientAttributes = new ClientAttributes ();
				cachedClientAttributes.locale = Localize.GetLanguageCode (Localize.DetectLanguage ());
				cachedClientAttributes.deviceId = SystemInfo.deviceUniqueIdentifier;
				cachedClientAttributes.bundleVersion = BundleInfo.version;
				cachedClientAttributes.bundleId = Application.bundleIdentifier;
			}

			return cachedClientAttributes;
		}
	}

	// Basic service access methods

	private static WWW CreateRequest (String baseURL, String service, JSONRequest request)
	{
		try {		            
			if (request.attributes == null) {
				request.attributes = clientAttributes;
			}

			String jsonRequest = Tiny.Json.Encode (request);
			String url = baseURL + service;

			byte[] bytes = System.Text.Encoding.UTF8.GetBytes (jsonRequest);

			Dictionary<string, string> headers = new Dictionary<string, string>();
			headers ["Content-Type"] = "text/json";

			return new WWW (url, bytes, headers);
		} catch(Exception e) {
			AlertHelper.ShowAlert (Localize.Text ("ERROR"), "Couldn't create request: " + e);
		}

		return null;
	}

	private static System.Collections.IEnumerator _ExecuteRequest<T> (String service, JSONRequest request, Action<JSONResult<T>> result, bool handleAlerts)
	{
		// Captured before the request so that if another request switched the URL meanwhile (url
		// != baseURL), this one retries on the new URL without advancing again.
		String url = baseURL;
		WWW www = CreateRequest (url, service, request);
		yield return www;

		// In the editor the yield on WWW can resume early, and the blocking variant does not wait on
		// it at all, so this waits until the download is really done.
		while (!www.isDone) {
			yield return null;
		}

		// Fallback result: it is kept if decoding yields null.
		JSONResult<T> jsonResult = new JSONResult<T> (default(T), new JSONAlert (true, Localize.Text ("ERROR"), Localize.Text ("ERROR_REQUEST")), ERROR_CODE_REQUEST_FAILED);

		if (www.error != null) {
			Debug.LogError ("request error: " + www.error + " (" + url + ")");

			if (!online) {
				jsonResult = new JSONResult<T> (default(T), new JSONAlert (true, Localize.Text ("ERROR_CONNECTION"), Localize.Text ("ERROR_TEST_CONNECTION")), ERROR_CODE_OFFLINE);
				Analytics.LogWarning ("offline");
			} else if (url != baseURL || NextBaseURL ()) {	// jump to next service url
				// The retry takes over the callback, so this attempt must end without calling
				// result, or the caller would get two results. It runs inside this coroutine, so
				// the blocking variant drives it too.
				var retry = _ExecuteRequest<T> (service, request, result, handleAlerts);
				while (retry.MoveNext ()) yield return retry.Current;
				yield break;	// do not call result!!
			} else {
				Analytics.LogWarning ("request failed: " + url);
				jsonResult = new JSONResult<T> (default(T), new JSONAlert (true, Localize.Text ("ERROR"), Localize.Text ("ERROR_REQUEST") + ":\n" + www.error), ERROR_CODE_REQUEST_FAILED);
			}
		} else {
			String json = www.text;
			jsonResult = Tiny.Json.Decode<JSONResult<T>> (json) ?? jsonResult;
		}

		try {
			if (result != null && jsonResult != null) {
				result (jsonResult);
			}

			// client side alert handling
			if (handleAlerts && jsonResult.alert != null && jsonResult.alert.show) {
				AlertHelper.ShowAlert (jsonResult.alert.title, jsonResult.alert.message, jsonResult.alert.confirmButton, jsonResult.alert.cancelButton);
			}
		} catch (Exception e) {
			Analytics.LogException (e, "couldn't execute request", false);
		}
	}

	public static void ExecuteRequest<T> (String service, JSONRequest request, Action<JSONResult<T>> result, bool handleAlerts)
	{
		Toolkit.StartCoroutine (_ExecuteRequest<T> (service, request, result, handleAlerts));
	}

	/// <summary>
	/// Blocking variant: drives the coroutine by hand, retries included, until the callback fires.
	/// </summary>
	public static JSONResult<T> ExecuteRequest<T> (String service, JSONRequest request, bool handleAlerts)
	{
		JSONResult<T> asyncResult = null;

		var iterator = _ExecuteRequest<T> (service, request, (JSONResult<T> result) => { asyncResult = result; }, handleAlerts);
		while (asyncResult == null) {
			iterator.MoveNext ();
		}

		return asyncResult;
	}

	public static void GetBundle(String bundleId, String bundleLanguage, Action<JSONResult<Bundle>> result)
	{
		ExecuteRequest<Bundle> ("GetBundle", new BundleRequest(new Bundle(bundleId, bundleLanguage), SALT), result, false);
	}

	public static JSONResult<Bundle> GetBundle(String bundleId, String bundleLanguage)
	{
		return ExecuteRequest<Bundle> ("GetBundle", new BundleRequest(new Bundle(bundleId, bundleLanguage), SALT), false); 
	}
}
