/*
 * Fades the colour of a TextMesh or TextMeshPro component over time, reaching it by reflection so
 * that no TextMeshPro type is needed at compile time. Each Blend method takes the current colour
 * as its start, sets a target and restarts the blend. Update then waits out the delay,
 * interpolates toward the target and can deactivate the object at the end.
 */
using UnityEngine;
using System.Reflection;

namespace Tiny
{
	public class TextBlender : MonoBehaviour {

		public Color color
		{
			get
			{
				return (Color)colorProperty.GetValue (textMesh, null);
			}
			set
			{
				colorProperty.SetValue (textMesh, value, null);
			}
		}

		public Color from = Color.white;
		public Color to = Color.white;

		public float speed = 1f;
		public float delay = 0;

		private float t = 0;
		private Component textMesh;
		private PropertyInfo colorProperty;
		private bool disableWhenDone;

		private void Awake()
		{
			textMesh = GetComponent<TextMesh> ();
			if (textMesh == null) {				
				textMesh = GetComponent("TMPro.TextMeshPro");		// non dependant support for TextMeshPro
			}
			colorProperty = textMesh.GetType ().GetProperty ("color");
		}

		// Use this for initialization
		void Start () {
			color = from;
		}

		// Update is called once per frame
		private void Update () {

			// waiting
			delay -= Time.deltaTime;
			if (delay > 0) {
				return;
			}
			else if(delay < 0) {
				delay = 0;
			}

			// Once t reaches 1 the colour is no longer touched, so other code can set it until the
			// next Blend call.
			if (t >= 1f) {
				return;
			}

			// blending
			t += speed * Time.deltaTime;			
			// With speed 2, t grows by 2 per second, so the blend takes 0.5 s after the delay.
			if (t > 1) {
				t = 1;
			}

			color = Color.Lerp (from, to, t);

			// stop
			if (disableWhenDone && t == 1) {
				gameObject.SetActive (false);
			}
		}

		public void BlendIn(float delay = 0)
		{
			this.delay = delay;
			this.disableWhenDone = false;
			from = this.color;
			to = from;
			to.a = 1;
			t = 0;
		}

		public void BlendOut(float delay = 0, bool disableWhenDone = false)
		{
			this.delay = delay;
			this.disableWhenDone = disableWhenDone;            
			from = this.color;
			to = from;
			to.a = 0;
			t = 0;
		}

		public void BlendTo(Color color, float delay=0)
		{
			this.delay = delay;
			this.disableWhenDone = false;
			from = this.color;
			to = color;
			t = 0;
		}      
	}
}
