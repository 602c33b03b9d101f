/*
 * Starts a story stage through a chain of server requests and sends its result afterwards.
 * ProcessStartGame turns input off and asks the server to prepare the stage. Each reply handler
 * treats a null from ReadRes as failure and turns input back on; otherwise it makes the next
 * request (prepare, then play start), and after the play start a fade leads into the Play phase.
 * ProcessPlayEnd, reached from ShowResult, sends the gained stars and money. Its reply writes the
 * server's stamina, money, stars, cash, social point and inventory into the account, then opens a
 * fail or success popup.
 */
using UnityEngine;

/// <summary>
/// A stage's play from the map: its start (prepare, then start, which spends the stamina) and its
/// result, sent when the map shows it.
/// </summary>
public partial class AreaManager
{
	#region play

	/// <summary>
	/// Starts the selected stage (is_normal_mode) or the current billion mission's stage.
	/// </summary>
	public void ProcessStartGame(bool is_normal_mode)
	{
		// Any mode other than normal goes to the billion mission flow and skips the story requests
		// below.
		if (!is_normal_mode)
		{
			ProcessStartBillionGame();
			return;
		}

		// Input stays off across both server round trips and the fade; each failure path and
		// IvkStartPlay turn it back on.
		InputManager.Instance.Activate(false);
		AccountManager account = AccountManager.Instance;
		int stage_id = account.SelectedStage.stage_id;
		Server.Instance.ReqPrepareStage(stage_id, account.GetFriendUIDList(AccountManager.FindFriendType.StageFriend, stage_id), OnResPrepareStage);
	}

	private void OnResPrepareStage(bool is_success, int error_code, string response_data)
	{
		NetCommon.ResPrepareStage res = ReadRes(new NetCommon.ResPrepareStage(), is_success, error_code, response_data) as NetCommon.ResPrepareStage;
		if (res == null)
		{
			InputManager.Instance.Activate(true);
			return;
		}

		// The friends' records on this stage, for the result.
		AccountManager account = AccountManager.Instance;
		if (res.FriendInfo != null)
		{
			foreach (NetCommon.ResPrepareStage.FriendData friend in res.FriendInfo)
				account.UpdateStageRecord(friend.FriendUID, friend.StageGold, friend.StaminaOnOff);
		}
		// The play start is requested only once the friends' records from the prepare reply are
		// stored.
		Server.Instance.ReqPlayStartForStoryMode(account.SelectedStage.stage_id, account.GetSelectedStartItems(), OnResPlayStartForStoryMode);
	}

	private void OnResPlayStartForStoryMode(bool is_success, int error_code, string response_data)
	{
		NetCommon.ResPlayStartForStoryMode res = ReadRes(new NetCommon.ResPlayStartForStoryMode(), is_success, error_code, response_data) as NetCommon.ResPlayStartForStoryMode;
		if (res == null)
		{
			InputManager.Instance.Activate(true);
			return;
		}

		AccountManager.Instance.MainPlayer.freePassToken = res.FreePassToken;
		StartPlay(res.Stamina, res.RefreshRemainTime);
	}

	// A play start's reply: its hearts show, then the play fades in.
	private void StartPlay(int stamina, int refresh_remain_time)
	{
		Defines.MainPlayerInfo player = AccountManager.Instance.MainPlayer;
		player.stamina.Value = stamina;
		player.UpdateRefreshTime(refresh_remain_time);
		OutGameUI.Instance.UpdateInfos();
		FadeProcess.Fade(true, FADE_TIME);
		// With FADE_TIME at 0.5, the phase changes at 0.55 seconds, just after the fade has run
		// its length.
		Invoke("IvkStartPlay", FADE_TIME + 0.05f);
	}

	private void IvkStartPlay()
	{
		InputManager.Instance.Activate(true);
		PhaseManager.Instance.ChangePhase(CommonDefine.Phase.Play);
	}

	/// <summary>
	/// Sends the played stage's result; the reply updates the player and opens its result popup.
	/// </summary>
	private void ProcessPlayEnd()
	{
		Defines.SelectedStageRecordData stage = AccountManager.Instance.SelectedStage;
		InputManager.Instance.Activate(false);
		Server.Instance.ReqPlayEndForStoryMode(stage.stage_id, stage.area_id, stage.gained_star.Value, stage.gained_money.Value, OnResPlayEndForStoryMode);
	}

	private void OnResPlayEndForStoryMode(bool is_success, int error_code, string response_data)
	{
		// Input comes back before the reply is parsed, so both the failure and the success path
		// leave it on.
		InputManager.Instance.Activate(true);
		NetCommon.ResPlayEndForStoryMode res = ReadRes(new NetCommon.ResPlayEndForStoryMode(), is_success, error_code, response_data) as NetCommon.ResPlayEndForStoryMode;
		if (res == null)
		{
			// On failure no popup opens, and the map returns to WaitInput with the account
			// unchanged.
			ChangeStep(PlayStep.WaitInput);
			return;
		}

		AccountManager account = AccountManager.Instance;
		Defines.MainPlayerInfo player = account.MainPlayer;
		player.stamina.Value = res.Stamina;
		player.UpdateRefreshTime(res.RefreshRemainTime);
		player.money.Value = res.GainMoney;
		player.total_gained_star.Value = res.TotalGainStar;
		account.SetCash(res.Cash);
		account.SetSocialPoint(res.SocialPoint);
		account.UpdateInventory(res.UserInventory);
		OutGameUI.Instance.UpdateInfos();

		Defines.SelectedStageRecordData stage = account.SelectedStage;
		int star = stage.gained_star.Value;
		// Zero stars counts as a failed play: the fail popup shows, and no score or clear info is
		// recorded.
		if (star == 0)
		{
			Popup<PanelPopupFail>(OutGameUI.PopupType.Result_Fail).Show(stage.visible_num, stage.gained_money.Value);
			return;
		}
		// This is read before UpdateStageScore, so it reflects the record from before this play; a
		// stage with no earlier stars shows as a first clear.
		bool is_first = account.GetGainedStar(stage.stage_id, false) <= 0;
		// This is true when the played stage was the player's target stage; the NextStage step
		// then moves the main player on.
		mIsProceed = stage.stage_id == account.TargetStageID;
		account.UpdateStageScore(stage.stage_id, star, stage.gained_money.Value);
		account.UpdateStageClearInfo(stage.stage_id);
		Popup<OutGameUI.PanelPopupSuccess>(OutGameUI.PopupType.Result_Success).Show(stage.visible_num, star, stage.gained_money.Value, is_first, mIsProceed);
	}

	#endregion
}
