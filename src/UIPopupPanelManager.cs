using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Opens and closes the popup panels in layers. PlayPopup opens a panel in a new layer above the
/// last; Play opens panels in the top layer, or, while a panel of that layer is still moving or
/// closing, or the panel itself is open, keeps them until it is free. A layer whose panels have all
/// closed is dropped, and the layer below gets the focus back.
/// </summary>
public class UIPopupPanelManager : MonoBehaviour
{
	// Smaller z is nearer the camera, so each layer sits this much in front of the one below.
	const float LAYER_DEPTH = -50f;
	// In front of every layer.
	public const float MaxLayerDepth = -1000f;

	private static UIPopupPanelManager instance = null;
	static UIPopupPanelManager Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject obj = new GameObject("UIPopupPanelManager");
				instance = obj.AddComponent<UIPopupPanelManager>();
			}
			return instance;
		}
	}

	private List<List<UIPopupPanel>> mLayers = new List<List<UIPopupPanel>>();
	private Queue<UIPopupPanel> mReserved = new Queue<UIPopupPanel>();

	public static void PlayPopup(UIPopupPanel panel)
	{
		UIPopupPanelManager mgr = Instance;
		mgr.Remove(panel);

		List<UIPopupPanel> top = mgr.Top;
		if (top != null)
		{
			for (int i = 0; i < top.Count; ++i)
			{
				if (!IsClosed(top[i]))
					top[i].LostFocus();
			}
		}

		mgr.mLayers.Add(new List<UIPopupPanel>());
		mgr.Open(panel);
	}

	public static void Play(params UIPopupPanel[] panels)
	{
		UIPopupPanelManager mgr = Instance;
		// The whole group opens together, even if the first of them starts an in animation.
		bool isFree = mgr.mReserved.Count == 0 && mgr.IsTopFree();
		for (int i = 0; i < panels.Length; ++i)
		{
			if (isFree && !mgr.IsOpen(panels[i]))
				mgr.Open(panels[i]);
			else
				mgr.mReserved.Enqueue(panels[i]);
		}
	}

	public static void CloseAll()
	{
		UIPopupPanelManager mgr = Instance;
		List<List<UIPopupPanel>> layers = new List<List<UIPopupPanel>>(mgr.mLayers);
		mgr.mLayers.Clear();
		mgr.mReserved.Clear();

		for (int i = 0; i < layers.Count; ++i)
		{
			for (int k = 0; k < layers[i].Count; ++k)
			{
				if (layers[i][k] != null && layers[i][k].gameObject.activeSelf)
					layers[i][k].OutNow();
			}
		}
		UIPopupLayerPanel.ClearLayerValue();
	}

	void Update()
	{
		List<UIPopupPanel> top = Top;
		if (top != null)
			top.RemoveAll(IsClosed);

		while (mReserved.Count > 0 && IsTopFree() && !IsOpen(mReserved.Peek()))
			Open(mReserved.Dequeue());

		top = Top;
		if (top != null && top.Count == 0)
		{
			mLayers.RemoveAt(mLayers.Count - 1);

			top = Top;
			if (top != null)
			{
				top.RemoveAll(IsClosed);
				for (int i = 0; i < top.Count; ++i)
					top[i].Focus();
			}
		}
	}

	List<UIPopupPanel> Top
	{
		get { return mLayers.Count > 0 ? mLayers[mLayers.Count - 1] : null; }
	}

	void Open(UIPopupPanel panel)
	{
		if (mLayers.Count == 0)
			mLayers.Add(new List<UIPopupPanel>());

		Vector3 pos = panel.transform.localPosition;
		pos.z = (mLayers.Count - 1) * LAYER_DEPTH;
		panel.transform.localPosition = pos;

		Top.Add(panel);
		panel.In();
	}

	void Remove(UIPopupPanel panel)
	{
		for (int i = 0; i < mLayers.Count; ++i)
			mLayers[i].Remove(panel);
	}

	bool IsTopFree()
	{
		List<UIPopupPanel> top = Top;
		if (top == null)
			return true;

		for (int i = 0; i < top.Count; ++i)
		{
			// Moving in or out, or closing.
			if (!IsClosed(top[i]) && !top[i].IsStopAnimation)
				return false;
		}
		return true;
	}

	bool IsOpen(UIPopupPanel panel)
	{
		for (int i = 0; i < mLayers.Count; ++i)
		{
			if (mLayers[i].Contains(panel) && !IsClosed(panel))
				return true;
		}
		return false;
	}

	static bool IsClosed(UIPopupPanel panel)
	{
		return panel == null || !panel.gameObject.activeSelf;
	}
}
