// Stand-in for the Google Play Games sign-in service: a local player who signs in unless the environment
// variable PLAY_GAMES_OFFLINE is set; reported scores and achievement progress are kept in memory.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform
	{
		public static bool DebugLogEnabled { get; set; }

		static PlayGamesPlatform instance;
		PlayGamesLocalUser user = new PlayGamesLocalUser();
		Dictionary<string, long> scores = new Dictionary<string, long>();
		Dictionary<string, double> progress = new Dictionary<string, double>();
		string defaultLeaderboard;

		/// <summary>Makes the platform Social.Active.</summary>
		public static PlayGamesPlatform Activate()
		{
			if (instance == null) instance = new PlayGamesPlatform();
			Social.Active = instance;
			return instance;
		}

		public ILocalUser localUser { get { return user; } }

		public void SetDefaultLeaderboardForUI(string leaderboardId)
		{
			defaultLeaderboard = leaderboardId;
		}

		/// <summary>A leaderboard keeps the best score reported to it.</summary>
		public void ReportScore(long score, string board, Action<bool> callback)
		{
			long best;
			if (!scores.TryGetValue(board, out best) || score > best) scores[board] = score;
			callback(user.authenticated);
		}

		/// <summary>Progress in percent; it never goes back.</summary>
		public void ReportProgress(string id, double percent, Action<bool> callback)
		{
			double old;
			if (!progress.TryGetValue(id, out old) || percent > old) progress[id] = percent;
			callback(user.authenticated);
		}

		public void LoadAchievements(Action<IAchievement[]> callback)
		{
			List<IAchievement> list = new List<IAchievement>();
			foreach (KeyValuePair<string, double> p in progress)
				list.Add(new PlayGamesAchievement { id = p.Key, percentCompleted = p.Value });
			callback(list.ToArray());
		}

		public void ShowLeaderboardUI()
		{
			long score;
			Console.WriteLine("Leaderboard " + defaultLeaderboard + ": " + (scores.TryGetValue(defaultLeaderboard, out score) ? score.ToString() : "no score"));
		}
	}

	class PlayGamesLocalUser : ILocalUser
	{
		public bool authenticated { get; private set; }

		/// <summary>Answers on the next frame, as the service does.</summary>
		public void Authenticate(Action<bool> callback)
		{
			authenticated = string.IsNullOrEmpty(Environment.GetEnvironmentVariable("PLAY_GAMES_OFFLINE"));
			Console.WriteLine("Play Games: sign-in " + (authenticated ? "succeeded" : "failed (offline)"));
			Engine.Later(() => callback(authenticated));
		}
	}

	class PlayGamesAchievement : IAchievement
	{
		public string id { get; set; }
		public double percentCompleted { get; set; }
		public bool completed { get { return percentCompleted >= 100; } }
	}
}
