/*
 * Shows a news dialog at most once, once the pull count passes minPullCount. A per-newsKey flag in
 * PlayerPrefs records that it was presented. The flag is set even when the dialog is skipped
 * because shownIfNoPurchases is set and a purchase exists.
 */
using Tiny;
using UnityEngine;
public class NewsController : MonoBehaviour {
	public string newsKey;
	public bool shownIfNoPurchases;
	public int minPullCount = 100;

	UIDialog dialog {get {return GetComponent<UIDialog>();}}
	bool newsPresented {
		get {return PlayerPrefs.GetInt(Key.NewsPresented(newsKey), 0) != 0;}
		set {PlayerPrefs.SetInt(Key.NewsPresented(newsKey), value ? 1 : 0);}
	}

    /// <summary>
    /// Runs once at runtime start-up, looking up a NewsController and calling Show on it.
    /// </summary>
    [RuntimeInitializeOnLoadMethod] static void OnRuntimeMethodLoad() {
        Toolkit.FindObjectOfType<NewsController>(true).Show();
    }

    public void Show() {
        // The check is strict, so with minPullCount 100 the news first appears at 101 pulls.
        if (!newsPresented && FlapController.pullCount > minPullCount) {
            newsPresented = true;
            if (!shownIfNoPurchases || !PurchaseManager.didPurchaseSomething) dialog.Show();
        }
    }
}
