using System.Collections.Generic;

public partial class Server
{
	#region Mailbox
	public void ReqOpenMessages(ResponseCallback callback)
	{
		SendRequest("OpenMessages", new Dictionary<string, object>(), callback);
	}

	/// <summary>
	/// Accepts a gift (stamina, cash, points or items); a gift past its time is refused.
	/// </summary>
	public void ReqReceiveMessage(long gift_id, ResponseCallback callback)
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param["GiftID"] = gift_id;
		SendRequest("ReceiveMessage", param, callback);
	}

	public void ReqReceiveStaminaFreePass(long gift_id, ResponseCallback callback)
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param["GiftID"] = gift_id;
		SendRequest("ReceiveStaminaFreePass", param, callback);
	}

	/// <summary>
	/// Accepts a friend's key for a lock stage; enough keys open it.
	/// </summary>
	public void ReqReceiveUnlockStageKey(long gift_id, ResponseCallback callback)
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param["GiftID"] = gift_id;
		SendRequest("ReceiveUnlockStageKey", param, callback);
	}
	#endregion

	#region Scratch
	/// <summary>
	/// The day's lotto: its prize, given at once.
	/// </summary>
	public void ReqDailyScratch(ResponseCallback callback)
	{
		SendRequest("DailyScratch", new Dictionary<string, object>(), callback);
	}

	/// <summary>
	/// The event scratch card of the player's scratch state: its prize, and the next card.
	/// </summary>
	public void ReqEventScrach(PuzzleCommon.eScratchType scratch_type, ResponseCallback callback)
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param["ScratchType"] = (int)scratch_type;
		SendRequest("EventScrach", param, callback);
	}
	#endregion

	#region Billion
	/// <summary>
	/// The week's billion mission, its time left and the lap times of the player and friend_uids.
	/// </summary>
	public void ReqPrepareBillionStage(List<string> friend_uids, ResponseCallback callback)
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param["FriendUID"] = friend_uids;
		SendRequest("PrepareBillionStage", param, callback);
	}

	public void ReqGetBillisonRanking(List<string> friend_uids, ResponseCallback callback)
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param["FriendUID"] = friend_uids;
		SendRequest("GetBillisonRanking", param, callback);
	}

	/// <summary>
	/// Spends the start items chosen; the first play of a day is free, later ones take a heart.
	/// </summary>
	public void ReqPlayStartForBillionMode(int mission_id, List<int> item_ids, ResponseCallback callback)
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param["MissionID"] = mission_id;
		param["ItemID"] = item_ids;
		SendRequest("PlayStartForBillionMode", param, callback);
	}

	/// <summary>
	/// A play's lap time in hundredths of a second; a fail keeps no record.
	/// </summary>
	public void ReqPlayEndForBillionMode(int mission_id, int rab_time, bool is_success, ResponseCallback callback)
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param["MissionID"] = mission_id;
		param["RabTime"] = rab_time;
		param["IsSuccess"] = is_success;
		SendRequest("PlayEndForBillionMode", param, callback);
	}

	/// <summary>
	/// Last week's mission and lap times, once after the week's reset.
	/// </summary>
	public void ReqGetWeeklyResetBillionRanking(List<string> friend_uids, ResponseCallback callback)
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param["FriendUID"] = friend_uids;
		SendRequest("GetWeeklyResetBillionRanking", param, callback);
	}
	#endregion
}
