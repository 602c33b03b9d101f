/*
 * Lists the player's registered friends who can be asked to play a stage for them. It collects the
 * chosen friends' UIDs in FacebookManager.Instance.m_listFriendUIDToRequest and sends one help
 * request for the whole selection. Show stores the stage, and after opening the list is built one
 * frame later by IvkActivate; the check-all and OK buttons then rebuild or submit it. Submitting
 * goes through a confirm popup, a stamina check and the server call, whose reply updates stamina,
 * the request limit and the record of friends already asked. Input is switched off while the
 * request is pending and back on when the reply arrives.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GalnevexMiniJSON;

public class PanelPopupHelpFriend : UIPopupDropAniPanel
{
    [SerializeField] private GameObject btnExit;
    [SerializeField] private GameObject btnOK;
    [SerializeField] private UIDraggablePanel2 scroll;
    [SerializeField] private GameObject btnCheckAll;
    [SerializeField] private GameObject spriteChecked;

    /// <summary>
    /// Stage the help request is for; Show sets it, and it is used both to filter the list and in
    /// the server request.
    /// </summary>
    private int selectedStageID;

    /// <summary>
    /// Friends currently shown, in row order. OnChangeIndex reads it by row index, so it must be
    /// rebuilt before the scroll is initialised or refreshed.
    /// </summary>
    private List<Defines.PlayerInfo> mListInfo = new List<Defines.PlayerInfo>();

    void Awake()
    {
        mLayerValue = 16777216;
        // Exit, OK and check-all share OnClick, which tells them apart by the clicked object.
        UIEventListener.Get(btnExit).onClick = OnClick;
        UIEventListener.Get(btnOK).onClick = OnClick;
        UIEventListener.Get(btnCheckAll).onClick = OnClick;
    }

    void Start()
    {
        spriteChecked.SetActive(false);
    }

    protected override void OnIn(bool isFirstCall)
    {
        base.OnIn(isFirstCall);
        // Each opening starts with check-all off and an empty selection, so no friend stays
        // selected from an earlier visit.
        spriteChecked.gameObject.SetActive(false);

        FacebookManager.Instance.m_listFriendUIDToRequest.Clear();
        UpdateList();
    }

    protected override void OnOut()
    {
        List<UIListItem> list = scroll.List;
        // Each row's AskPlayerItem is cleared before the rows are removed. The data list and
        // scroll position are then reset so the next opening starts from the top.
        for (int i = 0, cnt = list.Count; i < cnt; i++)
            list[i].Target.GetComponent<AskPlayerItem>().Clear();
        scroll.RemoveAll();
        mListInfo.Clear();

        scroll.ResetPos();

        base.OnOut();
    }

    public bool IsShowable()
    {
        // The popup can only be offered while logged in through the FB SDK.
        if (!FB.IsLoggedIn)
            return false;
        else
            return true;
    }

    public void Show(int selectedStage)
    {
        selectedStageID = selectedStage;

        UIPopupPanelManager.PlayPopup(this);
        // Drops any selection left over from before.
        FacebookManager.Instance.m_listFriendUIDToRequest.Clear();
    }

    void UpdateList()
    {
        // Cancelling first means repeated calls queue at most one build. Invoke with a delay of 0
        // runs IvkActivate on a later frame rather than inside OnIn.
        CancelInvoke("IvkActivate");
        Invoke("IvkActivate", 0);
    }

    public void RefreshList()
    {
        // Builds the same filtered list as IvkActivate but calls scroll.RefreshList instead of
        // Init, so existing rows are reused. It also shows the check-all button again at the end.
        mListInfo.Clear();
        var listUID = new List<string>();
        listUID = AccountManager.Instance.GetFriendUIDList(AccountManager.FindFriendType.RegisterdFriend, 0);
        for (int i = 0, cnt = listUID.Count; i < cnt; i++)
        {
            var playerInfo = AccountManager.Instance.GetPlayerInfo(listUID[i]);
            var isSendable = true;

            // A friend stays listed unless a recorded request to them for selectedStageID is under
            // six hours old. Records for other stages are ignored, and when several match, the
            // last one in the list decides. Example: a request made 4 hours ago gives TotalHours 4
            // < 6, so the friend is hidden; one made 7 hours ago lets them back in.
            if (AccountManager.Instance.getProxyPlayReqFriendList.Count > 0)
            {
                //send 요청한 친구인지 확인
                var _proxyDate = AccountManager.Instance.getProxyPlayReqFriendList.FindAll(x => x.strUID == playerInfo.UID);
                for (int k = 0; k < _proxyDate.Count; k++)
                {
                    if(_proxyDate[k].stageID == selectedStageID)
                         isSendable = ((DateTime.UtcNow.Subtract(_proxyDate[k].requestedTime)).TotalHours >= 6.0);
                }
            }

            if (isSendable)
                mListInfo.Add(playerInfo);
        }

        scroll.RefreshList(mListInfo.Count);

        // Re-shows the button that OnClick hides just before calling this method.
        btnCheckAll.SetActive(true);
    }

    void IvkActivate()
    {
        // First build of the list after opening. It uses the same filter as RefreshList, but Init
        // also registers OnChangeIndex as the per-row callback.
        mListInfo.Clear();
        var listUID = new List<string>();
        listUID = AccountManager.Instance.GetFriendUIDList(AccountManager.FindFriendType.RegisterdFriend, 0);
        for (int i = 0, cnt = listUID.Count; i < cnt; i++)
        {
            var playerInfo = AccountManager.Instance.GetPlayerInfo(listUID[i]);
            var isSendable = true;

            if (AccountManager.Instance.getProxyPlayReqFriendList.Count > 0)
            {
                //send 요청한 친구인지 확인
                var _proxyDate = AccountManager.Instance.getProxyPlayReqFriendList.FindAll(x => x.strUID == playerInfo.UID);
                for (int k = 0; k < _proxyDate.Count; k++)
                {
                    if(_proxyDate[k].stageID == selectedStageID)
                         isSendable = ((DateTime.UtcNow.Subtract(_proxyDate[k].requestedTime)).TotalHours >= 6.0);
                }
            }

            if (isSendable)
                mListInfo.Add(playerInfo);
        }

        scroll.Init(mListInfo.Count, OnChangeIndex);
    }

    void OnChangeIndex(UIListItem item, int index)
    {
        item.Target.name = index.ToString();

        // The scroll can hold more rows than there are friends; rows past the end of mListInfo are
        // hidden instead of filled.
        if (mListInfo.Count <= index)
        {
            item.Target.SetActive(false);
            return;
        }
        item.Target.SetActive(true);
        var handler = item.Target.GetComponent<AskPlayerItem>();
        // Each row is filled with the current check-all state as well as its friend's data.
        if (handler != null)
            handler.SetData(mListInfo[index], mListInfo[index].endTimeSendStamina, OnClickedSend,spriteChecked.activeSelf);
    }

    void OnClickedSend(string uid)
    {
        // A row's send button submits the whole shared selection, not only that row's friend.
        sendProxyPlayHelpRequest();
        return;
    }

    void sendProxyPlayHelpRequest()
    {
        // With at least one friend selected, a two-button confirm showing the count opens, and
        // onResMsgBoxOK runs if the player confirms. With none selected, the popup just closes.
        if (FacebookManager.Instance.m_listFriendUIDToRequest.Count > 0)
        {
            var msg = GlobalUI.Instance.PopupMsg;
            msg.Clear();
            msg.SetCallback(onResMsgBoxOK);
            msg.Show(PanelPopupMsg.PopupMsgType.TwoButton,
                     Localization.Localize("Helpplay_Ask_Popup_Title"),
                     Localization.instance.Get("Helpplay_Ask_Popup_Confirm", FacebookManager.Instance.m_listFriendUIDToRequest.Count));
        }
        else
        {
            Out();
        }
    }

    void onResSendProxyPlayHelpRequest(bool is_success, int error_code, string response_data)
    {
        // Input was switched off in onResMsgBoxOK; it is switched back on before any other
        // handling, on both success and failure.
        InputManager.Instance.Activate(true);

        if (is_success)
        {
            var nSeedValue = AccountManager.Instance.nSeedValue;
            var packet = (NetCommon.ResFriendRequestHelpStoryMode)NetCommon.ResFriendRequestHelpStoryMode.Load(new NetCommon.ResFriendRequestHelpStoryMode(), response_data);

            var receivedSeedValue = packet.ReceivedSeedValue;
            // When the seed in the reply equals the local nSeedValue, the reply is not applied and
            // no message is shown.
            if (receivedSeedValue == nSeedValue)
                return;

            // Stamina, its refresh time, the remaining request count and the record of asked
            // friends all come from the reply. That record is what the six-hour filter reads.
            AccountManager.Instance.MainPlayer.stamina.Value = packet.stamina;
            AccountManager.Instance.MainPlayer.UpdateRefreshTime(packet.RefreshRemainTime);
            AccountManager.Instance.nEnableCountToRequstProxyPlay = packet.HelpStageLimitCount;
            AccountManager.Instance.UpdateProxyPlayRequestedFriendInfo(packet.listFriendUIDs, AccountManager.Instance.SelectedStage.stage_id);
            FacebookManager.Instance.m_listFriendUIDToRequest.Clear();

            var msg = GlobalUI.Instance.PopupMsg;
            msg.Clear();
            // Dismissing the done message closes this popup through onResMsgBoxCancel.
            msg.SetCallback(onResMsgBoxCancel);
            msg.Show(PanelPopupMsg.PopupMsgType.OneButton,
                     Localization.instance.Get("Helpplay_Ask_Popup_Title"),
                     Localization.instance.Get("Helpplay_Ask_Popup_Done"));
        }
		else
		{
			var _receivedSeedValue = AccountManager.Instance.nSeedValue;

			var sentSeedValue = 0;
			var _data = Json.Deserialize(response_data) as Dictionary<string, object>;
			// On failure the seed is read from the reply's JSON under "Seed". An equal seed ends
			// handling; otherwise the seed is stored before the error message is chosen.
			sentSeedValue = Convert.ToInt32(_data["Seed"]);

			if (sentSeedValue == _receivedSeedValue)
				return;

			AccountManager.Instance.nSeedValue = sentSeedValue;

			// Codes 300 and 302 show the same localized text; any code not listed shows no
			// message.
			switch (error_code)
			{
				case 300:// Error_PacketParamInvalid
				{
					var msg = GlobalUI.Instance.PopupMsg;
					msg.Clear();
					msg.Show(PanelPopupMsg.PopupMsgType.OneButton,
					         string.Empty,
					         Localization.instance.Get("Helpplay_Play_Late"));
				}
				break;
				
				case 301: // Error_NotExistVersionInfo
				{
					var msg = GlobalUI.Instance.PopupMsg;
					msg.Clear();
					msg.Show(PanelPopupMsg.PopupMsgType.OneButton,
					         string.Empty,
					         "Stage data is not exist.");
				}
				break;
				
				case 302:// Error_NotAccount
				{
					var msg = GlobalUI.Instance.PopupMsg;
					msg.Clear();
					msg.Show(PanelPopupMsg.PopupMsgType.OneButton,
					         string.Empty,
					         Localization.instance.Get("Helpplay_Play_Late"));
				}
				break;
				
				case 303: // Error_Send proxyPlay 횟수 제한
				{
					var msg = GlobalUI.Instance.PopupMsg;
					msg.Clear();
					msg.Show(PanelPopupMsg.PopupMsgType.OneButton,
					         string.Empty,
					         Localization.instance.Get("Helpplay_Ask_Error_Limit"));
				}
				break;
			}
		}
    }

    void onResMsgBoxOK()
    {
        // By this comparison, each selected friend costs one stamina point. Example: 3 friends
        // selected with stamina 3 sends the request; with stamina 2, the else branch reports a
        // shortfall of 3 - 2 = 1.
        if (AccountManager.Instance.MainPlayer.stamina.Value >= FacebookManager.Instance.m_listFriendUIDToRequest.Count)
        {
            InputManager.Instance.Activate(false);
            Server.Instance.ReqFriendHelpStoryMode(FacebookManager.Instance.m_listFriendUIDToRequest, selectedStageID, onResSendProxyPlayHelpRequest);
            // The selection is cleared as soon as the request is sent; the reply handler works
            // from the server's listFriendUIDs instead.
            FacebookManager.Instance.m_listFriendUIDToRequest.Clear();
        }
        else
        {
			var temp = FacebookManager.Instance.m_listFriendUIDToRequest.Count - AccountManager.Instance.MainPlayer.stamina.Value;
			var msg = GlobalUI.Instance.PopupMsg;
			msg.Clear();
			msg.Show(PanelPopupMsg.PopupMsgType.OneButton,
			         string.Empty,
			         Localization.instance.Get("Helpplay_Ask_Popup_Heartless", temp));			
		}
    }

    void onResMsgBoxCancel()
    {
        Out();
    }

    void friendInviteCancel()
    {
        // Detaches all three invite callbacks from FacebookManager.
        FacebookManager.Instance.sendInviteComplete = null;
        FacebookManager.Instance.sendInviteCancel = null;
        FacebookManager.Instance.sendInviteError = null;
    }

    void friendInviteFailed(string status, string message)
    {
    }

    private void OnClick(GameObject clicked)
    {
        if (clicked == btnExit)
        {
            // Exit closes the popup, drops the selection and check-all state, and ends the current
            // AreaManager step.
            Out();
            FacebookManager.Instance.m_listFriendUIDToRequest.Clear();
            spriteChecked.SetActive(false);

            AreaManager.Instance.StepEnd();
        }
        else
        if (clicked == btnCheckAll)
        {
            // Check-all toggles: turning it on copies the UID of every listed friend into the
            // selection, and turning it off empties it. Both branches hide the button and then
            // call RefreshList, which shows it again and redraws the rows with the new state.
            if (!spriteChecked.gameObject.activeSelf)
            {
                spriteChecked.gameObject.SetActive(true);
                FacebookManager.Instance.m_listFriendUIDToRequest.Clear();
                foreach (Defines.PlayerInfo player in mListInfo)
                {
                    FacebookManager.Instance.m_listFriendUIDToRequest.Add(player.UID);
                }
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
        else
        if (clicked == btnOK)
        {
            // OK opens the confirm popup only when something is selected. Check-all is reset and
            // Out is called either way.
            if (FacebookManager.Instance.m_listFriendUIDToRequest.Count > 0)
            {
                sendProxyPlayHelpRequest();
            }
            spriteChecked.SetActive(false);

            Out();
        }
    }

    void FixedUpdate()
    {
        // Escape acts like the exit button.
        if (isKeydownEscape() == true)
            OnClick(btnExit);
    }
}
