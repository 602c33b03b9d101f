// Stand-in for the game's server: the friends (unlocks, rankings, hearts, invites, boasts, help).
using System;
using System.Collections.Generic;
using System.Linq;

partial class Player
{
	public bool StaminaOnOff = true;
	// Each friend (by platform uid) with the time until which they may not be sent a heart, asked
	// for one, asked for a key, or invited again.
	public Dictionary<string, DateTime> StaminaSent = new Dictionary<string, DateTime>();
	public Dictionary<string, DateTime> StaminaAsked = new Dictionary<string, DateTime>();
	public Dictionary<string, DateTime> KeyAsked = new Dictionary<string, DateTime>();
	public Dictionary<string, DateTime> Invited = new Dictionary<string, DateTime>();
	// When the player first stood at each lock stage; it opens by itself UNLOCK_WAIT_SECONDS later.
	public Dictionary<int, DateTime> UnlockStart = new Dictionary<int, DateTime>();
	// The day the day's invites and help requests are counted for.
	public DateTime SocialDay;
	public int TodayInviteCount;
	public int TotalInviteCount;
	public int TodayHelpCount;
	public int BoastCount;
	// The ids of the gifts sent to this player by friends; they fit the int the help request's id is kept in.
	public int LastGiftID;
}

/// <summary>
/// The friends: a lock stage's unlock (paid, by keys, by a video or by waiting), the ranking and a
/// friend's detail, hearts sent and asked for, invites, the boast, and help with a friend's stage.
/// Friends are known by their platform uid; what is sent to one lands in their mailbox.
/// </summary>
static partial class Handlers
{
	// PuzzleCommon.eEventType values.
	const int EVENT_SEND_STAMINA = 0, EVENT_STAMINA_CHOKING = 1, EVENT_UNLOCK_REQUEST = 2, EVENT_HELP_REQUEST = 4, EVENT_HELP_RESPONSE = 5, EVENT_INVITE_FRIEND_10 = 8;
	const int ERROR_HELP_LATE = 302;
	const int ERROR_HELP_LIMIT = 303;
	const string ADVERTISING = "Advertising";
	const int FRIEND_WAIT_SECONDS = 6 * 3600;
	const int INVITE_WAIT_SECONDS = 24 * 3600;
	const int UNLOCK_WAIT_SECONDS = 3 * 24 * 3600;
	// The config's REWARD_SOCIAL_SEND_STAMINA, REWARD_SOCIAL_INVITE_FRIEND and DAY_LIMIT_INVITE_COUNT.
	const int REWARD_SOCIAL_SEND_STAMINA = 10;
	const int REWARD_SOCIAL_INVITE_FRIEND = 5;
	const int DAY_LIMIT_INVITE_COUNT = 20;
	const int INVITE_REWARD_STEP = 10;
	const int HELP_STAGE_LIMIT = 3;

	static string Id(Player player)
	{
		return player.PlatformUID != "" ? player.PlatformUID : player.UID;
	}

	static int Remain(Dictionary<string, DateTime> times, string uid)
	{
		return Math.Max(0, (int)(times.GetValueOrDefault(uid) - DateTime.UtcNow).TotalSeconds);
	}

	static void SendGift(Player from, Player to, int event_type, int item_id, int item_count = 1, int payment_type = 0)
	{
		to.Gifts.Add(new Gift { GiftID = ++to.LastGiftID, EventType = event_type, ItemID = item_id, ItemCount = item_count, PaymentType = payment_type, GiftSenderUID = Id(from) });
	}

	// StaminaOnOff is read by its presence, so it is left out when off.
	static Dictionary<string, object> Friend(Player friend, string uid_key, Dictionary<string, object> entry)
	{
		entry[uid_key] = Id(friend);
		if (friend.StaminaOnOff)
			entry["StaminaOnOff"] = true;
		return entry;
	}

	static IEnumerable<Player> Friends(Call call)
	{
		return call.Strs("FriendUID").Select(call.State.FindPlatform).Where(friend => friend != null);
	}

	/// <summary>
	/// The login's keys of this part.
	/// </summary>
	static void LoginSocial(Call call, Player player, Dictionary<string, object> reply)
	{
		NewDay(player);
		reply["StaminaOnOff"] = player.StaminaOnOff;
		// The friends the client names who play too.
		reply["FriendInfo"] = Friends(call).Select(friend => Friend(friend, "FriendUID", new Dictionary<string, object> { { "LastStageNum", friend.LastStageNum } })).ToList();
		reply["RemainUnlockSec"] = UnlockRemain(player, player.LastStageNum + 1);
		reply["IsInviteFriendReward"] = true;
		reply["HelpStageLimitCnt"] = HELP_STAGE_LIMIT - player.TodayHelpCount;
	}

