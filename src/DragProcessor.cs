using UnityEngine;
using System;

/// <summary>
/// Turns the pointer into drag events while its object is active: OnDragStart on press,
/// OnDragging every frame it is held (the press frame too), OnDragEnd on release. Positions are
/// in screen pixels.
/// </summary>
public class DragProcessor : MonoBehaviour
{
	public static event Action<Vector3> OnDragStart = delegate { };
	public static event Action<Vector3> OnDragging = delegate { };
	public static event Action<Vector3> OnDragEnd = delegate { };

	// Where the current drag began; zero while no drag is under way.
	public static Vector3 DragStartPos { get; private set; }

	private bool mIsDragging = false;

	void Update()
	{
		if (InputHelper.IsPressed)
		{
			mIsDragging = true;
			DragStartPos = InputHelper.TouchPos;
			OnDragStart(DragStartPos);
		}

		if (!mIsDragging)
			return;

		if (InputHelper.IsPress)
		{
			OnDragging(InputHelper.TouchPos);
		}
		else
		{
			mIsDragging = false;
			DragStartPos = Vector3.zero;
			OnDragEnd(InputHelper.TouchPos);
		}
	}

	void OnDisable()
	{
		mIsDragging = false;
		DragStartPos = Vector3.zero;
	}
}
