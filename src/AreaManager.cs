using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The world map's controller. It lays out the selected area's stage icons with the players on
/// them, runs the map's steps (a stage's result, the icon animations that follow, the popups that
/// open one after another) and holds the actions of the map's popups (AreaManager.Process.cs).
/// </summary>
public partial class AreaManager : MonoBehaviour
{
	/// <summary>
	/// The map's steps, run through ChangeStep. Stage icons take clicks only in WaitInput.
	/// </summary>
	public enum PlayStep
	{
		None,
		WaitInput,
		Result,
		ResultAni,
		NextStage,
		ShowReady,
		MoveArea,
		TreasureChestMoving,
		InitialNotice,
		DailyScratch,
		BillionSelector,
	}

	private const float FADE_TIME = 0.5f;

	static private AreaManager instance = null;
	static public AreaManager Instance { get { return instance; } }

	/// <summary>
	/// The map's alpha while one area fades out and the next fades in.
	/// </summary>
	public static event System.Action<float> onAlphaChange = (alpha) => { };

	[SerializeField] private PlayerManager playerManager;
	[SerializeField] private OutGameInput outGameInput;
	[SerializeField] private UIPanel panelStage;
	[SerializeField] private StageIcon prefabStageIcon;
	// Icons are laid out bottom to top, alternating left and right of the centre.
	[SerializeField] private float ICON_GAP_X = 150f;
	[SerializeField] private float ICON_GAP_Y = 160f;
	[SerializeField] private float AREA_FADE_TIME = 0.3f;

	/// <summary>
	/// The camera's zoom value that shows an area at its normal size; pinching zooms out from it.
	/// </summary>
	public float ZOOM_NORMAL_VALUE = 1f;

	/// <summary>
	/// Set while a stage icon's popup opens; the popups clear it on any button.
	/// </summary>
	public bool IsLoadingReadyPanel;

	// Proxy play: a friend's stage played for them, from their help request in the mailbox.
	public bool IsProxyPlay;
	public string targetFriendUID;
	public int targetMessageIDForProxyPlay;
	public int selectedProxyStageID;
	private bool mIsProxyPlaySuccess;
	public bool IsProxyPlaySuccess { get { return mIsProxyPlaySuccess; } }

	private PlayStep mStep = PlayStep.None;
	private PlayStep mNextStep;
	private int mSelectedArea = -1;
	private int mTargetArea;
	private int mNextStageID;
	private int mResultArg;
	private int mBillionMissionID;
	private bool mIsProceed;
	private bool mIsPlayerSpread;
	private StageIcon mSelectedIcon;
	private List<StageIcon> listIcons = new List<StageIcon>();
	private Queue<StageIcon> queueIcons = new Queue<StageIcon>();

	public int SelectedArea { get { return mSelectedArea; } }
	public StageIcon GetSelectStageIcon { get { return mSelectedIcon; } }

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Entered by PhaseWorldmap: shows the player's area, or the played stage's area with its result.
	/// </summary>
	public IEnumerator Activate(bool is_returned_from_play)
	{
		// One frame lets the phase change finish (and GlobalUI.Init after the first one).
		yield return null;

		FadeProcess.Fade(false, FADE_TIME);
		OutGameUI.Instance.Initialize();
		// The area name opens the world map, whose areas MoveAreaByID jumps to.
		UIEventListener.Get(((PanelOutGameUI)OutGameUI.Instance.GetPopupPanel(OutGameUI.PopupType.MainOutGame)).areaNameUI.gameObject).onClick = OnClickAreaName;
		outGameInput.SetCallback(OnMapDragged);
		outGameInput.SetActivate(true);
		SetArea(is_returned_from_play ? AccountManager.Instance.SelectedStage.area_id : AccountManager.Instance.TargetAreaID);
		OutGameUI.Instance.Slide(OutGameUI.SlideType.StartZoom);
		OutGameUI.Instance.NextSlideStep();
		ChangeStep(is_returned_from_play ? PlayStep.Result : PlayStep.WaitInput);
	}

	public void Clear()
	{
		CancelInvoke();
		StopAllCoroutines();
		ClearArea();
		outGameInput.Clear();
		mStep = PlayStep.None;
		IsLoadingReadyPanel = false;
		mIsPlayerSpread = false;
	}

	#region step

	/// <summary>
	/// Runs step after delay seconds; a later call replaces a step still waiting.
	/// </summary>
	public void ChangeStep(PlayStep step, float delay = 0f)
	{
		mNextStep = step;
		CancelInvoke("IvkPlayStep");
		Invoke("IvkPlayStep", delay);
	}