	static void NewDay(Player player)
	{
		if (player.SocialDay != DateTime.Today)
		{
			player.SocialDay = DateTime.Today;
			player.TodayInviteCount = player.TodayHelpCount = 0;
		}
	}

	static void SpendStamina(Player player, int count)
	{
		RefillStamina(player);
		StartRefill(player);
		player.Stamina = Math.Max(0, player.Stamina - count);
	}

	// The refill timer starts when the stamina leaves its maximum.
	static void StartRefill(Player player)
	{
		if (player.Stamina >= player.MaxStamina)
			player.StaminaRefreshTime = DateTime.UtcNow.AddSeconds(STAMINA_REFRESH_SECONDS);
	}

	#region unlock

	static bool IsOpen(Player player, int stage_num)
	{
		return player.Stages.Any(s => s.StageNum == stage_num);
	}

	// A lock stage opens as a stage cleared with one star; a friend's help clears one with theirs.
	static void Open(Player player, int stage_num, int star = 1)
	{
		player.Stages.Add(new StageRecord { StageNum = stage_num, GainStar = star });
		player.LastStageNum = Math.Max(player.LastStageNum, stage_num);
	}

	// The wait left at a lock stage the player has stood at; its end opens the stage.
	static int UnlockRemain(Player player, int stage_num)
	{
		if (!player.UnlockStart.ContainsKey(stage_num) || IsOpen(player, stage_num))
			return 0;
		int remain = Math.Max(0, (int)(player.UnlockStart[stage_num].AddSeconds(UNLOCK_WAIT_SECONDS) - DateTime.UtcNow).TotalSeconds);
		if (remain == 0)
			Open(player, stage_num);
		return remain;
	}

	static List<string> Keys(Player player, int stage_num)
	{
		return player.StageKeys.GetValueOrDefault(stage_num) ?? (player.StageKeys[stage_num] = new List<string>());
	}

	/// <summary>
	/// The lock stage's helpers (the keys' senders), its wait and videos; IsBuy pays PopupShopData
	/// 0's price to open it, and UnlockBuyItem is the cash paid.
	/// </summary>
	public static Dictionary<string, object> CheckUnlockStage(Call call)
	{
		Player player = call.Player;
		int stage_num = call.Int("StageNum");
		if (!player.UnlockStart.ContainsKey(stage_num))
			player.UnlockStart[stage_num] = DateTime.UtcNow;
		int remain = UnlockRemain(player, stage_num);
		int paid = 0;
		if (call.Bool("IsBuy") && !IsOpen(player, stage_num))
		{
			System.Xml.Linq.XElement shop = Table(call, "_RefPopupShop").First(r => Field(r, "PopupType") == 0);
			int error = Pay(player, Field(shop, "PaymentType"), Field(shop, "ItemPrice"));
			if (error != 0)
				return Fail(error);
			paid = Field(shop, "ItemPrice");
			Open(player, stage_num);
		}
		RefillStamina(player);

		List<string> keys = Keys(player, stage_num);
		Dictionary<string, object> reply = new Dictionary<string, object>();
		reply["IsSuccessUnlock"] = IsOpen(player, stage_num);
		reply["UnlockBuyItem"] = paid;
		for (int i = 0; i < UNLOCK_FRIEND_COUNT; ++i)
			reply["ResponseUID" + (i + 1)] = i < keys.Count ? keys[i] : "";
		reply["UnlockRequestFriend"] = player.KeyAsked.Count(asked => asked.Value > DateTime.UtcNow);
		reply["RemainUnlockSec"] = IsOpen(player, stage_num) ? 0 : remain;
		reply["AdvertisingUnlockCnt"] = keys.Count(key => key == ADVERTISING);
		reply["Stamina"] = player.Stamina;
		reply["MaxStamina"] = player.MaxStamina;
		reply["RefreshRemainTime"] = StaminaRefreshRemain(player);
		return reply;
	}

