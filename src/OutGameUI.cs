/*
 * Runs the out-game screen. A single scene instance exposes itself through a static accessor,
 * wires the area move buttons, and drives staged transitions of the main out-game panel. A
 * transition starts with Slide, which stores its kind and runs step 0; each later step runs when
 * NextSlideStep is called, or on a timer for one kind, and mActivatedSlide and mSlideStep carry
 * the state between calls. GetPopupPanel builds each popup on first request: it loads a prefab,
 * parents it under the out-game transform and caches its component in a per-type field so later
 * requests reuse it. Clear unwires the buttons and closes every popup built so far.
 */
using UnityEngine;
using Defines;

public partial class OutGameUI : MonoBehaviour
{
    /// <summary>
    /// Selects which sequence of layer slides IvkExecuteSlide runs. None makes NextSlideStep return
    /// at once, and Slide(None) matches no case, so nothing moves.
    /// </summary>
    public enum SlideType
    {
        None,
        StartZoom,
        ZoomIn,
        ZoomOut_Normal,
        ZoomOut_Event,
        MoveArea_Start,
        MoveArea_End,
        Ready,
        ReadyEnd,
        Success_Yes,
        Success_No,
        Normal,
    }

    /// <summary>
    /// Keys for GetPopupPanel and CreatePopupPanelPrefabs, which compare them only as whole values
    /// in switch cases. Most are single bits, but some are a base plus a small offset, so every
    /// value must stay distinct rather than be combined.
    /// </summary>
    public enum PopupType
    {
        None                    = 0x00000000,
        Ready                   = 0x00000001,
        Result_Success          = 0x00000002,
        Result_Fail             = 0x00000004,
        Unlock                  = 0x00000008,
        Unlock_Result           = 0x00000010,
        Unlock_End              = 0x00000020,
        Start                   = 0x00000040,
        Billion_Ready           = 0x00000080,
        Billion_Result_Success  = 0x00000100,
        Billion_Result_Fail     = 0x00000200,
        Ranking                 = 0x00000400,
        Notice                  = 0x00000800,
        Invite                  = 0x00001000,
        MsgBox = 0x00002000,

        Option                  = 0x00004000,
        /// <summary>
        /// This is Option plus one, so it shares Option's bit yet is a separate key with its own
        /// panel.
        /// </summary>
        LanguageSelect          = 0x00004001,

        Detail                  = 0x00008000,
        Boast                   = 0x00010000,
        Common_LayerMask        = 0x00020000,

        /// <summary>
        /// Common_LayerMask (0x00020000) plus 1, 2 and 3 gives 0x00020001, 0x00020002 and
        /// 0x00020003. The base value itself has no case in GetPopupPanel and yields null.
        /// </summary>
        WeeklyRanking           = Common_LayerMask | 0x00000001,
        DailyScratch            = Common_LayerMask | 0x00000002,
        EventScratch            = Common_LayerMask | 0x00000003,
        
        Shop                    = 0x00040000,
        Reward                  = 0x00080000,
        Choking                 = 0x00100000,
        KeyAsk                  = 0x00200000,
        BillionRanking          = 0x00400000,
        Rate                    = 0x00800000,
        SendStamina             = 0x01000000,
        ItemDetail              = 0x02000000,
        Buy_Stamina             = 0x04000000,
        /// <summary>
        /// 32 &lt;&lt; 22 is 2^27, or 0x08000000, the next bit after Buy_Stamina's 0x04000000.
        /// </summary>
        Coupon                  = 32 << 22,

        /// <summary>
        /// These add 1 to 6 to Coupon, giving 0x08000001 through 0x08000006.
        /// </summary>
        MainOutGame             = (32 << 22)+1,
        ConfirmExistAccount     = (32 << 22)+2,
        GameCenter              = (32 << 22)+3,
        WorldMap                = (32 << 22)+4,
        RequestProxyPlayHelpToFriend = (32 << 22)+5,
        CrossPromotion          = (32 << 22)+6,
    }

    public enum BoastType
    {
        None = 0x00000000,
        NormalScore = 0x00000001,
        BillionLapTime = 0x00000002,
    }

    /// <summary>
    /// Set in Awake, so Instance is null until this component has woken; a second instance would
    /// replace the reference to the first.
    /// </summary>
    static private OutGameUI instance = null;
    static public OutGameUI Instance { get { return instance; } }

