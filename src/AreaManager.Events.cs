using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The map's event parts: the mailbox, the rewards the server reports, the daily and event scratch
/// cards, the cross promotion, and billion mode with its rankings.
/// </summary>
public partial class AreaManager
{
	// Rewards the server reported before the map could show them (the login's NotifyRewardInfo).
	private static List<NetCommon.RewardData> sReservedRewards = new List<NetCommon.RewardData>();

	public static void ReserveRewards(NetCommon.RewardData[] array)
	{
		if (array != null)
			sReservedRewards.AddRange(array);
	}

	/// <summary>
	/// While the map waits with no popup open, opens the first of what is left for the player: the
	/// reserved rewards, the card of a cleared scratch stage, last week's billion result, the day's
	/// cross promotion.
	/// </summary>
	private void ShowEventPopups()
	{
		if (UIPopupLayerPanel.IsPopupActivated)
			return;

		AccountManager account = AccountManager.Instance;
		Defines.MainPlayerInfo player = account.MainPlayer;
		List<NetCommon.CrossPromotionData> promotions = account.getCrossPromotionList.FindAll(r => r.PromotionCheck);
		string next_promotion = account.GetNextCrossPromotionPopupTime();
		if (sReservedRewards.Count > 0)
		{
			NetCommon.RewardData[] rewards = sReservedRewards.ToArray();
			sReservedRewards.Clear();
			// The next one opens once the last reward closes.
			Popup<PanelPopupReward>(OutGameUI.PopupType.Reward).Show(rewards, false, (arg1, arg2) => ChangeStep(PlayStep.WaitInput), 0, 0);
		}
		else if (player.event_ScrachState != 0 && player.event_ScrachStage > 0 && player.prevStageNum.Value >= player.event_ScrachStage)
		{
			Popup<PanelPopupEventScrach>(OutGameUI.PopupType.EventScratch).Show();
		}
		else if (player.isNeedUpdateWeeklyRanking)
		{
			player.isNeedUpdateWeeklyRanking = false;
			Server.Instance.ReqGetWeeklyResetBillionRanking(account.GetFriendUIDList(AccountManager.FindFriendType.RegisterdFriend), OnResGetWeeklyResetBillionRanking);
		}
		else if (promotions.Count > 0 && (string.IsNullOrEmpty(next_promotion) || System.DateTime.Parse(next_promotion) <= System.DateTime.Now))
		{
			PanelPopupPromotion._PromotionURL = promotions[0].BannerMarketURL;
			PanelPopupPromotion._BannerImageURL = promotions[0].BannerImageURL;
			PanelPopupPromotion._AppID = promotions[0].CategoryValue;
			Popup<PanelPopupPromotion>(OutGameUI.PopupType.CrossPromotion).Show();
		}
	}

	#region mailbox

	private void ProcessOpenMessages()
	{
		InputManager.Instance.Activate(false);
		Server.Instance.ReqOpenMessages(OnResOpenMessages);
	}

	private void OnResOpenMessages(bool is_success, int error_code, string response_data)
	{
		InputManager.Instance.Activate(true);
		NetCommon.ResOpenMessages res = ReadRes(new NetCommon.ResOpenMessages(), is_success, error_code, response_data) as NetCommon.ResOpenMessages;
		if (res == null)
			return;

		AccountManager.Instance.UpdateMessage(res.UserMessageBox);
		Popup<PanelPopupMsgBox>(OutGameUI.PopupType.MsgBox).Show();
	}

	/// <summary>
	/// Accepts a message of the mailbox; the server gives what it holds and removes it.
	/// </summary>
	public void ProcessExeMessage(Defines.MessageData data)
	{
		switch (data.event_type)
		{
		case PuzzleCommon.eEventType.eEventType_RequestStaminaChoking:
			ProcessResponseChoking(data);
			return;
		case PuzzleCommon.eEventType.eEventType_RequestUnLockStage:
			ProcessResponseToUnlock(data);
			return;
		case PuzzleCommon.eEventType.eEventType_RewarStaminaFreePass:
			Server.Instance.ReqReceiveStaminaFreePass(data.gift_id, OnResReceiveStaminaFreePass);
			break;
		case PuzzleCommon.eEventType.eEventType_DeliverUnLockKey:
			Server.Instance.ReqReceiveUnlockStageKey(data.gift_id, OnResReceiveUnlockStageKey);
			break;
		default:
			Server.Instance.ReqReceiveMessage(data.gift_id, OnResReceiveMessage);
			break;
		}
		InputManager.Instance.Activate(false);
	}

