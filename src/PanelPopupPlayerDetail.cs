/*
 * Shows one player's details and star count, and for other players adds stamina ask and send
 * buttons with cooldown timers. Show fills the PlayerItem, shows stars out of three per stage, and
 * hides the friend section for the main player; for anyone else it calls UpdateData, then plays
 * the popup. Guest accounts confirm an ask or send through a message box, store a six-hour
 * cooldown on the device, then rebuild an NPC PlayerInfo to refresh the timers. Other accounts
 * hand the request to the Choking or SendStamina popup, and OnOut clears the item and both timers.
 */
using System;
using UnityEngine;

public class PanelPopupPlayerDetail : UIPopupDropAniPanel
{
    #region property
    [SerializeField]
    private GameObject btnExit;
    [SerializeField]
    private UILabel labelStar;

    [SerializeField]
    private PlayerItem playerInfo;

    [SerializeField]
    private GameObject btnAsk;
    [SerializeField]
    private GameObject btnPresent;

    [SerializeField]
    private OnOffTimer timerAsk;
    [SerializeField]
    private OnOffTimer timerPresent;

    [SerializeField]
    private Animation aniType;

    [SerializeField]
    private GameObject objFriendInfoRoot;
    [SerializeField]
    private GameObject objDisableRoot;
    [SerializeField]
    private GameObject[] objEnableRoots;

    /// <summary>
    /// Static, so the maximum stage count is fetched once and shared by every instance; 0 means it
    /// has not been loaded yet.
    /// </summary>
    private static int mTotalStageCount = 0;
    #endregion

    #region 초기설정
    void Awake()
    {
        mLayerValue = 32768;

        UIEventListener.Get(btnAsk).onClick = this.OnClick;
        UIEventListener.Get(btnPresent).onClick = this.OnClick;
        UIEventListener.Get(btnExit).onClick = this.OnClick;
    }

    void Start()
    {
    }

    #endregion

    #region delegate function
    protected override void OnIn(bool isFirstCall)
    {
        base.OnIn(isFirstCall);

        // The friend section's active state, set in Show, chooses which animation plays.
        if (objFriendInfoRoot.activeSelf)
            ActiveAnimation.Play(aniType, "PopupPlayerDetail_DefaultInfo_Friend", AnimationOrTween.Direction.Forward);
        else
            ActiveAnimation.Play(aniType, "PopupPlayerDetail_DefaultInfo_Player", AnimationOrTween.Direction.Forward);
    }

    protected override void OnOut()
    {
        playerInfo.Clear();
        timerAsk.Clear();
        timerPresent.Clear();
        base.OnOut();
    }
    #endregion

    #region 동작관련
    public void Show(Defines.PlayerInfo data, int gained_star)
    {
        playerInfo.SetData(data);

        // star setting
        if (mTotalStageCount == 0)
            mTotalStageCount = InfoManager.Instance.GetMaxStages(true);

        // Each stage is worth up to three stars, so 40 stages with 25 gained reads "25 / 120".
        labelStar.text = string.Format("{0} / {1}", gained_star, mTotalStageCount * 3);
  
        // 메인 플레이어일 경우 프랜드 정보를 뿌려줄 필요 없기 때문에 처리 넣음
        if (data == AccountManager.Instance.MainPlayer)
            objFriendInfoRoot.SetActive(false);
        else
        {
            objFriendInfoRoot.SetActive(true);
            UpdateData(data);
        }
        UIPopupPanelManager.PlayPopup(this);
    }

    public void UpdateData(Defines.PlayerInfo data)
    {
        // A blocked player gets the disabled root and none of the enable roots, and both timers
        // keep their previous data.
        bool isBlocked = AccountManager.Instance.IsBlockedPlayer(data);

        objDisableRoot.SetActive(isBlocked);
        for (int i = 0, cnt = objEnableRoots.Length; i < cnt; i++)
            objEnableRoots[i].SetActive(!isBlocked);

        if (!isBlocked)
        {
            // Each timer receives the cooldown end time and the button it governs.
            timerAsk.SetData(data.endTimeAskStamina, btnAsk);
            timerPresent.SetData(data.endTimeSendStamina, btnPresent);
        }
    }

