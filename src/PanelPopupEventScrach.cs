/*
 * Runs an event scratch card: the player rubs off a cover texture to reveal a reward whose item,
 * count and pay type come from the main player's event_Scrach fields. Show picks a silver or gold
 * backing from event_ScrachState and fills in the reward labels. On each update until the reward
 * opens, ScrachMove maps the pointer to cover pixels, PaintLine clears them, and OnCheckDragging
 * plays the loop sound and reveals the reward after 25000 cleared pixels. The OK button sends the
 * matching event step to AreaManager and unhooks itself. On going out, ResetCover writes the saved
 * pixels back into baseTex and Clear restores the covered state and the button handler.
 */
using UnityEngine;

public class PanelPopupEventScrach : UIPopupDropAniPanel
{
    /// <summary>
    /// Ok 버튼.
    /// Ok button.
    /// </summary>
    [SerializeField]
    private GameObject btnSelect;
    [SerializeField]
    private UISprite ItemSprite;

    [SerializeField]
    private UILabel ItemName_label;

    [SerializeField]
    private UILabel ItemMenual_label;

    [SerializeField]
    private GameObject ItemResult;
    [SerializeField]
    private GameObject Cover;

    [SerializeField]
    private GameObject PopUpHeadName;
    [SerializeField]
    private GameObject SpriteGuide;

    [SerializeField]
    private Animation[] itemOutAni;

    [SerializeField]
    private GameObject itemImage;

    [SerializeField]
    private Animation aniItemEffect;

    public Texture2D baseTex;

    public UISprite SpriteBackImage;

    /// <summary>
    /// Number of pixels PaintLine has cleared to zero alpha since the last Clear; ResetCover does
    /// not touch it here.
    /// </summary>
    int ScratchCunt = 0;

    int layermask;

    Defines.ItemData mItemInvenData;

    private AudioSource mLoopAudio = null;

    /// <summary>
    /// Filled in OnEnable; ScrachMove needs it set before the first press.
    /// </summary>
    UICamera cameraTarget;

    /// <summary>
    /// True once the reward is shown; it blocks further scratching until Clear.
    /// </summary>
    bool IsOpenItem = false;

    /// <summary>
    /// Registers the OK handler; OnClick later removes it and Clear puts it back.
    /// </summary>
    private void Awake()
    {
        mLayerValue = 131072;

        UIEventListener.Get(btnSelect).onClick = OnClick;
        if (ItemResult.activeSelf)
        {
            ItemResult.SetActive(false);
        }
    }

    /// <summary>
    /// Snapshot of baseTex taken in Start, used by ResetCover to undo scratching.
    /// </summary>
    private Color[] mOriginCover = null;

    private float[] mAlphaBuffer = null;

    private float alpavalue = 0f;

    private Rect sourceRect;


    private void Start()
    {
        // The texture must be readable for GetPixels; the snapshot holds the fully covered state.
        mOriginCover = baseTex.GetPixels();
        layermask = 1 << LayerMask.NameToLayer("ScrachMove");
    }
    private void OnEnable()
    {
        cameraTarget = OutGameUI.Instance.cameraTarget;
    }

    /// <summary>
    /// Returns the popup to its unscratched state: result hidden, cover and guide visible, count
    /// zeroed, the button handler hooked again and scratching allowed.
    /// </summary>
    void Clear(){
        if (ItemResult.activeSelf)
        {
            ItemResult.SetActive(false);
        }
        ScratchCunt = 0;

        Cover.SetActive(true);
        itemImage.SetActive(false);
        SpriteGuide.SetActive(true);

        PopUpHeadName.SetActive(true);
        PopUpHeadName.SetActive(true);

        UIEventListener.Get(btnSelect).onClick = OnClick;

        IsOpenItem = false;
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        // After the reveal, pointer input is ignored until Clear resets IsOpenItem.
        if (IsOpenItem != true)
        {

            ScrachMove();
        }
    }
    protected override void OnOut()
    {
        base.OnOut();

        OutGameUI.Instance.UpdateInfos();
        ClearLoopSound();
        // Pixels are restored first, then Clear resets the count, visibility and button, so the
        // next Show starts covered.
        ResetCover(baseTex);
        Clear();
    }