	/// <summary>
	/// Ends a step that waits on its popup; step_define names the caller (GlobalData.NewStepDefine).
	/// </summary>
	public void StepEnd(int step_define = 0)
	{
		if (mStep == PlayStep.DailyScratch || mStep == PlayStep.BillionSelector)
			ChangeStep(PlayStep.WaitInput);
	}

	private void IvkPlayStep()
	{
		mStep = mNextStep;
		AccountManager account = AccountManager.Instance;
		Defines.SelectedStageRecordData stage = account.SelectedStage;
		switch (mStep)
		{
		case PlayStep.WaitInput:
			OutGameUI.Instance.UpdateInfos();
			ShowEventPopups();
			break;

		case PlayStep.Result:
			ShowResult();
			break;

		case PlayStep.ResultAni:
		{
			OutGameUI.Instance.NextSlideStep();
			if (IsProxyPlay)
			{
				// A friend's stage leaves the player's own map as it was.
				IsProxyPlay = false;
				ChangeStep(PlayStep.WaitInput);
				break;
			}
			// The played icon shows its stars (a lock stage its opened lock) first.
			StageIcon icon = GetStageIcon(stage.stage_id);
			mNextStageID = stage.stage_id + 1;
			ChangeStep(PlayStep.NextStage, icon != null ? icon.PlayResultAni(stage.gained_star.Value) : 0f);
			break;
		}

		case PlayStep.NextStage:
		{
			StageIcon icon = GetStageIcon(account.TargetStageID);
			float delay = 0f;
			if (mIsProceed && icon == null)
			{
				// The newly reached stage is in the next area.
				mTargetArea = InfoManager.Instance.GetStageData(account.TargetStageID).area_id;
				ChangeStep(PlayStep.MoveArea);
				break;
			}
			if (mIsProceed)
			{
				delay = icon.Play();
				playerManager.AddPlayer(account.MainPlayer, icon);
			}
			ChangeStep(mResultArg == 0 ? PlayStep.ShowReady : PlayStep.WaitInput, delay);
			break;
		}

		case PlayStep.ShowReady:
		{
			ChangeStep(PlayStep.WaitInput);
			StageIcon icon = GetStageIcon(mNextStageID);
			if (icon != null && icon.IsActivated)
				SelectStage(icon);
			break;
		}

		case PlayStep.MoveArea:
			StartCoroutine(MoveAreaProcess());
			break;

		case PlayStep.TreasureChestMoving:
			playerManager.ChestClear();
			SetTreasure();
			ChangeStep(PlayStep.WaitInput);
			break;

		case PlayStep.InitialNotice:
			// The notice's OnDisable returns the map to WaitInput.
			Popup<PanelPopupNotice>(OutGameUI.PopupType.Notice).Show();
			break;

		case PlayStep.DailyScratch:
			ProcessDailyScratch();
			break;

		case PlayStep.BillionSelector:
			ProcessBillionSelector();
			break;
		}
	}

	/// <summary>
	/// Shows the played stage's result popup; its buttons lead to ExeResultProcess.
	/// </summary>
	private void ShowResult()
	{
		if (AccountManager.Instance.SelectedStage.is_billion_mode)
			ProcessPlayEndForBillion();
		else if (IsProxyPlay)
			ProcessProxyPlayEnd();
		else
			ProcessPlayEnd();
	}

	/// <summary>
	/// Goes on after a result popup: layer_value is the popup's (an OutGameUI.PopupType), arg its
	/// button, 0 for next or retry and 1 for exit. The step runs after the popup's own slide starts.
	/// </summary>
	public void ExeResultProcess(int layer_value, int arg)
	{
		switch ((OutGameUI.PopupType)layer_value)
		{
		case OutGameUI.PopupType.Result_Success:
			mResultArg = arg;
			if (!ShowBoast())
				ChangeStep(PlayStep.ResultAni);
			break;

		case OutGameUI.PopupType.Boast:
			ChangeStep(arg == 0 ? PlayStep.ResultAni : PlayStep.WaitInput);
			break;

		case OutGameUI.PopupType.Result_Fail:
			mNextStageID = AccountManager.Instance.SelectedStage.stage_id;
			ChangeStep(arg == 0 ? PlayStep.ShowReady : PlayStep.WaitInput);
			break;

		case OutGameUI.PopupType.Billion_Result_Success:
		case OutGameUI.PopupType.Billion_Result_Fail:
			ChangeStep(arg == 0 ? PlayStep.BillionSelector : PlayStep.WaitInput);
			break;
		}
	}

