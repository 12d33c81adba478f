/*
 * Edits one answer's text: on enable the item's text is copied into the field through
 * Toolkit.InvokeDelayedAction, and Save writes the field back, so item must be set before the
 * dialog is enabled.
 */
using UnityEngine;

public class EditAnswerController : Singelton<EditAnswerController> {
	
	public ItemController item { get; set; }
	
	public Tiny.UIDialog dialog { get { return GetComponent<Tiny.UIDialog>(); } }
	public Tiny.UITextField textField { get { return this.GetComponentInChildren<Tiny.UITextField>(true); } }
	
	private void OnEnable() {
		Toolkit.InvokeDelayedAction(() => {
			textField.text = item.text;
		});
	}
	
	public void Save() {
		item.text = textField.text;
	}
}
