/*
 * Runs the in-game shop panel and the 30-day monthly bonus. When the global menu shows "SHOP", the
 * panel's item objects are built once from the shop master list, then refreshed with prices,
 * stock, timers and purchase state. Button clicks either spend in-game currency on items, start a
 * store purchase, or open the offer wall. Purchase results grant currency, packs or the monthly
 * bonus. Monthly bonus state is stored as SaveWrapper keys. CheckMonthlyBonusState reads them at
 * start, on resume, on refresh and after a purchase, to expire the bonus, reapply its status
 * effects and grant the daily crystals.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using System.Collections;
using System.Collections.Generic;

public class ShopManager : MonoBehaviour {

	/// <summary>
	/// Save keys for the monthly bonus: the purchased flag and date, the last daily grant, the
	/// start of the repurchase-bonus window and the purchase count.
	/// </summary>
	private const string MONTHLY_BONUS_PURCHASED_DATE_SAVE_KEY = "MONTHLY_BONUS_PURCHASED_DATE_SAVE_KEY";
	private const string MONTHLY_BONUS_PURCHASED_STATE_SAVE_KEY = "MONTHLY_BONUS_PURCHASED_STATE_SAVE_KEY";
	private const string MONTHLY_BONUS_LAST_GET_DATE_SAVE_KEY = "MONTHLY_BONUS_LAST_GET_DATE_SAVE_KEY";
	private const string MONTHLY_BONUS_REPURCHASE_BONUS_DATE_SAVE_KEY = "MONTHLY_BONUS_REPURCHASE_BONUS_DATE_SAVE_KEY";
	private const string MONTHLY_BONUS_PURCHASE_COUNT_SAVE_KEY = "MONTHLY_BONUS_PURCHASE_COUNT_SAVE_KEY";

	/// <summary>
	/// The same set id is used to add and to remove the month-bonus status effects, so each check
	/// can clear exactly what it applied.
	/// </summary>
	private const int EFFECT_SET_ID_FROM_MONTH_BONUS = 1;


	private static ShopManager _instance;

	public GameObject menuPanelObj;

	public GameObject monthBonusItemConteinerPrefab;
	public GameObject beginnerPackItemConteinerPrefab;
	public GameObject purchaseLoadingCanvasPrefab;
	



	/// <summary>
	/// If no instance has registered yet, a new GameObject with this component is created on first
	/// access.
	/// </summary>
	public static ShopManager Instance {
		get {
			if ( _instance == null ) {
				_instance = new GameObject( "ShopManager" ).AddComponent<ShopManager>();	
			}
			
			return _instance;
		}
	}
	
	private void Awake ()
	{
		// The first Awake claims the singleton. A later copy still registers its handler and calls
		// InitIAP.
		if ( _instance == null ) {
			_instance = this;
		}

		NotificationManager.Instance.Regist( "OnGlobalMenuPanelShow", OnGlobalMenuPanelShow );

		IAPManager.Instance.InitIAP();
	}

	ScrollMenuPanel menuPanelComponent;

	private void Start() {

		// The panel stays hidden until the global menu asks for "SHOP". The monthly bonus is
		// checked once at launch, so expiry and the daily grant happen without opening the shop.
		menuPanelComponent = menuPanelObj.GetComponent<ScrollMenuPanel>();
		menuPanelObj.SetActive( false );


		CheckMonthlyBonusState();
	}

	/// <summary>
	/// Refreshes the panel only for the "SHOP" panel name. Events for other panels, or without a
	/// name, are ignored.
	/// </summary>
	private void OnGlobalMenuPanelShow( Hashtable hash ) {

		if ( hash.ContainsKey( "PANEL_NAME" ) ) {

			string panelName = (string)hash[ "PANEL_NAME" ];


			if ( panelName == "SHOP" ) {

				UpdateMenuPanel();
			}
		}


	}

	private void UpdateMenuPanel() {

		// The item objects are built once, on the first show. Later shows only update button
		// states.
		if ( menuPanelComponent.isInitialized == false ) {
			InitMenuPanel();

			menuPanelComponent.isInitialized = true;
		
		}


		List<ShopMaster> shopMasterList = ShopMasterManager.Instance.GetAll();
		List<GameObject> objList = menuPanelComponent.GetMenuItemObjList();

		// objList[i] is paired with shopMasterList[i]. This relies on InitMenuPanel having created
		// one object per master entry, in the same order.
		for ( int i = 0; i < objList.Count; i++ ) {

			GameObject obj = objList[ i ];
			ShopMaster shopMaster = shopMasterList[ i ];

			ShopItemContainer container = obj.GetComponent<ShopItemContainer>();

			switch ( shopMaster.type ) {

			case "ITEM":


				UserItemData userItemData = ItemManager.Instance.GetUserItemData( shopMaster.type_id );
				// For "lv" items, haveNum counts the current level. Once it reaches max_lv, the
				// button shows a max label and is disabled.
				if ( userItemData.masterData.item_type == "lv" ) {

					if ( userItemData.haveNum >= userItemData.masterData.max_lv ) {

						container.SetButtonData( StringMasterManager.Instance.Get( "UI_LV_MAX" ) );	
						container.purchaseButton.interactable = false;
					} else {

						container.SetButtonData( userItemData.price );
						container.purchaseButton.interactable = GameMoney.IsHave( userItemData.price, GameMoney.TYPE.IAP_ITEM );
					}


				} else {
					
					// While a timed effect is running, the button shows a countdown. When it ends,
					// the panel refreshes and the button shows the use or buy state again.
					if ( userItemData.remainEffectSec > 0 ) {
						
						container.SetTimerTextCountDown( userItemData.remainEffectSec, () => {
							UpdateMenuPanel();
						});
					
					} else {
						// Owned stock is offered for use before a new purchase is offered.
						if ( userItemData.haveNum > 0 ) {
							container.SetButtonData( StringMasterManager.Instance.Get( "UI_BUTTON_ITEM_USE", userItemData.haveNum.ToString() ) );
							container.purchaseButton.interactable = true;
						
						} else {
							
							container.SetButtonData( userItemData.price );
							container.purchaseButton.interactable = GameMoney.IsHave( userItemData.price, GameMoney.TYPE.IAP_ITEM );
						}
					}

				}
				
				
				break;

			case "IAP":
				
				IAPMaster iapMaster = IAPMasterManager.Instance.Get( shopMaster.type_id );
				switch ( iapMaster.iap_type )
				{

				case "month":
                    // The expiry check runs first, so a subscription older than 30 days shows as
                    // purchasable again.
                    CheckMonthlyBonusState();

					if ( GetMonthlyBonusPurchaseState() ) {
						string text = StringMasterManager.Instance.Get( "UI_ALREADY_BUY" );
						// The remaining time counts down from purchase date plus 30 days and is
						// clamped at zero by GetMonthlyBonusRemainSec.
						text += "\n" + DispTimeString.GetRemainTimeDispStringFromRemainSec( GetMonthlyBonusRemainSec() );
						
						container.SetButtonData( text );
						container.purchaseButton.interactable = false;
						container.HidePopData();
					} else {
						container.SetButtonData( IAPManager.Instance.GetPriceText( iapMaster.iap_id ) );
						container.purchaseButton.interactable = true;


						// ボーナス付き購入できるか
						if ( IsEnableMonthlyRepurchaseBonus() == true ) {
							container.SetPopData( Resources.Load<Sprite>( "Sprite/shop_pop/" + iapMaster.pop_image ), 
							                     StringMasterManager.Instance.Get( "UI_MONTHLY_REPURCHASE_BONUS", DispTimeString.GetRemainTimeDispStringFromRemainSec( GetMonthlyRepurchaseBonusRemainSec() ), ConstMasterManager.Instance.Get( "MONTHLY_BONUS_REPURCHASE_BONUS_CRYSTAL" ).ToString() ) );
						} else {
							container.HidePopData();
						}
					}

				

					break;

				case "pack":

					string productId = IAPManager.Instance.GetProductIdFromIAPMaster( iapMaster );
					// A pack is hidden once the store reports it was bought at least once.
					if ( IAPManager.Instance.GetPurchaseCount( productId ) > 0 ) {
						container.gameObject.SetActive( false );
					}

					break;
				}
				

				break;
			}
		}
	}


	private void InitMenuPanel() {

		
		// Existing items are cleared first, so calling this again does not duplicate entries.
		menuPanelComponent.DeleteAllMenuItemObjs();
		
		
		List<ShopMaster> shopMasterList = ShopMasterManager.Instance.GetAll();
		List<GameObject> objList = menuPanelComponent.GetMenuItemObjList();
		
		for ( int i = 0; i < shopMasterList.Count; i++ ) {
			
			ShopMaster shopMaster = shopMasterList[ i ];
			GameObject obj = null;
			
			switch ( shopMaster.type ) {
				
			case "IAP":

				IAPMaster iapMaster = IAPMasterManager.Instance.Get( shopMaster.type_id );
				switch ( iapMaster.iap_type ) {
				case "month":
					// Month and pack entries use their own prefabs. Every other type passes null
					// to the panel's item factory.
					obj = menuPanelComponent.CreateAndGetMenuItemFromPrefab( monthBonusItemConteinerPrefab );
					break;
				case "pack":

					obj = menuPanelComponent.CreateAndGetMenuItemFromPrefab( beginnerPackItemConteinerPrefab );
					break;
				default:
					obj = menuPanelComponent.CreateAndGetMenuItemFromPrefab( null );
					break;
				}
				
				break;
			default:
				obj = menuPanelComponent.CreateAndGetMenuItemFromPrefab( null );
				break;
			}
			
			ShopItemContainer container = obj.GetComponent<ShopItemContainer>();
			
			switch ( shopMaster.type ) {
				
			case "ITEM":

				container.HidePopData();
				
				
				UserItemData userItemData = ItemManager.Instance.GetUserItemData( shopMaster.type_id );
				
				
				string effectText = string.Empty;

				// The effect descriptions are joined with newlines. For "lv" items that are owned
				// but below max level, each line also gets the next-level increase text from
				// up_num_text.
				for ( int j = 0; j < userItemData.effectDataList.Count; j++ ) {

					EffectData effectData = userItemData.effectDataList[ j ];

					effectText += effectData.description;
				
					if ( userItemData.masterData.item_type == "lv" ) {

						if ( userItemData.haveNum > 0 ) {

							if ( userItemData.haveNum < userItemData.masterData.max_lv ) {
								effectText += StringMasterManager.Instance.Get( "ITEM_PURCHASE_ADD_TEXT", effectData.up_num_text );
							}
						}
					}

					if ( j < userItemData.effectDataList.Count - 1 ) {
						effectText += "\n";	
					}
				}


				container.SetImage( Resources.Load<Sprite>( "Sprite/shop_icon/" + userItemData.masterData.image ) );

				container.SetTextData( StringMasterManager.Instance.Get( userItemData.masterData.name_key ), effectText );
				
				break;
				
			case "IAP":
				
				IAPMaster iapMaster = IAPMasterManager.Instance.Get( shopMaster.type_id );
				switch ( iapMaster.iap_type ) {


				case "month":


					container.SetTextData( StringMasterManager.Instance.Get( iapMaster.title_key ), string.Empty );
					container.SetButtonData( IAPManager.Instance.GetPriceText( iapMaster.iap_id ) );

					container.HidePopData();

					break;

				case "pack":

					container.SetTextData( StringMasterManager.Instance.Get( iapMaster.title_key ), string.Empty );
					container.SetButtonData( IAPManager.Instance.GetPriceText( iapMaster.iap_id ) );

					container.HidePopData();

					break;

				default:

					container.SetTextData( StringMasterManager.Instance.Get( iapMaster.title_key ), string.Empty );
					container.SetButtonData( IAPManager.Instance.GetPriceText( iapMaster.iap_id ) );
					// Only generic IAP entries get an icon and a pop badge from master data. The
					// month and pack prefabs hide the pop here, and UpdateMenuPanel may set it
					// later.
					container.SetImage( Resources.Load<Sprite>( "Sprite/shop_icon/" + iapMaster.image ) );
					container.SetPopData( Resources.Load<Sprite>( "Sprite/shop_pop/" + iapMaster.pop_image ), StringMasterManager.Instance.Get( iapMaster.pop_text_key ) );

					break;
				}
				
				break;
				
			case "TAPJOY":

				container.HidePopData();

				container.SetTextData( StringMasterManager.Instance.Get( "UI_SHOP_TAPJOY_TITLE", StringMasterManager.Instance.Get( "DEFINE_CRYSTAL" ) ) );
				container.SetButtonData( StringMasterManager.Instance.Get( "UI_SHOP_TAPJOY_BUTTON" ) );
				container.SetImage( Resources.Load<Sprite>( "Sprite/shop_icon/item_icon_crystal_free" ) );
				
				break;
				
			}
			
			// The shop id is stored on the container, so the click handler can look up the master
			// entry again.
			container.id = shopMaster.shop_id;
			container.buttonClickCallback = OnShopItemContainerButtonClick;
			
		}

	}

	/// <summary>
	/// Routes a click by shop type: items are used or bought with IAP_ITEM currency, IAP entries
	/// start a store purchase, and TAPJOY opens the offer wall.
	/// </summary>
	private void OnShopItemContainerButtonClick( int shopId ) {

		ShopMaster shopMaster = ShopMasterManager.Instance.Get( shopId );


		switch ( shopMaster.type ) {
			
		case "ITEM":
			
			UserItemData userItemData = ItemManager.Instance.GetUserItemData( shopMaster.type_id );

			// Items that cannot be used right now show an OK dialog and stop before any use or
			// purchase.
			if ( ItemManager.Instance.IsCanUseItemNow( userItemData.masterData.item_id ) == false ) {

				MenuDialog dialogOk = MenuDialog.CreateInstance();
				dialogOk.SetData( StringMasterManager.Instance.Get( "UI_DIALOG_ITEM_CANT_USE_NOW_BODY" ) );
				dialogOk.Show();
				break;
			}

			// For "use" items with stock, the user confirms before one is consumed. Button index 2
			// is treated as the confirm choice.
			if ( userItemData.masterData.item_type == "use" && userItemData.haveNum > 0 ) {

				MenuDialog dialogCancel = MenuDialog.CreateInstance();
				dialogCancel.SetDataOkCancelDialog( string.Empty, StringMasterManager.Instance.Get( "UI_DIALOG_ITEM_CONFIRM" ) );
				dialogCancel.Show ( ( int buttonIndex ) => {
					
					if ( buttonIndex == 2 ) {
						ItemManager.Instance.ExecItem( userItemData.masterData.item_id );
						
						UpdateMenuPanel();
					}
					
				});
				

			} else {
				
				// When the user cannot afford the item, nothing is shown to them; the shortage is
				// only logged.
				if ( GameMoney.IsHave( userItemData.price, GameMoney.TYPE.IAP_ITEM ) ) {
					
					
					PurchaseMenuDialog dialog = PurchaseMenuDialog.CreateInstance();
					dialog.SetText( StringMasterManager.Instance.Get( "UI_DIALOG_ITEM_CONFIRM" ), StringMasterManager.Instance.Get( "UI_BUTTON_ITEM_USE" ) );
					dialog.SetPrice( userItemData.price, GameMoney.TYPE.IAP_ITEM );
					dialog.Show( ( isBuy ) => {
						
						if ( isBuy ) {
							
							// The currency is deducted only after the dialog confirms, right
							// before the item is applied.
							GameMoney.Use( userItemData.price, GameMoney.TYPE.IAP_ITEM );
							ItemManager.Instance.ExecItem( userItemData.masterData.item_id, true );
							
							UpdateMenuPanel();
						}
					});
					
				} else {
					Debug.Log ( "ルビー不足" );
				}

			}

			break;
			
		case "IAP":

			StartPurchaseIAPItem( shopMaster.type_id );
			
			break;
			
		case "TAPJOY":
			
			TapJoyManager.Instance.ShowOfferWall();
			
			break;
			
		}
		
	}
	
	/// <summary>
	/// Shows a loading canvas, starts the store purchase and grants rewards based on the product
	/// the store reports. The callback gets true only on success for the product id that was
	/// requested.
	/// </summary>
	public void StartPurchaseIAPItem( int iapId, System.Action<bool> callback = null ) {

		IAPMaster iapMaster = IAPMasterManager.Instance.Get( iapId );
		string productId = IAPManager.Instance.GetProductIdFromIAPMaster( iapMaster );

		GameObject purchaseLoadingCanvas = Instantiate( purchaseLoadingCanvasPrefab );

		IAPManager.Instance.StartPurchase( productId, (  purchasedProductId, isSuccess ) => {
			
			// The loading canvas is destroyed first, whether the purchase succeeded or failed.
			Destroy( purchaseLoadingCanvas );

			if ( isSuccess == true ) {
				
				if ( purchasedProductId != string.Empty ) {

					// Rewards follow the product the store actually reports, which can differ from
					// the one requested.
					IAPMaster innerIAPMaster = IAPManager.Instance.GetIAPMasterFromProductId( purchasedProductId );


					switch ( innerIAPMaster.iap_type ) {

					case "crystal":

						GameMoney.Add( innerIAPMaster.iap_type_arg, GameMoney.TYPE.IAP_ITEM );
						break;

					case "month":

						PurchaseMonthlyBonus();
						break;

					case "pack":

						// Pack contents are chosen by iap_type_arg. Only arg 1 grants anything:
						// crystals, relics, a material, and one more forced servant gacha.
						switch ( innerIAPMaster.iap_type_arg ) {
						case 1:

							GameMoney.Add( ConstMasterManager.Instance.Get( "BEGINNER_PACK_CRYSTAL_NUM" ), GameMoney.TYPE.IAP_ITEM );
							GameMoney.Add( ConstMasterManager.Instance.Get( "BEGINNER_PACK_RELIC_NUM" ), GameMoney.TYPE.RELIC );

							MaterialManager.Instance.AddMaterial( ConstMasterManager.Instance.Get( "BEGINNER_PACK_MATERIAL_ID" ), ConstMasterManager.Instance.Get( "BEGINNER_PACK_MATERIAL_NUM" ) );

							GachaManager.Instance.IncrementGachaForceServantNum();
							
							break;	
						}

						break;
					}

					MenuDialog.SimpleShow( StringMasterManager.Instance.Get( "UI_DIALOG_PURCHASE_DONE", StringMasterManager.Instance.Get( innerIAPMaster.title_key ) ) );

					// The panel is redrawn only while it is visible. Otherwise the next show
					// refreshes it.
					if ( menuPanelComponent.isShowing == true ) {
						UpdateMenuPanel();
					}
				}

				if ( callback != null ) {
					// For example, if the store reports success for a product other than the
					// requested one, rewards for that product are still granted, but the callback
					// gets false.
					callback( isSuccess == true && productId == purchasedProductId );
				}

			} else {
				if ( callback != null ) {
					callback( isSuccess );
				}
			}
		});
	}

	private EffectData GetItemEffectData( ItemMaster itemMaster, int haveNum ) {

		return EffectMasterManager.Instance.GetFirstEffectData( itemMaster.effect_id, haveNum );
	}

	/// <summary>
	/// The month effects are removed first and reapplied only while the bonus is active, so
	/// repeated calls never stack them.
	/// </summary>
	private void CheckMonthlyBonusState() {

		StatusManager.Instance.RemoveEffect( StatusEffect.FROM_TYPE.MONTH_BONUS, EFFECT_SET_ID_FROM_MONTH_BONUS );

		if ( GetMonthlyBonusPurchaseState() == true ) {



			System.DateTime purchasedAt = GetMonthlyBonusPurchasedDate();
			double timespan = ( System.DateTime.Now - purchasedAt ).TotalSeconds;

			// At or past 30 days, the bonus expires. The daily grant date is reset and the
			// repurchase-bonus window is started from now.
			if ( timespan >= GAME_CONST.SEC_30_DAYS ) {

				SetMonthlyBonusPurchaseState( false );
				ResetMonthlyBonusLastGetDate();
				SetMonthlyRepurchaseBonusDateNow();


				// ダイアログ表示
				MenuDialog dialog = MenuDialog.CreateInstance();
				List<string> buttonNameTextList = new List<string>();
				buttonNameTextList.Add ( StringMasterManager.Instance.Get ( "UI_BUTTON_GO_SHOP" ) );
				dialog.SetData( StringMasterManager.Instance.Get( "DIALOG_MONTHLY_BONUS_LIMIT_TITLE" ),  
					               StringMasterManager.Instance.Get( "DIALOG_MONTHLY_BONUS_LIMIT_BODY", ConstMasterManager.Instance.Get( "MONTHLY_BONUS_REPURCHASE_BONUS_CRYSTAL" ) ), buttonNameTextList, true );
				
				// Any button on the expiry dialog forces the global menu to open the shop.
				dialog.Show( ( buttonIndex ) => {

					GlobalMenuManager.Instance.ForceShowMenu( "SHOP" );
				});

				if ( menuPanelComponent.isShowing == true ) {
					UpdateMenuPanel();
				}

				AnalyticsManager.Instance.SendEvent( "ExpireMonthlyBonus", "purchase_count", GetMonthlyBonusPurchaseCount(), AnalyticsManager.SEND_TYPE.ALL );
			
			} else {

				IAPMaster monthMaster = IAPMasterManager.Instance.GetMonthMaster();
				
				List<EffectData> effectDataList = EffectMasterManager.Instance.GetEffectDataList( monthMaster.iap_type_arg, EFFECT_SET_ID_FROM_MONTH_BONUS );
				if ( effectDataList.Count > 0 ) {
					StatusManager.Instance.AddEffectList( StatusEffect.FROM_TYPE.MONTH_BONUS, EFFECT_SET_ID_FROM_MONTH_BONUS, effectDataList );
				}

				System.DateTime lastGetDate = GetMonthlyBonusLastGetDate();

				// When the clock reads earlier than the stored last-grant time, no grant is given.
				if ( System.DateTime.Now > lastGetDate ) {
					
					// The next grant becomes available at midnight after the last grant, not 24
					// hours later. For example, a grant at 23:50 allows the next one from 00:00,
					// ten minutes later.
					System.DateTime tomorrow = lastGetDate.AddDays( 1 );
					tomorrow = new System.DateTime( tomorrow.Year, tomorrow.Month, tomorrow.Day, 0, 0, 0 );
					
					if ( System.DateTime.Now >=  tomorrow ) {

						int givenPoint = ConstMasterManager.Instance.Get( "MONTHLY_BONUS_DAILY_CRYSTAL" );
						
						GameMoney.Add( givenPoint, GameMoney.TYPE.IAP_ITEM );
						// Storing "now" as the last grant date allows at most one grant per
						// calendar day.
						SetMonthlyBonusLastGetDateNow();


						MenuDialog.SimpleShow( StringMasterManager.Instance.Get( "DIALOG_MONTHLY_BONUS_TITLE" ), StringMasterManager.Instance.Get( "DIALOG_MONTHLY_BONUS_BODY", givenPoint ) );
						
					}
					
				}
			
			}



		}
	}

	/// <summary>
	/// The purchased state and date are saved before CheckMonthlyBonusState runs, so the check
	/// applies the effects and may give the daily grant immediately.
	/// </summary>
	private void PurchaseMonthlyBonus() {

		SetMonthlyBonusPurchaseState( true );
		SetMonthlyBonusPurchasedDateNow();

		IncrementMonthlyBonusPurchaeCount();

		CheckMonthlyBonusState();


		// The repurchase bonus depends only on the stored window being less than a day old. The
		// check does not reset that window.
		bool isBonus = IsEnableMonthlyRepurchaseBonus();

		if ( isBonus == true ) {
			int repurchaseBonusCrystal = ConstMasterManager.Instance.Get( "MONTHLY_BONUS_REPURCHASE_BONUS_CRYSTAL" );
			MenuDialog.SimpleShow( StringMasterManager.Instance.Get( "DIALOG_MONTHLY_REPURCHASE_BONUS_TITLE" ),  StringMasterManager.Instance.Get( "DIALOG_MONTHLY_REPURCHASE_BONUS_BODY", repurchaseBonusCrystal ) );

			GameMoney.Add ( repurchaseBonusCrystal, GameMoney.TYPE.IAP_ITEM );
		}


		AnalyticsManager.Instance.SendEvent( "PurchaseMonthlyBonus", "purchase_count", GetMonthlyBonusPurchaseCount(), "is_bonus", isBonus, AnalyticsManager.SEND_TYPE.ALL );


	}


	/// <summary>
	/// Returns the seconds until purchase date plus 30 days, clamped to 0. It returns 0 when the
	/// bonus is not active.
	/// </summary>
	private double GetMonthlyBonusRemainSec() {

		if ( GetMonthlyBonusPurchaseState() == true ) {
			System.DateTime purchasedAt = GetMonthlyBonusPurchasedDate();
			System.DateTime enableAt = purchasedAt.AddDays ( 30 );

			double remainSec =  ( enableAt - System.DateTime.Now ).TotalSeconds;
			if ( remainSec < 0 ) {
				remainSec = 0;	
			}
			return remainSec;
		}

		return 0;
	}

	/// <summary>
	/// Resuming from pause rechecks the bonus, so expiry and daily grants also happen after the app
	/// was in the background.
	/// </summary>
	private void OnApplicationPause( bool pauseStatus ) {

		if ( pauseStatus == true ) {
		
		} else {

			CheckMonthlyBonusState();
		}

	}



	public bool GetMonthlyBonusPurchaseState() {

		return SaveWrapper.GetBool( MONTHLY_BONUS_PURCHASED_STATE_SAVE_KEY );
	}
	
	private void SetMonthlyBonusPurchaseState( bool flag ) {

		SaveWrapper.SetBool( MONTHLY_BONUS_PURCHASED_STATE_SAVE_KEY, flag );
	}
	
	
	private System.DateTime GetMonthlyBonusPurchasedDate() {

		return SaveWrapper.GetDate ( MONTHLY_BONUS_PURCHASED_DATE_SAVE_KEY );
	}
	
	private void SetMonthlyBonusPurchasedDateNow() {
		
		SaveWrapper.SetDateNow ( MONTHLY_BONUS_PURCHASED_DATE_SAVE_KEY );
	}
	
	
	private System.DateTime GetMonthlyBonusLastGetDate() {
		
		return SaveWrapper.GetDate ( MONTHLY_BONUS_LAST_GET_DATE_SAVE_KEY );
	}
	
	private void SetMonthlyBonusLastGetDateNow() {

		SaveWrapper.SetDateNow ( MONTHLY_BONUS_LAST_GET_DATE_SAVE_KEY );
	}

	private void ResetMonthlyBonusLastGetDate() {
		
		SaveWrapper.ResetDate ( MONTHLY_BONUS_LAST_GET_DATE_SAVE_KEY );
	}

	private System.DateTime GetMonthlyRepurchaseBonusDate() {

		return SaveWrapper.GetDate( MONTHLY_BONUS_REPURCHASE_BONUS_DATE_SAVE_KEY, true );
	}

	private double GetMonthlyRepurchaseBonusRemainSec() {
		// 初回は00:00にセットしてあるので、翌日0:00を取りたい

		System.DateTime nextDate = GetMonthlyRepurchaseBonusDate().AddDays( 1 );
		// The value can be negative. For example, if the window started 30 hours ago, this returns
		// about -21600 seconds, and the bonus is off.
		return ( nextDate - System.DateTime.Now ).TotalSeconds;
	}

	private void SetMonthlyRepurchaseBonusDateNow() {

		SaveWrapper.SetDateNow( MONTHLY_BONUS_REPURCHASE_BONUS_DATE_SAVE_KEY );
	}

	/// <summary>
	/// True only within one day after the repurchase window date.
	/// </summary>
	private bool IsEnableMonthlyRepurchaseBonus() {
		return GetMonthlyRepurchaseBonusRemainSec() > 0;
	}

	private int GetMonthlyBonusPurchaseCount() {
		return SaveWrapper.GetInt( MONTHLY_BONUS_PURCHASE_COUNT_SAVE_KEY, 0 );
	}

	private void IncrementMonthlyBonusPurchaeCount() {
		SaveWrapper.IncrementInt( MONTHLY_BONUS_PURCHASE_COUNT_SAVE_KEY );
	}

	/// <summary>
	/// Resets only the purchased date, so the next check treats the bonus as past its 30-day limit.
	/// </summary>
	public void DebugExpireMonthlyBonus() {
		SaveWrapper.ResetDate( MONTHLY_BONUS_PURCHASED_DATE_SAVE_KEY );
	}


}
