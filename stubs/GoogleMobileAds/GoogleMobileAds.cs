// Stand-in for the Google Mobile Ads plug-in (GoogleMobileAds.Api): ads load on the next frame, show and
// hide are recorded (EngineHost.Records); a shown interstitial is closed by the viewer on the next frame.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public enum AdPosition { Bottom }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public class AdRequest
    {
        public class Builder
        {
            public Builder AddTestDevice(string deviceId) { return this; }
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class BannerView
    {
        private readonly string adUnitId;
        public event EventHandler<EventArgs> OnAdLoaded;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { this.adUnitId = adUnitId; }

        public void LoadAd(AdRequest request)
        {
            EngineHost.Record("ad banner load " + adUnitId);
            StandInRunner.Later(() => { if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty); });
        }

        public void Show() { EngineHost.Record("ad banner show " + adUnitId); }
        public void Hide() { EngineHost.Record("ad banner hide " + adUnitId); }
    }

    public class InterstitialAd
    {
        private readonly string adUnitId;
        private bool loaded;
        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }

        public void LoadAd(AdRequest request)
        {
            StandInRunner.Later(() => loaded = true);
        }

        public bool IsLoaded() { return loaded; }

        // An ad that has not loaded yet shows nothing and never closes.
        public void Show()
        {
            EngineHost.Record("ad interstitial show " + adUnitId + (loaded ? "" : " (not loaded)"));
            if (!loaded) return;
            loaded = false;
            StandInRunner.Later(() => { if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty); });
        }

        public void Destroy() { loaded = false; }
    }
}
