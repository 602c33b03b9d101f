/*
 * Turns out-of-game touch and key input into camera movement: drags from the drag processor pan
 * the camera, releasing a drag starts a drift that slows down, two moving fingers pinch-zoom, and
 * Escape or Q on the world map opens a quit prompt. SetActivate(true) must be called first,
 * because it subscribes the drag handlers and Update returns early while inactive. Dragging,
 * drifting and zooming share the velocity fields and state flags, which Stop resets. After a drift
 * or pinch, CheckCamBound works out a clamped position from the area size set by UpdateAreaInfo,
 * and BackToBound springs the camera there.
 */
using UnityEngine;
using LitJson;
using static CommonDefine;

public class OutGameInput : MonoBehaviour
{
    [SerializeField] private GameObject objDragProcessor;
    [SerializeField] private CamControl camControl;

    private Vector2 tempVelocity = Vector2.zero;
    /// <summary>
    /// Last nonzero drag delta; OnDragEnd uses it as the release speed.
    /// </summary>
    private Vector2 touchVelocity = Vector2.zero;
    private Vector3 prevDragPos = Vector3.zero;
    private Vector2 driftVelocity = Vector2.zero;

    [SerializeField] private float RELEASE_ACCEL = 1f;
    [SerializeField] private float INPUT_RATIO = 1.2f;
    [SerializeField] private float RELEASE_FRICTION = 0.9f;
    /// <summary>
    /// Drift stops once both axes fall below this. Example: a drift of 30 multiplied by 0.9 each
    /// frame drops below 3 on the 22nd frame.
    /// </summary>
    [SerializeField] private float DRIFT_MIN_VALUE = 3f;

    [SerializeField] private float PINCH_ZOOM_SPEED = 0.025f;
    /// <summary>
    /// Upper clamp for pinch zoom; the lower clamp comes from AreaManager.ZOOM_NORMAL_VALUE.
    /// </summary>
    [SerializeField] private float MAX_ZOOM_INPUT_VALUE = 2.5f;

    private bool mIsDrifting = false;
    private bool mIsActivated = false;
    private bool mIsPinchZoom = false;
    private bool mIsDragging = false;
    /// <summary>
    /// Set and cleared by the popup layer events; while true, drags don't pan and a release starts
    /// no drift.
    /// </summary>
    private bool mIsExistPopup = false;
    
    /// <summary>
    /// Area size used by CheckCamBound; zero until UpdateAreaInfo runs.
    /// </summary>
    private float areaScrollWidth = 0;
    private float areaScrollHeight = 0;

    private Defines.VoidDelegate mCallback;

    /// <summary>
    /// A drift alone does not count as processing.
    /// </summary>
    public bool IsProcessing
    {
        get
        {
            return mIsPinchZoom || mIsDragging;
        }
    }

    void Awake()
    {
    }

    void OnEnable()
    {
        // Subscribed on enable and removed on disable, so the static events don't reach a disabled
        // component.
        UIPopupLayerPanel.onPopupShow += OnPopupShow;
        UIPopupLayerPanel.onPopupClear += OnPopupClear;
    }

    void OnDisable()
    {
        UIPopupLayerPanel.onPopupShow -= OnPopupShow;
        UIPopupLayerPanel.onPopupClear -= OnPopupClear;
    }

    private void OnClickExit()
    {
        // Used as the quit popup's callback: it ends the session and requests logout before
        // quitting.
        AdbrixManager.Instance.EndSession();
        Server.Instance.ReqLogout();
        Application.Quit();
    }