	/// <summary>
	/// A video at a lock stage (eAdvertisingType_Unlock): a key, once a stage.
	/// </summary>
	static void RewardUnlockAdvertising(Call call, Dictionary<string, object> reply)
	{
		Player player = call.Player;
		int stage_num = call.Int("StageNum");
		List<string> keys = Keys(player, stage_num);
		if (!keys.Contains(ADVERTISING))
			keys.Add(ADVERTISING);
		if (keys.Count >= UNLOCK_FRIEND_COUNT && !IsOpen(player, stage_num))
			Open(player, stage_num);
		reply["IsSuccessUnlock"] = IsOpen(player, stage_num);
		reply["AdvertisingUnlockCnt"] = 1;
		reply["IsMessageOwn"] = player.Gifts.Count > 0;
	}

	/// <summary>
	/// Asks a friend for a key to the lock stage; the request lands in their mailbox.
	/// </summary>
	public static Dictionary<string, object> FriendRequestToUnlock(Call call)
	{
		Player player = call.Player;
		string uid = call.Str("FriendUID");
		if (Remain(player.KeyAsked, uid) == 0)
		{
			player.KeyAsked[uid] = DateTime.UtcNow.AddSeconds(FRIEND_WAIT_SECONDS);
			Player friend = call.State.FindPlatform(uid);
			if (friend != null)
				SendGift(player, friend, EVENT_UNLOCK_REQUEST, call.Int("StageNum"));
		}
		return new Dictionary<string, object> { { "FriendUID", uid }, { "RefreshRemainTime", Remain(player.KeyAsked, uid) } };
	}

	/// <summary>
	/// Answers a friend's request from the mailbox: the friend gets the key, the player the points.
	/// </summary>
	public static Dictionary<string, object> FriendResponseToUnLock(Call call)
	{
		Player player = call.Player;
		Gift gift = TakeGift(call);
		if (gift == null)
			return Fail(ERROR_GIFT_GONE);

		Player friend = call.State.FindPlatform(gift.GiftSenderUID);
		if (friend != null)
			SendGift(player, friend, EVENT_DELIVER_UNLOCK_KEY, gift.ItemID);
		player.SocialPoint += REWARD_SOCIAL_SEND_STAMINA;
		return new Dictionary<string, object> { { "GiftID", gift.GiftID }, { "SocialPoint", player.SocialPoint } };
	}

	public static Dictionary<string, object> GetFriendsUnlockRequestInfo(Call call)
	{
		return Waits(call, "FriendsUnlockRequestInfo", call.Player.KeyAsked);
	}

	#endregion

	#region friends

	public static Dictionary<string, object> GetFriendsStageInfo(Call call)
	{
		return new Dictionary<string, object> { { "FriendInfo", Friends(call).Select(friend =>
			Friend(friend, "FriendUID", new Dictionary<string, object> { { "LastStageNum", friend.LastStageNum } })).ToList() } };
	}

	/// <summary>
	/// A friend's stars, and the waits before they may be sent a heart or asked for one. A friend
	/// the server doesn't know (an NPC) has none.
	/// </summary>
	public static Dictionary<string, object> ClickFriendPicture(Call call)
	{
		Player player = call.Player;
		string uid = call.Str("FriendUID");
		Player friend = call.State.FindPlatform(uid);
		Dictionary<string, object> reply = new Dictionary<string, object>();
		reply["FriendUID"] = uid;
		if (friend == null || friend.StaminaOnOff)
			reply["StaminaOnOff"] = true;
		reply["RefreshRemainTime"] = Remain(player.StaminaSent, uid);
		reply["RefreshChokingRemainTime"] = Remain(player.StaminaAsked, uid);
		reply["FriendGainStar"] = friend == null ? 0 : friend.Stages.Sum(s => s.GainStar);
		return reply;
	}

	public static Dictionary<string, object> StaminaOnOff(Call call)
	{
		call.Player.StaminaOnOff = call.Bool("StaminaOnOff");
		return new Dictionary<string, object>();
	}

	// A boast on the feed after a stage, counted.
	public static Dictionary<string, object> BoastToFriend(Call call)
	{
		call.Player.BoastCount++;
		return new Dictionary<string, object> { { "SocialPoint", call.Player.SocialPoint }, { "BoastType", 0 } };
	}

