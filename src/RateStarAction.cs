/*
 * Star toggle where every star with an index up to the shared rating shows as on.
 */
using UnityEngine;

public class RateStarAction : Tiny.UIToggleAction {

	public int starIndex;
	
	public static int rating = 3;
	
	void Update() {
		toggleState = starIndex <= rating;
	}
	
	void OnToggle() {
		rating = starIndex;
	}
}
