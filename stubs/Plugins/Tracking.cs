// Stands in for the tracking and analytics SDKs (Partytrack, Adbrix, Google Analytics): every call
// is taken and has no effect.

public static class Partytrack
{
	public static void start(int app_id, string app_key)
	{
	}

	public static void disableAdvertisementOptimize()
	{
	}
}

public class AdbrixManager
{
	static AdbrixManager sInstance = new AdbrixManager();
	public static AdbrixManager Instance { get { return sInstance; } }

	public void EndSession()
	{
	}
}

public class GAEvent
{
	public GAEvent(string category, string action, string label = null)
	{
	}
}

public class GoogleAnalytics
{
	static GoogleAnalytics sInstance = new GoogleAnalytics();
	public static GoogleAnalytics Instance { get { return sInstance; } }

	public void Add(GAEvent evt)
	{
	}

	public void Dispatch()
	{
	}
}