    /// <summary>
    /// Assigned in the scene. panelOutGameUI is the main panel that IvkExecuteSlide, the forwarding
    /// updates and the move buttons all go through, and it must be set before Initialize.
    /// </summary>
    [SerializeField] private PanelOutGameUI panelOutGameUI;
	[SerializeField] private PanelBottomRanking panelBottomStageRanking;
	[SerializeField] private Transform m_outGameTransform;
	[SerializeField] private Transform m_inGameGransform;
    public UICamera cameraTarget;

    /// <summary>
    /// Popup components filled in lazily by CreatePopupPanelPrefabs. Each stays null until
    /// GetPopupPanel first asks for its type, which is why Clear checks each one before closing it.
    /// </summary>
    private PanelPopupWorldMap panelWorldMap;
    private PanelPopupGameCenter panelGameCenter;
    private PanelPopupLanguege panelLanguage;
    private PanelPopupShop panelShop;
    private PanelPopupUnlockAsk panelUnlockAsk;
    private PanelPopupWeeklyRanking panelWeeklyRanking;
    private PanelPopupChoking panelChoking;
    private PanelPopupBillionFail panelBillionFail;
    private PanelPopupBillionRanking panelBillionRanking;
    private PanelPopupSuccess panelSuccess;
    private PanelPopupBillionReady panelBillionReady;
    private PanelPopupBillionSuccess panelBillionSuccess;
    private PanelPopupUnlock panelUnlocking;
    private PanelPopupUnlockResult panelUnlockEnd;
    private PanelPopupOption panelOption;
    private PanelPopupEventScrach panelEventScratch;
    private PanelPopupDailyScratch panelDailyScratch;
    private PanelPopupKeyAsk panelKeyAsk;
    private PanelPopupBoast panelBoast;
    private PanelPopupReward panelReward;
    private PanelPopupNotice panelNotice;
	private PanelPopupFail panelFail;
    private PanelPopupSend panelSend;
    private PanelPopupInvite panelInvite;
	private PanelPopupUserDataFound panelUserDataFound;
    private PanelPopupRanking panelRanking;
    private PanelPopupPlayerDetail panelDetail;
    private PanelPopupRate panelRate;
    private PanelPopupReady panelReady;
    private PanelPopupItemDetail panelItemDetail;
    private PanelPopupMsgBox panelMsgBox;
    private PanelPopupCoupon panelCoupon;
    private PanelPopupBuyStamina panelBuyStamina;
	private PanelPopupHelpFriend panelRequestHelpProxyPlay;
	private PanelPopupPromotion panelPromotion;

    /// <summary>
    /// Stage id stored by UpdateSelectedStage and read by ShowReadyRanking; it is 0 until the first
    /// update.
    /// </summary>
    private int mSelectedStageID;

    /// <summary>
    /// Current transition kind and the index of its next step. Slide resets the step to 0, and each
    /// step that runs increments it.
    /// </summary>
    private SlideType mActivatedSlide;
    private int mSlideStep;

    /// <summary>
    /// Publishes this component through Instance as soon as Unity wakes it.
    /// </summary>
    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Shows the main and bottom ranking panels and routes both move buttons to OnClickMove. Clear
    /// undoes the button wiring, so calling Initialize again after Clear restores it.
    /// </summary>
    public void Initialize()
    {
		UIPopupPanelManager.Play(panelOutGameUI, panelBottomStageRanking);

        // Assigning onClick with = replaces any earlier delegate rather than adding one, so
        // repeated Initialize calls do not stack handlers.
        UIEventListener.Get(panelOutGameUI.moveUI.btnNext).onClick = OnClickMove;
        UIEventListener.Get(panelOutGameUI.moveUI.btnPrev).onClick = OnClickMove;
    }

    /// <summary>
    /// Starts a transition from its first step. For example, Slide(ZoomIn) sets the step to 0, runs
    /// the Popup layer slide at once, and leaves step 1 for the next NextSlideStep call.
    /// </summary>
    public void Slide(SlideType type)
    {
        mActivatedSlide = type;
        mSlideStep = 0;

        // Drops a step still scheduled by ReadyEnd, so a delayed step from an earlier transition
        // cannot run against the new kind and step count.
        if (IsInvoking("IvkExecuteSlide"))
            CancelInvoke("IvkExecuteSlide");

        IvkExecuteSlide();
    }