	/// <summary>
	/// A heart to each friend whose stamina is on and who was not sent one in the last
	/// FRIEND_WAIT_SECONDS; each sent gives points. Those friends come back with their wait.
	/// </summary>
	public static Dictionary<string, object> SendStamina(Call call)
	{
		Player player = call.Player;
		foreach (Player friend in Friends(call).Where(friend => friend.StaminaOnOff && Remain(player.StaminaSent, Id(friend)) == 0))
		{
			player.StaminaSent[Id(friend)] = DateTime.UtcNow.AddSeconds(FRIEND_WAIT_SECONDS);
			SendGift(player, friend, EVENT_SEND_STAMINA, 0, 1, PAY_STAMINA);
			player.SocialPoint += REWARD_SOCIAL_SEND_STAMINA;
		}
		return new Dictionary<string, object> { { "ListFriendUIDS", Friends(call).Where(friend => friend.StaminaOnOff).Select(friend => new Dictionary<string, object> {
			{ "UID", Id(friend) }, { "RefreshRemainTime", Remain(player.StaminaSent, Id(friend)) } }).ToList() } };
	}

	/// <summary>
	/// Asks each friend whose stamina is on, and who was not asked in the last FRIEND_WAIT_SECONDS,
	/// for a heart.
	/// </summary>
	public static Dictionary<string, object> StaminaChoking(Call call)
	{
		Player player = call.Player;
		foreach (Player friend in Friends(call).Where(friend => friend.StaminaOnOff && Remain(player.StaminaAsked, Id(friend)) == 0))
		{
			player.StaminaAsked[Id(friend)] = DateTime.UtcNow.AddSeconds(FRIEND_WAIT_SECONDS);
			SendGift(player, friend, EVENT_STAMINA_CHOKING, 0);
		}
		return new Dictionary<string, object> { { "ListFriendUIDS", Friends(call).Where(friend => friend.StaminaOnOff).Select(friend => new Dictionary<string, object> {
			{ "UID", Id(friend) }, { "RefreshRemainTime", Remain(player.StaminaAsked, Id(friend)) } }).ToList() } };
	}

	/// <summary>
	/// Answers a friend's ask from the mailbox with a heart.
	/// </summary>
	public static Dictionary<string, object> ResponseChoking(Call call)
	{
		Player player = call.Player;
		Gift gift = TakeGift(call);
		if (gift == null)
			return Fail(ERROR_GIFT_GONE);

		Player friend = call.State.FindPlatform(gift.GiftSenderUID);
		if (friend != null)
		{
			player.StaminaSent[Id(friend)] = DateTime.UtcNow.AddSeconds(FRIEND_WAIT_SECONDS);
			SendGift(player, friend, EVENT_SEND_STAMINA, 0, 1, PAY_STAMINA);
		}
		return new Dictionary<string, object> { { "GiftID", gift.GiftID } };
	}

	public static Dictionary<string, object> GetFriendsStaminaInfo(Call call)
	{
		return Waits(call, "FriendsStaminaInfo", call.Player.StaminaSent);
	}

	public static Dictionary<string, object> GetFriendsStaminaChokingInfo(Call call)
	{
		return Waits(call, "FriendsStaminaInfo", call.Player.StaminaAsked);
	}

	// Each friend's wait before the next of times.
	static Dictionary<string, object> Waits(Call call, string key, Dictionary<string, DateTime> times)
	{
		return new Dictionary<string, object> { { key, Friends(call).Select(friend =>
			Friend(friend, "UID", new Dictionary<string, object> { { "RefreshRemainTime", Remain(times, Id(friend)) } })).ToList() } };
	}

	#endregion

	#region invite

	/// <summary>
	/// Invites friends not invited in the last day, up to DAY_LIMIT_INVITE_COUNT a day; each gives
	/// points. Each INVITE_REWARD_STEP invites in all give _RefRewardItem's reward of that step, as
	/// the invite popup shows it (situation_type 2 at 10 invites, 3 at 20, ...).
	/// </summary>
	public static Dictionary<string, object> InviteFriend(Call call)
	{
		Player player = call.Player;
		NewDay(player);
		RefillStamina(player);
		List<object> rewards = new List<object>();
		foreach (string uid in call.Strs("FriendUID").Where(uid => Remain(player.Invited, uid) == 0))
		{
			if (player.TodayInviteCount >= DAY_LIMIT_INVITE_COUNT)
				break;
			player.Invited[uid] = DateTime.UtcNow.AddSeconds(INVITE_WAIT_SECONDS);
			player.TodayInviteCount++;
			player.TotalInviteCount++;
			player.SocialPoint += REWARD_SOCIAL_INVITE_FRIEND;
			int step = player.TotalInviteCount / INVITE_REWARD_STEP;
			if (player.TotalInviteCount % INVITE_REWARD_STEP == 0)
				rewards.AddRange(Table(call, "_RefRewardItem").Where(r => Field(r, "situation_type") == step + 1)
					.Select(r => Reward(player, EVENT_INVITE_FRIEND_10 + step - 1, Field(r, "payment_type"), Field(r, "item_id"), Field(r, "item_count"))));
		}
		return new Dictionary<string, object> { { "TodayInviteCount", player.TodayInviteCount }, { "TotalInviteCount", player.TotalInviteCount }, { "SocialPoint", player.SocialPoint },
			{ "NotifyRewardInfo", rewards }, { "Cash", player.Cash }, { "Stamina", player.Stamina }, { "RefreshRemainTime", StaminaRefreshRemain(player) }, { "UserInventory", Inventory(player) } };
	}

