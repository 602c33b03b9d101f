using UnityEngine;
using System.Collections.Generic;
using GalnevexMiniJSON;

/// <summary>
/// Facebook login from inside the game, the same steps as TitleScene's: FB login, the local
/// user, the friend list, then the server's account check, registration and login. When the
/// Facebook id already has another account, PanelPopupUserDataFound asks, and its Load or
/// Overwrite comes back here.
/// </summary>
public class LoginManager : MonoBehaviour
{
	private static LoginManager instance;

	/// <summary>
	/// Which screen started the login.
	/// </summary>
	public ETypeCalledUI eCalledUIType;
	/// <summary>
	/// Reset to the title after the login, so every screen reloads with the Facebook account.
	/// Skipped when onLoginSuccess is set: that caller carries on by itself.
	/// </summary>
	public bool isResetNeed;
	public Defines.VoidDelegate onLoginSuccess;
	/// <summary>
	/// Called once when the login is cancelled or fails, so the caller's flow can go on.
	/// </summary>
	public Defines.VoidDelegate outsideClassDelegate;

	private bool m_isWaitFriendList = false;

	public static LoginManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType(typeof(LoginManager)) as LoginManager;

				if (instance == null)
				{
					GameObject obj = new GameObject("LoginManager");
					instance = obj.AddComponent<LoginManager>();
				}
			}
			return instance;
		}
	}

	private void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	void Update()
	{
		// GetInvitableFBFriends reports only through this flag.
		if (m_isWaitFriendList && FacebookManager.Instance.m_bFriendListCompeted)
		{
			m_isWaitFriendList = false;
			FacebookManager.Instance.m_bFriendListCompeted = false;
			OnFriendListComplete();
		}
	}

	public void FacebookLogin()
	{
		// The title scene's handlers stay on FacebookManager after it is gone, so they are taken
		// over here for this login.
		FacebookManager fb = FacebookManager.Instance;
		fb.loginComplete = OnLoginComplete;
		fb.loginCancel = OnLoginCancel;
		fb.loginError = OnLoginError;
		fb.localUserComplete = OnLocalUserComplete;
		fb.localUserError = OnLoginError;
		fb.logoutComplete = OnLogoutComplete;

		fb.CallFBLogin();
	}

	/// <summary>
	/// Leaves Facebook and stays on the current account when SetAccountChangeTerminated(true) was
	/// called first; otherwise the stored UID and PID are wiped as on the title.
	/// </summary>
	public void FacebookLogout()
	{
		FacebookManager.Instance.logoutComplete = OnLogoutComplete;
		FacebookManager.Instance.CallFBLogout();
	}

	public void OnPressOverwrite()
	{
		AccountManager.Instance.SetTempUID(AccountManager.Instance.GetMainPlayerPID());
		Server.Instance.ReqCheckUserType(AccountManager.Instance.GetTempUID(), FacebookManager.Instance.userId, eLoginType.eLoginType_Facebook, true, OnCheckUserType);
	}

	public void OnPressLoad()
	{
		Server.Instance.ReqCheckUserType(AccountManager.Instance.GetTempUID(), FacebookManager.Instance.userId, eLoginType.eLoginType_Facebook, false, OnCheckUserType);
	}

	void OnLoginComplete()
	{
		FacebookManager.Instance.FBTrackingEnable(true);
		FacebookManager.Instance.CallFBlocaluser();
		GCMManager.DeviceClear();
	}

	void OnLoginCancel()
	{
		InputManager.Instance.Activate(true);

		if (outsideClassDelegate != null)
		{
			Defines.VoidDelegate del = outsideClassDelegate;
			outsideClassDelegate = null;
			del();
		}
	}

	void OnLoginError(string status, string message)
	{
		if (FB.IsLoggedIn)
			FB.Logout();

		OnLoginCancel();
	}

	void OnLocalUserComplete()
	{
		FacebookManager.Instance.m_bFriendListCompeted = false;
		m_isWaitFriendList = true;
		FacebookManager.Instance.GetInvitableFBFriends();
	}

	void OnFriendListComplete()
	{
		AccountManager.Instance.accountType = AccountManager.AccountType.eFacebook;

		if (AccountManager.Instance.GetMainPlayerLoginType() == 1)
			Register();
		else
			Server.Instance.IsExistPlatformUser(FacebookManager.Instance.userId, eLoginType.eLoginType_Facebook, OnIsExistPlatformUser);
	}

	void OnIsExistPlatformUser(bool is_success, int error_code, string response_data)
	{
		if (!is_success)
		{
			if (FB.IsLoggedIn)
				FB.Logout();

			ShowNetworkError();
			return;
		}

		Dictionary<string, object> user_data = Json.Deserialize(response_data) as Dictionary<string, object>;

		if (user_data.ContainsKey("IsExistUser") && System.Convert.ToBoolean(user_data["IsExistUser"]))
		{
			int user_pid = System.Convert.ToInt32(user_data["UserID"]);
			if (user_pid == AccountManager.Instance.GetTempUID())
			{
				Register();
			}
			else
			{
				// Another account has this Facebook id: its PID waits as the temp UID until the
				// player loads it or cancels.
				AccountManager.Instance.SetTempUID(user_pid);

				int last_stage = user_data.ContainsKey("LastStageNum") ? System.Convert.ToInt32(user_data["LastStageNum"]) : -1;
				string nickname = user_data.ContainsKey("NickName") ? System.Convert.ToString(user_data["NickName"]) : string.Empty;

				PanelPopupUserDataFound panel = OutGameUI.Instance.GetPopupPanel(OutGameUI.PopupType.ConfirmExistAccount) as PanelPopupUserDataFound;
				panel.Show(InfoManager.Instance.GetStageVisibleIndex(last_stage), nickname);
				InputManager.Instance.Activate(true);
			}
		}
		else
		{
			// No account yet: the current one is linked to the Facebook id.
			int pid = AccountManager.Instance.GetMainPlayerPID();
			Server.Instance.ReqCheckUserType(pid > 0 ? pid : 0, FacebookManager.Instance.userId, eLoginType.eLoginType_Facebook, true, OnCheckUserType);
		}
	}

	void OnCheckUserType(bool is_success, int error_code, string response_data)
	{
		if (!is_success)
		{
			ShowNetworkError();
			return;
		}

		Dictionary<string, object> user_data = Json.Deserialize(response_data) as Dictionary<string, object>;
		if (user_data.ContainsKey("UserID"))
		{
			AccountManager.Instance.SaveMainPlayerPID(System.Convert.ToInt32(user_data["UserID"]));
			AccountManager.Instance.SetTempUID(0);
		}

		Register();
	}

	void Register()
	{
		FacebookManager fb = FacebookManager.Instance;
		Server.Instance.ReqRegister(fb.userId, fb.userId, fb.nickName, eLoginType.eLoginType_Facebook, string.Empty, true, OnResRegister);
	}

	/// <summary>
	/// Error 51 means the Facebook id is registered already: its account is logged in.
	/// </summary>
	void OnResRegister(bool is_success, int error_code, string response_data)
	{
		if (is_success)
		{
			Dictionary<string, object> user_data = Json.Deserialize(response_data) as Dictionary<string, object>;
			if (user_data.ContainsKey("UID"))
			{
				AccountManager.Instance.SaveMainPlayerUID(System.Convert.ToString(user_data["UID"]));
				if (user_data.ContainsKey("UserID"))
					AccountManager.Instance.SaveMainPlayerPID(System.Convert.ToInt32(user_data["UserID"]));
			}
		}
		else if (error_code == 51)
		{
			AccountManager.Instance.SaveMainPlayerUID(FacebookManager.Instance.userId);
		}
		else
		{
			ShowNetworkError();
			return;
		}

		AccountManager.Instance.SaveMainPlayerLoginType(1);

		List<string> social_uid_list = AccountManager.Instance.GetFriendUIDList(AccountManager.FindFriendType.RegisterdFriend, 0);
		Server.Instance.ReqLogin(AccountManager.Instance.GetMainPlayerUID(), FacebookManager.Instance.nickName, social_uid_list,
			ClientVersion.Version, true, OnResLogin);
	}

	void OnResLogin(bool is_success, int error_code, string response_data)
	{
		if (!is_success)
		{
			ShowNetworkError();
			return;
		}

		NetCommon.ResLoginUser res = NetCommon.ResLoginUser.Load(new NetCommon.ResLoginUser(), response_data) as NetCommon.ResLoginUser;
		FacebookManager fb = FacebookManager.Instance;
		AccountManager.Instance.isHelpMessageConfirmed = false;
		AccountManager.Instance.UpdatePlayerInfo(fb.userId, fb.nickName, fb.profileImageUrl, res);

		if (AccountManager.Instance.GetMainPlayerPID() == 0)
			AccountManager.Instance.SaveMainPlayerPID(res.UserPID);

		outsideClassDelegate = null;
		InputManager.Instance.Activate(true);

		if (onLoginSuccess != null)
			onLoginSuccess();
		else if (isResetNeed)
			GlobalUI.Instance.OnResetScene(false, 0f);
	}

	void OnLogoutComplete()
	{
		AccountManager.Instance.SaveMainPlayerLoginType(0);
		AccountManager.Instance.accountType = AccountManager.AccountType.eGuest;
		AccountManager.Instance.RemoveFBLoginPopupDisable();
		AccountManager.Instance.RemoveCrossPromotionPopupTime();
		AccountManager.Instance.SetTempUID(0);

		if (AccountManager.Instance.GetAccountChangeTerminated())
		{
			AccountManager.Instance.SetAccountChangeTerminated(false);
		}
		else
		{
			AccountManager.Instance.SaveMainPlayerUID(string.Empty);
			AccountManager.Instance.SaveMainPlayerPID(0);
		}

		GCMManager.DeviceClear();
		outsideClassDelegate = null;
		InputManager.Instance.Activate(true);
	}

	void ShowNetworkError()
	{
		GlobalUI.Instance.ShowMessagebox(PanelPopupMsg.PopupMsgType.OneButton, Localization.Localize("Error_Title"),
			Localization.Localize("Network_Error_Reset"), OnNetworkError);
	}

	void OnNetworkError()
	{
		GlobalUI.Instance.OnResetScene(false, 0f);
	}
}
