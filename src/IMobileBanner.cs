/*
 * Shows a plugin banner, centred at the bottom, as soon as Start runs, using the spot ID from
 * AnIMobileAdIds. The handle returned by show is stored in adViewId, and Show and Hide use it to
 * change that view's visibility while isBannerShowing records the state.
 */
using UnityEngine;

public class IMobileBanner : MonoBehaviour {

	public IMobileAdIds iOSIMobileAdIds;
	public IMobileAdIds AnIMobileAdIds;

	private IMobileAdIds ids = new IMobileAdIds();
	private int adViewId;

	private bool isBannerShowing;

	void Start () {

		bool isFluct = false;

		ids = new IMobileAdIds ();

		ids = AnIMobileAdIds;
		isFluct = false;

		IMobileSdkAdsUnityPlugin.registerInline ("YOUR_PUBLISHER_ID", "YOUR_MEDIA_ID", ids.spotId);
		IMobileSdkAdsUnityPlugin.start(ids.spotId);
		// Both Show and Hide pass adViewId to setVisibility, so they rely on this handle being set
		// first.
		adViewId = IMobileSdkAdsUnityPlugin.show(ids.spotId, IMobileSdkAdsUnityPlugin.AdType.Banner, IMobileSdkAdsUnityPlugin.AdAlignPosition.Center, IMobileSdkAdsUnityPlugin.AdValignPosition.Bottom, isFluct);
		isBannerShowing = true;

	}

	/// <summary>
	/// Only exact portrait sizes match, so a rotated 1136x640 screen returns false.
	/// </summary>
	private bool IsMajorIPhoneDevice () {
		//640x1136 original iPhone 5 resolution
		if (Screen.width == 640 && Screen.height == 1136) {
			return true;
		}

		//750x1334 resolution on iPhone 6/7
		if (Screen.width == 750 && Screen.height == 1334) {
			return true;
		}

		//1080x1920 resolution on iPhone 6 Plus
		if (Screen.width == 1080 && Screen.height == 1920) {
			return true;
		}

		return false;
	}
		
	public void Show() {
		IMobileSdkAdsUnityPlugin.setVisibility(adViewId, true);
		isBannerShowing = true;
	}

	public void Hide() {

		if (!isBannerShowing) {return;}

		IMobileSdkAdsUnityPlugin.setVisibility(adViewId, false);

		isBannerShowing = false;
	}
}

[System.Serializable]
public class IMobileAdIds {
	public string spotId;
}
