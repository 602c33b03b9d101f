/*
 * Singleton that switches the game between the phases listed in phaseInfos. Awake initializes and
 * hides each phase and indexes it by type, and Start enters Worldmap and hooks the server
 * disconnect callbacks. ChangePhase leaves and hides the current phase, closes all popups, records
 * the previous phase, shows and enters the new one, then PlayPhaseInfo switches music and back
 * panel. The last music clip is kept so BGMMute can zero and later restore that source's volume.
 */
using UnityEngine;
using System.Collections.Generic;

public class PhaseManager : MonoBehaviour {
	[System.Serializable]
	public class PhaseInfo {
		public CommonDefine.Phase type;
		public PhaseBase phase;
		public UIPopupPanel backPanel;
	}

	private static PhaseManager s_instance;
	public static PhaseManager Instance { get { return s_instance; } }

	public PhaseInfo[] phaseInfos;
	private UIPopupPanel m_lastPanelBackPanel;
	private AudioClip m_lastBGMClip;
	private float m_lastMuteVolume;

	/// <summary>
	/// Keyed by phase type; Add throws if phaseInfos lists the same type twice.
	/// </summary>
	private Dictionary<CommonDefine.Phase, PhaseInfo> m_dictPhase = new Dictionary<CommonDefine.Phase, PhaseInfo>();
	private CommonDefine.Phase m_lastPhase = CommonDefine.Phase.None;
	public CommonDefine.Phase CurrentPhase { get { return m_currentPhase; } }
	public CommonDefine.Phase LastPhase { get { return m_lastPhase; } }
	private CommonDefine.Phase m_currentPhase = CommonDefine.Phase.None;

	private UIAtlas m_atlasCutin;
	public UIAtlas GetCutinAtlas {
		get {
			// Loaded once and cached, using CurrentLanguage as an index into the atlas name array.
			if (m_atlasCutin == null) {
				string[] list ={ "GameCutinAtlas", "GameCutinAtlas_Spa", "GameCutinAtlas_KR" ,"GameCutinAtlas_Ger","GameCutinAtlas_Frc"};
				GameObject go = Resources.Load("Atlas/" + list[OptionManager.Instance.CurrentLanguage]) as GameObject;
				m_atlasCutin = go.GetComponent<UIAtlas>();
			}
			return m_atlasCutin;
		}
	}
	
	// Use this for initialization
	void Awake() {
		s_instance = this;
		InitPhase();
	}
	void Start() {
		CommonDefine._isReviewServer = CommonDefine.ExternValue.GetInt32("isReviewServer");

		// m_currentPhase is still None, so there is nothing to leave unless None was registered.
		ChangePhase(CommonDefine.Phase.Worldmap);
		GlobalUI.Instance.Init();
		Server.Instance.SetDisconnetCallback(OnPrevDisconnect, OnDisconnect);
        CommonDefine.SubmitScreenRatio(m_cameras);
	}
	
	void OnDestroy() {
		if (!GlobalUI.mWillDestroy) {
			GlobalUI.Instance.Clear();
		}
		
		// Clears the callbacks so the server keeps no references to this destroyed manager.
		Server.Instance.SetDisconnetCallback(null, null);
	}

	private void InitPhase() {
		for(int i=0; i<phaseInfos.Length; ++i) {
			PhaseBase phase = phaseInfos[i].phase;
			phase.Init();
			phase.SetActive(false);

			m_dictPhase.Add(phaseInfos[i].type, phaseInfos[i]);
		}
	}

	private PhaseBase GetPhaseBase(CommonDefine.Phase phase) {
		if (m_dictPhase.ContainsKey(phase) == false) { return null; }
		return m_dictPhase[phase].phase;
	}

	private void PlayPhaseInfo(CommonDefine.Phase phase) {
		// The indexer throws for an unregistered phase, so the null check only catches an entry
		// stored as null.
		PhaseInfo info = m_dictPhase[phase];
		if (info == null) { return; }
		
		AudioClip clip = info.phase.defaultInfo.bgmAudioClip;
		UIPopupPanel panel = info.backPanel;
		
		OptionManager.Instance.bgmClip = info.phase.defaultInfo.bgmAudioClip;
		AudioManager.Instance.PauseBGA();
		// Music restarts only if BGM is on and the clip is not already playing, so phases sharing
		// a clip keep it running.
		if (OptionManager.Instance.IsBgm && !AudioManager.Instance.IsPlaying(clip)) {
			AudioManager.Instance.PlayAudioClip(clip, true, false, 1f);
		}
		
		m_lastBGMClip = clip;

		// panel 체크
		if (m_lastPanelBackPanel != panel) {
			if (m_lastPanelBackPanel != null) {
				m_lastPanelBackPanel.OutNow();
			}
			if (panel != null) {
				panel.In();
			}
			
			m_lastPanelBackPanel = panel;
		}
	}
	
	public void ChangePhase(CommonDefine.Phase phase) {
		PhaseInfo info = m_dictPhase[phase];
		if (info == null) { return; }
		
		// 페이즈 Leave
		PhaseBase currPhase = GetPhaseBase(m_currentPhase);
		if (currPhase != null) {
			currPhase.Leave();
			currPhase.SetActive(false);
		}
		
		UIPopupPanelManager.CloseAll();
		// LastPhase is set before Enter so the next phase can see where it came from, as
		// PhaseWorldmap does.
		m_lastPhase = m_currentPhase;
		m_currentPhase = phase;
		
		PhaseBase nextPhase = GetPhaseBase(phase);
		nextPhase.SetActive(true);
		nextPhase.Enter();
		
		PlayPhaseInfo(phase);
	}

	public void BGMMute(bool isMute)
	{
		AudioSource snd = AudioManager.Instance.FindAudioSource(m_lastBGMClip);
		if (snd == null || !snd.isPlaying) { return; }
		
		if (isMute)
		{
			// The volume before muting is kept here and put back on unmute.
			m_lastMuteVolume = snd.volume;
			snd.volume = 0f;
		}
		else
		{
			snd.volume = m_lastMuteVolume;
		}
	}

	/// <summary>
	/// Leaves the current phase and closes popups but enters no other phase and keeps CurrentPhase
	/// unchanged.
	/// </summary>
	public void Closed()
	{
		// 페이즈 Leave
		PhaseBase currPhase = GetPhaseBase(m_currentPhase);
		if (currPhase != null)
		{
			currPhase.Leave();
			currPhase.SetActive(false);
		}
		UIPopupPanelManager.CloseAll();
	}

	private void OnPrevDisconnect()
	{
		InputManager.Instance.Activate(true);
		FadeProcess.Stop();
	}

	private void OnDisconnect()
	{
		if(FB.IsLoggedIn) {
			FacebookManager.Instance.CallFBLogout();
		}
		
		GlobalUI.Instance.OnResetScene(false, 0);
	}
	public Camera[] m_cameras;
}
