/*
 * Draws a shadow or an outline behind a TextMesh by keeping hidden child TextMesh copies of it,
 * offset by a few screen pixels, and it runs in edit mode too. Each LateUpdate first spawns or
 * deletes children when the effect type changes. It then compares a snapshot of the text settings,
 * and separately of the renderer settings, with the previous one, and copies them to the children
 * only on a change. Offsets are worked out in screen space through the UI camera and converted
 * back to world positions.
 */
using UnityEngine;

namespace Tiny
{
	[ExecuteInEditMode]
	public class TextEffect : MonoBehaviour
	{
		private const int SHADOW_CHILD_COUNT = 1;
		private const int OUTLINE_CHILD_COUNT = 8;
		/// <summary>
		/// Added to the parent's offsetZ on each copy, so the copies sit at a slightly different
		/// depth from the parent's glyphs.
		/// </summary>
		private const float EFFECT_OFFSET_Z = 0.025f;

		private const string TEXT_EFFECT_NAME = "TextEffect";

		public enum EffectType
		{
			NONE, OUTLINE, SHADOW
		}

		public EffectType type;

		public float pixelSize = 1f;
		public Color color = Color.black;
		public Vector3 direction = new Vector3 (1f, -1f);
		public bool resolutionDependant = false;
		public int doubleResolution = 1024;

		public Camera effectCamera = null;

		private TextMesh textMesh = null;
		private MeshRenderer meshRenderer = null;

		/// <summary>
		/// Starts at NONE, so a component set to SHADOW or OUTLINE spawns its children on its first
		/// LateUpdate.
		/// </summary>
		private EffectType lastType = EffectType.NONE;

		[System.Serializable]
		private class TextMeshState
		{
			public Color color;
			public string text;
			public TextAlignment alignment;
			public TextAnchor anchor;
			public float characterSize;
			public Font font;
			public int fontSize;
			public FontStyle fontStyle;
			public bool richText;
			public float tabSize;
			public float lineSpacing;
			public float offsetZ;

			public int rendererSortingOrder;
			public bool rendererEnabled;

			public override bool Equals (object other)
			{
				return Equals (other as TextMeshState);
			}

			public virtual bool Equals (TextMeshState other)
			{
				if (other == null)
					return false;

				if (System.Object.ReferenceEquals (this, other))
					return true;

				// The renderer fields are not compared; RendererState follows them.
				return other.color == color && other.text == text && other.alignment == alignment && other.anchor == anchor && other.characterSize == characterSize
				&& other.font == font && other.fontSize == fontSize && other.fontStyle == fontStyle && other.richText == richText && other.tabSize == tabSize && other.lineSpacing == lineSpacing && other.offsetZ == offsetZ;
			}

			public override int GetHashCode ()
			{       
				return base.GetHashCode ();     
			}	       		       
		}

		[System.Serializable]
		private class RendererState
		{
			public int sortingOrder;
			public bool enabled;

			public override bool Equals (object other)
			{
				return Equals (other as RendererState);
			}

			public virtual bool Equals (RendererState other)
			{
				if (other == null)
					return false;

				if (System.Object.ReferenceEquals (this, other))
					return true;

				return other.sortingOrder == sortingOrder && other.enabled == enabled;
			}

			public override int GetHashCode ()
			{       
				return base.GetHashCode ();     
			}	       		       
		}

		/// <summary>
		/// Snapshots from the previous frame; null means the next comparison counts as a change,
		/// because Equals returns false for null.
		/// </summary>
		private TextMeshState lastTextMeshState;
		private RendererState lastRendererState;

		public virtual void Start ()
		{
			textMesh = GetComponent<TextMesh> ();
			meshRenderer = GetComponent<MeshRenderer> ();
		}

		public virtual void LateUpdate ()
		{
			// spawn / desapwn childs
			if (lastType != type) {
				lastType = type;
				// New children get the text and renderer state below.
				lastTextMeshState = null;
				// Clearing both snapshots forces the new children to receive the text, offsets and
				// renderer settings in this same call.
				lastRendererState = null;

				switch (type) {
				case EffectType.SHADOW:
					SpawnChild (TEXT_EFFECT_NAME, SHADOW_CHILD_COUNT);
					break;
				case EffectType.OUTLINE:
					SpawnChild (TEXT_EFFECT_NAME, OUTLINE_CHILD_COUNT);
					break;
				default:
					DeleteChildren ();
					break;
				}
			}

			if (effectCamera == null) {
				effectCamera = Toolkit.FindUICamera ();
			}

			Vector3 screenPosition = effectCamera.WorldToScreenPoint (transform.position);
			// The effect alpha is overwritten each frame with the square of the text's alpha, so a
			// text at alpha 0.5 gives copies at 0.25.
			color.a = textMesh.color.a * textMesh.color.a;

			// update textMesh 
			bool doubleSize = resolutionDependant && (Screen.width > doubleResolution || Screen.height > doubleResolution);
			// With resolutionDependant, a 1920x1080 screen exceeds the default 1024 on its width,
			// so a pixelSize of 1 becomes a 2 pixel offset.
			float effectPixelSize = doubleSize ? 2 * pixelSize : pixelSize;

			TextMeshState textMeshState = GetTextMeshState (textMesh);
			// Children are parented, so they follow the text when it moves, but their pixel
			// offsets are recomputed only when the text state changes.
			if (!textMeshState.Equals (lastTextMeshState)) {
				lastTextMeshState = textMeshState;

				for (int i = 0; i < textMesh.transform.childCount; i++) {
					TextMesh otherTextMesh = transform.GetChild (i).GetComponent<TextMesh> ();
					if (otherTextMesh != null) {
						CloneTextMesh (otherTextMesh, textMeshState.text);

						// A shadow uses the normalized direction, so the default (1, -1) gives
						// about (0.71, -0.71) times the pixel size; the outline uses one direction
						// per child index.
						Vector3 offset = (type == EffectType.SHADOW ? direction.normalized : GetOffset (i)) * effectPixelSize;
						// The offset is added in screen pixels and then mapped back to world space
						// at the text's screen depth, so the distance stays the same whatever the
						// camera zoom.
						Vector3 otherTextPosition = effectCamera.ScreenToWorldPoint (screenPosition + offset);
						otherTextMesh.transform.position = otherTextPosition;
					}
				}
			}

			// update renderer
			RendererState rendererState = GetRendererState (meshRenderer);
			if (!rendererState.Equals (lastRendererState)) {
				lastRendererState = rendererState;

				for (int i = 0; i < textMesh.transform.childCount; i++) {
					MeshRenderer otherMeshRenderer = transform.GetChild (i).GetComponent<MeshRenderer> ();
					if (otherMeshRenderer != null) {
						CloneTextMeshRenderer (otherMeshRenderer);
					}
				}
			}
		}


