/*
 * Runs a video-reward roulette. SetData fills each slot's coin and weight text in reverse master
 * order and records the slot ids. StartAnimation then starts a coroutine that sweeps a highlight
 * across the slots, slowing until it lands on the result id. The landed slot blinks and the close
 * button pops in; clicking it runs the stored callback and destroys the canvas. SetData must run
 * first, because the landing check reads the ids it records.
 */
using System.Collections;
using System.Collections.Generic;
using System.Numerics;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 動画報酬ルーレット画像ケースシーン制御
/// </summary>
public class VideoRewardRouletteCanvas : MonoBehaviour {

    /// <summary> 閉じるボタンゲームオブジェクト </summary>
    public GameObject closeButton;

    /// <summary> フリービー画像 </summary>
    public Image freebieImage;

    /// <summary> フリービーテキスト </summary>
    public Text freebieText;

    /// <summary> コインが選ばれた時の選択時画像ゲームオブジェクトリスト </summary>
    public List<GameObject> selectImageObjList = new List<GameObject>();

    /// <summary> コイン獲得枚数テキストリスト </summary>
    public List<Text> coinNumTextList = new List<Text>();

    /// <summary> 割合テキストリスト </summary>
    public List<Text> perTextList = new List<Text>();

    /// <summary> 外部から覗かせ前に設定しておく選択リスト </summary>
    private List<int> masterIdList = new List<int>();

    /// <summary> 終了時に呼ばれるコールバック </summary>
    private System.Action closeCallback;

    /// <summary> その他システムからデータを設定する </summary>
    public void SetData( List<VideoRewardMaster> masterList, BigInteger videoAdMoneyPerCoin ) {
        ///1 全選択画像を非表示にする
        HideAllSelectImageObj();

        ///2 閉じるボタンを非表示にする
        closeButton.SetActive( false );

        ///3 獲得枚数テキストリストに値を設定する
        int freebieCrystalNum = 0;
        // Slots are filled in reverse: with masters ids [a, b, c], slot 0 shows c, slot 1 b and
        // slot 2 a, and masterIdList gets the same order, so masterIdList[k] is the id shown in
        // slot k.
        for ( int i = 0; i < masterList.Count; i++ ) {
            int masterListIndex = masterList.Count - i - 1;
            if ( coinNumTextList.Count > i ) {
                // The shown amount is the per-coin amount times the master's reward_arg, e.g. 50
                // times 3 gives 150 before display formatting.
                coinNumTextList[ i ].text = StringMasterManager.Instance.Get( "UI_COIN_NUM_DISP_TEXT", NumStringConverter.NumConvertToDispString( videoAdMoneyPerCoin * masterList[ masterListIndex ].reward_arg ) );
            }

            ///3.5 割合テキストリストに値を設定する
            if ( perTextList.Count > i ) {
                perTextList[ i ].text = StringMasterManager.Instance.Get( "UI_PER_DISP_TEXT", masterList[ masterListIndex ].weight.ToString() );
            }

            ///4 フリービー数を取得しておく
            if ( masterList[ i ].freebie_crystal > 0 ) {
                // This reads masterList in forward order, so the last entry with a positive
                // freebie_crystal sets the count; with none it stays 0.
                freebieCrystalNum = masterList[ i ].freebie_crystal;
            }

            ///5 外部から覗かせ前に設定しておく選択リスト
            masterIdList.Add( masterList[ masterListIndex ].id );
        }

        //6 フリービーテキストに値を設定する
        freebieText.text = StringMasterManager.Instance.Get( "DEFINE_CRYSTAL" ) + StringMasterManager.Instance.Get( "UI_NUM_COUNT", freebieCrystalNum.ToString() );
    }

    /// <summary> アニメーションの開始を通知する </summary>
    /// <param name="resultMasterId"> 結果のマスターID </param>
    /// <param name="callback"> 終了時に呼ばれるコールバック </param>
    public void StartAnimation( int resultMasterId, System.Action callback ) {
        ///1 値を設定する
        closeCallback = callback;

        ///2 アニメーション開始
        StartCoroutine( ExecAnimaiton( resultMasterId ) );
    }

