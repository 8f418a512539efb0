using System;
using System.Collections;
using UnityEngine;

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

	const float VIDEO_SEC = 3f;	// 動画広告の再生秒数

	public AdmobBanner admobBanner;
	public IMobileBanner iMobileBanner;
	public AdmobInterstitial admobInterstitial;

	AdTypeData adTypeData = new AdTypeData();
	bool isNativeAdShowing;
	bool isVideoAdLoaded;

	void Awake()
	{
		if (_instance == null)
			_instance = this;
	}

	void Start()
	{
		StartCoroutine(LoadVideoAd());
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
		if (isNativeAdShowing)
			return;
		isNativeAdShowing = true;
		EngineHost.Record("ad native " + adTypeData.nativead_type + " show");
	}

	public void HideNativeAd()
	{
		if (!isNativeAdShowing)
			return;
		isNativeAdShowing = false;
		EngineHost.Record("ad native " + adTypeData.nativead_type + " hide");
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
		var nextInterstitial = gameObject.AddComponent<AdmobInterstitial>();
		nextInterstitial.iOSAdId = admobInterstitial.iOSAdId;
		nextInterstitial.anAdId = admobInterstitial.anAdId;
		Destroy(admobInterstitial);
		admobInterstitial = nextInterstitial;
	}

	public void IsVideoAdReady(Action<bool> callback)
	{
		callback(isVideoAdLoaded);
	}

	/// <summary>
	/// 動画広告を再生し、閉じたら結果を返す (最後まで見たら true)
	/// </summary>
	public void ShowVideoAd(Action<bool> onFinished)
	{
		if (!isVideoAdLoaded)
		{
			onFinished(false);
			return;
		}
		StartCoroutine(PlayVideoAd(onFinished));
	}

	IEnumerator PlayVideoAd(Action<bool> onFinished)
	{
		isVideoAdLoaded = false;
		EngineHost.Record("ad video " + adTypeData.videoad_type + " show");
		yield return new WaitForSeconds(VIDEO_SEC);
		EngineHost.Record("ad video " + adTypeData.videoad_type + " close");
		onFinished(true);

		// 次の動画を読み込む
		StartCoroutine(LoadVideoAd());
	}

	IEnumerator LoadVideoAd()
	{
		EngineHost.Record("ad video " + adTypeData.videoad_type + " load");
		yield return null;
		isVideoAdLoaded = true;
	}
}
