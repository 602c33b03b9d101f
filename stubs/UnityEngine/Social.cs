// Stand-in for the Unity engine's game-centre API. The default platform is never signed in; the
// Google Play stand-in may set Social.Active to its own platform.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		static ISocialPlatform s_active;
		public static ISocialPlatform Active { get { return s_active ?? (s_active = new Local()); } set { s_active = value; } }
		public static ILocalUser localUser { get { return Active.localUser; } }
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
		public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
		public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
		public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
	}

	public interface IAchievement { }

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void ReportScore(long score, string board, Action<bool> callback);
		void ShowAchievementsUI();
		void ShowLeaderboardUI();
	}

	// The platform with no game centre: sign-in and reports always fail.
	public class Local : ISocialPlatform, ILocalUser
	{
		public ILocalUser localUser { get { return this; } }
		public bool authenticated { get { return false; } }
		/// <summary>
		/// Sign-in answers false in this stub, unlike Unity's Local platform, which signs in a
		/// local user and answers true.
		/// </summary>
		public void Authenticate(Action<bool> callback) { callback?.Invoke(false); }
		public void ReportProgress(string achievementID, double progress, Action<bool> callback) { callback?.Invoke(false); }
		public void ReportScore(long score, string board, Action<bool> callback) { callback?.Invoke(false); }
		public void ShowAchievementsUI() { }
		public void ShowLeaderboardUI() { }
	}
}
