// Stand-in for the game's server: the mailbox, scratch cards, push sign-up, promotion, billion mode.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Xml.Linq;

partial class Player
{
	public bool MailboxWelcomed;
	// The senders of the keys received for each lock stage.
	public Dictionary<int, List<string>> StageKeys = new Dictionary<int, List<string>>();
	public DateTime FreePassEnd;
	public DateTime LottoDay;
	// The event scratch card: its state (2, 3, 6, 7; 0 when the event is over), stage and prize.
	public int ScratchState = 2;
	public int ScratchStage = 2;
	public int ScratchPaymentType;
	public int ScratchRewardItemID;
	public int ScratchRewardCount = 3;
	public string PushID;
	public int PushRegistrations;
	public int PromotionClicks;
	public List<LapRecord> LapRecords = new List<LapRecord>();
	public DateTime BillionPlayDay;
}

/// <summary>
/// A player's best lap of a billion mission in the week starting on Week (a Monday).
/// </summary>
class LapRecord
{
	public int MissionID;
	public DateTime Week;
	public int RabTime;
	public bool Rewarded;
	public bool ResetShown;
}

/// <summary>
/// The mailbox, the login's rewards, the scratch cards, push registration, the cross promotion
/// and billion mode with its weekly rankings.
/// </summary>
static partial class Handlers
{
	const int ERROR_GIFT_GONE = 20;
	const int ERROR_LOTTO_PLAYED = 21;
	const int ERROR_SCRATCH_STATE = 22;
	const int ERROR_NO_STAMINA = 23;
	// PuzzleCommon.eEventType and ePaymentType values.
	const int EVENT_DELIVER_UNLOCK_KEY = 3, EVENT_BOAST = 6, EVENT_HIGH_RANK_1 = 12, EVENT_NPC1_OVERTAKE = 15, EVENT_LOTTO = 25;
	const int EVENT_FREE_PASS = 31, EVENT_REWARD_MANAGE = 34;
	const int PAY_CASH = 0, PAY_SOCIAL_POINT = 1, PAY_STAMINA = 2, PAY_ITEM = 3;
	// The config's UNLOCK_FRIEND_COUNT and DEFAULT_LAP_TIME (a lap not run, in 1/100 s).
	const int UNLOCK_FRIEND_COUNT = 3;
	const int DEFAULT_LAP_TIME = 18000;
	const int LOTTO_CASH = 3;
	// The cross promotion on offer, the promoted app's id (GAME_SERVER_PROMOTION); none if unset.
	static readonly string s_promotion = Environment.GetEnvironmentVariable("GAME_SERVER_PROMOTION");
	// The scratch cards in turn: state, payment type, item, count.
	static readonly int[][] s_scratchCards = { new[] { 2, PAY_CASH, 0, 3 }, new[] { 3, PAY_ITEM, 4, 1 }, new[] { 6, PAY_CASH, 0, 5 }, new[] { 7, PAY_ITEM, 4, 2 } };

