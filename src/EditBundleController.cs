/*
 * Edits a bundle's answers. Assigning a bundle fills the items list and the title, and Save
 * rebuilds the bundle's answer list from the items and stores it. Rename hands the same bundle to
 * the create dialog in rename mode, and Delete removes the bundle after confirmation. Save and
 * delete both mark SettingsController dirty.
 */
using UnityEngine;
using TMPro;

public class EditBundleController : Singelton<EditBundleController> {
	
	public TextMeshPro title;
	
	private Bundle cachedBundle;
	
	public Bundle bundle {
		get {
			return cachedBundle;
		} set {
			cachedBundle = value;
			
			ItemsController.Instance.SetupItems(value.items);
			title.text = value.name;
		}
	}
	
	private Tiny.UIDialog dialog { get { return this.GetComponentInChildren<Tiny.UIDialog>(true); } }
	
	public void Show(Bundle bundle) {
		this.bundle = bundle;
		dialog.Show();
	}
	
	private void OnEnable() {
		Debug.Log ("edit " + bundle);
	}
	
	public void Save() {
		Analytics.Log ("saving " + ItemsController.Instance.itemCount + " items...");
		
		// The list is replaced, not merged, so items removed in the editor disappear and the order
		// follows the item views.
		bundle.items = new System.Collections.Generic.List<string>();
		
		foreach (var item in ItemsController.Instance.items) {
			bundle.items.Add (item.text);
		}
		
		BundleManager.SaveBundle(bundle);
		SettingsController.Instance.dirty = true;
	}
	
	public void Rename() {
		CreateBundleController.Instance.bundle = bundle;
		CreateBundleController.Instance.Show();
	}
	
	public void Delete() {
		MessageBoxController.Show(Localize.Text("DELETE_BUNDLE"), Localize.Text("DELETE_BUNDLE_MESSAGE"), Localize.Text("YES"), Localize.Text("NO"), () => {
			DeleteBundle();
		});
	}
	
	private void DeleteBundle() {
		Debug.Log ("deleting " + bundle);
		SettingsController.Instance.dirty = true;
		
		BundleManager.DeleteBundle(bundle);
		dialog.Dispose();
	}
}
