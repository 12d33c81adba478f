/*
 * Fades a rotating ray sprite in and out over maxAge seconds after a delay, then restarts it at a
 * random angle, sometimes with its spin reversed.
 */
using UnityEngine;

public class UnderwaterRayEffect : MonoBehaviour {

	public float speed;
	public float maxAlpha;
	public float maxAge;
	public float delay;
	
	private float age;
	
	private SpriteRenderer spriteRenderer;
	
	void Start() {
		spriteRenderer = GetComponent<SpriteRenderer>();
		age = -delay;
	}
	
	void Update () {
		age += Time.deltaTime;
		
		spriteRenderer.enabled = age >= 0;
		
		if (age < 0) {
			return;
		}
		
		if (age > maxAge) {
			// A restart age between -0.3 and 0 hides the ray for a short random moment, so several
			// rays drift out of step.
			age = UnityEngine.Random.Range(-0.3f, 0f);
			transform.eulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(0f, 360f));
			
			if (UnityEngine.Random.value > 0.5f) {
				speed *= -1;
			}
		}
		
		transform.Rotate(0, 0, speed * Time.deltaTime);
		
		// start transparent, get less transparent, vanish again
		var a = 1 - Mathf.Abs(age - maxAge * 0.5f) / (maxAge * 0.5f);
		// With maxAge 4, age 1 gives a = 0.5 and age 2 gives the peak of 1.
		var alpha = maxAlpha * a;
		spriteRenderer.color = new Color(1, 1, 1, alpha);
	}
}
