using System.Collections.Generic;

public partial class Server
{
	#region Unlock
	/// <summary>
	/// The lock stage's state: its helpers, the wait left and the videos seen; is_buy pays to open it.
	/// </summary>
	public void ReqCheckUnlockStage(int stage_id, bool is_buy, ResponseCallback callback)
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param["StageNum"] = stage_id;
		param["IsBuy"] = is_buy;
		SendRequest("CheckUnlockStage", param, callback);
	}

	public void ReqFriendRequestToUnlock(int stage_id, string friend_uid, ResponseCallback callback)
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param["StageNum"] = stage_id;
		param["FriendUID"] = friend_uid;
		SendRequest("FriendRequestToUnlock", param, callback);
	}

	/// <summary>
	/// Answers a friend's request for a key from the mailbox: the friend gets the key.
	/// </summary>
	public void ReqFriendResponseToUnLock(long gift_id, ResponseCallback callback)
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param["GiftID"] = gift_id;
		SendRequest("FriendResponseToUnLock", param, callback);
	}

	public void ReqGetFriendsUnlockRequestInfo(int stage_id, List<string> friend_uids, ResponseCallback callback)
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param["StageNum"] = stage_id;
		param["FriendUID"] = friend_uids;
		SendRequest("GetFriendsUnlockRequestInfo", param, callback);
	}
	#endregion

	#region Friends
	public void ReqGetFriendsStageInfo(List<string> friend_uids, ResponseCallback callback)
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param["FriendUID"] = friend_uids;
		SendRequest("GetFriendsStageInfo", param, callback);
	}

	public void ReqClickFriendPicture(string friend_uid, ResponseCallback callback)
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param["FriendUID"] = friend_uid;
		SendRequest("ClickFriendPicture", param, callback);
	}

	/// <summary>
	/// Off, friends can neither send the player stamina nor ask for it.
	/// </summary>
	public void ReqStaminaOnOff(bool is_on, ResponseCallback callback)
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param["StaminaOnOff"] = is_on;
		SendRequest("StaminaOnOff", param, callback);
	}

	public void ReqBoastToFriend(int stage_id, ResponseCallback callback)
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param["StageNum"] = stage_id;
		SendRequest("BoastToFriend", param, callback);
	}

	public void ReqSendStamina(List<string> friend_uids, ResponseCallback callback)
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param["FriendUID"] = friend_uids;
		SendRequest("SendStamina", param, callback);
	}

	public void ReqStaminaChoking(List<string> friend_uids, ResponseCallback callback)
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param["FriendUID"] = friend_uids;
		SendRequest("StaminaChoking", param, callback);
	}

	/// <summary>
	/// Answers a friend's ask for stamina from the mailbox with a heart.
	/// </summary>
	public void ReqResponseChoking(long gift_id, ResponseCallback callback)
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param["GiftID"] = gift_id;
		SendRequest("ResponseChoking", param, callback);
	}

	public void ReqGetFriendsStaminaInfo(List<string> friend_uids, ResponseCallback callback)
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param["FriendUID"] = friend_uids;
		SendRequest("GetFriendsStaminaInfo", param, callback);
	}

	public void ReqGetFriendsStaminaChokingInfo(List<string> friend_uids, ResponseCallback callback)
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param["FriendUID"] = friend_uids;
		SendRequest("GetFriendsStaminaChokingInfo", param, callback);
	}

	public void ReqInviteFriend(List<string> friend_uids, ResponseCallback callback)
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param["FriendUID"] = friend_uids;
		SendRequest("InviteFriend", param, callback);
	}

	public void ReqGetFriendsInviteInfo(List<string> friend_uids, ResponseCallback callback)
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param["FriendUID"] = friend_uids;
		SendRequest("GetFriendsInviteInfo", param, callback);
	}
	#endregion

	#region Help
	/// <summary>
	/// Starts the play of a friend's stage from their help request (gift_id), spending a heart.
	/// </summary>
	public void ReqPlayStartForHelpPlayMode(string friend_uid, long gift_id, int stage_id, ResponseCallback callback)
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param["FriendUID"] = friend_uid;
		param["GiftID"] = gift_id;
		param["StageNum"] = stage_id;
		SendRequest("PlayStartForHelpPlayMode", param, callback);
	}

	/// <summary>
	/// The result of a friend's stage goes back to that friend; no star is a fail.
	/// </summary>
	public void ReqPlayEndForHelpPlayMode(string friend_uid, long gift_id, int stage_id, int gained_star, int gained_money, ResponseCallback callback)
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param["FriendUID"] = friend_uid;
		param["GiftID"] = gift_id;
		param["StageNum"] = stage_id;
		param["GainStar"] = gained_star;
		param["GainMoney"] = gained_money;
		SendRequest("PlayEndForHelpPlayMode", param, callback);
	}
	#endregion
}