    /// <summary>
    /// Advances the current transition by one step. Once a kind's steps run out, further calls find
    /// no matching step and do nothing, except for Normal, which repeats on every call.
    /// </summary>
    public void NextSlideStep()
    {
        if (mActivatedSlide == SlideType.None)
            return;
        
        IvkExecuteSlide();
    }

    /// <summary>
    /// Runs the step of mActivatedSlide indexed by mSlideStep, passing an OutGameLayerType cast to
    /// byte and a flag to panelOutGameUI.Slide. Two-step kinds such as StartZoom accept steps 0 and
    /// 1; at step 2 the inner switch matches nothing and the step stops changing.
    /// </summary>
    void IvkExecuteSlide()
    {
        // Stays 0 except in ReadyEnd, where it holds the delay returned by the panel's Slide call.
        float next_invoketime = 0;
        byte slide_type;

        switch (mActivatedSlide)
        {
            case SlideType.StartZoom:
                switch (mSlideStep)
                {
                    // Each step slides one layer; step 1 waits for a NextSlideStep call instead of
                    // following at once.
                    case 0:
                        slide_type = (byte)OutGameLayerType.Effect_Light;
                        panelOutGameUI.Slide(slide_type, true);
                        mSlideStep++;
                        break;
                    case 1:
                        slide_type = (byte)OutGameLayerType.Zoom_AllUI;
                        panelOutGameUI.Slide(slide_type, true);
                        mSlideStep++;
                        break;
                }
                break;
            case SlideType.ZoomIn:
                switch (mSlideStep)
                {
                    case 0:
                        panelOutGameUI.Slide((byte)OutGameLayerType.Popup, false);
                        mSlideStep++;
                        break;
                    case 1:
                        slide_type = (byte)OutGameLayerType.Zoom_NoTopUI;
                        panelOutGameUI.Slide(slide_type, false);
                        mSlideStep++;
                        break;
                }
                break;
            case SlideType.ZoomOut_Normal:
                switch (mSlideStep)
                {
                    case 0:
                        slide_type = (byte)OutGameLayerType.Default;
                        panelOutGameUI.Slide(slide_type, true);
                        mSlideStep++;
                        break;
                    case 1:
                        panelOutGameUI.Slide((byte)OutGameLayerType.OutZoom_Popup, true);
                        mSlideStep++;
                        break;
                }
                break;
            // Same first step as ZoomOut_Normal; only the second layer differs, OutZoom_LeftUI
            // instead of OutZoom_Popup.
            case SlideType.ZoomOut_Event:
                switch (mSlideStep)
                {
                    case 0:
                        slide_type = (byte)OutGameLayerType.Default;
                        panelOutGameUI.Slide(slide_type, true);
                        mSlideStep++;
                        break;
                    case 1:
                        panelOutGameUI.Slide((byte)OutGameLayerType.OutZoom_LeftUI, true);
                        mSlideStep++;
                        break;
                }
                break;

            // This kind has only one step, so a NextSlideStep call after it does nothing.
            case SlideType.MoveArea_Start:
                switch (mSlideStep)
                {
                    case 0:
                        slide_type = (byte)OutGameLayerType.Top;
                        panelOutGameUI.Slide(slide_type, false);
                        mSlideStep++;
                        break;
                }
                break;
            case SlideType.MoveArea_End:
                switch (mSlideStep)
                {
                    case 0:
                        slide_type = (byte)OutGameLayerType.Top;
                        panelOutGameUI.Slide(slide_type, true);
                        mSlideStep++;
                        break;
                    case 1:
                        slide_type = (byte)OutGameLayerType.OutZoom_TopMovArea;
                        panelOutGameUI.Slide(slide_type, true);
                        mSlideStep++;
                        break;
                }
                break;

            // Both slides happen in the same step, so Ready finishes in one call.
            case SlideType.Ready:
                switch (mSlideStep)
                {
                    case 0:
                        slide_type = (byte)OutGameLayerType.Ready;
                        panelOutGameUI.Slide(slide_type, false);
                        panelOutGameUI.Slide((byte)OutGameLayerType.Popup, true);
                        mSlideStep++;
                        break;
                }
                break;

            // The only kind that advances itself: step 0 schedules step 1 with Invoke instead of
            // waiting for NextSlideStep.
            case SlideType.ReadyEnd:
                switch (mSlideStep)
                {
                    case 0:
                        // The value returned by the panel's Slide becomes the wait in seconds. For
                        // example, a return of 0.3 runs step 1 0.3 seconds later.
                        next_invoketime = 
                        panelOutGameUI.Slide((byte)OutGameLayerType.Popup, false);
                        mSlideStep++;
                        // Invoke calls by method name, so renaming IvkExecuteSlide breaks this
                        // call and the IsInvoking and CancelInvoke checks in Slide.
                        Invoke("IvkExecuteSlide", next_invoketime);
                        break;
                    // Reached by the timer, or earlier if NextSlideStep is called before the timer
                    // fires. In that case the timer still fires, finds step 2, and matches
                    // nothing.
                    case 1:
                        slide_type = (byte)OutGameLayerType.Main;
                        panelOutGameUI.Slide(slide_type, true);
                        mSlideStep++;
                        break;
                }
                break;

            case SlideType.Success_Yes:
                switch (mSlideStep)
                {
                    case 0:
                        slide_type = (byte)OutGameLayerType.OutGameObject;
                        panelOutGameUI.Slide(slide_type, false);
                        mSlideStep++;
                        break;
                    case 1:
                        slide_type = (byte)OutGameLayerType.OutZoom_Popup;
                        panelOutGameUI.Slide(slide_type, true);
                        mSlideStep++;
                        break;
                }
                break;
            // Same first step as Success_Yes; the second step slides Zoom_AllUI instead of
            // OutZoom_Popup.
            case SlideType.Success_No:
                switch (mSlideStep)
                {
                    case 0:
                        slide_type = (byte)OutGameLayerType.OutGameObject;
                        panelOutGameUI.Slide(slide_type, false);
                        mSlideStep++;
                        break;
                    case 1:
                        slide_type = (byte)OutGameLayerType.Zoom_AllUI;
                        panelOutGameUI.Slide(slide_type, true);
                        mSlideStep++;
                        break;
                }
                break;

            // Normal has no step switch, so every call, including each NextSlideStep, repeats both
            // slides while the step count keeps rising.
            case SlideType.Normal:
                {
                    slide_type = (byte)OutGameLayerType.Popup;
                    panelOutGameUI.Slide(slide_type, false);
                    slide_type = (byte)OutGameLayerType.Normal;
                    panelOutGameUI.Slide(slide_type, true);
                    mSlideStep++;
                }
                break;
        }
    }

