/*
 * Base for components that react to OnAction from the UIComponent on the same object; its
 * properties forward to that UIComponent, adding one through Ensure when missing.
 */
using UnityEngine;

namespace Tiny
{
[RequireComponent(typeof(UIComponent))]
public class UIAction : MonoBehaviour
{
    public UIComponent component
    {
        get { return UIComponent.Ensure(gameObject); }
    }

    public SpriteRenderer spriteRenderer
    {
        get { return component.spriteRenderer; }
    }

    public bool Enabled
    {
        get { return component.Enabled; }
        set { component.Enabled = value; }
    }
}
}
