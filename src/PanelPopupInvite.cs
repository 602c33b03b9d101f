/*
 * Shows the friends the player can still invite and the total invite count. When the player's
 * isShowInvitingReward flag is set, it also shows a free pass notice and reward tiers unlocked by
 * invite count. IvkActivate builds the list one frame after opening, and RefreshList rebuilds it.
 * An invite goes through a daily limit check, a confirm popup and FacebookManager.InviteFriend,
 * whose completion callback reports the invited UID to AreaManager.
 */
using UnityEngine;
using System.Collections.Generic;

public class PanelPopupInvite : UIPopupDropAniPanel
{
	/// <summary>
	/// Tier i unlocks at (i + 1) * 10 invites and uses reward ID i + 2. For example, the third tier
	/// needs 30 invites and has ID 4.
	/// </summary>
	private const int DEFAULT_INVITE_STEP_COUNT = 10;
    private const int INVITE_REWARD_ID_START = 2;
	
	private const string REWARD_CONFIG = "REWARD_SOCIAL_INVITE_FRIEND";

    [SerializeField] GameObject btnExit;
    [SerializeField] UILabel labelData;
	[SerializeField] UILabel labelDetail;
    [SerializeField] UIDraggablePanel2 scroll;
    [SerializeField] InviteReward[] rewards;
    [SerializeField] GameObject objRewardFreePass;
    [SerializeField] Animation aniTarget;
    [SerializeField] UILabel labelRewardFreepass;

    List<Defines.PlayerInfo> mListInfo = new List<Defines.PlayerInfo>();

    /// <summary>
    /// UID of the invite in progress, kept because the completion callback takes no arguments.
    /// </summary>
    private string m_uid = string.Empty;

    void Awake()
    {
        mLayerValue = 4096;
        UIEventListener.Get(btnExit).onClick = OnClick;
    }

    void Start()
    {
        labelRewardFreepass.text = string.Format(Localization.Localize("Popup_Invite_Freepass"), InfoManager.Instance.GetConfigStringValue("FREEPASS_ITEM_NAME"));
    }
	
    protected override void OnIn(bool isFirstCall)
    {
        base.OnIn(isFirstCall);

        string aniName = string.Empty;
        // One of two list animations plays, chosen by the same flag that decides whether rewards
        // are shown.
        if (AccountManager.Instance.MainPlayer.isShowInvitingReward)
            aniName = "PopupInvite_PanelList_Android";
        else
            aniName = "PopupInvite_PanelList_iOS";

        ActiveAnimation.Play(aniTarget, aniName, AnimationOrTween.Direction.Forward);
        UpdateList();
    }

    protected override void OnOut()
    {
        // Pending deferred calls are cancelled first so none of them runs after the rows are
        // removed.
        CancelInvoke("IvkActivate");
        CancelInvoke("IvkClose");

        List<UIListItem> list = scroll.List;
		for (int i = 0, cnt = list.Count; i < cnt; i++)
			list[i].Target.GetComponent<InvitePlayerItem>().Clear();
		scroll.RemoveAll();
		mListInfo.Clear();

		scroll.ResetPos();

        base.OnOut();

        m_uid = null;
    }


    public void Show()
    {
		UIPopupPanelManager.PlayPopup(this);
		// The counts and each friend's wait come from the server, however the popup is opened.
		AreaManager.Instance.ProcessFriendsInviteInfo();
    }

    void UpdateList()
    {
        CancelInvoke("IvkActivate");
        // Cancelling first keeps repeated calls to one queued build; a delay of 0 runs it on a
        // later frame.
        Invoke("IvkActivate", 0);
    }

    public void RefreshList()
    {
        // Same content as IvkActivate, but scroll.RefreshList reuses the existing rows rather than
        // re-initialising them.
        Defines.MainPlayerInfo playerInfo = AccountManager.Instance.MainPlayer;
        labelData.text = string.Format(Localization.Localize("Popup_Invite_Content"), playerInfo.total_invite_count);
		
		if (AccountManager.Instance.MainPlayer.isShowInvitingReward)
		{
			objRewardFreePass.SetActive(true);
			labelDetail.text = string.Format(Localization.Localize("Popup_Invite_Detail"), InfoManager.Instance.GetConfigIntValue(REWARD_CONFIG));
			CheckFriendCount(playerInfo.total_invite_count);
		}
		else
        {
			objRewardFreePass.SetActive(false);
			labelDetail.text = string.Empty;

            // Without the reward flag, every tier is cleared so no state from an earlier opening
            // remains.
            for (int i = 0, cnt = rewards.Length; i < cnt; ++i)
            {
                rewards[i].Clear();
            }
        }		
		
        mListInfo.Clear();
        // Rows come from WillInviteFriend UIDs, read through GetPlayerInfoInvate rather than
        // GetPlayerInfo.
        List<string> listUID = AccountManager.Instance.GetFriendUIDList(AccountManager.FindFriendType.WillInviteFriend, 0);
        for (int i = 0, cnt = listUID.Count; i < cnt; i++)
            mListInfo.Add(AccountManager.Instance.GetPlayerInfoInvate(listUID[i]));

        scroll.RefreshList(mListInfo.Count);
    }
	