	/// <summary>
	/// The login's keys of this part. A new player's mailbox gets the welcome messages, and a past
	/// billion week's top three ranks their reward.
	/// </summary>
	static void LoginEvents(Call call, Player player, Dictionary<string, object> reply)
	{
		if (!player.MailboxWelcomed)
		{
			player.MailboxWelcomed = true;
			long id = DateTime.UtcNow.Ticks;
			int lock_stage = Table(call, "_RefStage").Where(r => (bool)r.Element("is_locked")).Select(r => Field(r, "id")).FirstOrDefault();
			player.Gifts.Add(new Gift { GiftID = id, EventType = EVENT_DELIVER_UNLOCK_KEY, ItemID = lock_stage, ItemCount = 1, GiftSenderUID = "GM" });
			player.Gifts.Add(new Gift { GiftID = id + 1, EventType = EVENT_REWARD_MANAGE, PaymentType = PAY_STAMINA, ItemCount = 1, GiftSenderUID = "GM", ExpirationTime = DateTime.UtcNow.AddDays(7) });
			player.Gifts.Add(new Gift { GiftID = id + 2, EventType = EVENT_FREE_PASS, ItemCount = 1, GiftSenderUID = "GM" });
		}
		DateTime week = WeekStart(DateTime.Now);
		List<object> rewards = new List<object>();
		foreach (LapRecord lap in player.LapRecords.Where(r => r.Week < week && !r.Rewarded))
		{
			lap.Rewarded = true;
			XElement mission = Table(call, "_RefBillionStageData").FirstOrDefault(r => Field(r, "MissionID") == lap.MissionID);
			int rank = 1 + Laps(call, lap.MissionID, lap.Week, true).Count(l => (int)l["RabTime"] < lap.RabTime)
				+ Enumerable.Range(1, 4).Count(npc => mission != null && Field(mission, "Npc" + npc) < lap.RabTime);
			if (mission != null && rank <= 3)
			{
				rewards.Add(CashReward(player, EVENT_HIGH_RANK_1 + rank - 1, Field(mission, new[] { "FirstRewardCount", "SecondRewardCount", "ThirdRewardCount" }[rank - 1])));
			}
		}
		reply["Cash"] = player.Cash;
		reply["NotifyRewardInfo"] = rewards;
		reply["IsMessageOwn"] = player.Gifts.Count > 0;
		reply["FreePassRemainTime"] = FreePassRemain(player);
		reply["TodayLottoState"] = player.LottoDay == DateTime.Today ? 1 : 0;
		ScratchKeys(player, reply);
		reply["IsBillionWeeklyReset"] = player.LapRecords.Any(r => r.Week < week && !r.ResetShown);
		reply["IsTodayBillionPlay"] = player.BillionPlayDay == DateTime.Today;
		if (s_promotion != null)
		{
			reply["CrossPromotionInfo"] = new List<object> { new Dictionary<string, object> { { "PromoCode", "P01" }, { "Category", 0 }, { "CategoryValue", s_promotion },
				{ "PromoCheck", true }, { "BannerImgURL", call.BaseUrl + "Patch/promotion.png" }, { "BannerMarketLinkURL", "market://details?id=" + s_promotion } } };
		}
	}

	// Cash given, with its reward notice (NotifyRewardInfo) of event_type.
	static Dictionary<string, object> CashReward(Player player, int event_type, int cash)
	{
		return Reward(player, event_type, PAY_CASH, 0, cash);
	}

	// A reward given, with its notice of event_type.
	static Dictionary<string, object> Reward(Player player, int event_type, int payment_type, int item_id, int count)
	{
		Give(player, payment_type, item_id, count);
		return new Dictionary<string, object> { { "EventType", event_type }, { "PaymentType", payment_type }, { "ItemID", item_id }, { "ItemCount", count } };
	}

	static int FreePassRemain(Player player)
	{
		return Math.Max(0, (int)(player.FreePassEnd - DateTime.UtcNow).TotalSeconds);
	}

	#region mailbox

	/// <summary>
	/// Friends' hearts, keys and requests go on the message tab (1), the rest on the gift tab (0).
	/// A gift with an expiry is eItemExpirationType_Limited (0), with its seconds left.
	/// </summary>
	public static Dictionary<string, object> OpenMessages(Call call)
	{
		return new Dictionary<string, object> { { "UserMessageBox", call.Player.Gifts.Select(gift => new Dictionary<string, object> {
			{ "GiftID", gift.GiftID }, { "ItemID", gift.ItemID }, { "ItemCount", gift.ItemCount }, { "GiftSenderUID", gift.GiftSenderUID },
			{ "MessageTabType", gift.EventType <= EVENT_BOAST ? 1 : 0 }, { "EventType", gift.EventType }, { "PaymentType", gift.PaymentType },
			{ "ExpirationType", gift.ExpirationTime == default ? 1 : 0 }, { "ExpirationTime", Math.Max(0, (int)(gift.ExpirationTime - DateTime.UtcNow).TotalSeconds) } }).ToList() } };
	}