    /// <summary>
    /// State 2 gets the silver backing and every other state the gold one; the reward itself comes
    /// from the player's event payment type.
    /// </summary>
    public void Show()
    {
        if (AccountManager.Instance.MainPlayer.event_ScrachState == 2)//First
        {

            SpriteBackImage.spriteName = "Scratch_Back_Silver";
        }
        else
        {

            SpriteBackImage.spriteName = "Scratch_Back_Gold";
        }

        SetDateItem(AccountManager.Instance.MainPlayer.event_ScrachPaymentType);
    }

    /// <summary>
    /// Plays the out animations, then maps the player's state to a scratch request: 2 to
    /// first-stage reward, 3 to second-stage reward, 6 to completion, 7 to last stage. Closing the
    /// popup is not done here.
    /// </summary>
    void OnClick(GameObject Clicked)
    {
        if (Clicked == btnSelect)
        {
            if (itemOutAni.Length > 0)
            {
                for (int i = 0; i < itemOutAni.Length; i++)
                {
                    itemOutAni[i].Play();
                }
            }
            if (AccountManager.Instance.MainPlayer.event_ScrachState == 2)
            {
                AreaManager.Instance.ProcessEventScrach(PuzzleCommon.eScratchType.eScratchType_RewardFirstStage);
            }
            else if (AccountManager.Instance.MainPlayer.event_ScrachState == 3)
            {
                AreaManager.Instance.ProcessEventScrach(PuzzleCommon.eScratchType.eScratchType_RewardSecondStage);
            }
            else if (AccountManager.Instance.MainPlayer.event_ScrachState == 6)
            {
                AreaManager.Instance.ProcessEventScrach(PuzzleCommon.eScratchType.eScratchType_CompleteScratch);
            }else if (AccountManager.Instance.MainPlayer.event_ScrachState == 7)
            {
                AreaManager.Instance.ProcessEventScrach(PuzzleCommon.eScratchType.eScratchType_LastStage);
            }
            // Removed so repeated taps cannot send the request again; for any other state no
            // request is sent but the handler is still removed, and only Clear hooks it again.
            UIEventListener.Get(btnSelect).onClick = null;
        }
    }

    /// <summary>
    /// Pay type 3 looks up the cash item by event_ScrachRewardItemID, e.g. ID 7 gives sprite
    /// item_icon_7 and a label such as "Name x2" for count 2; type 0 shows the cash currency. Other
    /// types keep the previous icon and text, and the popup plays either way.
    /// </summary>
    void SetDateItem(int item_Type)
    {
        if (item_Type == 3)
        {
            CashItemData cashData = InfoManager.Instance.GetCashItem(AccountManager.Instance.MainPlayer.event_ScrachRewardItemID);
            ItemSprite.spriteName = string.Format("item_icon_{0}", cashData.id);
            ItemSprite.MakePixelPerfect();

            int itemCount = AccountManager.Instance.MainPlayer.event_ScrachRewardCount;
            ItemName_label.text = string.Format("{0} x{1}", Localization.Localize(cashData.name), itemCount);
            ItemMenual_label.text = Localization.Localize(cashData.description);


        }
        else if (item_Type == 0)
        {
            int itemCount = AccountManager.Instance.MainPlayer.event_ScrachRewardCount;

            ItemSprite.spriteName = "IconCash";
            ItemSprite.MakePixelPerfect();

            ItemName_label.text = string.Format("{0} x{1}", Localization.Localize("Cash_Name"), itemCount);
            ItemMenual_label.text = Localization.Localize("Popup_Reward_Gain");
        }

        UIPopupPanelManager.PlayPopup(this);
    }

    /// <summary>
    /// Stops and forgets the scratch loop; when no loop is playing it does nothing.
    /// </summary>
    void ClearLoopSound()
    {
        if (mLoopAudio == null)
        {
            return;
        }

        AudioResources.Instance.StopLoop(mLoopAudio);
        mLoopAudio = null;
    }

