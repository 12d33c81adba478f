/*
 * Shows a modal message box built from the "Prefabs/MessageBox" resource. Show first works out
 * which buttons to use, then sets the texts and actions, hides unused buttons and shows the
 * dialog. Confirm and Cancel dispose the dialog first when dispose is set, and then run their
 * action.
 */
using Tiny;
using TMPro;
using UnityEngine;
public class MessageBoxController : MonoBehaviour {
	/// <summary>
	/// Static, so the setting applies to every box shown after a change.
	/// </summary>
	public static bool uppercaseButtons = true;
	public TextMeshPro titleTextMesh;
	public TextMeshPro messageTextMesh;
	public TextMeshPro confirmTextMesh;
	public TextMeshPro cancelTextMesh;

	UIDialog dialog {get {return GetComponent<UIDialog>();}}
	System.Action confirmAction;
	System.Action cancelAction;
	bool dispose;

	public string title {
		get {return titleTextMesh.text;}
		set {titleTextMesh.text = value;}
	}

	public string message {
		get {return messageTextMesh.text;}
		set {messageTextMesh.text = value;}
	}

	public string confirmButtonText {
		get {return confirmTextMesh.text;}
		// With uppercasing on, a null value throws.
		set {confirmTextMesh.text = uppercaseButtons ? value.ToUpper() : value;}
	}

	public string cancelButtonText {
		get {return cancelTextMesh.text;}
		set {cancelTextMesh.text = uppercaseButtons ? value.ToUpper() : value;}
	}

	public GameObject confirmButton {get {return confirmTextMesh.transform.parent.gameObject;}}
	public GameObject cancelButton {get {return cancelTextMesh.transform.parent.gameObject;}}

	public void Dispose() {
		dialog.Dispose();
	}

	public static MessageBoxController Show(string title, string message, 
		string confirmButton = null, string cancelButton = null,
		System.Action confirmAction = null, System.Action cancelAction = null, bool dispose = true) {

		// With no button texts, one "OK" confirm button is shown, and a cancelAction, if given,
		// runs from it.
		if (string.IsNullOrEmpty(confirmButton) && string.IsNullOrEmpty(cancelButton)) {
			confirmButton = "OK";
			if (cancelAction != null) confirmAction = cancelAction;
		}
		// A lone cancel button moves into the confirm slot: Show(t, m, null, "Close", a, b) shows
		// "Close" running b.
		if (string.IsNullOrEmpty(confirmButton) && !string.IsNullOrEmpty(cancelButton)) {
			confirmButton = cancelButton;
			if (cancelAction != null) confirmAction = cancelAction;
			cancelButton = null;
		}
		var prefab = Resources.Load<GameObject>("Prefabs/MessageBox");
		var messageBoxController = Instantiate(prefab).GetComponent<MessageBoxController>();
		messageBoxController.dispose = dispose;
		messageBoxController.title = title;
		messageBoxController.message = message;
		if (!string.IsNullOrEmpty(confirmButton)) {
			messageBoxController.confirmButtonText = confirmButton;
			messageBoxController.confirmAction = confirmAction;
		} else messageBoxController.confirmButton.SetActive(false);
		if (!string.IsNullOrEmpty(cancelButton)) {
			messageBoxController.cancelButtonText = cancelButton;
			messageBoxController.cancelAction = cancelAction;
		} else messageBoxController.cancelButton.SetActive(false);
		messageBoxController.dialog.Show();
		return messageBoxController;
	}

	public void Confirm() {
		if (dispose) Dispose();
		if (confirmAction != null) confirmAction();
	}

	public void Cancel() {
		if (dispose) Dispose();
		if (cancelAction != null) cancelAction();
	}
}
