/*
 * Mute toggle for the attached AudioSource, stored in PlayerPrefs under Key.MUTE, where 1 means
 * muted and a missing key means not muted.
 */
using UnityEngine;

public class MuteAction : Tiny.UIToggleAction {
	
	void Start() {
		var muted = PlayerPrefs.GetInt(Key.MUTE) == 1;
		toggleState = !muted;
		
		if (muted) {
			GetComponent<AudioSource>().Stop();
		}
	}
	
	void OnToggle() {
		if (!toggleState) {
			GetComponent<AudioSource>().Stop();
			Analytics.Log("Mute");
		} else {
			GetComponent<AudioSource>().Play();
			Analytics.Log("Unmute");
		}
		
		// The saved value follows whether the source actually plays after the toggle.
		PlayerPrefs.SetInt(Key.MUTE, GetComponent<AudioSource>().isPlaying ? 0 : 1);
	}
}