	// The gift named by the request; one past its time is dropped, and neither is given.
	static Gift TakeGift(Call call)
	{
		long gift_id = call.Param.GetProperty("GiftID").GetInt64();
		Gift gift = call.Player.Gifts.Find(g => g.GiftID == gift_id);
		if (gift != null)
			call.Player.Gifts.Remove(gift);
		return gift == null || gift.ExpirationTime != default && gift.ExpirationTime < DateTime.UtcNow ? null : gift;
	}

	static Dictionary<string, object> Received(Player player, Gift gift)
	{
		return new Dictionary<string, object> { { "GiftID", gift.GiftID }, { "IsMessageOwn", player.Gifts.Count > 0 } };
	}

	public static Dictionary<string, object> ReceiveMessage(Call call)
	{
		Player player = call.Player;
		Gift gift = TakeGift(call);
		if (gift == null)
			return Fail(ERROR_GIFT_GONE);

		RefillStamina(player);
		// A friend's help reply pays nothing: it clears its stage with the helper's stars.
		if (gift.EventType != EVENT_HELP_RESPONSE)
			Give(player, gift.PaymentType, gift.ItemID, gift.ItemCount);
		else if (!IsOpen(player, gift.ItemID))
			Open(player, gift.ItemID, gift.ItemCount);
		Dictionary<string, object> reply = Received(player, gift);
		reply["Cash"] = player.Cash;
		reply["Stamina"] = player.Stamina;
		reply["RefreshRemainTime"] = StaminaRefreshRemain(player);
		reply["SocialPoint"] = player.SocialPoint;
		reply["UserInventory"] = Inventory(player);
		return reply;
	}

	static void Give(Player player, int payment_type, int item_id, int count)
	{
		switch (payment_type)
		{
		case PAY_CASH: player.Cash += count; break;
		case PAY_SOCIAL_POINT: player.SocialPoint += count; break;
		case PAY_STAMINA: player.Stamina += count; break;
		case PAY_ITEM: player.Items[item_id] = player.Items.GetValueOrDefault(item_id) + count; break;
		}
	}

	/// <summary>
	/// A free pass of ItemCount hours, added to the one running.
	/// </summary>
	public static Dictionary<string, object> ReceiveStaminaFreePass(Call call)
	{
		Player player = call.Player;
		Gift gift = TakeGift(call);
		if (gift == null)
			return Fail(ERROR_GIFT_GONE);

		player.FreePassEnd = (player.FreePassEnd > DateTime.UtcNow ? player.FreePassEnd : DateTime.UtcNow).AddHours(gift.ItemCount);
		Dictionary<string, object> reply = Received(player, gift);
		reply["FreePassRemainTime"] = FreePassRemain(player);
		return reply;
	}

	/// <summary>
	/// A key for the lock stage ItemID. With UNLOCK_FRIEND_COUNT keys the stage opens, once the
	/// player stands at it.
	/// </summary>
	public static Dictionary<string, object> ReceiveUnlockStageKey(Call call)
	{
		Player player = call.Player;
		Gift gift = TakeGift(call);
		if (gift == null)
			return Fail(ERROR_GIFT_GONE);

		List<string> keys = Keys(player, gift.ItemID);
		keys.Add(gift.GiftSenderUID);
		bool unlocked = keys.Count >= UNLOCK_FRIEND_COUNT && player.LastStageNum == gift.ItemID - 1;
		if (unlocked)
			Open(player, gift.ItemID);
		Dictionary<string, object> reply = Received(player, gift);
		reply["IsSuccessUnlock"] = unlocked;
		reply["StageNum"] = gift.ItemID;
		return reply;
	}

	#endregion

	#region scratch

	static void ScratchKeys(Player player, Dictionary<string, object> reply)
	{
		reply["ScratchState"] = player.ScratchState;
		reply["ScratchStage"] = player.ScratchStage;
		reply["ScratchPaymentType"] = player.ScratchPaymentType;
		reply["ScratchRewardItemID"] = player.ScratchRewardItemID;
		reply["ScratchRewardCount"] = player.ScratchRewardCount;
	}

