// Stand-in for the share plug-ins SocialConnector and UnityTweetSharer: what is shared or tweeted is
// recorded (EngineHost.Records); a tweet is answered as posted (Completed) on the next frame.
using System;
using UnityEngine;

public class SocialConnector
{
    public static void Share(string text, string url, string textureUrl)
    {
        EngineHost.Record("share " + text + (string.IsNullOrEmpty(url) ? "" : " " + url) + (string.IsNullOrEmpty(textureUrl) ? "" : " image " + textureUrl));
    }
}

namespace UnityTweetSharer
{
    public enum TweetResult { Completed }

    public class TweetSharer : MonoBehaviour
    {
        private static TweetSharer instance;

        public static TweetSharer Instance
        {
            get
            {
                if (instance == null)
                {
                    var go = new GameObject("TweetSharer");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<TweetSharer>();
                }
                return instance;
            }
        }

        public void Tweet(string message, Action<TweetResult> callback, string url, string imagePath)
        {
            EngineHost.Record("tweet " + message + (string.IsNullOrEmpty(url) ? "" : " " + url) + (string.IsNullOrEmpty(imagePath) ? "" : " image " + imagePath));
            if (callback != null) StandInRunner.Later(() => callback(TweetResult.Completed));
        }
    }
}
