/*
 * Wraps the Facebook SDK in a persistent singleton component. It initializes the SDK after a short
 * delay, logs in and out, loads the local user and friend lists, and sends feeds, app requests and
 * invites. Feed, profile and app-request calls first set m_eCurLoadingState and then go through
 * ResultCallback, which hands the response to a per-operation handler chosen by that state, so
 * only one such call should be pending at a time. Each handler classifies the JSON with IsSuccess
 * and fires the matching public delegate if one is assigned. Friend lists load as a chain:
 * invitable friends, then app-installed friends, then a merged, name-sorted list copied into
 * AccountManager's friend list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Facebook;

public class FacebookManager : MonoBehaviour
{
	/// <summary>
	/// Graph API request paths and the JSON keys that the response parsers below look up.
	/// </summary>
	private struct FaceBookApiDefine
	{
		public const string stMe = "me";
		public const string stFriends = "v2.4/me/friends";
		public const string stAppInstalledFriends = "me/friends?fields=name,installed,picture";
		public const string stInvitableFriends = "v2.4/me/invitable_friends?limit=5000";

		public const string stLogin = "is_logged_in";
		public const string stCancel = "cancelled";
		public const string stError = "error";
		public const string stErrorCode = "error_code";
		public const string stID = "id";
		public const string stName = "name";
		public const string stfirst_name = "first_name";
	}

	// public delegate 
	public delegate void delegateAuthorized(bool authorized);
	public delegate void delegateLoginComplete();
	public delegate void delegateLoginCancel();
	public delegate void delegateLoginError(string status, string message);
	public delegate void delegateLogoutComplete();
	public delegate void delegateLocalUserComplete();
	public delegate void delegateLocalUserError(string status, string message);
	public delegate void delegateSendSocialPointComplete();
	public delegate void delegateSendSocialPointError(string status, string message);
	public delegate void delegateSendSocialPointCancel();
	public delegate void delegateSendInviteComplete();
	public delegate void delegateSendInviteError(string status, string message);
	public delegate void delegateSendInviteCancel();
	public delegate void delegateSendBoastComplete();
	public delegate void delegateSendBoastCancel();
	public delegate void delegateSendBoastError(string status, string message);
	public delegate void delegateSendFBMessageGamePlaySuccess();
	public delegate void delegateSendFBMessageGamePlayError();
	public delegate void delegateSendFBMessageGamePlayCancel();

	/// <summary>
	/// Callbacks the caller assigns. Every invocation is guarded by a null check, so an unassigned
	/// callback is simply skipped. These are multicast delegates, so += adds handlers and =
	/// replaces them.
	/// </summary>
	public delegateAuthorized authorized;
	public delegateLoginComplete loginComplete;
	public delegateLoginCancel loginCancel;
	public delegateLoginError loginError;
	public delegateLocalUserComplete localUserComplete;
	public delegateLocalUserError localUserError;
	public delegateLogoutComplete logoutComplete;
	public delegateSendSocialPointComplete sendSocialPointComplete;
	public delegateSendSocialPointError sendSocialPointError;
	public delegateSendSocialPointCancel sendSocialPointCancel;
	public delegateSendInviteComplete sendInviteComplete;
	public delegateSendInviteError sendInviteError;
	public delegateSendInviteCancel sendInviteCancel;
	public delegateSendBoastComplete sendBoastComplete;
	public delegateSendBoastCancel sendBoastCancel;
	public delegateSendBoastError sendBoastError;
	public delegateSendFBMessageGamePlaySuccess sendGamePlayMessageSuccess;
	public delegateSendFBMessageGamePlayCancel sendGamePlayMessageCancel;
	public delegateSendFBMessageGamePlayError sendGamePlayMessageError;

	//Profile photo URL
	private const string FACEBOOK_GRAPH_URL = "https://graph.facebook.com/";

	//Profile ImageUrl
	public const string strBoastImageUrl = "http://event.example:25000/bannerNotice/";

	/// <summary>
	/// Tags which request is waiting in ResultCallback. ResultDelegate and ResultError switch on it
	/// to pick the handler and callback.
	/// </summary>
	enum SOCILA_STATE
	{
		SC_NONE = -1,
		SC_LOGIN = 0,
		SC_LOGOUT,
		SC_ME,
		SC_INVITE_FRIEND_LIST,
		SC_FRIEND_LIST,
		SC_INVITE_FRIEND,
		SC_SEND_SOCIAL_POINT,
		SC_BOAST,
		SC_GAMEPLAY_MESSAGE,
	};

	/// <summary>
	/// Outcome of IsSuccess, used by every Response* handler to choose between the error, cancel
	/// and complete callbacks.
	/// </summary>
	enum RESULT_STATE
	{
		CANCEL = 0,
		SUCCESS,
		ERROR
	}

	private static FacebookManager _instance = null;
	public static FacebookManager Instance
	{
		get
		{
			// Lazy lookup: first any FacebookManager already in the scene, otherwise a new
			// GameObject carrying one. Awake also assigns _instance, so the most recently awakened
			// component becomes the instance.
			if (null == _instance)
			{
				_instance = FindObjectOfType(typeof(FacebookManager)) as FacebookManager;

				if (null == _instance)
				{
					GameObject obj = new GameObject("FacebookManager");
					_instance = obj.AddComponent<FacebookManager>();
				}
			}
			return _instance;
		}
	}

	// 초대할 친구(invite_token 이 있는) 리스트
	public List<string> ListInvitedFBfriends = new List<string>();
	/// <summary>
	/// Facebook user id.
	/// </summary>
	public string userId { get; private set; }

	/// <summary>
	/// facebook name
	/// </summary>
	public string nickName { get; private set; }

	/// <summary>
	/// facebook first_name
	/// </summary>
	public string FirstName { get; private set; }

	/// <summary>
	/// Profile image url. Expires every 60 minutes.
	/// </summary>
	public string profileImageUrl { get; private set; }

	/// <summary>
	/// Invitable friends, app-installed friends, and their merge. ProcessTotalFriendList rebuilds
	/// the merged list from the other two.
	/// </summary>
	public List<FBFriend> m_listInvitableFriendList = new List<FBFriend>();
	public List<FBFriend> m_listTotalFBFriendList = new List<FBFriend>();
	public List<FBFriend> m_listAppInstalledFriendList = new List<FBFriend>();

	public List<string> m_listFriendUIDToRequest = new List<string>();

	/// <summary>
	/// Set true only at the end of ProcessTotalFriendList and reset only in Awake, so once set it
	/// stays true across later reloads.
	/// </summary>
	public bool m_bFriendListCompeted = false;


	/// <summary>
	/// Relative page paths built from the paging cursors. ResponseGetInvitableFriendList clears
	/// them at its start and refills them.
	/// </summary>
	private string m_strPrePageURL;
	private string m_strNextPageURL;

	private bool m_bIsFirstPage = false;
	private bool m_bIsLastSPage = false;

	// 현재 로딩 상태
	SOCILA_STATE m_eCurLoadingState;

	// 스테이트가 Success가 되야 facebok 연동 완료
	private bool m_isFacebookInit = false;

	public bool IsFacebookInit
	{
		get
		{
			return m_isFacebookInit;
		}
	}

	// Use this for initialization
	void Awake () {
		gameObject.name = "FacebookManager";
		_instance = this;
		// Keeps this manager alive across scene loads so pending SDK callbacks still find it.
		DontDestroyOnLoad(this);

		m_isFacebookInit = false;
		m_bFriendListCompeted = false;
	}

	/// <summary>
	/// FB 매니저의 Init이 아직 실행하지 않고 있다면 실행한다.
	/// </summary>
	public void CallFBInit()
	{
		if (false == m_isFacebookInit)
		{
			FB.Init(this.OnInitComplete, this.OnHideUnity);
		}
	}

	IEnumerator Start()
	{
		// Waits one second after Start before initializing the SDK.
		yield return new WaitForSeconds(1.0f);
		CallFBInit();
	}

	/// <summary>
	/// Facebook을 초기화 시킨 후 실행된다.
	/// </summary>
	void OnInitComplete()
	{
		// Marks the SDK as initialized so CallFBInit will not call FB.Init again. It then reports
		// the current login state to authorized and schedules ActivateApp after a further
		// one-second delay.
		m_isFacebookInit = true;

		if(authorized != null)
			authorized(FB.IsLoggedIn);

		StartCoroutine(FBPublishInstallAsync());
	}

	void OnHideUnity(bool isGameShown)
	{
	}

	IEnumerator FBPublishInstallAsync()
	{
		yield return new WaitForSeconds(1f);
		CallFBPublishInstall();
	}

	public void CallFBPublishInstall()
	{
		FB.ActivateApp();
	}

	/// <summary>
	/// 한번도 활성화된적이 없는 광고 식별자(ildfa)에 대해 불리워짐
	/// 활성화된 적이 있는 광고 식별자이면 안불림
	/// </summary>
	/// <param name="result"></param>
	private void PublishComplete(FBResult result)
	{
	}

	/// <summary>
	/// Call FB Login
	/// Called from FBLoginHandler component.
	/// </summary>
	public void CallFBLogin()
	{
		// Requests the public profile, email and friend list permissions in one login dialog.
		FB.Login("public_profile,email,user_friends", LoginCallback);
	}

	/// <summary>
	/// Reponse of login. Failed or success.
	/// </summary>
	/// <param name='result'>
	/// If successful IFacebookResult contains accessToken.
	/// If failed IFacebookResult contains error codes.
	/// </param>
	void LoginCallback(FBResult result)
	{
		string loginStatus = string.Empty;

		// Checked in order: an SDK error goes to loginError, a result with no logged-in session
		// counts as a cancel, and anything else is success. loginStatus only carries the error
		// text.
		if (null != result.Error)
		{
			loginStatus = "Error Response:\n" + result.Error;

			if (loginError != null)
				loginError("Error Response", loginStatus);
		}
		else if (FB.IsLoggedIn == false)
		{
			if (loginCancel != null)
				loginCancel();
		}
		else
		{
			loginStatus = "Login was successful!";

			if (loginComplete != null)
				loginComplete();
		}
	}

	public bool CallFBLogout()
	{
		// Returns false without calling the SDK when no one is logged in. Otherwise it logs out,
		// clears userId, nickName and profileImageUrl (FirstName is left unchanged), and fires
		// logoutComplete.
		if (FB.IsLoggedIn == false)
			return false;

		FB.Logout();
		InitLocalUser();

		if (logoutComplete != null)
			logoutComplete();

		return true;
	}

	/// <summary>
	/// Result call back handler. Result from AppRequest. Called AppRequest, Share 
	/// Error = string, Facebook error information, IAppRequestResult
	/// </summary>
	/// <param name='result'></param>
	void ResultCallback(FBResult result)
	{
		// A transport error goes to ResultError and response text goes to ResultDelegate. Both
		// route by m_eCurLoadingState, which the caller must have set before the SDK call.
		if (null != result.Error)
			ResultError(result.Error);
		else
			ResultDelegate(result.Text);
	}

	/// <summary>
	/// Send Feed
	/// </summary>
	public void SendFBFeed(string FeedToId = "", string FeedLink = "", string FeedLinkName = "", string FeedLinkCaption = "", string FeedLinkDescription = "", string FeedPicture = "")
	{
		// Setting SC_BOAST routes the dialog result to ResponseBoast. Every parameter defaults to
		// an empty string.
		m_eCurLoadingState = SOCILA_STATE.SC_BOAST;

		FB.Feed(FeedToId, FeedLink, FeedLinkName, FeedLinkCaption, FeedLinkDescription, FeedPicture, string.Empty, string.Empty, string.Empty, string.Empty, null, ResultCallback);
	}

	void ResponseBoast(string strResult)
	{
		//{"post_id": "123456"}
		//{"cancelled", true}

		RESULT_STATE eResult = IsSuccess(strResult);
		if (eResult == RESULT_STATE.ERROR)
		{
			if (sendBoastError != null)
				sendBoastError("Error Response", "Boast");
		}
		else if (eResult == RESULT_STATE.CANCEL)
		{
			if (sendBoastCancel != null)
				sendBoastCancel();
		}
		else if (eResult == RESULT_STATE.SUCCESS)
		{
			if (sendBoastComplete != null)
				sendBoastComplete();
		}
	}

	/// <summary>
	/// Expects a JSON object and checks keys in order. An "error" key gives CANCEL if the raw text
	/// contains "facebookErrorCode: 4201,", otherwise ERROR. An "error_code" key gives CANCEL when
	/// its value prints as "4201", otherwise ERROR. A "cancelled" key gives CANCEL. Anything else
	/// is SUCCESS. For example, {"post_id":"1"} is SUCCESS, and {"error_code":4201} becomes "4201"
	/// and so CANCEL.
	/// </summary>
	RESULT_STATE IsSuccess(string strResult)
	{
		Dictionary<string, object> dict = GalnevexMiniJSON.Json.Deserialize(strResult) as Dictionary<string, object>;

		if (dict.ContainsKey(FaceBookApiDefine.stError))
		{
			// Matches on the raw response text, not on a parsed field, so the spacing and trailing
			// comma must match exactly.
			if (strResult.Contains("facebookErrorCode: 4201,"))
				return RESULT_STATE.CANCEL;

			return RESULT_STATE.ERROR;
		}
		else if (dict.ContainsKey(FaceBookApiDefine.stErrorCode))
		{
			string strErrorCode = dict[FaceBookApiDefine.stErrorCode].ToString();
			if (strErrorCode.Equals("4201"))
				return RESULT_STATE.CANCEL;

			return RESULT_STATE.ERROR;
		}
		else if (dict.ContainsKey(FaceBookApiDefine.stCancel))
			return RESULT_STATE.CANCEL;

		return RESULT_STATE.SUCCESS;
	}

	void InitLocalUser()
	{
		userId = string.Empty;
		nickName = string.Empty;
		profileImageUrl = string.Empty;
	}

	public bool CallFBlocaluser()
	{
		if (FB.IsLoggedIn == false)
			return false;

		m_eCurLoadingState = SOCILA_STATE.SC_ME;
		// The "me" response arrives through ResultCallback and ResponseMyInfo because the state is
		// set to SC_ME just before.
		FB.API(FaceBookApiDefine.stMe, HttpMethod.GET, ResultCallback);

		return true;
	}

	void ResponseMyInfo(string strResult)
	{
		// Only ERROR is a failure here. A CANCEL result is still parsed as profile data and
		// reported through localUserComplete.
		RESULT_STATE eResult = IsSuccess(strResult);
		if (eResult == RESULT_STATE.ERROR)
		{
			if (localUserError != null)
				localUserError("Error Response", "Player Info");
		}
		else
		{
			SetMyInfostring(strResult);

			if (localUserComplete != null)
				localUserComplete();
		}
	}

	/// <summary>
	/// Missing keys leave the previous values in place. The picture URL is always rebuilt from
	/// whatever userId holds, so an id of "42" gives the Graph base plus "42/picture".
	/// </summary>
	void SetMyInfostring(string stMyInfo)
	{
		Dictionary<string, object> dict = GalnevexMiniJSON.Json.Deserialize(stMyInfo) as Dictionary<string, object>;

		if (dict.ContainsKey(FaceBookApiDefine.stID))
			userId = dict[FaceBookApiDefine.stID].ToString();

		if (dict.ContainsKey(FaceBookApiDefine.stName))
			nickName = dict[FaceBookApiDefine.stName].ToString();

		if (dict.ContainsKey(FaceBookApiDefine.stfirst_name))
			FirstName = dict[FaceBookApiDefine.stfirst_name].ToString();

		profileImageUrl = FACEBOOK_GRAPH_URL + userId + "/picture";

	}

	public void GetAppFBFriends()
	{
		if (FB.IsLoggedIn == false)
			return;

		FB.API(FaceBookApiDefine.stAppInstalledFriends, HttpMethod.GET, ResponseGetFBAppFriendList);
	}

	/// <summary>
	/// Clears the installed list, then adds each entry that has an "id" with isAppInstalled set to
	/// true, taking the photo from picture.data.url when present. ProcessTotalFriendList runs even
	/// if the text did not parse, so the merged list is rebuilt from whatever the invitable list
	/// currently holds.
	/// </summary>
	void ResponseGetFBAppFriendList(FBResult result)
	{
		string stResult = result.Text;

		m_listAppInstalledFriendList.Clear();

		Dictionary<string, object> dict = GalnevexMiniJSON.Json.Deserialize(stResult) as Dictionary<string, object>;

		if (dict != null && dict.ContainsKey("data"))
		{
			List<object> siblingList = (List<object>)(dict["data"]);

			foreach (var user in siblingList)
			{
				var dictUser = (Dictionary<string, object>)user;

				if (dictUser.ContainsKey("id"))
				{
					string strID = dictUser["id"].ToString();
					string strName = dictUser["name"].ToString();

					FBFriend fbFriend = new FBFriend();
					
					if(dictUser.ContainsKey("picture"))
					{
						var dataPhoto = dictUser["picture"] as Dictionary<string, object>;
						if (dataPhoto.ContainsKey("data"))
						{
							var dataInfo = (Dictionary<string, object>)(dataPhoto["data"]);
							bool is_silhouette = System.Convert.ToBoolean(dataInfo["is_silhouette"]);
							string url = dataInfo["url"].ToString();
							fbFriend.profileImageUrl = url;
						}
					}

					fbFriend.nickname = strName;
					fbFriend.userid = strID;
					fbFriend.isAppInstalled = true;

					// 앱이 깔린 페이스북 친구에 adding
					m_listAppInstalledFriendList.Add(fbFriend);
				}
			}
		}
		ProcessTotalFriendList();
	}

	public void GetInvitableFBFriends()
	{
		if (FB.IsLoggedIn == false)
			return;

		FB.API(FaceBookApiDefine.stInvitableFriends, HttpMethod.GET, ResponseGetInvitableFriendList);
	}

	/// <summary>
	/// Clears the invitable list and page paths, then adds every entry that has an "id", leaving
	/// isAppInstalled at its default. It ends by requesting app-installed friends, so a single
	/// GetInvitableFBFriends call drives the whole chain through to ProcessTotalFriendList.
	/// </summary>
	void ResponseGetInvitableFriendList(FBResult result)
	{
		string stResult = result.Text;

		m_listInvitableFriendList.Clear();

		m_strPrePageURL = string.Empty;
		m_strNextPageURL = string.Empty;

		Dictionary<string, object> dic = GalnevexMiniJSON.Json.Deserialize(stResult) as Dictionary<string, object>;
		List<object> listData;
		Dictionary<string, object> dataDic;

		if (dic != null && dic.ContainsKey("data"))
		{
			listData = (List<object>)(dic["data"]);

			foreach(var data in listData)
			{
				dataDic = (Dictionary<string, object>)data;

				if (dataDic.ContainsKey("id"))
				{
					string strID = dataDic["id"].ToString();
					string strName = dataDic["name"].ToString();

					FBFriend fbFriend = new FBFriend();

					if (dataDic.ContainsKey("picture"))
					{
						var dataPhoto = dataDic["picture"] as Dictionary<string, object>;
						if (dataPhoto.ContainsKey("data"))
						{
							var dataInfo = (Dictionary<string, object>)(dataPhoto["data"]);
							bool is_silhouette = System.Convert.ToBoolean(dataInfo["is_silhouette"]);
							string url = dataInfo["url"].ToString();
							fbFriend.profileImageUrl = url;
						}
					}
					fbFriend.nickname = strName;
					fbFriend.userid = strID;

					m_listInvitableFriendList.Add(fbFriend);
				}
				else if (dataDic.ContainsKey("paging"))
				{
					// Builds the previous and next page paths with a page size of 12 from the
					// before and after cursors.
					var dicPaging = (Dictionary<string, object>)dic["paging"];
					if (dicPaging.ContainsKey("cursors"))
					{
						var dicNextPageURL = (Dictionary<string, object>)dicPaging["cursors"];
						if (dicNextPageURL.ContainsKey("before"))
						{
							Dictionary<string, object> url = (Dictionary<string, object>)dicNextPageURL["before"];

							string strTemp = "me/invitable_friends?pretty=0&limit=12&before=";
							strTemp += url["before"].ToString();
							m_strPrePageURL = strTemp;
						}

						if (dicNextPageURL.ContainsKey("after"))
						{
							Dictionary<string, object> url = (Dictionary<string, object>)dicNextPageURL["after"];

							string strTemp = "me/invitable_friends?pretty=0&limit=12&after=";
							strTemp += url["after"].ToString();
							m_strNextPageURL = strTemp;
						}	
					}
				}

			}
		}
		Instance.GetAppFBFriends();
	}

	/// <summary>
	/// 총 페이스북 친구 리스트를 만든다
	/// </summary>
	public void ProcessTotalFriendList()
	{
		// Invitable friends are appended first, then installed ones, and the whole list is sorted
		// by name. It then replaces AccountManager's friend list with PlayerInfo copies, where
		// hashedUID receives the same raw id as UID and isRegistered mirrors isAppInstalled.
		m_listTotalFBFriendList.Clear();
		
		foreach( var friend in m_listInvitableFriendList )
			m_listTotalFBFriendList.Add(friend);

		foreach( var friend in m_listAppInstalledFriendList )
			m_listTotalFBFriendList.Add(friend);

		sortList();

		// FBFriend를 PlayerInfo로 변환
		AccountManager.Instance.listFriends.Clear();

		foreach( var friend in m_listTotalFBFriendList )
		{
			Defines.PlayerInfo info = new Defines.PlayerInfo();

			info.UID = friend.userid;
			info.hashedUID = friend.userid;
			info.photoURL = friend.profileImageUrl;
			info.name = friend.nickname;
			info.isRegistered = friend.isAppInstalled;

			AccountManager.Instance.listFriends.Add(info);
		}

		m_bFriendListCompeted = true;
	}

	/// <summary>
	/// 친구들을 이름 순으로 정렬한다
	/// </summary>
	void sortList()
	{
		// Uses culture-sensitive string.Compare. A null nickname sorts before any non-null name.
		m_listTotalFBFriendList.Sort(delegate(FBFriend x, FBFriend y)
		{
			return string.Compare(x.nickname, y.nickname);
		});
	}

	/// <summary>
	/// FB 초대 다이얼로그 표시
	/// </summary>
	/// <param name="ListInvite"> 초대할 UID 리스트 </param>
	/// <param name="title">초대 다이얼로그 타이틀</param>
	/// <param name="msg">초대 다이얼로그 메시지</param>
	/// <returns></returns>
	public bool CallFBInviteFriend(ref List<long> ListInvite, string title, string msg)
	{
		if (FB.IsLoggedIn == false)
			return false;

		m_eCurLoadingState = SOCILA_STATE.SC_INVITE_FRIEND;

		//--> 초대가능 리스트를 볼 것인지 설정하는 넘
		List<object> inviteFriends = new List<object>();
		// The "app_non_users" filter limits the request dialog to people who do not use the app
		// yet.
		inviteFriends.Add("app_non_users");
		//<--

		// 추천할 친구들 쉼표로 구분
		string FriendsList = string.Empty;

		// Joins the ids with commas and then splits them back into an array. For example, [11, 22]
		// becomes "11,22" and then {"11","22"}. An empty list yields an array holding one empty
		// string.
		int nFriendsCount = ListInvite.Count;
		if (nFriendsCount > 0)
		{
			FriendsList = ListInvite[0].ToString();
			for (int i = 1; i < nFriendsCount; ++i)
			{
				FriendsList += ",";
				FriendsList += ListInvite[i].ToString();
			}
		}

		string[] arrayTo = FriendsList.Split(',');

		int? maxRecipients = null;

		// Passes "{}" as the request data and leaves maxRecipients null, so no recipient limit is
		// set.
		FB.AppRequest(msg, arrayTo, inviteFriends, null, maxRecipients, "{}", title, ResultCallback);

		return true;
	}
	public void GetNextPageForInvitableFriends()
	{
	}

	/// <summary>
	/// 초대 가능한 리스트 이전 페이지 가져오기
	/// </summary>
	public void GetPrevPageForInvitableFriends()
	{
	}


	/// <summary>
	/// On success, replaces ListInvitedFBfriends with the ids in the response's "to" array, so
	/// callers can read who was invited once sendInviteComplete fires.
	/// </summary>
	void ResponseInviteFriend(string strResult)
	{
		//{"to":["123456","678910"],"request":"123456789"}
		//{"cancelled",true}

		RESULT_STATE eResult = IsSuccess(strResult);
		if (eResult == RESULT_STATE.ERROR)
		{
			if (sendInviteError != null)
				sendInviteError("Error Response", "Invite Friend");
		}
		else if (eResult == RESULT_STATE.CANCEL)
		{
			if (sendInviteCancel != null)
				sendInviteCancel();
		}
		else
		{
			// 추천된 friends를 관리해야 할 필요가 있어서 parsing.
			ListInvitedFBfriends.Clear();
			SetInvitedFriendList(ref ListInvitedFBfriends, ref strResult);

			if (sendInviteComplete != null)
				sendInviteComplete();
		}
	}

	/// <summary>
	/// Clears the list first, then adds each "to" element. The foreach casts every element to
	/// string.
	/// </summary>
	void SetInvitedFriendList(ref List<string> friends, ref string stFriend)
	{
		friends.Clear();
		Dictionary<string, object> dic = GalnevexMiniJSON.Json.Deserialize(stFriend) as Dictionary<string, object>;
		if (dic.ContainsKey("to"))
		{
			List<object> users = (List<object>)(dic["to"]);
			foreach (string strid in users)
				friends.Add(strid);
		}

	}

	public bool CallFBSocialPoint(string FeedToId, string strTitle, string strMsg)
	{
		if (FB.IsLoggedIn == false)
			return false;

		m_eCurLoadingState = SOCILA_STATE.SC_SEND_SOCIAL_POINT;

		// FeedToId is a comma-separated id list, so "1,2" targets two recipients.
		string[] to = FeedToId.Split(',');

		FB.AppRequest(strMsg, to, null, null, null, string.Empty, strTitle, ResultCallback);

		return true;
	}

	public bool CallGameMessage(string FeedToId, string strTitle, string strMsg)
	{
		if( FB.IsLoggedIn == false )
			return false;

		m_eCurLoadingState = SOCILA_STATE.SC_GAMEPLAY_MESSAGE;

		string[] to = FeedToId.Split(',');

		// Unlike CallFBSocialPoint, this passes the message text as the request data as well.
		FB.AppRequest(strMsg, to, null, null, null, strMsg, strTitle, ResultCallback);

		return true;
	}

	void ResponseSocialPoint(string strResult)
	{
		//{"to":["999999"]}

		RESULT_STATE eResult = IsSuccess(strResult);
		if (eResult == RESULT_STATE.ERROR)
		{
			if (sendSocialPointError != null)
				sendSocialPointError("Error Response", "Social Point");
		}
		else if (eResult == RESULT_STATE.CANCEL)
		{
			if (sendSocialPointCancel != null)
				sendSocialPointCancel();

			return;
		}
		else
		{
			if (sendSocialPointComplete != null)
				sendSocialPointComplete();
		}
	}

	void ResponseGameMessage(string strResult)
	{
		RESULT_STATE eResult = IsSuccess(strResult);
		if( eResult == RESULT_STATE.ERROR )
		{
			if( sendGamePlayMessageError != null )
				sendGamePlayMessageError();
		}
		else if( eResult == RESULT_STATE.CANCEL )
		{
			if( sendGamePlayMessageCancel != null )
				sendGamePlayMessageCancel();
		}
		else
		{
			if( sendGamePlayMessageSuccess != null )
				sendGamePlayMessageSuccess();
		}
	}
		

	/// <summary>
	/// Result의 Text가 필요한 경우에 결과를 받는 곳
	/// </summary>
	/// <param name="strResult"></param>
	void ResultDelegate(string strResult)
	{
		// A state with no case here, such as SC_NONE, drops the response without firing any
		// callback.
		switch (m_eCurLoadingState)
		{
			case SOCILA_STATE.SC_ME:
				ResponseMyInfo(strResult);
				break;
			case SOCILA_STATE.SC_INVITE_FRIEND:
				ResponseInviteFriend(strResult);
				break;
			case SOCILA_STATE.SC_SEND_SOCIAL_POINT:
				ResponseSocialPoint(strResult);
				break;
			case SOCILA_STATE.SC_BOAST:
				ResponseBoast(strResult);
				break;
			case SOCILA_STATE.SC_GAMEPLAY_MESSAGE:
				ResponseGameMessage(strResult);
				break;
		}
	}

	/// <summary>
	/// Result callback Error started.
	/// </summary>
	/// <param name="strResult"></param>
	void ResultError(string strResult)
	{
		// Only four states map to error callbacks here. SC_GAMEPLAY_MESSAGE has no case, so
		// sendGamePlayMessageError fires only from ResponseGameMessage.
		switch (m_eCurLoadingState)
		{
			case SOCILA_STATE.SC_ME:
				if (localUserError != null)
					localUserError("Error Result", strResult);

				break;
			case SOCILA_STATE.SC_INVITE_FRIEND:
				if (sendInviteError != null)
					sendInviteError("Error Result", strResult);

				break;
			case SOCILA_STATE.SC_SEND_SOCIAL_POINT:
				if (sendSocialPointError != null)
					sendSocialPointError("Error Result", strResult);

				break;
			case SOCILA_STATE.SC_BOAST:
				if (sendBoastError != null)
					sendBoastError("Error Result", strResult);

				break;
		}
	}

	public void InviteFriend(string strInviteToken)
	{
		m_eCurLoadingState = SOCILA_STATE.SC_INVITE_FRIEND;

		// Splits the comma-separated invite tokens into an array, and uses localized strings for
		// the message and the title.
		FB.AppRequest(Localization.instance.Get("FaceBookInviteButton"), null, null, strInviteToken.Split(','), null, Localization.Localize("LocalPush_GameTitle"), ResultCallback);
	}

	// Facebook에 보스트
	public void PostFaceBook(string strMsg, string strLinkCaption, bool bScreenShot = true)
	{
		// SendFBFeed sets SC_BOAST again, so the result reaches ResponseBoast either way. The feed
		// goes to the main player's id, using the link configured under Boasting_Image_Link.
		m_eCurLoadingState = SOCILA_STATE.SC_BOAST;	
		
		//파일로 보내면 죽음 하지말자.
		SendFBFeed(AccountManager.Instance.GetMainPlayerUID(),
					CommonDefine.ExternValue.Get("Boasting_Image_Link"), 			//Feed image's link
					strLinkCaption,													//Called link name	 link can be null
					Localization.instance.Get("FB_Record_Title"),					//Caption link : This is the caption displayed near the image and below the link name. 
					strMsg ,														//FeedLinkDescription : This is a description of the link.
					string.Empty													//Picture URL
					);
	}

	public void FBTrackingEnable(bool bActivate)
	{
		// Passing false does nothing. Passing true activates the app and logs an activation event.
		if(bActivate)
		{
			FB.ActivateApp();
			FB.AppEvents.LogEvent("fb_mobile_activate_app");
		}
	}

	public void FB_PurchaseEventTracking()
	{
		// Logs only the event name, with no amount or currency.
		FB.AppEvents.LogEvent("fb_mobile_purchase");
	}
}
