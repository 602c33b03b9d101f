using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using PuzzleCommon;
using GalnevexCommon;
using GalnevexMiniJSON;

/// <summary>
/// The game server's client. Each request is a POST to the base URL followed by the api name,
/// with the form field "data" holding the encoded JSON of its parameters. The reply is the
/// encoded JSON of an object whose "resultcode" is 0 on success, else the error code; the
/// callback gets it decoded. A request that does not reach the server shows the network error
/// popup and calls the disconnect callbacks instead.
/// </summary>
public partial class Server : MonoBehaviour
{
	public delegate void ResponseCallback(bool is_success, int error_code, string response_data);

	static Server instance = null;

	public static Server Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType(typeof(Server)) as Server;

				if (instance == null)
				{
					GameObject _mgr = new GameObject("Server");
					instance = _mgr.AddComponent<Server>();
				}
			}
			return instance;
		}
	}

	// The first address, until the version check names the login server.
	string m_baseUrl = Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "http://127.0.0.1:8470/";
	Defines.VoidDelegate m_prevDisconnectCallback;
	Defines.VoidDelegate m_disconnectCallback;

	void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public void SetBaseUrl(string url)
	{
		m_baseUrl = url;
	}

	/// <summary>
	/// prev runs as soon as a request fails to reach the server, disconnect when its popup closes.
	/// </summary>
	public void SetDisconnetCallback(Defines.VoidDelegate prev, Defines.VoidDelegate disconnect)
	{
		m_prevDisconnectCallback = prev;
		m_disconnectCallback = disconnect;
	}

	void SendRequest(string api, Dictionary<string, object> param, ResponseCallback callback)
	{
		// The player the request is for, once logged in.
		param["PID"] = AccountManager.Instance.MainPlayer.UserPID;
		WWWForm form = new WWWForm();
		form.AddField("data", PuzzlePacketEncryptor.Encrypt(Json.Serialize(param)));
		StartCoroutine(ProcessRequest(api, new WWW(m_baseUrl.TrimEnd('/') + "/" + api, form), callback));
	}

	IEnumerator ProcessRequest(string api, WWW www, ResponseCallback callback)
	{
		yield return www;

		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.LogWarning("Server " + api + ": " + www.error);
			if (m_prevDisconnectCallback != null)
				m_prevDisconnectCallback();
			GlobalUI.Instance.ShowMessagebox(PanelPopupMsg.PopupMsgType.OneButton, KeyTextReader.Instance.Get("Error_Title"), KeyTextReader.Instance.Get("Network_Error_Reset"), m_disconnectCallback);
			yield break;
		}

		string response_data = PuzzlePacketEncryptor.Decrypt(www.text);
		Dictionary<string, object> dic = Json.Deserialize(response_data) as Dictionary<string, object>;
		int error_code = Convert.ToInt32(dic["resultcode"]);
		if (callback != null)
			callback(error_code == 0, error_code, response_data);
	}

	#region Title
	public void ReqVersionCheck(string uid, int client_version, int resource_version, ResponseCallback callback)
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param["UID"] = uid;
		param["ClientVersion"] = client_version;
		param["ResourceVersion"] = resource_version;
		SendRequest("VersionCheck", param, callback);
	}

	/// <summary>
	/// A guest registers with empty platform ids and gets a new UID; a platform user gets its
	/// platform id as UID.
	/// </summary>
	public void ReqRegister(string platform_uid, string platform_id, string nick_name, eLoginType login_type, string extra_info, bool is_agreed, ResponseCallback callback)
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param["PlatformUID"] = platform_uid;
		param["PlatformID"] = platform_id;
		param["NickName"] = nick_name;
		param["LoginType"] = (int)login_type;
		param["ExtraInfo"] = extra_info;
		param["IsAgreed"] = is_agreed;
		SendRequest("Register", param, callback);
	}

	public void ReqLogin(string uid, string nick_name, List<string> friend_uids, int client_version, bool push_on_off, ResponseCallback callback)
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param["UID"] = uid;
		param["NickName"] = nick_name;
		param["FriendUID"] = friend_uids;
		param["ClientVersion"] = client_version;
		param["PushOnOff"] = push_on_off;
		SendRequest("Login", param, callback);
	}

	public void IsExistPlatformUser(string platform_uid, eLoginType login_type, ResponseCallback callback)
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param["PlatformUID"] = platform_uid;
		param["LoginType"] = (int)login_type;
		SendRequest("IsExistPlatformUser", param, callback);
	}

	/// <summary>
	/// With overwrite the platform id moves to the account user_id; without, the account user_id
	/// that already has the platform id is taken up.
	/// </summary>
	public void ReqCheckUserType(int user_id, string platform_uid, eLoginType login_type, bool overwrite, ResponseCallback callback)
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param["UserID"] = user_id;
		param["PlatformUID"] = platform_uid;
		param["LoginType"] = (int)login_type;
		param["Overwrite"] = overwrite;
		SendRequest("CheckUserType", param, callback);
	}

	public void ReqLogout()
	{
		SendRequest("Logout", new Dictionary<string, object>(), null);
	}
	#endregion

	#region Game
	public void ReqPlayContinue(int stage_id, byte continue_count, ResponseCallback callback)
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param["StageNum"] = stage_id;
		param["ContinueCount"] = continue_count;
		SendRequest("PlayContinue", param, callback);
	}

	public void ReqBuyItem(int shop_index, int shop_sub_index, ResponseCallback callback)
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param["ShopIndex"] = shop_index;
		param["ShopSubIndex"] = shop_sub_index;
		SendRequest("BuyItem", param, callback);
	}

	public void ReqUseItem(int item_id, ePlayType play_type, int stage_id, ResponseCallback callback)
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param["ItemID"] = item_id;
		param["PlayType"] = (int)play_type;
		param["StageNum"] = stage_id;
		SendRequest("UseItem", param, callback);
	}

	public void ReqRewardAdvertising(eAdvertisingType advertising_type, int stage_id, ResponseCallback callback)
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param["AdvertisingType"] = (int)advertising_type;
		param["StageNum"] = stage_id;
		SendRequest("RewardAdvertising", param, callback);
	}

	public void ReqFriendHelpStoryMode(List<string> friend_uids, int stage_id, ResponseCallback callback)
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param["FriendUID"] = friend_uids;
		param["StageNum"] = stage_id;
		SendRequest("FriendHelpStoryMode", param, callback);
	}

	public void ReqClickCrossPromotionBanner(ResponseCallback callback)
	{
		SendRequest("ClickCrossPromotionBanner", new Dictionary<string, object>(), callback);
	}
	#endregion
}
