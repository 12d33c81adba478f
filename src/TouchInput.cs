/*
 * Reads one pointer from the first touch or, with no touches, from the mouse, so callers treat
 * touch and desktop alike.
 */
using UnityEngine;

public static class TouchInput
{
	public static Vector2 PrimaryTouchPosition()
	{
		foreach(var touch in Input.touches){
			return new Vector2(touch.position.x, touch.position.y);
		}
		return Input.mousePosition;
	}

	public static bool PrimaryTouchDown()
	{
		foreach(var touch in Input.touches){
			return (touch.phase != TouchPhase.Ended);
		}
		return Input.GetMouseButton(0);
	}
}