	/// <summary>
	/// The invited friends with their wait, those who play already, and the counts.
	/// </summary>
	public static Dictionary<string, object> GetFriendsInviteInfo(Call call)
	{
		Player player = call.Player;
		NewDay(player);
		Dictionary<string, object> reply = new Dictionary<string, object>();
		reply["FriendsInviteInfo"] = call.Strs("FriendUID").Where(uid => Remain(player.Invited, uid) > 0)
			.Select(uid => new Dictionary<string, object> { { "FriendUID", uid }, { "RefreshInviteRemainTime", Remain(player.Invited, uid) } }).ToList();
		reply["DBRegisterFriendsInfo"] = Friends(call).Select(friend => new Dictionary<string, object> { { "FriendUID", Id(friend) } }).ToList();
		reply["TodayInviteCount"] = player.TodayInviteCount;
		reply["TotalInviteCount"] = player.TotalInviteCount;
		return reply;
	}

	#endregion

	#region help

	/// <summary>
	/// Asks friends to play a stage for the player, a heart each, HELP_STAGE_LIMIT times a day.
	/// </summary>
	public static Dictionary<string, object> FriendHelpStoryMode(Call call)
	{
		Player player = call.Player;
		NewDay(player);
		if (player.TodayHelpCount >= HELP_STAGE_LIMIT)
			return Fail(ERROR_HELP_LIMIT);

		player.TodayHelpCount++;
		List<Player> friends = Friends(call).ToList();
		SpendStamina(player, call.Strs("FriendUID").Count);
		foreach (Player friend in friends)
			SendGift(player, friend, EVENT_HELP_REQUEST, call.Int("StageNum"));

		Dictionary<string, object> reply = new Dictionary<string, object>();
		reply["Stamina"] = player.Stamina;
		reply["RefreshRemainTime"] = StaminaRefreshRemain(player);
		reply["FriendInfo"] = friends.Select(friend => new Dictionary<string, object> { { "UID", Id(friend) } }).ToList();
		reply["HelpStageLimitCnt"] = HELP_STAGE_LIMIT - player.TodayHelpCount;
		return reply;
	}

	// The friend's request still stands while their stage has no helper's result yet.
	static Player HelpRequester(Call call)
	{
		Player friend = call.State.FindPlatform(call.Str("FriendUID"));
		long gift_id = call.Param.GetProperty("GiftID").GetInt64();
		bool is_asked = call.Player.Gifts.Any(g => g.GiftID == gift_id && g.EventType == EVENT_HELP_REQUEST);
		return friend == null || !is_asked || friend.Gifts.Any(g => g.EventType == EVENT_HELP_RESPONSE && g.ItemID == call.Int("StageNum")) ? null : friend;
	}

	public static Dictionary<string, object> PlayStartForHelpPlayMode(Call call)
	{
		if (HelpRequester(call) == null)
			return Fail(ERROR_HELP_LATE);

		SpendStamina(call.Player, 1);
		return new Dictionary<string, object> { { "Stamina", call.Player.Stamina }, { "RefreshRemainTime", StaminaRefreshRemain(call.Player) } };
	}

	/// <summary>
	/// The help request is done; a clear goes to the friend's mailbox with its stars.
	/// </summary>
	public static Dictionary<string, object> PlayEndForHelpPlayMode(Call call)
	{
		Player friend = HelpRequester(call);
		if (friend != null && call.Int("GainStar") > 0)
		{
			TakeGift(call);
			SendGift(call.Player, friend, EVENT_HELP_RESPONSE, call.Int("StageNum"), call.Int("GainStar"));
		}
		return new Dictionary<string, object>();
	}

	#endregion
}
