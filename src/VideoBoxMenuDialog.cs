/*
 * Loads the box dialog prefab from Resources, instantiates it and returns its dialog component,
 * whose box image the caller then sets to a sprite.
 */
using System.Numerics;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// 動画ボックスダイアログ
/// </summary>
public class VideoBoxMenuDialog : MenuDialog {

    /// <summary> ボックス画像 </summary>
    public Image boxImage;

    public static VideoBoxMenuDialog CreateInstance() {
        var prefab = Resources.Load( "Prefab/ui/VideoBoxMenuDialog" );
        var dialogGO = Instantiate( prefab ) as GameObject;

        return dialogGO.GetComponent<VideoBoxMenuDialog>();
    }

    public void SetImage( Sprite sprite ) {
        boxImage.sprite = sprite;
    }

}
