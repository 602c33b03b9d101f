/*
 * Handles the world map's friend features as Server request and reply pairs. A Process method
 * usually turns input off and sends a request. Its OnRes handler turns input on and reads the
 * reply with ReadRes; when that gives a result, it stores waits, counts or points in
 * AccountManager and the friends' PlayerInfo, then opens or refreshes a popup. Several waits
 * arrive as seconds and are stored as DateTime.Now plus those seconds. The unlock calls need
 * mSelectedIcon set first, and mailbox answers end in OnMessageReceived, which drops the message
 * and refreshes the mailbox.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The map's dealings with friends: a lock stage's unlock, the ranking and a friend's detail,
/// hearts sent and asked for, invites, the boast, and the play of a friend's stage for them.
/// </summary>
public partial class AreaManager
{
	/// <summary>
	/// The switch asked for in ProcessStaminaOnOff, held until its reply; only a read reply copies
	/// it into the player, and a second call before the first reply overwrites it.
	/// </summary>
	private bool mStaminaOnOff;

	#region unlock

	/// <summary>
	/// Opens the selected lock stage's popup with its helpers and wait, or its result once it is open.
	/// </summary>
	public void ProcessUnlock()
	{
		// Raised while the check runs and lowered by a failed reply; ProcessUnlock leaves input as
		// it is. mSelectedIcon must not be null here.
		IsLoadingReadyPanel = true;
		// false asks for the stage's state only; ProcessUnlockResult sends true to pay, and both
		// replies come to OnResCheckUnlockStage.
		Server.Instance.ReqCheckUnlockStage(mSelectedIcon.StageID, false, OnResCheckUnlockStage);
	}

	/// <summary>
	/// Pays PopupShopData 0's price to open the selected lock stage.
	/// </summary>
	public void ProcessUnlockResult()
	{
		InputManager.Instance.Activate(false);
		Server.Instance.ReqCheckUnlockStage(mSelectedIcon.StageID, true, OnResCheckUnlockStage);
	}

	private void OnResCheckUnlockStage(bool is_success, int error_code, string response_data)
	{
		InputManager.Instance.Activate(true);
		NetCommon.ResCheckUnlockStage res = ReadRes(new NetCommon.ResCheckUnlockStage(), is_success, error_code, response_data) as NetCommon.ResCheckUnlockStage;
		if (res == null)
		{
			IsLoadingReadyPanel = false;
			return;
		}

		AccountManager account = AccountManager.Instance;
		Defines.MainPlayerInfo player = account.MainPlayer;
		// The remaining seconds are kept together with the moment they were read.
		player.RemainUnlockSec = res.RemainUnlockSec;
		player.RemainUnlockSecStartup = System.DateTime.Now;
		player.iAdvertisingUnlockCnt.Value = res.AdvertisingUnlockCnt;
		player.stamina.Value = res.Stamina;
		player.max_stamina.Value = res.MaxStamina;
		player.UpdateRefreshTime(res.RefreshRemainTime);
		// Cash is reduced by the reply's UnlockBuyItem: 120 with 30 leaves 90.
		account.SetCash(player.cash.Value - res.UnlockBuyItem);
		OutGameUI.Instance.UpdateInfos();

		// An opened stage goes straight to the result popup; otherwise the ask popup shows the
		// three helper UIDs the reply names.
		if (res.IsSuccessUnlock)
			Popup<OutGameUI.PanelPopupUnlock>(OutGameUI.PopupType.Unlock_Result).Show(res.ResponseUID1, res.ResponseUID2, res.ResponseUID3, false);
		else
			Popup<OutGameUI.PanelPopupUnlockAsk>(OutGameUI.PopupType.Unlock).Show(res.ResponseUID1, res.ResponseUID2, res.ResponseUID3);
	}

	/// <summary>
	/// The friends' waits before they may be asked for a key again, then the send popup that asks them.
	/// </summary>
	public void ProcessFriendsUnlockReqInfo()
	{
		InputManager.Instance.Activate(false);
		Server.Instance.ReqGetFriendsUnlockRequestInfo(mSelectedIcon.StageID, AccountManager.Instance.GetFriendUIDList(AccountManager.FindFriendType.RegisterdFriend), OnResFriendsUnlockReqInfo);
	}

	private void OnResFriendsUnlockReqInfo(bool is_success, int error_code, string response_data)
	{
		InputManager.Instance.Activate(true);
		NetCommon.ResGetFriendsUnlockRequestInfo res = ReadRes(new NetCommon.ResGetFriendsUnlockRequestInfo(), is_success, error_code, response_data) as NetCommon.ResGetFriendsUnlockRequestInfo;
		if (res == null)
			return;

		// Each listed friend found among the player's friends gets the time they may be asked
		// again: a RefreshRemainTime of 3600 gives an hour from now. UIDs not found are skipped.
		foreach (NetCommon.StaminaData one in res.FriendsUnlockRequestInfo)
		{
			Defines.PlayerInfo friend = AccountManager.Instance.GetPlayerInfo(one.UID);
			if (friend != null)
				friend.endTimeReqUnlockKey = System.DateTime.Now.AddSeconds(one.RefreshRemainTime);
		}
		PanelPopupSend send = Popup<PanelPopupSend>(OutGameUI.PopupType.SendStamina);
		// The mode is set before Show so the send popup opens in asking for a key.
		send.eUIMode = CurrentUIMode.eAskForKey;
		send.Show();
	}

	public void ProcessReqUnlock(int stage_id, List<string> friend_uids)
	{
		// One request per friend, each with its own reply, and input stays on; an empty list sends
		// nothing.
		foreach (string uid in friend_uids)
			Server.Instance.ReqFriendRequestToUnlock(stage_id, uid, OnResFriendRequestToUnlock);
	}

	private void OnResFriendRequestToUnlock(bool is_success, int error_code, string response_data)
	{
		NetCommon.ResFriendRequestToUnlock res = ReadRes(new NetCommon.ResFriendRequestToUnlock(), is_success, error_code, response_data) as NetCommon.ResFriendRequestToUnlock;
		// A refused reply gives a null friend, so nothing is stored.
		Defines.PlayerInfo friend = res == null ? null : AccountManager.Instance.GetPlayerInfo(res.FriendUID);
		if (friend != null)
			friend.endTimeReqUnlockKey = System.DateTime.Now.AddSeconds(res.RefreshRemainTime);
	}

	/// <summary>
	/// A friend's request for a key, from the mailbox: the key goes to the friend.
	/// </summary>
	public void ProcessResponseToUnlock(Defines.MessageData data)
	{
		InputManager.Instance.Activate(false);
		Server.Instance.ReqFriendResponseToUnLock(data.gift_id, OnResFriendResponseToUnLock);
	}

	private void OnResFriendResponseToUnLock(bool is_success, int error_code, string response_data)
	{
		InputManager.Instance.Activate(true);
		NetCommon.ResFriendResponseToUnLock res = ReadRes(new NetCommon.ResFriendResponseToUnLock(), is_success, error_code, response_data) as NetCommon.ResFriendResponseToUnLock;
		if (res == null)
			return;

		// Stores the reply's social points before the request leaves the mailbox.
		AccountManager.Instance.SetSocialPoint(res.SocialPoint);
		OnMessageReceived(res.GiftID);
	}

	#endregion

	#region friends

	/// <summary>
	/// is_normal picks the stage ranking, otherwise the billion mission's ranking. The friends'
	/// records and waits are fetched again once RECORD_REFRESH_TIME has passed.
	/// </summary>
	public void ProcessRanking(bool is_normal)
	{
		if (!is_normal)
		{
			ProcessBillionRanking();
			return;
		}
		AccountManager account = AccountManager.Instance;
		// Records fetched within the refresh time open the ranking at once with no request.
		if (!account.NeedToUpdateRecords())
		{
			Popup<PanelPopupRanking>(OutGameUI.PopupType.Ranking).Show(0);
			return;
		}

		// Stamped before the requests go out, not when their replies arrive.
		account.UpdateRecordRefleshTime();
		List<string> friends = account.GetFriendUIDList(AccountManager.FindFriendType.RegisterdFriend);
		InputManager.Instance.Activate(false);
		// Three requests go out together. Only the stage info's reply turns input on and opens the
		// ranking; the heart and ask replies only store waits, so if the stage info arrives first
		// the ranking opens before those waits are in.
		Server.Instance.ReqGetFriendsStaminaInfo(friends, OnResFriendsStaminaInfo);
		Server.Instance.ReqGetFriendsStaminaChokingInfo(friends, OnResFriendsStaminaChokingInfo);
		Server.Instance.ReqGetFriendsStageInfo(friends, OnResFriendsStageInfo);
	}

	private void OnResFriendsStageInfo(bool is_success, int error_code, string response_data)
	{
		InputManager.Instance.Activate(true);
		NetCommon.ResGetFriendsStageInfo res = ReadRes(new NetCommon.ResGetFriendsStageInfo(), is_success, error_code, response_data) as NetCommon.ResGetFriendsStageInfo;
		if (res == null)
			return;

		AccountManager.Instance.UpdateFriendsInfo(res.FriendInfo);
		Popup<PanelPopupRanking>(OutGameUI.PopupType.Ranking).Show(0);
	}

	private void OnResFriendsStaminaInfo(bool is_success, int error_code, string response_data)
	{
		NetCommon.ResGetFriendsStaminaInfo res = ReadRes(new NetCommon.ResGetFriendsStaminaInfo(), is_success, error_code, response_data) as NetCommon.ResGetFriendsStaminaInfo;
		if (res == null)
			return;

		foreach (NetCommon.StaminaData one in res.FriendsStaminaInfo)
			AccountManager.Instance.UpdateFriendsStaminaInfo(one.UID, one.RefreshRemainTime, one.StaminaOnOff);
	}

	private void OnResFriendsStaminaChokingInfo(bool is_success, int error_code, string response_data)
	{
		NetCommon.ResGetFriendsStaminaChokingInfo res = ReadRes(new NetCommon.ResGetFriendsStaminaChokingInfo(), is_success, error_code, response_data) as NetCommon.ResGetFriendsStaminaChokingInfo;
		if (res == null)
			return;

		foreach (NetCommon.StaminaData one in res.FriendsStaminaInfo)
			AccountManager.Instance.UpdateFriendsChokingInfo(one.UID, one.RefreshRemainTime, one.StaminaOnOff);
	}

	/// <summary>
	/// A friend's detail comes with their stars and the waits before they may be sent a heart or
	/// asked for one.
	/// </summary>
	public void ProcessPlayerDetail(string uid)
	{
		AccountManager account = AccountManager.Instance;
		Defines.PlayerInfo player = account.GetPlayerInfo(uid);
		if (player == null)
			return;

		// The player's own detail needs no request and shows the total stars held locally.
		if (player == account.MainPlayer)
		{
			Popup<PanelPopupPlayerDetail>(OutGameUI.PopupType.Detail).Show(player, account.MainPlayer.total_gained_star.Value);
			return;
		}
		InputManager.Instance.Activate(false);
		Server.Instance.ReqClickFriendPicture(uid, OnResClickFriendPicture);
	}

	private void OnResClickFriendPicture(bool is_success, int error_code, string response_data)
	{
		InputManager.Instance.Activate(true);
		NetCommon.ResClickFriendPicture res = ReadRes(new NetCommon.ResClickFriendPicture(), is_success, error_code, response_data) as NetCommon.ResClickFriendPicture;
		if (res == null)
			return;

		AccountManager account = AccountManager.Instance;
		// The reply's single StaminaOnOff goes with both waits.
		account.UpdateFriendsStaminaInfo(res.FriendUID, res.RefreshRemainTime, res.StaminaOnOff);
		account.UpdateFriendsChokingInfo(res.FriendUID, res.RefreshChokingRemainTime, res.StaminaOnOff);
		Popup<PanelPopupPlayerDetail>(OutGameUI.PopupType.Detail).Show(account.GetPlayerInfo(res.FriendUID), res.FriendGainStar);
	}

	public void ProcessStaminaOnOff(bool is_on)
	{
		mStaminaOnOff = is_on;
		InputManager.Instance.Activate(false);
		Server.Instance.ReqStaminaOnOff(is_on, OnResStaminaOnOff);
	}

	private void OnResStaminaOnOff(bool is_success, int error_code, string response_data)
	{
		InputManager.Instance.Activate(true);
		if (ReadRes(new NetCommon.ResBase(), is_success, error_code, response_data) == null)
			return;

		AccountManager.Instance.MainPlayer.staminaOnOff = mStaminaOnOff;
		PanelPopupRanking ranking = Popup<PanelPopupRanking>(OutGameUI.PopupType.Ranking);
		// The ranking's own row is redrawn only when that popup is open.
		if (ranking.IsActivated())
			ranking.UpdateMyInfo();
	}

	/// <summary>
	/// After a stage's best score, the boast popup over the best friend's record it passed; false
	/// when it passed none.
	/// </summary>
	private bool ShowBoast()
	{
		AccountManager account = AccountManager.Instance;
		// gained_money is compared with the stored best; a play that did not set it, a proxy play,
		// or no record gives false.
		int score = account.SelectedStage.gained_money.Value;
		Defines.RecordData mine = account.GetMyRecordData(account.SelectedStage.stage_id);
		if (IsProxyPlay || mine == null || mine.stage_score.Value != score)
			return false;

		// Only records above zero and below the score count as passed, so empty records are left
		// out; none passed gives false.
		List<Defines.RecordData> passed = account.GetPlayerRecordsClone().FindAll(r => r.stage_score.Value > 0 && r.stage_score.Value < score);
		if (passed.Count == 0)
			return false;

		passed.Sort((left, right) => right.stage_score.Value.CompareTo(left.stage_score.Value));
		// Sorted high to low, passed[0] is the nearest record passed. rank counts the records at
		// or above the score, plus one: a score of 5000 against 6000, 4000 and 3000 gives passed
		// 4000 then 3000, rank 2, and rank + 1 is 3.
		int rank = account.GetPlayerRecordsClone().FindAll(r => r.stage_score.Value >= score).Count + 1;
		Popup<PanelPopupBoast>(OutGameUI.PopupType.Boast).Show(score, rank, passed[0].uid, passed[0].stage_score.Value, rank + 1, passed.ToArray());
		return true;
	}

	/// <summary>
	/// The stage's result posted on the feed.
	/// </summary>
	public void ProcessBoast()
	{
		Server.Instance.ReqBoastToFriend(AccountManager.Instance.SelectedStage.stage_id, OnResBoastToFriend);
	}

	private void OnResBoastToFriend(bool is_success, int error_code, string response_data)
	{
		NetCommon.ResBoastToFriend res = ReadRes(new NetCommon.ResBoastToFriend(), is_success, error_code, response_data) as NetCommon.ResBoastToFriend;
		// A read reply updates only the social points; a failure has shown its popup in ReadRes.
		if (res != null)
			AccountManager.Instance.SetSocialPoint(res.SocialPoint);
	}

	#endregion

	#region stamina

	public void ProcessSendStamina(List<string> friend_uids)
	{
		InputManager.Instance.Activate(false);
		Server.Instance.ReqSendStamina(friend_uids, OnResSendStamina);
	}

	// Each friend named gets their wait before the next heart.
	private void OnResSendStamina(bool is_success, int error_code, string response_data)
	{
		InputManager.Instance.Activate(true);
		NetCommon.ResSendStamina res = ReadRes(new NetCommon.ResSendStamina(), is_success, error_code, response_data) as NetCommon.ResSendStamina;
		if (res == null)
			return;

		// Each UID the reply lists is marked with the reply's single wait and the heart switch on.
		foreach (string uid in res.ToUIDList)
			AccountManager.Instance.UpdateFriendsStaminaInfo(uid, res.RefreshRemainTime, true);
		RefreshFriendPopups(res.ToUIDList);
	}

	public void ProcessAskStamina(List<string> friend_uids)
	{
		InputManager.Instance.Activate(false);
		Server.Instance.ReqStaminaChoking(friend_uids, OnResStaminaChoking);
	}

	private void OnResStaminaChoking(bool is_success, int error_code, string response_data)
	{
		InputManager.Instance.Activate(true);
		NetCommon.ResStaminaChoking res = ReadRes(new NetCommon.ResStaminaChoking(), is_success, error_code, response_data) as NetCommon.ResStaminaChoking;
		if (res == null)
			return;

		// As for hearts, but the wait stored is the one before the next ask.
		foreach (string uid in res.ToUIDList)
			AccountManager.Instance.UpdateFriendsChokingInfo(uid, res.RefreshRemainTime, true);
		RefreshFriendPopups(res.ToUIDList);
	}

	// An open ranking's rows and an open friend's detail show the new waits.
	private void RefreshFriendPopups(string[] uids)
	{
		// Each popup is refreshed only if found and open; the detail only when exactly one friend
		// was named.
		PanelPopupRanking ranking = FindObjectOfType<PanelPopupRanking>();
		if (ranking != null && ranking.IsActivated())
			ranking.RefreshList(0);
		PanelPopupPlayerDetail detail = FindObjectOfType<PanelPopupPlayerDetail>();
		if (detail != null && detail.IsActivated() && uids.Length == 1)
			detail.UpdateData(AccountManager.Instance.GetPlayerInfo(uids[0]));
	}

	/// <summary>
	/// A friend's ask for a heart, from the mailbox, answered with one.
	/// </summary>
	public void ProcessResponseChoking(Defines.MessageData data)
	{
		InputManager.Instance.Activate(false);
		Server.Instance.ReqResponseChoking(data.gift_id, OnResResponseChoking);
	}

	private void OnResResponseChoking(bool is_success, int error_code, string response_data)
	{
		InputManager.Instance.Activate(true);
		NetCommon.ResResponseChoking res = ReadRes(new NetCommon.ResResponseChoking(), is_success, error_code, response_data) as NetCommon.ResResponseChoking;
		// A refused answer keeps the message in the mailbox.
		if (res != null)
			OnMessageReceived(res.GiftID);
	}

	/// <summary>
	/// The mailbox's send to all: a heart to each friend who may be sent one now.
	/// </summary>
	public void ProcessDailySend()
	{
		InputManager.Instance.Activate(false);
		// Asks for the heart waits of every registered friend rather than sending at once.
		Server.Instance.ReqGetFriendsStaminaInfo(AccountManager.Instance.GetFriendUIDList(AccountManager.FindFriendType.RegisterdFriend), OnResDailySend);
	}

	private void OnResDailySend(bool is_success, int error_code, string response_data)
	{
		InputManager.Instance.Activate(true);
		NetCommon.ResGetFriendsStaminaInfo res = ReadRes(new NetCommon.ResGetFriendsStaminaInfo(), is_success, error_code, response_data) as NetCommon.ResGetFriendsStaminaInfo;
		if (res == null)
			return;

		List<string> friends = new List<string>();
		foreach (NetCommon.StaminaData one in res.FriendsStaminaInfo)
		{
			// A friend qualifies with the heart switch on and a wait of zero or less;
			// ProcessSendStamina then turns input off again for the send. No qualifying friend
			// sends nothing.
			if (one.StaminaOnOff && one.RefreshRemainTime <= 0)
				friends.Add(one.UID);
		}
		if (friends.Count > 0)
			ProcessSendStamina(friends);
	}

	#endregion

	#region invite

	/// <summary>
	/// The invite counts and each friend's wait before the next invite, for the invite popup.
	/// </summary>
	public void ProcessFriendsInviteInfo()
	{
		InputManager.Instance.Activate(false);
		// Uses the friends still to invite, not the registered ones.
		Server.Instance.ReqGetFriendsInviteInfo(AccountManager.Instance.GetFriendUIDList(AccountManager.FindFriendType.WillInviteFriend), OnResFriendsInviteInfo);
	}

	// The invite popup open on the map, or in a stage.
	private void OnResFriendsInviteInfo(bool is_success, int error_code, string response_data)
	{
		InputManager.Instance.Activate(true);
		NetCommon.ResGetFriendsInviteInfo res = ReadRes(new NetCommon.ResGetFriendsInviteInfo(), is_success, error_code, response_data) as NetCommon.ResGetFriendsInviteInfo;
		if (res == null)
			return;

		AccountManager account = AccountManager.Instance;
		account.MainPlayer.today_invite_count = res.TodayInviteCount;
		account.MainPlayer.total_invite_count = res.TotalInviteCount;
		foreach (NetCommon.ResGetFriendsInviteInfo.InviteInfo one in res.FriendsInviteInfo)
		{
			// Friends GetPlayerInfoInvate does not find are skipped; 600 seconds gives ten minutes
			// from now.
			Defines.PlayerInfo friend = account.GetPlayerInfoInvate(one.FriendUID);
			if (friend != null)
				friend.endTimeInvitingDelay = System.DateTime.Now.AddSeconds(one.RefreshInviteRemainTime);
		}
		// The invite popup is redrawn only when found and open; the counts and waits are stored
		// either way.
		PanelPopupInvite invite = FindObjectOfType(typeof(PanelPopupInvite)) as PanelPopupInvite;
		if (invite != null && invite.IsActivated())
			invite.RefreshList();
	}

	public void ProcessInviteFriend(List<string> friend_uids)
	{
		InputManager.Instance.Activate(false);
		Server.Instance.ReqInviteFriend(friend_uids, OnResInviteFriend);
	}

	private void OnResInviteFriend(bool is_success, int error_code, string response_data)
	{
		InputManager.Instance.Activate(true);
		NetCommon.ResInviteFriend res = ReadRes(new NetCommon.ResInviteFriend(), is_success, error_code, response_data) as NetCommon.ResInviteFriend;
		if (res == null)
			return;

		AccountManager account = AccountManager.Instance;
		account.SetSocialPoint(res.SocialPoint);
		account.MainPlayer.stamina.Value = res.Stamina;
		account.MainPlayer.UpdateRefreshTime(res.RefreshRemainTime);
		account.UpdateInventory(res.UserInventory);
		// GiveReward stores the cash and opens the reward popup; the invite info is then fetched
		// again so the list shows the new waits.
		GiveReward(res.Cash, res.NotifyRewardInfo);
		ProcessFriendsInviteInfo();
	}

	#endregion

	#region help

	/// <summary>
	/// Opens the ready popup of the stage a friend asked help for; the mailbox has set the
	/// proxy-play state.
	/// </summary>
	public void ProcessProxyPlayForFriend(Defines.MessageData data)
	{
		// The stage is kept for the start request, and the success flag is cleared before the
		// ready popup opens.
		selectedProxyStageID = data.item_id;
		mIsProxyPlaySuccess = false;
		ShowReady(data.item_id, 0);
	}

	public void ProcessStartProxyPlayGame(string friend_uid, int message_id)
	{
		InputManager.Instance.Activate(false);
		// Sends the stage kept by ProcessProxyPlayForFriend, so that call must come first.
		Server.Instance.ReqPlayStartForHelpPlayMode(friend_uid, message_id, selectedProxyStageID, OnResPlayStartForHelpPlayMode);
	}

	private void OnResPlayStartForHelpPlayMode(bool is_success, int error_code, string response_data)
	{
		NetCommon.ResPlayStartForHelpPlayMode res = ReadRes(new NetCommon.ResPlayStartForHelpPlayMode(), is_success, error_code, response_data) as NetCommon.ResPlayStartForHelpPlayMode;
		// A refused start turns input back on; a started one leaves it off and goes to StartPlay
		// with the reply's hearts.
		if (res == null)
		{
			InputManager.Instance.Activate(true);
			return;
		}

		StartPlay(res.Stamina, res.RefreshRemainTime);
	}

	/// <summary>
	/// A friend's stage played for them: its result goes to the friend, the player's own records
	/// stay as they were.
	/// </summary>
	private void ProcessProxyPlayEnd()
	{
		Defines.SelectedStageRecordData stage = AccountManager.Instance.SelectedStage;
		InputManager.Instance.Activate(false);
		// Sends targetFriendUID and targetMessageIDForProxyPlay as they stand, with the play's
		// stars and score.
		Server.Instance.ReqPlayEndForHelpPlayMode(targetFriendUID, targetMessageIDForProxyPlay, stage.stage_id, stage.gained_star.Value, stage.gained_money.Value, OnResPlayEndForHelpPlayMode);
	}

	private void OnResPlayEndForHelpPlayMode(bool is_success, int error_code, string response_data)
	{
		InputManager.Instance.Activate(true);
		// A failed end returns to the map's wait step with no result popup.
		if (ReadRes(new NetCommon.ResBase(), is_success, error_code, response_data) == null)
		{
			ChangeStep(PlayStep.WaitInput);
			return;
		}

		Defines.SelectedStageRecordData stage = AccountManager.Instance.SelectedStage;
		// Zero stars opens the fail popup and leaves mIsProxyPlaySuccess false; any star sets it
		// and clears mIsProceed before the success popup.
		if (stage.gained_star.Value == 0)
		{
			Popup<PanelPopupFail>(OutGameUI.PopupType.Result_Fail).Show(stage.visible_num, stage.gained_money.Value);
			return;
		}
		mIsProxyPlaySuccess = true;
		mIsProceed = false;
		Popup<OutGameUI.PanelPopupSuccess>(OutGameUI.PopupType.Result_Success).Show(stage.visible_num, stage.gained_star.Value, stage.gained_money.Value, false, false);
	}

	#endregion
}
