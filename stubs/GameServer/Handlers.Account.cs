// Stand-in for the game's server: options (push switch, coupons, Facebook like, unregistration).
using System;
using System.Collections.Generic;
using System.Linq;

partial class Player
{
	public bool FacebookLike;
	public List<string> Coupons = new List<string>();
}

/// <summary>
/// The options: the push switch, coupons, the Facebook page's like and unregistration.
/// </summary>
static partial class Handlers
{
	// The client shows Popup_Msg_Coupon_Error_<code>.
	const int ERROR_COUPON_INVALID = 11;
	const int LIKE_REWARD_CASH = 5;

	// The coupons on offer, "CODE:cash,..." (GAME_SERVER_COUPONS); each gives its cash once a player.
	static readonly Dictionary<string, int> s_coupons = (Environment.GetEnvironmentVariable("GAME_SERVER_COUPONS") ?? "WELCOME:10")
		.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(c => c.Split(':')).ToDictionary(c => c[0], c => int.Parse(c[1]));

	// Cash given, with the reward notice the client shows (ePaymentType_CashMoney, eEventType_RewardManage).
	static Dictionary<string, object> GiveCash(Player player, int cash)
	{
		player.Cash += cash;
		Dictionary<string, object> reply = new Dictionary<string, object>();
		reply["Cash"] = player.Cash;
		reply["NotifyRewardInfo"] = new List<object> { new Dictionary<string, object> { { "EventType", 34 }, { "PaymentType", 0 }, { "ItemID", 0 }, { "ItemCount", cash } } };
		return reply;
	}

	public static Dictionary<string, object> IsPushOnOff(Call call)
	{
		call.Player.PushOnOff = call.Bool("PushOnOff");
		return new Dictionary<string, object> { { "PushOnOff", call.Player.PushOnOff } };
	}

	public static Dictionary<string, object> PaidCouponInGame(Call call)
	{
		string coupon = call.Str("Coupon");
		if (!s_coupons.ContainsKey(coupon) || call.Player.Coupons.Contains(coupon))
			return Fail(ERROR_COUPON_INVALID);

		call.Player.Coupons.Add(coupon);
		return GiveCash(call.Player, s_coupons[coupon]);
	}

	// The reward comes with the first like only.
	public static Dictionary<string, object> FacebookLike(Call call)
	{
		if (call.Player.FacebookLike)
			return new Dictionary<string, object> { { "Cash", call.Player.Cash } };

		call.Player.FacebookLike = true;
		return GiveCash(call.Player, LIKE_REWARD_CASH);
	}

	public static Dictionary<string, object> UnRegistration(Call call)
	{
		call.State.Players.Remove(call.Player);
		return new Dictionary<string, object>();
	}
}
