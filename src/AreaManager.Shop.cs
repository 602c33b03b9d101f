/*
 * Runs the shop's purchases as request and reply pairs through Server. Each Process method turns
 * input off and sends a request. Its OnRes handler turns input back on and reads the reply with
 * ReadRes; when that gives a result, it copies cash, social points, hearts or inventory into
 * AccountManager and refreshes the UI. A cash purchase takes three calls in order: step 1 gets a
 * purchase token and the product, the store's billing then calls OnPurchaseSucceeded or
 * OnPurchaseFailed, and a success saves the SKU and receipt in PlayerPrefs and sends step 2 with
 * the token.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The shop's actions: items, the popup shop (hearts, the heart cap) and the two steps of a cash
/// purchase around the store's billing.
/// </summary>
public partial class AreaManager
{
	// A paid product whose second step the server has not taken yet; the shop's restore button
	// sends it again.
	private const string PREFS_PURCHASE_SKU = "CggI_tXHmwoQAhAD";
	/// <summary>
	/// Both keys hold their value passed through PuzzlePacketEncryptor.Encrypt; they are written
	/// before step 2 is sent and deleted only once its reply is read.
	/// </summary>
	private const string PREFS_PURCHASE_RECEIPT = "CggI_tXHmwoQAhAE";

	/// <summary>
	/// Set by step 1's reply and sent by ProcessBuyCashStep2; it is null before any step 1 and
	/// again after step 2 succeeds.
	/// </summary>
	private string mPurchaseToken;

	#region shop

	public void ProcessOpenShop(bool is_cash_mode)
	{
		// Tab 0 for cash, 1 otherwise. ReadRes also sets this as the callback of its cash-shortage
		// message.
		Popup<PanelPopupShop>(OutGameUI.PopupType.Shop).Show(is_cash_mode ? 0 : 1);
	}

	public void ProcessBuyItem(int shop_index, int shop_sub_index)
	{
		InputManager.Instance.Activate(false);
		// Input stays off until OnResBuyItem turns it back on.
		Server.Instance.ReqBuyItem(shop_index, shop_sub_index, OnResBuyItem);
	}

	private void OnResBuyItem(bool is_success, int error_code, string response_data)
	{
		InputManager.Instance.Activate(true);
		// Closed before the reply is read, so the detail popup closes on a failure too.
		Popup<PanelPopupItemDetail>(OutGameUI.PopupType.ItemDetail).Close();

		NetCommon.ResBuyItem res = ReadRes(new NetCommon.ResBuyItem(), is_success, error_code, response_data) as NetCommon.ResBuyItem;
		if (res == null)
			return;

		AccountManager.Instance.SetCash(res.Cash);
		AccountManager.Instance.SetSocialPoint(res.SocialPoint);
		AccountManager.Instance.UpdateInventory(res.UserInventory);
		OutGameUI.Instance.UpdateInfos();
		// The open ready popup's pre-game items show the bought one, checked.
		foreach (PrepareItems items in FindObjectsOfType(typeof(PrepareItems)))
			items.UpdateData();

		ItemShopData shop_data = InfoManager.Instance.GetItemShopData(res.ShopIndex, res.ShopSubIndex);
		string item_name = Localization.Localize(InfoManager.Instance.GetCashItem(shop_data.item_id).name);
		PanelPopupImgMsg msg = GlobalUI.Instance.PopupImgMsg;
		msg.Clear();
		// The count shown adds the bonus, so an entry of 10 with a bonus of 2 reads 12; the item
		// comes from the reply's shop indices, not the request's.
		msg.Show(PanelPopupMsg.PopupMsgType.OneButton, string.Format(Localization.Localize("Popup_BuyItem_Title"), item_name),
			string.Format(Localization.Localize("Popup_BuyItem_Result"), item_name, shop_data.item_count + shop_data.bonus_count),
			string.Format("item_icon_{0}", shop_data.item_id));
		AudioResources.Instance.Play(Defines.SEType.BuyItem);
	}

	public void ProcessBuyPopupItem(PuzzleCommon.ePopupType popup_type)
	{
		InputManager.Instance.Activate(false);
		Server.Instance.ReqBuyItemFromPopup(popup_type, OnResBuyItemFromPopup);
	}

	private void OnResBuyItemFromPopup(bool is_success, int error_code, string response_data)
	{
		InputManager.Instance.Activate(true);

		NetCommon.ResBuyItemFromPopup res = ReadRes(new NetCommon.ResBuyItemFromPopup(), is_success, error_code, response_data) as NetCommon.ResBuyItemFromPopup;
		if (res == null)
			return;

		Defines.MainPlayerInfo player = AccountManager.Instance.MainPlayer;
		AccountManager.Instance.SetCash(res.Cash);
		AccountManager.Instance.SetSocialPoint(res.SocialPoint);
		player.stamina.Value = res.Stamina;
		player.max_stamina.Value = res.MaxStamina;
		player.UpdateRefreshTime(res.RefreshRemainTime);
		OutGameUI.Instance.UpdateInfos();
		AudioResources.Instance.Play(Defines.SEType.BuyItem);
	}

	public void ProcessBuyCashStep1(string product_id)
	{
		InputManager.Instance.Activate(false);
		Server.Instance.ReqBuyCashStep1(product_id, OnResBuyCashStep1);
	}

	private void OnResBuyCashStep1(bool is_success, int error_code, string response_data)
	{
		// A failed step 1 turns input back on; a success leaves it off through the store's billing
		// until OnPurchaseFailed or step 2's reply.
		NetCommon.ResBuyCashStep1 res = ReadRes(new NetCommon.ResBuyCashStep1(), is_success, error_code, response_data) as NetCommon.ResBuyCashStep1;
		if (res == null)
		{
			InputManager.Instance.Activate(true);
			return;
		}

		mPurchaseToken = res.PurchaseToken;
		// Assigned before Purchase so the store's result reaches this instance; each purchase
		// replaces the handlers set by the last one.
		InAppListener.PurchaseSucceededEvent = OnPurchaseSucceeded;
		InAppListener.PurchaseFailedEvent = OnPurchaseFailed;
		InAppManager.Instance.Purchase(res.ProductID);
	}

	private void OnPurchaseSucceeded(string sku, string receipt)
	{
		PlayerPrefs.SetString(PREFS_PURCHASE_SKU, PuzzlePacketEncryptor.Encrypt(sku));
		PlayerPrefs.SetString(PREFS_PURCHASE_RECEIPT, PuzzlePacketEncryptor.Encrypt(receipt));
		ProcessBuyCashStep2(sku, receipt);
	}

	private void OnPurchaseFailed(string sku)
	{
		InputManager.Instance.Activate(true);
		// Clearing this stops a restore from going on to the next remaining product.
		PanelPopupShop._isProductConsuming = false;

		PanelPopupMsg msg = GlobalUI.Instance.PopupMsg;
		msg.Clear();
		msg.Show(PanelPopupMsg.PopupMsgType.OneButton, Localization.Localize("Popup_Msg_Buy_Tile_Fail_2"), Localization.Localize("Result_Fail"));
	}

	/// <summary>
	/// receipt is the store's receipt (Resreceipt's fields as JSON).
	/// </summary>
	public void ProcessBuyCashStep2(string sku, string receipt)
	{
		NetCommon.Resreceipt data = new NetCommon.Resreceipt();
		data.ReadData(GalnevexMiniJSON.Json.Deserialize(receipt) as Dictionary<string, object>);

		InputManager.Instance.Activate(false);
		Server.Instance.ReqBuyCashStep2(mPurchaseToken, sku, data, OnResBuyCashStep2);
	}

	private void OnResBuyCashStep2(bool is_success, int error_code, string response_data)
	{
		InputManager.Instance.Activate(true);

		NetCommon.ResBuyCashStep2 res = ReadRes(new NetCommon.ResBuyCashStep2(), is_success, error_code, response_data) as NetCommon.ResBuyCashStep2;
		// A failed or repeated reply keeps the token and the saved pair, so the restore button can
		// send them again.
		if (res == null)
			return;

		mPurchaseToken = null;
		PlayerPrefs.DeleteKey(PREFS_PURCHASE_SKU);
		PlayerPrefs.DeleteKey(PREFS_PURCHASE_RECEIPT);
		AccountManager.Instance.SetCash(res.Cash);
		OutGameUI.Instance.UpdateInfos();

		// A restore goes on with the next product left in the store, in the open shop (the map's or
		// the stage's); its end shows the done message.
		if (PanelPopupShop._isProductConsuming)
			((PanelPopupShop)FindObjectOfType(typeof(PanelPopupShop))).ConsumeRemainProduct();
		else
			GlobalUI.Instance.ShowMessagebox(PanelPopupMsg.PopupMsgType.OneButton, Localization.Localize("OK"), Localization.Localize("Msg_Request_Done"), null, null);
	}

	#endregion
}
