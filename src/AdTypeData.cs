using System;
using UnityEngine;

/// <summary>
/// 広告種類データ
/// </summary>
[Serializable]
public class AdTypeData {

    /// <summary> バナー広告種類 </summary>
    public string banner_type = "admob";

    /// <summary> インスタ広告種類 </summary>
    public string inst_type = "admob";

    /// <summary> 動画広告1種類 </summary>
    public string videoad_type = "maio";

    /// <summary> 動画広告2種類 </summary>
    public string videoad2_type = "applovin";

    /// <summary> 動画広告3種類 </summary>
    public string videoad3_type = "unityads";

    /// <summary> ネイティブ広告種類 </summary>
    public string nativead_type = "nend";

    /// <summary> ダイアログ広告種類 </summary>
    public string dialogad_type = "imobile";

    /// <summary> WALL広告種類 </summary>
    public string wall_type = "tapjoy";
}