    void OnClick(GameObject clicked)
    {
        if (clicked == btnAsk)
        {
            // A guest account takes the NPC path: a confirm box, then a cooldown stored on the
            // device instead of a server request.
            if (AccountManager.Instance.accountType == AccountManager.AccountType.eGuest)
            {
                string strNotiMsgDesc = Localization.instance.Get("Noti_Msg_Ask_Stamina", playerInfo.Name);
                PanelPopupMsg pn = GlobalUI.Instance.PopupMsg;
                // The message box hands the player's UID back to onClickNPCRequest through this
                // callback.
                pn.SetCallback(onClickNPCRequest, playerInfo.UID);
                pn.Show(PanelPopupMsg.PopupMsgType.OneButton, Localization.Localize("Popup_Msg"), strNotiMsgDesc);
            }
            else
            {
                PanelPopupChoking panel = OutGameUI.Instance.GetPopupPanel(OutGameUI.PopupType.Choking) as PanelPopupChoking;
                // Non-guest accounts send the ask through the Choking popup, which must be a
                // PanelPopupChoking.
                panel.AskStaminaByKakao(playerInfo.UID);
            }
        }
        else if (clicked == btnPresent)
        {
            if (AccountManager.Instance.accountType == AccountManager.AccountType.eGuest)
            {
                string strNotiMsgDesc = Localization.instance.Get("Noti_Msg_Send_Stamina", playerInfo.Name);
                PanelPopupMsg pn = GlobalUI.Instance.PopupMsg;
                pn.SetCallback(onClickNPCSend, playerInfo.UID);
                pn.Show(PanelPopupMsg.PopupMsgType.OneButton, Localization.Localize("Popup_Msg"), strNotiMsgDesc);
            }
            else
            {
                //  스테미너 주기 - 페이스북
                PanelPopupSend p = OutGameUI.Instance.GetPopupPanel(OutGameUI.PopupType.SendStamina) as PanelPopupSend;
                // The popup is switched to send mode before the request is made.
                p.eUIMode = CurrentUIMode.eSend;
                p.SendStaminaByFB(playerInfo.UID, playerInfo.Name);
            }
        }
        else if (clicked == btnExit)
        {
            Out();
        }
    }

    private void onClickNPCRequest(string strUID)
    {
        // The cooldown end is local time six hours ahead, saved as a formatted string and read
        // back with DateTime.Parse in refreshData.
        DateTime d = System.DateTime.Now;
        DateTime ret = d.AddHours(6); // 6시간 이후

        AccountManager.Instance.SetNPCNextStaminaReqTime(playerInfo.UID, ret.ToString());

        refreshData();
    }

    private void onClickNPCSend(string strUID)
    {
        DateTime d = System.DateTime.Now;
        DateTime ret = d.AddHours(6); // 6시간 이후

        // Same six-hour local cooldown as the ask, stored under the send key for this UID.
        AccountManager.Instance.SetNPCNextStaminaSendTime(playerInfo.UID, ret.ToString());

        refreshData();
    }

    void refreshData()
    {
        // Builds a fresh NPC record instead of reusing the shown data, taking the name from the
        // NPC_CodeName_ key for this UID.
        Defines.PlayerInfo temp = new Defines.PlayerInfo();
        temp.name = Localization.instance.Get("NPC_CodeName_" + playerInfo.UID);
        temp.UID = playerInfo.UID;
        temp.isRegistered = true;
        temp.staminaOnOff = true;
        temp.IsNPC = true;

        // When no time is stored, the end time keeps its default value, and that default is what
        // the timer receives.
        if (!string.IsNullOrEmpty(AccountManager.Instance.GetNPCNextStaminaReqTime(playerInfo.UID)))
        {
            temp.endTimeAskStamina = DateTime.Parse(AccountManager.Instance.GetNPCNextStaminaReqTime(playerInfo.UID));
        }

        if (!string.IsNullOrEmpty(AccountManager.Instance.GetNPCNextStaminaSendTime(playerInfo.UID)))
        {
            temp.endTimeSendStamina = DateTime.Parse(AccountManager.Instance.GetNPCNextStaminaSendTime(playerInfo.UID));
        }

        UpdateData(temp);
    }

    private void StaminMessageError(string code, string message)
    {
        // Input is enabled again before the error is reported.
        InputManager.Instance.Activate(true);

        string strStaminaDesc = string.Empty;
        if (code != null)
        {
            strStaminaDesc += "Error Code : " + code;
        }
        if (message != null)
        {
            strStaminaDesc += "\n";
            strStaminaDesc += "Error Message : " + message;
        }

        // The popup text is looked up from the error code.
        string strMassage = CommonDefine.GetMessagePopup(code);

        PanelPopupMsg pn = GlobalUI.Instance.PopupMsg;
        pn.Show(PanelPopupMsg.PopupMsgType.OneButton, Localization.Localize("Popup_Msg"), strMassage);
    }
    #endregion

    void FixedUpdate()
    {
        if (isKeydownEscape())
            OnClick(btnExit);
    }
}
