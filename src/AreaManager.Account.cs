using UnityEngine;

/// <summary>
/// The options' actions: the push switch, coupons, the Facebook page's like and unregistration.
/// </summary>
public partial class AreaManager
{
	#region options

	public void ProcessIsPushOnOff(bool is_on)
	{
		Server.Instance.ReqIsPushOnOff(is_on, OnResIsPushOnOff);
	}

	private void OnResIsPushOnOff(bool is_success, int error_code, string response_data)
	{
		NetCommon.ResIsPushOnOff res = ReadRes(new NetCommon.ResIsPushOnOff(), is_success, error_code, response_data) as NetCommon.ResIsPushOnOff;
		if (res == null)
			return;

		OptionManager.Instance.SetAlarm(res.isPushOnOff);
		Popup<PanelPopupOption>(OutGameUI.PopupType.Option).SetAlramString();
	}

	/// <summary>
	/// The account is deleted on the server; the game leaves Facebook and goes back to the title
	/// without a UID, so the next start makes a new guest.
	/// </summary>
	public void ProcessUnRegistration()
	{
		InputManager.Instance.Activate(false);
		Server.Instance.ReqUnRegistration(OnResUnRegistration);
	}

	private void OnResUnRegistration(bool is_success, int error_code, string response_data)
	{
		InputManager.Instance.Activate(true);
		if (ReadRes(new NetCommon.ResBase(), is_success, error_code, response_data) == null)
			return;

		LoginManager.Instance.FacebookLogout();
		GlobalUI.Instance.OnResetScene(true, 0f);
	}

	public void ProcessCoupon(string coupon)
	{
		InputManager.Instance.Activate(false);
		Server.Instance.ReqPaidCouponInGame(coupon, OnResPaidCouponInGame);
	}

	/// <summary>
	/// A refused code shows the coupon error of its code, as PanelPopupCoupon does for an empty one.
	/// </summary>
	private void OnResPaidCouponInGame(bool is_success, int error_code, string response_data)
	{
		InputManager.Instance.Activate(true);
		if (!is_success)
		{
			PanelPopupMsg msg = GlobalUI.Instance.PopupMsg;
			msg.Clear();
			msg.Show(PanelPopupMsg.PopupMsgType.OneButton, Localization.Localize("Popup_Msg"), Localization.Localize("Popup_Msg_Coupon_Error_" + error_code));
			return;
		}

		NetCommon.ResPaidCouponInGame res = ReadRes(new NetCommon.ResPaidCouponInGame(), is_success, error_code, response_data) as NetCommon.ResPaidCouponInGame;
		if (res == null)
			return;

		Popup<PanelPopupCoupon>(OutGameUI.PopupType.Coupon).Close();
		GiveReward(res.Cash, res.NotifyRewardInfo);
	}

	public void ProcessFacebookLike()
	{
		Server.Instance.ReqFacebookLike(OnResFacebookLike);
	}

	private void OnResFacebookLike(bool is_success, int error_code, string response_data)
	{
		NetCommon.ResFacebookLike res = ReadRes(new NetCommon.ResFacebookLike(), is_success, error_code, response_data) as NetCommon.ResFacebookLike;
		if (res == null)
			return;

		AccountManager.Instance.MainPlayer.isGetFacebookLike = true;
		OutGameUI.Instance.UpdateFacebookInfo();
		GiveReward(res.Cash, res.NotifyRewardInfo);
	}

	private void GiveReward(int cash, NetCommon.RewardData[] rewards)
	{
		AccountManager.Instance.SetCash(cash);
		OutGameUI.Instance.UpdateInfos();
		Popup<PanelPopupReward>(OutGameUI.PopupType.Reward).Show(rewards, false);
	}

	#endregion
}
