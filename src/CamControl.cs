using UnityEngine;

/// <summary>
/// The world map camera rig. Its object is what moves (SpringPosition springs it back into
/// bounds); the zoom value scales the camera's starting orthographic size, so 1 shows a 640x960
/// view and larger values show more of the map.
/// </summary>
public class CamControl : MonoBehaviour
{
	[SerializeField] private Camera targetCamera;

	private float mDefaultSize;
	private float mZoomValue = 1f;

	public Vector3 Position { get { return transform.localPosition; } }
	public float ZoomValue { get { return mZoomValue; } }

	void Awake()
	{
		mDefaultSize = targetCamera.orthographicSize;
	}

	/// <summary>
	/// Moves at once: drags call this every frame, so the easing time is not needed.
	/// </summary>
	public void MoveBy(float x, float y, float time)
	{
		transform.localPosition += new Vector3(x, y, 0f);
	}

	public void OnZoom(float zoom_value)
	{
		mZoomValue = zoom_value;
		targetCamera.orthographicSize = mDefaultSize * zoom_value;
	}
}