    void ScrachMove()
    {

        // Any frame without the left button held ends the stroke and silences the loop.
        if (IsPress)
        {
            Camera cameraSlot = cameraTarget.cachedCamera;
            Ray rayTrace = cameraSlot.ScreenPointToRay(TouchPos);
            RaycastHit hitInfo;

            if (Physics.Raycast(rayTrace, out hitInfo, Mathf.Infinity, layermask))
            {
                // A zero texture coordinate, as Unity gives for non-mesh colliders, exits early
                // without ending the stroke.
                Vector2 _uv = hitInfo.textureCoord;
                if (_uv != Vector2.zero)
                {
                    m_vCurrentPos = hitInfo.point;
                }
                else
                {
                    return;
                }

                // Scales UV to pixels, e.g. UV (0.25, 0.5) on a 512×256 texture gives (128, 128).
                _uv.x *= baseTex.width;
                _uv.y *= baseTex.height;
                // A new stroke starts at its own point instead of joining the previous stroke's
                // end.
                if (m_isDrawing == false)
                {
                    m_lastPosition = _uv;
                }
                Brush(m_lastPosition, _uv, BrushRadius, BrushColor, Hardness, baseTex);
                m_lastPosition = _uv;
                m_isDrawing = true;
            }
            else
            {
                // The ray missed the cover layer, so the stroke ends here.
                ClearLoopSound();
                m_isDrawing = false;
            }
        }
        else
        {
            ClearLoopSound();
            m_isDrawing = false;
        }

    }
    public static bool IsPress
    {
        get
        {
            return Input.GetMouseButton(0);
        }
    }
    /// <summary>
    /// Zero when the button is up, otherwise the mouse position in screen pixels for
    /// ScreenPointToRay.
    /// </summary>
    public static Vector3 TouchPos
    {
        get
        {
            if (!IsPress)
            {
                return Vector3.zero;
            }
            else
            {
                return Input.mousePosition;
            }
        }
    }

    public Color BrushColor = Color.black;

    private float BrushRadius = 15f;

    // Hardness of the brush strokes
    public float Hardness = 200;
    /// <summary>
    /// Hit points in world space; the pair tells OnCheckDragging whether the pointer moved since
    /// the last painted frame.
    /// </summary>
    Vector3 m_vCurrentPos = Vector3.zero;

    Vector3 m_vLastPos = Vector3.zero;
    /// <summary>
    /// Paint functions
    /// </summary>
    private Vector2 m_lastPosition;

    /// <summary>
    /// While true, each frame's segment starts at m_lastPosition so fast moves still leave a
    /// continuous line.
    /// </summary>
    private bool m_isDrawing;
    /// <summary>
    /// A zero end point collapses to the start. The texture is uploaded with Apply before the
    /// movement and reveal checks.
    /// </summary>
    void Brush(Vector2 p1, Vector2 p2, float radius, Color col, float hardness, Texture2D tex)
    {
        if (p2 == Vector2.zero)
        {
            p2 = p1;
        }
        PaintLine(p1, p2, radius, col, hardness, tex);

        tex.Apply();

        OnCheckDragging(m_vLastPos, m_vCurrentPos);
    }