    void IvkActivate()
    {
        Defines.MainPlayerInfo playerInfo = AccountManager.Instance.MainPlayer;
        labelData.text = string.Format(Localization.Localize("Popup_Invite_Content"), playerInfo.total_invite_count);
        
		if (AccountManager.Instance.MainPlayer.isShowInvitingReward)
		{
			objRewardFreePass.SetActive(true);
			labelDetail.text = string.Format(Localization.Localize("Popup_Invite_Detail"), InfoManager.Instance.GetConfigIntValue(REWARD_CONFIG));
			CheckFriendCount(playerInfo.total_invite_count);
		}
		else
        {
            objRewardFreePass.SetActive(false);
			labelDetail.text = string.Empty;
			
            for (int i = 0, cnt = rewards.Length; i < cnt; ++i)
            {
                rewards[i].Clear();
            }
        }

        mListInfo.Clear();
        List<string> listUID = AccountManager.Instance.GetFriendUIDList(AccountManager.FindFriendType.WillInviteFriend, 0);
        for (int i = 0, cnt = listUID.Count; i < cnt; i++)
            mListInfo.Add(AccountManager.Instance.GetPlayerInfoInvate(listUID[i]));

        // Init also registers OnChangeIndex, which later fills each row by index.
        scroll.Init(mListInfo.Count, OnChangeIndex);
    }
	
	private void CheckFriendCount(int count)
	{
		// Each tier is marked reached when count meets its threshold. Example: with 25 invites and
		// three tiers, thresholds 10 and 20 are reached and 30 is not.
		for (int i = 0, cnt = rewards.Length; i < cnt; ++i)
		{
			int temp = (i + 1) * DEFAULT_INVITE_STEP_COUNT;
			rewards[i].Activate(string.Format(Localization.Localize("Popup_Invite_Event_Detail"), temp), i + INVITE_REWARD_ID_START, count >= temp);
		}
	}

    void OnChangeIndex(UIListItem item, int index)
    {
        item.Target.name = index.ToString();

        // Rows past the end of mListInfo are hidden instead of filled.
        if (mListInfo.Count <= index)
        {
            item.Target.SetActive(false);
            return;
        }

        item.Target.SetActive(true);
        var handler = item.Target.GetComponent<InvitePlayerItem>();
        if (handler != null)
        {
            // Rows are reused, so each one is cleared before new data is set.
            handler.Clear();
            handler.SetData(mListInfo[index], OnClickedInvite);
        }
    }

    void OnClickedInvite(string uid)
    {
        InviteByKakao(uid);
    }

    public void InviteByKakao(string uid)
    {
        if (string.IsNullOrEmpty(uid))
            return;

        // Once today's invite count reaches the configured DAY_LIMIT_INVITE_COUNT, an error popup
        // is shown and nothing is sent. With a limit of 5 and 5 invites already sent today, 5 >= 5
        // refuses the next one.
        if (AccountManager.Instance.MainPlayer.today_invite_count >= InfoManager.Instance.GetConfigIntValue("DAY_LIMIT_INVITE_COUNT"))
        {
            var msg = GlobalUI.Instance.PopupMsg;
            msg.Clear();
            msg.Show(PanelPopupMsg.PopupMsgType.OneButton,
                     Localization.Localize("Popup_Msg_Error_Invite_Title"),
                     Localization.Localize("Popup_Msg_Error_Invite"));
            return;
        }

        Defines.PlayerInfo receiver = AccountManager.Instance.GetPlayerInfo(uid);
        // An unknown UID is ignored without a message.
        if (receiver == null)
            return;

        string name = receiver.name;

        var msgInvite = GlobalUI.Instance.PopupMsg;
        // Confirming the popup passes the UID on to OnSendKakaoMsg.
        msgInvite.SetCallback(OnSendKakaoMsg, uid);
        msgInvite.Show(PanelPopupMsg.PopupMsgType.TwoButton,
                 Localization.Localize("Popup_Msg"),
                 string.Format(Localization.Localize("Popup_Msg_Send_KaKaoMessage"), name));
    }

    private void OnSendKakaoMsg(string uid)
    {
        m_uid = uid;
        // The completion callback is set before InviteFriend so it is in place when the invite
        // finishes.
        FacebookManager.Instance.sendInviteComplete = OnKakaoCallback;
        FacebookManager.Instance.InviteFriend(uid);
    }

    private void OnKakaoCallback()
    {
        // The stored UID is reported as a one-item list.
        AreaManager.Instance.ProcessInviteFriend(new List<string> { m_uid });
    }

    private void OnClick(GameObject clicked)
    {
        // Only the exit button is wired to this handler, so any click closes the popup.
        Out();
    }

    void FixedUpdate()
    {
        // Escape acts like the exit button.
        if (isKeydownEscape() == true)
            OnClick(btnExit);
    }
}
