/*
 * Shows a daily reward as a scratch card: the player rubs a cover texture with the pointer until
 * enough of it is cleared, and then the reward underneath is revealed. Show stores the pay type
 * and item ID on the main player, fills in the icon and labels, and plays the popup. On each
 * update while the reward is hidden, ScrachMove raycasts the pointer onto the cover, Brush clears
 * a line of pixels in baseTex, and OnCheckDragging drives the scratch sound and the reveal once
 * ScratchCunt passes its threshold. baseTex is edited in place, so its pixels are saved in Start
 * and written back when the popup goes out.
 */
using UnityEngine;

public class PanelPopupDailyScratch : UIPopupDropAniPanel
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

    public Texture2D baseTex;

    /// <summary>
    /// Goes up by one for each pixel whose alpha PaintLine sets to zero, and goes back to 0 in
    /// ResetCover; OnCheckDragging reveals the reward once it exceeds 27000.
    /// </summary>
    int ScratchCunt = 0;

    /// <summary>
    /// Mask with only the "ScrachMove" layer bit set, so the raycast in ScrachMove sees only
    /// colliders on that layer.
    /// </summary>
    int layermask;

    Defines.ItemData mItemInvenData;

    /// <summary>
    /// Handle of the looping scratch sound, or null while no loop plays; ClearLoopSound and
    /// OnCheckDragging test it so the loop is not started twice or stopped when absent.
    /// </summary>
    private AudioSource mLoopAudio = null;

    public UICamera cameraTarget;

    /// <summary>
    /// Set when the reward is revealed; OnUpdate stops scratching while it is true, and OnDisable
    /// clears it.
    /// </summary>
    bool IsOpenItem = false;

    /// <summary>
    /// Hooks the OK button and hides the result, so the popup opens with the reward still covered.
    /// </summary>
    private void Awake()
    {
        mLayerValue = 131072;

        UIEventListener.Get(btnSelect).onClick = OnClick;
        if (ItemResult.activeSelf )
        {
            ItemResult.SetActive(false);
        }
    }

    /// <summary>
    /// Pixels of baseTex as they were in Start, written back by ResetCover.
    /// </summary>
    private Color[] mOriginCover = null;

    private float[] mAlphaBuffer = null;

    private float alpavalue = 0f;


    private void Start()
    {
         // GetPixels needs a readable texture; taking the snapshot before any scratching lets
         // ResetCover undo every cleared pixel.
         mOriginCover = baseTex.GetPixels();
        layermask = 1 << LayerMask.NameToLayer("ScrachMove");
    }
    private void OnEnable()
    {
        // Fetched again on each enable, so raycasts use the camera OutGameUI holds at that moment.
        cameraTarget = OutGameUI.Instance.cameraTarget;
    }
    protected override void OnUpdate()
    {
        base.OnUpdate();

        // Once the reward is open, held input no longer scratches the cover.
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

        // baseTex keeps its cleared pixels between openings, so restoring it here and zeroing the
        // count lets the next opening start fully covered.
        ResetCover(baseTex);
    }

    /// <summary>
    /// The item ID is stored first because SetDateItem reads it back from the main player; itemCnt
    /// is only shown in the name label.
    /// </summary>
    public void Show(int payType, int itemID, int itemCnt)
    {
        AccountManager.Instance.MainPlayer.today_paymentType = payType;
        AccountManager.Instance.MainPlayer.today_LottoItem = itemID;

        SetDateItem(AccountManager.Instance.MainPlayer.today_paymentType, itemCnt);
    }

    void OnClick(GameObject Clicked)
    {
        if (Clicked == btnSelect)
        {
            // Plays every out animation, closes the popup, then ends the area step with argument
            // 0.
            if (itemOutAni.Length > 0)
            {
                for(int i=0; i<itemOutAni.Length; i++)
                {
                    itemOutAni[i].Play();
                }
            }
            Out();
            AreaManager.Instance.StepEnd(0);
        }
    }

    /// <summary>
    /// Pay type 3 shows a cash item looked up by the stored ID, e.g. ID 12 gives sprite
    /// item_icon_12 and a label such as "Name x3"; type 0 shows the cash currency. Any other type
    /// leaves the icon and labels as they were, and the popup is played in every case.
    /// </summary>
    void SetDateItem(int item_Type, int itemCount)
    {
        if (item_Type == 3)
        {
            CashItemData cashData = InfoManager.Instance.GetCashItem(AccountManager.Instance.MainPlayer.today_LottoItem);
            ItemSprite.spriteName = string.Format("item_icon_{0}", cashData.id);
            ItemSprite.MakePixelPerfect();

            ItemName_label.text = string.Format("{0} x{1}", Localization.Localize(cashData.name), itemCount);
            ItemMenual_label.text = Localization.Localize(cashData.description);

        }
        else if (item_Type == 0)
        {
            ItemSprite.spriteName = "IconCash";
            ItemSprite.MakePixelPerfect();

            ItemName_label.text = string.Format("{0} x{1}", Localization.Localize("Cash_Name"), itemCount);
            ItemMenual_label.text = Localization.Localize("Popup_Reward_Gain");
        }

        UIPopupPanelManager.PlayPopup(this);
    }

    /// <summary>
    /// Does nothing when no loop is playing, so callers can call it on every frame without a
    /// pointer.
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

        // Scratching happens only while the left mouse button is held; on release the stroke ends,
        // so the next press starts a new line instead of joining the old one.
        if (IsPress)
        {
            Camera cameraSlot = cameraTarget.cachedCamera;
                Ray rayTrace = cameraSlot.ScreenPointToRay(TouchPos);
                RaycastHit hitInfo;

                if (Physics.Raycast(rayTrace, out hitInfo, Mathf.Infinity, layermask))
                {
                    // Unity fills textureCoord only for mesh colliders and gives zero otherwise; a
                    // zero UV returns early and leaves the stroke state as it was.
                    Vector2 _uv = hitInfo.textureCoord;
                    if (_uv != Vector2.zero)
                    {
                         m_vCurrentPos = hitInfo.point;
                    }
                    else
                    {
                        return;
                    }

                    // Turns UV into pixel coordinates, e.g. UV (0.5, 0.25) on a 256×128 texture
                    // gives (128, 32).
                    _uv.x *= baseTex.width;
                    _uv.y *= baseTex.height;
                    // At the start of a stroke the segment begins where it ends, so it does not
                    // link to the previous stroke's last point.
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
                    // A miss ends the stroke and silences the loop.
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
    /// Gives the mouse position only while the button is held, and zero otherwise.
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
    /// World hit points of this sample and the last one; OnCheckDragging compares them to decide
    /// whether the pointer moved.
    /// </summary>
    Vector3 m_vCurrentPos = Vector3.zero;

    Vector3 m_vLastPos = Vector3.zero;
    /// <summary>
    /// Paint functions
    /// </summary>
    private Vector2 m_lastPosition;

    /// <summary>
    /// True while consecutive frames keep hitting the cover, so each new sample draws from
    /// m_lastPosition.
    /// </summary>
    private bool m_isDrawing;
    /// <summary>
    /// A zero end point is replaced by the start point. Apply uploads the edited pixels so the
    /// cleared area shows, and the movement check then uses the stored world points, not the pixel
    /// arguments.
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
    /// The first scratch hides the guide, shows the item image and moves the cover to z = -1.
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

        // Still pointer: the loop stops and the reveal threshold is not checked on this frame.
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

            // The reveal is checked only on frames where the pointer moved; past the threshold the
            // cover hides, the result shows, a cut-in sound plays and scratching stops.
            if (ScratchCunt > 27000)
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
    /// The count is reset even if Start has not yet taken the pixel snapshot.
    /// </summary>
    void ResetCover(Texture2D tex)
    {
        ScratchCunt = 0;
        if (mOriginCover == null)
        {
            return;
        }

        tex.SetPixels(mOriginCover);
        tex.Apply();
    }
    #region Line Draw
    /// <summary>
    /// Works on the bounding box of the segment widened by the radius, read once with GetPixels and
    /// written back with SetPixels. For each pixel centre within rad + 1 of the segment, the
    /// falloff weight times the Hardness field is the Lerp factor from the pixel's alpha toward the
    /// brush alpha. If that lowers the alpha, the pixel is cleared to 0 and counted, so a brush
    /// alpha that is not below the cover's alpha clears nothing.
    /// </summary>
    Texture2D PaintLine(Vector2 current, Vector2 to, float rad, Color col, float hardness, Texture2D tex)
    {
        int irad = (int)rad;
        // Example: segment (10,20) to (40,25) with rad 15 gives startX max(-5, 0) = 0, startY 5,
        // endX 55 and endY 40, so the box is 55 × 35 pixels.
        int startY = Mathf.Clamp((int)Mathf.Min(current.y, to.y) - irad, 0, tex.height);
        int startX = Mathf.Clamp((int)Mathf.Min(current.x, to.x) - irad, 0, tex.width);

        int endY = Mathf.Clamp((int)Mathf.Max(current.y, to.y) + irad, 0, tex.height);
        int endX = Mathf.Clamp((int)Mathf.Max(current.x, to.x) + irad, 0, tex.width);

        int width = endX - startX;
        int height = endY - startY;

        // Using rad + 1 lets pixels whose centres lie just past the nominal radius still be
        // tested.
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
                    // With rad 15 and Hardness 200, a pixel on the line gets about 0.94 × 200 =
                    // 188, which Lerp clamps to 1, so it takes the brush alpha; at distance 15 it
                    // gets about 0.52.
                    dsqr = GaussFalloff(Mathf.Sqrt(dsqr), rad) * Hardness;
                    Color currCol = dataColors[i * width + j];
                    float alpha = 1;
                    // A zero factor leaves alpha at 1, which is never below a stored alpha, so the
                    // pixel is kept.
                    if (dsqr > 0)
                    {
                        alpha = Mathf.Lerp(currCol.a, col.a, dsqr);
                    }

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
    /// Projects the point onto the segment and clamps the distance along it to [0, length], so
    /// points beyond either end map to that end; the divisor is the squared length of a unit
    /// vector, which is 1 for a segment of non-zero length.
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
        // Computes 360^-((d/r)^2.5 + 0.01), clamped to [0, 1]: about 0.94 at the centre, about
        // 0.0026 at d = r.
        return Mathf.Clamp01(Mathf.Pow(360, -Mathf.Pow(distance / inRadius, 2.5f) - 0.01f));
    }

    #endregion

    private Rect sourceRect;
	/// <summary>
	/// Restores the covered look and reopens scratching for the next showing; the pixel data and
	/// count are restored separately in OnOut.
	/// </summary>
	void OnDisable () {
        SpriteGuide.SetActive(true);
        ItemResult.SetActive(false);
        PopUpHeadName.SetActive(true);
        PopUpHeadName.SetActive(true);

        Cover.SetActive(true);
        itemImage.SetActive(false);
        IsOpenItem = false;



    }
}
