/*
 * Wraps Unity's Social API for Game Center sign-in, leaderboard display, score reporting and rank
 * lookup. Auth must run first: its callback stores the result in isAvailable, and until that flag
 * is true ReportScore and GetRank answer false or 0 at once.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class GameCenter
{
	/// <summary>
	/// Written only by ProcessAuthentication, so a failed sign-in attempt also sets it back to
	/// false.
	/// </summary>
	private static bool isAvailable = false;

	public static void Auth ()
	{
		Social.localUser.Authenticate (ProcessAuthentication);
	}

	/// <summary>
	/// GameCenterの認証完了通知
	/// </summary>
	/// <param name="success"></param>
	private static void ProcessAuthentication (bool success)
	{
		isAvailable = success;
		if (success) {
			Debug.Log ("Authenticated, checking achievements");
		} else {
			Debug.Log ("Failed to authenticate");
		}
	}

	public static void ShowLeaderboardUI ()
	{
		Social.ShowLeaderboardUI ();
	}

	public static void ReportScore (string leaderboardID, long score, Action<bool> callback = null)
	{
		if (!isAvailable) {
			if (callback != null) {
				callback (false);
			}
			return;
		}
		Debug.Log ("スコア " + score + " を次の Leaderboard に報告します。" + leaderboardID);
		Social.ReportScore (score, leaderboardID, (bool success) => {
			Debug.Log (success ? "スコア報告は成功しました" : "スコア報告は失敗しました");
			if (callback != null) {
				callback (success);
			}
		});
	}

	public static void GetRank (string leaderboardID, Action<int> callback)
	{
		if (!isAvailable) {
			callback (0);
			return;
		}
		ILeaderboard leaderboard = Social.CreateLeaderboard ();
		leaderboard.id = leaderboardID;
		leaderboard.LoadScores (result => {
			// A missing local score or a non-positive rank is passed on as 0, the same answer
			// given when not signed in.
			if (leaderboard.localUserScore != null && leaderboard.localUserScore.rank > 0) {
				callback (leaderboard.localUserScore.rank);
			} else {
				callback (0);
			}
		});
	}

	public static bool IsAvailable ()
	{
		return isAvailable;
	}
}
