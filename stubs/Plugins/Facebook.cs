// Stands in for the Facebook SDK: signs in one local player and answers the Graph requests the game
// sends from a setting, with no network. FB_USER="id:name" is the player, FB_FRIENDS="id:name,..."
// the friends who play the game and FB_INVITABLE_FRIENDS="id:name,..." those who could be invited;
// tests set the same through FB.User, FB.Friends and FB.InvitableFriends. As the SDK keeps its token,
// a sign-in lasts until Logout, across runs (in PlayerPrefs).
using System;
using System.Collections.Generic;
using System.Text;
using Facebook;
using UnityEngine;

namespace Facebook
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate(FBResult result);

	public enum HttpMethod { GET }

	public sealed class OGActionType
	{
	}
}

public class FBResult
{
	public string Text;
	public string Error;

	public FBResult(string text)
	{
		Text = text;
	}
}

public static class FB
{
	public static string User { get; set; } = Environment.GetEnvironmentVariable("FB_USER") ?? "1:Player";
	public static string Friends { get; set; } = Environment.GetEnvironmentVariable("FB_FRIENDS") ?? "";
	public static string InvitableFriends { get; set; } = Environment.GetEnvironmentVariable("FB_INVITABLE_FRIENDS") ?? "";

	public static bool IsLoggedIn { get; private set; }

	static int sRequestId = 0;
	const string SESSION_KEY = "FB.Session";

	public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
	{
		IsLoggedIn = PlayerPrefs.HasKey(SESSION_KEY);
		onInitComplete();
	}

	public static void Login(string scope, FacebookDelegate callback)
	{
		IsLoggedIn = true;
		PlayerPrefs.SetInt(SESSION_KEY, 1);
		callback(new FBResult("{}"));
	}

	public static void Logout()
	{
		IsLoggedIn = false;
		PlayerPrefs.DeleteKey(SESSION_KEY);
	}

	public static void ActivateApp()
	{
	}

	public static void API(string query, HttpMethod method, FacebookDelegate callback)
	{
		string text;
		if (query == "me")
		{
			string[] user = User.Split(new char[] { ':' }, 2);
			string name = user.Length > 1 ? user[1] : "";
			text = "{\"id\":" + Quote(user[0]) + ",\"name\":" + Quote(name) + ",\"first_name\":" + Quote(name.Split(' ')[0]) + "}";
		}
		else if (query.Contains("invitable_friends"))
		{
			text = FriendList(InvitableFriends);
		}
		else if (query.Contains("friends"))
		{
			text = FriendList(Friends);
		}
		else
		{
			text = "{}";
		}
		callback(new FBResult(text));
	}

	// The request goes to everyone it names.
	public static void AppRequest(string message, string[] to, List<object> filters, string[] excludeIds, int? maxRecipients, string data, string title, FacebookDelegate callback)
	{
		Request(to ?? excludeIds, callback);
	}

	public static void AppRequest(string message, OGActionType actionType, string objectId, string[] to, string data, string title, FacebookDelegate callback)
	{
		Request(to, callback);
	}

	public static void Feed(string toId, string link, string linkName, string linkCaption, string linkDescription, string picture, string mediaSource, string actionName, string actionLink, string reference, Dictionary<string, string[]> properties, FacebookDelegate callback)
	{
		callback(new FBResult("{\"post_id\":\"" + (++sRequestId) + "\"}"));
	}

	public static class AppEvents
	{
		public static void LogEvent(string logEvent)
		{
		}
	}

	static void Request(string[] to, FacebookDelegate callback)
	{
		StringBuilder sb = new StringBuilder("{\"request\":\"" + (++sRequestId) + "\",\"to\":[");
		for (int i = 0; to != null && i < to.Length; ++i)
			sb.Append(i > 0 ? "," : "").Append(Quote(to[i]));
		callback(new FBResult(sb.Append("]}").ToString()));
	}

	// {"data":[{"id":..,"name":..},...]}, without pictures, so nothing is downloaded.
	static string FriendList(string setting)
	{
		StringBuilder sb = new StringBuilder("{\"data\":[");
		string[] friends = setting.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
		for (int i = 0; i < friends.Length; ++i)
		{
			string[] friend = friends[i].Split(new char[] { ':' }, 2);
			sb.Append(i > 0 ? "," : "").Append("{\"id\":").Append(Quote(friend[0]))
				.Append(",\"name\":").Append(Quote(friend.Length > 1 ? friend[1] : "")).Append("}");
		}
		return sb.Append("]}").ToString();
	}

	static string Quote(string s)
	{
		return "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
	}
}