	/// <summary>
	/// One lotto a day; its prize is cash.
	/// </summary>
	public static Dictionary<string, object> DailyScratch(Call call)
	{
		Player player = call.Player;
		if (player.LottoDay == DateTime.Today)
			return Fail(ERROR_LOTTO_PLAYED);

		player.LottoDay = DateTime.Today;
		Dictionary<string, object> reply = new Dictionary<string, object>();
		reply["NotifyRewardInfo"] = new List<object> { CashReward(player, EVENT_LOTTO, LOTTO_CASH) };
		reply["Cash"] = player.Cash;
		return reply;
	}

	/// <summary>
	/// The card of the player's scratch state (ScratchType is its place in turn), once its stage is
	/// cleared: its prize, and the next card two stages further, while there are cards and stages.
	/// </summary>
	public static Dictionary<string, object> EventScrach(Call call)
	{
		Player player = call.Player;
		int card = Array.FindIndex(s_scratchCards, c => c[0] == player.ScratchState);
		if (card < 0 || card != call.Int("ScratchType") || player.LastStageNum < player.ScratchStage)
			return Fail(ERROR_SCRATCH_STATE);

		Give(player, player.ScratchPaymentType, player.ScratchRewardItemID, player.ScratchRewardCount);
		int next_stage = player.ScratchStage + 2;
		if (card + 1 < s_scratchCards.Length && Table(call, "_RefStage").Any(r => Field(r, "id") == next_stage))
		{
			int[] next = s_scratchCards[card + 1];
			player.ScratchState = next[0];
			player.ScratchStage = next_stage;
			player.ScratchPaymentType = next[1];
			player.ScratchRewardItemID = next[2];
			player.ScratchRewardCount = next[3];
		}
		else
		{
			player.ScratchState = player.ScratchStage = 0;
		}

		Dictionary<string, object> reply = new Dictionary<string, object>();
		ScratchKeys(player, reply);
		reply["Cash"] = player.Cash;
		reply["SocialPoint"] = player.SocialPoint;
		reply["UserInventory"] = Inventory(player);
		return reply;
	}

	#endregion

	#region push and promotion

	/// <summary>
	/// The push server's registration (pushReg.aspx): guid is the player's UserID.
	/// </summary>
	public static Dictionary<string, object> pushReg(Call call)
	{
		Player player = call.State.Find(call.Int("guid"));
		if (player != null)
		{
			player.PushID = call.Str("pushId");
			player.PushRegistrations++;
		}
		return new Dictionary<string, object> { { "result", player != null ? 0 : 1 } };
	}

	public static Dictionary<string, object> ClickCrossPromotionBanner(Call call)
	{
		call.Player.PromotionClicks++;
		return new Dictionary<string, object>();
	}

	#endregion

	#region billion

	static DateTime WeekStart(DateTime time)
	{
		return time.Date.AddDays(-(((int)time.DayOfWeek + 6) % 7));
	}

	// The mission of _RefBillionStageData running now.
	static XElement Mission(Call call)
	{
		return Table(call, "_RefBillionStageData").LastOrDefault(r => DateTime.Parse((string)r.Element("EventStartDate")) <= DateTime.Now && DateTime.Now <= DateTime.Parse((string)r.Element("EventEndDate")));
	}

	static LapRecord Lap(Player player, int mission_id, DateTime week)
	{
		return player.LapRecords.Find(r => r.MissionID == mission_id && r.Week == week);
	}

	/// <summary>
	/// The lap times of the player and the named friends in a mission's week, the default lap
	/// time for one not run; with only_run, only those run.
	/// </summary>
	static List<Dictionary<string, object>> Laps(Call call, int mission_id, DateTime week, bool only_run)
	{
		IEnumerable<Player> players = new[] { call.Player }.Concat(call.Strs("FriendUID").Select(call.State.FindPlatform).Where(p => p != null));
		return players.Select(p => new { UID = p.PlatformUID != "" ? p.PlatformUID : p.UID, Lap = Lap(p, mission_id, week) }).Where(p => !only_run || p.Lap != null)
			.Select(p => new Dictionary<string, object> { { "UID", p.UID }, { "RabTime", p.Lap != null ? p.Lap.RabTime : DEFAULT_LAP_TIME } }).ToList();
	}

