/*
 * Drives the VIP rank panel: it shows the current rank's comment, rank and effect text, draws
 * progress toward the next rank, and adds a scroll row for each rank above 0.
 */
using System.Numerics;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// VIPランク確認パネル
/// </summary>
public class VipMenuPanel : ScrollMenuPanel {

    /// <summary> コメントテキスト </summary>
    public Text    commentText;

    /// <summary> 現在のランクテキスト </summary>
    public Text    currentRankText;

    /// <summary> vippt数値スライダー </summary>
    public Slider  vipPtSlider;

    /// <summary> vipPt数値スライダーテキスト </summary>
    public Text    vipPtSliderText;

    /// <summary> 現在の効果テキスト </summary>
    public Text    currentEffectText;

    public void SetCurrentVipMaster( VipMaster master ) {
        commentText.text = StringMasterManager.Instance.Get( master.comment_key );
        currentRankText.text = StringMasterManager.Instance.Get( "UI_CURRENT_VIP_RANK", master.rank );
        currentEffectText.text = StringMasterManager.Instance.Get( master.desc_all_key );
    }

    public void SetVipPt( BigInteger currentVp, BigInteger currentRankVp, BigInteger nextRankVp ) {
        vipPtSliderText.text = StringMasterManager.Instance.Get( "UI_CURRENT_SLASH_MAX", new string[] { currentVp.ToString(), nextRankVp.ToString() } );
        // Progress is computed in thousandths with integer math: at 150 points, rank start 100 and
        // next rank 200, 1000 * 50 / 100 gives 500, so the slider reads 0.5; anything below a
        // thousandth is dropped.
        var valueSub = new BigInteger( 1000 )  * ( currentVp - currentRankVp );
        // At the top rank both thresholds are equal (no further target): the slider shows full.
        var valueSubBox = nextRankVp - currentRankVp;
        var value = valueSubBox == 0 ? new BigInteger( 1000 ) : valueSub / ( valueSubBox );
        vipPtSlider.value = float.Parse( value.ToString() ) / 1000;
    }

    public void SetAllVipReward( List<VipMaster> masterList ) {
        foreach ( var master in masterList ) {
            // Rank 0 entries are skipped, so they get no row.
            if ( master.rank == 0 ) {
                continue;
            }
            var containerGameObj = Instantiate( scrollItemContainerPrefab );
            // Passing false keeps the prefab's local layout values instead of preserving its world
            // position under the scroll content.
            containerGameObj.transform.SetParent( contentNodeObj.transform, false );

            var container = containerGameObj.GetComponent<VipEffectContainer>();
            container.SetData( master );
        }
    }

}
