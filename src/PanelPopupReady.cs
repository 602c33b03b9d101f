/*
 * Shows the pre-game popup for a stage. ShowStage fills in the stage number, the earned stars and
 * up to three goal rows from the level data, activates item selection, and plays the popup. Play
 * in proxy mode registers the items and starts the proxy game straight away. Otherwise GameStart
 * looks for a help-play reply for the selected stage and asks for confirmation first if one
 * exists. ContinueStart then checks stamina before registering the items and starting the game.
 */
using System.Collections.Generic;
using UnityEngine;

public class PanelPopupReady : UIPopupDropAniPanel
{
    [SerializeField] private GameObject[] objGainedStar;
    [SerializeField] private UILabel labelStage;
    [SerializeField] private GoalItem[] goals;
    [SerializeField] private UIGridSort gridSort;
	[SerializeField] private GameObject btnPlay;
	[SerializeField] private GameObject btnExit;
	[SerializeField] private PrepareItems prepareItems;

	/// <summary>
	/// Passed to ProcessStartGame; it is set from outside through setIsNormalStage.
	/// </summary>
	private bool mIsNormalMode; 
	private const string ICON_MONEY = "window_game_start_condition_money_icon";
    private const string ICON_BLUE_MASS = "window_game_start_condition_cell_icon";

	public void setIsNormalStage(bool bNormarl)
	{
		mIsNormalMode = bNormarl;
	}

	private void Awake()
	{
		mLayerValue = 1 << 0;
		UIEventListener.Get(btnPlay).onClick = OnClick;
		UIEventListener.Get(btnExit).onClick = OnClick;
	}

	protected override void OnIn(bool isFirstCall)
	{
		base.OnIn(isFirstCall);
		OutGameUI.Instance.Slide(OutGameUI.SlideType.Ready);
	}

	protected override void OnOut()
	{
		base.OnOut();
	}

	public void ShowStage(int stage_num, int gained_star, bool is_continuous_show)
	{
		labelStage.text = string.Format(Localization.Localize("Stage_Number"), stage_num);

		// Shows the first gained_star stars, so 2 turns on indexes 0 and 1 only.
		for (int i = 0, iLength = objGainedStar.Length; i < iLength; ++i)
		{
			objGainedStar[i].SetActive(i < gained_star);
		}

		// Level data is zero-based, so stage 5 reads index 4.
		StageJsonData levelInfo = InfoManager.Instance.GetLevelData(stage_num - 1);
		if (levelInfo != null)
		{
			string targetScore = GlobalData.GetMoneyString(levelInfo.targetScore);
			string clearCondition = string.Empty;
			// Turn-limited stages show the turn count, and the others show the total seconds.
			if (levelInfo.clear_type == StageJsonData.ClearType.Turn)
			{
				clearCondition = string.Format(Localization.Localize("Outgame_Goal_Text_Turn"), levelInfo.turnNum, targetScore);
			}
			else
			{
				clearCondition = string.Format(Localization.Localize("Outgame_Goal_Text_Time"), levelInfo.totalSecond, targetScore);
			}

			bool haveRollData = false;
			// The tile goal is shown if any rollData entry is nonzero.
			for (int i = 0, iLength = levelInfo.rollData.Length; i < iLength; ++i)
			{
				if (levelInfo.rollData[i] != 0)
				{
					haveRollData = true;
					break;
				}
			}

			// Goals fill the slots in order: money, then tiles, then target. If the tiles are
			// absent and a target exists, the target takes slot 1 and slot 2 is cleared, so goals
			// needs three entries when all three apply.
			int iGoalIndex = 0;
			goals[iGoalIndex++].Activate(ICON_MONEY, clearCondition);
			if (haveRollData)
			{
				goals[iGoalIndex++].Activate(ICON_BLUE_MASS, Localization.Localize("Outgame_Goal_Text_Tiles"));
			}
			if (levelInfo.codData != null && levelInfo.codData.Length > 0)
			{
				goals[iGoalIndex++].Activate("clearTarget_icon4", Localization.Localize("Outgame_Goal_Text_Target"));
			}

			for (int i = iGoalIndex, iLength = goals.Length; i < iLength; ++i)
			{
				goals[i].Clear();
			}

			gridSort.Reposition();
		}

		// Activates item selection; the callback only plays a check sound.
		prepareItems.Activate(delegate(int item_id) { AudioResources.Instance.Play(Defines.SEType.CheckButton); }, false);
		AreaManager.Instance.StepEnd(9);
		// A continuous show uses Play, and a fresh show uses PlayPopup.
		if (!is_continuous_show)
		{
			UIPopupPanelManager.PlayPopup(this);
		}
		else
		{
			UIPopupPanelManager.Play(this);
		}
	}