    /// <summary>
    /// Forwards to the top bar of the main panel.
    /// </summary>
    public void UpdateInfos()
    {
        panelOutGameUI.topUI.UpdateInfos();
    }

    /// <summary>
    /// Passes the area id straight to the area name display, with no range check here.
    /// </summary>
    public void UpdateAreaData(int area_id)
    {
        panelOutGameUI.areaNameUI.UpdateAreaName(area_id);
    }

    public void UpdateFacebookInfo()
    {
        panelOutGameUI.facebookUI.UpdateVisible();
    }

    /// <summary>
    /// Returns the cached popup for type, instantiating its prefab on first use. Types with no
    /// case, such as None, Start and Common_LayerMask, return null, so callers must handle a null
    /// result. Each case that creates a panel needs a matching assignment in
    /// CreatePopupPanelPrefabs; otherwise the field stays null and every call loads another copy.
    /// </summary>
    public UIPopupPanel GetPopupPanel(PopupType type)
    {
        UIPopupPanel ret = null;
        switch (type)
        {
            // Unity's == null also holds for a destroyed object, so a panel destroyed elsewhere is
            // rebuilt on the next request.
            case PopupType.Ready:
                if (panelReady == null)
                    CreatePopupPanelPrefabs(type, "Panel/PanelPopupReady", 0);

                ret = panelReady;
                break;

            case PopupType.Result_Fail:
                if (panelFail == null)
                    CreatePopupPanelPrefabs(type, "Panel/PanelPopupFail", 0);

                ret = panelFail;
                break;

            case PopupType.Result_Success:
                if (panelSuccess == null)
                    CreatePopupPanelPrefabs(type, "Panel/PanelPopupSuccess", 0);
                
                ret = panelSuccess;
                break;

            case PopupType.Ranking:
                if (panelRanking == null)
                    CreatePopupPanelPrefabs(type, "Panel/PanelPopupRanking", 0);

                ret = panelRanking;
                break;

            case PopupType.Notice:
                if (panelNotice == null)
                    CreatePopupPanelPrefabs(type, "Panel/PanelPopupNotice", 0);

                ret = panelNotice;
                break;

			case PopupType.Invite:
				if (panelInvite == null)
				{
					CreatePopupPanelPrefabs(type, "Panel/PanelPopupInvite", 0);
				}
				
				ret = panelInvite;
				break;

            case PopupType.MsgBox:
                if (panelMsgBox == null)
                    CreatePopupPanelPrefabs(type, "Panel/PanelPopupMsgBox", 0);
                
                ret = panelMsgBox;
                break;

            // The z value becomes the local z position under the out-game transform. Option and
            // WorldMap use -200, LanguageSelect -350 and CrossPromotion -500; the rest use 0.
            case PopupType.Option:
                if (panelOption == null)
                    CreatePopupPanelPrefabs(type, "Panel/PanelPopupOption", -200.0f);

                ret = panelOption;
                break;

            case PopupType.LanguageSelect:
                if (panelLanguage == null)
                    CreatePopupPanelPrefabs(type, "Panel/PanelPopupLanguege", -350);

                ret = panelLanguage;
                break;

            case PopupType.Billion_Ready:
                if (panelBillionReady == null)
                    CreatePopupPanelPrefabs(type, "Panel/PanelPopupBillionReady", 0);

                ret = panelBillionReady;
                break;

            case PopupType.Billion_Result_Fail:
                if (panelBillionFail == null)
                    CreatePopupPanelPrefabs(type, "Panel/PanelPopupBillionFail", 0);

                ret = panelBillionFail;
                break;

            case PopupType.Billion_Result_Success:
                if (panelBillionSuccess == null)
                    CreatePopupPanelPrefabs(type, "Panel/PanelPopupBillionSuccess", 0);

                ret = panelBillionSuccess;
                break;

            case PopupType.Unlock:
                if (panelUnlockAsk == null)
                    CreatePopupPanelPrefabs(type, "Panel/PanelPopupUnlockAsk", 0);

                ret = panelUnlockAsk;
                break;

            case PopupType.Unlock_Result:
                if (panelUnlocking == null)
                    CreatePopupPanelPrefabs(type, "Panel/PanelPopupUnlock", 0);

                ret = panelUnlocking;
                break;

            case PopupType.Unlock_End:
                if (panelUnlockEnd == null)
                    CreatePopupPanelPrefabs(type, "Panel/PanelPopupUnlockResult", 0);

                ret = panelUnlockEnd;
                break;

            case PopupType.Detail:
                if (panelDetail == null)
                    CreatePopupPanelPrefabs(type, "Panel/PanelPopupPlayerDetail", 0);

                ret = panelDetail;
                break;

            case PopupType.Boast:
                if (panelBoast == null)
                    CreatePopupPanelPrefabs(type, "Panel/PanelPopupBoast", 0);

                ret = panelBoast;
                break;

            case PopupType.WeeklyRanking:
                if (panelWeeklyRanking == null)
                    CreatePopupPanelPrefabs(type, "Panel/PanelPopupWeeklyRanking", 0f);

                ret = panelWeeklyRanking;
                break;
                
            case PopupType.Choking:
                if (panelChoking == null)
                    CreatePopupPanelPrefabs(type, "Panel/PanelPopupChoking", 0);

                ret = panelChoking;
                break;

            // Prefab paths need not match the field or type names: KeyAsk loads PanelPopupAsk,
            // EventScratch loads PanelPopupScratch and ConfirmExistAccount loads PanelPopupdata.
            case PopupType.KeyAsk:
                if (panelKeyAsk == null)
                    CreatePopupPanelPrefabs(type, "Panel/PanelPopupAsk", 0);

                ret = panelKeyAsk;
                break;

            case PopupType.Reward:
                if (panelReward == null)
                    CreatePopupPanelPrefabs(type, "Panel/PanelPopupReward", 0);

                ret = panelReward;
                break;

            case PopupType.BillionRanking:
                if (panelBillionRanking == null)
                    CreatePopupPanelPrefabs(type, "Panel/PanelPopupBillionRanking", 0);

                ret = panelBillionRanking;
                break;

            case PopupType.Rate:
                if (panelRate == null)
                    CreatePopupPanelPrefabs(type, "Panel/PanelPopupRate", 0);

                ret = panelRate;
                break;

            case PopupType.SendStamina:
                if (panelSend == null)
                    CreatePopupPanelPrefabs(type, "Panel/PanelPopupSend", 0);

                ret = panelSend;
                break;

            case PopupType.ItemDetail:
                if (panelItemDetail == null)
                    CreatePopupPanelPrefabs(type, "Panel/PanelPopupItemDetail", 0);

                ret = panelItemDetail;
                break;

            case PopupType.Shop:
                if (panelShop == null)
                    CreatePopupPanelPrefabs(type, "Panel/PanelPopupShop", 0);

                ret = panelShop;
                break;

            case PopupType.Buy_Stamina:
                if (panelBuyStamina == null)
                    CreatePopupPanelPrefabs(type, "Panel/PanelPopupBuyStamina", 0);
                
                ret = panelBuyStamina;
                break;

            case PopupType.Coupon:
                if (panelCoupon == null)
                    CreatePopupPanelPrefabs(type, "Panel/PanelPopupCoupon", 0);

                ret = panelCoupon;
                break;

            case PopupType.DailyScratch:
                if (panelDailyScratch == null)
                    CreatePopupPanelPrefabs(type, "Panel/PanelPopupDailyScratch", 0);

                ret = panelDailyScratch;
                break;

            case PopupType.EventScratch:
                if (panelEventScratch == null)
                    CreatePopupPanelPrefabs(type, "Panel/PanelPopupScratch", 0);

                ret = panelEventScratch;
                break;

            case PopupType.ConfirmExistAccount:
                if (panelUserDataFound == null)
                    CreatePopupPanelPrefabs(type, "Panel/PanelPopupdata", 0);
                
                ret = panelUserDataFound;
                break;

            // The main panel comes from the scene, so it is returned directly and never created
            // here.
            case PopupType.MainOutGame:
                ret = panelOutGameUI;
                break;

            case PopupType.GameCenter:
                if (panelGameCenter == null)
                    CreatePopupPanelPrefabs(type, "Panel/PanelPopupGameCenter", 0);
                ret = panelGameCenter;
                break;

            case PopupType.WorldMap:
                if (panelWorldMap == null)
                    CreatePopupPanelPrefabs(type, "Panel/PanelPopupWorldMap", -200);
                ret = panelWorldMap;
                break;

            case PopupType.RequestProxyPlayHelpToFriend:
                if (panelRequestHelpProxyPlay == null)
                    CreatePopupPanelPrefabs(type, "Panel/PanelPopupHelpFriend", 0);
                ret = panelRequestHelpProxyPlay;
                break;

			case PopupType.CrossPromotion:
				if (panelPromotion == null)
					CreatePopupPanelPrefabs(type, "Panel/PanelPopupPromotion", -500);
				ret = panelPromotion;
				break;
        }
        return ret;
    }

