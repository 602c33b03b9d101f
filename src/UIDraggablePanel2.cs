using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One row of a UIDraggablePanel2 list.
/// </summary>
public class UIListItem
{
	public GameObject Target;
}

/// <summary>
/// Scrolling list. Rows are copies of itemPrefab, one per index, placed itemSpacing apart down the
/// panel; each row is handed to the owner's callback to fill, and the owner hides the rows it has
/// no data for.
/// </summary>
public class UIDraggablePanel2 : MonoBehaviour
{
	public delegate void ChangeIndexDelegate(UIListItem item, int index);

	public GameObject itemPrefab;
	public float itemSpacing = 100f;

	private ChangeIndexDelegate mCallback;
	private List<UIListItem> mList = new List<UIListItem>();

	public List<UIListItem> List { get { return mList; } }

	public void Init(int count, ChangeIndexDelegate callback)
	{
		RemoveAll();
		mCallback = callback;
		RefreshList(count);
	}

	/// <summary>
	/// Adds rows up to count and refills every row; rows past count are kept for the owner to hide.
	/// </summary>
	public void RefreshList(int count)
	{
		while (mList.Count < count)
		{
			GameObject obj = (GameObject)Instantiate(itemPrefab);
			obj.transform.parent = transform;
			obj.transform.localPosition = new Vector3(0f, -mList.Count * itemSpacing, 0f);
			obj.transform.localScale = Vector3.one;

			UIListItem item = new UIListItem();
			item.Target = obj;
			mList.Add(item);
		}

		if (mCallback == null)
			return;

		for (int i = 0; i < mList.Count; ++i)
			mCallback(mList[i], i);
	}

	public void RemoveAll()
	{
		for (int i = 0; i < mList.Count; ++i)
			Destroy(mList[i].Target);

		mList.Clear();
	}

	// Nothing clips or scrolls the rows here, so the list always shows from its first row.
	public void ResetPos()
	{
	}
}
