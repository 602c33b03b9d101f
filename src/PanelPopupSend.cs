/*
 * Shows a friend list popup where the player picks Facebook friends and sends them a request,
 * either sending stamina, asking for stamina or asking for keys depending on eUIMode. Selected
 * friend UIDs are kept in the shared FacebookManager.Instance.m_listFriendUIDToRequest list. Row
 * taps add one UID and send at once, while check-all fills the list and OK sends it as a batch.
 * Before each request, result handlers are attached to FacebookManager, and each handler detaches
 * all three; on success the UIDs are passed to AreaManager. Closing or confirming writes the
 * current date to PlayerPrefs, and IsShowable reads it to hold the popup back until the next day.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PanelPopupSend : UIPopupDropAniPanel
{
    [SerializeField]
    GameObject btnExit;

    [SerializeField]
    UILabel labelTitle;

    [SerializeField]
    UICheckbox TabWholeFriend;

    [SerializeField]
    UICheckbox TabGameFriend;

    [SerializeField]
    GameObject btnOK;

    [SerializeField]
    UIDraggablePanel2 scroll;

    [SerializeField]
    GameObject btnCheckAll;

    [SerializeField]
    GameObject spriteChecked;

    /// <summary>
    /// PlayerPrefs key holding the date, written with ToShortDateString, of the last time the popup
    /// was closed or confirmed.
    /// </summary>
    private const string SENDSTAMINA_KEY = "SendData";

    /// <summary>
    /// Rows backing the scroll list; the index in this list is the row index passed to
    /// OnChangeIndex.
    /// </summary>
    private List<Defines.PlayerInfo> mListInfo = new List<Defines.PlayerInfo>();

    /// <summary>
    /// Comma-joined recipient UIDs of the last batch request, reset to null in OnOut.
    /// </summary>
    private string m_popupSendTargetUid;

    /// <summary>
    /// Which friend source the list shows: all Facebook friends or registered game friends.
    /// </summary>
    private TabType m_eCurrentType;

    /// <summary>
    /// Chosen by the caller before Show; it selects the title, the request texts and which
    /// AreaManager process runs on success.
    /// </summary>
    public CurrentUIMode eUIMode;

    /// <summary>
    /// One-shot flag: when set, closing the popup moves the area into the TreasureChestMoving step
    /// once.
    /// </summary>
    public bool scratchMovingEvent;



    void Awake()
    {
        mLayerValue = 16777216;
        m_eCurrentType = TabType.eFBFriendList;
        // All five controls share OnClick, which tells them apart by comparing the clicked object.
        UIEventListener.Get(btnExit).onClick = OnClick;
        UIEventListener.Get(TabWholeFriend.gameObject).onClick = OnClick;
        UIEventListener.Get(TabGameFriend.gameObject).onClick = OnClick;
        UIEventListener.Get(btnOK).onClick = OnClick;
        UIEventListener.Get(btnCheckAll).onClick = OnClick;
    }

    void Start()
    {
        // If the mode matches none of the three cases, the label keeps its existing text.
        if (eUIMode == CurrentUIMode.eSend)
            labelTitle.text = Localization.Localize("Popup_Send_Title");
        else if(eUIMode == CurrentUIMode.eAskForStamina)
            labelTitle.text = Localization.Localize("Help_Heart");
        else if(eUIMode == CurrentUIMode.eAskForKey)
            labelTitle.text = Localization.Localize("Help_Keys");

        spriteChecked.SetActive(false);
    }

    protected override void OnIn(bool isFirstCall)
    {
        base.OnIn(isFirstCall);
        // Each time the popup opens, it resets to the all-friends tab with nothing selected, then
        // rebuilds the list.
        TabWholeFriend.isChecked = true;
        TabGameFriend.isChecked = false;
        spriteChecked.gameObject.SetActive(false);
        FacebookManager.Instance.m_listFriendUIDToRequest.Clear();
        UpdateList();
    }
        
    protected override void OnOut()
    {
		List<UIListItem> listUI = scroll.List;
		for(int i=0, count=listUI.Count;i<count;++i)
		{
			// Each row item is cleared before RemoveAll, so no row keeps data from this session.
			listUI[i].Target.GetComponent<AskPlayerItem>().Clear();
		}
        scroll.RemoveAll();

        mListInfo.Clear();
        scroll.ResetPos();
        base.OnOut();
        
        m_popupSendTargetUid = null;

        if (scratchMovingEvent)
        {
            // The flag is reset before ChangeStep so the move is triggered only once per setting.
            scratchMovingEvent = false;
            AreaManager.Instance.ChangeStep(AreaManager.PlayStep.TreasureChestMoving, 0f);
        }
    }



    public bool IsShowable()
    {
        // Returns false when not logged in to Facebook, or when the stored date plus one day is
        // still in the future.
        if (FB.IsLoggedIn == false)
            return false;
        if (PlayerPrefs.HasKey(SENDSTAMINA_KEY))
        {
            string strDate = PlayerPrefs.GetString(SENDSTAMINA_KEY);
            DateTime iDate;
            if (DateTime.TryParse(strDate, out iDate))
            {
                // The stored value is a date without a time, so it parses to midnight; adding a
                // day gives the next midnight. Closing at 15:00 on day D stores D, parsing gives D
                // 00:00, and the limit becomes D+1 00:00, so the popup stays hidden for the rest
                // of D.
                iDate = iDate.AddDays(1);
                if ((DateTime.Now - iDate).TotalSeconds < 0)
                    return false;
            }
            else
            {
                // A value that does not parse is deleted, and the popup counts as showable.
                PlayerPrefs.DeleteKey(SENDSTAMINA_KEY);
            }
        }
        return true;
    }



    public void Show()
    {
        // Start runs only once per component, so the title is set again here to match the mode
        // chosen for this showing.
        if (eUIMode == CurrentUIMode.eSend)
            labelTitle.text = Localization.Localize("Popup_Send_Title");
        else if(eUIMode == CurrentUIMode.eAskForStamina)
            labelTitle.text = Localization.Localize("Help_Heart");
        else if(eUIMode == CurrentUIMode.eAskForKey)
            labelTitle.text = Localization.Localize("Help_Keys");

        UIPopupPanelManager.PlayPopup(this);
        // Clears any selection left from an earlier use before the popup opens.
        FacebookManager.Instance.m_listFriendUIDToRequest.Clear();
    }



    void UpdateList()
    {
        // Cancelling first leaves at most one pending call, and the zero delay runs IvkActivate on
        // a later update rather than inside OnIn.
        CancelInvoke("IvkActivate");
        Invoke("IvkActivate", 0);
    }

    public void RefreshList()
    {
        // Builds the same data as IvkActivate, but refreshes the scroll already set up instead of
        // starting it again, and shows the check-all button again.
        mListInfo.Clear();
        List<string> listUid = new List<string>();
        if (m_eCurrentType == TabType.eFBFriendList)
        {
            listUid = AccountManager.Instance.GetFriendUIDList(AccountManager.FindFriendType.All);
        }
        else
        {
            listUid = AccountManager.Instance.GetFriendUIDList(AccountManager.FindFriendType.RegisterdFriend); 
        }

        for (int i = 0, iCount = listUid.Count; i < iCount; ++i)
        {
            Defines.PlayerInfo info = AccountManager.Instance.GetPlayerInfo(listUid[i]);
            mListInfo.Add(info);
        }
        // Existing rows are redrawn through OnChangeIndex, so their checked state follows
        // spriteChecked.
        scroll.RefreshList(mListInfo.Count);
        btnCheckAll.SetActive(true);
    }

    void IvkActivate()
    {
        mListInfo.Clear();
        List<string> listUid = new List<string>();
        if (m_eCurrentType == TabType.eFBFriendList)
        {
            listUid = AccountManager.Instance.GetFriendUIDList(AccountManager.FindFriendType.All);
        }
        else
        {
            listUid = AccountManager.Instance.GetFriendUIDList(AccountManager.FindFriendType.RegisterdFriend); 
        }

        for (int i = 0, iCount = listUid.Count; i < iCount; ++i)
        {
            Defines.PlayerInfo info = AccountManager.Instance.GetPlayerInfo(listUid[i]);
            mListInfo.Add(info);
        }

        // Sets up the scroll with the row count and OnChangeIndex as the callback that fills each
        // row.
        scroll.Init(mListInfo.Count, OnChangeIndex);
    }

    /// <summary>
    /// Called by the scroll for each row it shows; rows past the data are hidden. With 3 friends,
    /// the row for index 3 is deactivated.
    /// </summary>
    void OnChangeIndex(UIListItem item, int index)
    {
        item.Target.name = index.ToString();
        if (mListInfo.Count <= index)
        {
            item.Target.SetActive(false);
            return;
        }
        else
        {
            item.Target.SetActive(true);
        }

        AskPlayerItem itemBelt = item.Target.GetComponent<AskPlayerItem>();
        if (itemBelt != null)
        {
            // Passes the check-all state so every row draws as checked while check-all is on.
            itemBelt.SetData(mListInfo[index], mListInfo[index].endTimeSendStamina,  OnClickedSend, spriteChecked.activeSelf);
        }
    }
    void OnClickedSend(string uid)
    {
        this.SendStaminaByFB(uid);
    }
    /// <summary>
    /// Sends a single-friend request with the send-heart texts, whatever eUIMode is, and records
    /// the UID so socialPointSuccess can process it.
    /// </summary>
    public void SendStaminaByFB(string uid , string strName = "")
    {
        FacebookManager.Instance.sendSocialPointComplete = new FacebookManager.delegateSendSocialPointComplete(socialPointSuccess);
        FacebookManager.Instance.sendSocialPointError = new FacebookManager.delegateSendSocialPointError(socialPointError);
        FacebookManager.Instance.sendSocialPointCancel = new FacebookManager.delegateSendSocialPointCancel(socialPointCancel);

        FacebookManager.Instance.m_listFriendUIDToRequest.Add(uid);

        FacebookManager.Instance.CallFBSocialPoint(uid, Localization.instance.Get("Popup_Msgbox_Get_Heart"), Localization.instance.Get("Popup_Msgbox_Get_Heart_Data"));
    }

    void onSendFBMsg()
    {
        PanelPopupMsg popup = GlobalUI.Instance.PopupMsg;
        popup.SetCallback(OnKakaoCallback);
        popup.Show(PanelPopupMsg.PopupMsgType.OneButton, Localization.Localize("Popup_Msg"), Localization.Localize("Msg_Request_Done"));
    }
    void SendFBSocialPoint()
    {
        m_popupSendTargetUid = string.Empty;
        // Joins the UIDs with a comma after each one, so ["a","b"] becomes "a,b,".
        foreach (string friendHash in FacebookManager.Instance.m_listFriendUIDToRequest)
        {
            m_popupSendTargetUid += friendHash;
            m_popupSendTargetUid += ",";
        }

        FacebookManager.Instance.sendSocialPointComplete = new FacebookManager.delegateSendSocialPointComplete(socialPointSuccess);
        FacebookManager.Instance.sendSocialPointError = new FacebookManager.delegateSendSocialPointError(socialPointError);
        FacebookManager.Instance.sendSocialPointCancel = new FacebookManager.delegateSendSocialPointCancel(socialPointCancel);
        
        // The handlers are attached first; if the mode matches none of the cases, no request is
        // made and the handlers stay attached.
        if (eUIMode == CurrentUIMode.eSend)
            FacebookManager.Instance.CallFBSocialPoint(m_popupSendTargetUid, Localization.Localize("Popup_Msgbox_Get_Heart"), Localization.instance.Get("Popup_Msgbox_Get_Heart_Data"));
        else if (eUIMode == CurrentUIMode.eAskForStamina)
            FacebookManager.Instance.CallFBSocialPoint(m_popupSendTargetUid, Localization.Localize("Popup_Msgbox_Need_Heart"), Localization.instance.Get("Popup_Msgbox_Need_Heart_Data"));
        else if (eUIMode == CurrentUIMode.eAskForKey)
            FacebookManager.Instance.CallFBSocialPoint(m_popupSendTargetUid, Localization.Localize("Popup_Msgbox_Need_Key"), Localization.instance.Get("Popup_Msgbox_Need_Key_Data"));
    }

    void SendFBCommonRequest()
    {
        m_popupSendTargetUid = string.Empty;
        foreach (string friendHash in FacebookManager.Instance.m_listFriendUIDToRequest)
        {
            m_popupSendTargetUid += friendHash;
            m_popupSendTargetUid += ",";
        }

        FacebookManager.Instance.sendSocialPointComplete = new FacebookManager.delegateSendSocialPointComplete(socialPointSuccess);
        FacebookManager.Instance.sendSocialPointError = new FacebookManager.delegateSendSocialPointError(socialPointError);
        FacebookManager.Instance.sendSocialPointCancel = new FacebookManager.delegateSendSocialPointCancel(socialPointCancel);

        // Same join and handlers as SendFBSocialPoint, but with a fixed title and the send-heart
        // text.
        FacebookManager.Instance.CallFBSocialPoint(m_popupSendTargetUid, "Puzzle Adventure", Localization.instance.Get("Popup_Msgbox_Get_Heart_Data"));
    }

    void OnKakaoCallback()
    {

    }

    void socialPointSuccess()
    {
        // Handlers are detached first so later FacebookManager results do not reach this panel.
        FacebookManager.Instance.sendSocialPointComplete = null;
        FacebookManager.Instance.sendSocialPointError = null;
        FacebookManager.Instance.sendSocialPointCancel = null;

        List<string> listUid = new List<string>();
        // On the all-friends tab, only UIDs found in the app-installed list are kept, and the
        // shared list is replaced by the filtered one.
        if (m_eCurrentType == TabType.eFBFriendList)
        {
            foreach (string uid in FacebookManager.Instance.m_listFriendUIDToRequest)
            {
                string tempUid = uid;
                if (FacebookManager.Instance.m_listAppInstalledFriendList.FindAll(x => x.userid == tempUid).Count > 0)
                    listUid.Add(uid);
            }
            FacebookManager.Instance.m_listFriendUIDToRequest = listUid;
        }

        if (FacebookManager.Instance.m_listFriendUIDToRequest.Count > 0)
        {
			if (eUIMode == CurrentUIMode.eSend)
            {
                AreaManager.Instance.ProcessSendStamina(FacebookManager.Instance.m_listFriendUIDToRequest);
            }
            else if (eUIMode == CurrentUIMode.eAskForStamina)
            {
                AreaManager.Instance.ProcessAskStamina(FacebookManager.Instance.m_listFriendUIDToRequest);
            }
            else if (eUIMode == CurrentUIMode.eAskForKey)
            {
                AreaManager.Instance.ProcessReqUnlock(AreaManager.Instance.GetSelectStageIcon.StageID, FacebookManager.Instance.m_listFriendUIDToRequest);
            }

            // UIDs that are not registered friends are also sent to ProcessInviteFriend. With
            // selection {A,B,C}, installed {A,B} and registered {A}, A and B are processed by mode
            // and B is invited.
            List<string> listUid2 = new List<string>();
            List<string> listRFriendsUid = AccountManager.Instance.GetFriendUIDList(AccountManager.FindFriendType.RegisterdFriend);
            foreach (string uid in FacebookManager.Instance.m_listFriendUIDToRequest)
            {
                string tempUid = uid;
                if (listRFriendsUid.FindAll(x => x.CompareTo(tempUid) == 0).Count == 0)
                    listUid2.Add(uid);
            }
            if (listUid2.Count > 0)
                AreaManager.Instance.ProcessInviteFriend(listUid2);
        }

        // The selection is always cleared at the end, whether or not anything was processed.
        FacebookManager.Instance.m_listFriendUIDToRequest.Clear();
    }

    void socialPointError(string status, string message)
    {
        FacebookManager.Instance.sendSocialPointComplete = null;
        FacebookManager.Instance.sendSocialPointError = null;
        FacebookManager.Instance.sendSocialPointCancel = null;
        // On failure, the handlers and the selection are both cleared, then a one-button failure
        // message is shown.
        FacebookManager.Instance.m_listFriendUIDToRequest.Clear();

        PanelPopupMsg popup = GlobalUI.Instance.PopupMsg;
        popup.SetCallback(OnKakaoCallback);
        popup.Show(PanelPopupMsg.PopupMsgType.OneButton, Localization.Localize("Popup_Msg"), Localization.Localize("Result_Fail"));
    }

    void socialPointCancel()
    {
        FacebookManager.Instance.sendSocialPointComplete = null;
        FacebookManager.Instance.sendSocialPointError = null;
        FacebookManager.Instance.sendSocialPointCancel = null;
        FacebookManager.Instance.m_listFriendUIDToRequest.Clear();
    }


    void friendInviteCancel()
    {
        // Detaches the invite handlers from FacebookManager.
        FacebookManager.Instance.sendInviteComplete = null;
        FacebookManager.Instance.sendInviteCancel = null;
        FacebookManager.Instance.sendInviteError = null;
    }

    void friendInviteFailed(string status, string message)
    {
        FacebookManager.Instance.sendInviteComplete = null;
        FacebookManager.Instance.sendInviteCancel = null;
        FacebookManager.Instance.sendInviteError = null;

        PanelPopupMsg popup = GlobalUI.Instance.PopupMsg;
        popup.SetCallback(OnKakaoCallback);
        popup.Show(PanelPopupMsg.PopupMsgType.OneButton, Localization.Localize("Popup_Msg"), Localization.Localize("Result_Fail"));
    }



    /// <summary>
    /// Switches the source to all friends and rebuilds the scroll straight away rather than
    /// deferring it.
    /// </summary>
    void OnWholeFriendActivated(bool state)
    {
        if (state)
        {
            m_eCurrentType = TabType.eFBFriendList;
            IvkActivate();
        }
    }
    void OnGameFriendActivated(bool state)
    {
        if (state)
        {
            m_eCurrentType = TabType.eGameFriendList;
            IvkActivate();
        }
    }


    private void OnClick(GameObject clicked)
    {
        if (clicked == btnExit)
        {
            Out();
            // Closing records today's date, so IsShowable holds the popup back until the next day.
            PlayerPrefs.SetString(SENDSTAMINA_KEY, DateTime.Now.ToShortDateString());
            FacebookManager.Instance.m_listFriendUIDToRequest.Clear();
			spriteChecked.SetActive(false);

            AreaManager.Instance.StepEnd((int)Defines.Index.ZERO);
        }
        else if (clicked == TabWholeFriend.gameObject)
        {
            // Switching tabs drops the selection and turns check-all off before the list is
            // refreshed.
            FacebookManager.Instance.m_listFriendUIDToRequest.Clear();
            spriteChecked.SetActive(false);

            TabWholeFriend.isChecked = true;
            TabGameFriend.isChecked = false;
            RefreshList();
        }
        else if (clicked == TabGameFriend.gameObject)
        {
            FacebookManager.Instance.m_listFriendUIDToRequest.Clear();
            spriteChecked.SetActive(false);

            TabWholeFriend.isChecked = false;
            TabGameFriend.isChecked = true;
            RefreshList();
        }
        else if (clicked == btnCheckAll)
        {
            // Check-all works as a toggle. Turning it on selects every UID of the current tab;
            // turning it off clears the selection.
            if (spriteChecked.gameObject.activeSelf == false)
            {
                spriteChecked.gameObject.SetActive(true);

                FacebookManager.Instance.m_listFriendUIDToRequest.Clear();
                if (m_eCurrentType == TabType.eFBFriendList)
                {
                    foreach (string UID in AccountManager.Instance.GetFriendUIDList(AccountManager.FindFriendType.All))
                    {
                        FacebookManager.Instance.m_listFriendUIDToRequest.Add(UID);
                    }
                }
                else
                {
                    foreach (string UID in AccountManager.Instance.GetFriendUIDList(AccountManager.FindFriendType.RegisterdFriend))
                    {
                        FacebookManager.Instance.m_listFriendUIDToRequest.Add(UID);
                    }
                }
                // RefreshList ends by reactivating btnCheckAll, so the button stays visible after
                // either branch.
                btnCheckAll.SetActive(false);
                RefreshList();
            }
            else
            {
                spriteChecked.gameObject.SetActive(false);
                FacebookManager.Instance.m_listFriendUIDToRequest.Clear();
                btnCheckAll.SetActive(false);
                RefreshList();
            }
        }
        else if (clicked == btnOK)
        {
            if (FacebookManager.Instance.m_listFriendUIDToRequest.Count > 0)
            {

                // The batch is capped at 40: with 55 selected, RemoveRange(40, 15) keeps the first
                // 40.
                if (FacebookManager.Instance.m_listFriendUIDToRequest.Count > 40)
                {
                    FacebookManager.Instance.m_listFriendUIDToRequest.RemoveRange(40, FacebookManager.Instance.m_listFriendUIDToRequest.Count - 40);
                }
                // Sending on the all-friends tab uses the common request, while every other mode
                // and tab combination uses SendFBSocialPoint.
                if (eUIMode == CurrentUIMode.eSend)
                {
                    if (m_eCurrentType == TabType.eFBFriendList)
                    {
						SendFBCommonRequest();
                    }
                    else
                    {
                        SendFBSocialPoint();
                    }
                }
                else if (eUIMode == CurrentUIMode.eAskForStamina)
				{
					SendFBSocialPoint();
                }
                else if (eUIMode == CurrentUIMode.eAskForKey)
                {
                    SendFBSocialPoint();
                }
            }
            // The date is recorded and the popup closes even when nothing was selected.
            PlayerPrefs.SetString(SENDSTAMINA_KEY, DateTime.Now.ToShortDateString());
			spriteChecked.SetActive(false);
            Out();
        }
    }

    void FixedUpdate()
    {
        // The Escape key is handled as a click on the exit button.
        if (isKeydownEscape())
        {
            OnClick(btnExit);
        }
    }
}
