// Stand-in for NGUI's layout parts: grid and table, anchor, viewport, draggable panel and the
// springs that move an object to a target over frames.
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;

	void Start()
	{
		Reposition();
	}

	// Places the active children cell by cell, in child order, starting at this object's origin.
	public void Reposition()
	{
		int x = 0, y = 0;
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform t = transform.GetChild(i);
			if (!t.gameObject.activeSelf)
				continue;
			float z = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal ? new Vector3(cellWidth * x, -cellHeight * y, z) : new Vector3(cellWidth * y, -cellHeight * x, z);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
	}
}

// A table sizes its cells by their drawn bounds; with nothing drawn, it lays out as a grid.
public class UITable : UIGrid
{
}

public class UIAnchor : MonoBehaviour
{
	public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }

	public Side side = Side.Center;
}

public class UIViewport : MonoBehaviour
{
	public float fullSize = 1f;
}

public class UIDraggablePanel : MonoBehaviour
{
	// Springs the content back inside the panel's clip area. Nothing has a drawn size here, so the
	// content is always inside and nothing moves.
	public bool RestrictWithinBounds(bool instant)
	{
		return false;
	}
}

public class SpringPosition : MonoBehaviour
{
	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public bool ignoreTimeScale = false;

	void Update()
	{
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		// Each millisecond closes the fraction strength/1000 of the remaining distance.
		float factor = 1f - Mathf.Pow(1f - 0.001f * strength, Mathf.RoundToInt(Mathf.Min(delta, 1f) * 1000f));
		Vector3 pos = Vector3.Lerp(transform.localPosition, target, factor);
		if ((target - pos).magnitude < 0.01f)
		{
			pos = target;
			enabled = false;
		}
		transform.localPosition = pos;
	}

	public static SpringPosition Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPosition sp = go.GetComponent<SpringPosition>();
		if (sp == null)
			sp = go.AddComponent<SpringPosition>();
		sp.target = pos;
		sp.strength = strength;
		sp.enabled = true;
		return sp;
	}
}

// Springs a draggable panel's content to a target position.
public class SpringPanel : SpringPosition
{
}
