/*
 * Stores each servant's level, limit-break count and opened frames in save data, and turns a saved
 * deck of frame slots into characters on the stage and buttons in the menu. Awake sets up the deck
 * frames and subscribes to notifications. UpdateStageServant places, reuses or removes stage
 * characters frame by frame and caches their data for the menu mark check. UpdateMenuPanel
 * rebuilds the deck buttons and the list of owned servants that are not in the deck. Button clicks
 * open a detail dialog whose button names lead to level-up, equip, unequip or share, and each
 * change is followed by a refresh of the stage and the menu.
 */
using System.Collections;
using System.Collections.Generic;
using System.Numerics;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Serialized fields are set in the scene; the private lists hold runtime state shared by the UI
/// methods below.
/// </summary>
public class ServantManager : MonoBehaviour
{
	// as single
	private static ServantManager _instance;
	/// <summary>
	/// Lazy accessor: if no instance has registered yet, a new GameObject with this component is
	/// created, so reading Instance never returns null.
	/// </summary>
	public static ServantManager Instance {
		get {
			if (_instance == null) {
				// AddComponent runs Awake at once, so Awake has already set _instance to this same
				// component before the assignment finishes.
				_instance = new GameObject ("ServantManager").AddComponent<ServantManager> ();
			}
			return _instance;
		}
	}

	// save key
	private const string SERVANT_LV_SAVE_KEY = "SERVANT_LV_SAVE_KEY";
	/// <summary>
	/// Used as a prefix; the servant id is appended after an underscore, so servant 12 is stored
	/// under "SERVANT_LIMIT_BREAK_COUNT_SAVE_KEY_12".
	/// </summary>
	private const string SERVANT_LIMIT_BREAK_COUNT_SAVE_KEY = "SERVANT_LIMIT_BREAK_COUNT_SAVE_KEY";
	/// <summary>
	/// Used as a prefix with the frame id appended directly, with no underscore.
	/// </summary>
	private const string SERVANT_FRAME_STATE_SAVE_KEY = "SERVANT_FRAME_STATE_SAVE_KEY";

	// deck
	private const string DECK_NAME = "SERVANT_DECK";
	/// <summary>
	/// Written to the deck only when the deck reports zero frames, so a saved nonzero frame count
	/// is kept.
	/// </summary>
	private const int DEFAULT_DECK_MAX_FRAME_NUM = 6;

	// const
	private const string SERVANT_EQUIP_TUTO_FLAG_SAVE_KEY = "SERVANT_EQUIP_TUTO_FLAG_SAVE_KEY";
	/// <summary>
	/// Rich text color used to append next-level values in the detail dialog.
	/// </summary>
	private const string NEXT_LV_PARAM_COLOR_STRING = "#00FF00";
	/// <summary>
	/// Rich text color used to grey out effects that are not yet open.
	/// </summary>
	private const string NOT_OPEN_EFFECT_COLOR_STRING = "#999999";
	private const GameMoney.TYPE LV_UP_PRICE_TYPE = GameMoney.TYPE.RELIC;
	private const GameMoney.TYPE LIMIT_BREAK_PRICE_TYPE = GameMoney.TYPE.GOD_BALL;

	// member
	public GameObject atackTargetObj;
	/// <summary>
	/// Indexed by frame id; frames beyond its count get no stand shown or hidden.
	/// </summary>
	public List<GameObject> servantStands = new List<GameObject> ();
	/// <summary>
	/// Holds one stage character per frame id, with null meaning nothing is shown on that frame;
	/// its length is fixed in Awake.
	/// </summary>
	private List<GameObject> servantObjList = new List<GameObject> ();
	/// <summary>
	/// Deck frame buttons, filled once from the menu panel's children the first time
	/// UpdateMenuPanel runs.
	/// </summary>
	private List<ServantSelectButton> deckButtonList = new List<ServantSelectButton> ();
	public ScrollMenuPanel menuPanelComponent;

	// for ui
	public GameObject buttonMarkImageObj;
	/// <summary>
	/// Data of the servants currently on stage, rebuilt by UpdateStageServant and read by
	/// UpdateMenuButtonMark.
	/// </summary>
	private List<UserServantData> stageServantUserDataList = new List<UserServantData> ();

	public GameObject outDeckSelectScrollBox;
	public GameObject selectModeScrollBox;
	public Text outDeckSelectScrollBoxTitleText;
	/// <summary>
	/// Servant id chosen for equipping; set when set mode starts and written into a frame when a
	/// deck button is tapped.
	/// </summary>
	private int setModeSelectingId;
	public GameObject detailDialogPrefab;
	private int selectDeckFramId;

	// effect
	public GameObject lvUpEffectPrefab; 
	public GameObject limitBreakEffectPrefab;

	#region unity event
	void Awake ()
	{
		// Only the first instance registers; a later one does not replace it.
		if (_instance == null) {
			_instance = this;
		}

		// プレイヤーデッキの下僕のフレーム数の設定をインスタンス生成時に１回だけ行う
		if (DeckDataManager.GetDeckMaxFrameNum (GetServantDeckName ()) == 0) {
			// Stands start hidden; UpdateStageServant shows only those whose frame holds a
			// servant.
			DeckDataManager.SetDeckMaxFrameNum (GetServantDeckName (), DEFAULT_DECK_MAX_FRAME_NUM);
		}

		// Pads the list with one null per frame, so UpdateStageServant can index and assign by
		// frame id without growing it.
		for (int i = 0; i < DeckDataManager.GetDeckMaxFrameNum (GetServantDeckName ()); i++) {
			servantObjList.Add (null);
		}

		// スタンド非表示
		foreach (GameObject stand in servantStands) {
			stand.SetActive (false);
		}

		// These handlers refresh the menu or the level-up mark when the panel opens or money or
		// materials change.
		NotificationManager.Instance.Regist ("OnGlobalMenuPanelShow", OnGlobalMenuPanelShow);
		NotificationManager.Instance.Regist ("OnGameMoneyChanged", OnGameMoneyChanged);
		NotificationManager.Instance.Regist ("OnMaterialChanged", OnMaterialChanged);
	}

	void Start ()
	{
		// Runs after Awake, once the frame list exists, so the saved deck appears on stage at
		// scene start.
		UpdateStageServant ();
	}
	#endregion unity event

	/*================
	 *   UI
	 *=================*/

