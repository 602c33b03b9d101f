/*
 * Runs the title screen as a queue of states, each holding a start function run once on entry and
 * an optional update function polled every frame by Update. Init fills the queue in a fixed order
 * (optional agreement popup, version check and patching, resource loading, login, stage data
 * loading, then loading the Game scene), and NextState moves to the next entry whenever a step's
 * coroutine or server callback finishes. The login step waits for a button press: the start button
 * logs in as guest or through Facebook, and replies to register, user-check and login requests
 * write the UID, PID and login type in AccountManager before the login request is sent. Most
 * server failures show a one-button popup whose callback resets the scene. StartLoad and
 * UpdateGauge together load a scene asynchronously and hold its activation until the gauge
 * animates to full.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PuzzleCommon;
using GalnevexCommon;
using GalnevexMiniJSON;

public class TitleScene : MonoBehaviour
{
	[SerializeField]
	PanelTitle panelTitle;
	[SerializeField]
	PanelPopupAgreement panelAgreement;
	[SerializeField]
	PanelPopupUserDataFound panelUserDataReplace;
	[SerializeField]
	GameObject panelProcess;
	
	[SerializeField]
	private  Camera[]  m_cameras;

	private delegate void StateFunction();
	/// <summary>
	/// Pairs the function NextState calls once on entry with the function Update calls each frame;
	/// updateFunction may be null, as it is for the final StartGameScene entry, and stateText is a
	/// text key shown as the gauge label.
	/// </summary>
	private class TitleStateInfo
	{
		public TitleStateInfo(StateFunction _startFunction, StateFunction _updateFunction, string _stateText)
		{
			startFunction = _startFunction;
			updateFunction = _updateFunction;
			stateText = _stateText;
		}

		public StateFunction startFunction;
		public StateFunction updateFunction;
		public string stateText;
	}

	/// <summary>
	/// Compared against error_code in server callbacks: 43 and 51 in OnResRegister, and 87 in
	/// OnIsExistPlatformUser, where it swaps the error message.
	/// </summary>
	const int ERROR_CODE_UNREGISTRATION_PENALTY = 43;
	const int ERROR_CODE_USER_DATA = 51;
	const int ERROR_CODE_PLATFORM_UNREGISTRATION_PENALTY = 87;

	[SerializeField] AudioClip bgmClip;
	
	/// <summary>
	/// States still to run, in the order Init enqueued them; m_CurrentTitleStateInfo is the running
	/// one and becomes null once the queue is drained.
	/// </summary>
	Queue<TitleStateInfo> m_qstate = new Queue<TitleStateInfo>();
	/// <summary>
	/// Gauge denominator: LoadProcess sets it to the loading function count plus one, and
	/// LoadStageDataStart sets it to the number of stage entries for the target area.
	/// </summary>
	int maxLoadingItem = 0;
	int mLoadedItem;
	string m_Statetext;
	TitleStateInfo m_CurrentTitleStateInfo;
	/// <summary>
	/// Written by StartLoad and read by UpdateGauge: mTargetRate follows the async load's progress,
	/// and mCurrRate chases it to animate the bar.
	/// </summary>
	bool mActivateLastGauge;
	float mTargetRate;
	float mCurrRate;
	AsyncOperation  mAyncOp;

	[SerializeField]
	private UILabel StartLoadingLabel1;
	/// <summary>
	/// Read from PlayerPrefs in Awake, defaulting to 1 on first launch, and set to 0 in memory and
	/// in PlayerPrefs once the agreement popup closes.
	/// </summary>
	public static int isShowAgreement;
	
	System.DateTime mTimeReqOut;
	bool mBCheckNetworkTimeOut;

	/// <summary>
	/// Static and reset to true by Init and by both title buttons; whenever LogInUpdate sees it
	/// false, it restores the Facebook button and its click handler.
	/// </summary>
	public static bool s_LogInSuccess = true;
	
	void Awake()
	{
		// Must be read here, before Start runs Init, because Init uses it to decide whether to
		// enqueue the agreement state.
		isShowAgreement = PlayerPrefs.GetInt("isShowAgreement", 1);
		
		GooglePlayGame.Instance.Init();
		
		//초기 언어 설정하기
		SetNationLanguage();
		
		// Facebook results arrive only through these callbacks; OnPressCancel reassigns
		// logoutComplete before logging out.
		FacebookManager.Instance.authorized = new FacebookManager.delegateAuthorized(onAuthorized);
		FacebookManager.Instance.loginComplete =  new FacebookManager.delegateLoginComplete(onLoginComplete);
		FacebookManager.Instance.loginCancel = new FacebookManager.delegateLoginCancel(onLoginCancel);
		FacebookManager.Instance.loginError = new FacebookManager.delegateLoginError(onLoginError);
		FacebookManager.Instance.localUserComplete = new FacebookManager.delegateLocalUserComplete(onLocalUserComplete);
		FacebookManager.Instance.localUserError = new FacebookManager.delegateLocalUserError(onLocalUserError);
		FacebookManager.Instance.logoutComplete =  new FacebookManager.delegateLogoutComplete(onLogoutComplete);
		
		mBCheckNetworkTimeOut = false;
		
		// Play Games authentication is attempted only if this key was ever stored.
		if (PlayerPrefs.HasKey("GameCenterLoginComplete"))	// is ever GameCenter login?
		{
			GooglePlayGame.Instance.Authenticate();
		}
	}
	
    // Use this for initialization
	void Start ()
	{
	    SetStartLoadingLabelText(KeyTextReader.Instance.Get("Title_StartState"));
		
		// Init builds the state queue, and NextState then enters its first state immediately, in
		// this same frame.
		Init();
		NextState();
		
		//전체 해상도 비율을 계산한다.
        CommonDefine.SubmitScreenRatio(m_cameras);

		// Stays hidden until the login step or a start-button press shows it.
		StartLoadingLabel1.gameObject.SetActive(false);


		// The button label reflects the current Facebook session: log out when logged in, connect
		// otherwise.
		panelTitle.LabelFBConnectState.text = KeyTextReader.Instance.Get(FB.IsLoggedIn ? "LogOut_Key" : "Connect_Key");
	}
	
	void OnDestroy()
	{
		// Removes the disconnect callback that Init registered with the shared Server instance.
		Server.Instance.SetDisconnetCallback(null, null);
	}
	
    private void Init()
    {
		//partytrack
		Partytrack.start( 0, "PARTYTRACK_APP_KEY" );
		Partytrack.disableAdvertisementOptimize();
		
		// The UI label language is switched only when it differs from the language
		// SetNationLanguage chose.
		if(UILabel._CurLanguage != CommonDefine.CurrentLanaguage)
		{
			UILabel.SetCurrentLabelLanguage(CommonDefine.CurrentLanaguage);
		}
		InAppManager.Instance.Init();
		
		// Clears the gauge counters so that a re-run of Init starts the loading gauge from zero.
		maxLoadingItem = mLoadedItem = 0;	// strengthen
		
        s_LogInSuccess = true;
		AccountManager.Instance.Clear();
		InfoManager.Instance.Clear();

		// OnDisconnect becomes the server's disconnect handler until OnDestroy removes it.
		Server.Instance.SetDisconnetCallback(null, OnDisconnect);
        
        // Clearing before enqueuing means a repeat call to Init never leaves stale states behind.
        m_qstate.Clear();
		
		// 동의창 관련 세팅
		if(isShowAgreement > 0 && OptionManager.Instance.CurrentLanguageName == "Korean")
			m_qstate.Enqueue(new TitleStateInfo(AgreeStart, AgreeUpdate, "Title_Agree"));
		
		//버전체크 
        m_qstate.Enqueue(new TitleStateInfo(VersionCheckStart, VersionCheckUpdate, "Title_VerCheck"));
		
		//리소스 로딩 
        m_qstate.Enqueue(new TitleStateInfo(ReourceLoadingStart, ReourceLoadingUpdate, "Title_ReourceLoading"));
		
		//로그인 체크 
        m_qstate.Enqueue(new TitleStateInfo(LogInStart, LogInUpdate, "Title_KaKaoLogin"));

		//로그인체크이후 작업 
        m_qstate.Enqueue(new TitleStateInfo(LoadStageDataStart, LoadStageDataUpdate, "Title_StageJsonLoad"));
        
        //바로 씬 전환 할수 있도록 호출 한다.
        m_qstate.Enqueue(new TitleStateInfo(StartGameScene, null, string.Empty));

		if (bgmClip != null)
		{
			// SetBgm pref: "True" or a missing or empty value plays at volume 1, while "False"
			// still starts the clip but at volume 0; any other stored string starts no music.
			if (PlayerPrefs.GetString("SetBgm") != string.Empty) {
				if (PlayerPrefs.GetString("SetBgm") == "True") {
					AudioManager.Instance.PlayAudioClip(bgmClip, true, false, 1.0f);
				}
				else if(PlayerPrefs.GetString("SetBgm") == "False")		// mute
				{
					AudioManager.Instance.PlayAudioClip(bgmClip, true, false, 0.0f);
				}
			}
			else {
				AudioManager.Instance.PlayAudioClip(bgmClip, true, false, 1.0f);
			}
        }
		
		GlobalUI.Instance.Init();
    }

	private void TempFriendStart()
	{
	}
	
	/// <summary>
	/// When logged in, requests invitable friends, and FriendUpate picks up completion by polling;
	/// when not logged in, calls NextState instead.
	/// </summary>
	private void FriendStart()
	{
		// For receiving
		if(FB.IsLoggedIn)
			FacebookManager.Instance.GetInvitableFBFriends();
		else
			NextState();
	}
	
	/// <summary>
	/// Called every frame from Update whatever the current state; clearing the flag first makes
	/// each completed friend list trigger NextStateFBLocaUserComplete only once.
	/// </summary>
	private void FriendUpate()
	{
		if (FacebookManager.Instance.m_bFriendListCompeted)
		{
			FacebookManager.Instance.m_bFriendListCompeted = false;
			NextStateFBLocaUserComplete();
		}
	}
	
	public void OnPressCancel()
	{
		// Puts the login UI back as LogInStart leaves it, with the gauge hidden and both buttons
		// active and wired to OnClick.
		panelTitle.btnFacebookLogin.SetActive(true);
		panelTitle.btnStart.SetActive(true);
		panelTitle.EnableGauge(false);
		StartLoadingLabel1.gameObject.SetActive(false);

		// Setting this flag makes onLogoutComplete keep the stored UID and PID instead of erasing
		// them, and lets the next start press skip the local-user request.
		AccountManager.Instance.SetAccountChangeTerminated(true);
		
		UIEventListener.Get(panelTitle.btnStart).onClick = OnClick;
		UIEventListener.Get(panelTitle.btnFacebookLogin).onClick = OnClick;
		panelTitle.LabelFBConnectState.text = KeyTextReader.Instance.Get("Connect_Key");

		FacebookManager.Instance.logoutComplete = new FacebookManager.delegateLogoutComplete(onLogoutComplete);
		FacebookManager.Instance.CallFBLogout();
	}

	public void OnPressOverwrite()
	{
		panelProcess.SetActive(true);
		
		// Copies the main player's PID into the temp UID, then asks the server to check the user
		// type with the final flag true; OnCheckUserType handles the reply.
		AccountManager.Instance.SetTempUID(AccountManager.Instance.GetMainPlayerPID());
		Server.Instance.ReqCheckUserType(AccountManager.Instance.GetTempUID(), FacebookManager.Instance.userId, eLoginType.eLoginType_Facebook, true, OnCheckUserType);
	}
	
	public void OnPressLoad()
	{
		panelProcess.SetActive(true);
		// Unlike OnPressOverwrite, this sends the temp UID already stored, which
		// OnIsExistPlatformUser set to the found account's UserID, and passes false.
		Server.Instance.ReqCheckUserType(AccountManager.Instance.GetTempUID(), FacebookManager.Instance.userId, eLoginType.eLoginType_Facebook, false, OnCheckUserType);
	}
	
	private void OnCheckUserType(bool is_success, int error_code, string response_data)
	{
		panelProcess.SetActive(false);
		
		if (is_success)
		{
			// On success, a UserID in the reply becomes the main PID and the temp UID goes back to
			// 0; registration with the Facebook id follows whether or not UserID was present.
			Dictionary<string, object> user_data = Json.Deserialize( response_data ) as Dictionary<string, object>;
			string uid = string.Empty;
			eLoginType login_type = eLoginType.eLoginType_Facebook;
			
			if(user_data.ContainsKey("UserID"))
			{
				uid = System.Convert.ToInt32(user_data["UserID"]).ToString();
				int nPID = System.Convert.ToInt32(user_data["UserID"]);
				AccountManager.Instance.SaveMainPlayerPID(nPID);
				AccountManager.Instance.SetTempUID(0);
			}
			
			Server.Instance.ReqRegister(FacebookManager.Instance.userId, FacebookManager.Instance.userId, FacebookManager.Instance.nickName, login_type, string.Empty, true, OnResRegister);
			
		}else
		{
			// Any failure shows a network error popup whose button resets the scene through
			// NetworkErrorCallback.
			PanelPopupMsg popup = GlobalUI.Instance.PopupMsg;
			popup.Clear();
			popup.SetCallback(NetworkErrorCallback);
			popup.Show(PanelPopupMsg.PopupMsgType.OneButton, KeyTextReader.Instance.Get("Error_Title"), KeyTextReader.Instance.Get("Network_Error_Reset"));
		}
	}
    
    /// <summary>
    /// Advances the state machine; when the queue is empty it clears the current state, so Update
    /// stops calling any state function.
    /// </summary>
    private void NextState()
    {
        if (m_qstate.Count == 0)
		{
            m_CurrentTitleStateInfo = null;
			return;
		}		
		
        m_CurrentTitleStateInfo = m_qstate.Dequeue();
        // The start function runs before m_Statetext is updated, so a start function that reads
        // m_Statetext still sees the previous state's key.
        m_CurrentTitleStateInfo.startFunction();
		m_Statetext = m_CurrentTitleStateInfo.stateText;
    }
	
	void OnClickExit()
	{
		// The session is ended before the application quits.
		AdbrixManager.Instance.EndSession();

		Application.Quit();
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Calls the current state's update function, if there is one, once per frame.
		if (m_CurrentTitleStateInfo != null)
        {
            if (m_CurrentTitleStateInfo.updateFunction != null)
                m_CurrentTitleStateInfo.updateFunction();
        }
		
		FriendUpate();
		UpdateGauge();
		
		// Counts the global click-enable timer down by frame time and clamps it at zero, so it
		// never ends up negative.
		if(UIEventListener._OnClickEnabledTime > 0)
		{
			UIEventListener._OnClickEnabledTime -= Time.deltaTime;
			if(UIEventListener._OnClickEnabledTime <= 0.0f)
				UIEventListener._OnClickEnabledTime = 0.0f;
		}
	}
	
	void UpdateNetworkTimeout()
	{
		if (mTimeReqOut <= System.DateTime.Now)
		{
		}
	}
	
	void onRequesteTimedOut()
	{
		FacebookManager.Instance.CallFBLogout();
		Application.Quit();
	}
	
    private void AgreeStart()
    {		
		// The popup is played only when not logged in to Facebook and the flag equals 1;
		// AgreeUpdate then polls the panel for its active state.
		if(!FB.IsLoggedIn && isShowAgreement == 1)
		{
			UIPopupPanelManager.PlayPopup((UIPopupPanel)panelAgreement);
			return;
		}	
	}
	
	void AgreeUpdate()
	{
		// 동의 창을 닫은 후에 동의창이 출력되지 않도록 설정하기.
		if(!panelAgreement._activeSelf)
		{
			isShowAgreement = 0;
			PlayerPrefs.SetInt("isShowAgreement", 0);
			panelTitle.SetActivate(true);
			NextState();
		}
	}
	
	void VersionCheckStart()
	{
		// Sends the stored UID with the client and resource versions; the step ends in
		// OnResVersionCheck, which calls NextState directly or once patching completes.
		Server.Instance.ReqVersionCheck(AccountManager.Instance.GetMainPlayerUID(), ClientVersion.Version, ResourceManager.Instance.ResourceVersion, OnResVersionCheck);
	}
	
	/// <summary>
	/// Last observed download progress and the time it has stayed unchanged, used by
	/// VersionCheckUpdate to spot a stalled download.
	/// </summary>
	float m_lastResourceProgress;
	float m_timer_resourceHold = 0.0f;
	void VersionCheckUpdate()
	{
		float _thisFrameResourceProgress = WWWManager.Instance.GetCurrentProgress();
		
		panelTitle.SetActivate(true);
		panelTitle.SetGauge(ResourceManager.Instance.PatchProcess, m_Statetext);
		
		// false lock logic
		if((int)(m_lastResourceProgress * 1000) != (int)(_thisFrameResourceProgress * 1000))
		{
			m_timer_resourceHold = 0.0f;
			m_lastResourceProgress = _thisFrameResourceProgress;    
		}
		else
		{
			m_timer_resourceHold += UnityEngine.Time.deltaTime;
		}
		
		// After 29 seconds of accumulated frame time with no movement, the timer and stored
		// progress reset and ResourceManager is told to move back its current WWW object.
		if(m_timer_resourceHold >= 29.0f)
		{
			m_timer_resourceHold = 0.0f;
			m_lastResourceProgress = 0.0f;
			ResourceManager.Instance.MovedBackCurrentWWWObject();
		}
	}
	
	// Force Stage Data Load
	private void LoadStageDataStart()
	{		
		// The key is built from the target area id, so area 3 reads "Area3Stage"; the entry count
		// becomes the gauge denominator.
		string strJsonKey = "Area" + AccountManager.Instance.MainPlayer.targetAreaID + "Stage";
		List<object> milestoneTargetLoadingStageData = InfoManager.Instance.ReadStageJsonData(strJsonKey);
		maxLoadingItem = milestoneTargetLoadingStageData.Count;
		mLoadedItem = 0; // strengthen
		
		StartLoadingLabel1.gameObject.SetActive(false);
		panelTitle.EnableGauge(true);
		panelTitle.SetGauge(0.0f, m_Statetext);
		
		// The coroutine loads this list and then the weekly list, and calls NextState when both
		// are done.
		StartCoroutine(LoadStageJsonProcess(milestoneTargetLoadingStageData));
	}
	
	private void LoadStageDataUpdate()
	{
		// Progress is InfoManager's loaded stage count divided by the target area's entry count
		// set in LoadStageDataStart.
		panelTitle.SetGauge((float)InfoManager.Instance.GetStageJsonCount() / (float)maxLoadingItem, m_Statetext);
	}
	
    private void ReourceLoadingStart()
    {
        StartCoroutine(LoadProcess());
    }
	
	private void ReourceLoadingUpdate()
	{
		// Skips drawing until LoadProcess has set the denominator, which keeps zero out of the
		// division.
		if(maxLoadingItem == 0)		return;
		panelTitle.SetGauge((float)mLoadedItem / (float)maxLoadingItem, m_Statetext);
	}
	
    private void LogInStart()
    {
		bool bGuestLogin = false;
		// Applies the chosen language to Localization before any login UI text is shown.
		Localization.instance.currentLanguage = CommonDefine.CurrentLanaguage;
		
		panelTitle.btnFacebookLogin.SetActive(true);
		panelTitle.btnStart.SetActive(true);
        // Both buttons route to OnClick; this state has no exit of its own and ends only when
        // OnResLogin calls NextState.
        UIEventListener.Get(panelTitle.btnStart).onClick = OnClick;
        UIEventListener.Get(panelTitle.btnFacebookLogin).onClick = OnClick;

        // Login type 0 marks a guest account; the gauge is hidden in both branches, and only the
        // guest flag changes the button label.
        if (AccountManager.Instance.GetMainPlayerLoginType() == 0) // eGuest_login
		{
			bGuestLogin = true;
			panelTitle.EnableGauge(false);
		}
		else
		{
			panelTitle.EnableGauge(false);
		}
		
		panelTitle.LabelFBConnectState.text = KeyTextReader.Instance.Get(bGuestLogin == false && FB.IsLoggedIn ? "LogOut_Key" : "Connect_Key");
	}
	
	void SetNationLanguage()
	{
		string[] sStrNations = new string[]{ "English", "Spanish", "Korean", "German", "French" };
		// OptionManager's language index selects one of five names, so index 2 picks "Korean"; an
		// index outside 0 to 4 throws.
		CommonDefine.CurrentLanaguage = sStrNations[OptionManager.Instance.CurrentLanguage];

		// Loads the fixed text table for that language, for example "Text/EnglishFix".
		KeyTextReader.Instance.Load ("Text/"+CommonDefine.CurrentLanaguage+"Fix");
	}
	
	void SetStartLoadingLabelText(string txt)
	{
		StartLoadingLabel1.text = txt;
	}
	
	void LogInUpdate()
	{
		if( FB.IsLoggedIn && !string.IsNullOrEmpty(FacebookManager.Instance.nickName) )
		{
			SetStartLoadingLabelText(KeyTextReader.Instance.Get("Title_StartState"));
		}
		
		// Keeps the loading label visible exactly when the Facebook button is hidden, flipping it
		// whenever the two disagree.
		if(StartLoadingLabel1.gameObject.activeSelf == true)
		{
			if(panelTitle.btnFacebookLogin.gameObject.activeSelf)
			{
				StartLoadingLabel1.gameObject.SetActive(false);
			}
		}else
		{
			if(panelTitle.btnFacebookLogin.gameObject.activeSelf == false)
			{
				StartLoadingLabel1.gameObject.SetActive(true);
			}
		}
		if(s_LogInSuccess == false)
		{
			panelTitle.EnableGauge(false);
			panelTitle.btnFacebookLogin.SetActive(true);
			
			if(UIEventListener.Get( panelTitle.btnFacebookLogin ).onClick == null)
				UIEventListener.Get(panelTitle.btnFacebookLogin).onClick = OnClick;
			
			SetStartLoadingLabelText(KeyTextReader.Instance.Get("Title_StartState"));
		}
		
		
		// Escape opens an exit confirmation only if that popup is not already showing; its
		// callback OnClickExit quits the app.
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			PanelPopupImgMsg popup = GlobalUI.Instance.PopupImgMsg;
			if(popup._activeSelf == false){
				popup.SetCallback(OnClickExit);
				popup.Show(PanelPopupMsg.PopupMsgType.TwoButton, KeyTextReader.Instance.Get("Popup_Guest_DeleteAccount_Title"), KeyTextReader.Instance.Get("Popup_Msg_Exit_Game"), "ranking_yukichi_sad");
			}
			return;
		}
	}

	void StartGameScene()
	{
		// The inventory query is issued before the synchronous load of the Game scene.
		InAppManager.Instance.QueryInventory();
		Application.LoadLevel("Game");
	}

	private void OnClick(GameObject clicked)
	{
		if (clicked == panelTitle.btnFacebookLogin)
		{
			// Facebook button: a logged-in session is logged out, and when CallFBLogout returns
			// true onLogoutComplete runs right here; otherwise a login starts, whose outcome
			// arrives via onLoginComplete or onLoginCancel.
			s_LogInSuccess = true;
			panelTitle.EnableGauge(false);
			if(!StartLoadingLabel1.gameObject.activeSelf && !FB.IsLoggedIn)
			{
				panelProcess.SetActive(true);
			}
			
			if (FB.IsLoggedIn)
			{
				bool result = FacebookManager.Instance.CallFBLogout();
				panelProcess.SetActive(true);
				if(result)
				{
					onLogoutComplete();
				}
			}
			else
			{
				FacebookManager.Instance.CallFBLogin();
			}
		}
		else if (clicked == panelTitle.btnStart)
		{
			PanelPopupMsg popup = GlobalUI.Instance.PopupMsg;
			
			// Start button: both buttons are hidden and their click handlers removed, so a
			// repeated tap cannot send a second login.
			s_LogInSuccess = true;
			panelTitle.EnableGauge(false);
			panelTitle.btnFacebookLogin.SetActive(false);
			panelTitle.btnStart.SetActive(false);
			UIEventListener.Get(panelTitle.btnStart).onClick = null;
			
			if(!StartLoadingLabel1.gameObject.activeSelf)
			{
				if(!panelTitle.btnFacebookLogin.activeSelf)
				{
					StartLoadingLabel1.gameObject.SetActive(true);
				}
			}
			UIEventListener.Get(panelTitle.btnFacebookLogin).onClick = null;
			// Without a Facebook session this becomes a guest login; with one, it either resumes
			// straight after a cancelled account change or requests the local Facebook user first.
			if( !FB.IsLoggedIn )
			{
				OnProceedGuestLogin();
			}
			else
			{
				if(!panelTitle.btnFacebookLogin.activeSelf)
				{
					StartLoadingLabel1.gameObject.SetActive(true);
				}

				if (AccountManager.Instance.GetAccountChangeTerminated())
				{
					AccountManager.Instance.SetAccountChangeTerminated(false);
					OnOKFacebookLocalUserComplete();
				}
				else
				{
					FacebookManager.Instance.CallFBlocaluser();
				}
				FacebookManager.Instance.FBTrackingEnable(true);
			}
		}
	}

	void OnResetScene()	// 씬을 리셋 시켰을때
	{
		// Clears the loading label and rebuilds the login step's buttons and labels.
		SetStartLoadingLabelText(string.Empty);
		LogInStart();
	}
	
	void OnProceedGuestLogin()
	{
		panelTitle.btnFacebookLogin.SetActive(false);
		s_LogInSuccess = true;
		// Marks the account as guest before GuestLogIn sends any request.
		AccountManager.Instance.accountType = AccountManager.AccountType.eGuest;
		
        GuestLogIn();
	}
	
	void GuestLogIn()
	{
		string strUID = AccountManager.Instance.GetMainPlayerUID();
		
		// A stored UID means the device already has an account, so it logs in; otherwise a guest
		// registration runs, and OnResRegister stores the new ids and then logs in.
		if (string.IsNullOrEmpty(strUID) == false)
		{
			LogIn();
		}
		else
		{
			Server.Instance.ReqRegister(string.Empty, string.Empty, KeyTextReader.Instance.Get("GUEST_NAME"), eLoginType.eLoginType_Guest, string.Empty, true, OnResRegister);
		}
	}
	
	void LogIn()
	{
		// The registered-friend UID list is sent in both cases; Facebook logins send the Facebook
		// nickname and true, while guests send the guest name and the local alarm option.
		List<string> social_uid_list = AccountManager.Instance.GetFriendUIDList(AccountManager.FindFriendType.RegisterdFriend, 0);
		if( FB.IsLoggedIn )
		{
			Server.Instance.ReqLogin(AccountManager.Instance.GetMainPlayerUID(), FacebookManager.Instance.nickName, social_uid_list, 
				ClientVersion.Version, true, OnResLogin);
		}
		else
		{
			Server.Instance.ReqLogin(AccountManager.Instance.GetMainPlayerUID(), KeyTextReader.Instance.Get("GUEST_NAME"), social_uid_list,
				ClientVersion.Version, OptionManager.Instance.isAlarm, OnResLogin);			// 게스트 계정 접속시 로컬의 설정값을 읽도록 함 synchronization setting value when guest-login
		}
	}
	
	void ProcessCancelUnRegister()
	{
	}
	
	void OnResRegister(bool is_success, int error_code, string response_data)
	{
		if (is_success == false)
		{
			panelProcess.SetActive(false);
			
			// Code 43 shows the unregistration-penalty message, and its popup button resets the
			// scene.
			if (error_code == ERROR_CODE_UNREGISTRATION_PENALTY)
			{
				PanelPopupMsg popup = GlobalUI.Instance.PopupMsg;
				popup.Clear();
				popup.SetCallback(NetworkErrorCallback);
				popup.Show(PanelPopupMsg.PopupMsgType.OneButton, KeyTextReader.Instance.Get("Error_Title"), KeyTextReader.Instance.Get("eErrorCode_Failed_HaveUnRegistrationPenalty"));
			}
			else if (error_code == ERROR_CODE_USER_DATA) 
			{
				// For code 51 under Facebook, the login type becomes 1, the stored UID becomes the
				// Facebook id where it differs, and the login runs.
				if (FB.IsLoggedIn)
				{
					string this_uid = AccountManager.Instance.GetMainPlayerUID();
					string fs_uid = FacebookManager.Instance.userId;
					AccountManager.Instance.SaveMainPlayerLoginType(1);
					
					if (this_uid != fs_uid)
					{
						AccountManager.Instance.SaveMainPlayerUID(fs_uid);	    
					}
					LogIn();
					
				} else {
					
					string uid = string.Empty;
					int nUserPID = 0;
					Dictionary<string, object> user_data = Json.Deserialize( response_data ) as Dictionary<string, object>;
					
					if(user_data.ContainsKey("UID"))
					{
						uid = System.Convert.ToString(user_data["UID"]);
						AccountManager.Instance.SaveMainPlayerUID(uid);
					}
					if(user_data.ContainsKey("UserID"))
					{
						nUserPID = System.Convert.ToInt32(user_data["UserID"]);
						AccountManager.Instance.SaveMainPlayerPID(nUserPID);
					}
					
					AccountManager.Instance.SaveMainPlayerLoginType(0);
					LogIn();
				}
			}
			else
			{
		        // Any other failure code shows a login error label and a reset popup.
		        SetStartLoadingLabelText(KeyTextReader.Instance.Get("Title_UidLoginError"));
		        
		        PanelPopupMsg popup = GlobalUI.Instance.PopupMsg;
				popup.Clear();
				popup.SetCallback(NetworkErrorCallback);
				popup.Show(PanelPopupMsg.PopupMsgType.OneButton, KeyTextReader.Instance.Get("Error_Title"), KeyTextReader.Instance.Get("Network_Error_Reset"));
			}
		}
		else
		{
			string uid = string.Empty;
			int nUserPID = 0;
			Dictionary<string, object> user_data = Json.Deserialize( response_data ) as Dictionary<string, object>;
			
			// Ids and login type are saved only when the reply has a UID, and UserID is read only
			// inside that case; the login request is sent either way.
			if(user_data.ContainsKey("UID"))
			{
				uid = System.Convert.ToString(user_data["UID"]);
				AccountManager.Instance.SaveMainPlayerUID(uid);
				if(user_data.ContainsKey("UserID"))
				{
					nUserPID = System.Convert.ToInt32(user_data["UserID"]);
					AccountManager.Instance.SaveMainPlayerPID(nUserPID);
				}

				if (FB.IsLoggedIn)
				{
					AccountManager.Instance.SaveMainPlayerLoginType(1);
				}
				else
				{
					AccountManager.Instance.SaveMainPlayerLoginType(0);
				}
		        
			}
		  	SetStartLoadingLabelText(KeyTextReader.Instance.Get("Title_UidLoginSucess"));
	        LogIn();
		}
	}
	
	void OnCancelUnRegistration(bool is_success, int error_code, string response_data)
	{
		// A failed reply is ignored silently; on success the Facebook id becomes the stored UID
		// before logging in.
		if (is_success == false)
		{
			return;
		}
		AccountManager.Instance.SaveMainPlayerUID(FacebookManager.Instance.userId);
		LogIn();
	}

	void OnResLogin(bool is_success, int error_code, string response_data)
	{
		if (is_success)
        {
            NetCommon.ResLoginUser res = NetCommon.ResLoginUser.Load( new NetCommon.ResLoginUser(), response_data ) as NetCommon.ResLoginUser;
			// Player info uses the Facebook id, nickname and profile image when logged in, and
			// otherwise the stored UID with the guest name and no image.
			if(FB.IsLoggedIn)
			{
				AccountManager.Instance.isHelpMessageConfirmed = false;
				string nn = !FB.IsLoggedIn ? string.Empty : FacebookManager.Instance.nickName;
				AccountManager.Instance.UpdatePlayerInfo(FacebookManager.Instance.userId, nn, FacebookManager.Instance.profileImageUrl, res);
			} else {
				string strUID = AccountManager.Instance.GetMainPlayerUID();
		        AccountManager.Instance.UpdatePlayerInfo(strUID, KeyTextReader.Instance.Get("GUEST_NAME"), string.Empty, res);
			}
			
			
			// The PID from the login reply is saved only when none is stored yet.
			if (AccountManager.Instance.GetMainPlayerPID() == 0)
			{
				AccountManager.Instance.SaveMainPlayerPID(res.UserPID);
			}
				
			AccountManager.Instance.nRemainStageToPopupFB = CommonDefine.ExternValue.GetInt32("LoginFBAfter");
			
			// This is where the login state ends and stage data loading begins.
			NextState();
        }
		else
		{
			PanelPopupMsg popup = GlobalUI.Instance.PopupMsg;
			popup.Clear();
			popup.SetCallback(NetworkErrorCallback);
			popup.Show(PanelPopupMsg.PopupMsgType.OneButton, KeyTextReader.Instance.Get("Error_Title"), KeyTextReader.Instance.Get("Network_Error_Reset"));
		}
	}
	
	void NetworkErrorCallback()
	{
		// Resets the scene with false and 0.0, the same call OnDisconnect makes.
		GlobalUI.Instance.OnResetScene(false, 0.0f);
	}
	
	
	void OnOpenMarket()
	{
		// Opens the store page and then quits the app.
		Application.OpenURL("market://details?id=com.example.puzzlegame");
		Application.Quit();
	}
	
	void OnMaintenance()
	{
		Application.Quit();
	}
	
	void OnOKFacebookLocalUserComplete()
	{
		// Facebook accounts not yet stored as login type 1, or in the middle of an account switch
		// (temp UID set), first ask whether the platform user exists; otherwise registration runs
		// directly.
		if (AccountManager.Instance.GetMainPlayerLoginType() != 1 ||
		    AccountManager.Instance.GetTempUID() != 0)
		{
			Server.Instance.IsExistPlatformUser(FacebookManager.Instance.userId, eLoginType.eLoginType_Facebook, OnIsExistPlatformUser);
		}
		else
		{
			Server.Instance.ReqRegister(FacebookManager.Instance.userId,
			                            FacebookManager.Instance.userId, 
			                            FacebookManager.Instance.nickName,
			                            eLoginType.eLoginType_Facebook, 
			                            string.Empty, true, OnResRegister);
		}
	}
	
	void OnIsExistPlatformUser(bool is_success, int error_code, string response_data)
	{
		// Both buttons are hidden before looking at the reply, whether it succeeded or failed.
		panelTitle.btnStart.SetActive(false);
		panelTitle.btnFacebookLogin.SetActive(false);

		if (is_success)
		{
			Dictionary<string, object> user_data = Json.Deserialize( response_data ) as Dictionary<string, object>;
			bool is_exist = false;
			int last_stage = -1;
			int user_pid = 0;
			string nickname = string.Empty;
			
			if (user_data.ContainsKey("IsExistUser"))
			{
				is_exist = System.Convert.ToBoolean(user_data["IsExistUser"] );
			}
			
			if (is_exist)
			{
				if (user_data.ContainsKey("LastStageNum"))
				{
					last_stage = System.Convert.ToInt32(user_data["LastStageNum"] );
				}
				if (user_data.ContainsKey("NickName"))
				{
					nickname = System.Convert.ToString(user_data["NickName"] );
				}
				if (user_data.ContainsKey("UserID"))
				{
					user_pid = System.Convert.ToInt32(user_data["UserID"] );
					// A found account whose UserID matches the temp UID is registered at once; any
					// other UserID is stored as the temp UID and offered in the replace-data popup
					// with its visible stage and nickname.
					if (user_pid == AccountManager.Instance.GetTempUID())
					{
						Server.Instance.ReqRegister(FacebookManager.Instance.userId, 
							                        FacebookManager.Instance.userId, 
							                        FacebookManager.Instance.nickName, 
							                        eLoginType.eLoginType_Facebook, 
							                        string.Empty, 
							                        true, 
							                        OnResRegister);
					}
					else
					{
						AccountManager.Instance.SetTempUID(user_pid);
						// Hands the popup a reference to this scene before showing it.
						panelUserDataReplace.m_titleScene = this;
						panelUserDataReplace.Show(InfoManager.Instance.GetStageVisibleIndex(last_stage), nickname);
						panelProcess.SetActive(false);
						UIPopupLayerPanel.ClearLayerValue();
					}
				}
			}
			else
			{
				// When no account exists for the Facebook id, the user type is checked with the
				// main PID if it is positive and 0 otherwise, and the final flag true.
				Server.Instance.ReqCheckUserType(AccountManager.Instance.GetMainPlayerPID() > 0 ? AccountManager.Instance.GetMainPlayerPID() : 0, 
				                                 FacebookManager.Instance.userId, 
				                                 eLoginType.eLoginType_Facebook, 
				                                 true, OnCheckUserType);
			}
		}
		else
		{
			// On failure the Facebook session is dropped, and code 87 swaps in the
			// unregistration-penalty message; the popup's callback is OnDisconnect.
			if (FB.IsLoggedIn)
			{
				FB.Logout();
			}
			
			string msg = Localization.Localize("Network_Error_Reset");
			if(error_code == ERROR_CODE_PLATFORM_UNREGISTRATION_PENALTY)
				msg = Localization.Localize("eErrorCode_Failed_HaveUnRegistrationPenalty");
			
			GlobalUI.Instance.ShowMessagebox(PanelPopupMsg.PopupMsgType.OneButton,
			                                 Localization.Localize("Title_UidLoginError"),
			                                 msg,
			                                 OnDisconnect, null);
		}
	}	
	
	void OnResVersionCheck(bool is_success, int error_code, string response_data)
	{
		if (is_success == false)
		{
			switch((eVersionCheckErrorCode)error_code)
			{
				case eVersionCheckErrorCode.eVersionCheckErrorCode_Failed_LowClientVersion :
				{
					PanelPopupMsg popup = GlobalUI.Instance.PopupMsg;
					popup.SetCallback(OnOpenMarket);
					popup.Show(PanelPopupMsg.PopupMsgType.OneButton, KeyTextReader.Instance.Get("Popup_VersionUp_Title"), KeyTextReader.Instance.Get("Popup_VersionUp"));
					break;
				}
				case eVersionCheckErrorCode.eVersionCheckErrorCode_Failed_ClosedServer:
				{			
					// The server's closing message is read from the reply and formatted into the
					// maintenance text; confirming the popup quits the app.
					NetCommon.ResVersionCheck res = NetCommon.ResVersionCheck.Load(new NetCommon.ResVersionCheck(), response_data) as NetCommon.ResVersionCheck;
					
					PanelPopupImgMsg popup = GlobalUI.Instance.PopupImgMsg;
					popup.SetCallback(OnMaintenance);
					popup.Show(PanelPopupMsg.PopupMsgType.OneButton, KeyTextReader.Instance.Get("Popup_ServerMaintenance_Title"), string.Format(KeyTextReader.Instance.Get("Popup_ServerMaintenance"), res.closedservertext), "ranking_yukichi_sad");
					break;
				}
				case eVersionCheckErrorCode.eVersionCheckErrorCode_Failed_Unknow:
				{
					// 리소스 리셋하고 복귀시킴. (비정상적인 리소스 로드)
					ResourceManager.Instance.ResetVersion();
					OnDisconnect();
					break;
				}
				default:
				{
					OnDisconnect();
					break;
				}
			}
			return;
		}
		
		NetCommon.ResVersionCheck res2 = NetCommon.ResVersionCheck.Load(new NetCommon.ResVersionCheck(), response_data) as NetCommon.ResVersionCheck;

		// Later requests go to the login server URL that this reply supplies.
		Server.Instance.SetBaseUrl( res2.loginserverurl );
		// Patching runs only when the server's resource version is newer and file URLs are
		// present; with local 5 and server 7 the patch runs and NextState is passed in as its
		// completion.
		if (ResourceManager.Instance.ResourceVersion < res2.resourceversion && res2.arrresourcefileurl != null)
		{
			// 리소스 패치 진행
			ResourceManager.Instance.ProcessPatch((GalnevexCommon.eServerType)res2.servertype, res2.resourceversion, res2.arrresourcefileurl, NextState);
		}
		else
		{
			NextState();
		}
	}
	
	void OnDeleteAccount()
	{
	}
	
	
	void onAuthorized(bool isAuthorized)
    {
		// The isAgreement pref is set to 1 whatever value isAuthorized has.
		PlayerPrefs.SetInt("isAgreement", 1);	// skip agreements
    }
	
	void onLoginComplete()
	{
        panelTitle.LabelFBConnectState.text = KeyTextReader.Instance.Get("LogOut_Key");
        
        FacebookManager.Instance.FBTrackingEnable(true);
		// Requesting the local user begins the chain onLocalUserComplete, FriendStart,
		// FriendUpate, then NextStateFBLocaUserComplete.
		FacebookManager.Instance.CallFBlocaluser();
		
        // 현재의 디바이스 토큰을 가지고 있는 device를 정리한다.
        GCMManager.DeviceClear();
	}
	
	void onLoginCancel()
	{
		// Input is reactivated only when an InputManager instance exists.
		if(InputManager.Instance != null)
			InputManager.Instance.Activate(true);
		
		panelProcess.SetActive(false);
	}
	
	void onLoginError(string status, string message)
	{
	}
	
	void onLocalUserComplete()
	{
		// Clears the flag so that FriendUpate reacts only to the friend list requested by
		// FriendStart.
		FacebookManager.Instance.m_bFriendListCompeted = false;
		FriendStart();
	}
	
	public void NextStateFBLocaUserComplete()
	{
		// A stored login type of 1 registers straight away; any other type goes through the
		// existence check in OnOKFacebookLocalUserComplete.
		if (AccountManager.Instance.GetMainPlayerLoginType() == 1)
		{
			Server.Instance.ReqRegister(FacebookManager.Instance.userId,
			                            FacebookManager.Instance.userId, 
			                            FacebookManager.Instance.nickName,
			                            eLoginType.eLoginType_Facebook, 
			                            string.Empty, true, OnResRegister);
		}
		else
		{
			OnOKFacebookLocalUserComplete();
		}
		AccountManager.Instance.accountType = AccountManager.AccountType.eFacebook;
	}
	
	void onLocalUserError(string status, string message)
	{
		FacebookManager.Instance.CallFBLogout();
	}
	
	/// <summary>
	/// Returns the account to guest state and clears the temp UID.
	/// </summary>
	void onLogoutComplete()
	{
		panelProcess.SetActive(false);
		panelTitle.LabelFBConnectState.text = KeyTextReader.Instance.Get("Connect_Key");
		AccountManager.Instance.SaveMainPlayerLoginType(0);
		AccountManager.Instance.accountType = AccountManager.AccountType.eGuest;
		AccountManager.Instance.RemoveFBLoginPopupDisable();
		// 로그아웃 이후 창을 다시 체크 해야 함.
		AccountManager.Instance.RemoveCrossPromotionPopupTime();
		AccountManager.Instance.SetTempUID(0);

		// After an account switch was cancelled, the stored UID and PID are kept; otherwise they
		// are erased, so the next start press registers a new guest.
		if (AccountManager.Instance.GetAccountChangeTerminated())
		{
			AccountManager.Instance.SetAccountChangeTerminated(false);
		}
		else
		{
			AccountManager.Instance.SaveMainPlayerUID(string.Empty);
			AccountManager.Instance.SaveMainPlayerPID(0);
		}
        
        // 현재의 디바이스 토큰을 가지고 있는 device를 정리한다.
        GCMManager.DeviceClear();
	}

	void onFriendsComplete()
	{
	}
	
	void onFriendsError(string status, string message)
	{
	}

	void LoadFriendPacket()
	{
		onFriendsComplete();
	}
	
	void OnDisconnect()
	{
        // Logs out of Facebook and then resets the scene; used as the server's disconnect handler
        // and as a handler for several error popups.
        FacebookManager.Instance.CallFBLogout();
		
		GlobalUI.Instance.OnResetScene(false, 0.0f);
	}
	
	void UpdateGauge()
	{
		if(mActivateLastGauge == false)		return;
		
		// The shown rate rises by one unit per second of frame time and never passes the target.
		if(mTargetRate > mCurrRate)
		{
			mCurrRate += UnityEngine.Time.deltaTime;
			mCurrRate = Mathf.Min(mTargetRate, mCurrRate);
		}
		
		panelTitle.SetGauge( mCurrRate, "Title_GameLoad");
		
		// The rate reaches exactly 1.0 only by clamping to a target of 1.0, which StartLoad sets
		// after its loop, so activation waits for that.
		if(mCurrRate == 1.0f)
		{
			mActivateLastGauge = false;
			mAyncOp.allowSceneActivation = true;
		}
	}
	
	IEnumerator StartLoad(string target_scene)
	{
		panelTitle.btnFacebookLogin.SetActive(false);
		StartLoadingLabel1.gameObject.SetActive(false);
		panelTitle.EnableGauge(true);

		mAyncOp = Application.LoadLevelAsync(target_scene);
		// With activation off, the load stops at progress 0.9 until UpdateGauge sets
		// allowSceneActivation.
		mAyncOp.allowSceneActivation = false;
		
		mActivateLastGauge = true;
		mTargetRate = 0.0f;
		mCurrRate = 0.0f;
		
		
		while(mAyncOp.isDone == false)
		{
			mTargetRate = mAyncOp.progress;
			
			// The loop ends either at 0.9 or when isDone; the target then becomes 1.0, so the
			// gauge animates the remaining part.
			if(mAyncOp.progress == 0.9f)
				break;
			
			yield return 0;
		}
		
		mTargetRate = 1.0f;
	}
	
	IEnumerator LoadProcess()
	{
		List<Defines.VoidDelegate> _list = new List<Defines.VoidDelegate>();
		
		InfoManager.Instance.GetLoadingFuncs(ref _list);
		// With four loading functions the denominator is 5, so the loop runs while mLoadedItem is
		// below 4 and the gauge stops at 4/5 = 0.8 before NextState.
		maxLoadingItem = _list.Count + 1;
		
		yield return 0;
		
		// Runs one loading function per frame so that the gauge can redraw between them.
		while(mLoadedItem < (maxLoadingItem-1))
        {
			_list[mLoadedItem]();
			
			mLoadedItem++;
            yield return 0;
        }
		
		NextState();
	}
	
	IEnumerator LoadStageJsonProcess(List<object> _list_normal)
	{
		// Target-area stages load with true, then the weekly list with false; NextState runs only
		// after both coroutines finish.
		yield return StartCoroutine (InfoManager.Instance.LoadStageJsonData(_list_normal, true));
		yield return StartCoroutine (InfoManager.Instance.LoadStageJsonData(InfoManager.Instance.ReadStageJsonData("weekly"), false));
		NextState();
	}
}
