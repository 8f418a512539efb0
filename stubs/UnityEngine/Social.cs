// Stand-in for Unity's UnityEngine.Social and UnityEngine.SocialPlatforms (engine absent): there is no
// Game Center here. Sign-in and reports answer false, leaderboards hold no scores; requests are recorded.
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface IScore { int rank { get; } }

	public interface ILeaderboard
	{
		string id { get; set; }
		IScore localUserScore { get; }
		void LoadScores(Action<bool> callback);
	}

	public interface ILocalUser { void Authenticate(Action<bool> callback); }

	internal sealed class LocalUser : ILocalUser
	{
		public void Authenticate(Action<bool> callback)
		{
			EngineHost.Record("social authenticate");
			if (callback != null) callback(false);
		}
	}

	internal sealed class Leaderboard : ILeaderboard
	{
		public string id { get; set; }
		public IScore localUserScore { get { return null; } }
		public void LoadScores(Action<bool> callback)
		{
			EngineHost.Record("social load scores " + id);
			if (callback != null) callback(false);
		}
	}
}

namespace UnityEngine
{
	using UnityEngine.SocialPlatforms;

	public static class Social
	{
		static readonly ILocalUser user = new LocalUser();

		public static ILocalUser localUser { get { return user; } }

		public static ILeaderboard CreateLeaderboard() { return new Leaderboard(); }

		public static void ShowLeaderboardUI() { EngineHost.Record("social show leaderboard"); }

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			EngineHost.Record("social report score " + score + " to " + board);
			if (callback != null) callback(false);
		}
	}
}
