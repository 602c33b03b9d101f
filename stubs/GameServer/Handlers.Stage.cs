// Stand-in for the game's server: stage play (prepare, start, continue, end), review, video rewards.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

partial class Player
{
	public DateTime StaminaRefreshTime;
	public int AdvertisingGamePlayCnt;
	public bool ReviewRewarded;
}

/// <summary>
/// A stage's play: prepare, start (stamina and start items spent), continue, and the result kept.
/// </summary>
static partial class Handlers
{
	// The config's STAMINA_REFRESH_TIME and PopupShopData 3's price (a continue).
	const int STAMINA_REFRESH_SECONDS = 1800;
	const int CONTINUE_PRICE = 3;

	/// <summary>
	/// The named friends' records on the stage.
	/// </summary>
	public static Dictionary<string, object> PrepareStage(Call call)
	{
		int stage_num = call.Int("StageNum");
		Dictionary<string, object> reply = new Dictionary<string, object>();
		reply["FriendInfo"] = call.Strs("FriendUID").Select(call.State.FindPlatform).Where(friend => friend != null)
			.Select(friend => new Dictionary<string, object> { { "FriendUID", friend.PlatformUID },
				{ "StageGold", friend.Stages.Where(s => s.StageNum == stage_num).Sum(s => s.StageGold) }, { "StaminaOnOff", friend.StaminaOnOff } }).ToList();
		return reply;
	}

	public static Dictionary<string, object> PlayStartForStoryMode(Call call)
	{
		Player player = call.Player;
		RefillStamina(player);
		// A free pass keeps the heart, and the reply's token tells the game so.
		bool free_pass = FreePassRemain(player) > 0;
		if (!free_pass)
			SpendStamina(player, 1);
		SpendStartItems(call);

		Dictionary<string, object> reply = new Dictionary<string, object>();
		reply["FreePassToken"] = free_pass ? 1 : 0;
		reply["Stamina"] = player.Stamina;
		reply["RefreshRemainTime"] = StaminaRefreshRemain(player);
		return reply;
	}

	// The start items that the play takes (ItemID), one each.
	static void SpendStartItems(Call call)
	{
		Player player = call.Player;
		JsonElement items;
		foreach (int item_id in call.Param.TryGetProperty("ItemID", out items) ? items.EnumerateArray().Select(e => e.GetInt32()) : Enumerable.Empty<int>())
		{
			if (player.Items.ContainsKey(item_id) && --player.Items[item_id] <= 0)
				player.Items.Remove(item_id);
		}
	}

	/// <summary>
	/// A cleared stage keeps its best money with that play's stars; the first clear gives the
	/// play's heart back and opens the next stage.
	/// </summary>
	public static Dictionary<string, object> PlayEndForStoryMode(Call call)
	{
		Player player = call.Player;
		int stage_num = call.Int("StageNum");
		int star = call.Int("GainStar");
		int money = call.Int("GainMoney");
		RefillStamina(player);
		Dictionary<string, object> reply = new Dictionary<string, object>();
		if (star > 0)
		{
			StageRecord record = player.Stages.Find(s => s.StageNum == stage_num);
			if (record == null)
			{
				record = new StageRecord { StageNum = stage_num };
				player.Stages.Add(record);
				player.Stamina++;
				reply["IsStaminaRefresh"] = true;
			}
			if (record.StageGold < money)
			{
				int area_id = call.Int("AreaID");
				player.AreaStars[area_id] = player.AreaStars.GetValueOrDefault(area_id) + star - record.GainStar;
				record.StageGold = money;
				record.GainStar = star;
			}
			player.LastStageNum = Math.Max(player.LastStageNum, stage_num);
			player.GainMoney += money;
		}

		reply["GainMoney"] = player.GainMoney;
		reply["Stamina"] = player.Stamina;
		reply["RefreshRemainTime"] = StaminaRefreshRemain(player);
		reply["Cash"] = player.Cash;
		reply["SocialPoint"] = player.SocialPoint;
		reply["TotalGainStar"] = player.Stages.Sum(s => s.GainStar);
		return reply;
	}

	const int REVIEW_REWARD = 5;

	public static Dictionary<string, object> PlayContinue(Call call)
	{
		Player player = call.Player;
		if (player.Cash < CONTINUE_PRICE)
			return Fail(1); // eErrorCode_UserCashIsShortage

		player.Cash -= CONTINUE_PRICE;
		return new Dictionary<string, object> { { "Cash", player.Cash }, { "SocialPoint", player.SocialPoint } };
	}

	/// <summary>
	/// A review written: its cash reward, once.
	/// </summary>
	public static Dictionary<string, object> WriteReview(Call call)
	{
		Player player = call.Player;
		if (!player.ReviewRewarded)
			player.Cash += REVIEW_REWARD;
		player.ReviewRewarded = true;
		return new Dictionary<string, object> { { "Cash", player.Cash } };
	}

	/// <summary>
	/// A video watched, by PuzzleCommon.eAdvertisingType: 0 an unlock, 1 a heart, 2 a continue (counted).
	/// </summary>
	public static Dictionary<string, object> RewardAdvertising(Call call)
	{
		Player player = call.Player;
		Dictionary<string, object> reply = new Dictionary<string, object>();
		switch (call.Int("AdvertisingType"))
		{
		case 0:
			RewardUnlockAdvertising(call, reply);
			break;
		case 1:
			RewardStaminaAdvertising(player, reply);
			break;
		case 2:
			reply["AdvertisingGamePlayCnt"] = ++player.AdvertisingGamePlayCnt;
			break;
		}
		return reply;
	}

	static int StaminaRefreshRemain(Player player)
	{
		return player.Stamina >= player.MaxStamina ? 0 : Math.Max(0, (int)(player.StaminaRefreshTime - DateTime.UtcNow).TotalSeconds);
	}
}
