using System.Collections.Generic;

public partial class Server
{
	#region Stage
	/// <summary>
	/// The review written; the reply gives its reward.
	/// </summary>
	public void ReqWriteReview(ResponseCallback callback)
	{
		SendRequest("WriteReview", new Dictionary<string, object>(), callback);
	}

	/// <summary>
	/// Before a stage: the friends' records on it (friend_uids, those who reached it).
	/// </summary>
	public void ReqPrepareStage(int stage_id, List<string> friend_uids, ResponseCallback callback)
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param["StageNum"] = stage_id;
		param["FriendUID"] = friend_uids;
		SendRequest("PrepareStage", param, callback);
	}

	/// <summary>
	/// Spends the stamina of a play and the start items chosen for it.
	/// </summary>
	public void ReqPlayStartForStoryMode(int stage_id, List<int> item_ids, ResponseCallback callback)
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param["StageNum"] = stage_id;
		param["ItemID"] = item_ids;
		SendRequest("PlayStartForStoryMode", param, callback);
	}

	/// <summary>
	/// A play's result: no star is a fail; area_id is the stage's area, whose stars the server counts.
	/// </summary>
	public void ReqPlayEndForStoryMode(int stage_id, int area_id, int gained_star, int gained_money, ResponseCallback callback)
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param["StageNum"] = stage_id;
		param["AreaID"] = area_id;
		param["GainStar"] = gained_star;
		param["GainMoney"] = gained_money;
		SendRequest("PlayEndForStoryMode", param, callback);
	}
	#endregion
}