		// effect children

		private int CountChildren ()
		{
			int count = 0;
			for (int i = 0; i < transform.childCount; i++) {
				if (transform.GetChild (i).name == TEXT_EFFECT_NAME) {
					count++;
				}
			}
			return count;
		}

		private void DeleteChildren ()
		{
			// DestroyImmediate is needed here, because an object removed with Destroy would still
			// be found until the end of the frame and the loop would never end.
			while (transform.Find(TEXT_EFFECT_NAME)!=null) {
				DestroyImmediate (transform.Find(TEXT_EFFECT_NAME).gameObject);
			}
		}

		private void OnDestroy ()
		{
			DeleteChildren ();
		}


		private void SpawnChild (string name, int count)
		{
			// Existing children are kept when their count already matches, e.g. children that were
			// serialized with the object in edit mode.
			if (CountChildren () != count) {
				DeleteChildren ();

				for (int i = 0; i < count; i++) {

					// Adding a TextMesh brings a MeshRenderer with it, and the GetComponent call
					// below relies on that.
					GameObject child = new GameObject (name, typeof(TextMesh));
					child.hideFlags = HideFlags.HideInInspector | HideFlags.NotEditable;
					child.transform.parent = transform;
					child.transform.localScale = new Vector3 (1, 1, 1);
					child.transform.localRotation = Quaternion.identity;
					child.layer = gameObject.layer;

					MeshRenderer renderer = child.GetComponent<MeshRenderer> ();
					SetupOtherMeshRenderer (renderer);
				}
			}
		}

		private void SetupOtherMeshRenderer (MeshRenderer otherMeshRenderer)
		{
			// Copies the parent's materials and sorting, so the copies use the same font material
			// and layer; CloneTextMeshRenderer later keeps only the order and the enabled state in
			// step.
			otherMeshRenderer.sharedMaterials = this.meshRenderer.sharedMaterials;
			otherMeshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			otherMeshRenderer.receiveShadows = false;
			otherMeshRenderer.sortingLayerID = this.meshRenderer.sortingLayerID;
			otherMeshRenderer.sortingLayerName = this.meshRenderer.sortingLayerName;
			otherMeshRenderer.sortingOrder = this.meshRenderer.sortingOrder;
		}

		private void CloneTextMesh (TextMesh child, string text)
		{			
			child.color = color;
			child.text = text;

			child.alignment = textMesh.alignment;
			child.anchor = textMesh.anchor;
			child.characterSize = textMesh.characterSize;
			child.font = textMesh.font;
			child.fontSize = textMesh.fontSize;
			child.fontStyle = textMesh.fontStyle;
			child.richText = textMesh.richText;
			child.tabSize = textMesh.tabSize;
			child.lineSpacing = textMesh.lineSpacing;
			child.offsetZ = textMesh.offsetZ + EFFECT_OFFSET_Z;
		}

		private void CloneTextMeshRenderer (MeshRenderer renderer)
		{			
			renderer.sortingOrder = this.meshRenderer.sortingOrder;
			renderer.enabled = this.meshRenderer.enabled;
		}

		private TextMeshState GetTextMeshState (TextMesh textMesh)
		{
			TextMeshState o = new TextMeshState ();
			o.color = textMesh.color;
			o.text = textMesh.text;
			o.alignment = textMesh.alignment;
			o.anchor = textMesh.anchor;
			o.characterSize = textMesh.characterSize;
			o.font = textMesh.font;
			o.fontSize = textMesh.fontSize;
			o.fontStyle = textMesh.fontStyle;
			o.richText = textMesh.richText;
			o.tabSize = textMesh.tabSize;
			o.lineSpacing = textMesh.lineSpacing;
			o.offsetZ = textMesh.offsetZ;

			// Reads the renderer of the given text's own transform; Equals does not compare these
			// two fields.
			MeshRenderer meshRenderer = textMesh.transform.GetComponent<MeshRenderer> ();
			o.rendererSortingOrder = meshRenderer.sortingOrder;
			o.rendererEnabled = meshRenderer.enabled;

			return o;
		}

		private RendererState GetRendererState (MeshRenderer renderer)
		{
			RendererState o = new RendererState ();
			o.sortingOrder = renderer.sortingOrder;
			o.enabled = renderer.enabled;

			return o;
		}


		private Vector3 GetOffset (int i)
		{
			// Index i is turned by 45 degrees per child about the z axis from straight up, so i =
			// 0 gives (0, 1, 0) and i = 2 gives (-1, 0, 0); eight children cover the full circle
			// at unit length.
			float a = i * 45.0f;
			return Quaternion.Euler (0, 0, a) * new Vector3 (0, 1, 0);
		}
	}
}
