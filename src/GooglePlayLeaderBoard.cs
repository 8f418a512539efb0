/*
 * Thin static front over the Google Play plugin singletons for connecting, showing and submitting
 * to leaderboards, and reading the player's rank. IsAvailable checks the live connection state
 * instead of keeping its own flag.
 */
using UnityEngine;

public class GooglePlayLeaderBoard : MonoBehaviour {

	public static void Connect(){
		SA_Singleton<GooglePlayConnection>.Instance.connect ();
		SA_Singleton<GooglePlayManager>.Instance.LoadLeaderBoards ();
	}

	public static bool IsAvailable()
	{
		return GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED;
	}

	public static void ShowLeaderBoard(string leaderBoardId)
	{
		SA_Singleton<GooglePlayManager>.Instance.ShowLeaderBoardById (leaderBoardId);
	}

	public static void SendScore(string leaderBoardName, long score)
	{
		SA_Singleton<GooglePlayManager>.Instance.SubmitScore (leaderBoardName, score);
	}

	public static int GetRank(string leaderBoardId)
	{
		// Returns 0 when the manager has no board for this id; otherwise it reports the player's
		// all-time, global rank.
		GPLeaderBoard leaderBoard = SA_Singleton<GooglePlayManager>.Instance.GetLeaderBoard (leaderBoardId);
		if (leaderBoard != null) {
			GPScore userScore = leaderBoard.GetCurrentPlayerScore (GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL);
			return userScore.rank;	//int
		}
		return 0;
	}
}
