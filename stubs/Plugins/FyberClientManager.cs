// Stands in for the video ad service: no ad is shown, and every requested video counts as watched.
using System;

public class FyberClientManager
{
	static FyberClientManager sInstance = new FyberClientManager();
	public static FyberClientManager Instance { get { return sInstance; } }

	public Action onVideoComplete;

	public void RequestBrandEngageOffers(string currency, bool show_toast)
	{
		if (onVideoComplete != null)
			onVideoComplete();
	}
}