	/// <summary>
	/// After an unlock the lock stage counts as cleared, and the player goes on past it.
	/// </summary>
	public void SetClearUnlockSteps()
	{
		SetClearSteps(mSelectedIcon.StageID, 1);
	}

	// A stage cleared off the play (an unlock, a friend's help) shows its stars.
	private void SetClearSteps(int stage_id, int star)
	{
		AccountManager account = AccountManager.Instance;
		Defines.SelectedStageRecordData stage = account.SelectedStage;
		stage.Clear();
		stage.stage_id = stage_id;
		stage.gained_star.Value = star;
		account.UpdateStageScore(stage.stage_id, star, 0);
		mIsProceed = stage.stage_id == account.TargetStageID;
		account.UpdateStageClearInfo(stage.stage_id);
		mResultArg = 1;
		ChangeStep(PlayStep.ResultAni);
	}

	#endregion

	#region area

	/// <summary>
	/// Moves to the area before or after the selected one; is_forced moves even while a step runs.
	/// </summary>
	public void MoveArea(bool is_forced, bool is_prev)
	{
		if (is_forced || mStep == PlayStep.WaitInput)
			StartMoveArea(mSelectedArea + (is_prev ? -1 : 1));
	}

	private void OnClickAreaName(GameObject clicked)
	{
		if (mStep == PlayStep.WaitInput && !UIPopupLayerPanel.IsPopupActivated)
			Popup<PanelPopupWorldMap>(OutGameUI.PopupType.WorldMap).Show();
	}

	public void MoveAreaByID(int area_id)
	{
		Popup<PanelPopupWorldMap>(OutGameUI.PopupType.WorldMap).Close();
		StartMoveArea(area_id);
	}

	private void StartMoveArea(int area_id)
	{
		if (area_id == mSelectedArea || area_id < InfoManager.Instance.GetConfigIntValue("MIN_AREA_ID") || area_id > InfoManager.Instance.GetConfigIntValue("MAX_AREA_ID"))
			return;

		mTargetArea = area_id;
		ChangeStep(PlayStep.MoveArea);
	}

	private IEnumerator MoveAreaProcess()
	{
		OutGameUI.Instance.Slide(OutGameUI.SlideType.MoveArea_Start);
		for (float alpha = 1f; alpha > 0f; alpha -= Time.deltaTime / AREA_FADE_TIME)
		{
			SetAlpha(alpha);
			yield return null;
		}

		SetArea(mTargetArea);
		for (float alpha = 0f; alpha < 1f; alpha += Time.deltaTime / AREA_FADE_TIME)
		{
			SetAlpha(alpha);
			yield return null;
		}

		SetAlpha(1f);
		OutGameUI.Instance.Slide(OutGameUI.SlideType.MoveArea_End);
		OutGameUI.Instance.NextSlideStep();
		ChangeStep(PlayStep.WaitInput);
	}

	private void SetAlpha(float alpha)
	{
		panelStage.alpha = alpha;
		onAlphaChange(alpha);
	}

	/// <summary>
	/// Lays out the area's stage icons, the main player on the stage to play next, the friends on
	/// theirs, and the scratch chest.
	/// </summary>
	private void SetArea(int area_id)
	{
		ClearArea();
		mSelectedArea = area_id;
		playerManager.Init();

		AccountManager account = AccountManager.Instance;
		List<StageData> stages = InfoManager.Instance.GetStages(area_id);
		for (int i = 0, max = stages.Count; i < max; ++i)
		{
			StageIcon icon = queueIcons.Count > 0 ? queueIcons.Dequeue() : CreateIcon();
			icon.gameObject.SetActive(true);
			icon.Activate(new Vector3((i % 2 * 2 - 1) * ICON_GAP_X, (i - (max - 1) * 0.5f) * ICON_GAP_Y, 0f), stages[i].id, account.GetGainedStar(stages[i].id, true));
			listIcons.Add(icon);
		}

		StageIcon target = GetStageIcon(account.TargetStageID);
		if (target != null)
			playerManager.AddPlayer(account.MainPlayer, target);

		// A friend stands on the stage after their last cleared one.
		int max_stage = InfoManager.Instance.GetMaxStages(false);
		List<Defines.PlayerInfo> friends = account.GetFriendsInArea(area_id);
		for (int i = 0, max = friends.Count; i < max; ++i)
		{
			StageIcon icon = GetStageIcon(Mathf.Min(max_stage, friends[i].prevStageNum.Value + 1));
			if (icon != null)
				playerManager.AddPlayer(friends[i], icon);
		}

		SetTreasure();
		OutGameUI.Instance.UpdateAreaData(area_id);
		outGameInput.UpdateAreaInfo(area_id);
	}

