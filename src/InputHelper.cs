using UnityEngine;

/// <summary>
/// The pointer: the mouse, which on a device also reports the first touch.
/// </summary>
public static class InputHelper
{
	// Held down this frame.
	public static bool IsPress { get { return Input.GetMouseButton(0); } }
	// Went down this frame.
	public static bool IsPressed { get { return Input.GetMouseButtonDown(0); } }
	public static Vector3 TouchPos { get { return Input.mousePosition; } }
}
