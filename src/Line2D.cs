/*
 * Draws a segment between p1 and p2. It moves the transform to their midpoint, scales x to their
 * distance and y to width, and turns z to the segment's angle. For example, p1 (0,0) and p2 (0,2)
 * give position (0,1), x scale 2 and 90 degrees.
 */
using UnityEngine;
public class Line2D : MonoBehaviour {
    public Vector3 p1, p2;
    public float width;

    /// <summary>
    /// Runs in LateUpdate so endpoints set in Update in the same frame are used.
    /// </summary>
    void LateUpdate() {
        transform.position = (p1 + p2) * 0.5F;
        transform.localScale = new Vector3(Vector3.Distance(p1, p2), width, 1);
        var diff = p2 - p1;
        var atan2 = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;
        transform.eulerAngles = new Vector3(0, 0, atan2);
    }
}
