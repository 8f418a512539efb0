// Stand-in for the video and native ad networks behind AdManager (their plug-ins are absent): a video ad loads
// on the next frame and, once shown, plays for PLAY_SEC of simulated time and closes watched to the end; native
// ads show and hide. What each network is asked is recorded (EngineHost.Records).
using System;
using UnityEngine;

namespace AdNetwork
{
    public class VideoAd
    {
        const float PLAY_SEC = 3f;

        private readonly string network;
        private bool loaded;

        public VideoAd(string network) { this.network = network; }

        public void Load()
        {
            EngineHost.Record("ad video " + network + " load");
            StandInRunner.Later(() => loaded = true);
        }

        public bool IsLoaded() { return loaded; }

        // onClosed(true) once the video has played to the end; a video not loaded shows nothing and answers false.
        public void Show(Action<bool> onClosed)
        {
            if (!loaded)
            {
                StandInRunner.Later(() => onClosed(false));
                return;
            }
            loaded = false;
            EngineHost.Record("ad video " + network + " show");
            float end = Time.time + PLAY_SEC;
            StandInRunner.Add(() =>
            {
                if (Time.time < end) return false;
                EngineHost.Record("ad video " + network + " close");
                onClosed(true);
                return true;
            });
        }
    }

    public class NativeAd
    {
        private readonly string network;

        public NativeAd(string network) { this.network = network; }

        public void Show() { EngineHost.Record("ad native " + network + " show"); }
        public void Hide() { EngineHost.Record("ad native " + network + " hide"); }
    }
}