	private void SetTreasure()
	{
		AccountManager account = AccountManager.Instance;
		if (account.IsEvnetScratchArea(mSelectedArea))
			playerManager.AddTreasure(GetStageIcon(account.MainPlayer.event_ScrachStage), true);
	}

	private void ClearArea()
	{
		playerManager.Clear();
		for (int i = 0, max = listIcons.Count; i < max; ++i)
		{
			listIcons[i].Clear();
			listIcons[i].gameObject.SetActive(false);
			queueIcons.Enqueue(listIcons[i]);
		}
		listIcons.Clear();
	}

	private StageIcon CreateIcon()
	{
		StageIcon icon = NGUITools.AddChild(panelStage.gameObject, prefabStageIcon.gameObject).GetComponent<StageIcon>();
		UIEventListener.Get(icon.gameObject).onClick = OnClickStageIcon;
		return icon;
	}

	private StageIcon GetStageIcon(int stage_id)
	{
		return listIcons.Find(r => r.StageID == stage_id);
	}

	/// <summary>
	/// A friend group on the map has spread out; the next drag or icon click folds it back.
	/// </summary>
	public void SetPlayerSpread()
	{
		mIsPlayerSpread = true;
	}

	private void OnMapDragged()
	{
		if (mIsPlayerSpread)
		{
			mIsPlayerSpread = false;
			playerManager.Rollback();
		}
	}

	#endregion

	#region stage

	private void OnClickStageIcon(GameObject clicked)
	{
		if (mIsPlayerSpread)
		{
			OnMapDragged();
			return;
		}

		StageIcon icon = clicked.GetComponent<StageIcon>();
		if (IsLoadingReadyPanel || mStep != PlayStep.WaitInput || UIPopupLayerPanel.IsPopupActivated || !icon.IsActivated)
			return;

		SelectStage(icon);
	}

	/// <summary>
	/// A reached stage opens its ready popup; a lock stage still closed opens the unlock popup.
	/// </summary>
	private void SelectStage(StageIcon icon)
	{
		mSelectedIcon = icon;
		int gained_star = AccountManager.Instance.GetGainedStar(icon.StageID, false);
		if (!icon.IsLockStage)
		{
			ShowReady(icon.StageID, Mathf.Max(gained_star, 0));
		}
		else if (gained_star <= 0)
		{
			ProcessUnlock();
		}
	}

	private void ShowReady(int stage_id, int gained_star)
	{
		IsLoadingReadyPanel = true;
		Defines.SelectedStageRecordData stage = AccountManager.Instance.SelectedStage;
		stage.Clear();
		stage.stage_id = stage_id;
		stage.visible_num = InfoManager.Instance.GetStageVisibleIndex(stage_id);
		stage.area_id = InfoManager.Instance.GetStageData(stage_id).area_id;

		OutGameUI.Instance.UpdateSelectedStage(stage_id);
		PanelPopupReady ready = Popup<PanelPopupReady>(OutGameUI.PopupType.Ready);
		ready.setIsNormalStage(true);
		ready.ShowStage(stage.visible_num, gained_star, false);
		OutGameUI.Instance.ShowReadyRanking(0);
	}

	#endregion

	#region shortcut

	public void OnClickShortcutMenu(ShortcutMenu.Type type)
	{
		switch (type)
		{
		case ShortcutMenu.Type.Notice:
			ChangeStep(PlayStep.InitialNotice);
			break;
		case ShortcutMenu.Type.Ranking:
			ProcessRanking(true);
			break;
		case ShortcutMenu.Type.Invite:
			Popup<PanelPopupInvite>(OutGameUI.PopupType.Invite).Show();
			break;
		case ShortcutMenu.Type.Mail:
			ProcessOpenMessages();
			break;
		case ShortcutMenu.Type.Config:
			Popup<PanelPopupOption>(OutGameUI.PopupType.Option).Show();
			break;
		case ShortcutMenu.Type.BillionStage:
			ChangeStep(PlayStep.BillionSelector);
			break;
		}
	}

	private static T Popup<T>(OutGameUI.PopupType type) where T : UIPopupPanel
	{
		return OutGameUI.Instance.GetPopupPanel(type) as T;
	}

	#endregion
}
