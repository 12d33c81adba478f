/*
 * Makes a GameObject's Collider2D act as a touch control. Each frame Update hit-tests every touch
 * through the UI camera and moves state among Default, Hover, Pushed, Released and Disabled,
 * announcing each change with OnStateChange. A completed press or the configured key sends
 * OnAction right after a Released change, and pointer movement while Pushed sends OnDrag; sibling
 * components such as UIButton and the UIAction subclasses handle these. Input is skipped while any
 * static control lock is held, and a control outside the active top UIDialog counts as disabled.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Tiny
{
[ExecuteInEditMode]
public class UIComponent : MonoBehaviour
{
    public const string MESSAGE_ON_ACTION = "OnAction";
    public const string MESSAGE_ON_STATE_CHANGE = "OnStateChange";
    public const string MESSAGE_ON_DRAG = "OnDrag";

    /// <summary>
    /// Shared by every instance; this class only compares against it and clears it when its holder
    /// becomes disabled.
    /// </summary>
    public static GameObject firstResponder;

    bool disabledByTopDialog;
    public bool uiEnabled = true;
    public Camera uiCamera;
    /// <summary>
    /// -1 sets every bit, so all layers are hit-tested.
    /// </summary>
    public LayerMask layerMask = -1;
    public KeyCode keyCode;

    bool dragging;
    Vector3 dragPoint;

    /// <summary>
    /// Owners of the input lock; an owner added twice is stored once, so a single RemoveControlLock
    /// releases it.
    /// </summary>
    static List<object> controlLock = new List<object>();
    Collider2D componentCollider;

    public UIInteractionState state { get; private set; }

    public SpriteRenderer spriteRenderer { get; private set; }

    public static void AddControlLock (object o)
    {
        if (!controlLock.Contains(o))
        {
            controlLock.Add(o);
        }
    }

    public static void RemoveControlLock (object o)
    {
        if (controlLock.Contains(o))
        {
            controlLock.Remove(o);
        }
        else
        {
            Debug.LogWarning("Control Lock not found");
        }
    }

    public static bool HasControlLock ()
    {
        return controlLock.Count > 0;
    }

    public bool Enabled
    {
        get { return uiEnabled && !disabledByTopDialog; }
        set { uiEnabled = value; }
    }

    public static UIComponent Ensure (GameObject gameObject)
    {
        UIComponent component = gameObject.GetComponent<UIComponent>();

        if (component == null)
        {
            component = gameObject.AddComponent<UIComponent>();
        }

        return component;
    }

    public static bool IsFirstResponder (GameObject gameObject)
    {
        UIComponent component = Ensure(gameObject);
        return component.IsFirstResponder();
    }

    public static void FireAction (GameObject gameObject)
    {
        Ensure(gameObject).FireAction();
    }

    void Awake ()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        componentCollider = GetComponent<Collider2D>();
    }

    void Start ()
    {
        if (componentCollider == null)
        {
            Debug.LogWarning("missing Collider2D");
        }

        uiCamera = Toolkit.FindUICamera();
    }

    void Update ()
    {
        if (componentCollider == null)
        {
            return;
        }
           
        // While any lock is held, state, drag and the dialog flag stay as they were.
        if (HasControlLock())
        {
            return;
        }
        
        // ExecuteInEditMode runs Update in the editor as well; input is only processed in play
        // mode.
        if (!Application.isPlaying)
        {
            return;
        }
        
        disabledByTopDialog = false;
        
        if (UIDialog.TopDialog != null &&
                UIDialog.TopDialog.gameObject.activeSelf &&
                !Toolkit.ContainsChild(UIDialog.TopDialog.transform, transform))
        {
            disabledByTopDialog = true;
        }
        
        // Released lasts a single frame: FireAction sets it, and the next Update returns to
        // Default before reading input.
        if (state == UIInteractionState.Released)
        {
            FireStateChange(UIInteractionState.Default);
        }
        
        if (Enabled)
        {
            // Dragging starts on the first frame found Pushed, and each later frame reports the
            // mouse delta since the previous one: positions (100,50) then (110,45) send OnDrag
            // with (10,-5).
            if (!dragging && state == UIInteractionState.Pushed)
            {
                dragging = true;
                dragPoint = Input.mousePosition;
            }

            if (dragging && state != UIInteractionState.Pushed)
            {
                dragging = false;
            }

            if (dragging)
            {
                Vector3 curDrag = Input.mousePosition;
                FireDrag(curDrag - dragPoint);
                dragPoint = curDrag;
            }

            Input.multiTouchEnabled = true;
            bool touchFound = false;

            foreach (Touch touch in Input.touches)
            {
                Vector3 touchPoint = new Vector3(touch.position.x, touch.position.y, 0);
                Vector3 point = WorldPoint(touchPoint);
                Collider2D[] overlapped = Physics2D.OverlapPointAll(point, layerMask);

                if (System.Array.IndexOf(overlapped, componentCollider) >= 0)
                {
                    touchFound = true;

                    // The checks run in order, so a Began touch on a Default control becomes Hover
                    // and then Pushed in the same frame; from any other state, Disabled included,
                    // Began pushes directly.
                    if (touch.phase != TouchPhase.Ended && state == UIInteractionState.Default)
                    {
                        FireStateChange(UIInteractionState.Hover);
                    }

                    if (touch.phase == TouchPhase.Began && state != UIInteractionState.Default)
                    {
                        FireStateChange(UIInteractionState.Pushed);
                    }

                    // Only an Ended touch still over the collider fires; lifting elsewhere leaves
                    // no touch found, so the push falls back to Default.
                    if (state == UIInteractionState.Pushed && touch.phase == TouchPhase.Ended)
                    {
                        FireAction();
                    }
                }
            }

            if (!touchFound)
            {
                FireStateChange(UIInteractionState.Default);
            }
 
            // The key fires the action without passing through Hover or Pushed.
            if (Input.GetKeyDown(keyCode))
            {
                FireAction();
            }

            // Catches a control re-enabled under a resting touch, which the checks above leave
            // Disabled.
            if (state == UIInteractionState.Disabled)
            {
                FireStateChange(UIInteractionState.Default);
            }
        }
        else
        {
            FireStateChange(UIInteractionState.Disabled);

            if (IsFirstResponder())
            {
                firstResponder = null;
            }
        }
    }

    public bool IsFirstResponder ()
    {
        return gameObject == firstResponder;
    }

    public void FireAction ()
    {
        FireStateChange(UIInteractionState.Released);
        SendMessage(MESSAGE_ON_ACTION, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Messages go out only on real changes, so the repeated per-frame Default calls send nothing
    /// while idle.
    /// </summary>
    public void FireStateChange (UIInteractionState newState)
    {
        if (newState != state)
        {
            state = newState;
            SendMessage(MESSAGE_ON_STATE_CHANGE, newState, SendMessageOptions.DontRequireReceiver);
        }
    }

    public void FireDrag (Vector2 relativeDrag)
    {
        if (relativeDrag.magnitude > 0)
        {
            SendMessage(MESSAGE_ON_DRAG, relativeDrag, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// The camera is looked up again whenever the reference is missing.
    /// </summary>
    public Vector3 WorldPoint (Vector3 screenPoint)
    {
        if (uiCamera == null)
        {
            uiCamera = Toolkit.FindUICamera();
        }

        return Toolkit.WorldPoint(screenPoint, uiCamera);
    }
}
}
