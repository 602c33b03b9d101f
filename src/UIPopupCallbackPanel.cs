using UnityEngine;

/// <summary>
/// A popup that calls back once when it closes.
/// </summary>
public class UIPopupCallbackPanel : UIPopupPanel
{
	public delegate void VoidDelegate();

	private VoidDelegate mCallback;

	public void SetCallback(VoidDelegate callback)
	{
		mCallback = callback;
	}

	protected override void OnOut()
	{
		base.OnOut();

		// Cleared before the call, so a callback that sets a new one keeps it.
		VoidDelegate callback = mCallback;
		mCallback = null;
		if (callback != null)
			callback();
	}
}
