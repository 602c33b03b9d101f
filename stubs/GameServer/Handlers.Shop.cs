// Stand-in for the game's server: the item, popup and cash shops, and the video that gives a heart.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

partial class Player
{
	// Stamina videos watched on AdvertisingDay.
	public int AdvertisingStaminaCnt;
	public DateTime AdvertisingDay;
	public List<Gift> Gifts = new List<Gift>();
}

/// <summary>
/// A message in the player's mailbox, with the keys of ResOpenMessages.GiftData (ExpirationTime: when it expires).
/// </summary>
class Gift
{
	public long GiftID;
	public int EventType;
	public int PaymentType;
	public int ItemID;
	public int ItemCount;
	public string GiftSenderUID = "";
	public DateTime ExpirationTime;
}

/// <summary>
/// The shop: items and the popup shop paid with cash or social points (priced by the patch's
/// tables), the two steps of a cash purchase, and the video that gives a heart.
/// </summary>
static partial class Handlers
{
	// PuzzleCommon.eErrorCode
	const int ERROR_CASH_SHORTAGE = 1;
	const int ERROR_SOCIAL_POINT_SHORTAGE = 2;
	// PuzzleCommon.ePopupType_BuyStamina; the other one is ePopupType_BuyMaxStaminaAddition.
	const int POPUP_BUY_STAMINA = 2;
	// The cash events that the login sends run with reward type 1 (CashData.event1_count).
	const int CASH_EVENT_REWARD_TYPE = 1;

	static List<XElement> Table(Call call, string name)
	{
		return XDocument.Load(Path.Combine(call.Settings.DataDir, "Patch", name + ".xts")).Root.Elements("Node").ToList();
	}

	static int Field(XElement row, string name)
	{
		return (int)row.Element(name);
	}

	/// <summary>
	/// Takes price from the cash (payment type 0) or the social points; the error code when they
	/// fall short, else 0.
	/// </summary>
	static int Pay(Player player, int payment_type, int price)
	{
		if (payment_type == 0)
		{
			if (player.Cash < price)
				return ERROR_CASH_SHORTAGE;
			player.Cash -= price;
		}
		else
		{
			if (player.SocialPoint < price)
				return ERROR_SOCIAL_POINT_SHORTAGE;
			player.SocialPoint -= price;
		}
		return 0;
	}

	/// <summary>
	/// The hearts that came back since the refill timer started, one each STAMINA_REFRESH_SECONDS
	/// up to the cap.
	/// </summary>
	static void RefillStamina(Player player)
	{
		for (; player.Stamina < player.MaxStamina && player.StaminaRefreshTime <= DateTime.UtcNow; player.StaminaRefreshTime = player.StaminaRefreshTime.AddSeconds(STAMINA_REFRESH_SECONDS))
			player.Stamina++;
	}

	static List<Dictionary<string, object>> Inventory(Player player)
	{
		return player.Items.Select(item => new Dictionary<string, object> { { "ItemID", item.Key }, { "ItemCount", item.Value } }).ToList();
	}

	/// <summary>
	/// The cash shop's events (eEventType_Add CashShopBonus and Purchasing), running from a day
	/// ago to a week ahead.
	/// </summary>
	static List<Dictionary<string, object>> CashEvents()
	{
		return new[] { 1, 2 }.Select(type => new Dictionary<string, object> { { "EventType", type }, { "RewardType", CASH_EVENT_REWARD_TYPE }, { "BuffValue", 0 },
			{ "StartTime", DateTime.Now.AddDays(-1).ToBinary().ToString() }, { "EndTime", DateTime.Now.AddDays(7).ToBinary().ToString() } }).ToList();
	}