    /// <summary>
    /// The first call moves the cover to z = -1, hides the guide and shows the item image beneath.
    /// </summary>
    void OnCheckDragging(Vector3 p1, Vector3 p2)
    {
        if (SpriteGuide.activeSelf == true)
        {
            SpriteGuide.SetActive(false);
            itemImage.SetActive(true);
            Vector3 vPos = Cover.transform.position;
            vPos.z = -1f;
            Cover.transform.position = vPos;
        }

        // An unmoved pointer only stops the loop; the reveal check below needs movement.
        if (p1 == p2)
        {
            ClearLoopSound();
            return;
        }
        if (p1 != p2)
        {
            m_vLastPos = m_vCurrentPos;

            if (mLoopAudio == null)
            {
                mLoopAudio = AudioResources.Instance.PlayLoop(Defines.SEType.Scratch);
            }

            // Past 25000 cleared pixels the cover and header hide, the result shows, the cut-in
            // sound plays and scratching stops.
            if (ScratchCunt > 25000) //최소 갯수
            {

                ItemResult.SetActive(true);

                PopUpHeadName.SetActive(false);
                PopUpHeadName.SetActive(false);

                Cover.SetActive(false);
                ClearLoopSound();
                AudioResources.Instance.Play(Defines.SEType.Item_Cutin);
                IsOpenItem = true;
            }

        }
    }
    /// <summary>
    /// Returns without change if Start has not taken the snapshot yet; the count is reset by Clear
    /// instead.
    /// </summary>
    void ResetCover(Texture2D tex)
    {
        if (mOriginCover == null)
        {
            return;
        }

        tex.SetPixels(mOriginCover);
        tex.Apply();
    }
    #region Line Draw
    /// <summary>
    /// Only the box around the segment, widened by the radius and clamped to the texture, is read
    /// and written. Pixels whose centres are within rad + 1 of the segment get the falloff weight
    /// times the Hardness field as a Lerp factor toward the brush alpha. A pixel is cleared to 0
    /// and counted only if that lowers its alpha, so the brush alpha has to be below the cover's
    /// alpha.
    /// </summary>
    Texture2D PaintLine(Vector2 current, Vector2 to, float rad, Color col, float hardness, Texture2D tex)
    {
        int irad = (int)rad;
        // Example: from (5,10) to (30,12) with rad 15: startX clamps -10 to 0, startY max(-5, 0) =
        // 0, endX 45, endY 27, giving a 45 × 27 box.
        int startY = Mathf.Clamp((int)Mathf.Min(current.y, to.y) - irad, 0, tex.height);
        int startX = Mathf.Clamp((int)Mathf.Min(current.x, to.x) - irad, 0, tex.width);

        int endY = Mathf.Clamp((int)Mathf.Max(current.y, to.y) + irad, 0, tex.height);
        int endX = Mathf.Clamp((int)Mathf.Max(current.x, to.x) + irad, 0, tex.width);

        int width = endX - startX;
        int height = endY - startY;

        // Squared, so distances can be compared without a square root; the extra 1 widens the test
        // by one pixel.
        float r2 = (rad + 1) * (rad + 1);


        Color[] dataColors = tex.GetPixels(startX, startY, width, height, 0);
        Vector2 bufferOffset = new Vector2(startX, startY);

        for (int i = 0; i < height; i++)
        {
            for (int j = 0; j < width; j++)
            {
                var p = new Vector2(j, i) + bufferOffset;
                var pCenter = p + new Vector2(0.5f, 0.5f);

                var dx = pCenter - NearestPointStrict(current, to, pCenter);
                var dsqr = dx.sqrMagnitude;
                if (dsqr <= r2)
                {
                    // With Hardness 200, a weight of about 0.0026 at the rim still gives about
                    // 0.52, and anything from about 0.005 upward reaches 1 after Lerp clamps it.
                    dsqr = GaussFalloff(Mathf.Sqrt(dsqr), rad) * Hardness;
                    Color currCol = dataColors[i * width + j];
                    float alpha = 1;
                    if (dsqr > 0)
                    {
                        alpha = Mathf.Lerp(currCol.a, col.a, dsqr);
                    }

                    // Clearing sets alpha straight to 0 rather than to the interpolated value.
                    if (alpha < dataColors[i * width + j].a)
                    {
                        ScratchCunt++;
                        dataColors[i * width + j].a = 0;
                    }
                }
            }
        }
        //..Set the pixels
        tex.SetPixels((int)bufferOffset.x, (int)bufferOffset.y, width, height, dataColors, 0);

        return tex;

    }
    /// <summary>
    /// Returns the point on the segment closest to the given point; the projection is clamped
    /// between the two ends.
    /// </summary>
    Vector2 NearestPointStrict(Vector2 lineStart, Vector2 lineEnd, Vector2 point)
    {
        var fullDirection = lineEnd - lineStart;
        var lineDirection = fullDirection.normalized;
        var closestPoint = Vector2.Dot(point - lineStart, lineDirection) / Vector2.Dot(lineDirection, lineDirection);
        return lineStart + (Mathf.Clamp(closestPoint, 0.0f, fullDirection.magnitude) * lineDirection);
    }

    // Calculate the distance-based alpha value using a gaussian function
    float GaussFalloff(float distance, float inRadius)
    {
        // Gives 360^-((d/r)^2.5 + 0.01) clamped to [0, 1], which falls steeply as d approaches r.
        return Mathf.Clamp01(Mathf.Pow(360, -Mathf.Pow(distance / inRadius, 2.5f) - 0.01f));
    }

    #endregion

    void Ondisable()
    {
    }
}
