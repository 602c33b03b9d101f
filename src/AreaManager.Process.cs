using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The actions of the world map's popups. Each sends its request through Server and reads the
/// reply with the NetCommon Res* class of that request.
/// </summary>
public partial class AreaManager
{
	#region play

	// Closes the rate popup and goes on with the result it came from; the review's reward comes
	// once.
	public void ProcessReview()
	{
		PanelPopupRate rate = Popup<PanelPopupRate>(OutGameUI.PopupType.Rate);
		ExeResultProcess(rate.FromLayerValue, rate.DlgArgument);
		rate.Close();
		if (!AccountManager.Instance.MainPlayer.isGetReviewReward)
			Server.Instance.ReqWriteReview(OnResWriteReview);
	}

	private void OnResWriteReview(bool is_success, int error_code, string response_data)
	{
		NetCommon.ResWriteReview res = ReadRes(new NetCommon.ResWriteReview(), is_success, error_code, response_data) as NetCommon.ResWriteReview;
		if (res == null)
			return;
		AccountManager.Instance.MainPlayer.isGetReviewReward = true;
		AccountManager.Instance.MainPlayer.cash.Value = res.Cash;
		OutGameUI.Instance.UpdateInfos();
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