    /// <summary>
    /// Builds one popup from a prefab under a Resources folder and stores its component in the
    /// field for type. GetPopupPanel is its only caller, after its own null check.
    /// </summary>
    void CreatePopupPanelPrefabs(PopupType type, string path, float z)
    {
        // Resources.Load returns null for a path it cannot find, and Instantiate then throws, so
        // each path must match a prefab in a Resources folder.
        GameObject obj = (GameObject)Instantiate(Resources.Load(path));
        // Setting parent keeps the world position, so the local position and scale are reset right
        // after. This places the popup at the parent's origin, at depth z, with unit scale.
        obj.transform.parent = m_outGameTransform;
        obj.transform.localPosition = new Vector3(0, 0, z);
        obj.transform.localScale = Vector3.one;

        // Picks the field by type. The prefab must carry the matching component; otherwise
        // GetComponent returns null and the field stays empty.
        switch (type)
        {
            case PopupType.LanguageSelect:
                panelLanguage = obj.GetComponent<PanelPopupLanguege>();
                break;

            case PopupType.GameCenter:
                panelGameCenter = obj.GetComponent<PanelPopupGameCenter>();
                break;

            case PopupType.WorldMap:
                panelWorldMap = obj.GetComponent<PanelPopupWorldMap>();
                break;

            case PopupType.Shop:
                panelShop = obj.GetComponent<PanelPopupShop>();
                break;

            case PopupType.Unlock:
                panelUnlockAsk = obj.GetComponent<PanelPopupUnlockAsk>();
                break;

            case PopupType.WeeklyRanking:
                panelWeeklyRanking = obj.GetComponent<PanelPopupWeeklyRanking>();
                
                break;

            case PopupType.Choking:
                panelChoking = obj.GetComponent<PanelPopupChoking>();
                break;

            case PopupType.Billion_Result_Fail:
                panelBillionFail = obj.GetComponent<PanelPopupBillionFail>();
                break;

            case PopupType.BillionRanking:
                panelBillionRanking = obj.GetComponent<PanelPopupBillionRanking>();

                break;

            case PopupType.Result_Success:
                panelSuccess = obj.GetComponent<PanelPopupSuccess>();
                break;

            case PopupType.Billion_Ready:
                panelBillionReady = obj.GetComponent<PanelPopupBillionReady>();
                break;

            case PopupType.Billion_Result_Success:
                panelBillionSuccess = obj.GetComponent<PanelPopupBillionSuccess>();
                break;

            case PopupType.Unlock_Result:
                panelUnlocking = obj.GetComponent<PanelPopupUnlock>();
                break;

            case PopupType.Unlock_End:
                panelUnlockEnd = obj.GetComponent<PanelPopupUnlockResult>();
                break;

            case PopupType.Option:
                panelOption = obj.GetComponent<PanelPopupOption>();
                break;

            case PopupType.EventScratch:
                panelEventScratch = obj.GetComponent<PanelPopupEventScrach>();
                break;

            case PopupType.DailyScratch:
                panelDailyScratch = obj.GetComponent<PanelPopupDailyScratch>();
                break;

            case PopupType.KeyAsk:
                panelKeyAsk = obj.GetComponent<PanelPopupKeyAsk>();
                break;

            case PopupType.Boast:
                panelBoast = obj.GetComponent<PanelPopupBoast>();
                break;

            case PopupType.Reward:
                panelReward = obj.GetComponent<PanelPopupReward>();
                break;

            case PopupType.Notice:
                panelNotice = obj.GetComponent<PanelPopupNotice>();
                break;

            case PopupType.Result_Fail:
                panelFail = obj.GetComponent<PanelPopupFail>();
                break;

            case PopupType.SendStamina:
                panelSend = obj.GetComponent<PanelPopupSend>();
                break;

			case PopupType.Invite:
				panelInvite = obj.GetComponent<PanelPopupInvite>();
				break;

            case PopupType.ConfirmExistAccount:
                panelUserDataFound = obj.GetComponent<PanelPopupUserDataFound>();
                break;

            case PopupType.Ranking:
                panelRanking = obj.GetComponent<PanelPopupRanking>();
                break;

            case PopupType.Detail:
                panelDetail = obj.GetComponent<PanelPopupPlayerDetail>();
                break;

            case PopupType.Rate:
                panelRate = obj.GetComponent<PanelPopupRate>();
                break;

            case PopupType.Ready:
                panelReady = obj.GetComponent<PanelPopupReady>();
                break;

            case PopupType.ItemDetail:
                panelItemDetail = obj.GetComponent<PanelPopupItemDetail>();
                break;

            case PopupType.MsgBox:
                panelMsgBox = obj.GetComponent<PanelPopupMsgBox>();
                break;

            case PopupType.Coupon:
                panelCoupon = obj.GetComponent<PanelPopupCoupon>();
                break;

            case PopupType.Buy_Stamina:
                panelBuyStamina = obj.GetComponent<PanelPopupBuyStamina>();
                break;

            case PopupType.RequestProxyPlayHelpToFriend:
                panelRequestHelpProxyPlay = obj.GetComponent<PanelPopupHelpFriend>();
                break;

			case PopupType.CrossPromotion:
				panelPromotion = obj.GetComponent<PanelPopupPromotion>();
				break;
        }
    }

