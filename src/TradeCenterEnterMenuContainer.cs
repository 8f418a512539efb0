using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// 交易所店舗選択看板しているコンテナ制御
/// </summary>
public class TradeCenterEnterMenuContainer : MonoBehaviour {

    /// <summary> 画像 </summary>
    public Image image;

    /// <summary> ボタン </summary>
    public Button button;

    /// <summary> ボタンクリック後に呼ばれるコールバック関数 </summary>
    [HideInInspector]
    public Action buttonClickCallback;

    /// <summary>
    /// ボタンが押された時に呼ばれるコールバック関数
    /// </summary>
    public void OnButtonClick() {
        // The callback is set from code rather than the inspector, so it may be unset; a click
        // with no callback does nothing.
        if ( buttonClickCallback != null ) {
            buttonClickCallback();
        }
    }
    
}