	public void Close()
	{
		Out();
	}

	private void OnClick(GameObject clicked)
	{
		// Any click clears the ready-panel loading flag.
		AreaManager.Instance.IsLoadingReadyPanel = false;
		if (clicked == btnExit)
		{
            // Closing also ends proxy-play mode.
            AreaManager.Instance.IsProxyPlay = false;
            Close();
			OutGameUI.Instance.Slide(OutGameUI.SlideType.ReadyEnd);
		}
		else if (clicked == btnPlay)
		{
            // Proxy play skips the help-message and stamina checks.
            if (AreaManager.Instance.IsProxyPlay)
            {
                prepareItems.RegisterSelectedItems();
                AreaManager.Instance.ProcessStartProxyPlayGame(AreaManager.Instance.targetFriendUID, AreaManager.Instance.targetMessageIDForProxyPlay);
            }
            else {
                GameStart();
            }
		}
	}

	/// <summary>
	/// Looks for ResponseHelpStoryModeStage messages whose item_id matches the selected stage id.
	/// If one exists, it shows a one-button notice whose callback continues through
	/// OnMsgPopupContinue to ContinueStart.
	/// </summary>
	private void GameStart()
	{
        //게임알림 리스트중에서 도움게임 받은게 있는지 확인.
        int selectedStageID = AccountManager.Instance.SelectedStage.stage_id;
        List<Defines.MessageData> aTempInfo = AccountManager.Instance.GetMessages().FindAll(x => x.event_type == PuzzleCommon.eEventType.eEventType_ResponseHelpStoryModeStage);
        bool flag = false;
        if (aTempInfo != null && aTempInfo.Count > 0)
        {
            List<Defines.MessageData> messageResult = aTempInfo.FindAll(x => x.item_id == selectedStageID);
            if (messageResult.Count > 0)
                flag = true;
        }
        if (flag)
        {
            int visibleIndex = InfoManager.Instance.GetStageVisibleIndex(AccountManager.Instance.SelectedStage.stage_id);
            PanelPopupMsg msg = GlobalUI.Instance.PopupMsg;
            msg.SetCallback(OnMsgPopupContinue);
            msg.Show(PanelPopupMsg.PopupMsgType.OneButton, string.Empty, Localization.instance.Get("Helpplay_Confirm_Mail", visibleIndex));
        }
        else
        {
            ContinueStart();
        }
    }

    private void OnMsgPopupContinue()
    {
        ContinueStart();
    }

    private void ContinueStart()
    {
        // The start is blocked only when there is no free pass and stamina is exactly 0. The
        // message's callback opens the shop with false.
        if (!AccountManager.Instance.IsHaveFreePass && AccountManager.Instance.MainPlayer.stamina.Value == 0)
        {
            PanelPopupMsg msg = GlobalUI.Instance.PopupMsg;
            msg.SetCallback(AreaManager.Instance.ProcessOpenShop, false);
            msg.Show(PanelPopupMsg.PopupMsgType.OneButton, Localization.Localize("Popup_Msg_Not_Enough_Stamina_Title"), Localization.Localize("Popup_Msg_Not_Enough_Stamina"));
            AudioResources.Instance.Play(Defines.SEType.NoHeart);
        }
        else
        {
            prepareItems.RegisterSelectedItems();
            AreaManager.Instance.ProcessStartGame(mIsNormalMode);
        }
    }

    /// <summary>
    /// Pressing Escape acts like the exit button.
    /// </summary>
    private void FixedUpdate()
	{
		if (isKeydownEscape())
		{
			OnClick(btnExit);
		}
	}
}
