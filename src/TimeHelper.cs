/*
 * These wrap Unity's clocks in seconds: Time.time follows timeScale, while realtimeSinceStartup
 * does not.
 */
using UnityEngine;

public static class TimeHelper
{
	public static float time { get { return Time.time; } }
	public static float realtimeSinceStartup { get { return Time.realtimeSinceStartup; } }
}
