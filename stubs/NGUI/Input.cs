// Stand-in for NGUI's input: UICamera sends the touch events as messages, and the event listener,
// button, checkbox and input field answer them. The host plays the raycast: it sets hoveredObject
// and sends OnPress(true), OnPress(false) and OnClick through UICamera.Notify.
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class UICamera : MonoBehaviour
{
	public static GameObject hoveredObject;

	// Layers whose objects receive events; 0 turns this camera's input off.
	public LayerMask eventReceiverMask = -1;

	public Camera cachedCamera { get { return camera; } }

	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go != null && go.activeInHierarchy)
			go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}
}

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);

	// Seconds left before the next click is taken; each click taken sets it, and the game's
	// scene scripts count it down every frame.
	public static float _OnClickEnabledTime;
	const float CLICK_LOCK_TIME = 0.2f;

	public VoidDelegate onClick;

	void OnClick()
	{
		if (_OnClickEnabledTime > 0f || onClick == null)
			return;
		_OnClickEnabledTime = CLICK_LOCK_TIME;
		onClick(gameObject);
	}

	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		return listener != null ? listener : go.AddComponent<UIEventListener>();
	}
}

public class UIButton : MonoBehaviour
{
	// Turns the collider (the click target) on or off, or the button itself when it has none.
	public bool isEnabled
	{
		get { Collider c = collider; return c != null ? c.enabled : enabled; }
		set { Collider c = collider; if (c != null) c.enabled = value; else enabled = value; }
	}
}

public class UICheckbox : MonoBehaviour
{
	[SerializeField] bool mChecked = true;
	// Who hears of a change, and by which message, as the prefab sets them.
	public GameObject eventReceiver;
	public string functionName = "OnActivate";

	public bool isChecked
	{
		get { return mChecked; }
		set
		{
			if (mChecked == value)
				return;
			mChecked = value;
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
				eventReceiver.SendMessage(functionName, mChecked, SendMessageOptions.DontRequireReceiver);
		}
	}

	// Runs before the UIEventListener added later, so its handler sees the new state.
	void OnClick()
	{
		if (enabled)
			isChecked = !mChecked;
	}
}

public class UIInput : MonoBehaviour
{
	[SerializeField] string mText = "";

	public string text { get { return mText; } set { mText = value ?? ""; } }

	// Typed characters, as UICamera sends them to the selected input.
	void OnInput(string input)
	{
		mText += input;
	}
}
