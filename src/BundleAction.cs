using UnityEngine;

public class BundleAction : Tiny.UIToggleAction {

	public string bundle;
	
	private MeshRenderer tooltip;
	
	void Start() {
		tooltip = GetComponentInChildren<MeshRenderer>();
		toggleState = BundleManager.IsBundleEnabled(bundle);
	}
	
	/// <summary>
	/// Re-read every frame so that the toggle and its tooltip show the bundle's saved state.
	/// </summary>
	void Update() {
		toggleState = BundleManager.IsBundleEnabled(bundle);
		
		if (tooltip != null) {
			tooltip.enabled = toggleState;
		}
	}
	
	/// <summary>
	/// toggleState already holds the new value here, so the bundle and tooltip follow it rather
	/// than flip it.
	/// </summary>
	void OnToggle() {
		if (toggleState) {
			BundleManager.EnableBundle(bundle);
		} else {
			BundleManager.DisableBundle(bundle);
		}
		
		if (tooltip != null) {
			tooltip.enabled = toggleState;
		}
	}
	
}
