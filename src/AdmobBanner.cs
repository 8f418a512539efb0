/*
 * Creates a bottom banner ad when Start runs, loads it with a test-device request when
 * Define.DEBUG_MODE is set, and keeps isBannerShowing in step: it becomes true on load or Show and
 * false after Hide.
 */
using UnityEngine;
using GoogleMobileAds.Api;
using System;

public class AdmobBanner : MonoBehaviour {

	public string iOSAdId;
	public string anAdId;

	BannerView bannerView;
	private string adId = string.Empty;
	private bool isBannerShowing;

	void Start() {
		adId = anAdId;

		CreateBanner ();

	}


	private void CreateBanner () {

		bannerView = new BannerView(adId, AdSize.Banner, AdPosition.Bottom);

		AdRequest request;
		if (Define.DEBUG_MODE) {
			request = new AdRequest.Builder().AddTestDevice("SIMULATOR").Build();
		} else {
			request = new AdRequest.Builder().Build();
		}


		this.bannerView.LoadAd(request);

		this.bannerView.OnAdLoaded += this.AdShowed;
	}

	private void AdShowed(object sender, EventArgs e) {

		isBannerShowing = true;

	}

	public void Show() {

		this.bannerView.Show();

		isBannerShowing = true;

	}

	public void Hide() {
		// The flag starts false, so Hide does nothing until the ad has loaded or Show has run.
		if (!isBannerShowing) {return;}

		this.bannerView.Hide();

		isBannerShowing = false;
	}

}
