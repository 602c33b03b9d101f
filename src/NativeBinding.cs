/*
 * Forwards calls from Unity script to methods on the current Android activity through the JNI
 * bridge. Each static method reads the activity from the UnityPlayer class's static
 * currentActivity field and disposes the class handle. It then calls one named Java method with
 * its arguments. Only AppInstalled reads a result back, a boolean.
 */
using UnityEngine;

public class NativeBinding : MonoBehaviour 
{
	public static void CopyUID (string strId)
	{
		AndroidJavaObject currentActivity;
		using (AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			currentActivity = player.GetStatic<AndroidJavaObject>("currentActivity");
		}
		
		// The activity reference is still used after the using block, because only the
		// AndroidJavaClass wrapper is disposed there. The Java method name must match a method
		// that the activity defines, or the call fails at run time.
		currentActivity.Call("CopyUID", strId);
	}

	public static void ExecuteExternalApp(string strPackageName)
	{
		AndroidJavaObject currentActivity;
		using (AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			currentActivity = player.GetStatic<AndroidJavaObject>("currentActivity");
		}
		
		currentActivity.Call("ExecuteInstalledApp", strPackageName);
	}

	public static bool AppInstalled(string strPackageName)
	{
		AndroidJavaObject currentActivity;
		using (AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			currentActivity = player.GetStatic<AndroidJavaObject>("currentActivity");
		}

		// Call<bool> converts the Java boolean return value into a C# bool.
		bool isInstall = currentActivity.Call<bool>("IsAppInstalled", strPackageName);
		return isInstall;
	}
	
	public static void SendEmailForAndroid(string strURL, string strTitle)
	{
		AndroidJavaObject currentActivity;
		using (AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			currentActivity = player.GetStatic<AndroidJavaObject>("currentActivity");
		}
		
		currentActivity.Call("sendEmail", strURL, strTitle);
	}

	public static void ShowProgressDialog(bool isShow)
	{
		AndroidJavaObject currentActivity;
		using (AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			currentActivity = player.GetStatic<AndroidJavaObject>("currentActivity");
		}

        currentActivity.Call("ShowProgressDialog", isShow);
	}
}
