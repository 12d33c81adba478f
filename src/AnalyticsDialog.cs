/*
 * Reports one screen when the dialog starts and another when it receives OnDispose.
 */
using UnityEngine;

public class AnalyticsDialog : MonoBehaviour {
	
	public Analytics.Screen dialogScreen;
	public Analytics.Screen disposeScreen;

	void Start () {
		Analytics.LogScreen(dialogScreen);
	}
	
	void OnDispose() {
		Analytics.LogScreen(disposeScreen);
	}
}
