using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The actions of the world map's popups. Each sends its request through Server and reads the
/// reply with the NetCommon Res* class of that request.
/// </summary>
public partial class AreaManager
{
	#region play

	/// <summary>
	/// Starts the selected stage (is_normal_mode) or the current billion mission's stage.
	/// </summary>
	public void ProcessStartGame(bool is_normal_mode)
	{
		if (!is_normal_mode)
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
		}

		// TODO(issue 16): Server has no ReqPrepareStage / ReqPlayStartForStoryMode yet (issue 20:
		// ReqPlayStartForBillionMode). Their replies (ResPrepareStage, ResPlayStartForStoryMode:
		// Stamina, RefreshRemainTime, FreePassToken) are read before the fade below.
		InputManager.Instance.Activate(false);
		FadeProcess.Fade(true, FADE_TIME);
		Invoke("IvkStartPlay", FADE_TIME + 0.05f);
	}

	private void IvkStartPlay()
	{
		InputManager.Instance.Activate(true);
		PhaseManager.Instance.ChangePhase(CommonDefine.Phase.Play);
	}

	/// <summary>
	/// Opens the ready popup of the stage a friend asked help for; the mailbox has set the
	/// proxy-play state.
	/// </summary>
	public void ProcessProxyPlayForFriend(Defines.MessageData data)
	{
		selectedProxyStageID = data.item_id;
		mIsProxyPlaySuccess = false;
		ShowReady(data.item_id, 0);
	}

	// TODO(issue 23): ReqPlayStartForHelpPlayMode (ResPlayStartForHelpPlayMode), then the play as ProcessStartGame.
	public void ProcessStartProxyPlayGame(string friend_uid, int message_id)
	{
	}

	// Closes the rate popup and goes on with the result it came from.
	public void ProcessReview()
	{
		PanelPopupRate rate = Popup<PanelPopupRate>(OutGameUI.PopupType.Rate);
		ExeResultProcess(rate.FromLayerValue, rate.DlgArgument);
		rate.Close();
		// TODO(issue 16): ReqWriteReview; ResWriteReview gives the review reward.
	}

	#endregion

	#region shop

	public void ProcessOpenShop(bool is_cash_mode)
	{
		Popup<PanelPopupShop>(OutGameUI.PopupType.Shop).Show(is_cash_mode ? 0 : 1);
	}

	public void ProcessBuyItem(int shop_index, int shop_sub_index)
	{
		InputManager.Instance.Activate(false);
		Server.Instance.ReqBuyItem(shop_index, shop_sub_index, OnResBuyItem);
	}

	private void OnResBuyItem(bool is_success, int error_code, string response_data)
	{
		InputManager.Instance.Activate(true);
		Popup<PanelPopupItemDetail>(OutGameUI.PopupType.ItemDetail).Close();

		NetCommon.ResBuyItem res = ReadRes(new NetCommon.ResBuyItem(), is_success, error_code, response_data) as NetCommon.ResBuyItem;
		if (res == null)
			return;

		AccountManager.Instance.SetCash(res.Cash);
		AccountManager.Instance.SetSocialPoint(res.SocialPoint);
		AccountManager.Instance.UpdateInventory(res.UserInventory);
		OutGameUI.Instance.UpdateInfos();

		ItemShopData shop_data = InfoManager.Instance.GetItemShopData(res.ShopIndex, res.ShopSubIndex);
		string item_name = Localization.Localize(InfoManager.Instance.GetCashItem(shop_data.item_id).name);
		PanelPopupImgMsg msg = GlobalUI.Instance.PopupImgMsg;
		msg.Clear();
		msg.Show(PanelPopupMsg.PopupMsgType.OneButton, string.Format(Localization.Localize("Popup_BuyItem_Title"), item_name),
			string.Format(Localization.Localize("Popup_BuyItem_Result"), item_name, shop_data.item_count + shop_data.bonus_count),
			string.Format("item_icon_{0}", shop_data.item_id));
		AudioResources.Instance.Play(Defines.SEType.BuyItem);
	}

	// TODO(issue 22): ReqBuyItemFromPopup (ResBuyItemFromPopup).
	public void ProcessBuyPopupItem(PuzzleCommon.ePopupType popup_type)
	{
	}

	// TODO(issue 22): ReqBuyCashStep1 (ResBuyCashStep1), then InAppManager's purchase.
	public void ProcessBuyCashStep1(string product_id)
	{
	}

	// TODO(issue 22): ReqBuyCashStep2 (ResBuyCashStep2) with the store's receipt.
	public void ProcessBuyCashStep2(string sku, string receipt)
	{
	}

	#endregion

	#region friends

	/// <summary>
	/// is_normal picks the stage ranking, otherwise the billion mission's ranking.
	/// </summary>
	public void ProcessRanking(bool is_normal)
	{
		// TODO(issue 21): ReqGetFriendsStageInfo (ResGetFriendsStageInfo) refreshes the records first.
		Popup<PanelPopupRanking>(OutGameUI.PopupType.Ranking).Show(is_normal ? 0 : mBillionMissionID);
	}

	public void ProcessPlayerDetail(string uid)
	{
		AccountManager account = AccountManager.Instance;
		Defines.PlayerInfo player = account.GetPlayerInfo(uid);
		if (player == null)
			return;

		// TODO(issue 21): a friend's stars come from ReqClickFriendPicture (ResClickFriendPicture).
		Popup<PanelPopupPlayerDetail>(OutGameUI.PopupType.Detail).Show(player, player == account.MainPlayer ? account.MainPlayer.total_gained_star.Value : 0);
	}

	// TODO(issue 21): the stamina switch request.
	public void ProcessStaminaOnOff(bool is_on)
	{
	}

	// TODO(issue 21): ReqBoastToFriend (ResBoastToFriend).
	public void ProcessBoast()
	{
	}

	// TODO(issue 23): ReqSendStamina (ResSendStamina).
	public void ProcessSendStamina(List<string> friend_uids)
	{
	}

	// TODO(issue 23): ReqStaminaChoking (ResStaminaChoking).
	public void ProcessAskStamina(List<string> friend_uids)
	{
	}

	// TODO(issue 23): the mailbox's daily send of stamina.
	public void ProcessDailySend()
	{
	}

	// TODO(issue 23): ReqInviteFriend (ResInviteFriend).
	public void ProcessInviteFriend(List<string> friend_uids)
	{
	}

	// TODO(issue 24): ReqReceiveMessage (ResReceiveMessage, ResReceiveStaminaFreePass).
	public void ProcessExeMessage(Defines.MessageData data)
	{
	}

	#endregion

	#region unlock

	// TODO(issue 19): ReqGetFriendsUnlockRequestInfo, then PanelPopupKeyAsk or PanelPopupSend.
	public void ProcessFriendsUnlockReqInfo()
	{
	}

	// TODO(issue 19): ReqFriendRequestToUnlock (ResFriendRequestToUnlock).
	public void ProcessReqUnlock(int stage_id, List<string> friend_uids)
	{
	}

	// TODO(issue 19): ReqCheckUnlockStage paid with PopupShopData 0 (ResCheckUnlockStage).
	public void ProcessUnlockResult()
	{
	}

	// TODO(issue 19): ReqCheckUnlockStage after the Facebook login.
	public void ProcessUnlock()
	{
	}

	#endregion

	#region events and options

	// TODO(issue 25): ReqEventScrach (ResEventScrach).
	public void ProcessEventScrach(PuzzleCommon.eScratchType scratch_type)
	{
	}

	// TODO(issue 26): ReqIsPushOnOff (ResIsPushOnOff).
	public void ProcessIsPushOnOff(bool is_on)
	{
	}

	// TODO(issue 26): the unregistration request, then the reset to the title.
	public void ProcessUnRegistration()
	{
	}

	// TODO(issue 26): ReqPaidCouponInGame (ResPaidCouponInGame).
	public void ProcessCoupon(string coupon)
	{
	}

	// TODO(issue 26): ReqFacebookLike (ResFacebookLike).
	public void ProcessFacebookLike()
	{
	}

	#endregion

	/// <summary>
	/// Reads a reply into res. A failure shows its popup; a failure or a reply whose seed is the
	/// one already held gives null.
	/// </summary>
	private NetCommon.ResBase ReadRes(NetCommon.ResBase res, bool is_success, int error_code, string response_data)
	{
		int seed = AccountManager.Instance.nSeedValue;
		if (is_success)
		{
			NetCommon.ResBase.Load(res, response_data);
			return res.ReceivedSeedValue == seed ? null : res;
		}

		Dictionary<string, object> ack = GalnevexMiniJSON.Json.Deserialize(response_data) as Dictionary<string, object>;
		int received_seed = System.Convert.ToInt32(ack["Seed"]);
		if (received_seed == seed)
			return null;

		AccountManager.Instance.nSeedValue = received_seed;
		PanelPopupMsg msg = GlobalUI.Instance.PopupMsg;
		msg.Clear();
		switch ((PuzzleCommon.eErrorCode)error_code)
		{
		case PuzzleCommon.eErrorCode.eErrorCode_UserCashIsShortage:
			msg.SetCallback(ProcessOpenShop, true);
			msg.Show(PanelPopupMsg.PopupMsgType.OneButton, Localization.Localize("Popup_Msg_Buy_Tile_Fail_2"),
				string.Format(Localization.Localize("Popup_Msg_Buy_Item_Fail"), Localization.Localize("Cash_Name")));
			break;
		case PuzzleCommon.eErrorCode.eErrorCode_UserSocialPointIsShortage:
			msg.Show(PanelPopupMsg.PopupMsgType.OneButton, Localization.Localize("Popup_Msg_Buy_Not_Enough_Social_Title"),
				Localization.Localize("Popup_Msg_Buy_Not_Enough_Social"));
			break;
		default:
			msg.Show(PanelPopupMsg.PopupMsgType.OneButton, Localization.Localize("Popup_Msg"), Localization.Localize("Result_Fail"));
			break;
		}
		return null;
	}
}