	private void OnResReceiveMessage(bool is_success, int error_code, string response_data)
	{
		InputManager.Instance.Activate(true);
		NetCommon.ResReceiveMessage res = ReadRes(new NetCommon.ResReceiveMessage(), is_success, error_code, response_data) as NetCommon.ResReceiveMessage;
		if (res == null)
			return;

		AccountManager account = AccountManager.Instance;
		account.MainPlayer.stamina.Value = res.Stamina;
		account.MainPlayer.UpdateRefreshTime(res.RefreshRemainTime);
		account.SetCash(res.Cash);
		account.SetSocialPoint(res.SocialPoint);
		account.UpdateInventory(res.UserInventory);
		// A friend's help reply clears its stage with the helper's stars.
		Defines.MessageData help = account.GetMessages().Find(m => m.gift_id == res.GiftID && m.event_type == PuzzleCommon.eEventType.eEventType_ResponseHelpStoryModeStage);
		if (help != null)
			SetClearSteps(help.item_id, help.item_count);
		OnMessageReceived(res.GiftID);
	}

	private void OnResReceiveStaminaFreePass(bool is_success, int error_code, string response_data)
	{
		InputManager.Instance.Activate(true);
		NetCommon.ResReceiveStaminaFreePass res = ReadRes(new NetCommon.ResReceiveStaminaFreePass(), is_success, error_code, response_data) as NetCommon.ResReceiveStaminaFreePass;
		if (res == null)
			return;

		AccountManager.Instance.SetFreePassTime(res.FreePassRemainTime);
		OnMessageReceived(res.GiftID);
	}

	/// <summary>
	/// A key that opens its stage goes on as an unlock: the helpers, then the unlock's result.
	/// </summary>
	private void OnResReceiveUnlockStageKey(bool is_success, int error_code, string response_data)
	{
		InputManager.Instance.Activate(true);
		NetCommon.ResReceiveUnlockStageKey res = ReadRes(new NetCommon.ResReceiveUnlockStageKey(), is_success, error_code, response_data) as NetCommon.ResReceiveUnlockStageKey;
		if (res == null)
			return;

		OnMessageReceived(res.GiftID);
		if (!res.IsSuccessUnlock)
			return;

		mSelectedIcon = GetStageIcon(res.StageNum);
		if (mSelectedIcon != null)
		{
			Popup<OutGameUI.PanelPopupUnlock>(OutGameUI.PopupType.Unlock_Result).Show(string.Empty, string.Empty, string.Empty, true);
			return;
		}
		AccountManager.Instance.UpdateStageScore(res.StageNum, 1, 0);
		AccountManager.Instance.UpdateStageClearInfo(res.StageNum);
	}

	private void OnMessageReceived(long gift_id)
	{
		AccountManager.Instance.RemoveMessage(gift_id);
		OutGameUI.Instance.UpdateInfos();
		Popup<PanelPopupMsgBox>(OutGameUI.PopupType.MsgBox).RefreshList();
	}

	#endregion

	#region scratch

	// The DailyScratch step: the day's lotto prize opens the scratch card, whose OK ends the step.
	private void ProcessDailyScratch()
	{
		InputManager.Instance.Activate(false);
		Server.Instance.ReqDailyScratch(OnResDailyScratch);
	}

	private void OnResDailyScratch(bool is_success, int error_code, string response_data)
	{
		InputManager.Instance.Activate(true);
		NetCommon.ResDailyScratch res = ReadRes(new NetCommon.ResDailyScratch(), is_success, error_code, response_data) as NetCommon.ResDailyScratch;
		if (res == null || res.NotifyRewardInfo == null || res.NotifyRewardInfo.Length == 0)
		{
			ChangeStep(PlayStep.WaitInput);
			return;
		}

		AccountManager.Instance.SetCash(res.Cash);
		AccountManager.Instance.MainPlayer.today_LottoState = 1;
		EventStageMenu menu = FindObjectOfType(typeof(EventStageMenu)) as EventStageMenu;
		if (menu != null)
			menu.GetEventDailyLotto().SetActive(false);
		NetCommon.RewardData prize = res.NotifyRewardInfo[0];
		Popup<PanelPopupDailyScratch>(OutGameUI.PopupType.DailyScratch).Show(prize.PaymentType, prize.ItemID, prize.ItemCount);
	}

