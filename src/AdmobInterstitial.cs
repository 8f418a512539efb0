using UnityEngine;
using GoogleMobileAds.Api;
using System;

public class AdmobInterstitial : MonoBehaviour {

	public string iOSAdId;
	public string anAdId;

	private string adId;
	private InterstitialAd interstitial;
	private Action adCloseCallback;

	void Start()
	{
		adId = anAdId;

		RequestInterstitial();
	}

	/// <summary>
	/// If no ad is loaded, the unloaded ad is dropped, a new request starts and nothing is shown.
	/// </summary>
	public void Show(Action callback = null) {

		if (!interstitial.IsLoaded ()) {
			interstitial.Destroy ();
			RequestInterstitial ();
			return;
		}

		interstitial.Show();

		// The callback is stored after Show, so a close event fired during Show would not run it.
		adCloseCallback = callback;

	}

	public bool IsReady() {
		return interstitial.IsLoaded ();
	}

	private void RequestInterstitial()
	{

		interstitial = new InterstitialAd(adId);

		// Create an empty ad request.
		AdRequest request;
		if (Define.DEBUG_MODE) {
			request = new AdRequest.Builder().AddTestDevice("SIMULATOR").Build();
		} else {
			request = new AdRequest.Builder().Build();
		}

		// Load the interstitial with the request.
		interstitial.LoadAd(request);

		interstitial.OnAdClosed += HandleAdClosed;

	}

	#region Event handler

	void HandleAdClosed (object sender, EventArgs e)
	{
		// Each closed ad is destroyed and replaced, so every ad is shown at most once.
		interstitial.Destroy ();
		RequestInterstitial ();

		if (adCloseCallback != null) {
			adCloseCallback ();
			// Cleared after running so one close never triggers the callback twice.
			adCloseCallback = null;
		}
	}

	#endregion

}
