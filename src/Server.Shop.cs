using System.Collections.Generic;
using PuzzleCommon;

public partial class Server
{
	#region Shop
	/// <summary>
	/// A purchase of the popup shop (hearts, the heart cap), priced by its PopupShopData row.
	/// </summary>
	public void ReqBuyItemFromPopup(ePopupType popup_type, ResponseCallback callback)
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param["PopupType"] = (int)popup_type;
		SendRequest("BuyItemFromPopup", param, callback);
	}

	/// <summary>
	/// A cash purchase's first step: the server opens it with a token before the store's billing.
	/// </summary>
	public void ReqBuyCashStep1(string product_id, ResponseCallback callback)
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param["ProductID"] = product_id;
		SendRequest("BuyCashStep1", param, callback);
	}

	/// <summary>
	/// The second step: the store's receipt of the paid product, for which the server adds the cash.
	/// </summary>
	public void ReqBuyCashStep2(string purchase_token, string product_id, NetCommon.Resreceipt receipt, ResponseCallback callback)
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param["PurchaseToken"] = purchase_token;
		param["ProductID"] = product_id;
		param["PurchaseData"] = receipt.PurchaseData;
		param["Signature"] = receipt.Signature;
		SendRequest("BuyCashStep2", param, callback);
	}
	#endregion
}
