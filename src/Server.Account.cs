/*
 * Account option requests: each fills a parameter dictionary, possibly empty, and hands it to
 * SendRequest, which adds the player's PID, so even an empty request carries that field.
 */
using System.Collections.Generic;

/// <summary>
/// The requests of the options: push, coupon, the Facebook like and unregistration.
/// </summary>
public partial class Server
{
	#region Account
	public void ReqIsPushOnOff(bool is_on, ResponseCallback callback)
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param["PushOnOff"] = is_on;
		SendRequest("IsPushOnOff", param, callback);
	}

	public void ReqPaidCouponInGame(string coupon, ResponseCallback callback)
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param["Coupon"] = coupon;
		SendRequest("PaidCouponInGame", param, callback);
	}

	public void ReqFacebookLike(ResponseCallback callback)
	{
		// A new dictionary on each call, because SendRequest writes PID into the one it is given.
		SendRequest("FacebookLike", new Dictionary<string, object>(), callback);
	}

	public void ReqUnRegistration(ResponseCallback callback)
	{
		SendRequest("UnRegistration", new Dictionary<string, object>(), callback);
	}
	#endregion
}
