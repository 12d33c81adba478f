/*
 * Shows a message box through MessageBoxController and logs it as an app alert event, but drops a
 * call that matches the immediately preceding alert.
 */
using UnityEngine;

public static class AlertHelper {
	
	private static string lastAlertHash;
	
	public static void ShowAlert(string title, string message, string confirmButton = null, string cancelButton = null, System.Action confirmAction = null, System.Action cancelAction = null) {
		// Actions are not part of the key, and null labels join as empty text, so a null and an
		// empty button give the same key.
		var alertHash = title + "-" + message + "-" + confirmButton + "-" + cancelButton;
		
		// Only the last key is kept, so an earlier alert can show again once a different one has
		// appeared in between.
		if (alertHash == lastAlertHash) {
			return;
		}
		
		lastAlertHash = alertHash;
		
		Analytics.LogEvent(Analytics.CATEGORY_APP, Analytics.ACTION_APP_ALERT, title + "; " + message + " (" + confirmButton + "|" + cancelButton + ")");
		MessageBoxController.Show(title, message, confirmButton, cancelButton, confirmAction, cancelAction);
	}
}
