// Stand-in for the Google Play Games plug-in (sign-in and leaderboards): no network. Sign-in succeeds unless the
// environment variable GPGS_SIGN_IN is "decline"; reported scores are kept, the best a board, for the run; the
// leaderboard UI is a log line of the board.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
	public class PlayGamesClientConfiguration
	{
		public class Builder
		{
			public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
		}
	}
}

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform, ILocalUser
	{
		public static bool DebugLogEnabled;
		public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();
		private static BasicApi.PlayGamesClientConfiguration _Configuration;
		private readonly Dictionary<string, long> _BestScores = new Dictionary<string, long>();
		private bool _IsSignedIn;

		public static void InitializeInstance(BasicApi.PlayGamesClientConfiguration configuration)
		{
			_Configuration = configuration;
		}

		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			return Instance;
		}

		public ILocalUser localUser => this;

		public void Authenticate(Action<bool> callback)
		{
			_IsSignedIn = _Configuration != null && Environment.GetEnvironmentVariable("GPGS_SIGN_IN") != "decline";
			Log("sign-in " + (_IsSignedIn ? "succeeded" : "declined"));
			callback(_IsSignedIn);
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			if (_IsSignedIn && (!_BestScores.TryGetValue(board, out long best) || score > best)) {
				_BestScores[board] = score;
			}
			Log("score " + score.ToString("#,0") + " to " + board + (_IsSignedIn ? " reported" : " refused: signed out"));
			callback(_IsSignedIn);
		}

		public void ShowLeaderboardUI(string board)
		{
			Debug.Log("[gpgs] leaderboard " + board + ": " + (_BestScores.TryGetValue(board, out long best) ? best.ToString("#,0") : "no scores"));
		}

		private static void Log(string message)
		{
			if (DebugLogEnabled) {
				Debug.Log("[gpgs] " + message);
			}
		}
	}
}
