/*
 * Represents one custom bundle row: its id lives in the child BundleAction, its name in the child
 * TextMeshPro tooltip, and its edit button shows only while the bundle's toggle is on. Edit loads
 * the bundle by id and opens it in the edit dialog.
 */
using UnityEngine;
using TMPro;

public class CustomBundleController : MonoBehaviour {
	
	private BundleAction bundleAction { get { return this.GetComponentInChildren<BundleAction>(true); } }
	
	private TextMeshPro tooltip { get { return GetComponentInChildren<TextMeshPro>(); } }
	
	private GameObject editButton { get { return this.GetComponentInChildren<Tiny.UIBroadcastAction>(true).gameObject; } }
	
	public string bundleId {
		get {
			return bundleAction.bundle;
		} set {
			bundleAction.bundle = value;
		}
	}
	
	public string tooltipText {
		get {
			return tooltip.text;
		} set {
			tooltip.text = value;
		}
	}
	
	void Edit() {
		EditBundleController.Instance.Show(BundleManager.LoadBundle(bundleId));
	}
	
	void Update() {
		editButton.SetActive (bundleAction.toggleState);
	}
}
