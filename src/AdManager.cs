/*
 * Chooses and drives the game's ad networks: banners, native ads, an interstitial and rewarded
 * video, with the provider for each taken from the AdTypeData settings. The video and native ad
 * objects are built in Awake from those settings, and Start begins loading the first video, so
 * both exist before any Show call made after Awake. Each finished video triggers the next load.
 */
using System;
using UnityEngine;
using AdNetwork;

/// <summary>
/// 広告の管理 (バナー、インタースティシャル、ネイティブ、動画リワード)
/// 広告の種類は AdTypeData に従う
/// </summary>
public class AdManager : MonoBehaviour
{
	private static AdManager _instance;

	public static AdManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<AdManager>();
				if (_instance == null)
					_instance = new GameObject("AdManager").AddComponent<AdManager>();
			}
			return _instance;
		}
	}

	public AdmobBanner admobBanner;
	public IMobileBanner iMobileBanner;
	public AdmobInterstitial admobInterstitial;

	AdTypeData adTypeData = new AdTypeData();
	VideoAd videoAd;
	NativeAd nativeAd;
	bool isNativeAdShowing;

	void Awake()
	{
		if (_instance == null)
			_instance = this;
		videoAd = new VideoAd(adTypeData.videoad_type);
		nativeAd = new NativeAd(adTypeData.nativead_type);
	}

	void Start()
	{
		videoAd.Load();
	}

	public void ShowBanner()
	{
		if (adTypeData.banner_type == "imobile")
			iMobileBanner.Show();
		else
			admobBanner.Show();
	}

	public void HideBanner()
	{
		admobBanner.Hide();
		iMobileBanner.Hide();
	}

	public void ShowNativeAd()
	{
		// The flag keeps repeated Show or Hide calls from reaching the native ad twice in a row.
		if (isNativeAdShowing)
			return;
		isNativeAdShowing = true;
		nativeAd.Show();
	}

	public void HideNativeAd()
	{
		if (!isNativeAdShowing)
			return;
		isNativeAdShowing = false;
		nativeAd.Hide();
	}

	public bool IsInstReady()
	{
		return admobInterstitial.IsReady();
	}

	public void ShowInterstitial(Action onClosed = null)
	{
		admobInterstitial.Show(onClosed);
	}

	/// <summary>
	/// 読み込めなかったインタースティシャル広告を捨てて、新しく読み込み直す
	/// </summary>
	public void ChangeInstAdType()
	{
		// The replacement takes both platform ad ids before the old component is destroyed, so it
		// carries the same ad units.
		var nextInterstitial = gameObject.AddComponent<AdmobInterstitial>();
		nextInterstitial.iOSAdId = admobInterstitial.iOSAdId;
		nextInterstitial.anAdId = admobInterstitial.anAdId;
		Destroy(admobInterstitial);
		admobInterstitial = nextInterstitial;
	}

	public void IsVideoAdReady(Action<bool> callback)
	{
		callback(videoAd.IsLoaded());
	}

	/// <summary>
	/// 動画広告を再生し、閉じたら結果を返す (最後まで見たら true)
	/// </summary>
	public void ShowVideoAd(Action<bool> onFinished)
	{
		if (!videoAd.IsLoaded())
		{
			onFinished(false);
			return;
		}
		// The result is reported first, then the next video starts loading so one can be ready for
		// the following request.
		videoAd.Show((bool finished) =>
		{
			onFinished(finished);

			// 次の動画を読み込む
			videoAd.Load();
		});
	}
}
