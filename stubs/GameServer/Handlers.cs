// Stand-in for the game's server: the version check, sign-up, login, platform user checks, logout.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

/// <summary>
/// One public static method per api name: it reads the request, changes the player's state and
/// returns the reply's keys. A reply without "resultcode" is a success.
/// </summary>
static partial class Handlers
{
	// eVersionCheckErrorCode_Failed_LowClientVersion
	const int ERROR_LOW_CLIENT_VERSION = 1;
	const int ERROR_UNKNOWN_USER = 2;

	const int START_STAMINA = 5;
	const int START_MONEY = 1000;
	const int START_CASH = 10;

	static Dictionary<string, object> Fail(int error_code)
	{
		return new Dictionary<string, object> { { "resultcode", error_code } };
	}

	public static Dictionary<string, object> VersionCheck(Call call)
	{
		if (call.Int("ClientVersion") < call.Settings.MinClientVersion)
			return Fail(ERROR_LOW_CLIENT_VERSION);

		Dictionary<string, object> reply = new Dictionary<string, object>();
		reply["loginserverurl"] = call.BaseUrl;
		reply["resourceversion"] = call.Settings.ResourceVersion;
		reply["servertype"] = 0;
		if (call.Int("ResourceVersion") < call.Settings.ResourceVersion)
		{
			reply["arrresourcefileurl"] = Directory.GetFiles(Path.Combine(call.Settings.DataDir, "Patch"))
				.Select(file => call.BaseUrl + "Patch/" + Path.GetFileName(file)).OrderBy(url => url).ToList();
		}
		return reply;
	}

	/// <summary>
	/// A guest always gets a new player; a platform user gets the player that has its platform
	/// id, or a new one.
	/// </summary>
	public static Dictionary<string, object> Register(Call call)
	{
		string platform_uid = call.Str("PlatformUID");
		Player player = call.State.FindPlatform(platform_uid);
		if (player == null)
		{
			player = new Player();
			player.UserID = ++call.State.LastUserID;
			player.UID = Guid.NewGuid().ToString("N");
			player.PlatformUID = platform_uid;
			player.Stamina = player.MaxStamina = START_STAMINA;
			player.GainMoney = START_MONEY;
			player.Cash = START_CASH;
			call.State.Players.Add(player);
		}
		player.NickName = call.Str("NickName");
		call.Player = player;

		Dictionary<string, object> reply = new Dictionary<string, object>();
		reply["UID"] = platform_uid == "" ? player.UID : platform_uid;
		reply["UserID"] = player.UserID;
		return reply;
	}

	/// <summary>
	/// The UID is a guest's own UID or a platform user's platform id.
	/// </summary>
	public static Dictionary<string, object> Login(Call call)
	{
		string uid = call.Str("UID");
		Player player = call.State.Players.Find(p => p.UID == uid) ?? call.State.FindPlatform(uid);
		if (player == null)
			return Fail(ERROR_UNKNOWN_USER);

		player.NickName = call.Str("NickName");
		player.PushOnOff = call.Bool("PushOnOff");
		player.Token = Random.Shared.Next(1, int.MaxValue);
		player.LoggedIn = true;
		player.LastLoginTime = DateTime.UtcNow;
		call.Player = player;
		RefillStamina(player);

		Dictionary<string, object> reply = new Dictionary<string, object>();
		// First, as it opens a lock stage whose wait has run out.
		LoginSocial(call, player, reply);
		reply["UserID"] = player.UserID;
		reply["Token"] = player.Token;
		reply["LastStageNum"] = player.LastStageNum;
		reply["Stamina"] = player.Stamina;
		reply["MaxStamina"] = player.MaxStamina;
		reply["RefreshRemainTime"] = StaminaRefreshRemain(player);
		reply["GainMoney"] = player.GainMoney;
		reply["Cash"] = player.Cash;
		reply["SocialPoint"] = player.SocialPoint;
		reply["PushOnOff"] = player.PushOnOff;
		reply["IsFacebookLike"] = player.FacebookLike;
		reply["IsReviewReward"] = player.ReviewRewarded;
		reply["IsCouponView"] = s_coupons.Count > 0;
		reply["Level"] = 1;
		reply["AdvertisingStaminaCnt"] = player.AdvertisingDay == DateTime.Today ? player.AdvertisingStaminaCnt : 0;
		reply["EventInfo"] = CashEvents();
		reply["GMTTime"] = (int)TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalHours;
		reply["UserInventory"] = Inventory(player);
		reply["UserStageInfo"] = player.Stages.Select(stage => new Dictionary<string, object> { { "StageNum", stage.StageNum }, { "StageGold", stage.StageGold }, { "GainStar", stage.GainStar } }).ToList();
		reply["TotalGainStar"] = player.Stages.Sum(stage => stage.GainStar);
		reply["UserAreaInfo"] = player.AreaStars.Select(area => new Dictionary<string, object> { { "AreaID", area.Key }, { "GainStar", area.Value } }).ToList();
		LoginEvents(call, player, reply);
		return reply;
	}

	public static Dictionary<string, object> IsExistPlatformUser(Call call)
	{
		Player player = call.State.FindPlatform(call.Str("PlatformUID"));
		Dictionary<string, object> reply = new Dictionary<string, object>();
		reply["IsExistUser"] = player != null;
		if (player != null)
		{
			reply["UserID"] = player.UserID;
			reply["LastStageNum"] = player.LastStageNum;
			reply["NickName"] = player.NickName;
		}
		return reply;
	}

	/// <summary>
	/// With Overwrite the platform id moves to player UserID; without, player UserID (the one
	/// that has it) is confirmed. An unknown UserID gets no UserID back, so Register makes one.
	/// </summary>
	public static Dictionary<string, object> CheckUserType(Call call)
	{
		Dictionary<string, object> reply = new Dictionary<string, object>();
		Player player = call.State.Find(call.Int("UserID"));
		if (player == null)
			return reply;

		if (call.Bool("Overwrite"))
		{
			string platform_uid = call.Str("PlatformUID");
			Player old = call.State.FindPlatform(platform_uid);
			if (old != null)
				old.PlatformUID = "";
			player.PlatformUID = platform_uid;
		}
		reply["UserID"] = player.UserID;
		return reply;
	}

	public static Dictionary<string, object> Logout(Call call)
	{
		if (call.Player != null)
			call.Player.LoggedIn = false;
		return new Dictionary<string, object>();
	}
}
