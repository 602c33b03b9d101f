/*
 * In-game phase. Enter subscribes to stage end, shows the game objects and takes the background
 * and music from the scene's AreaPrefab, then steps through states with Invoke: Ready builds the
 * stage, Intro_0 plays the field intro, Intro_1 shows the goal popup, and closing it starts Play.
 * A stage end, or a failed build, fades out and returns to Worldmap. Leave unloads the background
 * texture, clears UI and stage, and unsubscribes.
 */
using UnityEngine;

public class PhasePlay : PhaseBase {
	[SerializeField] private float goalShowRate = 0.8f;
	[SerializeField] private GameObject[] objGames;
	[SerializeField] private UITexture texBG;
	[SerializeField] private Animation aniIntroFieldMove;
	[SerializeField] private AudioClip bgmEventStage;
	[SerializeField] private Transform m_inGameGransform;
	private PanelPopupStageGoal panelGoal;
	
	private const float FADE_IN_TIME = 0.5f;
	private const float FADE_OUT_TIME = 0.5f;

    private void OnApplicationPause(bool pauseStatus) {
        // Pausing the app mid-game opens the config through the top UI unless the pause panel is
        // already up.
        if (pauseStatus) {
            if(!InGameUI.Instance.panelPause.gameObject.activeSelf)
                InGameUI.Instance.panelInGameUI.topUI.onClickConfig();
        }
    }

	public override void OnInit() {
		ActivateGameEnvs(false);
	}
	
	public override void OnEnter() {
		StageManager.onStageEnd += OnStageEnd;

		ActivateGameEnvs(true);

		InGameUI.Instance.Initialize();
		ChangeState(State.Ready, 0);
		// Gives camera 2 the same orthographic size as camera 1.
		PhaseManager.Instance.m_cameras[2].orthographicSize = PhaseManager.Instance.m_cameras[1].orthographicSize;
	}
	
	public override void OnLeave() {
        if(texBG.mainTexture != null) {
            Resources.UnloadAsset(texBG.mainTexture);
            texBG.mainTexture = null;
        }
		InGameUI.Instance.Clear();
		StageManager.Instance.Clear();
		
		ActivateGameEnvs(false);

		mTargetLevelData = null;

		// Pairs with the += in OnEnter so repeated entries don't stack handlers.
		StageManager.onStageEnd -= OnStageEnd;
	}
	
	private void ActivateGameEnvs(bool is_active) {
		for(int i=0; i<objGames.Length; ++i) {
			objGames[i].SetActive(is_active);
		}

		if (is_active) {
			Defines.SelectedStageRecordData info = AccountManager.Instance.SelectedStage;
			AreaData areaData = InfoManager.Instance.GetAreaData(info.area_id);
			// Both modes take the background from the scene's AreaPrefab; billion mode uses the
			// event-stage music. Nothing changes if no AreaPrefab exists.
			if (!info.is_billion_mode) {
				AreaPrefab areaPrefab = UnityEngine.Object.FindObjectOfType<AreaPrefab>();
				if (areaPrefab != null) {
					texBG.mainTexture = (Texture2D)areaPrefab.m_texBG;
					// PhaseManager reads this clip in PlayPhaseInfo right after Enter, so it sets
					// this phase's music.
					defaultInfo.bgmAudioClip = areaPrefab.m_sndBG;
				}
			} else {
				AreaPrefab areaPrefab = UnityEngine.Object.FindObjectOfType<AreaPrefab>();
				if (areaPrefab != null) {
					texBG.mainTexture = (Texture2D)areaPrefab.m_texBG;
					defaultInfo.bgmAudioClip = bgmEventStage;
				}
			}

            if (texBG != null && texBG.mainTexture != null)
                texBG.MakePixelPerfect();
		}

	}

	enum State {
		None = 0,
		Ready,
		Intro_0,
		Intro_1,
		Play,
	}
	private State mTargetState;
	private StageJsonData mTargetLevelData;
	
	private void ChangeState(State state, float delay) {
		// One pending target state; each step runs through Invoke after delay seconds.
		mTargetState = state;
		Invoke("IvkChangeState", delay);
	}
	
	private void IvkChangeState() {
		switch (mTargetState) {
		case State.Ready: {
			FadeProcess.Fade(false, FADE_OUT_TIME);
			
			Defines.SelectedStageRecordData info = AccountManager.Instance.SelectedStage;
			// visible_num counts from 1 and the level data from 0, so stage 1 reads index 0.
			if (info.is_billion_mode)
				mTargetLevelData = InfoManager.Instance.GetBillionLevelData(info.visible_num - 1);
			else
				mTargetLevelData = InfoManager.Instance.GetLevelData(info.visible_num - 1);
			bool is_succeeded = StageManager.Instance.MakeStage(mTargetLevelData, info.is_extra_mode);
			if (!is_succeeded) {
				// A failed build goes straight to the end flow and back to the world map.
				Invoke("OnStageEnd", 0);
			} else {
				ChangeState(State.Intro_0, 0);
			}
			break;
		}
		case State.Intro_0: {
			aniIntroFieldMove.Play();
			// The goal popup comes before the intro ends: with goalShowRate 0.8 and a 2 s clip it
			// waits 1.6 s.
			ChangeState(State.Intro_1, aniIntroFieldMove["IntroFieldMove"].length * goalShowRate);
			break;
		}
		case State.Intro_1: {
			Defines.SelectedStageRecordData info = AccountManager.Instance.SelectedStage;
			// In extra mode the popup shows the goal of the stage's extra level.
			LevelJsonData data = info.is_extra_mode ? mTargetLevelData.extraLevelVo : mTargetLevelData;
			
			// popup
			GetPanelPopupStageGoal().SetData(data, (mTargetLevelData.clear_type == StageJsonData.ClearType.Turn));
			GetPanelPopupStageGoal().Show(0, PopupClose);

			break;
		}
		case State.Play: {
			StageManager.Instance.StartGame();
			break;
		}
		}
	}

	private void PopupClose() {
		ChangeState(State.Play, 0);
	}

	private void OnStageEnd() {
		FadeProcess.Fade(true, FADE_IN_TIME);
		// Waits 0.55 s, just past the 0.5 s fade, before switching phase.
		Invoke("IvkStageEnd", FADE_IN_TIME + 0.05f);
	}
	
	private void IvkStageEnd() {
		PhaseManager.Instance.ChangePhase(CommonDefine.Phase.Worldmap);
	}

	private PanelPopupStageGoal GetPanelPopupStageGoal() {
		if(panelGoal==null) {
			// Made on first use under the in-game transform at zero position and unit scale, then
			// reused.
			GameObject goGoal = (GameObject)MonoBehaviour.Instantiate(Resources.Load("Panel/PanelPopupStageGoal"));
			goGoal.transform.parent = m_inGameGransform;
			goGoal.transform.localPosition = new Vector3(0, 0, 0);
			goGoal.transform.localScale = Vector3.one;
			panelGoal = goGoal.GetComponent<PanelPopupStageGoal>();
		}
		
		return panelGoal;
	}
	
	void LateUpdate() {
	}
}
