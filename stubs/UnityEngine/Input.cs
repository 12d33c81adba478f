// Stand-in for the Unity engine's device side: Screen, Camera (orthographic), Physics2D with box
// and circle colliders, Input (touches, simulated mouse, keys) and the on-screen keyboard. The
// example host reports what the device does through Input.SetTouch, Input.PressKey and
// TouchScreenKeyboard.Enter.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ScreenOrientation
    {
        Unknown, Portrait, LandscapeLeft, LandscapeRight, Landscape = LandscapeLeft
    }

    public static class Screen
    {
        public static int width = 720;
        public static int height = 1280;
        public static ScreenOrientation orientation = ScreenOrientation.Portrait;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public float nearClipPlane = 0.3f;

        /// <summary>
        /// The first enabled camera tagged "MainCamera" in the scene.
        /// </summary>
        public static Camera main
        {
            get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera"); }
        }

        float halfHeight { get { return orthographicSize; } }
        float halfWidth { get { return orthographicSize * Screen.width / Screen.height; } }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var eye = transform.position;
            return new Vector3(
                (position.x - eye.x + halfWidth) / (2 * halfWidth) * Screen.width,
                (position.y - eye.y + halfHeight) / (2 * halfHeight) * Screen.height,
                position.z - eye.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var eye = transform.position;
            return new Vector3(
                eye.x + (position.x / Screen.width * 2 - 1) * halfWidth,
                eye.y + (position.y / Screen.height * 2 - 1) * halfHeight,
                eye.z + position.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane)), transform.forward);
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset;

        internal abstract bool Contains(Vector2 local);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override bool Contains(Vector2 local)
        {
            return System.Math.Abs(local.x - offset.x) <= size.x / 2 && System.Math.Abs(local.y - offset.y) <= size.y / 2;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override bool Contains(Vector2 local)
        {
            return (local - offset).magnitude <= radius;
        }
    }

    public static class Physics2D
    {
        /// <summary>
        /// Of several colliders at the point, the one with the lowest z comes first.
        /// </summary>
        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = -1)
        {
            return Object.FindObjectsOfType<Collider2D>()
                .Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0)
                .Where(c => c.Contains(c.transform.InverseTransformPoint(point)))
                .OrderBy(c => c.transform.position.z)
                .ToArray();
        }

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = -1)
        {
            return OverlapPointAll(point, layerMask).FirstOrDefault();
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    public enum KeyCode { None = 0, Escape = 27 }

    public static class Input
    {
        static readonly List<Touch> current = new List<Touch>();
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static bool multiTouchEnabled { get; set; }
        public static Touch[] touches { get { return current.ToArray(); } }
        public static Vector3 mousePosition { get; private set; }

        /// <summary>
        /// The mouse is simulated from the first touch: held while it has not ended.
        /// </summary>
        public static bool GetMouseButton(int button)
        {
            return button == 0 && current.Count > 0 && current[0].phase != TouchPhase.Ended && current[0].phase != TouchPhase.Canceled;
        }

        public static bool GetKeyDown(KeyCode key) { return key != KeyCode.None && keysDown.Contains(key); }

        /// <summary>
        /// The device reports the first finger for the next frame.
        /// </summary>
        public static void SetTouch(Vector2 position, TouchPhase phase)
        {
            current.Clear();
            current.Add(new Touch { position = position, phase = phase });
            mousePosition = position;
        }

        /// <summary>
        /// The device reports a key pressed for the next frame.
        /// </summary>
        public static void PressKey(KeyCode key) { keysDown.Add(key); }

        internal static void EndFrame()
        {
            keysDown.Clear();
            current.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < current.Count; i++)
            {
                var touch = current[i];
                touch.phase = TouchPhase.Stationary;
                current[i] = touch;
            }
        }
    }

    public enum TouchScreenKeyboardType { ASCIICapable }

    public class TouchScreenKeyboard
    {
        static TouchScreenKeyboard open;

        public static bool hideInput { get; set; }

        public string text { get; set; }
        public bool done { get; private set; }
        public bool active { get; set; }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure)
        {
            open = new TouchScreenKeyboard { text = text ?? string.Empty, active = true };
            return open;
        }

        /// <summary>
        /// The user types text into the open keyboard and presses done; false when none is open.
        /// </summary>
        public static bool Enter(string text)
        {
            if (open == null || !open.active) return false;
            open.text = text;
            open.done = true;
            open.active = false;
            return true;
        }
    }
}
