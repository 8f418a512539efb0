/*
 * Runs the trade center menu, where god balls buy the servants, artifacts and materials listed in
 * TradeCenterMasterManager. Showing the menu pauses the stage timer and blocks stage taps under
 * one flag name, then rebuilds every item; hiding reverses that. Each confirmed trade rechecks the
 * balance, grants the item, spends the cost and rebuilds the panel, so owned entries turn into
 * disabled duplicates. Date labels show the period shared by each section's dated entries.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TradeCenterManager : MonoBehaviour
{
	private static TradeCenterManager _instance;
	public static TradeCenterManager Instance
	{
		get
		{
			if( _instance == null ) {
				var obj = new GameObject( "TradeCenterManager" );
				_instance = obj.AddComponent<TradeCenterManager>();
			}

			return _instance;
		}
	}

	/// <summary>
	/// Owner name for the pause and disable flags, so Resume clears exactly what Stop set.
	/// </summary>
	private const string STAGE_STATE_FLAG_NAME = "TRADE_CENTER_MENU";

	private ScrollMenuPanelMulti menuPanelComponent;
	public GameObject menuPanelObj;
	public GameObject servantIconPrefab;
	public GameObject artifactIconPrefab;
	public GameObject tradeCenterDuplicatePanelPrefab;
	public Text servantDateText;
	public Text artifactDateText;
	public Text otherDateText;


	private void Awake()
	{
		if( _instance == null ) {
			_instance = this;
		}

		// The panel component is looked up here, so Awake must run before ShowMenuPanel.
		menuPanelComponent = menuPanelObj.GetComponent<ScrollMenuPanelMulti>();
	}


	private void Start()
	{
	}


	public void ShowMenuPanel()
	{
		// Stage timer and taps are frozen before the panel opens and stay so until HideMenuPanel.
		StopStageState();
		menuPanelComponent.Show();
		UpdateMenuPanel();
	}

	public void HideMenuPanel()
	{
		menuPanelComponent.Hide();
		ResumeStageState();
	}

	private void UpdateMenuPanel()
	{
		if( !menuPanelComponent.isInitialized ) {
			menuPanelComponent.isInitialized = true;
		}
		// Every call clears and recreates all items, so the panel always reflects current
		// ownership and can be called again after each trade.
		menuPanelComponent.DeleteAllMenuItemObjs();

		/* サーヴァント */
		var servantTradeMasterList = TradeCenterMasterManager.Instance.GetListFromType( "SERVANT" );
		for( var i=0; i<servantTradeMasterList.Count; ++i ) {
			var tradeData = servantTradeMasterList[i];
			// Index 0 is the servant section; artifacts go to 1 and materials to 2.
			var itemObj = menuPanelComponent.CreateAndGetMenuItemFromPrefab( 0, servantIconPrefab );

			var item = itemObj.GetComponent<SelectButton>();
			var servant = ServantMasterManager.Instance.Get( tradeData.trade_type_arg );
			item.HideAll();
			item.SetFrameImage( Resources.Load<Sprite>( "Sprite/servant_icon/" + servant.frame_sprite ) );
			item.SetBgImage( Resources.Load<Sprite>( "Sprite/servant_icon/" + servant.bg_sprite ) );
			item.SetRarity( servant.rarity );
			item.SetId( servant.servant_id );
			item.SetImage( Resources.Load<Sprite>( "Sprite/servant_icon/" + servant.icon_sprite ) );

			// An owned servant gets the duplicate overlay, no price and a disabled button, so it
			// cannot be traded twice.
			if( ServantManager.Instance.IsHaveServant( servant.servant_id ) ) {
				var dupPane = Instantiate( tradeCenterDuplicatePanelPrefab );
				dupPane.transform.SetParent( item.gameObject.transform, false );

				item.SetText( string.Empty );
				item.costImage.gameObject.SetActive( false );
				item.SetInteractable( false );
			} else {
				item.SetText( tradeData.cost.ToString() );
				item.costImage.gameObject.SetActive( true );
				item.SetInteractable( true );

				// tradeData is declared inside the loop body, so each callback keeps its own entry
				// rather than the last one.
				item.clickCallback = ( GameObject buttonObj ) => {
					ServantManager.Instance.ShowDetailDialogTradeMode( tradeData.trade_type_arg, tradeData.cost, ( bool isTrade ) => {
						if( isTrade ) {
							// The balance is checked again at confirm time; if it falls short,
							// nothing is granted or spent and no message is shown here.
							if( GameMoney.IsHave( tradeData.cost, GameMoney.TYPE.GOD_BALL ) ) {
				                ServantManager.Instance.AddServant( tradeData.trade_type_arg );
				                GameMoney.Use( tradeData.cost, GameMoney.TYPE.GOD_BALL );
				                // Rebuilding turns this entry into an owned duplicate before the
				                // reward dialog appears.
				                UpdateMenuPanel();

				                /* 入手ダイアログ表示 */
				                var rewardMenuDialog = RewardMenuDialog.CreateInstance()
					                .AddRewardServant( ServantMasterManager.Instance.Get( tradeData.trade_type_arg ) );
				                rewardMenuDialog.Show( null );

				                /* 分析レポート送信 */
				                AnalyticsManager.Instance.SendEvent( "Trade", "trade_type", tradeData.trade_type, "trade_type_arg", "id"+tradeData.trade_type_arg, AnalyticsManager.SEND_TYPE.ALL );
			                }                                        						                
						}
					} );
				};
			}
		}

		/* 日付テキスト更新 */
		servantDateText.text = GetDateText( servantTradeMasterList );


		/* 礼装 */
		var artifactTradeMasterList = TradeCenterMasterManager.Instance.GetListFromType( "ARTIFACT" );
		for( var i=0; i<artifactTradeMasterList.Count; ++i ) {
			var tradeData = artifactTradeMasterList[i];
			var itemObj = menuPanelComponent.CreateAndGetMenuItemFromPrefab( 1, artifactIconPrefab );

			var item = itemObj.GetComponent<SelectButton>();
			var artifact = ArtifactMasterManager.Instance.Get( tradeData.trade_type_arg );
			item.HideAll();
			item.SetFrameImage( Resources.Load<Sprite>( "Sprite/artifact_icon/" + artifact.frame_sprite ) );
			item.SetBgImage( Resources.Load<Sprite>( "Sprite/artifact_icon/" + artifact.bg_sprite ) );
			item.SetRarity( artifact.rarity );
			item.SetId( artifact.artifact_id );
			item.SetImage( Resources.Load<Sprite>( "Sprite/artifact_icon/" + artifact.icon_sprite ) );

			// Same ownership rule as servants, checked against ArtifactManager.
			if( ArtifactManager.Instance.IsHaveArtifact( artifact.artifact_id ) ) {
				var dupPane = Instantiate( tradeCenterDuplicatePanelPrefab );
				dupPane.transform.SetParent( item.gameObject.transform, false );

				item.SetText( string.Empty );
				item.costImage.gameObject.SetActive( false );
				item.SetInteractable( false );
			} else {
				item.SetText( tradeData.cost.ToString() );
				item.costImage.gameObject.SetActive( true );
				item.SetInteractable( true );

				item.clickCallback = ( GameObject buttonObj ) => {
					ArtifactManager.Instance.ShowDetailDialogTradeMode( tradeData.trade_type_arg, tradeData.cost, ( bool isTrade ) => {
						if( isTrade ) {
							if( GameMoney.IsHave( tradeData.cost, GameMoney.TYPE.GOD_BALL ) ) {
				                ArtifactManager.Instance.AddArtifact( tradeData.trade_type_arg );
				                GameMoney.Use( tradeData.cost, GameMoney.TYPE.GOD_BALL );
				                UpdateMenuPanel();

				                /* 入手ダイアログ表示 */
				                var rewardMenuDialog = RewardMenuDialog.CreateInstance()
					                .AddRewardArtifact( ArtifactMasterManager.Instance.Get( tradeData.trade_type_arg ) );
				                rewardMenuDialog.Show( null );
				                
				                /* 分析レポート送信 */
				                AnalyticsManager.Instance.SendEvent( "Trade", "trade_type", tradeData.trade_type, "trade_type_arg", "id"+tradeData.trade_type_arg, AnalyticsManager.SEND_TYPE.ALL );
			                }
						}
					} );
				};
			}
		}

		/* 日付テキスト更新 */
		artifactDateText.text = GetDateText( artifactTradeMasterList );


		/* 素材 */
		var materialTradeMasterList = TradeCenterMasterManager.Instance.GetListFromType( "MATERIAL" );
		// Materials have no ownership check, so they can be traded any number of times; each trade
		// grants tradeData.count units for tradeData.cost.
		for( var i=0; i<materialTradeMasterList.Count; ++i ) {
			var tradeData = materialTradeMasterList[i];
			var materialMaster = MaterialMasterManager.Instance.Get( tradeData.trade_type_arg );

			/* 購入コスト付きアイテムコンテナ取得 */
			var itemObj = ResourceContainerCost.CreateInstance();
			// The container is created separately and added to section 2, unlike the prefab items
			// above.
			menuPanelComponent.AddAndGetMenuItemFromGameObject( 2, itemObj.gameObject );
			itemObj.SetMaterialPurchaseCostData( materialMaster, tradeData.count, tradeData.cost, GameMoney.TYPE.GOD_BALL, () => {
				var purchaseMenuDialog = PurchaseMenuDialog.CreateInstance();
				purchaseMenuDialog.SetPrice( tradeData.cost, GameMoney.TYPE.GOD_BALL );
				purchaseMenuDialog.SetText( StringMasterManager.Instance.Get( "UI_DIALOG_TRADE_CONFIRM" ), StringMasterManager.Instance.Get( "UI_BUTTON_TRADE" ) );
				// Confirmation uses the generic purchase dialog with trade wording instead of a
				// detail dialog, then follows the same recheck, grant, spend and rebuild order.
				purchaseMenuDialog.Show( ( bool isTrade ) => {
					if( isTrade ) {
						if( GameMoney.IsHave( tradeData.cost, GameMoney.TYPE.GOD_BALL ) ) {
							MaterialManager.Instance.AddMaterial( materialMaster.material_id, tradeData.count );
							GameMoney.Use( tradeData.cost, GameMoney.TYPE.GOD_BALL );
							UpdateMenuPanel();

				            /* 入手ダイアログ表示 */
				            var rewardMenuDialog = RewardMenuDialog.CreateInstance()
					            .AddRewardMaterial( materialMaster, tradeData.count );
				            rewardMenuDialog.Show( null );

					        /* 分析レポート送信 */
					        AnalyticsManager.Instance.SendEvent( "Trade", "trade_type", tradeData.trade_type, "trade_type_arg", "id"+tradeData.trade_type_arg, AnalyticsManager.SEND_TYPE.ALL );
					    }
					}
				} );
			} );
		}
	}

	/// <summary>
	/// Returns the period common to all dated entries: the latest start and the earliest end. For
	/// entries 4/1 to 4/30 and 4/10 to 5/5 this yields 4/10 and 4/30. An empty list, or one where
	/// no entry has both dates, gives an empty label.
	/// </summary>
	private string GetDateText( List<TradeCenterMaster> masterList )
	{
		if( masterList.Count == 0 ) {
			return string.Empty;
		}

		// The empty seeds are replaced by the first dated entry inside the loop.
		string minDateText = string.Empty;
		string maxDateText = string.Empty;
		foreach( var master in masterList ) {
			/* 値が入っていなければ比較しない */
			if( master.date_from == string.Empty || master.date_to == string.Empty ) {
				continue;
			}

			/* 日時の比較が今年のDateTimeであるため年テキストを追加 */
			if( minDateText == string.Empty || GetCurrentYearDateTime(master.date_from) > GetCurrentYearDateTime(minDateText) ) {
				minDateText = master.date_from;
			}

			if( maxDateText == string.Empty || GetCurrentYearDateTime(master.date_to) < GetCurrentYearDateTime(maxDateText) ) {
				maxDateText = master.date_to;
			}
		}

		/* 値が入っていなければ表示させない */
		if( minDateText == string.Empty || maxDateText == string.Empty ) {
			return string.Empty;
		}

		return DispTimeString.GetDateStringFromToString( minDateText, maxDateText );
	}

	/// <summary>
	/// Stored dates carry no year, so the current year is prefixed before parsing; "4/10" becomes
	/// the current year followed by "/4/10".
	/// </summary>
	private System.DateTime GetCurrentYearDateTime( string dateText )
	{
		/* 現在の年を追加する */
		dateText = System.DateTime.Now.Year + "/" + dateText;
		return System.Convert.ToDateTime( dateText );
	}

	/// <summary>
	/// Only servant and artifact entries are returned; material entries are left out.
	/// </summary>
	public List<TradeCenterMaster> GetAvailableList()
	{
		var list = new List<TradeCenterMaster>();
		list.AddRange( TradeCenterMasterManager.Instance.GetListFromType( "SERVANT" ) );
		list.AddRange( TradeCenterMasterManager.Instance.GetListFromType( "ARTIFACT" ) );

		return list;
	}

	/// <summary>
	/// Must be paired with ResumeStageState, which clears the same flags under the same name.
	/// </summary>
	private void StopStageState()
	{
		StageTimer.Instance.Pause( STAGE_STATE_FLAG_NAME );
		StageStateManager.Instance.SetDisableFlag( StageStateManager.TYPE.STAGE_OBJ_TAP, STAGE_STATE_FLAG_NAME );
		StageStateManager.Instance.SetDisableFlag( StageStateManager.TYPE.STAGE_UI_TAP, STAGE_STATE_FLAG_NAME );
	}

	private void ResumeStageState()
	{
		StageTimer.Instance.Resume( STAGE_STATE_FLAG_NAME );
		StageStateManager.Instance.ClearDisableFlag( StageStateManager.TYPE.STAGE_OBJ_TAP, STAGE_STATE_FLAG_NAME );
		StageStateManager.Instance.ClearDisableFlag( StageStateManager.TYPE.STAGE_UI_TAP, STAGE_STATE_FLAG_NAME );
	}
}
