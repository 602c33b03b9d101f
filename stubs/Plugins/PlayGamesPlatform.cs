// Stands in for the Google Play Games plug-in: as the engine's Social platform it signs the local
// player in at once, and keeps the achievement and leaderboard reports sent while signed in. The
// sign-in and its screens print to the log.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform, ILocalUser
	{
		// Achievement id to the progress reported, plus the steps added; leaderboard id to the best score.
		public readonly Dictionary<string, double> Achievements = new Dictionary<string, double>();
		public readonly Dictionary<string, long> Scores = new Dictionary<string, long>();

		public static void Activate()
		{
			Social.Active = new PlayGamesPlatform();
		}

		public ILocalUser localUser { get { return this; } }
		public bool authenticated { get; private set; }

		public void Authenticate(Action<bool> callback)
		{
			authenticated = true;
			Debug.Log("PlayGames: signed in");
			if (callback != null)
				callback(true);
		}

		public void SignOut()
		{
			authenticated = false;
		}

		public void SetDefaultLeaderboardForUI(string leaderboardId)
		{
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (authenticated)
				Achievements[achievementID] = progress;
			if (callback != null)
				callback(authenticated);
		}

		public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
		{
			double current;
			Achievements.TryGetValue(achievementID, out current);
			ReportProgress(achievementID, current + steps, callback);
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			long best;
			if (authenticated && (!Scores.TryGetValue(board, out best) || score > best))
				Scores[board] = score;
			if (callback != null)
				callback(authenticated);
		}

		public void ShowAchievementsUI()
		{
			Debug.Log("PlayGames achievements: " + string.Join(", ", Achievements.Select(a => a.Key + "=" + a.Value)));
		}

		public void ShowLeaderboardUI()
		{
			Debug.Log("PlayGames leaderboards: " + string.Join(", ", Scores.Select(s => s.Key + "=" + s.Value)));
		}
	}
}