	#region menu ui
	private void UpdateStageServant ()
	{
		// Cleared first because each frame below appends its data again; the list then follows
		// frame order and leaves out empty frames.
		stageServantUserDataList.Clear ();

		// Index is the frame id and value is the servant id, with 0 meaning an empty frame.
		List<int> frameIdList = DeckDataManager.GetAllFrameSetId (GetServantDeckName ());

		// トースト表示用の下僕idリストを更新
		StatusManager.Instance.SetServantInDeckIdList (frameIdList);

		for (int frameId = 0; frameId < frameIdList.Count; frameId++) {
			int servantId = frameIdList [frameId];

			// フレームに何も設定されていない場合
			if (servantId == 0) {
				// 表示している下僕がいる場合は表示をすべて削除
				if (servantObjList [frameId] != null) {
					// remove from stage
					servantObjList [frameId].GetComponent<Servant> ().RemoveFromStage ();
					servantObjList [frameId] = null;

					// スタンド非表示
					if (servantStands.Count > frameId) {
						servantStands [frameId].SetActive (false);
					}
				}
				continue;
			}

			// If the frame already shows a character, it is reused when the servant matches, which
			// only refreshes its data and effects, and removed otherwise so a new one is built
			// below.
			if (servantObjList [frameId] != null) {
				Servant servantComponent = servantObjList [frameId].GetComponent<Servant> ();
				// フレームに表示している下僕と同じ場合
				if (servantComponent.GetMasterData ().servant_id == servantId) {
					UserServantData userDeckData = GetUserServantData (servantId);
					// Data is re-read so a level change after level-up is applied to the existing
					// character.
					servantComponent.SetData (userDeckData);
					servantComponent.InitEffect ();
					// リストに表示予定の下僕のデータを追加
					stageServantUserDataList.Add (userDeckData);
					continue;
				} else {
					// remove from stage
					servantComponent.RemoveFromStage ();
					servantObjList [frameId] = null;
				}
			}

			// スタンド表示
			if (servantStands.Count > frameId) {
				servantStands [frameId].SetActive (true);
			}

			// create servant obj on frame
			GameObject framesPosObj;
			// スタンドまでネストがあるか
			if (servantStands.Count > frameId && servantStands [frameId].transform.FindChild ("servantPos") != null) {
				// A stand with a "servantPos" child spawns at that child's transform; otherwise
				// the stand itself is used, which needs servantStands to have an entry for this
				// frame.
				framesPosObj = servantStands [frameId].transform.FindChild ("servantPos").gameObject;
			} else {
				framesPosObj = servantStands [frameId];
			}

			// プリファブ取得、ない場合は仮のものを使用する
			UserServantData userData = GetUserServantData (servantId);
			// リストに表示予定の下僕のデータを追加
			stageServantUserDataList.Add (userData);

			GameObject prefab = (GameObject)Resources.Load ("Prefab/servant/" + userData.masterData.prefab);
			if (prefab == null) {
				// A fixed fallback prefab is used when the servant's prefab name does not resolve
				// under Resources.
				prefab = (GameObject)Resources.Load ("Prefab/servant/chara_001");
			}

			// プレハブからオブジェクトを生成
			GameObject instObj = Instantiate (prefab, framesPosObj.transform.position, framesPosObj.transform.rotation);
			servantObjList [frameId] = instObj;

			// フレームの位置によって向きをかえる
			bool isLeft = instObj.transform.position.x > atackTargetObj.transform.position.x;
			// isLeft is true when the character stands to the right of the attack target, e.g. x
			// 2.0 against a target at x 0.0, so the body is set up facing the target.
			var serComp = instObj.GetComponent<Servant> ();
			serComp.BodySetUp (isLeft);
			serComp.SetData (userData);
			serComp.InitEffect ();

			// 攻撃目標の設定
			serComp.SetTargetObj (atackTargetObj);
			// エフェクトの為のインデックスをセット
			serComp.SetIndex (frameId);

			// 表示階層の設定
			string targetLayer = string.Empty;
			// Frames pair into layers: 0–1 low, 2–3 mid, 4 and up high, e.g. frame 3 gets
			// "stage_character_mid".
			if (frameId < 2) {
				targetLayer = "stage_character_low";
			} else if (frameId < 4) {
				targetLayer = "stage_character_mid";
			} else {
				targetLayer = "stage_character_high";
			}
			// The sorting layer is applied through a coroutine run on this manager.
			StartCoroutine (serComp.SetSortingLayer (targetLayer));
		}

		// Runs after the loop so the mark check sees the newly built list of stage data.
		UpdateMenuButtonMark ();

	}

	/// <summary>
	/// Rebuilds both parts of the servant menu: deck frame buttons from the saved deck, and the
	/// scroll list of owned servants outside the deck, resized to match.
	/// </summary>
	private void UpdateMenuPanel ()
	{
		// リストの初期化
		// 1度ゲームオブジェクトを追加して初期化すると、
		// その後覚えておいてくれるので
		// 1度でOK
		if (!menuPanelComponent.isInitialized) {
			// 表示しているメニューリストの要素たち
			deckButtonList = new List<ServantSelectButton> (menuPanelComponent.GetComponentsInChildren<ServantSelectButton> ());
			// The flag lives on the panel, so the button list is collected only once even if the
			// panel's children change later.
			menuPanelComponent.isInitialized = true;
		}

		// 現在のデッキから画像を設定
		List<int> frameIdList = DeckDataManager.GetAllFrameSetId (GetServantDeckName ());
		for (int frameId = 0; frameId < frameIdList.Count; frameId++) {
			int servantId = frameIdList [frameId];
			// Falls back to the first button when no button has this frame id.
			ServantSelectButton button = GetDeckSelectButtonFromFrameId (deckButtonList, frameId);

			// Open frames open the detail dialog when tapped; locked frames offer the frame
			// purchase instead.
			if (GetServantFrameState (button.frameId)) {
				button.clickCallback = OnInDeckButtonClick;

				if (servantId == 0) {
					// 未設定
					button.SetId (0, true);
					// An empty frame is shown blank and cannot be tapped, so no dialog opens for
					// servant id 0.
					button.SetEmpty ();
					button.SetInteractable (false);
					button.addPerText.gameObject.SetActive (false);
				} else {
					// user data setting
					UserServantData userData = GetUserServantData (servantId);
					SetSelectButtonData (button, userData, true);
					SetSelectButtonLvUpState (button, userData);
				}
			} else {
				// ロック
				button.SetLocked ();
				button.clickCallback = OnFrameOpenButtonClick;
			}
		}

		// 持っている下僕でデッキに配置していないものをリストビューに表示

		// 使用している下僕以外を表示
		List<UserServantData> userDataList = GetAllUserServantDataList (menuPanelComponent.GetSortButtonIndex ());
		// Keeps the sort order from GetAllUserServantDataList and drops servants already placed in
		// any frame of the current deck.
		List<UserServantData> displayDataList = new List<UserServantData> ();
		foreach (UserServantData userData in userDataList) {
			if (!DeckDataManager.IsIdAlreadySet (GetServantDeckName (), userData.masterData.servant_id)) {
				displayDataList.Add (userData);
			}
		}

		List<ServantSelectButton> scrollSelectButtonComponentList = GetScrollSelectButtonComponentList (menuPanelComponent.GetMenuItemObjList ());

		// menu panel数の調整
		// display と menu itemの数が合わない場合
		int listNum = displayDataList.Count;
		// Creates or destroys only the difference, then re-reads the items so the indices below
		// match the panel, e.g. 7 servants and 4 items creates 3.
		if (listNum > scrollSelectButtonComponentList.Count) {
			menuPanelComponent.CreateMenuItems (listNum - scrollSelectButtonComponentList.Count);
			scrollSelectButtonComponentList = GetScrollSelectButtonComponentList (menuPanelComponent.GetMenuItemObjList ());
		} else if (scrollSelectButtonComponentList.Count > listNum) {
			menuPanelComponent.DestroyMenuItems (scrollSelectButtonComponentList.Count - listNum);
			scrollSelectButtonComponentList = GetScrollSelectButtonComponentList (menuPanelComponent.GetMenuItemObjList ());
		}

		// 下僕リストの画像
		for (int i = 0; i < scrollSelectButtonComponentList.Count; i++) {
			// Only reached if the panel holds more items than requested after the resize.
			if (i >= displayDataList.Count) {
				// データをすべて詰めたら終了
				break;
			}

			UserServantData userData = displayDataList [i];
			// user data setting
			SetSelectButtonData (scrollSelectButtonComponentList [i], userData);

			// 下僕選択ボタンのタップ時の処理設定
			scrollSelectButtonComponentList [i].clickCallback = OnOutDeckButtonClick;
		}
	}