	public static Dictionary<string, object> PrepareBillionStage(Call call)
	{
		Dictionary<string, object> reply = GetBillisonRanking(call);
		reply["RefreshResetRemainTime"] = (int)(WeekStart(DateTime.Now).AddDays(7) - DateTime.Now).TotalSeconds;
		return reply;
	}

	public static Dictionary<string, object> GetBillisonRanking(Call call)
	{
		int mission_id = Field(Mission(call), "MissionID");
		return new Dictionary<string, object> { { "MissionID", mission_id }, { "UserRabTimeInfo", Laps(call, mission_id, WeekStart(DateTime.Now), false) } };
	}

	/// <summary>
	/// The start items are spent; the day's first play is free, later ones take a heart, unless a
	/// free pass runs.
	/// </summary>
	public static Dictionary<string, object> PlayStartForBillionMode(Call call)
	{
		Player player = call.Player;
		RefillStamina(player);
		if (player.BillionPlayDay == DateTime.Today && FreePassRemain(player) == 0)
		{
			if (player.Stamina == 0)
				return Fail(ERROR_NO_STAMINA);
			SpendStamina(player, 1);
		}
		player.BillionPlayDay = DateTime.Today;
		SpendStartItems(call);

		Dictionary<string, object> reply = new Dictionary<string, object>();
		reply["Stamina"] = player.Stamina;
		reply["RefreshRemainTime"] = StaminaRefreshRemain(player);
		reply["MissionID"] = call.Int("MissionID");
		return reply;
	}

	/// <summary>
	/// A success keeps the week's best lap; passing an NPC's lap (Npc1 to Npc4) for the first time
	/// gives its reward in cash.
	/// </summary>
	public static Dictionary<string, object> PlayEndForBillionMode(Call call)
	{
		Player player = call.Player;
		int mission_id = call.Int("MissionID");
		int rab_time = call.Int("RabTime");
		List<object> rewards = new List<object>();
		XElement mission = Table(call, "_RefBillionStageData").FirstOrDefault(r => Field(r, "MissionID") == mission_id);
		if (call.Bool("IsSuccess") && mission != null)
		{
			DateTime week = WeekStart(DateTime.Now);
			LapRecord lap = Lap(player, mission_id, week);
			int old = lap != null ? lap.RabTime : DEFAULT_LAP_TIME;
			for (int npc = 1; npc <= 4; ++npc)
			{
				int npc_time = Field(mission, "Npc" + npc);
				if (rab_time < npc_time && old >= npc_time)
					rewards.Add(CashReward(player, EVENT_NPC1_OVERTAKE + npc - 1, Field(mission, "Npc" + npc + "OverReward")));
			}
			if (lap == null)
				player.LapRecords.Add(lap = new LapRecord { MissionID = mission_id, Week = week, RabTime = rab_time });
			lap.RabTime = Math.Min(lap.RabTime, rab_time);
		}

		Dictionary<string, object> reply = new Dictionary<string, object>();
		reply["NotifyRewardInfo"] = rewards;
		reply["Cash"] = player.Cash;
		reply["SocialPoint"] = player.SocialPoint;
		return reply;
	}

	/// <summary>
	/// The latest past week the player ran a lap in and has not been shown, with the laps run in
	/// it; after this, no past week is shown again.
	/// </summary>
	public static Dictionary<string, object> GetWeeklyResetBillionRanking(Call call)
	{
		DateTime week = WeekStart(DateTime.Now);
		List<LapRecord> past = call.Player.LapRecords.Where(r => r.Week < week && !r.ResetShown).OrderBy(r => r.Week).ToList();
		Dictionary<string, object> reply = new Dictionary<string, object>();
		if (past.Count == 0)
			return reply;

		LapRecord last = past[past.Count - 1];
		past.ForEach(r => r.ResetShown = true);
		reply["LastWeekMissionID"] = last.MissionID;
		reply["UserRabTimeInfo"] = Laps(call, last.MissionID, last.Week, true);
		return reply;
	}

	#endregion
}