	public static Dictionary<string, object> BuyItem(Call call)
	{
		Player player = call.Player;
		XElement row = Table(call, "_RefItemShop").First(r => Field(r, "shop_index") == call.Int("ShopIndex") && Field(r, "shop_sub_index") == call.Int("ShopSubIndex"));
		int error = Pay(player, Field(row, "payment_type"), Field(row, "item_price"));
		if (error != 0)
			return Fail(error);

		int item_id = Field(row, "item_id");
		player.Items[item_id] = player.Items.GetValueOrDefault(item_id) + Field(row, "item_count") + Field(row, "bonus_count");

		Dictionary<string, object> reply = new Dictionary<string, object>();
		reply["Cash"] = player.Cash;
		reply["SocialPoint"] = player.SocialPoint;
		reply["UserInventory"] = Inventory(player);
		reply["ShopIndex"] = call.Int("ShopIndex");
		reply["ShopSubIndex"] = call.Int("ShopSubIndex");
		return reply;
	}

	public static Dictionary<string, object> UseItem(Call call)
	{
		Player player = call.Player;
		int item_id = call.Int("ItemID");
		if (player.Items.ContainsKey(item_id) && --player.Items[item_id] <= 0)
			player.Items.Remove(item_id);
		return new Dictionary<string, object> { { "ItemID", item_id } };
	}

	/// <summary>
	/// Hearts (ePopupType_BuyStamina, may pass the cap) or one more of the cap.
	/// </summary>
	public static Dictionary<string, object> BuyItemFromPopup(Call call)
	{
		Player player = call.Player;
		int popup_type = call.Int("PopupType");
		XElement row = Table(call, "_RefPopupShop").First(r => Field(r, "PopupType") == popup_type);
		RefillStamina(player);
		int error = Pay(player, Field(row, "PaymentType"), Field(row, "ItemPrice"));
		if (error != 0)
			return Fail(error);

		StartRefill(player);
		if (popup_type == POPUP_BUY_STAMINA)
			player.Stamina += Field(row, "ItemCount");
		else
			player.MaxStamina += Field(row, "ItemCount");

		Dictionary<string, object> reply = new Dictionary<string, object>();
		reply["PopupType"] = popup_type;
		reply["Cash"] = player.Cash;
		reply["SocialPoint"] = player.SocialPoint;
		reply["Stamina"] = player.Stamina;
		reply["MaxStamina"] = player.MaxStamina;
		reply["RefreshRemainTime"] = StaminaRefreshRemain(player);
		return reply;
	}

	public static Dictionary<string, object> BuyCashStep1(Call call)
	{
		return new Dictionary<string, object> { { "PurchaseToken", Guid.NewGuid().ToString("N") }, { "ProductID", call.Str("ProductID") } };
	}

	/// <summary>
	/// The paid product's cash: its count with the running event's count, or else its bonus.
	/// </summary>
	public static Dictionary<string, object> BuyCashStep2(Call call)
	{
		Player player = call.Player;
		XElement row = Table(call, "_RefCashShop").First(r => (string)r.Element("product_id") == call.Str("ProductID"));
		int bonus = Field(row, "event1_count");
		player.Cash += Field(row, "count") + (bonus > 0 ? bonus : Field(row, "bonus_count"));
		return new Dictionary<string, object> { { "Cash", player.Cash }, { "PurchaseToken", call.Str("PurchaseToken") } };
	}

	/// <summary>
	/// A stamina video (eAdvertisingType_Stamina): a heart in the mailbox, and the day's count.
	/// </summary>
	static void RewardStaminaAdvertising(Player player, Dictionary<string, object> reply)
	{
		if (player.AdvertisingDay != DateTime.Today)
		{
			player.AdvertisingDay = DateTime.Today;
			player.AdvertisingStaminaCnt = 0;
		}
		player.AdvertisingStaminaCnt++;
		// eEventType_RewardManage, ePaymentType_Stamina
		player.Gifts.Add(new Gift { GiftID = DateTime.UtcNow.Ticks, EventType = 34, PaymentType = 2, ItemCount = 1, GiftSenderUID = "GM", ExpirationTime = DateTime.UtcNow.AddDays(7) });
		reply["AdvertisingStaminaCnt"] = player.AdvertisingStaminaCnt;
		reply["IsMessageOwn"] = true;
	}
}
