/*
 * Writes prefix, Localize.Text(localizedKey, options) and postfix into the object's text component
 * at Start, on OnLanguageSwitch and whenever localizedKey changes. The component is a TextMesh or,
 * failing that, one found by the type name TMPro.TextMeshPro. Its text property is read and
 * written through reflection, so either type works without a compile-time reference to the second.
 */
using UnityEngine;
using System.Reflection;

namespace Tiny
{
[ExecuteInEditMode]
public class UILocalizedText : MonoBehaviour
{
    public string localizedKey;

    string lastLocalizedKey;
    public Localize.TextOptions options;
    public string prefix;
    public string postfix;

    Component textComnponent;
    PropertyInfo textMeshProperty;

    Component textMesh
    {
        get
        {
            if (textComnponent == null)
            {
                textComnponent = GetComponent<TextMesh>();

                if (textComnponent == null)
                {
                    textComnponent = GetComponent("TMPro.TextMeshPro");
                }
            }

            return textComnponent;
        }
    }

    PropertyInfo textProperty
    {
        get
        {
            if (textMeshProperty == null)
            {
                // The PropertyInfo comes from the actual component type and is cached with the
                // component after first use.
                textMeshProperty = textMesh.GetType().GetProperty("text");
            }

            return textMeshProperty;
        }
    }

    public string text
    {
        get { return (string)textProperty.GetValue(textMesh, null); }
        set { textProperty.SetValue(textMesh, value, null); }
    }

    void Start ()
    {
        ApplyLocalizedText();
    }

    void Update ()
    {
        // lastLocalizedKey starts null, so unless localizedKey is null the first Update applies
        // the text once more right after Start.
        if (lastLocalizedKey != localizedKey)
        {
            lastLocalizedKey = localizedKey;
            ApplyLocalizedText();
        }
    }

    void OnLanguageSwitch ()
    {
        ApplyLocalizedText();
    }

    void ApplyLocalizedText ()
    {
        text = prefix + Localize.Text(localizedKey, options) + postfix;
    }
}
}
