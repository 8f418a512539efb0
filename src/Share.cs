using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Text;

public class Share : MonoBehaviour {

	public static void Line(string message)
	{
		Debug.Log ("Share Line:" + message);
		// The message is URL-escaped as UTF-8 so that spaces and non-ASCII text survive inside the
		// URL.
		Application.OpenURL ("line://msg/text/" + WWW.EscapeURL (message, Encoding.UTF8));
	}

	public static void LineImage(string message, string imagePath)
	{
		SocialConnector.Share (message, string.Empty, imagePath);
	}

	public static void Twitter(string message, Action<bool> callback=null)
	{
		Debug.Log ("Share Twitter:" + message);
		//戻り値を見たい場合
		UnityTweetSharer.TweetSharer.Instance.Tweet (message, result => {
			if (callback != null) {
				bool success = result == UnityTweetSharer.TweetResult.Completed;
				callback (success);
			}
		},null,null);
	}

	public static void TwitterWithImage(string message, string imagePath, Action<bool> callback=null)
	{
		Debug.Log ("Share Twitter Image:" + message +","+imagePath);
		UnityTweetSharer.TweetSharer.Instance.Tweet (message, result => {
			if (callback != null) {
				bool success = result == UnityTweetSharer.TweetResult.Completed;
				callback (success);
			}
		},null,imagePath);
	}
}
