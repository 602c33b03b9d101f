/*
 * Runs one puzzle stage as a step state machine. MakeStage builds the board and sets the turn or
 * time budget, then StartGame resets per-play state and triggers the opening object drop.
 * ChangeStep schedules IvkUpdateStep through Unity's Invoke, which enters a step and starts its
 * work. When that work reports back through OnStepEnd, the current step picks the next one. Update
 * runs the clock and can force GameResult on timeout. Server replies for continues, purchases and
 * item use resume the flow only when the returned seed differs from the stored one.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using PanelPopupTutorial = OutGameUI.PanelPopupTutorial;

/// <summary>
/// Singleton MonoBehaviour; Awake must run before MakeStage and StartGame, since it sizes the pools
/// and records the board's resting height that MakeStage offsets from.
/// </summary>
public class StageManager : MonoBehaviour {
    /// <summary>
    /// Steps of the stage flow. None (-1) is the state after InitValues, so the first OnStepEnd
    /// after StartGame lands in its case. Bonus steps with an _End partner form loops that
    /// alternate until the start side finds no work.
    /// </summary>
    public enum PlayStep {
        None = -1,
        ApplyChargedItem,
        CheckNeedShuffle,
        ShuffleStart,
        Shuffle,
        ShuffleEnd,
        WaitInput,
        CheckInputResult,
        CheckUpgradedCoinEvent,
        CheckShutter,
        CheckCoinDrops,
        ResultProcess,
        GameResult,
        BonusReady,
        BonusStep1,
        BonusStep1_End,
        BonusStep2,
        BonusStep2_End,
        BonusStep3,
        BonusStep3_End,
        Stage_End,
        WaitItemInput,
        InputItemStart,
        InputItemEvent,
        InputItemEnd,
        TutorialStart,
        TutorialInputCheck,
        TutorialEnd,
    }
    /// <summary>
    /// Outcome computed by GetCompleteState: Processing keeps play going, Fail and Succeed end it.
    /// </summary>
    private enum CompleteState {
        Processing,
        Fail,
        Succeed
    }

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so Instance is null before the scene object wakes and
    /// after it is destroyed.
    /// </summary>
    private static StageManager instance = null;
    public static StageManager Instance { get { return instance; } }

    /// <summary>
    /// Seconds to wait before Stage_End once the bonus phase runs out of work; editable in the
    /// inspector, one second by default.
    /// </summary>
    [SerializeField]
    private float STAGE_END_DELAY = 1f;
    /// <summary>
    /// Seconds of remaining time, or in billion mode seconds before totalSecond, at which the
    /// looping timer sound begins.
    /// </summary>
    private const float TIMER_PLAY_START_TIME = 10f;

    [SerializeField]
    private FieldManager field_manager;
    [SerializeField]
    private ObjectManager object_manager;
    [SerializeField]
    private InGameInput input_manager;

    /// <summary>
    /// Root transform of the board; MakeStage lowers and scales it to fit larger grids.
    /// </summary>
    [SerializeField]
    private Transform transField;

    /// <summary>
    /// Board's local Y captured once in Awake, used as the base so repeated MakeStage calls do not
    /// stack their offsets.
    /// </summary>
    private float mDefaultPosY;

    /// <summary>
    /// Clear rule of the loaded stage, set in MakeStage: Step stages count turns in mGameStep, Time
    /// stages count seconds.
    /// </summary>
    [HideInInspector]
    public static StageJsonData.ClearType Complete_Type;
    /// <summary>
    /// When true, GetCompleteState reports Fail whatever the score; reset by ClearValues and by
    /// SetGameContinuePlay.
    /// </summary>
    public static bool IsBombExplosion;
    public static bool IsKeyActivated = false;
    /// <summary>
    /// True during StartGame's opening drop and during the bonus phase; the None case of OnStepEnd
    /// clears it after the opening drop.
    /// </summary>
    public static bool IsBonusMode = false;

    public static bool _isCheatClear = false;
    /// <summary>
    /// If set when WaitInput is entered, its onClickButton is invoked once and the reference is
    /// dropped.
    /// </summary>
    public static InGameItem _TutorialItemUse = null;

    /// <summary>
    /// Each event starts with an empty delegate so it can be raised with no subscribers. onTurnEnd
    /// fires once per finished normal turn, onTurnExpand after a continue, onStageEnd at Stage_End.
    /// </summary>
    public static event Action onTurnEnd = delegate { };
    public static event Action onTurnExpand = delegate { };
    public static event Action onStageEnd = delegate { };
    // step
    private float mPlayStartTime;
    /// <summary>
    /// mStageStep is the step last entered by IvkUpdateStep and drives OnStepEnd; mTargetStep is
    /// what the next pending IvkUpdateStep will enter, read when the invoke fires rather than when
    /// it was scheduled.
    /// </summary>
    private PlayStep mStageStep = PlayStep.None;
    private PlayStep mTargetStep = PlayStep.None;
    // continue play
    private byte mContinueCount;
    // score
    private XORValue mSelectedCoinCount = XORValue.Encrypt();
    /// <summary>
    /// Per-turn score bookkeeping read and written through Value: mSelectedMoney is the money
    /// credited right after the selected pieces fired, mStageMoney the running stage total.
    /// </summary>
    private XORValue mSelectedMoney = XORValue.Encrypt();
    private XORValue mStageMoney = XORValue.Encrypt();
    // time
    private float mGameTime;
    /// <summary>
    /// Remaining turns in Step stages; in Time stages whole seconds, remaining or, in billion mode,
    /// elapsed. mGameTime holds the fractional clock behind it.
    /// </summary>
    private XORValue mGameStep = XORValue.Encrypt();
    /// <summary>
    /// Billion mode counts time upward toward totalSecond instead of down to zero, and skips
    /// BonusStep3.
    /// </summary>
    private bool mIsBillionMode;
    // powerup item
    private XORValue mActivatedItemInput = XORValue.Encrypt();
    /// <summary>
    /// Argument sent with the active item; mActivatedItemInput holds the item id, 0 when none, and
    /// a nonzero id pauses the clock in Update.
    /// </summary>
    private XORValue mItemInputArgument = XORValue.Encrypt();
    /// <summary>
    /// Gates the clock in Update; turned on only once start items and tutorial are done, and off at
    /// result or timeout.
    /// </summary>
    private bool mIsActivatedTimeCheck = false;
    /// <summary>
    /// Set when the player quits from the config popup; forces Fail and marks the play as not
    /// completed.
    /// </summary>
    private bool mSetAbort = false;
    /// <summary>
    /// Tile chosen for the current item; while null, Escape or SetCancelItemInput can still back
    /// out of item selection.
    /// </summary>
    private Tile mItemTargetTile = null;
    /// <summary>
    /// Handle of the looping timer sound, kept while the warning loop runs, including while it is
    /// paused.
    /// </summary>
    private AudioSource mTimerAudio;

    void Awake()
    {
        instance = this;

        // initialize initial position
        mDefaultPosY = transField.localPosition.y;

        // initialize field pieces pool
        int horizontal_count = 10;
        // Pools are sized for a 10 by 10 maximum grid: 100 field pieces, 110 objects for one extra
        // row, and 50 input slots for half the cells.
        int vertical_count = 10;
        int map_count = horizontal_count * vertical_count;
        field_manager.Initialize(map_count);

        // initialize field object pool
        object_manager.Initialize(horizontal_count * (vertical_count + 1));

        input_manager.Initialize(map_count / 2);

        // The goal manager gets the mass counter and the UI goal updater as callbacks, so
        // field_manager and InGameUI must already be usable here.
        StageGoalManager.Instance.Initialize(field_manager.GetMassCount, InGameUI.Instance.UpdateGameGoal);
        TutorialManager.Instance.Initialize(field_manager, object_manager, InGameUI.Instance.GetPopupPanel(InGameUI.PopupType.Tutorial) as PanelPopupTutorial);

        // Zeroes the shared per-turn money counters before any stage is built.
        ResetMoney();
    }

    void OnDestroy()
    {
        instance = null;
    }

    public PlayStep GetCurrentState()
    {
        return mStageStep;
    }

    void Update()
    {
        // During item selection with no tile picked yet, Escape ends WaitItemInput, whose
        // OnStepEnd case clears the item and returns to WaitInput.
        if (mStageStep == PlayStep.WaitItemInput && mItemTargetTile == null && Input.GetKeyDown(KeyCode.Escape))
        {
            OnStepEnd();
            return;
        }

        if (false == mIsActivatedTimeCheck) return;
        // The clock freezes while an item is in use or any popup or global UI is open; pausing the
        // audio here lets the check below resume it with Play later.
        if (mActivatedItemInput.Value != 0 || UIPopupLayerPanel.IsPopupActivated || GlobalUI.Instance.IsActivated())
        {
            if (mTimerAudio != null) mTimerAudio.Pause();
            return;
        }

        bool is_doing_timer = false;
        // Normal countdown: mGameStep mirrors the truncated seconds, e.g. 9.7 s left reads as 9.
        if (false == mIsBillionMode)
        {
            mGameTime -= Time.deltaTime;

            mGameStep.Value = (int)mGameTime;
            if (mGameTime <= 0)
            {
                mGameStep.Value = 0;
                mGameTime = 0;
                mIsActivatedTimeCheck = false;
                InGameUI.Instance.UpdateGameStep(0);

                // Timeout forces GameResult only while the player could act; if a turn is already
                // resolving, the flow reaches the result through GetCompleteState, which sees
                // mGameStep at 0.
                if (input_manager.IsActivated)
                {
                    input_manager.Clear();
                    ChangeStep(PlayStep.GameResult, 0);
                }
            }
            else
            {
                InGameUI.Instance.UpdateGameStep(mGameTime);
            }

            // Warning window for a countdown: the last ten seconds.
            if (mGameTime <= TIMER_PLAY_START_TIME)
            {
                is_doing_timer = true;
            }
        }
        else
        {
            // Billion mode: time runs up, and reaching totalSecond ends play the same way as a
            // countdown hitting zero.
            mGameTime += Time.deltaTime;

            mGameStep.Value = (int)mGameTime;
            InGameUI.Instance.UpdateGameStep(mGameTime);

            if (mGameStep.Value >= StageGoalManager.Instance.ActivatedLevelData.totalSecond)
            {
                mGameStep.Value = StageGoalManager.Instance.ActivatedLevelData.totalSecond;
                mIsActivatedTimeCheck = false;

                if (input_manager.IsActivated)
                {
                    input_manager.Clear();
                    ChangeStep(PlayStep.GameResult, 0);
                }
            }
            else if (mGameStep.Value >= StageGoalManager.Instance.ActivatedLevelData.totalSecond - TIMER_PLAY_START_TIME)
            {
                // Billion warning window, e.g. with totalSecond 60 the sound starts once 50 whole
                // seconds have passed.
                is_doing_timer = true;
            }
        }

        // play sound for timer
        if (mTimerAudio)
        {
            // A handle that exists but is not playing was paused above, so it resumes; a playing
            // loop outside the warning window is stopped and released.
            if (false == mTimerAudio.isPlaying)
            {
                mTimerAudio.Play();
            }
            else if (false == is_doing_timer)
            {
                AudioResources.Instance.StopLoop(mTimerAudio);
                mTimerAudio = null;
            }
        }
        else if (is_doing_timer)
        {
            // Starts the loop on the first frame inside the warning window.
            mTimerAudio = AudioResources.Instance.PlayLoop(Defines.SEType.Timer);
        }
    }

    /// <summary>
    /// Builds the board and sets the budget; returns false only for null data. Must precede
    /// StartGame, because InitValues leaves mGameStep and mGameTime as set here.
    /// </summary>
    public bool MakeStage(StageJsonData stage_data, bool isExtraMode)
    {
        if (stage_data == null)
        {
            return false;
        }

        // Extra mode plays the stage's extraLevelVo; otherwise the stage itself serves as the
        // level data.
        LevelJsonData level_data = isExtraMode ? stage_data.extraLevelVo : stage_data;
        StageGoalManager.Instance.SetData(level_data);
        Complete_Type = stage_data.clear_type;
        // make bg
        float diff_height = field_manager.MakeFields(level_data, stage_data.horizontalNum, stage_data.verticalNum);
        // MakeFields returns how far to lower the board for this grid; the offset starts from the
        // height stored in Awake.
        transField.localPosition = new Vector3(0, mDefaultPosY - diff_height, 0);

        // Grids larger than 7 shrink by 0.11 per extra row or column, using the tighter axis. For
        // 9 wide and 10 tall: horizontal 1 - 2*0.11 = 0.78, vertical 1 - 3*0.11 = 0.67, so scale
        // 0.67, which piece colliders also use.
        float gab_vertical = 1f - (Mathf.Max(0, stage_data.verticalNum - 7)) * 0.11f;
        float gab_horizontal = 1f - (Mathf.Max(0, stage_data.horizontalNum - 7)) * 0.11f;
        float gab = Mathf.Min(gab_horizontal, gab_vertical);
        transField.localScale = new Vector3(gab, gab, 1f);
        Piece.ColliderRadiusRate = gab;

        // make pieces
        object_manager.MakeFieldPieces(level_data, Mathf.Max(stage_data.verticalNum, stage_data.horizontalNum));
        // Billion mode comes from the selected stage record, not from stage_data.
        mIsBillionMode = AccountManager.Instance.SelectedStage.is_billion_mode;

        // for tutorial
        if (false == isExtraMode && false == mIsBillionMode && AccountManager.Instance.GetMyRecordData(AccountManager.Instance.SelectedStage.stage_id) == null)
        {
            // A tutorial loads only on a first play, with no record, of a normal non-billion
            // stage, and never for level 6.
            if (stage_data.level != 6)
                TutorialManager.Instance.LoadData(stage_data.level, stage_data.horizontalNum, stage_data.verticalNum, this.transField.localPosition.y);
        }

        // Step stages start with turnNum turns; Time stages with totalSecond seconds, or with zero
        // in billion mode where the clock counts up.
        if (Complete_Type == StageJsonData.ClearType.Step)
        {
            mGameStep.Value = level_data.turnNum;
        }
        else
        {
            if (false == mIsBillionMode)
            {
                mGameStep.Value = level_data.totalSecond;
                mGameTime = mGameStep.Value;
            }
            else
            {
                mGameStep.Value = 0;
                mGameTime = 0;
            }
        }

        // The shutter limit stays 0 unless the board holds a shutter enemy; the UI receives it
        // either way.
        int shutter_limit_score = 0;
        if (object_manager.IsExistEnemies(Defines.PieceType.SHUTTER_MODE))
        {
            shutter_limit_score = stage_data.shutterScore;
            EventManager.Instance.RegisterShutterEvent(shutter_limit_score);
        }

        // UI에 게임정보 세팅
        InGameUI.Instance.SetStageData(mGameStep.Value, level_data.targetScore, shutter_limit_score, Complete_Type == StageJsonData.ClearType.Time, level_data.codData, level_data.colorNum);

        return true;
    }

    /// <summary>
    /// Resets play state and starts the opening object drop with IsBonusMode set; mStageStep is
    /// None, so the next OnStepEnd clears bonus mode and begins the tutorial or item flow.
    /// </summary>
    public void StartGame()
    {
        InitValues();
        IsBonusMode = true;

        object_manager.CheckObjectDrop();
    }

    /// <summary>
    /// Resets per-play flags and step state and blocks board input. It leaves mGameStep, mGameTime
    /// and mIsBillionMode alone, so the budget set by MakeStage survives StartGame.
    /// </summary>
    private void InitValues()
    {
        ClearValues();

        InGameUI.Instance.EnableInputBlock(true);
        input_manager.Clear();

        mStageStep = mTargetStep = PlayStep.None;
        mActivatedItemInput.Value = 0;
        mItemInputArgument.Value = 0;
        mItemTargetTile = null;
        mSetAbort = false;
        mIsActivatedTimeCheck = false;
        mStageMoney.Value = 0;
        mPlayStartTime = 0f;
        mContinueCount = 0;
    }

    /// <summary>
    /// Tears the stage down: stops the timer loop, clears every manager, zeroes the budget and
    /// cancels any pending IvkUpdateStep so no step fires afterwards.
    /// </summary>
    public void Clear()
    {
        if (mTimerAudio != null)
        {
            AudioResources.Instance.StopLoop(mTimerAudio);
            mTimerAudio = null;
        }

        InitValues();

        field_manager.Clear();
        object_manager.Clear();
        StageGoalManager.Instance.Clear();
        EventManager.Instance.Clear();
        EffectManager.Instance.Clear();
        TutorialManager.Instance.Clear();
        mGameStep.Value = 0;
        mGameTime = 0.0f;
        mIsBillionMode = false;
        CancelInvoke("IvkUpdateStep");

        AccountManager.Instance.EasyMode = false;
        PhaseManager.Instance.BGMMute(false);
    }

    /// <summary>
    /// Schedules entry into targetstep after delay seconds. Only one target is stored, so two
    /// pending invokes both enter whichever target was set last.
    /// </summary>
    public void ChangeStep(PlayStep targetstep, float delay)
    {
        mTargetStep = targetstep;
        Invoke("IvkUpdateStep", delay);
    }

    /// <summary>
    /// Start items picked before play go through ApplyChargedItem first; without them a Time stage
    /// starts its clock at once and play moves to the shuffle check.
    /// </summary>
    private void CheckOutgameItem()
    {
        if (AccountManager.Instance.GetSelectedStartItems().Count > 0)
        {
            ChangeStep(PlayStep.ApplyChargedItem, 0);
        }
        else
        {
            if (Complete_Type == StageJsonData.ClearType.Time)
                mIsActivatedTimeCheck = true;
            ChangeStep(PlayStep.CheckNeedShuffle, 0);
        }
    }
    /// <summary>
    /// While ProceedNext reports another tutorial step, TutorialStart runs it; when it returns
    /// false the tutorial ends.
    /// </summary>
    private void CheckTutorialState()
    {
        bool result = TutorialManager.Instance.ProceedNext();
        if (result == false)
        {
            ChangeStep(PlayStep.TutorialEnd, 0f);
        }
        else
        {
            ChangeStep(PlayStep.TutorialStart, 0);
        }
    }

    /// <summary>
    /// Called when the current step's work finishes; picks the next step from mStageStep.
    /// CheckNeedShuffle, TutorialStart, BonusReady and Stage_End have no case, so a call during
    /// them does nothing.
    /// </summary>
    public void OnStepEnd()
    {
        switch (mStageStep)
        {
        case PlayStep.None:
            IsBonusMode = false;
            // Reached after StartGame's opening drop; the bonus mode used for that drop ends here.
            if (TutorialManager.Instance.ActivatedTutorial != null) ChangeStep(PlayStep.TutorialStart, 0);
            else CheckOutgameItem();
            break;
        case PlayStep.TutorialInputCheck: CheckTutorialState(); break;
        case PlayStep.TutorialEnd:
        {
            TutorialManager.Instance.Clear();
            CheckOutgameItem();
            break;
        }
        // Charged items were applied on entry; they are consumed here and only then does a Time
        // stage start its clock.
        case PlayStep.ApplyChargedItem:
            AccountManager.Instance.ConsumeItems();
            if (Complete_Type == StageJsonData.ClearType.Time)
                mIsActivatedTimeCheck = true;
            ChangeStep(PlayStep.CheckNeedShuffle, 0);
            break;

        case PlayStep.ShuffleStart: ChangeStep(PlayStep.Shuffle, 0); break;
        case PlayStep.Shuffle: ChangeStep(PlayStep.ShuffleEnd, 0); break;
        case PlayStep.ShuffleEnd:
            // After a shuffle the board is checked again, since it may still need one; a decided
            // game goes to the result instead.
            if (GetCompleteState() == CompleteState.Processing)
            {
                ChangeStep(PlayStep.CheckNeedShuffle, 0);
            }
            else
            {
                ChangeStep(PlayStep.ResultProcess, 0);
            }
            break;

        // The player's selection is complete; input stays blocked until the next WaitInput.
        case PlayStep.WaitInput:
            ChangeStep(PlayStep.CheckInputResult, 0);
            InGameUI.Instance.EnableInputBlock(true);
            break;

        case PlayStep.CheckInputResult:
            // Captures the money from firing the selected pieces before chain events add more, so
            // UpdateGainedMoney can multiply just this part.
            mSelectedMoney.Value = Piece.GainedMoney.Value;

            bool is_exist_events = EventManager.Instance.IsExistEvents();
            // A short delay when events are pending before they run.
            ChangeStep(PlayStep.CheckUpgradedCoinEvent, is_exist_events ? 0.2f : 0);

            // 튜토리얼
            TutorialManager.Instance.SetInputEnd();
            break;

        case PlayStep.CheckUpgradedCoinEvent:
            // Credits the turn's money first so the shutter check sees the updated stage total.
            UpdateGainedMoney();

            // 샷터 이벤트 실행
            if (EventManager.Instance.ExecuteShutter(mStageMoney.Value))
            {
                ChangeStep(PlayStep.CheckShutter, 0);
            }
            else
            {
                ChangeStep(PlayStep.CheckCoinDrops, 0);
            }
            break;

        case PlayStep.CheckShutter:
            ChangeStep(PlayStep.CheckCoinDrops, 0);
            break;

        // Turn resolution order: key lock events first, then pending energy events polled every
        // 0.1 s by calling OnStepEnd again with the step unchanged, then an active tutorial, then
        // a one-time clock tutorial, and only then the turn ends.
        case PlayStep.CheckCoinDrops:
            // 키폭탄 효과가 있는 경우
            if (EventManager.Instance.IsExistKeyLockEvents())
            {
                EventManager.Instance.ExecuteKeyLockEvents();
            }
            else if (EventManager.Instance.IsExistEnergyEvents())
            {
                Invoke("OnStepEnd", 0.1f);
            }
            // 튜토리얼 - 폭탄 이후 부분
            else if (TutorialManager.Instance.ActivatedTutorial != null)
            {
                CheckTutorialState();
            }
            // 튜토리얼 - 시계
            else if (UnityEngine.PlayerPrefs.GetInt("Tutorial7", 0) == 1)
            {
                // Preference value 1 marks the clock tutorial as pending and writing 2 keeps it
                // from showing again; its layout comes from the stage id one below the current
                // one.
                UnityEngine.PlayerPrefs.SetInt("Tutorial7", 2);
                StageJsonData tutorial_level_data = InfoManager.Instance.GetLevelData(AccountManager.Instance.SelectedStage.stage_id - 1);
                TutorialManager.Instance.LoadData(tutorial_level_data.level, tutorial_level_data.horizontalNum, tutorial_level_data.verticalNum, this.transField.localPosition.y);

                ChangeStep(PlayStep.TutorialStart, 0);
            }
            else
            {
                // Only a normal turn end reaches here, so items used through the InputItem steps
                // never spend a turn.
                onTurnEnd();
                // 스텝 모드인 경우
                if (Complete_Type == StageJsonData.ClearType.Step)
                {
                    // A Step stage spends one turn, never below zero; e.g. 1 left becomes 0, and
                    // GetCompleteState then returns Fail unless the goals were met.
                    mGameStep.Value = Mathf.Max(mGameStep.Value - 1, 0);
                    InGameUI.Instance.UpdateGameStep(mGameStep.Value, true);
                }

                if (GetCompleteState() == CompleteState.Processing)
                {
                    ChangeStep(PlayStep.CheckNeedShuffle, 0);
                }
                else
                {
                    ChangeStep(PlayStep.ResultProcess, 0);
                }
            }
            break;

        case PlayStep.ResultProcess:
            // 게임성공/실패
            if (Complete_Type == StageJsonData.ClearType.Time)
            {
                // The clock stops and the display snaps to whole seconds.
                mIsActivatedTimeCheck = false;
                if (false == mIsBillionMode) InGameUI.Instance.UpdateGameStep((float)mGameStep.Value);
            }

            ChangeStep(PlayStep.GameResult, 0);
            break;

        case PlayStep.GameResult:
            // A play counts as completed unless the player quit from the config popup.
            AccountManager.Instance.SelectedStage.is_complete_play = !mSetAbort;

            // Only a win enters the bonus phase; a loss or a quit goes straight to Stage_End.
            if (GetCompleteState() == CompleteState.Succeed)
            {
                IsBonusMode = true;
                ChangeStep(PlayStep.BonusReady, 0);
            }
            else
            {
                ChangeStep(PlayStep.Stage_End, 0);
            }
            break;

        // Each bonus stage alternates with its _End partner: the _End entry credits money and
        // drops objects, and its OnStepEnd re-enters the stage, which repeats until no pieces
        // remain to act on.
        case PlayStep.BonusStep1: ChangeStep(PlayStep.BonusStep1_End, 0); break;
        case PlayStep.BonusStep1_End: ChangeStep(PlayStep.BonusStep1, 0); break;
        case PlayStep.BonusStep2: ChangeStep(PlayStep.BonusStep2_End, 0); break;
        case PlayStep.BonusStep2_End: ChangeStep(PlayStep.BonusStep2, 0); break;
        case PlayStep.BonusStep3: ChangeStep(PlayStep.BonusStep3_End, 0); break;
        case PlayStep.BonusStep3_End: ChangeStep(PlayStep.BonusStep3, 0); break;
        // Leaving item selection unused: clears the item and its tile highlights, returns to
        // WaitInput and closes the direction popup if it is open.
        case PlayStep.WaitItemInput:
            InGameUI.Instance.ShowItemNoti(0);

            mActivatedItemInput.Value = 0;
            mItemInputArgument.Value = 0;
            mItemTargetTile = null;
            EventManager.Instance.DisableItemEnv(field_manager.GetTileInfos());

            ChangeStep(PlayStep.WaitInput, 0);

            PanelPopupSelectDirection panel = InGameUI.Instance.GetPopupPanel(InGameUI.PopupType.ChangeDirection) as PanelPopupSelectDirection;
            if (panel.IsActivated())
            {
                panel.OutNow();
            }
            break;
        // The server accepted the item: hide the notice and run its effects.
        case PlayStep.InputItemStart:
            InGameUI.Instance.ShowItemNoti(0);

            ChangeStep(PlayStep.InputItemEvent, 0);
            break;
        // Same order as CheckCoinDrops: key locks, then energy events polled every 0.1 s, then the
        // item flow ends.
        case PlayStep.InputItemEvent:
            // 키폭탄 효과가 있는 경우
            if (EventManager.Instance.IsExistKeyLockEvents())
            {
                EventManager.Instance.ExecuteKeyLockEvents();
            }
            else if (EventManager.Instance.IsExistEnergyEvents())
            {
                Invoke("OnStepEnd", 0.1f);
            }
            else
            {
                ChangeStep(PlayStep.InputItemEnd, 0);
            }
            break;
        case PlayStep.InputItemEnd:
            // After an item the player returns straight to WaitInput, skipping the shuffle check.
            if (GetCompleteState() == CompleteState.Processing)
            {
                ChangeStep(PlayStep.WaitInput, 0);
            }
            else
            {
                ChangeStep(PlayStep.ResultProcess, 0);
            }
            break;
        }
    }

    /// <summary>
    /// Enters mTargetStep and starts its work. TutorialStart, CheckNeedShuffle, BonusReady and
    /// bonus stages without work schedule the next step themselves; the rest wait for OnStepEnd
    /// from the system they started.
    /// </summary>
    private void IvkUpdateStep()
    {
        mStageStep = mTargetStep;

        switch (mStageStep)
        {
        // PlayStep returning true means this tutorial step needs a real move, so board input
        // opens; false waits in TutorialInputCheck for OnStepEnd.
        case PlayStep.TutorialStart:
            bool result = TutorialManager.Instance.PlayStep();
            if (result == true)
                ChangeStep(PlayStep.WaitInput, 0);
            else
                ChangeStep(PlayStep.TutorialInputCheck, 0);
            break;
        case PlayStep.TutorialInputCheck: break;
        case PlayStep.TutorialEnd: TutorialManager.Instance.Close(); break;
        case PlayStep.ApplyChargedItem:
            EventManager.Instance.ExecuteChargedEvents();
            break;

        case PlayStep.CheckNeedShuffle:
            if (object_manager.IsNeedShuffle())
            {
                ChangeStep(PlayStep.ShuffleStart, 0);
            }
            else
            {
                ChangeStep(PlayStep.WaitInput, 0);
            }
            break;

        case PlayStep.ShuffleStart: InGameUI.Instance.ShowCutin(InGameUI.CutinType.Shuffle); break;
        case PlayStep.Shuffle: object_manager.ShuffleStart(); break;
        case PlayStep.ShuffleEnd: object_manager.Shuffle(); break;

        case PlayStep.WaitInput:
            // 0 means the start time is unset, so only the first WaitInput of a play records it
            // for play_time.
            if (mPlayStartTime == 0f)
            {
                mPlayStartTime = Time.time;
            }

            if (_TutorialItemUse != null)
            {
                _TutorialItemUse.onClickButton();
                _TutorialItemUse = null;
            }

            // Each player turn starts with zeroed per-turn money and cleared piece events before
            // input is unblocked.
            ResetMoney();
            EventManager.Instance.ClearPieceEvents();
            input_manager.SetActivate(true);
            InGameUI.Instance.EnableInputBlock(false);
            break;

        // Board input stays off while the item's target tiles are shown.
        case PlayStep.WaitItemInput:
            input_manager.SetActivate(false);
            EventManager.Instance.EnableItemEnv(mActivatedItemInput.Value, field_manager.GetTileInfos());
            break;

        case PlayStep.InputItemStart:
            // Clearing the item id lets Update's clock resume while the item's effects play out.
            mActivatedItemInput.Value = 0;
            mItemTargetTile = null;
            EventManager.Instance.DisableItemEnv(field_manager.GetTileInfos());
            ResetMoney();
            break;

        case PlayStep.InputItemEvent:
            mActivatedItemInput.Value = 0;
            mItemInputArgument.Value = 0;
            mItemTargetTile = null;
            EventManager.Instance.DisableItemEnv(field_manager.GetTileInfos());

            // Money from the item is credited before the shutter check, as on a normal turn.
            UpdateGainedMoney();

            // 샷터 이벤트 실행
            if (EventManager.Instance.ExecuteShutter(mStageMoney.Value))
            {
                // A triggered shutter resets the per-turn money so it is not credited again.
                ResetMoney();
            }
            else
            {
                object_manager.CheckObjectDrop();
            }
            break;

        case PlayStep.InputItemEnd:
            object_manager.CheckObjectDrop();
            break;

        // Fires the selected pieces, records how many there were, empties the input list in place
        // and finishes the step at once.
        case PlayStep.CheckInputResult:
            input_manager.SetActivate(false);

            List<Piece> selected_pieces = input_manager.SelectedList;

            object_manager.FirePieces(selected_pieces);

            // The count feeds the multiplier in UpdateGainedMoney and must be read before the list
            // is cleared.
            mSelectedCoinCount.Value = selected_pieces.Count;
            selected_pieces.Clear();

            OnStepEnd();
            break;

        case PlayStep.CheckUpgradedCoinEvent:
            // EventManager calls OnStepEnd back when the upgraded-coin events finish.
            EventManager.Instance.ExecuteEvents(OnStepEnd);
            break;

        case PlayStep.CheckCoinDrops:
            object_manager.CheckObjectDrop();
            break;

        case PlayStep.ResultProcess:
            object_manager.CheckObjectDrop();
            break;

        // Final outcome: stop the clock and its sound, mute music and show the matching cut-in.
        case PlayStep.GameResult:
            mIsActivatedTimeCheck = false;
            if (mTimerAudio != null)
            {
                AudioResources.Instance.StopLoop(mTimerAudio);
                mTimerAudio = null;
            }
            PhaseManager.Instance.BGMMute(true);

            if (GetCompleteState() == CompleteState.Fail)
            {
                if (mSetAbort == false)
                {
                    // A normal loss shows turns-up or time-up with the mass count and the missing
                    // score, e.g. target 1000 with 850 earned passes 150.
                    InGameUI.CutinType type = (Complete_Type == StageJsonData.ClearType.Step) ? InGameUI.CutinType.Result_Turnup : InGameUI.CutinType.Result_Timeup;
                    InGameUI.Instance.ShowCutin(type,
                        field_manager.GetMassCount(),
                        StageGoalManager.Instance.ActivatedLevelData.targetScore - mStageMoney.Value);
                }
                else
                {
                    InGameUI.Instance.ShowCutin(InGameUI.CutinType.Result_Fail, 0, 0);
                }
            }
            else
            {
                int star_count = 0;
                // The complete cut-in gets 1 when a non-billion win has budget left or
                // IsExistBonus reports true, otherwise 0.
                if ((!mIsBillionMode && mGameStep.Value > 0) || object_manager.IsExistBonus())
                {
                    star_count = 1;
                }

                InGameUI.Instance.ShowCutin(InGameUI.CutinType.Result_Complete, star_count, 0);
            }
            break;

        // Question pieces are damaged with a 0.5 s change delay and BonusStep1 waits 0.7 s,
        // letting them change first.
        case PlayStep.BonusReady:
            List<Piece> question_mode_pieces = object_manager.GetPieces(delegate(Piece p) { return p.PieceType == Defines.PieceType.QUESTION_MODE; });
            if (question_mode_pieces.Count == 0)
            {
                ChangeStep(PlayStep.BonusStep1, 0);
            }
            else
            {
                int sync_value = EventManager.Instance.SyncValue;
                for (int i = 0, count = question_mode_pieces.Count; i < count; i++)
                {
                    ((PieceQuestion)question_mode_pieces[i]).SetChangeDelay(0.5f);
                    question_mode_pieces[i].Damage(Defines.PieceType.None, sync_value);
                }

                ChangeStep(PlayStep.BonusStep1, 0.7f);
            }
            break;

        case PlayStep.BonusStep1:
            ResetMoney();
            {
                // Acts on pieces from GetPiecesForBonus(true), at most
                // BONUS_EXE_COUNT_FOR_UPGRADED per pass; e.g. a limit of 3 with 5 pieces acts on
                // 3, and the next pass takes what remains.
                List<Piece> bonus_type_list = object_manager.GetPiecesForBonus(true);
                if (bonus_type_list.Count == 0)
                {
                    ChangeStep(PlayStep.BonusStep2, 0);
                }
                else
                {
                    int action_count = InfoManager.Instance.GetConfigIntValue("BONUS_EXE_COUNT_FOR_UPGRADED");
                    action_count = Mathf.Min(action_count, bonus_type_list.Count);

                    EventManager.Instance.ExeBonusEvents(bonus_type_list, action_count);
                    InGameUI.Instance.PlayFirecracker(PanelCutinFireCracker.Type.Bonus);
                }
            }
            break;

        case PlayStep.BonusStep1_End:
            UpdateGainedMoney();
            object_manager.CheckObjectDrop();
            break;

        case PlayStep.BonusStep2:
            ResetMoney();
            {
                // Uses GetPiecesForBonus(false); when none remain, billion mode ends the stage
                // here and other modes go on to spend the leftover budget.
                List<Piece> bonus_type_list = object_manager.GetPiecesForBonus(false);
                if (bonus_type_list.Count == 0)
                {
                    if (false == mIsBillionMode)
                    {
                        ChangeStep(PlayStep.BonusStep3, 0);
                    }
                    else
                    {
                        ChangeStep(PlayStep.Stage_End, STAGE_END_DELAY);
                    }
                }
                else
                {
                    int action_count = InfoManager.Instance.GetConfigIntValue("BONUS_EXE_COUNT_FOR_UPGRADED");
                    action_count = Mathf.Min(action_count, bonus_type_list.Count);

                    EventManager.Instance.ExeBonusEvents(bonus_type_list, action_count);
                    InGameUI.Instance.PlayFirecracker(PanelCutinFireCracker.Type.Bonus);
                }
            }
            break;

        case PlayStep.BonusStep2_End:
            UpdateGainedMoney();
            object_manager.CheckObjectDrop();
            break;

        case PlayStep.BonusStep3:
            ResetMoney();
            {
                // Leftover budget is spent in batches of BONUS_EXE_COUNT_PER_STEP random pieces.
                // With 7 left and a batch of 3: 3, 3, then 1, and the next pass finds 0 and ends
                // the stage.
                if (mGameStep.Value <= 0)
                {
                    mGameStep.Value = 0;
                    ChangeStep(PlayStep.Stage_End, STAGE_END_DELAY);
                }
                else
                {
                    int ticking_count = InfoManager.Instance.GetConfigIntValue("BONUS_EXE_COUNT_PER_STEP");
                    ticking_count = Mathf.Min(ticking_count, mGameStep.Value);
                    mGameStep.Value -= ticking_count;
                    List<Piece> pieces = object_manager.GetRandomPieces(ticking_count);
                    EventManager.Instance.ExeBonusEvents(pieces, ticking_count);
                    InGameUI.Instance.PlayFirecracker(PanelCutinFireCracker.Type.Bonus);
                }
                InGameUI.Instance.UpdateGameStep(mGameStep.Value, true);
            }
            break;

        case PlayStep.BonusStep3_End:
            UpdateGainedMoney();
            object_manager.CheckObjectDrop();
            break;

        // Writes the play's results into the selected stage record, then raises onStageEnd.
        case PlayStep.Stage_End:
            Defines.SelectedStageRecordData record_data = AccountManager.Instance.SelectedStage;
            record_data.gained_money.Value = mStageMoney.Value;

            if (mIsBillionMode)
            {
                // Billion mode records the elapsed clock as lap time.
                record_data.lap_time = mGameTime;
                AccountManager.Instance.MainPlayer.isPlayedBillion = true;
            }
            // Play time counts from the first WaitInput.
            AccountManager.Instance.MainPlayer.play_time = Time.time - mPlayStartTime;

            if (GetCompleteState() == CompleteState.Succeed)
            {
                // 스테이지 클리어시 획득 스코어에 따른 별의 개수 계산
                float score_deriv = InfoManager.Instance.GetConfigFloatValue("GOAL_SCORE_2ND_RATE");
                // Stars on a win: below targetScore times GOAL_SCORE_2ND_RATE gives 1, below the
                // 3RD rate gives 2, otherwise 3. With target 1000 and rates 1.5 and 2.0: 1400
                // gives 1, 1800 gives 2, 2000 gives 3. A loss gets 0.
                int target_score = Mathf.RoundToInt(StageGoalManager.Instance.ActivatedLevelData.targetScore * score_deriv);

                if (mStageMoney.Value < target_score)
                {
                    record_data.gained_star.Value = 1;
                }
                else
                {
                    score_deriv = InfoManager.Instance.GetConfigFloatValue("GOAL_SCORE_3RD_RATE");
                    target_score = Mathf.RoundToInt(StageGoalManager.Instance.ActivatedLevelData.targetScore * score_deriv);
                    record_data.gained_star.Value = mStageMoney.Value < target_score ? 2 : 3;
                }
            }
            else
            {
                record_data.gained_star.Value = 0;
            }

            onStageEnd();
            break;
        }
    }

    /// <summary>
    /// Adds this turn's money to the stage total. Only the selected pieces' money is multiplied, by
    /// 0.1 for each selected piece beyond MIN_INPUT_COUNT; money from later events is added as is.
    /// </summary>
    void UpdateGainedMoney()
    {
        int money = 0;

        if (mSelectedCoinCount.Value > 0)
        {
            int min_input_count = InfoManager.Instance.GetConfigIntValue("MIN_INPUT_COUNT");
            // E.g. MIN_INPUT_COUNT 3 and 7 selected: deriv = 1 + 4*0.1 = 1.4. With 100 selected
            // money and 150 gained in all, money = 150 - 100 + 140 = 190. At or below the minimum
            // deriv is 1.
            float deriv = 1 + (Mathf.Max(mSelectedCoinCount.Value, min_input_count) - min_input_count) * 0.1f;
            // The 0.001 keeps a product such as 139.9999 from truncating to 139.
            money = Piece.GainedMoney.Value - mSelectedMoney.Value + (int)(mSelectedMoney.Value * deriv + 0.001f);
        }
        else
        {
            // With no selection, as in item and bonus steps, all gained money counts as is.
            money = Piece.GainedMoney.Value;
        }

        // The UI receives the old total and the increment before the total changes.
        InGameUI.Instance.UpdateMoney(mStageMoney.Value, money);
        mStageMoney.Value = mStageMoney.Value + money;
    }

    /// <summary>
    /// Zeroes the shared Piece.GainedMoney and the turn's selection counters at the start of each
    /// player turn, item use and bonus pass.
    /// </summary>
    void ResetMoney()
    {
        Piece.GainedMoney.Value = 0;
        mSelectedCoinCount.Value = 0;
        mSelectedMoney.Value = 0;
    }

    /// <summary>
    /// Order matters: a bomb or quit fails first and reached goals win next, so meeting the goal on
    /// the last turn or second still succeeds; only then does a spent budget fail.
    /// </summary>
    private CompleteState GetCompleteState()
    {
        if (IsBombExplosion || mSetAbort == true) { return CompleteState.Fail; }

        if (StageGoalManager.Instance.IsCompleteGoals(mStageMoney.Value)) { return CompleteState.Succeed; }

        if (false == mIsBillionMode)
        {
            if (mGameStep.Value <= 0) { return CompleteState.Fail; }
        }
        else
        {
            if (mGameStep.Value >= StageGoalManager.Instance.ActivatedLevelData.totalSecond) { return CompleteState.Fail; }
        }

        return CompleteState.Processing;
    }

    /// <summary>
    /// Requests a paid continue; the count rises per request and resets in InitValues, and
    /// OnResContinue resumes play.
    /// </summary>
    public void SetContinue()
    {
        ++mContinueCount;

        InputManager.Instance.Activate(false);
        Server.Instance.ReqPlayContinue(AccountManager.Instance.SelectedStage.stage_id, mContinueCount, OnResContinue);
    }

    /// <summary>
    /// Adds the START_ADD_TURN or START_ADD_TIME bonus and refreshes the display in the stage's
    /// unit.
    /// </summary>
    public void SetExpandSteps()
    {
        int expand_value = 0;

        if (Complete_Type == StageJsonData.ClearType.Step)
        {
            expand_value = InfoManager.Instance.GetConfigIntValue("START_ADD_TURN");
        }
        else
        {
            expand_value = InfoManager.Instance.GetConfigIntValue("START_ADD_TIME");
        }
        ExpandStep(expand_value);

        if (Complete_Type == StageJsonData.ClearType.Step)
        {
            InGameUI.Instance.UpdateGameStep(mGameStep.Value, true);
        }
        else
        {
            InGameUI.Instance.UpdateGameStep(mGameTime);
        }
    }

    /// <summary>
    /// Time stages also add to the fractional clock and restart it; music is unmuted in either
    /// mode.
    /// </summary>
    private void ExpandStep(int added)
    {
        if (Complete_Type == StageJsonData.ClearType.Step)
        {
            mGameStep.Value = mGameStep.Value + added;
        }
        else
        {
            mGameStep.Value = mGameStep.Value + added;
            mGameTime += added;

            mIsActivatedTimeCheck = true;
        }
        PhaseManager.Instance.BGMMute(false);
    }

    /// <summary>
    /// Opens only while waiting for the player's move; board input stays off until OnClickOk or
    /// OnClickCancel.
    /// </summary>
    public void SetShowConfig()
    {
        if (mStageStep != PlayStep.WaitInput)
        {
            return;
        }

        input_manager.SetActivate(false);
        InGameUI.Instance.ShowConfigPopup(OnClickOk, OnClickCancel);
    }

    /// <summary>
    /// Starts item selection; returns false outside WaitInput, so an item cannot begin while a turn
    /// resolves.
    /// </summary>
    public bool UseInputItems(int item_id)
    {
        if (mStageStep != PlayStep.WaitInput)
        {
            return false;
        }

        mActivatedItemInput.Value = item_id;
        InGameUI.Instance.ShowItemNoti(item_id);

        AudioResources.Instance.Play(Defines.SEType.CheckButton);
        ChangeStep(PlayStep.WaitItemInput, 0);

        return true;
    }

    /// <summary>
    /// Ignored with no active item. The color item is sent with argument 10, the direction item
    /// opens a direction popup for the first Piece on the tile, and any other item is sent with 0.
    /// </summary>
    public void SetTileClicked(Tile tile)
    {
        if (mActivatedItemInput.Value == 0)
        {
            return;
        }

        mItemTargetTile = tile;
        if (mActivatedItemInput.Value == InfoManager.Instance.GetConfigIntValue("ITEMID_CHANGE_COLOR"))
        {
            ProcessUseItem(10);
        }
        else if (mActivatedItemInput.Value == InfoManager.Instance.GetConfigIntValue("ITEMID_CHANGE_DIRECTION"))
        {
            Piece target_piece = null;
            // Non-piece objects are skipped; if the tile holds no Piece nothing opens, though the
            // tile stays recorded.
            List<BaseObject> list = object_manager.GetObjects(tile);
            for (int i = 0, count = list.Count; i < count; i++)
            {
                Piece p = list[i] as Piece;
                if (p == null)
                {
                    continue;
                }

                target_piece = p;
                break;
            }

            if (target_piece != null)
            {
                PanelPopupSelectDirection panel = InGameUI.Instance.GetPopupPanel(InGameUI.PopupType.ChangeDirection) as PanelPopupSelectDirection;
                panel.Show(target_piece);
            }
        }
        else
        {
            ProcessUseItem(0);
        }
    }

    /// <summary>
    /// Backs out of item selection only before a tile is chosen; afterwards the call is ignored.
    /// </summary>
    public void SetCancelItemInput()
    {
        if (mActivatedItemInput.Value == 0 || mItemTargetTile != null)
        {
            return;
        }
        OnStepEnd();
    }

    /// <summary>
    /// Quitting sets the abort flag, so GameResult shows the fail cut-in and the play is marked not
    /// completed.
    /// </summary>
    private void OnClickOk(int type)
    {
        InGameUI.PopupType popup_type = (InGameUI.PopupType)type;
        switch (popup_type)
        {
        case InGameUI.PopupType.Config:
            mSetAbort = true;
            ChangeStep(PlayStep.GameResult, 0);

            input_manager.SetActivate(true);
            break;
        }
    }

    private void OnClickCancel(int type)
    {
        InGameUI.PopupType popup_type = (InGameUI.PopupType)type;
        switch (popup_type)
        {
        case InGameUI.PopupType.Config:
            input_manager.SetActivate(true);
            break;
        }
    }

    /// <summary>
    /// Adds an energy change, negative to subtract, to turns or seconds, clamped at zero; e.g. 3.5
    /// s with -5 becomes 0.
    /// </summary>
    public void SetApplyEnergy(int data)
    {
        if (Complete_Type == StageJsonData.ClearType.Step)
        {
            mGameStep.Value = UnityEngine.Mathf.Max(0, mGameStep.Value + data);
        }
        else
        {
            mGameTime = UnityEngine.Mathf.Max(0, mGameTime + data);
            mGameStep.Value = (int)mGameTime;
        }

        InGameUI.Instance.UpdateEnergy(data, Complete_Type == StageJsonData.ClearType.Time);
    }

    /// <summary>
    /// Input stays disabled until OnResBuyItem runs.
    /// </summary>
    public void ProcessBuyItem(int shop_index, int shop_subindex)
    {
        InputManager.Instance.Activate(false);
        Server.Instance.ReqBuyItem(shop_index, shop_subindex, OnResBuyItem);
    }

    /// <summary>
    /// The tile and argument wait in fields until OnResUseItemInPlaying applies the item.
    /// </summary>
    public void ProcessUseItem(int arg)
    {
        mItemInputArgument.Value = arg;
        AudioResources.Instance.Play(Defines.SEType.Item_Use);
        InputManager.Instance.Activate(false);
        Server.Instance.ReqUseItem(mActivatedItemInput.Value,
            mIsBillionMode ? PuzzleCommon.ePlayType.ePlayType_Billion : PuzzleCommon.ePlayType.ePlayType_Normal,
            AccountManager.Instance.SelectedStage.stage_id, OnResUseItemInPlaying);
    }

    /// <summary>
    /// Cash mode opens shop page 0, otherwise page 1.
    /// </summary>
    public void ProcessOpenShop(bool is_cash_mode)
    {
        PanelPopupShop panel = InGameUI.Instance.GetPopupPanel(InGameUI.PopupType.Shop) as PanelPopupShop;
        panel.Show(is_cash_mode ? 0 : 1);
    }

    /// <summary>
    /// Extends the budget by CONTINUE_TURN or CONTINUE_TIME, clears the bomb failure and re-enters
    /// play at the shuffle check.
    /// </summary>
    public void SetGameContinuePlay()
    {
        int added = 0;
        if (Complete_Type == StageJsonData.ClearType.Step)
        {
            added = InfoManager.Instance.GetConfigIntValue("CONTINUE_TURN");
        }
        else
        {
            added = InfoManager.Instance.GetConfigIntValue("CONTINUE_TIME");
        }
        ExpandStep(added);
        onTurnExpand();

        IsBombExplosion = false;
        InGameUI.Instance.UpdateGameStep(mGameStep.Value, false);
        ChangeStep(PlayStep.CheckNeedShuffle, 0);
    }

    /// <summary>
    /// Input is re-enabled first; a success whose seed equals the stored nSeedValue is left
    /// unapplied and play does not resume.
    /// </summary>
    private void OnResContinue(bool is_success, int error_code, string response_data)
    {
        InputManager.Instance.Activate(true);

        if (is_success)
        {
            int seed = AccountManager.Instance.nSeedValue;
            int received_seed;
            {
                NetCommon.ResPlayContinue res_data = NetCommon.ResBase.Load(new NetCommon.ResPlayContinue(), response_data) as NetCommon.ResPlayContinue;

                received_seed = res_data.ReceivedSeedValue;
                if (received_seed == seed)
                {
                    return;
                }

                AccountManager.Instance.SetCash(res_data.Cash);
                AccountManager.Instance.SetSocialPoint(res_data.SocialPoint);
            }

            SetGameContinuePlay();
        }
        else
        {
            // On failure the result popup is shown and the seed is read from the raw JSON under
            // "Seed"; a new seed is stored, then a shortage error shows a message, the cash one
            // offering to open the cash shop.
            InGameUI.Instance.ShowResultPopup(null, null);

            int seed = AccountManager.Instance.nSeedValue;
            int received_seed;
            {
                System.Collections.Generic.Dictionary<string, object> result_ack =
                    GalnevexMiniJSON.Json.Deserialize(response_data) as System.Collections.Generic.Dictionary<string, object>;

                received_seed = System.Convert.ToInt32(result_ack["Seed"]);
                if (received_seed == seed) return;

                AccountManager.Instance.nSeedValue = received_seed;
            }

            switch ((PuzzleCommon.eErrorCode)error_code)
            {
            case PuzzleCommon.eErrorCode.eErrorCode_UserCashIsShortage:
            {
                PanelPopupMsg panel = GlobalUI.Instance.PopupMsg;
                panel.SetCallback(Instance.ProcessOpenShop, true);
                panel.Show(PanelPopupMsg.PopupMsgType.OneButton,
                    Localization.Localize("Popup_Msg_Buy_Tile_Fail_2"),
                    string.Format(Localization.Localize("Popup_Msg_Buy_Item_Fail"), Localization.Localize("Cash_Name"))
                );
                break;
            }

            case PuzzleCommon.eErrorCode.eErrorCode_UserSocialPointIsShortage:
            {
                PanelPopupMsg panel = GlobalUI.Instance.PopupMsg;
                panel.Clear();
                panel.Show(PanelPopupMsg.PopupMsgType.OneButton,
                    Localization.Localize("Popup_Msg_Buy_Not_Enough_Social_Title"),
                    Localization.Localize("Popup_Msg_Buy_Not_Enough_Social"));
                break;
            }
            }
        }
    }

    /// <summary>
    /// Closes the item detail popup either way; a success with a new seed updates seed, cash,
    /// social points and inventory and shows the item with count item_count + bonus_count.
    /// </summary>
    private void OnResBuyItem(bool is_success, int error_code, string response_data)
    {
        InputManager.Instance.Activate(true);
        PanelPopupItemDetail panel = InGameUI.Instance.GetPopupPanel(InGameUI.PopupType.ItemDetail) as PanelPopupItemDetail;
        if (panel.IsActivated())
        {
            panel.Close();
        }

        if (is_success)
        {
            int seed = AccountManager.Instance.nSeedValue;
            int received_seed;
            NetCommon.ResBuyItem res_data = NetCommon.ResBase.Load(new NetCommon.ResBuyItem(), response_data) as NetCommon.ResBuyItem;

            received_seed = res_data.ReceivedSeedValue;
            if (received_seed == seed)
            {
                return;
            }

            AccountManager.Instance.nSeedValue = received_seed;
            AccountManager.Instance.SetCash(res_data.Cash);
            AccountManager.Instance.SetSocialPoint(res_data.SocialPoint);
            AccountManager.Instance.UpdateInventory(res_data.UserInventory);

            InGameUI.Instance.UpdateItems();

            // 알림
            ItemShopData shop_data = InfoManager.Instance.GetItemShopData(res_data.ShopIndex, res_data.ShopSubIndex);
            CashItemData cash_item = InfoManager.Instance.GetCashItem(shop_data.item_id);
            string item_name = Localization.Localize(cash_item.name);

            PanelPopupImgMsg panel_img_msg = GlobalUI.Instance.PopupImgMsg;
            panel_img_msg.Clear();
            panel_img_msg.Show(PanelPopupMsg.PopupMsgType.OneButton,
                string.Format(Localization.Localize("Popup_BuyItem_Title"), item_name),
                string.Format(Localization.Localize("Popup_BuyItem_Result"), item_name, (shop_data.item_count + shop_data.bonus_count)),
                string.Format("item_icon_{0}", shop_data.item_id)
            );
            AudioResources.Instance.Play(Defines.SEType.BuyItem);
        }
        else
        {
            // Error handling matches OnResContinue's failure path, without the result popup.
            int seed = AccountManager.Instance.nSeedValue;
            int received_seed;
            {
                System.Collections.Generic.Dictionary<string, object> result_ack =
                    GalnevexMiniJSON.Json.Deserialize(response_data) as System.Collections.Generic.Dictionary<string, object>;

                received_seed = System.Convert.ToInt32(result_ack["Seed"]);
                if (received_seed == seed)
                {
                    return;
                }

                AccountManager.Instance.nSeedValue = received_seed;
            }

            switch ((PuzzleCommon.eErrorCode)error_code)
            {
            case PuzzleCommon.eErrorCode.eErrorCode_UserCashIsShortage:
            {
                PanelPopupMsg msg_panel = GlobalUI.Instance.PopupMsg;
                msg_panel.SetCallback(Instance.ProcessOpenShop, true);
                msg_panel.Show(PanelPopupMsg.PopupMsgType.OneButton,
                    Localization.Localize("Popup_Msg_Buy_Tile_Fail_2"),
                    string.Format(Localization.Localize("Popup_Msg_Buy_Item_Fail"), Localization.Localize("Cash_Name"))
                );
                break;
            }

            case PuzzleCommon.eErrorCode.eErrorCode_UserSocialPointIsShortage:
            {
                PanelPopupMsg msg_panel = GlobalUI.Instance.PopupMsg;
                msg_panel.Clear();
                msg_panel.Show(PanelPopupMsg.PopupMsgType.OneButton,
                    Localization.Localize("Popup_Msg_Buy_Not_Enough_Social_Title"),
                    Localization.Localize("Popup_Msg_Buy_Not_Enough_Social"));
                break;
            }
            }
        }
    }

    /// <summary>
    /// A success with a new seed applies the stored item, tile and argument and moves to
    /// InputItemStart; a failure only stores a new seed.
    /// </summary>
    private void OnResUseItemInPlaying(bool is_success, int error_code, string response_data)
    {
        InputManager.Instance.Activate(true);
        if (is_success)
        {
            int seed = AccountManager.Instance.nSeedValue;
            int received_seed;
            {
                NetCommon.ResUseItemInPlaying res_data = NetCommon.ResBase.Load(new NetCommon.ResUseItemInPlaying(), response_data) as NetCommon.ResUseItemInPlaying;

                received_seed = res_data.ReceivedSeedValue;
                if (received_seed == seed)
                {
                    return;
                }

                AccountManager.Instance.nSeedValue = received_seed;

                Defines.ItemData item = AccountManager.Instance.GetItem(res_data.ItemID);
                // The inventory count drops by one locally rather than being read from the
                // response.
                AccountManager.Instance.UpdateInventory(item.item_id.Value, item.count.Value - 1);
            }

            InGameUI.Instance.UpdateItems();

            EventManager.Instance.ApplyCashItem(mActivatedItemInput.Value, mItemTargetTile, mItemInputArgument.Value);
            ChangeStep(PlayStep.InputItemStart, 0);

            CommonDefine.SendGoogleAnalyticsEvent("Use", "Item");
        }
        else
        {
            int seed = AccountManager.Instance.nSeedValue;
            int received_seed;
            {
                System.Collections.Generic.Dictionary<string, object> result_ack =
                    GalnevexMiniJSON.Json.Deserialize(response_data) as System.Collections.Generic.Dictionary<string, object>;

                received_seed = System.Convert.ToInt32(result_ack["Seed"]);
                if (received_seed == seed)
                {
                    return;
                }

                AccountManager.Instance.nSeedValue = received_seed;
            }
        }
    }

    /// <summary>
    /// Static flags outlive the instance and are shared with other components, so they are reset at
    /// every play.
    /// </summary>
    private void ClearValues()
    {
        IsBombExplosion = false;
        IsKeyActivated = false;
        IsBonusMode = false;
    }
}
