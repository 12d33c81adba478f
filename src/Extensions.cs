/*
 * Extension helpers for bracketed list printing, readable durations, small string and array
 * utilities, picking vector components, hex colour text, and converting screen or world points
 * into the GUI space defined by GUI; the Find helpers forward to Toolkit.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

public static class Extensions
{
    public static string PrettyPrint<T>(this IEnumerable<T> elements)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("[");
        foreach (var e in elements)
        {
            sb.Append(e)
              .Append(", ");
        }
        // Trims the trailing ", " left by the loop; with no elements the builder holds only "["
        // (length 1), so the result is "[]".
        if (sb.Length > 2) sb.Remove(sb.Length - 2, 2);
        sb.Append("]");
        return sb.ToString();
    }

    public static string PrettyPrint<T>(this T[] array)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("[");
        foreach (var e in array)
        {
            sb.Append(e)
                .Append(", ");
        }
        if (sb.Length > 2) sb.Remove(sb.Length - 2, 2);
        sb.Append("]");
        return sb.ToString();
    }

    /// <summary>
    /// Shows only the two largest units and drops the rest without rounding, e.g. 1 day, 1 hour and
    /// 30 minutes gives "1 Days, 1 Hours", which the lines below turn into "1 Day, 1 Hour".
    /// </summary>
    public static string PrettyPrint(this TimeSpan timeSpan)
    {
        string str = null;
        if (timeSpan.TotalMinutes < 1)
        {
            str = timeSpan.Seconds + " Seconds";
        }
        else if (timeSpan.TotalHours < 1)
        {
            str = timeSpan.Minutes + " Minutes, " + timeSpan.Seconds + " Seconds";
        }
        else if (timeSpan.TotalDays < 1)
        {
            str = timeSpan.Hours + " Hours, " + timeSpan.Minutes + " Minutes";
        }
        else
        {
            str = timeSpan.Days + " Days, " + timeSpan.Hours + " Hours";
        }

        // Makes a unit singular when its count is exactly 1; matching at the start or after a
        // space keeps counts such as 11 or 21 plural, e.g. "21 Minutes, 1 Seconds" becomes "21
        // Minutes, 1 Second".
        if (str.StartsWith("1 Seconds") || str.EndsWith(" 1 Seconds")) str = str.Replace("1 Seconds", "1 Second");
        if (str.StartsWith("1 Minutes") || str.EndsWith(" 1 Minutes")) str = str.Replace("1 Minutes", "1 Minute");
        if (str.StartsWith("1 Hours") || str.EndsWith(" 1 Hours")) str = str.Replace("1 Hours", "1 Hour");
        // Days can only appear first, so only the start is checked.
        if (str.StartsWith("1 Days")) str = str.Replace("1 Days", "1 Day");

        return str;
    }

    public static string ToUpperFirst(this string str)
    {
        // Null and empty strings are returned unchanged.
        if (string.IsNullOrEmpty(str))
            return str;

        char[] a = str.ToCharArray();
        a[0] = char.ToUpper(a[0]);
        return new string(a);
    }

    public static T[] FindObjectsOfType<T>(this MonoBehaviour m, bool includeInactive)
    {
        return Toolkit.FindObjectsOfType<T>(includeInactive);
    }

    public static T FindObjectOfType<T>(this MonoBehaviour m, bool includeInactive)
    {
        return Toolkit.FindObjectOfType<T>(includeInactive);
    }

    public static T GetComponentInChildren<T>(this MonoBehaviour m, bool includeInactive)
    {
        var components = m.GetComponentsInChildren<T>(includeInactive);
        // Returns the first match in hierarchy order, or default(T) when none is found.
        return components.Length == 0 ? default(T) : components[0];
    }

    public static bool Contains<T>(this T[] array, T item)
    {
        // A null or empty array counts as not containing the item.
        if (array == null || array.Length == 0)
            return false;

        foreach (var e in array)
            if (e.Equals(item))
                return true;
        return false;
    }


    // UNITY EXTENSIONS

    public static Vector3 GetHorizontalForward(this Transform t)
    {
        // Keeps the horizontal part of forward without normalising, so its length shrinks as the
        // transform pitches; looking 60° down gives length 0.5.
        var v = t.forward;
        v.y = 0;
        return v;
    }

    public static Vector2 XZ(this Vector3 v)
    {
        return new Vector2(v.x, v.z);
    }

    public static Vector2 XY(this Vector3 v)
    {
        return new Vector2(v.x, v.y);
    }

    public static Vector2 YZ(this Vector3 v)
    {
        return new Vector2(v.y, v.z);
    }

    /// <summary>
    /// "RRGGBB" in hex, e.g. red gives "FF0000".
    /// </summary>
    public static string ToHexStringRGB(this Color color)
    {
        // Each channel is clamped to 0..1 and rounded to the nearest of 0..255, and alpha is
        // dropped; e.g. 0.5 gives 128, written "80".
        return string.Format("{0:X2}{1:X2}{2:X2}",
            (int)(Mathf.Clamp01(color.r) * 255 + 0.5f),
            (int)(Mathf.Clamp01(color.g) * 255 + 0.5f),
            (int)(Mathf.Clamp01(color.b) * 255 + 0.5f));
    }

    public static Vector2 ScreenToGUIPoint(this Camera camera, Vector2 screenPoint)
    {
        // Divides by GUI.Scale and flips y, because screen y grows up from the bottom and GUI y
        // grows down from the top; with retina on a 2048-high screen, screen y 100 gives 1024 - 50
        // = 974.
        return new Vector2(screenPoint.x / GUI.Scale, GUI.Height - (screenPoint.y / GUI.Scale));
    }

    public static Vector2 WorldToGUIPoint(this Camera camera, Vector3 worldPoint)
    {
        return camera.ScreenToGUIPoint(camera.WorldToScreenPoint(worldPoint));
    }
}
