/*
 * Offers a static StartCoroutine that never runs the given routine and only logs a warning.
 */
using UnityEngine;
using System.Collections;

public class EditorCoroutiner
{
    public static void StartCoroutine(IEnumerator routine)
    {
        Debug.LogWarning("shouldn't be called");
    }
}