	/// <summary>
	/// The scratched event card's prize; the reply gives the next card, to which the chest moves.
	/// </summary>
	public void ProcessEventScrach(PuzzleCommon.eScratchType scratch_type)
	{
		InputManager.Instance.Activate(false);
		Server.Instance.ReqEventScrach(scratch_type, OnResEventScrach);
	}

	private void OnResEventScrach(bool is_success, int error_code, string response_data)
	{
		InputManager.Instance.Activate(true);
		Popup<PanelPopupEventScrach>(OutGameUI.PopupType.EventScratch).Out();
		NetCommon.ResEventScrach res = ReadRes(new NetCommon.ResEventScrach(), is_success, error_code, response_data) as NetCommon.ResEventScrach;
		if (res == null)
			return;

		AccountManager account = AccountManager.Instance;
		account.MainPlayer.UpdateEventScrach(res.EventScrachState, res.EventScrachStage, res.EventScrachPaymentType, res.EventScrachRewardItemID, res.EventScrachRewardCount);
		account.SetCash(res.Cash);
		account.SetSocialPoint(res.SocialPoint);
		account.UpdateInventory(res.UserInventory);
		ChangeStep(PlayStep.TreasureChestMoving);
	}

	#endregion

	#region billion

	private List<string> BillionFriends()
	{
		return AccountManager.Instance.GetFriendUIDList(AccountManager.FindFriendType.RegisterdFriend);
	}

	// The lap times arrive in hundredths of a second.
	private void UpdateBillionRecords(NetCommon.RabTimeData[] array)
	{
		if (array == null)
			return;

		for (int i = 0, max = array.Length; i < max; ++i)
			AccountManager.Instance.UpdateBillionRecord(array[i].UID, LapTime(array[i].RabTime));
	}

	// The rows truncate a lap to hundredths, so a lap whose nearest float lies under its hundredths
	// (23.47) takes the float just above it.
	public static float LapTime(int rab_time)
	{
		float lap = rab_time / 100f;
		return lap * 100.0 < rab_time ? System.MathF.BitIncrement(lap) : lap;
	}

	// The BillionSelector step: the week's mission and lap times open its ranking.
	private void ProcessBillionSelector()
	{
		InputManager.Instance.Activate(false);
		Server.Instance.ReqPrepareBillionStage(BillionFriends(), OnResPrepareBillionStage);
	}

	private void OnResPrepareBillionStage(bool is_success, int error_code, string response_data)
	{
		InputManager.Instance.Activate(true);
		NetCommon.ResPrepareBillionStage res = ReadRes(new NetCommon.ResPrepareBillionStage(), is_success, error_code, response_data) as NetCommon.ResPrepareBillionStage;
		if (res == null)
		{
			ChangeStep(PlayStep.WaitInput);
			return;
		}

		mBillionMissionID = res.MissionID;
		UpdateBillionRecords(res.UserRabTimeInfo);
		Popup<PanelPopupBillionRanking>(OutGameUI.PopupType.BillionRanking).Show(res.MissionID, res.RefreshResetRemainTime);
	}

	// The ranking popup's lap tab.
	private void ProcessBillionRanking()
	{
		InputManager.Instance.Activate(false);
		Server.Instance.ReqGetBillisonRanking(BillionFriends(), OnResGetBillisonRanking);
	}

	private void OnResGetBillisonRanking(bool is_success, int error_code, string response_data)
	{
		InputManager.Instance.Activate(true);
		NetCommon.ResGetBillisonRanking res = ReadRes(new NetCommon.ResGetBillisonRanking(), is_success, error_code, response_data) as NetCommon.ResGetBillisonRanking;
		if (res == null)
			return;

		mBillionMissionID = res.MissionID;
		UpdateBillionRecords(res.UserRabTimeInfo);
		Popup<PanelPopupRanking>(OutGameUI.PopupType.Ranking).Show(res.MissionID);
	}

