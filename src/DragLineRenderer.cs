/*
 * Draws the drag path by moving this object's TrailRenderer to the touch point every frame while
 * input is held. Update runs a small state machine on InputHelper: IsPressed starts a drag,
 * IsPress turning false ends it, and the frames in between move the trail.
 */
using UnityEngine;

/// <summary>
/// 드래그 하는 방향을 라인으로 보여줌
/// </summary>
[RequireComponent( typeof( TrailRenderer ) )]
public class DragLineRenderer : MonoBehaviour
{
    public Camera gameCamera;

    bool m_isDraging = false;
    TrailRenderer m_trailRenderer = null;
    Transform m_trailRendererTransform = null;

    void Awake()
    {
        m_trailRenderer = GetComponent<TrailRenderer>();
        m_trailRendererTransform = m_trailRenderer.transform;


        // if null then main camera !
        if( gameCamera == null )
            gameCamera = Camera.main;
    }

    void Update()
    {
        if( m_isDraging == false && InputHelper.IsPressed )
        {
            StartDrag();
        }
        else if( m_isDraging && InputHelper.IsPress == false )
        {
            StopDrag();
        }
        else if( m_isDraging )
        {
            UpdateDrag();
        }
    }

    void StartDrag()
    {
        m_isDraging = true;
    }

    void StopDrag()
    {
        m_isDraging = false;
    }

    void UpdateDrag()
    {
        Vector3 vTouchPos = InputHelper.TouchPos;
        // ScreenToWorldPoint reads z as the distance from the camera, so the trail follows one
        // unit in front of it.
        vTouchPos.z = 1;
        m_trailRendererTransform.position = gameCamera.ScreenToWorldPoint( vTouchPos );
    }
}
