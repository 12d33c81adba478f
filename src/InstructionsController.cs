/*
 * Removes the on-screen instructions. Any child TextBlender fades out and the object is destroyed
 * one second later, so the fade can play first.
 */
using Tiny;
using UnityEngine;
public class InstructionsController : Singelton<InstructionsController> {

	TextBlender textBlender {get {return GetComponentInChildren<TextBlender>();}}

	public void Remove() {
		if (textBlender != null) textBlender.BlendOut(0, true);
		Destroy(gameObject, 1F);
	}
}