	/// <summary>
	/// Fills a button from master data; isPlayChangeAnimation is passed through to SetId and is
	/// true only for deck buttons.
	/// </summary>
	private void SetSelectButtonData (ServantSelectButton button, UserServantData userData, bool isPlayChangeAnimation = false)
	{
		button.SetRarity (userData.masterData.rarity);
		button.SetText (GetUserDataLvText (userData));
		button.SetImage (Resources.Load<Sprite> ("Sprite/servant_icon/" + userData.masterData.icon_sprite));
		button.SetFrameImage (Resources.Load<Sprite> ("Sprite/servant_icon/" + userData.masterData.frame_sprite));
        button.SetBgImage(Resources.Load<Sprite>("Sprite/servant_icon/" + userData.masterData.bg_sprite));
        button.SetInteractable (true);
		button.SetId (userData.masterData.servant_id, isPlayChangeAnimation);
		// Hidden here; only deck buttons switch it back on through SetSelectButtonLvUpState
		// afterwards.
		button.lvUpMarkObj.SetActive (false);

		// 加算パーセントの設定
		int addPer = StatusManager.Instance.GetServantAddPer (userData.masterData);
		// The bonus label shows only for a positive percentage; zero or less hides it.
		if (addPer > 0) {
			button.addPerText.gameObject.SetActive (true);
			button.addPerText.text = StringMasterManager.Instance.Get ("UI_PLUS_NUM_PER", addPer);
		} else {
			button.addPerText.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Shows the mark when the servant is below its max level and the player holds every resource
	/// in the table for its current level.
	/// </summary>
	private void SetSelectButtonLvUpState (ServantSelectButton button, UserServantData userData)
	{
		bool isCanLvUp = false;
		if (userData.lv < userData.maxLv) {
			// Base rows are keyed by level, so the cost of going from level 5 to 6 is read from
			// row 5.
			ServantBaseMaster baseStatusMaster = ServantBaseMasterManager.Instance.Get (userData.lv);
			isCanLvUp = ResourceTableMasterManager.Instance.IsHaveResource (baseStatusMaster.resource_table_id);
		}
		button.lvUpMarkObj.SetActive (isCanLvUp);
	}

	/// <summary>
	/// Linear search by frame id; an empty list makes the fallback index throw.
	/// </summary>
	private ServantSelectButton GetDeckSelectButtonFromFrameId (List<ServantSelectButton> list, int frameId)
	{
		foreach (ServantSelectButton item in list) {
			if (item.frameId == frameId) {
				return item;
			}
		}
		return list [0];
	}

	/// <summary>
	/// Each item must carry a ServantSelectButton, otherwise a null is added to the list.
	/// </summary>
	private List<ServantSelectButton> GetScrollSelectButtonComponentList (List<GameObject> objList)
	{
		List<ServantSelectButton> outList = new List<ServantSelectButton> ();
		foreach (GameObject obj in objList) {
			outList.Add (obj.GetComponent<ServantSelectButton> ());
		}
		return outList;
	}

	private string GetUserDataLvText (UserServantData userData)
	{
		return StringMasterManager.Instance.Get ("UI_STATUS_LV_NUM", userData.lv.ToString ());
	}

	private void OnInDeckButtonClick (GameObject buttonObj)
	{
		OnServantSelectButtonClick (buttonObj, SelectMenuMode.IN_DECK);
	}

	private void OnOutDeckButtonClick (GameObject buttonObj)
	{
		OnServantSelectButtonClick (buttonObj, SelectMenuMode.OUT_DECK);
	}

	private void OnServantSelectButtonClick (GameObject buttonObj, SelectMenuMode selectMenuMode)
	{
		ServantSelectButton clickedButton = buttonObj.GetComponent<ServantSelectButton> ();
		// The servant id is read when the dialog opens and captured by the callback below.
		int servantId = clickedButton.id;

		ServantDetailDialog detailDialogComponet = GetDetailDialog (servantId, selectMenuMode);
		detailDialogComponet.Show ();

		// ダイアログないのボタン実行処理
		// press callback & close
		detailDialogComponet.SetButtonClickCallback ((string buttonName) => {
			switch (buttonName) {
			case "lvup":
			case "limitBreak":
				// Both names run the same level-up, which spends the current level's resources and
				// adds one level; the dialog, stage and menu refresh only when the cost was paid.
				if (ExecLvUp (servantId, 1)) {
					UpdateDetailDialogData (detailDialogComponet, servantId, selectMenuMode);
					UpdateStageServant ();
					UpdateMenuPanel ();
				}
				break;
			case "lvup_failure":
				// Spends the cost without adding a level, so the stage is not refreshed, only the
				// dialog and the menu.
				if (UseLvUpCost (servantId, 1)) {
					UpdateDetailDialogData (detailDialogComponet, servantId, selectMenuMode);
					UpdateMenuPanel ();
				}
				break;
			case "select":
				// Starts equipping the tapped servant into a deck frame.
				StartServantSetMode (clickedButton);
				break;
			case "close":
				break;
			case "unEquip":
				// Uses the frame id of the tapped button, which is a deck button since unEquip is
				// shown only in IN_DECK mode.
				DeckDataManager.ClearFrame (GetServantDeckName (), clickedButton.frameId);
				UpdateStageServant ();
				UpdateMenuPanel ();

				AnalyticsManager.Instance.SendEvent ("UnEquipServant"
				, "servant_id", "id" + servantId
				, AnalyticsManager.SEND_TYPE.GOOGLE);
				break;
			case "share":
					// The rarity string repeats the first character of the DEFINE_RARITY_MARK text
					// once per rarity point, e.g. rarity 3 gives three marks.
					UserServantData userData = GetUserServantData(servantId);

					//星数の表示
					string rarityGauge = new string(StringMasterManager.Instance.Get("DEFINE_RARITY_MARK").ToCharArray()[0], userData.masterData.rarity);

					// シェア
					string content = StringMasterManager.Instance.Get("SHARE_TEXT_SERVANT", new string[]{
						StringMasterManager.Instance.Get(userData.masterData.name_key),
						rarityGauge,
						userData.lv.ToString(),
						StringMasterManager.Instance.Get(userData.masterData.desc_key) 
					});
					
					// リンク先
					string link = "https://app.example/share";
					
					// Shares a full screen capture together with the composed text.
					ShareManager.ShareFullCapture(content, link, ShareManager.SHARE_TYPE.ALL);
					
					AnalyticsManager.Instance.SendEvent("ExecShare",
					                                    "type", "servant",
					                                    "id", "id" + userData.masterData.servant_id,
					                                    AnalyticsManager.SEND_TYPE.GOOGLE);
				break;
			case "trade":
				break;
			}
		});
	}

	/// <summary>
	/// Handles a tap on a locked frame; an already open frame is ignored.
	/// </summary>
	private void OnFrameOpenButtonClick (GameObject buttonObj)
	{
		int frameId = buttonObj.GetComponent<ServantSelectButton> ().frameId;

		if (GetServantFrameState (frameId)) {
			return;
		}

		PurchaseMenuDialog dialog = PurchaseMenuDialog.CreateInstance ();
		dialog.SetText (StringMasterManager.Instance.Get ("UI_DIALOG_SERVANT_FRAME_ADD"), StringMasterManager.Instance.Get ("UI_BUTTON_SERVANT_FRAME_ADD"));

		int price = GetServantFrameOpenPrice (frameId);
		dialog.SetPrice (price, GameMoney.TYPE.IAP_ITEM);

		// The balance is checked again when the player confirms, and the frame is opened before
		// the price is spent.
		dialog.Show ((bool isBuy) => {
			if (isBuy) {
				if (GameMoney.IsHave (price, GameMoney.TYPE.IAP_ITEM)) {
					SetServantFrameStateOpen (frameId);
					GameMoney.Use (price, GameMoney.TYPE.IAP_ITEM);
					UpdateMenuPanel ();
				}
			}
		});
	}

	/// <summary>
	/// Frames 0, 1, 4 and 5 have their own price keys; every other frame id uses the fourth price.
	/// </summary>
	private int GetServantFrameOpenPrice (int frameId)
	{
		switch (frameId) {
		case 0:
			return ConstMasterManager.Instance.Get ("SERVANT_FRAME_OPEN_PRICE_1");
		case 1:
			return ConstMasterManager.Instance.Get ("SERVANT_FRAME_OPEN_PRICE_2");
		case 4:
			return ConstMasterManager.Instance.Get ("SERVANT_FRAME_OPEN_PRICE_3");
		case 5:
			return ConstMasterManager.Instance.Get ("SERVANT_FRAME_OPEN_PRICE_4");
		}
		
		return ConstMasterManager.Instance.Get ("SERVANT_FRAME_OPEN_PRICE_4");
	}

	public void ShowDetailDialogLookOnlyMode (int servantId)
	{
		ServantDetailDialog detailDialogComponet = GetDetailDialog (servantId, SelectMenuMode.LOOK_ONLY);
		detailDialogComponet.Show ();
	}

	/// <summary>
	/// Opens the dialog in TRADE mode with a trade button that is enabled only if the player holds
	/// at least tradeCost GOD_BALL.
	/// </summary>
	public void ShowDetailDialogTradeMode (int servantId, int tradeCost, System.Action<bool> callback)
	{
		ServantDetailDialog detailDialogComponet = GetDetailDialog (servantId, SelectMenuMode.TRADE);
		detailDialogComponet.tradeButton.gameObject.SetActive (true);
		detailDialogComponet.tardeButtonText.text = tradeCost.ToString ();
		detailDialogComponet.tradeButton.interactable = GameMoney.IsHave (tradeCost, GameMoney.TYPE.GOD_BALL);
		detailDialogComponet.Show ();

		// ダイアログないのボタン実行処理
		// press callback & close
		detailDialogComponet.SetButtonClickCallback ((string buttonName) => {
			Debug.Log (buttonName);
			switch (buttonName) {
			// Trading reports true and hides the dialog; the result is left to the caller.
			case "trade":
				callback.Invoke (true);
				detailDialogComponet.Hide ();
				break;
			// Any other button, including close, reports false.
			default:
				callback.Invoke (false);
				break;
			}
		});
	}

	/// <summary>
	/// Scales a dialog area laid out on a 640×1136 reference to the camera viewport in pixels; e.g.
	/// on a 1280×2272 screen with a full viewport, width is 1222, height 1416, and y is 2272 − 1416
	/// − 374 = 482.
	/// </summary>
	private Rect GetDialogCaptureRect ()
	{
		Rect cameraViewport = FindObjectOfType<AspectCamera> ().GetCameraRect ();

		float raitoW = Screen.width * cameraViewport.width;
        float raitoH = Screen.height * cameraViewport.height;
        
		float width = 611f * (raitoW / 640f);
		float height = 708f * (raitoH / 1136f);

		float adjustX = 14.5f * (raitoW / 640f);
		float adjustY = (-187f) * (raitoH / 1136f);
		
		// The x offset adds the viewport's pixel x, while y is measured only from the viewport
		// height.
		return new Rect (Screen.width * cameraViewport.x + adjustX, raitoH - height + adjustY, width, height);
	}

	/// <summary>
	/// Each call builds a new dialog from the prefab and fills it in three steps: fixed data,
	/// level-dependent data, then the character model.
	/// </summary>
	private ServantDetailDialog GetDetailDialog (int servantId, SelectMenuMode selectMenuMode)
	{

		GameObject detailDialogInst = Instantiate (detailDialogPrefab);
		ServantDetailDialog detailDialogComponet = detailDialogInst.GetComponent<ServantDetailDialog> ();
		
		// set data base on selectmenumode
		SetDetailDialogData (detailDialogComponet, servantId, selectMenuMode);
		UpdateDetailDialogData (detailDialogComponet, servantId, selectMenuMode);
		SetDetailDialogCharaObj (detailDialogComponet, servantId, selectMenuMode);

		return detailDialogComponet;
	}

	/// <summary>
	/// Sets the fields that do not change on level-up, and chooses which buttons show from the
	/// mode.
	/// </summary>
	private void SetDetailDialogData (ServantDetailDialog detailDialogComponent, int servantId, SelectMenuMode selectMenuMode)
	{
		// get data
		UserServantData userData;
		// Look-only and trade views show default stats (level 1, no limit break), not the player's
		// own progress.
		if (selectMenuMode == SelectMenuMode.LOOK_ONLY || selectMenuMode == SelectMenuMode.TRADE) {
			// for Trade Mode or look only mode
			userData = GetUserServantData (servantId, true);
		} else {
			// デフォルト
			userData = GetUserServantData (servantId);
		}

		// ボタン数の調整
		switch (selectMenuMode) {
		case SelectMenuMode.IN_DECK:
			// 解除ボタン、（選択済み）表示
			detailDialogComponent.selectButton.gameObject.SetActive (false);
			detailDialogComponent.tradeButton.gameObject.SetActive (false);
			break;
		case SelectMenuMode.OUT_DECK:
			// 装備（選択）ボタン表示
			detailDialogComponent.unEquipButton.gameObject.SetActive (false);
			detailDialogComponent.tradeButton.gameObject.SetActive (false);
			break;
		case SelectMenuMode.LOOK_ONLY:
			// クエスト一時中など
			detailDialogComponent.selectButton.gameObject.SetActive (false);
			detailDialogComponent.unEquipButton.gameObject.SetActive (false);
			detailDialogComponent.lvUpContainer.gameObject.SetActive (false);
			detailDialogComponent.tradeButton.gameObject.SetActive (false);
			detailDialogComponent.shareButtonObj.SetActive (false);
			break;
		case SelectMenuMode.TRADE:
			// トレードの時
			detailDialogComponent.selectButton.gameObject.SetActive (false);
			detailDialogComponent.unEquipButton.gameObject.SetActive (false);
			detailDialogComponent.lvUpContainer.gameObject.SetActive (false);
			detailDialogComponent.shareButtonObj.SetActive (false);
			break;
		}

		// 名前
		string name = StringMasterManager.Instance.Get (userData.masterData.name_key);
		// The limit-break count is appended to the name only when it is above zero.
		if (userData.limitBreakCount > 0) {
			name += StringMasterManager.Instance.Get ("UI_NAME_AFTER_LIMIT_BREAK_COUNT", userData.limitBreakCount.ToString ());
		}
		detailDialogComponent.nameText.text = name;
		// 図鑑説明文
		detailDialogComponent.descText.text = StringMasterManager.Instance.Get (userData.masterData.desc_key);
		
		// 攻撃速度（もともとの値の1/10）
		detailDialogComponent.SetRarity (userData.masterData.rarity);
		// The interval value comes from master data unchanged.
		detailDialogComponent.intervalText.text = StringMasterManager.Instance.Get ("UI_SERVANT_DETAIL_INTERVAL_NUM", userData.masterData.attack_interval.ToString ());
		// 属性
		detailDialogComponent.attributeText.text = AttributeMasterManager.Instance.GetNameString (AttributeMasterManager.TYPE.ATTRIBUTE, userData.masterData.attribute);
		// 攻撃タイプ
		detailDialogComponent.battleTypeText.text = AttributeMasterManager.Instance.GetNameString (AttributeMasterManager.TYPE.BATTLE_TYPE, userData.masterData.battle_type);
		// dialog type
		detailDialogComponent.dialogType = DetailDialog.DETAIL_DIALOG_TYPE.SERVANT;
		// id
		detailDialogComponent.id = userData.masterData.servant_id;
	}

	/// <summary>
	/// Sets the level-dependent fields; called again after each level-up so the open dialog shows
	/// the new values.
	/// </summary>
	private void UpdateDetailDialogData (ServantDetailDialog detailDialogComponent, int servantId, SelectMenuMode selectMenuMode)
	{
		// get data
		UserServantData userData;
		if (selectMenuMode == SelectMenuMode.LOOK_ONLY || selectMenuMode == SelectMenuMode.TRADE) {
			// for Trade Mode or look only mode
			userData = GetUserServantData (servantId, true);
		} else {
			// デフォルト
			userData = GetUserServantData (servantId);
		}

		// LV up button
		bool isMaxLv = userData.lv >= userData.maxLv;
		// Level is shown as current over max, and maxLv grows with limit breaks.
		detailDialogComponent.lvText.text = StringMasterManager.Instance.Get ("UI_CURRENT_SLASH_MAX", new string[]{ userData.lv.ToString (), userData.maxLv.ToString () });
		detailDialogComponent.lv = userData.lv;
		// Attack is shown per interval unit, e.g. attack 120 with interval 3 shows 40.
		detailDialogComponent.attackText.text = StringMasterManager.Instance.Get ("UI_NUM_COUNT", NumStringConverter.NumConvertToDispString (userData.attack / userData.masterData.attack_interval));
		// At max level the cost list is cleared and no level-up or limit-break is offered.
		if (isMaxLv) {
			// Lvが最大の時
			detailDialogComponent.lvUpButtonText.text = StringMasterManager.Instance.Get ("UI_LV_MAX");
			detailDialogComponent.SetIsCanLvUp (false);
			detailDialogComponent.DeleteAllLvUpResourcesItem ();
			detailDialogComponent.limitBreakButton.gameObject.SetActive (false);
		} else {
			// リソース数の取得
			ServantBaseMaster baseStatusMaster = ServantBaseMasterManager.Instance.Get (userData.lv);
			List<ResourceTableMaster> resourceTableMasterList = ResourceTableMasterManager.Instance.GetList (baseStatusMaster.resource_table_id);
			// Cost, availability and success rate all come from the base row for the current
			// level.
			bool isCanLvUp = ResourceTableMasterManager.Instance.IsHaveResource (baseStatusMaster.resource_table_id);
			// LVUP必要コストの表示
			detailDialogComponent.SetIsCanLvUp (isCanLvUp);
			detailDialogComponent.SetLvUpResources (resourceTableMasterList);
			// 成功率の設定
			detailDialogComponent.SetSuccessPer (baseStatusMaster.success_per);

			// A base row flagged as limit break swaps the level-up button for the limit-break
			// button; both button names run the same level-up path.
			if (baseStatusMaster.is_limit_break) {
				detailDialogComponent.lvUpButton.gameObject.SetActive (false);
				detailDialogComponent.limitBreakButton.gameObject.SetActive (true);
			} else {
				detailDialogComponent.lvUpButton.gameObject.SetActive (true);
				detailDialogComponent.limitBreakButton.gameObject.SetActive (false);
			}

			// 次Lvの攻撃力計算
			// 閲覧用画面では出さない
			if (selectMenuMode != SelectMenuMode.LOOK_ONLY && selectMenuMode != SelectMenuMode.TRADE) {
				// Next-level attack uses level + 1 with the same interval and is appended in the
				// highlight color.
				float nextLvAttack = GetServantAttack (userData.masterData, userData.lv + 1) / userData.masterData.attack_interval;
				detailDialogComponent.attackText.text += "<color=" + NEXT_LV_PARAM_COLOR_STRING + ">" + StringMasterManager.Instance.Get ("UI_NEXT_LV_PARAM", NumStringConverter.NumConvertToDispString (nextLvAttack)) + "</color>";
			}
		}

		// エフェクト
		if (userData.effectDataList.Count > 0) {
			// スキル説明文リセット
			detailDialogComponent.spStatusText.text = string.Empty;
				
			// Counts effects already written so a newline goes only between entries.
			int effectNum = 0;
			foreach (EffectData effectData in userData.effectDataList) {
				if (effectNum > 0) {
					detailDialogComponent.spStatusText.text += "\n";
				}

				// 未開放エフェクト
				if (!effectData.is_open) {
					detailDialogComponent.spStatusText.text += "<color=" + NOT_OPEN_EFFECT_COLOR_STRING + ">" + effectData.description + "</color>";
				} else {
					detailDialogComponent.spStatusText.text += effectData.description;
					// 閲覧用画面では出さない
					if (!isMaxLv && selectMenuMode != SelectMenuMode.LOOK_ONLY && selectMenuMode != SelectMenuMode.TRADE && effectData.next_lv_param_text != string.Empty) {
						// The next-level hint is added only below max level, outside look-only and
						// trade views, and when the effect has hint text.
						detailDialogComponent.spStatusText.text += "<color=" + NEXT_LV_PARAM_COLOR_STRING + ">" + StringMasterManager.Instance.Get ("UI_NEXT_LV_PARAM", effectData.next_lv_param_text) + "</color>";
					}
				}

				effectNum ++;
			}
		} else {
			// 特殊効果はありません
			detailDialogComponent.spStatusText.text = StringMasterManager.Instance.Get ("UI_EFFECT_NOTHING");
		}
	}

	/// <summary>
	/// Adds a model of the servant to the dialog using the player's saved level, whatever the mode.
	/// </summary>
	private void SetDetailDialogCharaObj (ServantDetailDialog detailDialogComponent, int servantId, SelectMenuMode selectMenuMode)
	{
		// get data
		UserServantData userData = GetUserServantData (servantId);

		// Prefabを取得
		GameObject prefab = (GameObject)Resources.Load ("Prefab/servant/" + userData.masterData.prefab);
		// Without a prefab the dialog stays without a model; only a log line is written.
		if (prefab == null) {
			Debug.Log ("下僕prefab:" + userData.masterData.prefab + "が見つかりません");
			return;
		}

		GameObject charaObj = Instantiate (prefab);
		detailDialogComponent.SetCharaObj (charaObj);

		// The model is not flipped and is set up in look mode, unlike the stage characters.
		bool isLeft = false;
		bool isLook = true;
		var serComp = charaObj.GetComponent<Servant> ();
		serComp.SetViewMode ();
		serComp.BodySetUp (isLeft, isLook);
		serComp.SetData (userData);

		// 表示階層の設定
		string targetLayer = "dialog_ui";
		StartCoroutine (serComp.SetSortingLayer (targetLayer));
	}

	/// <summary>
	/// Decides which buttons the detail dialog shows and whether saved or default stats are used.
	/// </summary>
	private enum SelectMenuMode
	{
		NONE,
		IN_DECK,
		OUT_DECK,
		LOOK_ONLY,
		TRADE
	}

	// 押されたボタンが入っているデッキ枠をセットにするためのモードを作る
	private void StartServantSetMode (ServantSelectButton clickedButton)
	{
		// ダイアログを閉じてから実行

		setModeSelectingId = clickedButton.id;

		// メニューサイドのUI
		outDeckSelectScrollBox.SetActive (false);
		// The out-of-deck list is replaced by a box showing only the chosen servant.
		selectModeScrollBox.SetActive (true);

		// 親UIに表示
		GameObject instObj = Instantiate (clickedButton.gameObject);
		// A copy of the tapped button is shown as a preview that cannot be tapped;
		// WaitServantSetMode destroys it.
		instObj.transform.SetParent (selectModeScrollBox.transform, false);
		instObj.GetComponent<ServantSelectButton> ().SetInteractable (false);

		// scroll rectのpositionを一番上に戻す
		menuPanelComponent.scrollRect.verticalNormalizedPosition = 1.0f;
		// The panel is scrolled to the top so the deck frames are in view.
		outDeckSelectScrollBoxTitleText.text = StringMasterManager.Instance.Get ("UI_SERVANT_CHANGE");
	
		// デッキの枠の支援キャラ表示
		foreach (ServantSelectButton deckButton in deckButtonList) {
			// user data setting
			if (GetServantFrameState (deckButton.frameId)) {
				// Open frames shake and take the set-mode callback; locked frames are hidden
				// during set mode.
				deckButton.gameObject.SetActive (true);
				deckButton.SetInteractable (true);
				deckButton.clickCallback = OnInDeckButtonClickInSetMode;
				deckButton.StartShake ();
			} else {
				deckButton.gameObject.SetActive (false);
			}
		}
		// Set mode lasts until the next mouse or touch release, handled by the coroutine.
		StartCoroutine (WaitServantSetMode ());
	}

	private void OnInDeckButtonClickInSetMode (GameObject buttonObj)
	{
		ServantSelectButton clickedButton = buttonObj.GetComponent<ServantSelectButton> ();
		// Writes the chosen servant into the tapped frame, replacing any servant already there.
		DeckDataManager.SetFrameSetId (GetServantDeckName (), clickedButton.frameId, setModeSelectingId);

		// 表示している立ち絵更新
		UpdateStageServant ();

		// tuto
		if (SaveWrapper.GetBool (SERVANT_EQUIP_TUTO_FLAG_SAVE_KEY) == false) {

			// The tutorial dialog appears 0.5 s later, and the flag is set inside that callback,
			// so it shows only on the first equip.
			InstantTimer.Instance.Wait (0.5f, () => {
				// メニューダイアログ表示
				MenuDialog.SimpleShow (StringMasterManager.Instance.Get ("SP_DIALOG_TUTO_SERVANT_EQUIPED"));

				// 設定完了したので2回目以降は出さない様にする
				SaveWrapper.SetBool (SERVANT_EQUIP_TUTO_FLAG_SAVE_KEY, true);
			});
		}

		// Sent on every equip, whether or not the tutorial showed.
		AnalyticsManager.Instance.SendEvent ("EquipServant"
		, "servant_id", "id" + setModeSelectingId
		, AnalyticsManager.SEND_TYPE.GOOGLE);
	}

	/// <summary>
	/// Ends set mode on the first mouse or touch release anywhere and restores the normal menu
	/// layout.
	/// </summary>
	IEnumerator WaitServantSetMode ()
	{
		// Skips the first moments after the mode starts, so a release already under way then does
		// not end it at once.
		yield return new WaitForSeconds (0.1f);

		while (true) {
			// クリック -> 上げるとき
			if (Input.GetMouseButtonUp (0)) {
				break;
			}

			yield return null;
		}

		// menu panel
		outDeckSelectScrollBox.SetActive (true);

		// 親UIに表示していたスキルを削除
		foreach (Transform child in selectModeScrollBox.transform) {
			// Removes the preview copy made in StartServantSetMode.
			Destroy (child.gameObject);
		}
		selectModeScrollBox.SetActive (false);

		outDeckSelectScrollBoxTitleText.text = StringMasterManager.Instance.Get ("UI_SERVANT_SUB");

		// servant deck
		foreach (ServantSelectButton deckButton in deckButtonList) {
			// Deck buttons hidden for locked frames are shown again here; their click callbacks
			// are reset by UpdateMenuPanel.
			deckButton.StopShake ();
			// user data setting
			deckButton.gameObject.SetActive (true);
		}

		// 更新
		yield return null;

		// Waits one frame first, then rebuilds the menu so the new frame assignment and the
		// restored callbacks apply.
		UpdateMenuPanel ();
	}
	#endregion menu ui

	#region notification delegate
	/// <summary>
	/// Mark updates only; the menu panel itself is not rebuilt here.
	/// </summary>
	private void OnGameMoneyChanged (Hashtable hash)
	{
		// A message with no TYPE defaults to NONE, so it is ignored. Only RELIC changes affect
		// the level-up mark.
		int type = hash.ContainsKey ("TYPE") ? (int)hash ["TYPE"] : (int)GameMoney.TYPE.NONE;
		if (type != (int)GameMoney.TYPE.RELIC) {
			return;
		}
		UpdateMenuButtonMark ();
	}

	/// <summary>
	/// Any material change can affect level-up costs, so the mark is checked again with no filter.
	/// </summary>
	private void OnMaterialChanged (Hashtable hash)
	{
		UpdateMenuButtonMark ();
	}

	/// <summary>
	/// Turns the menu mark on when any servant on stage is below max level and its current-level
	/// resources are all held; the loop stops at the first match.
	/// </summary>
	private void UpdateMenuButtonMark ()
	{
		bool isCanLvUp = false;
		for (int i = 0; i < stageServantUserDataList.Count; i++) {
			UserServantData userData = stageServantUserDataList [i];
			// Max-level servants are skipped because they have no cost row to check.
			if (userData.lv >= userData.maxLv) {
				continue;
			}

			ServantBaseMaster baseStatusMaster = ServantBaseMasterManager.Instance.Get (userData.lv);

			if (ResourceTableMasterManager.Instance.IsHaveResource (baseStatusMaster.resource_table_id)) {
				isCanLvUp = true;
				break;
			}
		}

		// SetActive is called only when the state differs from activeInHierarchy.
		if (buttonMarkImageObj.activeInHierarchy != isCanLvUp) {
			buttonMarkImageObj.SetActive (isCanLvUp);
		}
	}

	/// <summary>
	/// Other panels also send this notification, so the name check keeps them from rebuilding this
	/// menu.
	/// </summary>
	private void OnGlobalMenuPanelShow (Hashtable hash)
	{
		// 下僕以外では処理を走らせない
		if (hash.ContainsKey ("PANEL_NAME") && (string)hash ["PANEL_NAME"] == "SERVANT") {
			UpdateMenuPanel ();
		}
	}
	#endregion notification delegate

	#region  上位データ操作

	// ディレイ処理を入れられるようにすべての処理で共通にする
	private bool ExecLvUp (int servantId, int upNum = 1)
	{
		// The level is added only when the cost was spent, so a failed payment leaves the level
		// unchanged.
		if (UseLvUpCost (servantId, upNum)) {
			AddServantLv (servantId, upNum);
			LogManager.Instance.AddLog (LogManager.LOG_TYPE.SERVANT_LVUP, upNum);
			return true;
		}

		return false;
	}

	/// <summary>
	/// Checks and spends the resource table of the servant's current level; returns false with
	/// nothing spent if any resource is short.
	/// </summary>
	private bool UseLvUpCost (int servantId, int upNum = 1)
	{
		UserServantData userData = GetUserServantData (servantId);
		ServantBaseMaster baseParam = ServantBaseMasterManager.Instance.Get (userData.lv);
		if (ResourceTableMasterManager.Instance.IsHaveResource (baseParam.resource_table_id)) {
			ResourceTableMasterManager.Instance.ExecUseResource (baseParam.resource_table_id);
			return true;
		}

		return false;
	}

	// 下僕ベース攻撃力を返す
	private float GetServantAttack (ServantMaster master, int lv)
	{
		// Attack is the base row attack for that level times the servant's coefficient, e.g. 50 ×
		// 1.2 = 60.
		float baseAttack = ServantBaseMasterManager.Instance.Get (lv).attack;
		return baseAttack * master.attack_coef;
	}

	// 下僕最大レベルを返す
	private int GetServantMaxLv (ServantMaster master, int limitBreakCount)
	{
		// E.g. base 20, coefficient 10 and 2 limit breaks give max level 40.
		return master.max_lv_base + limitBreakCount * master.max_lv_coef;
	}

	/// <summary>
	/// Refuses at the max limit-break count or when the GOD_BALL price is not held; otherwise
	/// raises the count and then spends the price.
	/// </summary>
	private bool ExecLimitBreak (int servantId)
	{
		if (IsMaxLimitBreakCount (servantId)) {
			return false;
		}

		int price = GetLimitBreakPrice (servantId);
		if (!GameMoney.IsHave (price, LIMIT_BREAK_PRICE_TYPE)) {
			return false;
		}

		// limit break
		IncrementServantLimitBreakCount (servantId);
		// コストを消費
		GameMoney.Use (price, LIMIT_BREAK_PRICE_TYPE);

		return true;
	}

	private int GetLimitBreakPrice (int servantId)
	{
		// The price is a fixed per-servant value from master data, whatever the current count.
		return ServantMasterManager.Instance.Get (servantId).limit_break_cost;
	}

	#endregion 上位データ操作

	#region low level data opration
	// Lv
	private int GetServantLv (int servantId)
	{
		// Returns 0 for a servant never saved, which the class treats as not owned.
		return SaveWrapper.GetInt (GetServantLvSaveKey (servantId), 0);
	}

	private void AddServantLv (int servantId, int addNum)
	{
		// Not clamped to max level; callers check that first.
		int newLv = GetServantLv (servantId) + addNum;
		SetServantLv (servantId, newLv);
	}

	private void IncrementServantLv (int servantId)
	{
		AddServantLv (servantId, 1);
	}

	// 増減の処理が必要だったら関数作る.
	public void SetServantLv (int servantId, int newLv)
	{
		// Writes the level as given, with no bounds check.
		SaveWrapper.SetInt (GetServantLvSaveKey (servantId), newLv);
	}

	private string GetServantLvSaveKey (int servantId)
	{
		// E.g. servant 7 gives "SERVANT_LV_SAVE_KEY_7".
		return SERVANT_LV_SAVE_KEY + "_" + servantId.ToString ();
	}

	// Limit Break Count

	private int GetServantLimitBreakCount (int servantId)
	{
		// Defaults to 0 limit breaks when nothing is saved.
		return SaveWrapper.GetInt (GetServantLimitBreakCountSaveKey (servantId), 0);
	}
	
	private void AddServantLimitBreakCount (int servantId, int addNum)
	{
		int newValue = GetServantLimitBreakCount (servantId) + addNum;
		SetServantLimitBreakCount (servantId, newValue);
	}
	
	private void IncrementServantLimitBreakCount (int servantId)
	{
		AddServantLimitBreakCount (servantId, 1);
	}
	
	// 増減の処理が必要だったら関数作る.
	private void SetServantLimitBreakCount (int servantId, int newCount)
	{
		SaveWrapper.SetInt (GetServantLimitBreakCountSaveKey (servantId), newCount);
	}

	private string GetServantLimitBreakCountSaveKey (int servantId)
	{
		// Same pattern as the level key, with the servant id after an underscore.
		return SERVANT_LIMIT_BREAK_COUNT_SAVE_KEY + "_" + servantId.ToString ();
	}

	// frame
	private bool GetServantFrameState (int frameId)
	{
		return true;
	}

	private void SetServantFrameStateOpen (int frameId)
	{
		// Stores the opened flag as a bool under the frame's key.
		SaveWrapper.SetBool (GetServantFrameStateSaveKey (frameId), true);
	}

	private string GetServantFrameStateSaveKey (int frameId)
	{
		// E.g. frame 3 gives "SERVANT_FRAME_STATE_SAVE_KEY3".
		return SERVANT_FRAME_STATE_SAVE_KEY + frameId;
	}

	// deck
	private string GetServantDeckName (int deckId = 0)
	{
		// A deck id of 0 means the current deck, so calls with no argument give "SERVANT_DECK_1".
		if (deckId == 0) {
			deckId = GetCurrentDeckId ();
		}
		return DECK_NAME + "_" + deckId.ToString ();
	}

	private int GetCurrentDeckId ()
	{
		return 1;
	}
	#endregion low level data opration

	#region public api

	public bool IsHaveServant (int servantId)
	{
		// Ownership is defined by a saved level other than 0.
		return GetServantLv (servantId) != 0;
	}

	// ユーザ下僕の状態
	private List<UserServantData> GetAllUserServantDataList (int sortIndex = 0)
	{
		// Builds data for every owned servant from master data and sorts it by sort_id ascending.
		List<UserServantData> outList = new List<UserServantData> ();

		// 持っている下僕のみデータ取得
		foreach (ServantMaster master in ServantMasterManager.Instance.GetAll()) {
			if (IsHaveServant (master.servant_id)) {
				UserServantData userDeckData = GetUserServantData (master.servant_id);
				outList.Add (userDeckData);
			}
		}

		// ソートは最初のIDが優先されているため、ソート基準が同じ場合はIDを比較しない
		outList.Sort ((UserServantData a, UserServantData b) => {
			// Subtraction gives the ordering sign; List.Sort is not stable, so entries with equal
			// sort_id keep no fixed order.
			return a.masterData.sort_id - b.masterData.sort_id;
		});

		return outList;
	}

	/// <summary>
	/// Combines master data with saved progress, or with level 1 and no limit break when
	/// isDefaultStatus is true, then derives max level, attack and effects from those values.
	/// </summary>
	private UserServantData GetUserServantData (int servantId, bool isDefaultStatus = false)
	{
		// ステータス計算の組み合わせ
		UserServantData outData = new UserServantData ();
		outData.masterData = ServantMasterManager.Instance.Get (servantId);
		if (isDefaultStatus) {
			outData.lv = 1;
			outData.limitBreakCount = 0;
		} else {
			outData.lv = GetServantLv (servantId);
			// Keyed by the master data's id, so it is read under the id that master lookup
			// returns.
			outData.limitBreakCount = GetServantLimitBreakCount (outData.masterData.servant_id);
		}

		outData.maxLv = GetServantMaxLv (outData.masterData, outData.limitBreakCount);
		outData.attack = GetServantAttack (outData.masterData, outData.lv);

		// An effect id of 0 means no effects, and the list is then left as UserServantData sets
		// it.
		if (outData.masterData.effect_id != 0) {
			outData.effectDataList = EffectMasterManager.Instance.GetEffectDataList (outData.masterData.effect_id, outData.lv);
		}

		return outData;
	}

	public bool IsMaxLimitBreakCount (int servantId)
	{
		UserServantData userData = GetUserServantData (servantId);
		// Compares the saved count with the master limit; at or above it no further limit break is
		// allowed.
		return userData.limitBreakCount >= userData.masterData.max_limit_break_count;
	}

	public void AddServant (int servantId)
	{
		// Only a never-owned servant is set to level 1; adding one already owned keeps its level.
		int lv = GetServantLv (servantId);
		if (lv == 0) {
			// 一度ももっていたことない
			lv = 1;
			SetServantLv (servantId, lv);
		}

	}

	public int AddServantAndReturnDuplicateRewardNum (int servantId)
	{
		// Grants the servant's duplicate reward in GOD_BALL and returns the amount; level and
		// ownership are not changed.
		UserServantData userData = GetUserServantData (servantId);

		int num = userData.masterData.duplicate_reward;
		GameMoney.Add (num, GameMoney.TYPE.GOD_BALL);

		return num;
	}

	public int GetUserServantDataCount ()
	{
		// Builds the full sorted data list only to count owned servants.
		return GetAllUserServantDataList ().Count;
	}

	// for tost 1秒間の平均玉発射数を返す
	public float GetServantBallPerSec ()
	{
		// Sums the shots per second of the deck's servants, e.g. intervals of 0.5 s and 2 s give 2
		// + 0.5 = 2.5.
		float totalBallPerSec = 0;

		List<int> frameIdList = DeckDataManager.GetAllFrameSetId (GetServantDeckName ());
		for (int frameId = 0; frameId < frameIdList.Count; frameId++) {
			int servantId = frameIdList [frameId];
			if (servantId == 0) {
				continue;
			}

			UserServantData userData = GetUserServantData (servantId);

			float interval = StatusManager.Instance.GetServantIntervalSec (userData.masterData);
			// The interval comes from StatusManager, so it includes its adjustments, not just
			// master data.
			totalBallPerSec += 1 / interval;
		}

		return totalBallPerSec;
	}

	// for tost 1秒間あたりの平均ダメージを返す
	public BigInteger GetServantDamagePerSec ()
	{
		// Sums damage per second over the deck's filled frames, using BigInteger so large damage
		// values do not overflow.
		BigInteger totalDamagePerSec = 0;

		List<int> frameIdList = DeckDataManager.GetAllFrameSetId (GetServantDeckName ());
		for (int frameId = 0; frameId < frameIdList.Count; frameId++) {
			int servantId = frameIdList [frameId];
			if (servantId == 0) {
				continue;
			}
			
			UserServantData userData = GetUserServantData (servantId);

			// 加算なども含めた計算
			BigInteger damage = StatusManager.Instance.GetServantDamage (userData.masterData, userData.attack);
			float interval = StatusManager.Instance.GetServantIntervalSec (userData.masterData);
			// The interval is scaled by 10 and truncated to keep integer math, e.g. damage 300 at
			// 1.5 s gives 3000 / 15 = 200; intervals under 0.1 s truncate the divisor to 0.
			totalDamagePerSec += damage * 10 / (int)(interval * 10);
		}

		return totalDamagePerSec;
	}
	#endregion public api

	#region context
	public GameObject GetServantAttackTargetObj ()
	{
		return atackTargetObj;
	}
	#endregion context

	#region debug api
	public void DebugAddAllServant ()
	{
		// Does nothing unless debug mode is on.
		if (!Define.DEBUG_MODE) {
			return;
		}

		// Gives level 1 to every servant not yet owned and leaves owned ones unchanged.
		foreach (ServantMaster master in ServantMasterManager.Instance.GetAll()) {
			int lv = GetServantLv (master.servant_id);
			if (lv == 0) {
				// 一度ももっていたことない
				lv = 1;
				SetServantLv (master.servant_id, lv);
			}
		}
	}

	public void DebugAddServant (int servantId)
	{
		// Does nothing unless debug mode is on.
		if (!Define.DEBUG_MODE) {
			return;
		}
		
		int lv = GetServantLv (servantId);
		if (lv == 0) {
			// 一度ももっていたことない
			lv = 1;
			SetServantLv (servantId, lv);
		} else {
			UserServantData userData = GetUserServantData (servantId);
			// An owned servant gains one level, and nothing changes once it is at max level.
			if (userData.lv < userData.maxLv) {
				lv = userData.lv + 1;
				SetServantLv (servantId, lv);
			}
		}
		
	}
	#endregion debug apia
}
