/*
 * Fades a drifting sprite in and out over maxAge seconds after a delay, moving it along world x at
 * speed units per second. It then restarts at a random local point within range and at a random
 * angle.
 */
using UnityEngine;

public class WaterGroundEffect : MonoBehaviour {
	
	public float maxAge;
	public float speed;
	public float range;
	public float maxAlpha;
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
			age = UnityEngine.Random.Range(-0.3f, 0f);
			// insideUnitCircle scaled by range puts the restart point at most range from the
			// parent's origin, with z set to 0.
			transform.localPosition = Random.insideUnitCircle * range;
			transform.eulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(0f, 360f));
		}
		
		// The drift is added to the world position, so it runs along world x whatever the sprite's
		// rotation.
		var pos = transform.position;
		pos += new Vector3(speed * Time.deltaTime, 0, 0);
		transform.position = pos;
		
		// start transparent, get less transparent, vanish again
		var a = 1 - Mathf.Abs(age - maxAge * 0.5f) / (maxAge * 0.5f);
		var alpha = maxAlpha * a;
		spriteRenderer.color = new Color(1, 1, 1, alpha);
	}
}