	private void OnResGetWeeklyResetBillionRanking(bool is_success, int error_code, string response_data)
	{
		NetCommon.ResGetWeeklyResetBillionRanking res = ReadRes(new NetCommon.ResGetWeeklyResetBillionRanking(), is_success, error_code, response_data) as NetCommon.ResGetWeeklyResetBillionRanking;
		if (res != null && res.UserRabTimeInfo != null)
			Popup<PanelPopupWeeklyRanking>(OutGameUI.PopupType.WeeklyRanking).Show(res.LastWeekMissionID, res.UserRabTimeInfo);
	}

	// The billion mission's stage: the start request takes its heart, if any, before the play.
	private void ProcessStartBillionGame()
	{
		BillionStageData data = InfoManager.Instance.GetBillionStageData(mBillionMissionID);
		if (data == null)
			return;

		Defines.SelectedStageRecordData stage = AccountManager.Instance.SelectedStage;
		stage.Clear();
		stage.is_billion_mode = true;
		stage.mission_id = data.mission_id;
		stage.stage_id = stage.visible_num = data.target_stage_id;
		stage.area_id = mSelectedArea;
		InputManager.Instance.Activate(false);
		Server.Instance.ReqPlayStartForBillionMode(data.mission_id, AccountManager.Instance.GetSelectedStartItems(), OnResPlayStartForBillionMode);
	}

	private void OnResPlayStartForBillionMode(bool is_success, int error_code, string response_data)
	{
		NetCommon.ResPlayStartForBillionMode res = ReadRes(new NetCommon.ResPlayStartForBillionMode(), is_success, error_code, response_data) as NetCommon.ResPlayStartForBillionMode;
		if (res == null)
		{
			InputManager.Instance.Activate(true);
			return;
		}

		StartPlay(res.Stamina, res.RefreshRemainTime);
	}

	// Sends the billion play's lap; the reply opens its result popup.
	private void ProcessPlayEndForBillion()
	{
		Defines.SelectedStageRecordData stage = AccountManager.Instance.SelectedStage;
		InputManager.Instance.Activate(false);
		Server.Instance.ReqPlayEndForBillionMode(stage.mission_id, Mathf.RoundToInt(stage.lap_time * 100f), stage.gained_star.Value > 0, OnResPlayEndForBillionMode);
	}

	/// <summary>
	/// A success that beats the player's lap keeps it as the best; the rewards of passing NPCs
	/// follow the result popup.
	/// </summary>
	private void OnResPlayEndForBillionMode(bool is_success, int error_code, string response_data)
	{
		InputManager.Instance.Activate(true);
		NetCommon.ResPlayEndForBillionMode res = ReadRes(new NetCommon.ResPlayEndForBillionMode(), is_success, error_code, response_data) as NetCommon.ResPlayEndForBillionMode;
		AccountManager account = AccountManager.Instance;
		if (res != null)
		{
			account.SetCash(res.Cash);
			account.SetSocialPoint(res.SocialPoint);
			OutGameUI.Instance.UpdateInfos();
		}

		Defines.SelectedStageRecordData stage = account.SelectedStage;
		if (stage.gained_star.Value == 0)
		{
			Popup<PanelPopupBillionFail>(OutGameUI.PopupType.Billion_Result_Fail).Show();
		}
		else
		{
			bool is_best = account.MainPlayer.lapTime <= 0f || stage.lap_time < account.MainPlayer.lapTime;
			if (is_best)
				account.UpdateBillionRecord(account.MainPlayer.UID, stage.lap_time);
			Popup<PanelPopupBillionSuccess>(OutGameUI.PopupType.Billion_Result_Success).Show(stage.lap_time, is_best);
		}
		if (res != null && res.NotifyRewardInfo != null && res.NotifyRewardInfo.Length > 0)
			Popup<PanelPopupReward>(OutGameUI.PopupType.Reward).Show(res.NotifyRewardInfo, true);
	}

	#endregion
}
