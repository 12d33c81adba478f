using UnityEngine;

public class TreasureRayEffect : MonoBehaviour {
	
	public float duration;
	public float delay;
	public float rotationSpeed;
	public float maxAlpha;

	private float age;
	
	void Update () {
		// Age comes from the game time since the scene loaded, so the effect plays once per scene
		// load and then deactivates itself.
		age = Time.timeSinceLevelLoad - delay;
		
		if (age < 0) {
			return;
		}
		
		if (age > duration) {
			gameObject.SetActive(false);
			return;
		}
		
		// Linear fade in over the first half, then out; with a duration of 4, age 1 gives 0.5 and
		// age 3 gives 0.5.
		var alpha = age < duration / 2f
			? age / (duration / 2f)
			: 1 - (age - duration/2f) / (duration / 2f);
		
		var spriteRenderer = GetComponent<SpriteRenderer>();
		spriteRenderer.color = new Color(1f, 1f, 1f, maxAlpha * alpha);
		
		transform.Rotate(0, 0, rotationSpeed * Time.deltaTime);
	}
}
