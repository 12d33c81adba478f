/*
 * Runs one dialog for both creating and renaming a custom bundle, where a null bundle means create
 * and a set one means rename. The bundle must be set before the dialog is shown, since OnEnable
 * picks the title, the button and the starting text from it. Disposing the dialog clears it back
 * to create mode.
 */
using UnityEngine;
using System;
using TMPro;

public class CreateBundleController : Singelton<CreateBundleController> {
	
	private const int MIN_LENGTH = 3;
	
	public Bundle bundle;
	
	public TextMeshPro createTitle;
	public TextMeshPro renameTitle;
	public Tiny.UIButton createButton;
	public Tiny.UIButton renameButton;
	
	private Tiny.UIDialog dialog { get { return GetComponent<Tiny.UIDialog>(); } }
	public Tiny.UITextField textField { get { return GetComponentInChildren<Tiny.UITextField>(); } }
	
	public void Show() {
		dialog.Show();
	}
	
	private void OnDispose() {
		bundle = null;
	}
	
	private void OnEnable() {
		textField.text = bundle != null ? bundle.name : string.Empty;
		
		var isCreate = bundle == null;
		createTitle.gameObject.SetActive (isCreate);
		createButton.gameObject.SetActive (isCreate);
		renameTitle.gameObject.SetActive (!isCreate);
		renameButton.gameObject.SetActive (!isCreate);
	}
	
	private bool Validate() {
		// The trimmed text is written back, so "ab " becomes "ab" and fails the three-character
		// minimum.
		textField.text = textField.text.Trim ();
		textField.errorText = string.Empty;

		if (textField.text.Length < MIN_LENGTH) {
			textField.errorText = Localize.Text("VALIDATE_NAME_TOO_SHORT");
			return false;
		}
		
		return true;
	}
	
	private void Create() {
		if (Validate()) {
			var newBundle = BundleManager.CreateCustom(textField.text);

			if (newBundle != null) {
				EditBundleController.Instance.Show(newBundle);
			} else {
				Analytics.LogWarning("couldn't create custom bundle");
			}
			
			// The dialog closes after any valid input, even when creation returned null.
			dialog.Dispose();
		}
	}
	
	private void Rename() {
		if (Validate()) {
			// Only the in-memory name and the edit dialog's title change here.
			bundle.name = textField.text;
			EditBundleController.Instance.title.text = bundle.name;
			dialog.Dispose();
		}
	}
}
