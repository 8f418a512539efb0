// Stand-in for Stan's Assets Android Native (SA_Singleton, AndroidNotificationManager, GooglePlayConnection,
// GooglePlayManager and the leaderboard types): local notifications are kept in a list (and recorded in
// EngineHost.Records) until cancelled; Google Play sign-in and leaderboard calls are recorded, and no
// leaderboard is ever loaded from a service.
using System.Collections.Generic;
using UnityEngine;

public abstract class SA_Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                var go = new GameObject(typeof(T).Name);
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<T>();
            }
            return _instance;
        }
    }

    public static T instance { get { return Instance; } }
}

public class ScheduledNotification
{
    public int id;
    public string title;
    public string body;
    public int sec;
}

public class AndroidNotificationManager : SA_Singleton<AndroidNotificationManager>
{
    public readonly List<ScheduledNotification> scheduled = new List<ScheduledNotification>();
    private int lastId;

    public int ScheduleLocalNotification(string title, string body, int sec)
    {
        var n = new ScheduledNotification { id = ++lastId, title = title, body = body, sec = sec };
        scheduled.Add(n);
        EngineHost.Record("notification " + n.id + " in " + sec + "s: " + title + " " + body);
        return n.id;
    }

    public void CancelAllLocalNotifications()
    {
        scheduled.Clear();
        EngineHost.Record("notification cancel all");
    }
}

public enum GPConnectionState { STATE_DISCONNECTED, STATE_CONNECTED }
public enum GPBoardTimeSpan { ALL_TIME }
public enum GPCollectionType { GLOBAL }

public class GPScore
{
    public int rank { get; internal set; }
}

public class GPLeaderBoard
{
    private readonly GPScore playerScore = new GPScore();

    /// <summary>
    /// Both arguments are ignored and the same score with rank 0 comes back, whereas the real board
    /// gives the player's score for that time span and collection.
    /// </summary>
    public GPScore GetCurrentPlayerScore(GPBoardTimeSpan timeSpan, GPCollectionType collection)
    {
        return playerScore;
    }
}

public class GooglePlayConnection : SA_Singleton<GooglePlayConnection>
{
    public static GPConnectionState state { get; private set; }

    /// <summary>
    /// The state turns connected at once and cannot fail here, while the real plug-in signs in to
    /// Google Play asynchronously and reports the outcome later.
    /// </summary>
    public void connect()
    {
        EngineHost.Record("google play connect");
        state = GPConnectionState.STATE_CONNECTED;
    }
}

public class GooglePlayManager : SA_Singleton<GooglePlayManager>
{
    public void LoadLeaderBoards() { EngineHost.Record("google play load leaderboards"); }
    public void ShowLeaderBoardById(string leaderboardId) { EngineHost.Record("google play show leaderboard " + leaderboardId); }
    public void SubmitScore(string leaderboardName, long score) { EngineHost.Record("google play score " + score + " to " + leaderboardName); }

    // No board is loaded from a service here.
    public GPLeaderBoard GetLeaderBoard(string leaderboardId) { return null; }
}