    void Update()
    {
        if (!mIsActivated)
        {
            return;
        }

        // Handling the key ends the frame even when no popup opens, so no zoom or drift step runs
        // that frame.
        if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Q))
        {
            if (PhaseManager.Instance.CurrentPhase == Phase.Worldmap)
            {
                var isPlayingDropAni = (FindObjectsOfType(typeof(UIPopupDropAniPanel)) as UIPopupDropAniPanel[]);

                // 랭크업 연출, 냥코왕국 연출이 없을때만 게임종료팝업 활성
                if (isPlayingDropAni == null || isPlayingDropAni.Length == 0)
                {
                    // 공지사항 패널이 올라와있다면 
                    var panelNotice = OutGameUI.Instance.GetPopupPanel(OutGameUI.PopupType.Notice) as PanelPopupNotice;
                    // An open notice panel is closed before the quit prompt is shown.
                    if (panelNotice.IsActivated())
                    {
                        // 닫아주고
                        panelNotice.Close();
                    }

                    var panelMsg = GlobalUI.Instance.PopupImgMsg;
                    // 메세지창 비활성화 상태라면
                    if (panelMsg._activeSelf == false)
                    {
                        panelMsg.SetCallback(OnClickExit);
                        panelMsg.transform.localPosition = new Vector3(0, 0, -200.0f);
                        panelMsg.Show(PanelPopupMsg.PopupMsgType.TwoButton,
                            Localization.Localize("Popup_Guest_DeleteAccount_Title"),
                            Localization.Localize("Popup_Msg_Exit_Game"), "ranking_yukichi_sad");
                    }
                }
            }
            return;
        }

        // The pinch branch comes first, so a drift doesn't advance while two fingers are down.
        if (Input.touchCount == 2)
        {
            Touch touchZero = Input.GetTouch(0);
            Touch touchOne = Input.GetTouch(1);

            // Move의 경우에만 줌 pinch zoom
            if (touchZero.phase == TouchPhase.Moved && touchOne.phase == TouchPhase.Moved)
            {
                Vector2 prePosOne = touchZero.position - touchZero.deltaPosition;
                Vector2 prePosTwo = touchOne.position - touchOne.deltaPosition;

                float preTouchDeltaMag = (prePosOne - prePosTwo).magnitude;
                float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

                // Positive when the fingers move closer. Example: 300 apart to 280 gives 20, times
                // 0.025, so 0.5 is added to ZoomValue, which widens the view that CheckCamBound
                // measures.
                float deltaMagnitudeDiff = preTouchDeltaMag - touchDeltaMag;

                float zoomValue = camControl.ZoomValue + (deltaMagnitudeDiff * PINCH_ZOOM_SPEED);
                zoomValue = Mathf.Clamp(zoomValue, AreaManager.Instance.ZOOM_NORMAL_VALUE, MAX_ZOOM_INPUT_VALUE);
                
                camControl.OnZoom(zoomValue);

                // Stays true until OnDragEnd clears it, which blocks panning for the rest of the
                // gesture.
                mIsPinchZoom = true;
            }
        }
        else if (mIsDrifting)
        {
            MoveCam(driftVelocity);

            //체크
            var backToBound = CheckCamBound();
            // Vector3.one means the camera is inside the bounds.
            if (backToBound != Vector3.one)
            {
                Stop();
                BackToBound(backToBound);
            }
            else
            {
                // Friction is applied after the move, so the first drift frame moves at full
                // release speed.
                driftVelocity *= RELEASE_FRICTION;

                if (Mathf.Abs(driftVelocity.x) < DRIFT_MIN_VALUE && Mathf.Abs(driftVelocity.y) < DRIFT_MIN_VALUE)
                {
                    Stop();
                }
            }
        }
    }

    /// <summary>
    /// Missing area data falls back to a 2048 by 2048 area.
    /// </summary>
    public void UpdateAreaInfo(int area_id)
    {
        var areaData = InfoManager.Instance.GetAreaData(area_id);
        if (areaData == null)
        {
            areaScrollWidth = 2048;
            areaScrollHeight = 2048;
        }
        else
        {
            areaScrollWidth = (float)areaData.width;
            areaScrollHeight = (float)areaData.height;
        }
    }

    private void OnPopupShow()
    {
        mIsExistPopup = true;
    }

    private void OnPopupClear()
    {
        mIsExistPopup = false;
    }

    public void SetActivate(bool active)
    {
        // Repeated calls are ignored, so the drag handlers are never subscribed twice.
        if (mIsActivated == active)
            return;

        mIsActivated = active;

        objDragProcessor.SetActive(active);

        if (active)
        {
            DragProcessor.OnDragStart += OnDragStart;
            DragProcessor.OnDragging += OnDragging;
            DragProcessor.OnDragEnd += OnDragEnd;
        }
        else
        {
            DragProcessor.OnDragStart -= OnDragStart;
            DragProcessor.OnDragging -= OnDragging;
            DragProcessor.OnDragEnd -= OnDragEnd;
        }
    }

    /// <summary>
    /// Stops all motion, unsubscribes the handlers and forgets the popup state.
    /// </summary>
    public void Clear()
    {
        Stop();
        SetActivate(false);
        mIsExistPopup = false;
    }

    public void SetCallback(Defines.VoidDelegate callback)
    {
        mCallback = callback;
    }

    #region Touch event

    private void OnDragStart(Vector3 pos)
    {
        prevDragPos = pos;
        Stop();
        // A drag that starts over a UI object is not claimed here; OnDragging claims it later once
        // nothing is hovered.
        mIsDragging = (UICamera.hoveredObject == null);
    }

    private void OnDragging(Vector3 pos)
    {
        // 핀치줌,팝업 중일시 리턴
        if (mIsPinchZoom)
        {
            return;
        }

        if (!mIsDragging)
        {
            if (UICamera.hoveredObject != null)
            {
                return;
            }

            mIsDragging = true;
        }

        // Checked after the drag is claimed, so OnDragEnd also sees the popup and stops without
        // drifting.
        if (mIsExistPopup)
        {
            return;
        }

        if (mCallback != null)
        {
            // Runs on every drag event that passes the checks, even one with a zero delta.
            mCallback();
        }

        // The delta is measured from the last position that moved the camera, because prevDragPos
        // only advances when the delta is nonzero.
        tempVelocity.x = (pos.x - prevDragPos.x);
        tempVelocity.y = (pos.y - prevDragPos.y);

        if (tempVelocity != Vector2.zero)
        {
            touchVelocity = tempVelocity;

            MoveCam(touchVelocity);

            prevDragPos = pos;
        }
    }

    private void OnDragEnd(Vector3 pos)
    {
        // An unclaimed drag or an open popup ends with everything stopped and the pinch flag
        // reset.
        if (mIsDragging == false || mIsExistPopup == true)
        {
            mIsPinchZoom = false;
            Stop();
            return;
        }

        if (mIsPinchZoom)
        {
            mIsPinchZoom = false;

            Stop();

            // A pinch ends with no drift, only a correction back inside the bounds.
            var backToBound = CheckCamBound();
            if (backToBound != Vector3.one)
            {
                BackToBound(backToBound);
            }
        }
        else
        {
            // Example: a last delta of (12, -5) with RELEASE_ACCEL 1 starts a drift of (12, -5)
            // that then shrinks by 0.9 each frame.
            driftVelocity = touchVelocity * RELEASE_ACCEL;
            mIsDrifting = true;
        }
    }

    #endregion

    #region move

    private void MoveCam(Vector2 next_pos)
    {
        // Deltas of 0.001 or less on both axes are ignored.
        if (Mathf.Abs(next_pos.x) > 0.001f || Mathf.Abs(next_pos.y) > 0.001f)
        {
            // The delta is negated and scaled by INPUT_RATIO, so the camera moves against the
            // finger.
            camControl.MoveBy(-next_pos.x * INPUT_RATIO, -next_pos.y * INPUT_RATIO, 0.05f);
        }
    }

    private void Stop()
    {
        touchVelocity = Vector2.zero;
        driftVelocity = Vector2.zero;
        mIsDrifting = false;
        mIsDragging = false;

        // Disabling SpringPosition cancels any bounce back, so it doesn't fight new input.
        SpringPosition s = camControl.GetComponent<SpringPosition>();
        if (s != null)
        {
            s.enabled = false;
        }
    }
    
    #endregion

    #region bound

    private Vector3 CheckCamBound()
    {
        Vector3 camPos = camControl.Position;
        // A 640 by 960 view scaled by zoom. Example: area width 2048 at zoom 1 gives outX (2048 -
        // 640) / 2 = 704, so camera x 800 is pulled to 704; at zoom 4 the view is 2560 wide, wider
        // than the area, so x goes to 0.
        float displayWidth = 640f * camControl.ZoomValue;
        float displayHeight = 960f * camControl.ZoomValue;

        float outX = (areaScrollWidth - displayWidth) * 0.5f;
        float outY = (areaScrollHeight - displayHeight) * 0.5f;

        Vector3 targetPos = camPos;
        if (Mathf.Abs(camPos.x) > outX)
        {
            if (displayWidth > areaScrollWidth)
                targetPos.x = 0;
            else
                targetPos.x = Mathf.Sign(camPos.x) * outX;
        }

        if (Mathf.Abs(camPos.y) > outY)
        {
            if (displayHeight > areaScrollHeight)
                targetPos.y = 0;
            else
                targetPos.y = Mathf.Sign(camPos.y) * outY;
        }

        if (targetPos != camPos)
        {
            // The returned target always has z 0.
            targetPos.z = 0;
            return targetPos;
        }
        else
        {
            return Vector3.one;
        }
    }

    private void BackToBound(Vector3 target)
    {
        // Spring strength 10; ignoreTimeScale lets the bounce run even when time is scaled or
        // paused.
        SpringPosition ss = SpringPosition.Begin(camControl.gameObject, target, 10);
        ss.ignoreTimeScale = true;
    }

    #endregion
}
