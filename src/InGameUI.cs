/*
 * Runs the in-game HUD and popups as a scene singleton. Popup and cut-in panels are loaded from
 * Resources the first time they are asked for, then cached in fields and reused. Clicks on the
 * result and pause panels are routed to one-shot callbacks stored in dClickOk and dClickCancel.
 * Cut-ins chain through close callbacks: a complete cut-in can schedule the bonus cut-in 0.5 s
 * later, step-up cut-ins open the result popup, and most chains end in StageManager.OnStepEnd.
 * Stage values are forwarded to the widgets under panelInGameUI. Clear cancels pending work and
 * hides every panel created so far.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using PanelPopupTutorial = OutGameUI.PanelPopupTutorial;

public class InGameUI : MonoBehaviour {
    private static InGameUI instance = null;
    /// <summary>
    /// Set in Awake, so it returns null until this component has woken.
    /// </summary>
    public static InGameUI Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// ShowCutin acts on Shuffle, Result_Turnup, Result_Timeup, Result_Complete, Result_Bonus,
    /// Result_Fail and ItemUse. None and Flip show nothing and return a delay of 0.
    /// </summary>
    public enum CutinType
    {
        None                = 0,
        Shuffle             = 1,
        Result_Turnup       = 2,
        Result_Timeup       = 3,
        Result_Complete     = 4,
        Result_Bonus        = 5,
        Result_Fail         = 6,
        Flip                = 7,
        ItemUse             = 8,
    }

    /// <summary>
    /// Each value is a single power of two and is used here only as a switch key. Two of them are
    /// also the ints passed to the click callbacks: Result (0x02 = 2) from the result popup, and
    /// Config (0x4000 = 16384) from the pause panel.
    /// </summary>
    public enum PopupType
    {
        None = 0x00,
        Result = 0x02,
        ChangeDirection = 0x100,
        CutinShuffle = 0x200,
        CutinComplete = 0x400,
        CutinBonus = 0x800,
        CutinStepup = 0x2000,
        CutinItemUse = 0x10000,
        CutinFail = 0x20000,
        CutinFireCracker = 0x80000,

        StageGoal = 0x100000,
        Config = 0x4000,
        Tutorial = 0x8000,
        Invite = 0x1000,
        Shop = 0x40000,

        ItemDetail = 0x2000000,

        HowToPlay = 0x4000000,
    }

    public PanelInGameUI panelInGameUI;

    /// <summary>
    /// Scene-assigned panel. Awake reads its buttons, so it is expected to be set before Awake
    /// runs.
    /// </summary>
    [SerializeField]private PanelPopupStageResult panelResult;
    public PanelPopupPause panelPause;

    // Transform
    [SerializeField] private Transform m_outGameTransform;
    /// <summary>
    /// Parent for panels created with isInTransform != 0, which are ChangeDirection and Tutorial.
    /// Every other lazily created panel goes under m_outGameTransform.
    /// </summary>
    [SerializeField] private Transform m_inGameGransform;

    /// <summary>
    /// One-shot callbacks. ShowResultPopup and ShowConfigPopup set them, each is nulled right after
    /// it is invoked, and Clear nulls both, so a stale handler cannot fire twice.
    /// </summary>
    Defines.VoidArgDelegate dClickOk;
    Defines.VoidArgDelegate dClickCancel;

    /// <summary>
    /// Cached in Awake and read by ShowConfigPopup. OptionOnClick reads OptionManager.Instance
    /// directly instead.
    /// </summary>
    OptionManager optMsg;

    /// <summary>
    /// Show the on or off state of music and sound effects, using the sprite names from
    /// OptionManager.
    /// </summary>
    public UISprite m_BgmSprite;
    public UISprite m_SeSprite;

    /// <summary>
    /// Lazily created panels. Each stays null until GetPopupPanel first asks for its type, which is
    /// why Clear null-checks each one.
    /// </summary>
    PanelPopupShop panelShop;
    PanelPopupHowTo panelHowTo;
    PanelPopupInvite panelInvite;
    PanelPopupItemDetail panelItemDetail;
    PanelPopupSelectDirection panelSelectDir;
    PanelPopupTutorial panelTutorial;
    UIPopupCallbackPanel panelCutinShuffle;
    UIPopupCallbackPanel panelCutinComplete;
    UIPopupCallbackPanel panelCutinBonus;
    PanelCutinStepUp panelCutinStepup;
    PanelCutinItemUse panelCutinItemUse;
    UIPopupCallbackPanel panelCutinFail;
    PanelCutinFireCracker panelFireCracker;

    private void Awake()
    {
        instance = this;

        // Result and quit or close buttons share OnBtnClick, which tells them apart by comparing
        // the clicked object.
        UIEventListener.Get(panelResult.objBuy).onClick    = OnBtnClick;
        UIEventListener.Get(panelResult.objAbort).onClick  = OnBtnClick;

        UIEventListener.Get(panelPause.btnExit).onClick     = OnBtnClick;
        UIEventListener.Get(panelPause.btnClose).onClick    = OnBtnClick;
        // Toggles and the how-to button go to OptionOnClick, so the pause panel stays open while
        // they are used.
        UIEventListener.Get(panelPause.btnBgm).onClick      = OptionOnClick;
		UIEventListener.Get(panelPause.btnSe).onClick       = OptionOnClick;
        UIEventListener.Get(panelPause.btnHowTo).onClick    = OptionOnClick;

        optMsg = OptionManager.Instance;
    }

    /// <summary>
    /// Returns the cached panel for the type, creating it on first use. For example, the first Shop
    /// request loads "Panel/PanelPopupShop" and parents it under m_outGameTransform, and later
    /// requests return that same instance. Types with no case (None, Result, Config, StageGoal)
    /// return null. Callers cast with "as", so a mismatched type also gives null.
    /// </summary>
    public UIPopupPanel GetPopupPanel(PopupType type)
    {
        UIPopupPanel output = null;
        switch (type)
        {
            case PopupType.ItemDetail:
                {
                    if (panelItemDetail == null)
                    {
                        CreatePopupPanelPrefabs(type, "Panel/PanelPopupItemDetail", 0.0f);
                    }

                    output = panelItemDetail;
                }
                break;
            case PopupType.Shop:
                {
                    if (panelShop == null)
                    {
                        CreatePopupPanelPrefabs(type, "Panel/PanelPopupShop", 0.0f);
                    }

                    output = panelShop;
                }
                break;
            case PopupType.Invite:
                {
                    if (panelInvite == null)
                    {
                        CreatePopupPanelPrefabs(type, "Panel/PanelPopupInvite", 0.0f);
                    }

                    output = panelInvite;
                }
                break;
            case PopupType.ChangeDirection:
                {
                    if (panelSelectDir == null)
                    {
                        // The trailing 1 places the direction panel under the in-game transform
                        // instead of the out-game one.
                        CreatePopupPanelPrefabs(type, "Panel/PanelPopupSelectDirection", 0.0f, 1);
                    }

                    output = panelSelectDir;
                }
                break;

			case PopupType.Tutorial:
			{
                if(panelTutorial == null)
                {
                    CreatePopupPanelPrefabs(type, "Panel/PanelPopupTutorial", 0.0f, 1);
                }

				output = panelTutorial;
			}
			break;

			case PopupType.HowToPlay:
			{
                if(panelHowTo == null)
                {
                    CreatePopupPanelPrefabs(type, "Panel/PanelPopupHowTo", 0.0f);
                }

				output = panelHowTo;
			}
			break;

            case PopupType.CutinShuffle:
                {
                    if (panelCutinShuffle == null)
                    {
                        CreatePopupPanelPrefabs(type, "Panel/PanelCutinShuffle", 0.0f);
                    }

                    output = panelCutinShuffle;
                }
                break;
            case PopupType.CutinComplete:
                {
                    if (panelCutinComplete == null)
                    {
                        CreatePopupPanelPrefabs(type, "Panel/PanelCutinComplete", 0.0f);
                    }

                    output = panelCutinComplete;
                }
                break;
            case PopupType.CutinBonus:
                {
                    if (panelCutinBonus == null)
                    {
                        CreatePopupPanelPrefabs(type, "Panel/PanelCutinBonus", 0.0f);
                    }

                    output = panelCutinBonus;
                }
                break;
            case PopupType.CutinStepup:
                {
                    if (panelCutinStepup == null)
                    {
                        CreatePopupPanelPrefabs(type, "Panel/PanelCutinStepup", 0.0f);
                    }

                    output = panelCutinStepup;
                }
                break;
            case PopupType.CutinItemUse:
                {
                    if (panelCutinItemUse == null)
                    {
                        CreatePopupPanelPrefabs(type, "Panel/PanelCutinItemUse", 0.0f);
                    }

                    output = panelCutinItemUse;
                }
                break;
            case PopupType.CutinFail:
                {
                    if (panelCutinFail == null)
                    {
                        CreatePopupPanelPrefabs(type, "Panel/PanelCutinFail", 0.0f);
                    }

                    output = panelCutinFail;
                }
                break;
            case PopupType.CutinFireCracker:
                {
                    if (panelFireCracker == null)
                    {
                        CreatePopupPanelPrefabs(type, "Panel/PanelCutinFireCracker", 0.0f);
                    }

                    output = panelFireCracker;
                }
                break;
        }
        return output;
    }

    void CreatePopupPanelPrefabs( PopupType type, string path, float z, int isInTransform = 0 )
    {
        // Resources.Load returns an Object, so the cast expects the asset at this path to be a
        // GameObject prefab.
        GameObject target = (GameObject)Instantiate(Resources.Load(path));

        // Assigning transform.parent keeps the world transform, so local position and scale are
        // reset below to fit the new parent.
        target.transform.parent = isInTransform == 0 ? m_outGameTransform : m_inGameGransform;
        // z is the only depth offset. Every caller here passes 0.
        target.transform.localPosition = new Vector3(0.0f, 0.0f, z);
        target.transform.localScale = Vector3.one;

        // Stores the panel's component in the field that GetPopupPanel checks, so later requests
        // reuse this instance instead of loading the prefab again.
        switch ( type )
        {
            case PopupType.Shop:            panelShop = target.GetComponent<PanelPopupShop>();                      break;
            case PopupType.HowToPlay:       panelHowTo = target.GetComponent<PanelPopupHowTo>();                      break;        
            case PopupType.Invite:          panelInvite = target.GetComponent<PanelPopupInvite>();                  break;
            case PopupType.ItemDetail:      panelItemDetail = target.GetComponent<PanelPopupItemDetail>();          break;
            case PopupType.ChangeDirection: panelSelectDir = target.GetComponent<PanelPopupSelectDirection>();      break;
            case PopupType.Tutorial:        panelTutorial = target.GetComponent<PanelPopupTutorial>();              break;
            case PopupType.CutinShuffle:    panelCutinShuffle = target.GetComponent<UIPopupCallbackPanel>();        break;
            case PopupType.CutinComplete:    panelCutinComplete = target.GetComponent<UIPopupCallbackPanel>();      break;
            case PopupType.CutinBonus:      panelCutinBonus = target.GetComponent<UIPopupCallbackPanel>();          break;
            case PopupType.CutinStepup:     panelCutinStepup = target.GetComponent<PanelCutinStepUp>();             break;
            case PopupType.CutinItemUse:    panelCutinItemUse = target.GetComponent<PanelCutinItemUse>();           break;
            case PopupType.CutinFail:       panelCutinFail = target.GetComponent<UIPopupCallbackPanel>();           break;
            case PopupType.CutinFireCracker:panelFireCracker = target.GetComponent<PanelCutinFireCracker>();        break;
        }
    }

    public void Initialize()
    {
        panelInGameUI.Activate();
    }

    public void Clear()
    {
        // Stops a bonus cut-in still waiting from OnResultCompleteClose, so it cannot appear after
        // the stage is cleared.
        CancelInvoke("IvkShowBonusPanel");

		dClickOk = null;
		dClickCancel = null;

		if(panelCutinShuffle != null) panelCutinShuffle.OutNow();
		if(panelCutinStepup != null) panelCutinStepup.OutNow();
		if(panelCutinComplete != null) panelCutinComplete.OutNow();
		if(panelCutinBonus != null) panelCutinBonus.OutNow();
		if(panelCutinFail != null) panelCutinFail.OutNow();
		if(panelPause != null) panelPause.OutNow();
		if(panelResult != null) panelResult.OutNow();
        if(panelShop != null) panelShop.OutNow();
        if(panelInvite != null) panelInvite.OutNow();
        if(panelItemDetail != null) panelItemDetail.OutNow();
        if(panelSelectDir != null) panelSelectDir.OutNow();
        if(panelTutorial != null) panelTutorial.OutNow();
        if(panelFireCracker != null) panelFireCracker.OutNow();

		// The HUD is cleared last, after all popups.
		if(panelInGameUI != null) panelInGameUI.Clear();
    }

	public void UpdateItems()
	{
        panelInGameUI.topUI.UpdateData();
    }

    public void ShowItemNoti(int item_id)
    {
        // An id of 0 clears the item notice. Any other id shows it.
        if (item_id == 0)
        {
            panelInGameUI.topUI.itemNoti.Clear();
        }
        else
        {
            panelInGameUI.topUI.itemNoti.Show(item_id);
        }
    }

    public void ShowCutin(CutinType type)
    {
        // Passes arg0 = 0, so a Result_Complete cut-in shown this way ends in OnStepProceed rather
        // than the bonus chain.
        ShowCutin(type, 0, 0);
    }
    /// <summary>
    /// Coroutine that waits for the delay ShowCutin returns. Only ItemUse yields a nonzero delay,
    /// taken from the panel's Show. Every other type waits 0 seconds.
    /// </summary>
    public IEnumerator PlayCutin(CutinType type, int arg)
    {
        float _delay = ShowCutin(type, arg, 0);
        yield return new WaitForSeconds(_delay);
    }

    public void PlayFirecracker( PanelCutinFireCracker.Type type )
    {
        PanelCutinFireCracker p = GetPopupPanel(PopupType.CutinFireCracker) as PanelCutinFireCracker;
        // Any type other than Complete plays the bonus animation.
        if( type == PanelCutinFireCracker.Type.Complete )
        {
            p.PlayComplete();
        }
        else
        {
            p.PlayBonus();
        }
    }

    public float ShowCutin(CutinType type, int arg0, int arg1)
    {
        // Stays 0 unless the ItemUse case replaces it.
        float total_delay = 0.0f;

        switch (type)
        {
            case CutinType.Shuffle:
                {
                    UIPopupCallbackPanel cut = GetPopupPanel(PopupType.CutinShuffle) as UIPopupCallbackPanel;
                    cut.SetCallback(OnStepProceed);
                    UIPopupPanelManager.PlayPopup(cut);
                }
                break;
            case CutinType.Result_Complete:
                {
                    UIPopupCallbackPanel cut = GetPopupPanel(PopupType.CutinComplete) as UIPopupCallbackPanel;
                    PlayFirecracker(PanelCutinFireCracker.Type.Complete);

                    // arg0 chooses the chain: 0 goes straight to OnStepProceed, while any other
                    // value goes to OnResultCompleteClose, which shows the bonus cut-in 0.5 s
                    // later, and that cut-in also ends in OnStepProceed.
                    if (arg0 == 0) {
                        cut.SetCallback(OnStepProceed);
                    }
                    else {
                        cut.SetCallback(OnResultCompleteClose);
                    }

                    UIPopupPanelManager.PlayPopup(cut);
                    panelInGameUI.bottomUI.goal.ShowCompleteEff();
                }
                break;
            case CutinType.Result_Bonus:
                {
                    UIPopupCallbackPanel cut = GetPopupPanel(PopupType.CutinBonus) as UIPopupCallbackPanel;
                    cut.SetCallback(OnStepProceed);
                    UIPopupPanelManager.PlayPopup(cut);
                }
                break;
            case CutinType.Result_Turnup:
            case CutinType.Result_Timeup:
                {
                    PanelCutinStepUp cut = GetPopupPanel(PopupType.CutinStepup) as PanelCutinStepUp;
                    // Fills the result popup before the step-up cut-in plays. When the cut-in
                    // closes, OnResultCutinClose shows that popup. The bool is true only for
                    // Result_Turnup.
                    panelResult.SetData(arg0, arg1, type == CutinType.Result_Turnup);
                    cut.SetCallback(OnResultCutinClose);
                    // Shown through the panel's own Show with the bomb state, not through
                    // UIPopupPanelManager.
                    cut.Show(type, StageManager.IsBombExplosion);
                }
                break;
            case CutinType.Result_Fail:
                {
                    UIPopupCallbackPanel cut = GetPopupPanel(PopupType.CutinFail) as UIPopupCallbackPanel;
                    cut.SetCallback(OnStepProceed);
                    UIPopupPanelManager.PlayPopup(cut);
                }
                break;
            case CutinType.ItemUse:
                {
                    PanelCutinItemUse cut = GetPopupPanel(PopupType.CutinItemUse) as PanelCutinItemUse;
                    total_delay = cut.Show(arg0);
                }
                break;
        }

        return total_delay;
    }

    public void SetStageData(int total_step, int target_score, int shutter_score, bool is_step_time,
                                    LevelJsonData.SpecificTarget[] goals, int colors)
    {
        // The turn widget is set to step or time mode before the first step count is pushed to it.
        panelInGameUI.bottomUI.turn.Init(is_step_time);
        // step_by_step false sets the starting count without per-step updating.
        UpdateGameStep(total_step, false);

        panelInGameUI.bottomUI.gauge.Initialize(target_score, shutter_score);
        panelInGameUI.bottomUI.goal.Init(goals, colors);
    }

    /// <summary>
    /// Replaces any callbacks still stored, including with null.
    /// </summary>
    public void ShowResultPopup(Defines.VoidArgDelegate delOk, Defines.VoidArgDelegate delCancel)
    {
        dClickOk = delOk;
        dClickCancel = delCancel;
        UIPopupPanelManager.PlayPopup(panelResult);
    }

    public void ShowConfigPopup(Defines.VoidArgDelegate delOk, Defines.VoidArgDelegate delCancel)
    {
        dClickOk = delOk;
        dClickCancel = delCancel;

        UIPopupPanelManager.PlayPopup(panelPause);

        // Syncs both toggle sprites with the current options each time the pause popup opens.
        if (optMsg.IsBgm) { m_BgmSprite.spriteName = optMsg.strOnName; }
        else { m_BgmSprite.spriteName = optMsg.strOffName; }
        if (optMsg.isEffect) { m_SeSprite.spriteName = optMsg.strOnName; }
        else { m_SeSprite.spriteName = optMsg.strOffName; }
    }

    void IvkShowBonusPanel()
    {
		ShowCutin(CutinType.Result_Bonus);
    }

    public void UpdateMoney(int curr_money, int gained)
    {
        panelInGameUI.bottomUI.score.UpdateScore(curr_money, gained);
    }

    /// <summary>
    /// Turn-based count. The float overload below updates the time display instead.
    /// </summary>
    public void UpdateGameStep(int step, bool step_by_step)
    {
        panelInGameUI.bottomUI.turn.UpdateData(step, step_by_step);
    }

    public void UpdateGameStep(float time)
    {
        panelInGameUI.bottomUI.turn.UpdateData(time);
    }

    public void UpdateEnergy( int data, bool is_time_check )
    {
        panelInGameUI.bottomUI.turn.ApplyEnergy(data, is_time_check);
    }

    public void UpdateGameGoal(int type, int color_type, int count)
    {
        // The ints are cast to the enums without a range check, so callers pass raw PieceType and
        // ColorType values.
        panelInGameUI.bottomUI.goal.UpdateData((Defines.PieceType)type, (Defines.ColorType)color_type, count);
    }

    private void OnStepProceed()
    {
		// Common end of the shuffle, bonus, fail and arg0 == 0 complete cut-ins. It hands control
		// back to the stage flow.
		StageManager.Instance.OnStepEnd();
    }

    private void OnResultCutinClose()
    {
        // Outside billion mode the result popup opens with null callbacks, which clears any stored
        // ones. In billion mode the popup is skipped and the abort path runs at once, playing the
        // fail cut-in.
        if (!AccountManager.Instance.SelectedStage.is_billion_mode)
        {
            ShowResultPopup(null, null);
        }
        else
        {
            OnBtnClick(panelResult.objAbort);
        }
    }

    private void OnResultCompleteClose()
    {
        // Delayed by name so Clear can cancel it with CancelInvoke.
        Invoke("IvkShowBonusPanel", 0.5f);
    }

    private void IvkSetContinue()
    {
        StageManager.Instance.SetContinue();
    }

    public void OnBtnClick(GameObject clicked)
    {
        // Popup result
        if (clicked == panelResult.objBuy)
        {
            // If no shop data is found, the price check is skipped and the continue proceeds.
            PopupShopData data = InfoManager.Instance.GetPopupShopData(3);
            if (data != null)
            {
                // Not enough cash: a message opens whose callback opens the shop. The early return
                // leaves the result popup open and the callbacks unused.
                if (data.item_price > AccountManager.Instance.MainPlayer.cash.Value)
                {
                    PanelPopupMsg popup = GlobalUI.Instance.PopupMsg;
                    popup.SetCallback(StageManager.Instance.ProcessOpenShop, true);

                    popup.Show(PanelPopupMsg.PopupMsgType.OneButton,
                                Localization.Localize("Popup_Msg_Buy_Tile_Fail_2"),
                                string.Format(Localization.Localize("Popup_Msg_Buy_Item_Fail"), Localization.Localize("Cash_Name")));
                    return;
                }
            }

			panelResult.Out();
            // Passes 2, the Result value, then nulls the callback so it fires once.
            if (dClickOk != null) { dClickOk(2); dClickOk = null; }
            // StageManager.SetContinue runs 0.5 s after the popup is told to go out.
            Invoke("IvkSetContinue", 0.5f);
        }
        else if (clicked == panelResult.objAbort)
        {
            UIPopupCallbackPanel cutin = GetPopupPanel(PopupType.CutinFail) as UIPopupCallbackPanel;
            panelResult.Out();

            // Same end as the fail cut-in in ShowCutin: when it closes, the step ends.
            cutin.SetCallback(OnStepProceed);

            // Uses Play here, while ShowCutin uses PlayPopup for the same panel.
            UIPopupPanelManager.Play(cutin);

            if (dClickCancel != null) { dClickCancel(2); dClickCancel = null; }
        }
        // Popup config
        else if (clicked == panelPause.btnExit)
        {
            string sprite_name = "ranking_yukichi_sad";
            PanelPopupImgMsg popup = GlobalUI.Instance.PopupImgMsg;
            // Only a confirmed give-up runs GameGiveUp. The pause panel stays open until then.
            popup.SetCallback(GameGiveUp);
            popup.Show(PanelPopupMsg.PopupMsgType.TowButtonSwitch,
                        Localization.Localize("Popup_Game_GiveUp"), Localization.Localize("Popup_Game_GiveUp_Data"),
                        sprite_name);
        }
        else if (clicked == panelPause.btnClose)
        {
			panelPause.Out();
			// Passes 16384, the Config value, matching the source of the click.
			if (dClickCancel != null) { dClickCancel(16384); dClickCancel = null; }            
        }
    }

    void OptionOnClick(GameObject clicked)
    {
        if (clicked == panelPause.btnBgm)
        {
            // Both arguments test the state before the toggle: music goes on at volume 1.0 or off
            // at 0.0. The sprite is then set from the state read back afterward.
            OptionManager.Instance.SetBgm((!OptionManager.Instance.IsBgm) ? true : false, (!OptionManager.Instance.IsBgm) ? 1.0f : 0.0f);
            if (OptionManager.Instance.IsBgm) { m_BgmSprite.spriteName = OptionManager.Instance.strOnName; }
            else { m_BgmSprite.spriteName = OptionManager.Instance.strOffName; }
        }
        else if (clicked == panelPause.btnSe)
        {
            // Same toggle pattern as music, applied to sound effects.
            OptionManager.Instance.SetEffect((!OptionManager.Instance.isEffect) ?true : false, (!OptionManager.Instance.isEffect) ? 1.0f : 0.0f);
            if (OptionManager.Instance.isEffect) { m_SeSprite.spriteName = OptionManager.Instance.strOnName; }
            else { m_SeSprite.spriteName = OptionManager.Instance.strOffName; }
        }
        else if (clicked == panelPause.btnHowTo)
        {
            // Created on first use like the other lazily loaded panels. It opens over the pause
            // panel.
            var popup = GetPopupPanel(PopupType.HowToPlay);
            UIPopupPanelManager.PlayPopup(popup);
        }
    }

    /// <summary>
    /// Confirm callback of the give-up message. It hides the pause panel and fires dClickOk once
    /// with 16384, the Config value.
    /// </summary>
    void GameGiveUp()
    {
        panelPause.Out();
        if (dClickOk != null){
        dClickOk(16384); dClickOk = null; }
    }

    // 터치막이.
    public void EnableInputBlock(bool enable)
    {
        // Turns on the top HUD object that blocks input, or turns it off.
        panelInGameUI.topUI.objInputBlock.SetActive(enable);
    }
}
