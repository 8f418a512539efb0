/*
 * Drives a detail dialog for a servant or artifact, including a level-up that succeeds by chance.
 * SetSuccessPer sets the base chance, the plus and minus buttons change a bonus in steps of 5
 * whose crystal cost comes from a cost table, and UpdateSuccessPerState keeps texts and buttons in
 * line with the owner's SetIsCanLvUp flag and the crystals held. A level-up or limit-break press
 * spends the cost, rolls, plays a charge effect then a success or failure effect, and reports the
 * button name or "lvup_failure" to the callback. Other button names go straight to the callback,
 * and close, select and unEquip then destroy the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using uTools;
using System.Collections;
using System.Collections.Generic;
using System.Numerics;

public class DetailDialog : MonoBehaviour {
    public Text nameText;
    public Text descText;
    public Text lvText;
    public Text spStatusText;
    public Text lvUpButtonText;
    public Text tardeButtonText;
    public Button selectButton;
    public Button lvUpButton;
    public Button limitBreakButton;
    public Button unEquipButton;
    public Button closeButton;
    public Button tradeButton;
    public GameObject lvUpContainer;
    public GameObject lvUpResourceContainer;
    public GameObject rarityNode;
    public GameObject rarityImageObj;
    private System.Action< string > buttonClickCallback;
    public uTweenScale utScale;
    public GameObject shareButtonObj;
    /// <summary>
    /// Keeps the spawned material rows so SetLvUpResources can destroy the previous set before
    /// building a new one.
    /// </summary>
    private List< GameObject > lvUpResourceObjList = new List<GameObject>();
    public Text perText;
    public Text perUpCostText;
    public Button perMinusButton;
    public Button perPlusButton;
    public GameObject animationCoverObj;

    public GameObject lvUpChargeEffectPrefab;
    public GameObject lvUpSuccessEffectPrefab;
    public GameObject lvUpFailureEffectPrefab;
    public GameObject effectPosObj;

    private int baseSuccessPer;
    private int currentAddSuccessPer;
    /// <summary>
    /// Black until SetSuccessPer captures the text's real color; restored whenever the cost becomes
    /// affordable again.
    /// </summary>
    private Color defaultPerUpCostTextColor = Color.black;
    /// <summary>
    /// Crystal cost of the current bonus; 0 until plus or minus is pressed.
    /// </summary>
    private int requireCrystalNum;
    /// <summary>
    /// The owner's verdict on whether a level-up is allowed; the plus, minus and level-up buttons
    /// all depend on it.
    /// </summary>
    private bool isCanLvUp;

    public enum DETAIL_DIALOG_TYPE
    {
        SERVANT,
        ARTIFACT,
    }

    public DETAIL_DIALOG_TYPE dialogType;

    public int id;
    public int lv;

    void Awake() {
        // Needs a Canvas on this same object.
        gameObject.GetComponent< Canvas >().worldCamera = Camera.main;
        animationCoverObj.SetActive( false );
    }

    public void Show() {
        utScale.Play( PlayDirection.Forward );
    }

    public virtual void Hide() {
        Destroy( gameObject );
    }

    public void SetButtonClickCallback( System.Action< string > callback ) {
        buttonClickCallback = callback;
    }

    public void SetRarity( int rarity ) {
        // Adds rarity minus one copies of the image, e.g. rarity 3 adds 2; rarity 1 or lower adds
        // none.
        for (int i = 0, m = rarity - 1; i < m; ++i) {
            var obj = GameObject.Instantiate(rarityImageObj);
            obj.transform.SetParent(rarityNode.transform, false);
        }
    }

    public void OnButtonClick( string buttonName ) {
        // These two skip the immediate callback; ExecLvUp reports them after the roll and
        // animation, and the dialog stays open.
        if( buttonName == "lvup" || buttonName == "limitBreak" ) {
            ExecLvUp( buttonName );
            return;
        }
        // The callback runs before Hide, so the owner sees the button name while the dialog still
        // exists.
        if( buttonClickCallback != null ) {
            buttonClickCallback( buttonName );
        }

        switch( buttonName ) {
            case "close": {
                Hide();
                break;
            }
            case "select": {
                Hide();
                break;
            }
            case "unEquip": {
                Hide();
                break;
            }
            case "lvup": {
                break;
            }
            case "limitBreak": {
                break;
            }
            case "share": {
                break;
            }
            case "trade": {
                break;
            }
        }
    }

    //----------------------------------------------------.
    // レベルアップ必要素材.
    //----------------------------------------------------.
    public void SetLvUpResources( List< ResourceTableMaster > dataList ) {
        DeleteAllLvUpResourcesItem();
        foreach( ResourceTableMaster data in dataList ) {
            ResourceContainerSubText instance = ResourceContainerSubText.CreateInstance();
            instance.gameObject.transform.SetParent( lvUpResourceContainer.transform, false );
            instance.SetResourceTableRequireData( data );
            lvUpResourceObjList.Add( instance.gameObject );
        }
    }

    public void DeleteAllLvUpResourcesItem() {
        for( int i = 0; i < lvUpResourceObjList.Count; i++ ) {
            Destroy( lvUpResourceObjList[ i ] );
        }
        lvUpResourceObjList.Clear();
    }

    public void SetIsCanLvUp( bool canLvUp ) {
        isCanLvUp = canLvUp;
        UpdateLvUpButtonState( canLvUp );
    }

    private void UpdateLvUpButtonState( bool isInteractable ) {
        lvUpButton.interactable = isInteractable;
        // limitBreakButton may be unassigned, so it is null-checked; lvUpButton is not.
        if( limitBreakButton != null ) {
            limitBreakButton.interactable = isInteractable;
        }
    }

    public void SetSuccessPer( int _per ) {
        baseSuccessPer = _per;
        currentAddSuccessPer = 0;
        requireCrystalNum = 0;
        // Captured before UpdateSuccessPerState may turn the text red.
        defaultPerUpCostTextColor = perUpCostText.color;
        UpdateSuccessPerState();
    }

    private void UpdateSuccessPerState() {
        // Shows base plus bonus, e.g. base 60 with two plus presses shows 70.
        perText.text = StringMasterManager.Instance.Get( "UI_SECCESS_PER", (baseSuccessPer + currentAddSuccessPer) );
        perUpCostText.text = requireCrystalNum.ToString();

        // When affordable the level-up buttons follow isCanLvUp; when not, they are disabled
        // whatever the flag says.
        if( GameMoney.IsHave( requireCrystalNum, GameMoney.TYPE.IAP_ITEM ) ) {
            UpdateLvUpButtonState( isCanLvUp );
            perUpCostText.color = defaultPerUpCostTextColor;
        }
        else
        {
            UpdateLvUpButtonState( false );
            perUpCostText.color = Color.red;
        }

        perMinusButton.interactable = ( isCanLvUp && (currentAddSuccessPer > 0) );
        // Plus is disabled once the total reaches 100, and minus once the bonus is back to 0.
        perPlusButton.interactable = ( isCanLvUp && (baseSuccessPer + currentAddSuccessPer < 100) );
    }

    public void OnPerChangeButtonClick( string type ) {
        switch( type ) {
            case "minus":
                if( currentAddSuccessPer == 0 ) {
                    return;
                }

                currentAddSuccessPer -= 5;
                break;
            case "plus":
                if( (baseSuccessPer + currentAddSuccessPer) >= 100 ) {
                    return;
                }

                currentAddSuccessPer += 5;
                break;
        }
        // The cost is keyed by the enum name ("SERVANT" or "ARTIFACT") and the bonus, and is
        // re-read even when neither case matched.
        requireCrystalNum = LvUpPercentCostMasterManager.Instance.Get( dialogType.ToString(), currentAddSuccessPer ).cost;

        UpdateSuccessPerState();
    }

    private void ExecLvUp( string buttonName ) {
        // Checks the flag and funds again at press time; crystals are spent only when the cost is
        // above zero.
        if( (isCanLvUp == false) || (GameMoney.IsHave( requireCrystalNum, GameMoney.TYPE.IAP_ITEM ) == false) ) {
            return;
        }

        if( requireCrystalNum > 0 ) {
            GameMoney.Use( requireCrystalNum, GameMoney.TYPE.IAP_ITEM );
        }

        // Random.Range with ints returns 0 to 99, so a total of 60 succeeds on rolls 0 to 59, 60
        // in 100; a total of 100 always succeeds and 0 never does.
        bool isSuccess = ( (baseSuccessPer + currentAddSuccessPer) > Random.Range( 0, 100 ) );
        StartCoroutine( PlayLvUpAnimation( isSuccess,
            () => {
                if( isSuccess ) {
                    if( buttonClickCallback != null ) {
                        buttonClickCallback( buttonName );
                    }
                }
                else {
                    if( buttonClickCallback != null ) {
                        buttonClickCallback( "lvup_failure" );
                    }
                }
            }
        ) );

        // Gives "ServantLvUp" or "ArtifactLvUp"; the event is sent right after the coroutine
        // starts, with the outcome already rolled.
        var eventName = ( dialogType == DETAIL_DIALOG_TYPE.SERVANT ) ? "Servant" : "Artifact";
        eventName += "LvUp";
        AnalyticsManager.Instance.SendEvent(
            eventName, "id", "id" + id, "lv", lv, "ruby", requireCrystalNum, "is_success", isSuccess, AnalyticsManager.SEND_TYPE.ALL
        );
    }

    private IEnumerator PlayLvUpAnimation( bool isSuccess, System.Action callback )
    {
        // The cover stays active from the charge effect until the outcome effect is spawned.
        animationCoverObj.SetActive( true );

        // エフェクトチャージ中.
        GameObject lvupChargeEffectObj = Instantiate( lvUpChargeEffectPrefab );
        lvupChargeEffectObj.transform.SetParent( effectPosObj.transform, false );
        // Polls once per frame until the charge effect object is destroyed, so that object's own
        // lifetime sets the length of the wait.
        while( true )
        {
            if( lvupChargeEffectObj == null )
            {
                break;
            }
            yield return null;
        }

        // エフェクト成功 or 失敗.
        if( isSuccess )
        {
            GameObject lvupSuccessEffectObj = Instantiate( lvUpSuccessEffectPrefab );
            lvupSuccessEffectObj.transform.SetParent( effectPosObj.transform, false );
        }
        else 
        {
            GameObject lvupFailureEffectObj = Instantiate( lvUpFailureEffectPrefab );
            lvupFailureEffectObj.transform.SetParent( effectPosObj.transform, false );
        }

        // The outcome effect is spawned but not waited for; the cover is removed and the callback
        // fires in the same frame.
        animationCoverObj.SetActive( false );

        callback();
    }
}
