// Stand-in for the i-mobile ads plug-in (IMobileSdkAdsUnityPlugin): registration, start, show and
// visibility are recorded (EngineHost.Records); show answers a new ad view id.
using UnityEngine;

public class IMobileSdkAdsUnityPlugin : MonoBehaviour
{
    public enum AdType { Banner }
    public enum AdAlignPosition { Center }
    public enum AdValignPosition { Bottom }

    private static int lastAdViewId;

    public static void registerInline(string publisherId, string mediaId, string spotId)
    {
        EngineHost.Record("ad i-mobile register " + spotId);
    }

    public static void start(string spotId)
    {
        EngineHost.Record("ad i-mobile start " + spotId);
    }

    public static int show(string spotId, AdType adType, AdAlignPosition alignPosition, AdValignPosition valignPosition, bool iconView)
    {
        EngineHost.Record("ad i-mobile show " + spotId + " " + adType);
        return ++lastAdViewId;
    }

    public static void setVisibility(int adViewId, bool visible)
    {
        EngineHost.Record("ad i-mobile view " + adViewId + (visible ? " visible" : " hidden"));
    }
}