    /// <summary>
    /// Handles both move buttons: it checks which one was clicked and passes a direction flag to
    /// AreaManager.
    /// </summary>
    void OnClickMove(GameObject clicked)
    {
        // Clicks are ignored while a popup layer or the global UI is up, so an area move cannot
        // start beneath an open dialog.
        if (UIPopupLayerPanel.IsPopupActivated || GlobalUI.Instance.IsActivated())
            return;

        // Any sender other than btnPrev is treated as btnNext.
        if (panelOutGameUI.moveUI.btnPrev == clicked)
        {
            AreaManager.Instance.MoveArea(false, true);
        }
        else
        {
            AreaManager.Instance.MoveArea(false, false);
        }
    }

    /// <summary>
    /// Tears down the out-game UI: it unhooks the move buttons, empties the notice list and closes
    /// every popup already created. Panels are closed, not destroyed, and their fields keep their
    /// references, so later GetPopupPanel calls reuse them.
    /// </summary>
    public void Clear()
    {
        // Until Initialize runs again, the move buttons do nothing.
        UIEventListener.Get(panelOutGameUI.moveUI.btnNext).onClick = null;
        UIEventListener.Get(panelOutGameUI.moveUI.btnPrev).onClick = null;

        panelOutGameUI.noticeList.Clear();
        if (panelReady != null) panelReady.OutNow();
        if (panelFail != null) panelFail.OutNow();
        if (panelSuccess != null) panelSuccess.OutNow();
        if (panelBillionReady != null) panelBillionReady.OutNow();
        if (panelBillionSuccess != null) panelBillionSuccess.OutNow();
        if (panelBillionFail != null) panelBillionFail.OutNow();
        if (panelRanking != null) panelRanking.OutNow();
        if (panelNotice != null) panelNotice.OutNow();
		if (panelInvite != null) panelInvite.OutNow();
		if (panelChoking != null) panelChoking.OutNow();
		if (panelKeyAsk != null) panelKeyAsk.OutNow();
		if (panelMsgBox != null) panelMsgBox.OutNow();
		if (panelOption != null) panelOption.OutNow();
		if (panelBoast != null) panelBoast.OutNow();
		if (panelDetail != null) panelDetail.OutNow();
		if (panelUnlockAsk != null) panelUnlockAsk.OutNow();
		if (panelUnlocking != null) panelUnlocking.OutNow();
		if (panelUnlockEnd != null) panelUnlockEnd.OutNow();
        // The reward popup is reset with its own Clear instead of OutNow.
        if (panelReward != null) panelReward.Clear();
        if (panelWeeklyRanking != null) panelWeeklyRanking.OutNow();
        if (panelBillionRanking != null) panelBillionRanking.OutNow();
        if (panelRate != null) panelRate.OutNow();
        if (panelSend != null) panelSend.OutNow();
        if (panelItemDetail != null) panelItemDetail.OutNow();
        if (panelShop != null) panelShop.OutNow();
        if (panelBuyStamina != null) panelBuyStamina.OutNow();
        if (panelCoupon != null) panelCoupon.OutNow();
        if (panelDailyScratch != null) panelDailyScratch.OutNow();
        if (panelEventScratch != null) panelEventScratch.OutNow();
        if (panelUserDataFound != null) panelUserDataFound.OutNow();
        if (panelWorldMap != null) panelWorldMap.OutNow();
        if (panelRequestHelpProxyPlay != null) panelRequestHelpProxyPlay.OutNow();
        if (panelOutGameUI != null) panelOutGameUI.OutNow();
		if (panelPromotion != null) panelPromotion.OutNow();
    }

    public void UpdateMoney(int curr_money, int gained)
    {
        if (gained == 0)
        {

        }
        else
        {

        }
    }

    public void UpdateMessageState()
    {
    }

    /// <summary>
    /// Appends to the notice list, which Clear empties.
    /// </summary>
    public void AddNotice(string data)
    {
        panelOutGameUI.noticeList.AddData(data);
    }

    /// <summary>
    /// Only stores the id; ShowReadyRanking reads it later.
    /// </summary>
    public void UpdateSelectedStage(int stage_id)
    {
        mSelectedStageID = stage_id;
    }

    /// <summary>
    /// Shows the ranking for the stage last passed to UpdateSelectedStage, together with the money
    /// gained; before any such call the stage id is 0.
    /// </summary>
    public void ShowReadyRanking(int gained_money)
    {
        panelOutGameUI.rankingUI.ShowRanking(mSelectedStageID, gained_money);
    }
}
