/*
 * Runs the gacha screen as a MonoBehaviour singleton. It lists the draws that are currently
 * allowed, plus a trade-center entry, in a scroll menu. After a confirm dialog it draws results,
 * grants servants or artifacts, charges the IAP-item currency and plays the result animation. Two
 * notifications drive it: a system-disable update sets whether gachas are allowed, and a
 * global-menu-show for the "GACHA" panel rebuilds the menu. Each draw is a weighted random pick
 * over the contents list, narrowed first by a rarity guarantee, then by a saved forced-servant
 * counter or a low servant count. While the player's collection is small, an owned pick is redrawn
 * from unowned items.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GachaManager : MonoBehaviour {

	/// <summary>
	/// Scroll menu root. Start caches its ScrollMenuPanel and hides it, so the menu cannot be
	/// rebuilt before Start has run.
	/// </summary>
	public GameObject menuPanelObj;
	public GameObject gachaAnimaitonObjPrefab;
	public GameObject gachaResultCanvasPrefab;
	public GameObject tradeCenterEnterMenuPrefab;

	ScrollMenuPanel menuPanelComponent;

	/// <summary>
	/// ガチャ結果で、所持済みサーバントの重複を許可するサーバント所持数の閾値
	/// </summary>
	const int SERVANT_ALLOW_DUPILICATE_HAVE_NUM = 4;

	/// <summary>
	/// ガチャ結果で、所持済みアーティファクトの重複を許可するアーティファクト所持数の閾値
	/// </summary>
	const int ARTIFACT_ALLOW_DUPILICATE_HAVE_NUM = 2;

	/// <summary>
	/// ガチャによってサーバントが優先的に出現するサーバント所持数の閾値
	/// </summary>
	const int SERVANT_PRIORITY_MIN_HAVE_NUM = 3;

	/// <summary>
	/// ガチャにおけるダイアログ等で停止する際に使用するステージの状態停止フラグの名前
	/// </summary>
	const string STAGE_STATE_FLAG_NAME = "GACHA";

	/// <summary>
	/// 保存する際のサーバント出現数のキー
	/// </summary>
	const string GACHA_FORCE_SERVANT_GET_NUM_SAVE_KEY = "GACHA_FORCE_SERVANT_GET_NUM_SAVE_KEY";

	/// <summary>
	/// Lazily creates a bare GameObject holding a GachaManager when no instance has registered
	/// itself in Awake yet.
	/// </summary>
	private static GachaManager _instance;
	public static GachaManager Instance {
		get {
			if(_instance == null) {
				GameObject obj = new GameObject ("GachaManager");
				_instance = obj.AddComponent<GachaManager>();
			}
			return _instance;
		}
	}
	/// <summary>
	/// Stays false until the first OnSystemDisableDataUpdate notification, so GetAvailableGachaList
	/// returns an empty list before then.
	/// </summary>
	private bool isGachaAvailable;

	void Awake () {
		// Only the first instance to wake becomes _instance, but every instance registers both
		// notification handlers below.
		if( _instance == null) {
			_instance = this;
		}

		NotificationManager.Instance.Regist("OnSystemDisableDataUpdate", OnSystemDisableDataUpdate);
		NotificationManager.Instance.Regist("OnGlobalMenuPanelShow", OnGlobalMenuPanelShow);
	}

	void Start () {
		menuPanelComponent = menuPanelObj.GetComponent<ScrollMenuPanel>();
		menuPanelObj.SetActive(false);
	}

	/// <summary>
	/// OnSystemDisableDataUpdateの通知受信
	/// </summary>
	/// <param name="hash">Hash.</param>
	private void OnSystemDisableDataUpdate(Hashtable hash) {
		// Reset to true before scanning so that removing a disable entry from the list re-enables
		// gachas on the next update.
		isGachaAvailable = true;

		List<SystemDisableMaster> listSystemDisableMaster = StageManager.Instance.GetSystemDisableDataList();
		for(int i=0;i<listSystemDisableMaster.Count;i++) {
			SystemDisableMaster systemDisableMaster = listSystemDisableMaster[i];
			// Any entry with category "menu" and type "GACHA" disables gachas; duplicate entries
			// have the same effect as one.
			if(systemDisableMaster.category=="menu" && systemDisableMaster.type==STAGE_STATE_FLAG_NAME) {
				isGachaAvailable = false;
			}
		}
	}
	public bool IsGachaAvailable() {
		return isGachaAvailable;
	}

	/// <summary>
	/// OnGlobalMenuPanelShowの通知受信
	/// </summary>
	/// <param name="hash">Hash.</param>
	private void OnGlobalMenuPanelShow(Hashtable hash) {
		// The key check comes before the cast, so notifications without a PANEL_NAME are ignored
		// instead of failing.
		if(hash.ContainsKey("PANEL_NAME") && (string)hash["PANEL_NAME"]==STAGE_STATE_FLAG_NAME) {
			UpdateMenuPanel();
		}
	}

	/// <summary>
	/// メニューパネルの再構築
	/// </summary>
	private void UpdateMenuPanel() {
		if(!menuPanelComponent.isInitialized) {
			menuPanelComponent.isInitialized = true;
		}
		// Clearing first keeps repeated rebuilds from stacking duplicate entries.
		menuPanelComponent.DeleteAllMenuItemObjs();

		List<GachaMaster> availableGachaList = GetAvailableGachaList();
		if(availableGachaList.Count>0) {
			menuPanelComponent.CreateMenuItems(availableGachaList.Count);
			int i=0;
			// Pairs each created menu item with availableGachaList[i] by position, so it relies on
			// the panel returning exactly the items just created, in order.
			foreach(GameObject menuObj in menuPanelComponent.GetMenuItemObjList()) {
				GachaMenuContainer container = menuObj.GetComponent<GachaMenuContainer>();
				container.SetData(availableGachaList[i], GachaMenuMasterManager.Instance.GetListFromGachaId(availableGachaList[i].gacha_id));
				container.buttonClickCallback = new System.Action<GachaMenuMaster>(OnGachaButtonClick);
				i++;
			}
		}

		// The trade-center entry is appended after the gacha items and is added even when no gacha
		// is available.
		GameObject tradeCenterEnterObj = menuPanelComponent.CreateAndGetMenuItemFromPrefab(tradeCenterEnterMenuPrefab);
		TradeCenterEnterMenuContainer tradeCenterEnterContainer = tradeCenterEnterObj.GetComponent<TradeCenterEnterMenuContainer>();
		tradeCenterEnterContainer.buttonClickCallback = new System.Action(OnTradeCenterEnterButtonClick);
	}

	/// <summary>
	/// ガチャメニューButtonタップ時
	/// </summary>
	/// <param name="gachaMenuMaster">Gacha menu master.</param>
	private void OnGachaButtonClick(GachaMenuMaster gachaMenuMaster) {
		// If the player cannot afford the price, no dialog is shown at all.
		if(GameMoney.IsHave(gachaMenuMaster.price, GameMoney.TYPE.IAP_ITEM)) {
			MenuDialog menuDialog = MenuDialog.CreateInstance();
			menuDialog.SetData(string.Empty, StringMasterManager.Instance.Get("DIALOG_GACHA_CONFIRM_BODY"), new List<string>(){StringMasterManager.Instance.Get("UI_BUTTON_CANCEL"),StringMasterManager.Instance.Get("UI_BUTTON_OK")}, false);
			menuDialog.Show((int buttonIndex)=> {
				// The buttons are passed as Cancel then OK, and only index 2 continues with the
				// purchase.
				if(buttonIndex==2) {
					// Checked again because the balance can change while the dialog is open.
					if(GameMoney.IsHave(gachaMenuMaster.price, GameMoney.TYPE.IAP_ITEM)) {
						// The stage is paused here and resumed only in the animation callback,
						// after the menu has been rebuilt.
						StopStageState();
						GameMoney.SetIsSendGodBallChangedToObserver(false);

						// Items are granted before the price is taken; both happen in the same
						// synchronous block, ahead of the coroutine starting.
						List<GachaResultData> resultDataList = ExecGacha(gachaMenuMaster);
						GameMoney.Use(gachaMenuMaster.price, GameMoney.TYPE.IAP_ITEM);

						AdManager.Instance.HideBanner();
						StartCoroutine(ExecGachaAnimation(resultDataList, ()=> {
							UpdateMenuPanel();
							ResumeStageState();
							AdManager.Instance.ShowBanner();
						}));

						//ガチャ系の系統イベント
						AnalyticsManager.Instance.SendEvent("GachaExec", "gacha_id", "id"+gachaMenuMaster.gacha_id, "gacha_count", gachaMenuMaster.gacha_count, AnalyticsManager.SEND_TYPE.ALL);
						// Sends one GachaGet event per result, flagging those that were turned
						// into duplicate rewards.
						foreach(GachaResultData gachaResultData in resultDataList) {
							AnalyticsManager.Instance.SendEvent("GachaGet", "contents_type", gachaResultData.gachaContentsMaster.contents_type, "contents_id", "id"+gachaResultData.gachaContentsMaster.contents_id, "is_duplicate", gachaResultData.isChangeDuplicateReward, AnalyticsManager.SEND_TYPE.ALL);
						}
					}
				}
			});
		}
	}

	/// <summary>
	/// トレードセンター開始ボタンタップ時
	/// </summary>
	private void OnTradeCenterEnterButtonClick() {
		TradeCenterManager.Instance.ShowMenuPanel();
	}

	/// <summary>
	/// Gacha実行
	/// </summary>
	/// <returns> 結果データ取得.</returns>
	/// <param name="menu">Menu.</param>
	private List<GachaResultData> ExecGacha(GachaMenuMaster menu) {
		List<GachaResultData> resultDataList = new List<GachaResultData>();
		List<GachaContentsMaster> gachaContents = GachaContentsMasterManager.Instance.GetListFromGachaContentsId(menu.gacha_contents_id);
		string logs = string.Empty;
		int duplicatedBallReward = 0;
		// Each iteration draws on its own, so an item granted by an earlier pull counts as owned
		// in later duplicate checks within the same batch.
		for(int i=0;i<menu.gacha_count;i++) {
			GachaResultData gachaResultData = new GachaResultData();

			// Only the first guarantee_count pulls are guaranteed. With guarantee_count 1 and
			// gacha_count 10: i=0 gives 1>0, true; i=1 gives 0>0, false.
			bool  isGuarantee = 0<(menu.guarantee_count-i);
			GachaContentsMaster result = GetGachaResultContent(menu, gachaContents, isGuarantee);
			gachaResultData.gachaContentsMaster = result;
			switch(result.contents_type) {
			case "servant":
				logs+=StringMasterManager.Instance.Get(ServantMasterManager.Instance.Get(result.contents_id).name_key);
				logs+=new string('★',ServantMasterManager.Instance.Get(result.contents_id).rarity);
				// Ownership is checked before adding. A repeat is converted through the manager
				// into a GOD_BALL reward amount stored on the result.
				if(ServantManager.Instance.IsHaveServant(result.contents_id)) {
					gachaResultData.isChangeDuplicateReward = true;
					gachaResultData.duplicateRewardNum = ServantManager.Instance.AddServantAndReturnDuplicateRewardNum(result.contents_id);
					gachaResultData.duplicateRewardType = GameMoney.TYPE.GOD_BALL;
					// Holds only the latest duplicate reward and is used just for the log line.
					duplicatedBallReward = gachaResultData.duplicateRewardNum;
					logs+="(神玉に変換:"+duplicatedBallReward.ToString()+")";
				} else {
					ServantManager.Instance.AddServant(result.contents_id);
					logs+="(NEW!)";
				}
				break;
			case "artifact":
				logs+=StringMasterManager.Instance.Get(ArtifactMasterManager.Instance.Get(result.contents_id).name_key);
				logs+=new string('★',ArtifactMasterManager.Instance.Get(result.contents_id).rarity);
				if(ArtifactManager.Instance.IsHaveArtifact(result.contents_id)) {
					gachaResultData.isChangeDuplicateReward = true;
					gachaResultData.duplicateRewardNum = ArtifactManager.Instance.AddArtifactAndReturnDuplicateRewardNum(result.contents_id);
					gachaResultData.duplicateRewardType = GameMoney.TYPE.GOD_BALL;
					duplicatedBallReward = gachaResultData.duplicateRewardNum;
					logs+="(神玉に変換:"+duplicatedBallReward.ToString()+")";
				} else {
					ArtifactManager.Instance.AddArtifact(result.contents_id);
					logs+="(NEW!)";
				}
				break;
			// An unknown type is still added to the results, with no duplicate reward set.
			default:
				Debug.LogError("gacha contents_type = "+result.contents_type+" is not defined!");
				break;
			}
			logs+="\n";
			resultDataList.Add(gachaResultData);
		}
		Debug.Log(logs);
		return resultDataList;
	}


	/// <summary>
	/// ガチャ結果取得
	/// </summary>
	/// <returns>The gacha result contents.</returns>
	/// <param name="menu">Menu.</param>
	/// <param name="contentsList">Contents list.</param>
	/// <param name="isGuarantee">If set to <c>true</c> is guarantee.</param>
	private GachaContentsMaster GetGachaResultContent(GachaMenuMaster menu, List<GachaContentsMaster> contentsList, bool isGuarantee) {
		List<GachaContentsMaster> ggcList = new List<GachaContentsMaster>();
		// A "rarity" guarantee keeps only contents whose rarity equals guarantee_arg; any other
		// guarantee_type uses the full list.
		if(isGuarantee) {
			switch(menu.guarantee_type) {
			case "rarity":
				ggcList = GetGachaContentListForceRarity(contentsList, menu.guarantee_arg);
				break;
			default:
				ggcList = contentsList;
				break;
			}
		} else {
			ggcList = contentsList;
		}

		// The forced-servant filter runs after the guarantee filter and narrows the guaranteed
		// list, so a rarity guarantee holds on the same draw. Each forced draw uses up one saved
		// count, even when the list has no servants and falls back to the whole guaranteed list.
		if(GetGachaForceServantNum() > 0) {
			ggcList = GetGachaContentListForceServant(ggcList);
			DecrementGachaForceServantNum();
		} else if(SERVANT_PRIORITY_MIN_HAVE_NUM > ServantManager.Instance.GetUserServantDataCount()) {
			ggcList = GetGachaContentListForceServant(ggcList);
		}

		// Weighted pick. With weights 70, 25 and 5 the total is 100 and random falls in 0..99. For
		// random 80 the running sum goes 70 (not above 80), then 95, so the second entry wins.
		int totalWeight = 0;
		foreach(GachaContentsMaster result in ggcList) {
			totalWeight += result.weight;
		}
		int random = Random.Range(0,totalWeight);
		
		totalWeight = 0;
		foreach(GachaContentsMaster result in ggcList) {
			totalWeight += result.weight;
			if(random<totalWeight) {
				// While the collection is small, an owned pick is redrawn. The list is narrowed to
				// the same rarity, minus owned items, and this method recurses. The recursive call
				// passes through both filters again, so a saved force count above zero is consumed
				// once more.
				if(IsForceExceptDuplicate(result)) {
					List<GachaContentsMaster> newGgcList = GetGachaContentListForceRarity(ggcList, GetContentRarity(result));
					newGgcList = GetGachaContentListExceptDuplicate(newGgcList);
					// If every item of that rarity is already owned, the duplicate is kept.
					if(newGgcList.Count<1) {
						Debug.Log("can't except duplicate at rarity:"+GetContentRarity(result));
						return result;
					} else {
						return GetGachaResultContent(menu, newGgcList, isGuarantee);
					}
				} else {
					return result;
				}
			}
		}
		// Reached when the weights sum to zero, for example when the rarity filter left an empty
		// list. The fallback then takes the first entry of the filtered list, or of the unfiltered
		// input if the filtered one is empty.
		if(ggcList.Count>0) {
			return ggcList[0];
		} else {
			return contentsList[0];
		}
	}

	/// <summary>
	/// 指定したレアリティのみのコンテンツリストを取得
	/// </summary>
	/// <returns>The gacha content list force rarity.</returns>
	/// <param name="contentsList">Contents list.</param>
	/// <param name="forceRarity">Force rarity.</param>
	private List<GachaContentsMaster> GetGachaContentListForceRarity(List<GachaContentsMaster> contentsList, int forceRarity) {
		// Can return an empty list when no content has the requested rarity.
		List<GachaContentsMaster> newGgcList = new List<GachaContentsMaster>();
		foreach(GachaContentsMaster result in contentsList) {
			if(GetContentRarity(result)==forceRarity) {
				newGgcList.Add(result);
			}
		}
		return newGgcList;
	}

	/// <summary>
	/// サーバントのみのコンテンツリストを取得
	/// </summary>
	/// <returns>The gacha content list force servant.</returns>
	/// <param name="contentsList">Contents list.</param>
	private List<GachaContentsMaster> GetGachaContentListForceServant(List<GachaContentsMaster> contentsList) {
		// Falls back to the input list when it has no servants, so this filter never empties a
		// non-empty list.
		List<GachaContentsMaster> newGgcList = new List<GachaContentsMaster>();
		foreach(GachaContentsMaster result in contentsList) {
			if(result.contents_type=="servant")
			{
				newGgcList.Add(result);
			}
		}
		if(newGgcList.Count>0) {
			return newGgcList;
		} else {
			return contentsList;
		}
	}

	/// <summary>
	/// 重複が出ないコンテンツリストを取得
	/// </summary>
	/// <returns>The gacha content list except duplicate.</returns>
	/// <param name="contentsList">Contents list.</param>
	private List<GachaContentsMaster> GetGachaContentListExceptDuplicate(List<GachaContentsMaster> contentsList) {
		// Keeps only unowned servants and artifacts; entries of any other contents_type are
		// dropped.
		List<GachaContentsMaster> newGgcList = new List<GachaContentsMaster>();
		foreach(GachaContentsMaster result in contentsList) {
			switch(result.contents_type) {
			case "servant":
				if(!ServantManager.Instance.IsHaveServant(result.contents_id)) {
					newGgcList.Add(result);
				}
				break;
			case "artifact":
				if(!ArtifactManager.Instance.IsHaveArtifact(result.contents_id)) {
					newGgcList.Add(result);
				}
				break;
			}
		}
		return newGgcList;
	}

	/// <summary>
	/// コンテンツのレアリティを取得
	/// </summary>
	/// <returns>The content rarity.</returns>
	/// <param name="content">Content.</param>
	private int GetContentRarity(GachaContentsMaster content) {
		// Unknown content types report rarity 0.
		switch(content.contents_type) {
		case "servant":
			return ServantMasterManager.Instance.Get(content.contents_id).rarity;
		case "artifact":
			return ArtifactMasterManager.Instance.Get(content.contents_id).rarity;
		}
		return 0;
	}

	/// <summary>
	/// リザルトが重複判定な場合の強制のフラグを取得
	/// </summary>
	/// <returns><c>true</c>, if force except duplicate was ised, <c>false</c> otherwise.</returns>
	/// <param name="result">Result.</param>
	private bool IsForceExceptDuplicate(GachaContentsMaster result) {
		// A servant needs a redraw only if it is owned while the player holds fewer than 4
		// servants. Owning 3 including this one means a redraw; owning 4 keeps the duplicate.
		// Artifacts use a threshold of 2.
		switch(result.contents_type) {
		case "servant":
			if(SERVANT_ALLOW_DUPILICATE_HAVE_NUM<=ServantManager.Instance.GetUserServantDataCount()) {
				return false;
			}
			return ServantManager.Instance.IsHaveServant(result.contents_id);
		case "artifact":
			if(ARTIFACT_ALLOW_DUPILICATE_HAVE_NUM<=ArtifactManager.Instance.GetUserArtifactDataCount()) {
				return false;
			}
			return ArtifactManager.Instance.IsHaveArtifact(result.contents_id);
		}
		// Unknown types return true, so the caller filters them for rarity 0 and unowned items.
		return true;
	}

	/// <summary>
	/// 利用可能な（条件に満たしている）ガチャ一覧を取得
	/// </summary>
	/// <returns>The available gacha list.</returns>
	public List<GachaMaster> GetAvailableGachaList() {
		List<GachaMaster> availableGachaList = new List<GachaMaster>();
		if(!isGachaAvailable) {
			return availableGachaList;
		}

		// Returns a new list, so callers can modify it without touching the master manager's list.
		foreach(GachaMaster gachaMaster in GachaMasterManager.Instance.GetAvailableList()) {
			availableGachaList.Add(gachaMaster);

		}
		return availableGachaList;
	}

	/// <summary>
	/// ガチャ演出の実行
	/// </summary>
	/// <returns>The gacha animation.</returns>
	/// <param name="resultDataList">結果データリスト</param>
	/// <param name="callback">End callback.</param>
	IEnumerator ExecGachaAnimation(List<GachaResultData> resultDataList, System.Action callback) {
		// The result canvas is created before the animation starts and is handed the results only
		// after the animation ends.
		GameObject gachaResultCanvas = GameObject.Instantiate(gachaResultCanvasPrefab);
		GameObject gachaAnimationObj = GameObject.Instantiate(gachaAnimaitonObjPrefab);
		Animation anim = gachaAnimationObj.GetComponent<Animation>();
		// Polls once per frame until anim.IsAnimationEnd() reports true.
		while(!anim.IsAnimationEnd()) {
			yield return null;
		}
		gachaResultCanvas.GetComponent<GachaResultCanvas>().Show(resultDataList, callback);
	}

	/// <summary>
	/// ガチャによって強制的に出現させるサーバント出現カウント取得
	/// </summary>
	/// <returns>The gacha force servant get num.</returns>
	private int GetGachaForceServantNum() {
		// Persisted forced-servant counter, defaulting to 0. Each draw that runs while it is above
		// zero decrements it.
		return SaveWrapper.GetInt(GACHA_FORCE_SERVANT_GET_NUM_SAVE_KEY, 0);
	}
	/// <summary>
	/// ガチャによって強制的に出現させるサーバント出現カウント加算
	/// </summary>
	public void IncrementGachaForceServantNum() {
		// Public entry point for other code to grant one more forced-servant draw.
		SaveWrapper.IncrementInt(GACHA_FORCE_SERVANT_GET_NUM_SAVE_KEY);
	}
	/// <summary>
	/// ガチャによって強制的に出現させるサーバント出現カウント減算
	/// </summary>
	private void DecrementGachaForceServantNum() {
		SaveWrapper.DecrementInt(GACHA_FORCE_SERVANT_GET_NUM_SAVE_KEY);
	}

	/// <summary>
	/// ガチャ演出中のステージ状態停止
	/// </summary>
	private void StopStageState() {
		// The pause and all three disable flags use the "GACHA" name, which ResumeStageState must
		// clear with the same name.
		StageTimer.Instance.Pause(STAGE_STATE_FLAG_NAME);
		StageStateManager.Instance.SetDisableFlag(StageStateManager.TYPE.STAGE_UI_TAP, STAGE_STATE_FLAG_NAME);
		StageStateManager.Instance.SetDisableFlag(StageStateManager.TYPE.STAGE_OBJ_TAP, STAGE_STATE_FLAG_NAME);
		StageStateManager.Instance.SetDisableFlag(StageStateManager.TYPE.GLOBAL_MENU_TAP, STAGE_STATE_FLAG_NAME);
	}
	/// <summary>
	/// ガチャ演出中のステージ状態再開
	/// </summary>
	private void ResumeStageState() {
		StageTimer.Instance.Resume(STAGE_STATE_FLAG_NAME);
		StageStateManager.Instance.ClearDisableFlag(StageStateManager.TYPE.STAGE_OBJ_TAP, STAGE_STATE_FLAG_NAME);
		StageStateManager.Instance.ClearDisableFlag(StageStateManager.TYPE.STAGE_UI_TAP, STAGE_STATE_FLAG_NAME);
		StageStateManager.Instance.ClearDisableFlag(StageStateManager.TYPE.GLOBAL_MENU_TAP, STAGE_STATE_FLAG_NAME);
	}
}
