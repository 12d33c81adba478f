/*
 * Keeps a static stack of dialogs with the top at index 0 and keeps only the top one visible:
 * enabling a dialog pushes it to the top, and any dialog not on top hides itself in Update.
 * Dispose takes a dialog off the stack, sends OnDispose, hides it, runs the callback given to Show
 * and can destroy it. Hiding triggers OnDisable, which reactivates the new top dialog. UIComponent
 * reads TopDialog to disable controls outside it, and the top dialog can dispose itself on Escape
 * or on a touch ending outside its collider.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Tiny
{
[RequireComponent(typeof(UIComponent))]
public class UIDialog : MonoBehaviour
{
    public const string MESSAGE_ON_DISPOSE = "OnDispose";

    static List<UIDialog> dialogStack = new List<UIDialog>();

    public bool disposeOnClickOutside;
    public bool disposeOnBackButton;
    public bool destroyOnDispose;
    public LayerMask layerMask = -1;

    public Action disposeAction { get; private set; }

    Camera uiCamera;

    public static UIDialog TopDialog
    {
        get { return dialogStack.Count == 0 ? null : dialogStack[0]; }
    }

    public static List<UIDialog> Stack
    {
        get { return dialogStack; }
    }

    public static void PushDialog (UIDialog dialog)
    {
        // Removing first keeps each dialog in the stack once; enabling it again moves it back to
        // the top.
        dialogStack.Remove(dialog);
        dialogStack.Insert(0, dialog);
    }

    public Collider2D ComponentCollider
    {
        get { return GetComponent<Collider2D>(); }
    }

    void OnEnable ()
    {
        PushDialog(this);
    }

    void OnDisable ()
    {
        if (TopDialog != null && TopDialog != this)
        {
            TopDialog.Show();
        }
    }

    void OnDestroy ()
    {
        // A dialog destroyed without Dispose leaves the stack too, so the one underneath shows.
        dialogStack.Remove(this);
        if (TopDialog != null && TopDialog != this)
        {
            TopDialog.Show();
        }
    }

    void Update ()
    {
        // Inactive objects get no Update, so a dialog hidden here stays hidden until something
        // shows it again.
        if (TopDialog != this)
        {
            Hide();
            return;
        }

        if (disposeOnBackButton && Input.GetKeyDown(KeyCode.Escape))
        {
            Dispose();
            return;
        }

        if (disposeOnClickOutside)
        {
            if (ComponentCollider == null)
            {
                Debug.LogWarning("missing Collider2D");
                return;
            }

            bool mouseClick = false;
            Input.multiTouchEnabled = true;

            // first check if a click is outside
            foreach (Touch touch in Input.touches)
            {
                Vector3 point = WorldPoint(new Vector3(touch.position.x, touch.position.y, 0));
                Collider2D[] touched = Physics2D.OverlapPointAll(point, layerMask);

                if (touch.phase == TouchPhase.Ended && System.Array.IndexOf(touched, ComponentCollider) < 0)
                {
                    mouseClick = true;
                }
            }

            // check if a click on popup has been made - then abort
            foreach (Touch touch in Input.touches)
            {
                Vector3 point = WorldPoint(new Vector3(touch.position.x, touch.position.y, 0));
                Collider2D[] touched = Physics2D.OverlapPointAll(point, layerMask);

                if (touch.phase == TouchPhase.Ended && System.Array.IndexOf(touched, ComponentCollider) >= 0)
                {
                    mouseClick = false;
                }
            }

            if (mouseClick)
            {
                Debug.Log("clicked outside: " + this);
                Dispose();
                return;
            }
        }
    }

    /// <summary>
    /// Uses activeInHierarchy, so under an inactive parent this stays false even after Show.
    /// </summary>
    public bool IsShowing
    {
        get { return gameObject.activeInHierarchy; }
    }

    /// <summary>
    /// A null callback keeps the one stored earlier; the stored callback is never cleared and runs
    /// on each Dispose.
    /// </summary>
    public void Show (Action disposeAction = null)
    {
        if (disposeAction != null)
        {
            this.disposeAction = disposeAction;
        }

        if (!IsShowing)
        {
            gameObject.SetActive(true);
        }
    }

    void Hide ()
    {
        if (IsShowing)
        {
            gameObject.SetActive(false);
        }
    }

    public void Dispose ()
    {
        // Leaving the stack before Hide matters: the OnDisable that Hide triggers then finds the
        // next dialog as TopDialog and shows it.
        dialogStack.Remove(this);
        print("send dispose message");
        SendMessage(MESSAGE_ON_DISPOSE, SendMessageOptions.DontRequireReceiver);
        Hide();

        if (disposeAction != null)
        {
            disposeAction();
        }

        if (destroyOnDispose)
        {
            // OnDestroy then removes the dialog from the stack again, which does nothing once it
            // is gone.
            Destroy(gameObject);
        }
    }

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
