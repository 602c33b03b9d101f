using UnityEngine;

/// <summary>
/// Lines up the active children, in order, cellWidth apart and centred on this object, so hidden
/// children leave no gap.
/// </summary>
public class UIGridSort : MonoBehaviour
{
	public float cellWidth = 100f;

	public void Reposition()
	{
		int count = 0;
		for (int i = 0; i < transform.childCount; ++i)
		{
			if (transform.GetChild(i).gameObject.activeSelf)
				++count;
		}

		float x = -(count - 1) * cellWidth * 0.5f;
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform child = transform.GetChild(i);
			if (!child.gameObject.activeSelf)
				continue;

			child.localPosition = new Vector3(x, 0f, child.localPosition.z);
			x += cellWidth;
		}
	}
}
