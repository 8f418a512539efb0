/*
 * Shares a text message, optionally with a screenshot, to a chosen social target. The two capture
 * methods wait for ScreenShot to return an image path, and plain text passes an empty path. Every
 * route ends in ExecShare. It appends a download line built from the url and a hashtag line to the
 * message, then sends it through SocialConnector, the LINE URL scheme or UnityTweetSharer. The
 * callback reports success at once for every target except Twitter.
 */
using UnityEngine;

public class ShareManager : MonoBehaviour {

	public enum SHARE_TYPE {
		ALL,
		TWITTER,
		LINE,
		FACEBOOK,
	}

	public static void ShareText( string message, string url, SHARE_TYPE shareType = SHARE_TYPE.ALL, System.Action<bool> callback = null ) {
		ExecShare( message, url, string.Empty, shareType, callback );
	}

	public static void ShareFullCapture(string message, string url, SHARE_TYPE shareType = SHARE_TYPE.ALL, System.Action<bool> callback = null ) {
		ScreenShot.Instance.Take( (  imagePath ) => {
			ExecShare( message, url, imagePath, shareType, callback );
		});
	}
	
	public static void ShareRectCapture( string message, string url, Rect rect, SHARE_TYPE shareType = SHARE_TYPE.ALL, System.Action<bool> callback = null ) {
		ScreenShot.Instance.TakeRect( rect, ( imagePath ) => {
			ExecShare( message, url, imagePath, shareType, callback );
		});
	}

	private static void ExecShare( string message, string url, string imagePath, SHARE_TYPE shareType = SHARE_TYPE.ALL, System.Action<bool> callback = null ) {
		
		// The url is passed as an argument to the localized "SHARE_COMMON_DL" string, so the
		// link's position is set by that string.
		message = message + "\n" + StringMasterManager.Instance.Get( "SHARE_COMMON_DL", url );
		message = message + "\n" + StringMasterManager.Instance.Get( "SHARE_COMMON_HASHTAG" );
		
		switch ( shareType ) {
		// ALL shares the same way as FACEBOOK, through the generic SocialConnector share.
		case SHARE_TYPE.ALL:
		case SHARE_TYPE.FACEBOOK:
			
			SocialConnector.Share( message, string.Empty, imagePath);
			
			if ( callback != null ) {
				callback( true );
			}
			
			break;
		case SHARE_TYPE.LINE:
			
			if ( imagePath == string.Empty ) {
				
				Application.OpenURL( "line://msg/text/" + WWW.EscapeURL( message, System.Text.Encoding.UTF8 ) );
				
				
			} else {
				SocialConnector.Share( message, string.Empty, imagePath);
			}
			
			// The callback reports true as soon as the share or URL is launched, not when the user
			// finishes posting.
			if ( callback != null ) {
				callback( true );
			}
			
			break;
		case SHARE_TYPE.TWITTER:
			// Only Twitter reports a real outcome: the callback is true only when the result is
			// Completed.
			UnityTweetSharer.TweetSharer.Instance.Tweet( message, ( result ) => {
				if ( callback != null ) {
					bool isSuccess = ( result == UnityTweetSharer.TweetResult.Completed );
					callback( isSuccess );
				}
			}, string.Empty, imagePath );
			
			break;
		}
	}
}
