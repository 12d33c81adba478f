/*
 * Keeps this object at a screen anchor, such as an edge or the center, offset by units converted
 * to pixels through the camera's orthographic size. GetTarget builds the screen point and converts
 * it back with Toolkit.WorldPoint, and Update snaps there or, when elastic, eases toward it.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ScreenLayout : MonoBehaviour {
    public Camera layoutCamera;
    public float horizontalUnits;
    public float verticalUnits;
    public bool elastic;
    public float speed = 5;

    public Horizontal horizontalAnchor = Horizontal.none;
    public enum Horizontal { left, center, right, none };

    public Vertical verticalAnchor = Vertical.none;
    public enum Vertical { top, center, bottom, none };

    void Start() {
        if (!elastic) {
            transform.position = GetTarget();
        }
    }

    void Update() {
        if (elastic) {
            // Each frame closes a fraction speed × deltaTime of the remaining distance, e.g. speed
            // 5 at 60 fps gives about 8 percent.
            transform.position = Vector3.Lerp(transform.position, GetTarget(), speed * Time.deltaTime);
        }
        else {
            transform.position = GetTarget();
        }
    }

    public Vector3 GetTarget() {
        if (layoutCamera == null) {
            layoutCamera = Toolkit.FindUICamera();
        }
        // determine camera scale
        float s = Screen.height / (layoutCamera.orthographicSize * 2);
        float x = horizontalUnits * s;
        float y = verticalUnits * s;
        Vector2 pos = Vector2.zero;
        // An axis anchored to none keeps the object's current screen coordinate.
        if (horizontalAnchor == Horizontal.none || verticalAnchor == Vertical.none) {
            pos = layoutCamera.WorldToScreenPoint(transform.position);
        }
        switch (horizontalAnchor) {
            case Horizontal.left:
                pos.x = x;
                break;
            case Horizontal.right:
                // The offset is added to the far edge, so negative units move inward.
                pos.x = Screen.width + x;
                break;
            case Horizontal.center:
                pos.x = (Screen.width / 2) + x;
                break;
        }
        switch (verticalAnchor) {
            case Vertical.top:
                pos.y = Screen.height + y;
                break;
            case Vertical.bottom:
                pos.y = y;
                break;
            case Vertical.center:
                pos.y = (Screen.height / 2) + y;
                break;
        }
        return Toolkit.WorldPoint(pos, layoutCamera);
    }
}
