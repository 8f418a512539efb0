using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// アドジェネレーションバナー制御
/// </summary>
public class AdGenerationBanner : MonoBehaviour {

    /// <summary> iosのid </summary>
    public string iosId;

    /// <summary> androidのid </summary>
    public string anId;

    /// <summary>
    /// The banner's base size in points, the standard 320 by 50 banner.
    /// </summary>
    private float DEFAULT_WIDTH = 320f;
    private float DEFAULT_HEIGHT = 50f;
}