    /// <summary> アニメーションを実行する </summary>
    /// <param name="resultMasterId"> 結果のマスターID </param>
    private IEnumerator ExecAnimaiton( int resultMasterId ) {
        ///1 高速ルーレットアニメーション開始
        yield return StartCoroutine( ExecScrollAnimaiton( 3, 0.025f ) );
        // Each pass restarts at slot 0; the step time doubles per stage while the number of laps
        // drops, so the sweep visibly slows.
        yield return StartCoroutine( ExecScrollAnimaiton( 2, 0.05f ) );
        yield return StartCoroutine( ExecScrollAnimaiton( 1, 0.1f ) );

        ///2 低速のスクロールアニメーション実行
        yield return StartCoroutine( ExecScrollAnimaiton( 1, 0.2f ) );

        ///3 現時点でのルーレットアニメーション
        int animationCount = 0;

        ///4 最小アニメーション回数
        int animationMinCount = 1 + resultMasterId;

        ///5 ルーレットアニメーション間隔
        float animationInterval = 0.25f;

        ///6 選ばれたSelectImageオブジェクト
        GameObject resultSelectImageObj = null;

        // The final sweep restarts at slot 0 and stops only on the slot whose recorded id equals
        // resultMasterId, after at least 1 + resultMasterId steps, and then only with a 3 in 4
        // chance, since Random.Range(0, 4) returns 0 to 3.
        while ( true ) {
            ///7 SEを鳴らす
            AudioManager.Instance.PlaySe( "se_coinget_1", 0.7f );

            ///8 全選択画像を非表示にする
            HideAllSelectImageObj();

            ///9 選択画像オブジェクトを表示する
            int selectImageIndex = animationCount % selectImageObjList.Count;
            // The same index is used on masterIdList below, so every highlight slot needs an id
            // recorded by SetData.
            selectImageObjList[ selectImageIndex ].SetActive( true );

            ///10 wait
            yield return new WaitForSeconds( animationInterval );

            ///11 結果が出力出来た時
            if ( resultMasterId == masterIdList[ selectImageIndex ] && animationCount >= animationMinCount && UnityEngine.Random.Range( 0, 4 ) > 0 ) {
                resultSelectImageObj = selectImageObjList[ selectImageIndex ];
                break;
            }

            ///12 値を増やす
            animationCount++;
            // Each step waits 0.01 s longer than the last, starting from 0.25 s, so the pointer
            // keeps slowing until it stops.
            animationInterval += 0.01f;
        }

        ///13 値を初期化する
        animationCount = 0;

        ///14 SEを鳴らす
        if ( resultMasterId > 3 ) {
            // Result ids above 3 play the bigger sound; ids 3 and below play the ordinary one.
            AudioManager.Instance.PlaySe( "se_great", 0.7f );
        } else {
            AudioManager.Instance.PlaySe( "se_good", 0.7f );
        }

        while ( true ) {
            ///15 選択画像を非表示にする
            resultSelectImageObj.SetActive( false );

            ///16 wait
            yield return new WaitForSeconds( 0.07f );

            ///17 選択画像を表示する
            resultSelectImageObj.SetActive( true );

            ///18 wait
            yield return new WaitForSeconds( 0.07f );

            ///19 値を増やす
            animationCount++;
            // The loop breaks once the counter passes 5, so the landed slot blinks six times, 0.14
            // s each.
            if ( animationCount > 5 ) {
                break;
            }
        }

        ///20 closeボタンのゲームオブジェクトを表示する
        closeButton.SetActive( true );
        var buttonRectTransform = closeButton.GetComponent<RectTransform>();
        // The button starts at zero width and DOTween scales it back to 1 over 0.4 s with an
        // overshooting OutBack ease.
        buttonRectTransform.localScale = new Vector3( 0, 1, 1 );
        buttonRectTransform.DOScale( 1, 0.4f ).SetEase( Ease.OutBack );
    }

    /// <summary> ルーレットアニメーションを実行する </summary>
    /// <param name="loopCount"> ループ回数 </param>
    /// <param name="interval"> アニメーション間隔 </param>
    private IEnumerator ExecScrollAnimaiton( int loopCount, float interval ) {
        int count = 0;
        while ( true ) {
            ///1 SEを鳴らす
            AudioManager.Instance.PlaySe( "se_coinget_1", 0.7f );

            ///2 全選択画像を非表示にする
            HideAllSelectImageObj();

            ///3 選択画像オブジェクトを表示する
            int index = count % selectImageObjList.Count;
            selectImageObjList[ index ].SetActive( true );

            ///4 wait
            yield return new WaitForSeconds( interval );

            ///5 値を増やす
            count++;
            // A pass lasts slot count times loopCount steps, e.g. 6 slots with loopCount 3 at
            // 0.025 s gives 18 steps, about 0.45 s.
            if ( count >= selectImageObjList.Count * loopCount ) {
                break;
            }
        }
    }

    /// <summary> 全選択画像オブジェクトを非表示にする </summary>
    private void HideAllSelectImageObj() {
        foreach ( var imageObj in selectImageObjList ) {
            imageObj.SetActive( false );
        }
    }

    /// <summary> 閉じるボタンがクリックされた時に呼ばれるコールバック関数 </summary>
    public void OnCloseButtonClick() {
        ///1 終了時に呼ばれるコールバック
        if ( closeCallback != null ) {
            // The callback runs before the canvas is destroyed.
            closeCallback();
        }

        ///2 削除する
        Destroy( gameObject );
    }

}
