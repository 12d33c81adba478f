/*
 * On start, also in edit mode, shows "v " plus BundleInfo.version on an attached TextMesh or
 * TextMeshPro.
 */
using UnityEngine;

[ExecuteInEditMode]
public class VersionText : MonoBehaviour {
	void Start () {
		Component textMesh = GetComponent<TextMesh>();
		if(textMesh == null) {
			textMesh = GetComponent("TMPro.TextMeshPro");
		}
		textMesh.GetType().GetProperty("text").SetValue(textMesh, "v "+BundleInfo.version, null);
	}
}
