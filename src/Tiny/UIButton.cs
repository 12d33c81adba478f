/*
 * Gives a button visual feedback by handling the OnStateChange messages sent by UIComponent. Each
 * UIInteractionState is mapped to a sprite color and a scale, and actionAudioClip plays on
 * Released. The state handler only records the target scale; Update applies it every frame through
 * AdjustScale, which resizes the collider in the inverse ratio. Awake captures the starting scale
 * and collider size and Start the sprite color, and those are the values Default and Released
 * return to.
 */
using UnityEngine;

namespace Tiny
{
[RequireComponent(typeof(UIComponent))]
public class UIButton : MonoBehaviour
{
    public AudioClip actionAudioClip;

    Color defaultColor = Color.white;
    public Color hoverColor = Color.white;
    public Color pushColor = Color.white;
    public Color disabledColor = Color.gray;

    public float hoverScale = 1.0f;
    public float pushScale = 1.0f;
    public float disabledScale = 1.0f;

    float buttonScale = 1.0f;
    float defaultScale = 1.0f;
    Vector2 defaultColliderSize = Vector2.zero;

    public UIComponent uiComponent
    {
        get { return UIComponent.Ensure(gameObject); }
    }

    public SpriteRenderer spriteRenderer
    {
        get { return uiComponent.spriteRenderer; }
    }

    public BoxCollider2D boxCollider2D
    {
        get { return GetComponent<BoxCollider2D>(); }
    }

    public CircleCollider2D circleCollider2D
    {
        get { return GetComponent<CircleCollider2D>(); }
    }

    /// <summary>
    /// For a circle collider the radius stands in for both components, and the setter uses only x;
    /// with both colliders present the getter reports the box while the setter writes both.
    /// </summary>
    public Vector2 colliderSize
    {
        get
        {
            if (boxCollider2D != null)
            {
                return boxCollider2D.size;
            }

            if (circleCollider2D != null)
            {
                return new Vector2(circleCollider2D.radius, circleCollider2D.radius);
            }

            return Vector2.zero;
        }
        set
        {
            if (boxCollider2D != null)
            {
                boxCollider2D.size = value;
            }

            if (circleCollider2D != null)
            {
                circleCollider2D.radius = value.x;
            }
        }
    }

    void Awake ()
    {
        // Only x is read: AdjustScale writes buttonScale to x and y and forces z to 1, so a
        // non-uniform starting scale is not kept.
        defaultScale = transform.localScale.x;
        defaultColliderSize = colliderSize;
    }

    void Start ()
    {
        if (spriteRenderer)
        {
            defaultColor = spriteRenderer.color;
        }
    }

    void Update ()
    {
        AdjustScale();
    }

    /// <summary>
    /// Applies the scale for the current state each frame. The collider is resized whenever the
    /// scale changes, so that it keeps its default world size.
    /// </summary>
    void AdjustScale ()
    {
        float oldScale = transform.localScale.x;
        transform.localScale = new Vector3(buttonScale, buttonScale, 1.0f);

        // buttonScale > 0 guards the division, so a scale of 0 changes the transform but leaves
        // the collider size as it was.
        if (buttonScale != oldScale && buttonScale > 0)
        {
            // With defaultScale 1 and hoverScale 1.25 the factor is 0.8, so a 2 by 2 box becomes
            // 1.6 by 1.6 locally and still covers 2 by 2 after scaling.
            float factor = defaultScale / buttonScale;
            colliderSize = defaultColliderSize * factor;
        }
    }

    void OnStateChange (UIInteractionState state)
    {
        switch (state)
        {
            case UIInteractionState.Default:
                if (spriteRenderer)
                {
                    spriteRenderer.color = defaultColor;
                }

                buttonScale = defaultScale;
                break;
            case UIInteractionState.Hover:
                if (spriteRenderer)
                {
                    spriteRenderer.color = hoverColor;
                }

                buttonScale = hoverScale;
                break;
            case UIInteractionState.Pushed:
                if (spriteRenderer)
                {
                    spriteRenderer.color = pushColor;
                }

                buttonScale = pushScale;
                break;
            // Released plays the clip and restores the default look; UIComponent moves from
            // Released back to Default on its next Update.
            case UIInteractionState.Released:
                if (actionAudioClip)
                {
                    Toolkit.PlayOneShot(actionAudioClip, null, 1);
                }

                if (spriteRenderer)
                {
                    spriteRenderer.color = defaultColor;
                }

                buttonScale = defaultScale;
                break;
            case UIInteractionState.Disabled:
                if (spriteRenderer)
                {
                    spriteRenderer.color = disabledColor;
                }

                buttonScale = disabledScale;
                break;
            default:
                Debug.LogWarning("unsupported state: " + state);
                break;
        }
    }
}
}
