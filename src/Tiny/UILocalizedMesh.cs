/*
 * Sets the MeshFilter's mesh to the entry matching Localize.Language, at Start and on each
 * OnLanguageSwitch message, in the editor as well. The first matching entry wins; if none matches,
 * the current mesh is kept.
 */
using UnityEngine;

namespace Tiny
{
[ExecuteInEditMode]
public class UILocalizedMesh : MonoBehaviour
{
    public LocalizedMesh[] localizedMeshes;

    public MeshFilter meshFilter
    {
        get { return GetComponent<MeshFilter>(); }
    }

    void Start ()
    {
        ApplyLocalizedMesh(Localize.Language);
    }

    void OnLanguageSwitch ()
    {
        ApplyLocalizedMesh(Localize.Language);
    }

    public void ApplyLocalizedMesh (SystemLanguage language)
    {
        foreach (LocalizedMesh localizedMesh in localizedMeshes)
        {
            if (localizedMesh.language == language)
            {
                meshFilter.mesh = localizedMesh.mesh;
                return;
            }
        }
    }

    [System.Serializable]
    public class LocalizedMesh
    {
        public SystemLanguage language;
        public Mesh mesh;
    }
}
}
