/*
 * Language toggle shown as on, with its tooltip, only while its language matches
 * BundleManager.language; the check repeats each frame, so other toggles turn off when one is
 * chosen.
 */
using UnityEngine;

public class LanguageAction : Tiny.UIToggleAction {

	public Language language;
	
	private MeshRenderer tooltip;
	
	void Start() {
		tooltip = GetComponentInChildren<MeshRenderer>();
		toggleState = language.ToString() == BundleManager.language;
	}
	
	void Update() {
		toggleState = language.ToString() == BundleManager.language;
		
		if (tooltip != null) {
			tooltip.enabled = toggleState;
		}
	}
	
	void OnToggle() {
		BundleManager.language = language.ToString();
		Analytics.Log("switched to " + language);
	}
}
