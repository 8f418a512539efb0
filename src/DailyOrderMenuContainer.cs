/*
 * Fills one daily order row with a rank-prefixed title, reward icons, a progress count and bar,
 * and either a remaining-time label or the cleared mark plus a reward button. SetData stores the
 * order data and remaining seconds, builds the title and reward list, then UpdateButtonData
 * switches the visible parts by cleared status. The reward button passes the stored data to
 * buttonClickCallback, which the owner assigns.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DailyOrderMenuContainer : MonoBehaviour {

    public Text titleText;
    public Text countText;
    public Text timerText;
    public Slider progressBar;
    public GameObject rewardGetButtonObj;
    public GameObject cleardImageObj;
    public GameObject rewardContainerNode;

    [HideInInspector]
    public Action<DailyOrderUserMasterData> buttonClickCallback;
    private DailyOrderUserMasterData dailyOrderUserMasterData;
    private double remainSec;

    //----------------------------------------.
    // 設定.
    //----------------------------------------.
    public void SetData( DailyOrderUserMasterData _dailyOrderUserMasterData, double _remainSec )
    {
        dailyOrderUserMasterData = _dailyOrderUserMasterData;
        remainSec = _remainSec;

        string rankString = string.Empty;
        // Ranks 3 and 2 have their own labels; rank 1 and any other value, such as 5 or 0, fall
        // back to the rank-01 label.
        switch( dailyOrderUserMasterData.masterData.rank )
        {
            case 3:
                rankString = StringMasterManager.Instance.Get( "ORDER_RANK_03" );
                break;
            case 2:
                rankString = StringMasterManager.Instance.Get( "ORDER_RANK_02" );
                break;
            case 1:
            default:
                rankString = StringMasterManager.Instance.Get( "ORDER_RANK_01" );
                break;
        }
        // description_key is looked up as a format string that takes the order count as its
        // argument, and the result follows the rank label.
        titleText.text = rankString + StringMasterManager.Instance.Get( dailyOrderUserMasterData.masterData.description_key, dailyOrderUserMasterData.masterData.order_count.ToString() );

        // 報酬情報設定.
        List< ResourceTableMaster > dataList = ResourceTableMasterManager.Instance.GetList( dailyOrderUserMasterData.masterData.reward_resource_table_id );
        // One ResourceContainer per reward row; SetParent with false keeps the prefab's local
        // layout instead of its world position.
        foreach( var data in dataList )
        {
            var instance = ResourceContainer.CreateInstance();
            instance.gameObject.transform.SetParent( rewardContainerNode.transform, false );
            instance.SetResourceTableData( data );
        }

        rewardGetButtonObj.GetComponent<Button>().onClick.AddListener(
            () => OnRewardGetButtonClick()
        );

        UpdateButtonData();
    }

    private void UpdateButtonData()
    {
        // Cleared rows show the mark and reward button; all other statuses show the timer and
        // progress bar instead.
        var isClear = ( dailyOrderUserMasterData.status == DailyOrderManager.STATUS_CLEARED );
        cleardImageObj.SetActive( isClear );
        rewardGetButtonObj.SetActive( isClear );

        timerText.gameObject.SetActive( !isClear );
        progressBar.gameObject.SetActive( !isClear );
        countText.text = StringMasterManager.Instance.Get( "UI_CURRENT_SLASH_MAX", dailyOrderUserMasterData.userData.count.ToString(), dailyOrderUserMasterData.masterData.order_count.ToString() );
        // The float casts avoid integer division, so 3 of 5 gives 0.6 rather than 0.
        progressBar.value = (float)(dailyOrderUserMasterData.userData.count) / (float)dailyOrderUserMasterData.masterData.order_count;

        if( !isClear )
        {
            UpdateTimerText();
        }
    }

    private void UpdateTimerText()
    {
        // With zero or negative seconds the timer label keeps whatever text it had.
        if( remainSec > 0 )
        {
           timerText.text = DispTimeString.GetRemainTimeDispStringFromRemainSec( remainSec );
        }
    }

    private void OnRewardGetButtonClick()
    {
        if (buttonClickCallback != null) {
            buttonClickCallback( dailyOrderUserMasterData );
        }
    }
}
