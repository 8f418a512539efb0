/*
 * Builds and refreshes the player-upgrade menu: one attack row, one row per shown skill slot, and
 * a final prestage row, each bound to its own click handler. UpdateMenuPanel fills the row data,
 * then UpdateLvUpButtonStatus sets which buttons are usable from the current coin total, and the
 * money-changed notification re-runs that check while the panel is showing. Level-up handlers
 * check the price, spend coins, play an effect and rebuild the panel. The prestage part opens a
 * reward dialog and, once confirmed, plays a 5-second animation before granting the reward and
 * resetting stage, coins, levels and skills. A per-dungeon saved date enforces the prestage
 * cooldown.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Numerics;

/// <summary>
/// Works as a scene singleton: Awake claims the static instance if it is empty, and other code
/// reaches it through Instance.
/// </summary>
public class PlayerStatusManager : MonoBehaviour {
	/// <summary>
	/// The numeric values are cast to int elsewhere; the menu shows only attack, while money and
	/// critical are skipped when rows are built.
	/// </summary>
	public enum PLAYER_STATUS_TYPE : int {
		attack = 0,
		money = 1,
		critical = 2
	}

	/// <summary>
	/// Prefix for the saved last-prestage date; the dungeon id is appended so each dungeon keeps
	/// its own cooldown, e.g. dungeon 3 uses this text followed by "3".
	/// </summary>
	private const string LAST_PRESTAGE_DATE_SAVE_KEY = "LAST_PRESTAGE_DATE_SAVE_KEY";
	private const int PLAYER_STATUS_MENU_ID = 0;
	/// <summary>
	/// One shared flag name, so the timer pause and both tap-disable flags set in ExecPrestage are
	/// tied to the prestage animation.
	/// </summary>
	private const string STAGE_STATE_FLAG_NAME_PRESTAGE_ANIMATION = "PRESTAGE_ANIMATION";
	/// <summary>
	/// Persisted so the skill-open dialog in UpdateMenuButtonMark fires at most once across
	/// sessions.
	/// </summary>
	private const string SKILL_OPEN_STATE_SAVE_KEY = "SKILL_OPEN_STATE_SAVE_KEY";

	private static PlayerStatusManager _instance;
	/// <summary>
	/// When no instance exists yet, this creates a new GameObject carrying a fresh component, so
	/// the getter never returns null.
	/// </summary>
	public static PlayerStatusManager Instance {
		get {
			if (_instance == null) {
				_instance = new GameObject("PlayerStatusManager").AddComponent<PlayerStatusManager>();
			}
			return _instance;
		}
	}

	public GameObject menuPanelObj;
	private ScrollMenuPanel menuPanelComponent;
	public GameObject buttonMarkImageObj;
	public GameObject lvUpEffectPrefab;

	public GameObject limitBreakEffectPrefab;

	public Sprite lvUpButtonSpite;
	public Sprite limitBreakButtonSpite;
	/// <summary>
	/// Cached once in Start and used by the prestage row and its button state; ShowPrestageDialog
	/// and IsCanPrestage ask DungeonManager again each time.
	/// </summary>
	private int currentDungeonPrestageAvailableStage;
	private Color ICON_ENABLE_COLOR = Color.white;
	private Color ICON_DISABLE_COLOR = Color.gray;
	private GameObject lvUpEffectObj;
	/// <summary>
	/// Loaded in Awake and set to true in UpdateMenuButtonMark the first time a new skill becomes
	/// affordable.
	/// </summary>
	private bool isSkillOpen = false;

	#region AWAKE

	/// <summary>
	/// Setting the singleton only when it is empty keeps the first registered instance if a second
	/// component wakes later.
	/// </summary>
	void Awake () {
		if (_instance == null) {
			_instance = this;
		}

		//はじめて起動時はこのデータを作成する
		if (GlobalSaveDataManager.Instance.GetPlayerLv(PlayerStatusManager.PLAYER_STATUS_TYPE.attack) == 0) {
			// A stored attack level of 0 is the sign that no level data exists yet, so all levels
			// are set to their starting values.
			GlobalSaveDataManager.Instance.ResetAllPlayerLv();
		}

		// These handlers keep the menu in sync: the panel-show event rebuilds the rows, and the
		// money event refreshes the mark and the buttons.
		NotificationManager.Instance.Regist("OnGlobalMenuPanelShow", OnGlobalMenuPanelShow);
		NotificationManager.Instance.Regist("OnGameMoneyChanged", OnGameMoneyChanged);

		menuPanelComponent = menuPanelObj.GetComponent<ScrollMenuPanel>();
		// A missing key reads as false here, so the skill-open dialog can still trigger.
		isSkillOpen = SaveWrapper.GetBool(SKILL_OPEN_STATE_SAVE_KEY);
	}

	/// <summary>
	/// Runs after every Awake, so the panel component and the save data are ready before the mark
	/// is computed and the panel is hidden.
	/// </summary>
	void Start() {
		menuPanelObj.SetActive(false);
		UpdateMenuButtonMark();
		currentDungeonPrestageAvailableStage = DungeonManager.Instance.GetPrestageAvailableStage();
	}

	#endregion

	#region MENU UI CONTROL

	/// <summary>
	/// Rebuilds every row in a fixed order: status rows, then skill rows, then the prestage row. It
	/// ends with UpdateLvUpButtonStatus, which sets the final interactable and badge state.
	/// </summary>
	private void UpdateMenuPanel() {
		if (!this.menuPanelComponent.isInitialized) {
			this.menuPanelComponent.isInitialized = true;
		}

		List<SkillData> showSkillDataList = this.GetShowSkillDataList ();

		// Three enum names plus the skill count, then +1 for prestage and -1 each for the skipped
		// money and critical rows; with 4 skills that is 3+4+1-1-1 = 6 rows.
		int needMenuItemNum = System.Enum.GetNames(typeof(PLAYER_STATUS_TYPE)).Length + showSkillDataList.Count;
		needMenuItemNum += 1; //プレステージ分
		needMenuItemNum -= 1; //コイン分
		needMenuItemNum -= 1; //クリティカル分

		int currentMenuItemObjNum = this.menuPanelComponent.GetMenuItemObjCount();
		int createNum = needMenuItemNum - currentMenuItemObjNum;
		// Rows are only ever added, never removed, so the panel keeps any surplus rows from an
		// earlier, larger build.
		if (createNum > 0 ) {
			this.menuPanelComponent.CreateMenuItems(createNum);
		}

        List<MenuItemContainer> menuItemContainerComponentList = this.GetMenuItemContainerComponentList(this.menuPanelComponent.GetMenuItemObjList());

		// A single running index hands out rows in order, so every block below must advance it
		// exactly once per row it fills.
		int currentMenuItemObjIndex = 0;
        bool isDefaultDungeon = DungeonManager.Instance.IsCurrentDungeonDefault();
        // GetValues returns the enum in declared order, so attack is written into row 0.
        foreach (PLAYER_STATUS_TYPE type in System.Enum.GetValues(typeof(PLAYER_STATUS_TYPE))) {
			if (type == PlayerStatusManager.PLAYER_STATUS_TYPE.critical) {
				continue;
			}
			if (type == PlayerStatusManager.PLAYER_STATUS_TYPE.money) {
				continue;
			}

			// This string is parsed back to the enum in OnPlayerStatusLvUpButtonClick, so it must
			// match an enum name exactly.
			menuItemContainerComponentList[currentMenuItemObjIndex].type = type.ToString();
			menuItemContainerComponentList[currentMenuItemObjIndex].id = 0;
			menuItemContainerComponentList[currentMenuItemObjIndex].mainButtonClickAction = OnPlayerStatusLvUpButtonClick;
			menuItemContainerComponentList[currentMenuItemObjIndex].lv = GlobalSaveDataManager.Instance.GetPlayerLv(type);
			menuItemContainerComponentList[currentMenuItemObjIndex].iconImage.color = this.ICON_ENABLE_COLOR;

			switch (type) {
				case PLAYER_STATUS_TYPE.attack:
					menuItemContainerComponentList[currentMenuItemObjIndex].titleText.text = StringMasterManager.Instance.Get("PLAYER_STATUS_ATTACK_NAME");

					menuItemContainerComponentList[currentMenuItemObjIndex].descriptionText.text = StringMasterManager.Instance.Get(isDefaultDungeon ? "PLAYER_STATUS_ATTACK_DESC" : "PLAYER_STATUS_ATTACK_DESC_EVENT", NumStringConverter.NumConvertToDispString(this.GetCurrentPlayerStatusNum(type)));
					menuItemContainerComponentList[currentMenuItemObjIndex].iconImage.sprite = Resources.Load<Sprite>("Sprite/player_status_icon/attack");
					break;
				case PLAYER_STATUS_TYPE.money:
					menuItemContainerComponentList[currentMenuItemObjIndex].titleText.text = StringMasterManager.Instance.Get("PLAYER_STATUS_MONEY_NAME");
					menuItemContainerComponentList[currentMenuItemObjIndex].descriptionText.text = StringMasterManager.Instance.Get(isDefaultDungeon ? "PLAYER_STATUS_MONEY_DESC" : "PLAYER_STATUS_MONEY_DESC_EVENT", NumStringConverter.NumConvertToDispString(this.GetCurrentPlayerStatusNum(type)));
					menuItemContainerComponentList[currentMenuItemObjIndex].iconImage.sprite = Resources.Load<Sprite>("Sprite/player_status_icon/money");
					break;
				case PLAYER_STATUS_TYPE.critical:
					menuItemContainerComponentList[currentMenuItemObjIndex].titleText.text = StringMasterManager.Instance.Get("PLAYER_STATUS_CRITICAL_NAME");

					menuItemContainerComponentList[currentMenuItemObjIndex].descriptionText.text = StringMasterManager.Instance.Get("PLAYER_STATUS_CRITICAL_DESC", this.GetCurrentPlayerStatusNum(type).ToString());
					menuItemContainerComponentList[currentMenuItemObjIndex].iconImage.sprite = Resources.Load<Sprite>("Sprite/player_status_icon/critical");
					break;
			}

			// At max level the price is set to 0, and UpdateLvUpButtonStatus treats a price of 0
			// as not purchasable.
			if (this.IsPlayerStatusMaxLv(type)) {
				menuItemContainerComponentList[currentMenuItemObjIndex].lvText.text = StringMasterManager.Instance.Get("UI_STATUS_LV_NUM", StringMasterManager.Instance.Get("UI_MAX"));
				menuItemContainerComponentList[currentMenuItemObjIndex].buttonTitleText.text = StringMasterManager.Instance.Get("UI_STATUS_MAX_LV");
				menuItemContainerComponentList[currentMenuItemObjIndex].upNumText.text = string.Empty;
				menuItemContainerComponentList[currentMenuItemObjIndex].priceText.text = string.Empty;
				menuItemContainerComponentList[currentMenuItemObjIndex].price = 0;
				menuItemContainerComponentList[currentMenuItemObjIndex].coinImageObj.SetActive(false);
			}
			else {
				// The master row for the current level decides whether the next purchase is a
				// limit break; that choice only swaps the label and the button sprite.
				if (this.IsPlayerStatusLimitBreak(type)) {
					menuItemContainerComponentList[currentMenuItemObjIndex].buttonTitleText.text = StringMasterManager.Instance.Get("UI_STATUS_LIMIT_BREAK");
					menuItemContainerComponentList[currentMenuItemObjIndex].purchaseButton.image.sprite = this.limitBreakButtonSpite;
				}
				else {
					menuItemContainerComponentList[currentMenuItemObjIndex].buttonTitleText.text = StringMasterManager.Instance.Get("UI_STATUS_LV_UP");
					menuItemContainerComponentList[currentMenuItemObjIndex].purchaseButton.image.sprite = this.lvUpButtonSpite;
				}

				menuItemContainerComponentList[currentMenuItemObjIndex].lvText.text = StringMasterManager.Instance.Get("UI_STATUS_LV_NUM", menuItemContainerComponentList[currentMenuItemObjIndex].lv.ToString());
				menuItemContainerComponentList[currentMenuItemObjIndex].upNumText.text = GetPlayerStatusUpNumText(type);
				// The price is stored on the row as well as shown, because the button-status pass
				// compares money with menuItem.price.
				var lvUpPrice = this.GetPlayerStatusLvUpPrice(type);
				menuItemContainerComponentList[currentMenuItemObjIndex].priceText.text = NumStringConverter.NumConvertToDispString(lvUpPrice);
				menuItemContainerComponentList[currentMenuItemObjIndex].price = lvUpPrice;
				menuItemContainerComponentList[currentMenuItemObjIndex].coinImageObj.SetActive(true);
			}

			currentMenuItemObjIndex++;
		}

		// Skill rows follow the status rows. A saved level of 0 marks an empty slot that offers a
		// new skill, not a level-up.
		foreach (SkillData userSkillData in showSkillDataList) {
			menuItemContainerComponentList[currentMenuItemObjIndex].type = ("skill");
			menuItemContainerComponentList[currentMenuItemObjIndex].id = (userSkillData.saveData.skillFrameId);
			menuItemContainerComponentList[currentMenuItemObjIndex].lv = userSkillData.saveData.lv;
			if (userSkillData.saveData.lv == 0) {
				menuItemContainerComponentList[currentMenuItemObjIndex].iconImage.sprite = Resources.Load<Sprite>("Sprite/skill_icon/null");
				menuItemContainerComponentList[currentMenuItemObjIndex].titleText.text = StringMasterManager.Instance.Get("UI_MENU_SKILL_GET_TITLE");
				menuItemContainerComponentList[currentMenuItemObjIndex].descriptionText.text = StringMasterManager.Instance.Get("UI_SKILL_GET_DESC");
				// The slot id set above is later passed to AddNewSkill, so the new skill fills
				// this slot.
				menuItemContainerComponentList[currentMenuItemObjIndex].mainButtonClickAction = OnNewSkillGetButtonClick;
				menuItemContainerComponentList[currentMenuItemObjIndex].buttonTitleText.text = StringMasterManager.Instance.Get("UI_STATUS_GET_SKILL");
				menuItemContainerComponentList[currentMenuItemObjIndex].lvText.text = string.Empty;
				menuItemContainerComponentList[currentMenuItemObjIndex].upNumText.text = string.Empty;
				var price = SkillManager.Instance.GetAddNewSkillCost();
				menuItemContainerComponentList[currentMenuItemObjIndex].priceText.text = NumStringConverter.NumConvertToDispString(price);
				menuItemContainerComponentList[currentMenuItemObjIndex].price = price;
				menuItemContainerComponentList[currentMenuItemObjIndex].coinImageObj.SetActive(true);
			}
			else {
				// The description is built from the effect text and the charge time, each followed
				// by a newline.
				menuItemContainerComponentList[currentMenuItemObjIndex].titleText.text = StringMasterManager.Instance.Get(userSkillData.masterData.name_key);
				menuItemContainerComponentList[currentMenuItemObjIndex].iconImage.sprite = Resources.Load<Sprite>("Sprite/skill_icon/" + userSkillData.masterData.icon_sprite);
				menuItemContainerComponentList[currentMenuItemObjIndex].descriptionText.text = userSkillData.effectData.description;
				menuItemContainerComponentList[currentMenuItemObjIndex].descriptionText.text += ("\n");
				menuItemContainerComponentList[currentMenuItemObjIndex].descriptionText.text += StringMasterManager.Instance.Get("UI_SKILL_CHARGE_TIME", DispTimeString.GetTimeDispStringFromSec(userSkillData.masterData.charge_sec));
				menuItemContainerComponentList[currentMenuItemObjIndex].descriptionText.text += ("\n");
				menuItemContainerComponentList[currentMenuItemObjIndex].lvText.text = StringMasterManager.Instance.Get("UI_STATUS_LV_NUM", menuItemContainerComponentList[currentMenuItemObjIndex].lv.ToString());
				// A maxed skill gets price 0 and a disabled button. No click action is assigned
				// here, so the row keeps whatever action it had.
				if (SkillManager.Instance.IsSkillMaxLv(userSkillData) ) {
					menuItemContainerComponentList[currentMenuItemObjIndex].lvText.text = StringMasterManager.Instance.Get("UI_STATUS_LV_NUM", StringMasterManager.Instance.Get("UI_MAX"));
					menuItemContainerComponentList[currentMenuItemObjIndex].buttonTitleText.text = StringMasterManager.Instance.Get("UI_STATUS_MAX_LV");
					menuItemContainerComponentList[currentMenuItemObjIndex].upNumText.text = string.Empty;
					menuItemContainerComponentList[currentMenuItemObjIndex].priceText.text = string.Empty;
					menuItemContainerComponentList[currentMenuItemObjIndex].price = 0;
					menuItemContainerComponentList[currentMenuItemObjIndex].coinImageObj.SetActive(false);
					menuItemContainerComponentList[currentMenuItemObjIndex].purchaseButton.interactable = false;
				}
				else {
					menuItemContainerComponentList[currentMenuItemObjIndex].mainButtonClickAction = OnSkillLvUpButtonClick;
					menuItemContainerComponentList[currentMenuItemObjIndex].buttonTitleText.text = StringMasterManager.Instance.Get("UI_STATUS_LV_UP");
					menuItemContainerComponentList[currentMenuItemObjIndex].upNumText.text = userSkillData.effectData.up_num_text;
					// The level-up cost depends on the skill number and its current level, so it
					// changes after every purchase.
					var price = SkillManager.Instance.GetLvUpCost(userSkillData.saveData.skillNo, userSkillData.saveData.lv);
					menuItemContainerComponentList[currentMenuItemObjIndex].priceText.text = NumStringConverter.NumConvertToDispString(price);
					menuItemContainerComponentList[currentMenuItemObjIndex].price = price;
					menuItemContainerComponentList[currentMenuItemObjIndex].coinImageObj.SetActive(true);
				}
			}
			
			currentMenuItemObjIndex++;
		}

		//最後にプレステージボタン
		menuItemContainerComponentList[currentMenuItemObjIndex].type = "prestage";
		// The prestage row always comes last, and its index is the one left after the status and
		// skill loops.
		menuItemContainerComponentList[currentMenuItemObjIndex].id = 0;
		menuItemContainerComponentList[currentMenuItemObjIndex].mainButtonClickAction = OnPrestageButtonClick;
		menuItemContainerComponentList[currentMenuItemObjIndex].titleText.text = StringMasterManager.Instance.Get("PLAYER_STATUS_PRESTAGE_NAME");

		if (DungeonManager.Instance.IsCurrentDungeonDefault()) {
			menuItemContainerComponentList[currentMenuItemObjIndex].descriptionText.text = StringMasterManager.Instance.Get("PLAYER_STATUS_PRESTAGE_DESC");
		}
		else {
			menuItemContainerComponentList[currentMenuItemObjIndex].descriptionText.text = StringMasterManager.Instance.Get("PLAYER_STATUS_PRESTAGE_DESC_EVENT",DungeonManager.Instance.GetEnemyName());
		}

		menuItemContainerComponentList[currentMenuItemObjIndex].lvText.text = string.Empty;
		menuItemContainerComponentList[currentMenuItemObjIndex].upNumText.text = string.Empty;
		menuItemContainerComponentList[currentMenuItemObjIndex].priceText.text = string.Empty;
		menuItemContainerComponentList[currentMenuItemObjIndex].price = 0;
		// Until the stage is reached, the button text shows the stage number needed, taken from
		// the value cached in Start.
		menuItemContainerComponentList[currentMenuItemObjIndex].buttonTitleText.text = StringMasterManager.Instance.Get("UI_PRESTAGE_ABAILABLE_STAGE", currentDungeonPrestageAvailableStage.ToString(), DungeonManager.Instance.GetEnemyName());
		// Starts disabled on purpose: UpdateLvUpButtonStatus only checks prestage rows whose
		// button is not interactable, and enables them once the stage is reached.
		menuItemContainerComponentList[currentMenuItemObjIndex].purchaseButton.interactable = false;
		menuItemContainerComponentList[currentMenuItemObjIndex].newObj.SetActive(false);
		menuItemContainerComponentList[currentMenuItemObjIndex].iconImage.sprite = Resources.Load<Sprite>("Sprite/player_status_icon/prestage");
		menuItemContainerComponentList[currentMenuItemObjIndex].coinImageObj.SetActive(false);
		currentMenuItemObjIndex++;

		//ボタンの状態更新
		this.UpdateLvUpButtonStatus();
	}

	/// <summary>
	/// Sets each row's interactable state, the new-item badge and its visibility from the current
	/// coin total. UpdateMenuPanel calls it after a rebuild, and the money event calls it while the
	/// panel is showing.
	/// </summary>
	private void UpdateLvUpButtonStatus() {
		BigInteger gameMoney = GameMoney.Get(GameMoney.TYPE.MONEY);
		foreach (MenuItemContainer menuItem in this.GetMenuItemContainerComponentList(this.menuPanelComponent.GetMenuItemObjList())) {
			switch (menuItem.type) {
				case "video":
					//動画見る系のボタンはなにもしない
					continue;
				case "prestage":
					// An already enabled prestage button is left alone, so this block only runs
					// until the stage requirement is first met after a rebuild.
					if (menuItem.purchaseButton.interactable == false) {
						if (GlobalSaveDataManager.Instance.GetCurrentStage() >= currentDungeonPrestageAvailableStage) {
							if (!menuItem.gameObject.activeSelf) {
								menuItem.gameObject.SetActive(true);
							}
							menuItem.buttonTitleText.text = StringMasterManager.Instance.Get("UI_BUTTON_CONFIRM");
							menuItem.purchaseButton.interactable = true;
							// The new badge is only shown to players who have never prestaged.
							if (GlobalSaveDataManager.Instance.GetPrestageCount() == 0) {
								menuItem.newObj.SetActive(true);
							}
						}
						else {
							// A player who has never prestaged does not see the prestage row until
							// the stage is reached; after any prestage the row stays visible.
							if (GlobalSaveDataManager.Instance.GetPrestageCount() == 0 ) {
								if (menuItem.gameObject.activeSelf) {
									menuItem.gameObject.SetActive(false);
								}
							}
						}
					}
					continue;
				default:
					break;
			}

			// A price of 0 marks max level or a free row, so such buttons stay disabled, e.g.
			// price 100 and money 150 gives true, price 0 gives false.
			bool isInteractable = menuItem.price != 0 && gameMoney >= menuItem.price;
			menuItem.purchaseButton.interactable = isInteractable;
			// A skill slot starts at level 0 and a status at level 1, so the badge marks a row
			// that is still at its starting level and is now affordable.
			var defaultLv = (menuItem.type == "skill" ? 0 : 1);
			bool isShow = menuItem.lv == defaultLv;
			menuItem.newObj.SetActive( isInteractable && isShow );
			if (! menuItem.gameObject.activeSelf) {
				menuItem.gameObject.SetActive(true);
			}
		}
	}
	
	/// <summary>
	/// Index i of the result matches row object i, so positions line up with the order
	/// UpdateMenuPanel used.
	/// </summary>
	private List<MenuItemContainer> GetMenuItemContainerComponentList(List<GameObject> objList) {
		List<MenuItemContainer> menuItemContainerComponentList = new List<MenuItemContainer>();
		foreach (GameObject menuItemObj in objList) {
			menuItemContainerComponentList.Add(menuItemObj.GetComponent<MenuItemContainer>());
		}
		return menuItemContainerComponentList;
	}
	
	/// <summary>
	/// Shows the badge on the menu button when the attack upgrade, any new skill or any skill
	/// level-up is affordable. It does nothing while the player menu button is not available.
	/// </summary>
	public void UpdateMenuButtonMark() {
		if (! GlobalMenuManager.Instance.IsButtonAvailable(GlobalMenuManager.MENU_PANEL_INDEX.PLAYER)) {
			return;
		}

		bool isMarked = false;

		BigInteger gameMoney = GameMoney.Get(GameMoney.TYPE.MONEY);

		PLAYER_STATUS_TYPE type = PLAYER_STATUS_TYPE.attack;
		// A maxed attack never marks, even when its master price is affordable.
		if (gameMoney >= this.GetPlayerStatusLvUpPrice(type) && ! this.IsPlayerStatusMaxLv(type)) {
			isMarked = true;
		}

		// Skills are also scanned while isSkillOpen is false, even when attack already marked, so
		// the one-time skill-open dialog is not missed.
		if (isMarked == false || isSkillOpen == false) {
			var userSkillDataList = this.GetShowSkillDataList();

			for (int userSkillDataIndex = 0; userSkillDataIndex < userSkillDataList.Count; userSkillDataIndex++) {
				SkillData userSkillData = userSkillDataList[userSkillDataIndex];
				// An empty slot compares money with the new-skill cost. The first affordable one
				// shows the skill-open dialog once, saves the flag and ends the scan.
				if (userSkillData.saveData.lv == 0) {
					if (gameMoney >= SkillManager.Instance.GetAddNewSkillCost()) {
						isMarked = true;
						if (!isSkillOpen) {
							SpecialDialogManager.Instance.CheckAndDispDialog(SpecialDialogManager.TIMING_TYPE.SKILL_OPEN);
							SaveWrapper.SetBool(SKILL_OPEN_STATE_SAVE_KEY, true);
							isSkillOpen = true;
						}
						break;
					}
				} else {
					// Owned skills mark only below their master max level and when the next
					// level's cost is affordable.
					if (userSkillData.masterData.max_lv > userSkillData.saveData.lv && gameMoney >= SkillManager.Instance.GetLvUpCost(userSkillData.saveData.skillNo, userSkillData.saveData.lv)) {
						isMarked = true;
						break;
					}
				}
			}
		}

        // SetActive is only called when the state actually differs.
        if (this.buttonMarkImageObj.activeSelf != isMarked) {
            this.buttonMarkImageObj.SetActive(isMarked);
        }
	}

	/// <summary>
	/// Hides the badge with no affordability check; the next UpdateMenuButtonMark call may show it
	/// again.
	/// </summary>
	public void DisableMenuButtonMark() {
		this.buttonMarkImageObj.SetActive(false);
	}

	#endregion

	#region UI EVENT HANDLER

	private void OnGameMoneyChanged(Hashtable hash) {
		// A missing TYPE key defaults to RELIC, which the check below ignores, so only explicit
		// MONEY changes are handled.
		var type = hash.ContainsKey("TYPE") ? (GameMoney.TYPE)hash["TYPE"] : GameMoney.TYPE.RELIC;
		if (type != GameMoney.TYPE.MONEY) {
			return;
		}
		this.UpdateMenuButtonMark();

		// Buttons are refreshed only while the panel is showing, since a hidden panel is rebuilt
		// when it opens.
		if (this.menuPanelComponent.isShowing) {
			UpdateLvUpButtonStatus();
		}
	}

	/// <summary>
	/// Rebuilds only for the PLAYER panel; other panel names and events without PANEL_NAME are
	/// ignored.
	/// </summary>
	private void OnGlobalMenuPanelShow(Hashtable hash) {
		if (hash.ContainsKey("PANEL_NAME") && (string)hash["PANEL_NAME"] == "PLAYER") {
			this.UpdateMenuPanel();
		}
	}

	private void OnPlayerStatusLvUpButtonClick(MenuItemContainer menuItemContainer) {
		// Turns the row's type string, set from the enum's ToString, back into the enum; a type
		// that is not an enum name would throw here.
		var menuItemType = (PlayerStatusManager.PLAYER_STATUS_TYPE)System.Enum.Parse(typeof(PlayerStatusManager.PLAYER_STATUS_TYPE),menuItemContainer.type);
		// The price is read before the level is raised, so the player pays the cost of the current
		// level.
		BigInteger price = GetPlayerStatusLvUpPrice(menuItemType);
		if (GameMoney.IsHave(price)) {
			// Only one effect exists at a time: a previous effect is destroyed before a new one is
			// made.
			if (this.lvUpEffectObj != null) {
				GameObject.Destroy(this.lvUpEffectObj);
				this.lvUpEffectObj = null;
			}
			// The limit-break check also runs before AddPlayerLv, so the effect matches the
			// purchase being made, not the next one.
			if (IsPlayerStatusLimitBreak(menuItemType)) {
				this.lvUpEffectObj = GameObject.Instantiate(this.limitBreakEffectPrefab);
			}
			else {
				this.lvUpEffectObj = GameObject.Instantiate(this.lvUpEffectPrefab);
			}

			// The level is raised, derived stats are recomputed and only then are coins spent; the
			// panel rebuild afterwards shows the new level and price.
			GlobalSaveDataManager.Instance.AddPlayerLv(menuItemType);
			StatusManager.Instance.UpdateStatus();
			GameMoney.Use(price);
            AudioManager.Instance.PlaySe("money", 1f);
            this.lvUpEffectObj.transform.SetParent(menuItemContainer.iconImage.transform, false);
			this.UpdateMenuPanel();
		}
	}

	/// <summary>
	/// Finds the skill through the row's frame id and charges the cost of its current level before
	/// ExecLvUp raises it.
	/// </summary>
	private void OnSkillLvUpButtonClick(MenuItemContainer menuItemContainer) {
		var targetUserSkillData = SkillManager.Instance.GetSkillDataFromFrameId(menuItemContainer.id);
		var price = SkillManager.Instance.GetLvUpCost(targetUserSkillData.saveData.skillNo, targetUserSkillData.saveData.lv);
		if (GameMoney.IsHave(price)) {
			// Unlike the status handler, the level goes up before the coins are spent; both happen
			// only after IsHave passes.
			SkillManager.Instance.ExecLvUp(targetUserSkillData.saveData.skillFrameId);
			GameMoney.Use(price);
			if (this.lvUpEffectObj != null) {
				GameObject.Destroy(this.lvUpEffectObj);
				this.lvUpEffectObj = null;
			}

            AudioManager.Instance.PlaySe("money", 1f);
            this.lvUpEffectObj = GameObject.Instantiate(this.lvUpEffectPrefab);
			this.lvUpEffectObj.transform.SetParent(menuItemContainer.iconImage.transform, false);
			this.UpdateMenuPanel();
		}
	}

	/// <summary>
	/// Opens the skill picker with the candidates and the offered choices. The new-skill price is
	/// read once here, when the dialog opens.
	/// </summary>
	private void OnNewSkillGetButtonClick(MenuItemContainer menuItemContainer) {
		var price = SkillManager.Instance.GetAddNewSkillCost();
		var allSkillDataList = SkillManager.Instance.GetAllSkillRandomCandidateList();
		var needSkillDataList = SkillManager.Instance.GetSelectSkillDataList();

		var dialog = SkillSelectMenuDialog.CreateInstance();
		var reselectPrice = SkillManager.Instance.GetSkillReselectPrice();
		dialog.Show(
			allSkillDataList, 
			needSkillDataList, 
			reselectPrice, 
			(buttonIndex) => {
				// Button 0 rerolls: it is paid in IAP_ITEM currency, and after ReselectSkill the
				// handler calls itself, so a new dialog shows the new choices.
				if (buttonIndex == 0) {
					if (GameMoney.Use(reselectPrice, GameMoney.TYPE.IAP_ITEM)) {
						SkillManager.Instance.ReselectSkill();
						OnNewSkillGetButtonClick(menuItemContainer);
						AnalyticsManager.Instance.SendEvent(
							"SkillReselect", 
							"price", reselectPrice,
							"stage", GlobalSaveDataManager.Instance.GetCurrentStage(),
							AnalyticsManager.SEND_TYPE.ALL
						);

					}
				} else {
					if (GameMoney.IsHave(price)) {
						// Other buttons map to choices one lower, e.g. button 2 picks
						// needSkillDataList[1].
						int selectIndex = buttonIndex - 1;
						SkillManager.Instance.AddNewSkill(needSkillDataList[selectIndex].masterData.skill_id, menuItemContainer.id);
						GameMoney.Use(price);

						if (this.lvUpEffectObj != null) {
							GameObject.Destroy(this.lvUpEffectObj);
							this.lvUpEffectObj = null;
						}

	                    AudioManager.Instance.PlaySe("money", 1f);
	                    this.lvUpEffectObj = GameObject.Instantiate(this.lvUpEffectPrefab);
						this.lvUpEffectObj.transform.SetParent(menuItemContainer.iconImage.transform, false);
						this.UpdateMenuPanel();

						// Runs after the panel rebuild, so the row already shows the new skill
						// when this dialog check runs.
						SpecialDialogManager.Instance.CheckAndDispDialog(SpecialDialogManager.TIMING_TYPE.SKILL_GET);
					}
				}
			}
		);
	}

	/// <summary>
	/// Asks for confirmation first; only result index 2 resets the slot, charging the skill's
	/// current level-up cost.
	/// </summary>
	private void OnSkillResetButtonClick(MenuItemContainer menuItemContainer) {
		var targetUserSkillData = SkillManager.Instance.GetSkillDataFromFrameId(menuItemContainer.id);
		var price = SkillManager.Instance.GetLvUpCost(targetUserSkillData.saveData.skillNo, targetUserSkillData.saveData.lv);

		var dialog = MenuDialog.CreateInstance();
		dialog.SetDataOkCancelDialog(StringMasterManager.Instance.Get("DIALOG_SKILL_RESET_TITLE"), StringMasterManager.Instance.Get("DIALOG_SKILL_RESET_BODY"));
		dialog.Show((buttonIndex) => {
			if (buttonIndex == 2) {
				if (GameMoney.IsHave(price)) {
					SkillManager.Instance.ResetSkill(menuItemContainer.id);
					GameMoney.Use(price);

					this.UpdateMenuPanel();
				}   
			}
		});
	}

	/// <summary>
	/// All prestage logic, including the stage check, lives in ShowPrestageDialog.
	/// </summary>
	private void OnPrestageButtonClick(MenuItemContainer menuItemContainer) {
		this.ShowPrestageDialog();
	}

	#endregion

	#region GET MENU STATUS

	/// <summary>
	/// Reads the cost from the master row for the current level, so a level-N purchase costs row
	/// N's cost.
	/// </summary>
	private BigInteger GetPlayerStatusLvUpPrice(PLAYER_STATUS_TYPE type) {
		int currentLv = GlobalSaveDataManager.Instance.GetPlayerLv(type);
		return new BigInteger(PlayerStatusMasterManager.Instance.Get(type, currentLv).cost);
	}

	/// <summary>
	/// Uses &gt;= so a saved level above the master max also counts as max.
	/// </summary>
	private bool IsPlayerStatusMaxLv(PLAYER_STATUS_TYPE type) {
		return GlobalSaveDataManager.Instance.GetPlayerLv(type) >= PlayerStatusMasterManager.Instance.GetMaxLv(type);
	}

	/// <summary>
	/// The master row decides the label format: a multiplier such as x1.5, or a plus amount.
	/// </summary>
	private string GetPlayerStatusUpNumText(PLAYER_STATUS_TYPE type) {
		int currentLv = GlobalSaveDataManager.Instance.GetPlayerLv(type);
		if (PlayerStatusMasterManager.Instance.Get(type, currentLv).is_multiple_text) {
			BigInteger currentStatus = GetPlayerStatusNumFromLv(type, currentLv);
			BigInteger nextStatus = GetPlayerStatusNumFromLv(type, currentLv+1);
			// Integer division with one decimal: current 200 and next 300 give 3000/200 = 15,
			// shown as 1.5; current 300 and next 400 give 13, shown as 1.3, truncated.
			float multipleNum = float.Parse((nextStatus*10 / currentStatus).ToString()) / 10;
			return StringMasterManager.Instance.Get("UI_MULTIPLE_TEXT", multipleNum.ToString("F1") );
		}
		return ("+" + StringMasterManager.Instance.Get("UI_UP_NUM_PLAIN", NumStringConverter.NumConvertToDispString(GetPlayerStatusUpNum(type))));
	}

	/// <summary>
	/// The stat value comes straight from the master table at the saved level.
	/// </summary>
	private BigInteger GetCurrentPlayerStatusNum(PLAYER_STATUS_TYPE type) {
		int currentLv = GlobalSaveDataManager.Instance.GetPlayerLv(type);
		return this.GetPlayerStatusNumFromLv(type, currentLv);
	}

	/// <summary>
	/// The gain from the next level: values 120 at level 4 and 150 at level 5 give +30.
	/// </summary>
	private BigInteger GetPlayerStatusUpNum(PLAYER_STATUS_TYPE type) {
		int currentLv = GlobalSaveDataManager.Instance.GetPlayerLv(type);
		return this.GetPlayerStatusNumFromLv(type, currentLv + 1) - GetPlayerStatusNumFromLv(type, currentLv);
	}

	/// <summary>
	/// Shared lookup for every stat value; each stat number in this manager comes through here from
	/// the master value.
	/// </summary>
	private BigInteger GetPlayerStatusNumFromLv(PLAYER_STATUS_TYPE type, int lv) {
		return new BigInteger(PlayerStatusMasterManager.Instance.Get(type, lv).value);
	}

	/// <summary>
	/// The flag is read from the current level's master row.
	/// </summary>
	private bool IsPlayerStatusLimitBreak(PLAYER_STATUS_TYPE type) {
		int currentLv = GlobalSaveDataManager.Instance.GetPlayerLv(type);
		return PlayerStatusMasterManager.Instance.Get(type, currentLv).is_limit_break;
	}

	/// <summary>
	/// This list sets both the number and the order of the skill rows.
	/// </summary>
	private List<SkillData> GetShowSkillDataList() {
		return SkillManager.Instance.GetShowSkillDataList();
	}

	#endregion

	#region PRESTAGE

	/// <summary>
	/// Returns early when the stage is too low. The cooldown is not checked here; the remaining
	/// seconds go to the dialog, which offers a paid TIME_RESET.
	/// </summary>
	private void ShowPrestageDialog() {
		if (DungeonManager.Instance.GetPrestageAvailableStage() > GlobalSaveDataManager.Instance.GetCurrentStage() ) {
			return;
		}

		var remainSec = this.GetPrestageRemainSec();

		var dialog = PrestageMenuDialog.CreateInstance();
		var prestageRewardType = this.GetPrestageRewardType();
		var baseRewardNum = StageManager.Instance.GetPrestageRewardBaseNum();

		// Bonuses stay 0 for any reward type other than RELIC or DUNGEON_PT.
		int vipBonusNum = 0;
		int monthBonusNum = 0;
		int yuusyousyaBonusPer = 0;
		switch (prestageRewardType) {
			case GameMoney.TYPE.RELIC:
		        vipBonusNum = StatusManager.Instance.GetEffectArgSumFromFromType(StatusEffect.FROM_TYPE.VIP, "PRESTAGE_RELIC_ADD");
		        monthBonusNum = StatusManager.Instance.GetEffectArgSumFromFromType(StatusEffect.FROM_TYPE.MONTH_BONUS, "PRESTAGE_RELIC_ADD");
		        yuusyousyaBonusPer = StatusManager.Instance.GetStatus().prestageRelicAddPer;
                break;
            case GameMoney.TYPE.DUNGEON_PT:
		        vipBonusNum = StatusManager.Instance.GetEffectArgSumFromFromType(StatusEffect.FROM_TYPE.VIP, "PRESTAGE_DP_ADD");
		        monthBonusNum = StatusManager.Instance.GetEffectArgSumFromFromType(StatusEffect.FROM_TYPE.MONTH_BONUS, "PRESTAGE_DP_ADD");
		        yuusyousyaBonusPer = StatusManager.Instance.GetStatus().prestageDPAddPer;
                break;
		}

        // Only the percent bonus is folded in, with integer math: base 50 and 20% give 120*50/100
        // = 60, base 7 and 10% give 770/100 = 7. The VIP and monthly values are only handed to the
        // dialog.
        int rewardSumNum = (100 + yuusyousyaBonusPer) * baseRewardNum / 100;

		dialog.SetData(prestageRewardType, GlobalSaveDataManager.Instance.GetCurrentStage(), baseRewardNum, vipBonusNum, monthBonusNum, rewardSumNum, ConstMasterManager.Instance.Get("PRESTAGE_REWARD_DOUBLE_CRYSTAL"), DungeonManager.Instance.GetCurrentDungeonMaster().prestage_interval_sec, remainSec);
		// CANCEL does nothing; NORMAL and DOUBLE both start the prestage with the same summed
		// reward, and DOUBLE also sets the flag.
		dialog.Show((resultType) => {
			switch (resultType) {
			case PrestageMenuDialog.RESULT_TYPE.CANCEL:
				break;
			case PrestageMenuDialog.RESULT_TYPE.NORMAL:
				this.ExecPrestage(prestageRewardType, rewardSumNum);
				break;
			case PrestageMenuDialog.RESULT_TYPE.DOUBLE:
				this.ExecPrestage(prestageRewardType, rewardSumNum, true);
				break;
			// The crystal cost is spent first; only if that succeeds are the cooldown cleared and
			// the dialog reopened, so it shows no remaining time.
			case PrestageMenuDialog.RESULT_TYPE.TIME_RESET:
				var cost = ConstMasterManager.Instance.Get("PRESTAGE_TIME_RESET_CRYSTAL");
				if (GameMoney.Use(cost, GameMoney.TYPE.IAP_ITEM)) {
					ForceResetLastPrestageDate();
					ShowPrestageDialog();
					AnalyticsManager.Instance.SendEvent("ResetPrestageTime", AnalyticsManager.SEND_TYPE.ALL);
				}
				break;
			}
		});
	}

	/// <summary>
	/// Locks the stage, plays the animation and then runs the full reset. The reward is granted
	/// only after the animation finishes.
	/// </summary>
	private void ExecPrestage(GameMoney.TYPE rewardType, int rewardNum, bool isDouble=false) {
		// Pausing the timer and disabling both tap types first stops play from changing state
		// during the 5-second animation.
		StageTimer.Instance.Pause(STAGE_STATE_FLAG_NAME_PRESTAGE_ANIMATION);
		StageStateManager.Instance.SetDisableFlag(StageStateManager.TYPE.STAGE_OBJ_TAP, STAGE_STATE_FLAG_NAME_PRESTAGE_ANIMATION);
		StageStateManager.Instance.SetDisableFlag(StageStateManager.TYPE.STAGE_UI_TAP, STAGE_STATE_FLAG_NAME_PRESTAGE_ANIMATION);
		GlobalMenuManager.Instance.ForceHideShowingMenuPanel();
		StageManager.Instance.SetForceBossTimerStopState(true);
		EnemyManager.Instance.SetEnemyNotExistState();

		// The notice shows the doubled amount, e.g. 60 becomes 120, before the crystal cost is
		// checked after the animation.
		int notificationRewardNum = rewardNum;
		if (isDouble) {
			notificationRewardNum = rewardNum * 2;
		}

		NotificationPanel.ShowCenter(StringMasterManager.Instance.Get("UI_PRESTAGE_EXEC_PANEL_TITLE"), StringMasterManager.Instance.Get("UI_PRESTAGE_EXEC_PANEL_BODY", notificationRewardNum));
		StartCoroutine(this.PlayPrestageAnimation(() => {
			GameMoney.Add(rewardNum, rewardType);
			// The second payout and the crystal charge happen only if the crystals are still held
			// at that moment; otherwise the player keeps the single reward.
			if (isDouble) {
				var cost = ConstMasterManager.Instance.Get("PRESTAGE_REWARD_DOUBLE_CRYSTAL");
				if (GameMoney.IsHave(cost, GameMoney.TYPE.IAP_ITEM)) {
					GameMoney.Add(rewardNum, rewardType);
					GameMoney.Use(cost, GameMoney.TYPE.IAP_ITEM);
				}
			}
			// The count and the analytics event come before ResetCurrentStage, so the event
			// records the stage prestaged from and the new count.
			GlobalSaveDataManager.Instance.AddPrestageCount();
			AnalyticsManager.Instance.SendEvent(
				"ExecPrestage", 
				"dungeon_id", GlobalSaveDataManager.Instance.GetCurrentDungeonId(),
				"stage", GlobalSaveDataManager.Instance.GetCurrentStage(),
				"count", GlobalSaveDataManager.Instance.GetPrestageCount(),
				"is_double", isDouble,
				AnalyticsManager.SEND_TYPE.ALL
			);
			LogManager.Instance.AddLog(LogManager.LOG_TYPE.PRESTAGE, 1);

			// Stage progress, coins, status levels, skills and pop data are all wiped; coins are
			// set to 0 after the reward, which uses its own currency type.
			GlobalSaveDataManager.Instance.ResetCurrentStage();
			StageManager.Instance.ClearCurrentStageData ();
			StageManager.Instance.ClearLastLoseStage ();
			StageManager.Instance.UpdateStageRecordUpdateNoticeStage ();

			GameMoney.Set(0);
			GlobalSaveDataManager.Instance.ResetAllPlayerLv ();
			SkillManager.Instance.ResetAllSkillStatus ();
			PopManager.Instance.ResetAllPopData();

			// Stamps the cooldown start for the current dungeon before the scene change.
			this.UpdateLastPrestageDate();
            AdManager.Instance.HideBanner();
            SceneManager.Instance.ExecSecneChange(SceneManager.FROM_TYPE.PRESTAGE);
		}));
	}

	/// <summary>
	/// Stops the music, spawns the effect and waits 5 seconds of scaled time before running the
	/// callback.
	/// </summary>
	private IEnumerator PlayPrestageAnimation(System.Action callback) {
		AudioManager.Instance.StopBgm(0f);
		GameObject.Instantiate(Resources.Load<GameObject>("Prefab/other_effect/eff_prestage"));
		yield return new WaitForSeconds(5.0f);
		callback();
	}

	/// <summary>
	/// Unknown reward type strings fall back to RELIC.
	/// </summary>
	private GameMoney.TYPE GetPrestageRewardType() {
		var type = GameMoney.TYPE.RELIC;
		DungeonMaster dungeonMaster = DungeonManager.Instance.GetCurrentDungeonMaster();
		switch (dungeonMaster.prestage_reward_type) {
		case "DUNGEON_PT":
			type = GameMoney.TYPE.DUNGEON_PT;
			break;
		case "RELIC":
			type = GameMoney.TYPE.RELIC;
			break;
		}
		return type;
	}

	/// <summary>
	/// Returns 0 once the interval has passed; e.g. interval 3600 and 1000 seconds passed give
	/// 2600, and 4000 seconds passed give 0.
	/// </summary>
	public double GetPrestageRemainSec() {
		var currentDungeonMaster = DungeonManager.Instance.GetCurrentDungeonMaster();
		double passedSec = this.GetPassedSecFromLastPrestageData();

		if (passedSec >= currentDungeonMaster.prestage_interval_sec) {
			return 0;
		}
		
		return currentDungeonMaster.prestage_interval_sec - passedSec;
	}

	/// <summary>
	/// Both the stage requirement and the cooldown must be met; this is queried fresh, not from the
	/// cached stage.
	/// </summary>
	public bool IsCanPrestage() {
		if (DungeonManager.Instance.GetPrestageAvailableStage() > GlobalSaveDataManager.Instance.GetCurrentStage() ) {
			return false;
		}
		if (this.GetPrestageRemainSec() > 0) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// A dungeon id of 0 means the current dungeon, so id 0 itself can never be addressed directly.
	/// </summary>
	private double GetPassedSecFromLastPrestageData(int dungeonId=0) {
		if (dungeonId == 0) {
			dungeonId = GlobalSaveDataManager.Instance.GetCurrentDungeonId();
		}
		string saveKey = LAST_PRESTAGE_DATE_SAVE_KEY + dungeonId.ToString();
		return SaveWrapper.GetPassedSec(saveKey);
	}

	/// <summary>
	/// Saves the current time under the dungeon-specific key; GetPassedSecFromLastPrestageData
	/// measures from it.
	/// </summary>
	private void UpdateLastPrestageDate(int dungeonId=0) {
		if (dungeonId == 0) {
			dungeonId = GlobalSaveDataManager.Instance.GetCurrentDungeonId();
		}
		string saveKey = LAST_PRESTAGE_DATE_SAVE_KEY + dungeonId.ToString();
		SaveWrapper.SetDateNow(saveKey);
	}

	/// <summary>
	/// Clears the saved date through SaveWrapper.ResetDate; ShowPrestageDialog calls it after a
	/// TIME_RESET purchase and then reopens the dialog.
	/// </summary>
	public void ForceResetLastPrestageDate(int dungeonId=0) {
		if (dungeonId == 0) {
			dungeonId = GlobalSaveDataManager.Instance.GetCurrentDungeonId();
		}
		string saveKey = LAST_PRESTAGE_DATE_SAVE_KEY + dungeonId.ToString();
		SaveWrapper.ResetDate(saveKey);
	}

	/// <summary>
	/// Builds the same key format as the three methods above.
	/// </summary>
	private string GetLastPrestageDateSaveKey(int dungeonId) {
		return LAST_PRESTAGE_DATE_SAVE_KEY + dungeonId.ToString();
	}

	#endregion

	#region DEBUG UI FUNCTION

	/// <summary>
	/// Lists every status type, money and critical included, plus only the skills with level above
	/// 0.
	/// </summary>
	public List<string> DebugGetAllLvTextList() {
		List<string> debugList = new List<string>();
		foreach (PLAYER_STATUS_TYPE type in System.Enum.GetValues(typeof(PLAYER_STATUS_TYPE))) {
			debugList.Add(type.ToString() + ":Lv" + GlobalSaveDataManager.Instance.GetPlayerLv(type).ToString());
		}

		foreach (SkillData userSkillData in GetShowSkillDataList()) {
			if (userSkillData.saveData.lv > 0) {
				debugList.Add("スキル" + userSkillData.masterData.skill_id.ToString() +":Lv" + userSkillData.saveData.lv.ToString());
			}
		}
		return debugList;
	}
	
	/// <summary>
	/// Repeatedly buys the cheapest affordable status level-up, across all types that are not
	/// maxed, and logs each step until nothing is affordable.
	/// </summary>
	public List<string> DebugAutoLvUp() {
		List<string> debugList = new List<string>();

		BigInteger gameMoney = 0;
		BigInteger price = 0;
		BigInteger tmpPrice = 0;
		BigInteger typePrice = 0;

		PLAYER_STATUS_TYPE targetType = PLAYER_STATUS_TYPE.attack;
		while (true) {
			gameMoney = GameMoney.Get(GameMoney.TYPE.MONEY);
			debugList.Add("所持金:" + NumStringConverter.NumConvertToDispString(gameMoney));
			price = 0;
			tmpPrice = 0;

			// A type wins if it is affordable and cheaper than the current best. Equal prices keep
			// the earlier type, and price 0 means no choice yet.
			foreach (PLAYER_STATUS_TYPE type in System.Enum.GetValues(typeof(PLAYER_STATUS_TYPE))) {
				if (IsPlayerStatusMaxLv(type)) {
					continue;
				}

				typePrice = GetPlayerStatusLvUpPrice(type);
				if (gameMoney >= typePrice) {
					if (price == 0 || typePrice < price) {
						price = typePrice;
						targetType = type;
					}
				}
			}

			// tmpPrice is reset to 0 on each pass, so the loop ends as soon as no type is
			// affordable.
			if (tmpPrice == 0 && price == 0) {
				break;
			}

			// Buys the chosen level, spends its price and logs the new level; the next pass reads
			// money again.
			if (price != 0) {
				if (tmpPrice == 0 || price <= tmpPrice) {
					GlobalSaveDataManager.Instance.AddPlayerLv(targetType);
					GameMoney.Use(price);
					debugList.Add("★" + NumStringConverter.NumConvertToDispString(price) + "コインで" + targetType.ToString() + "をレベルアップ -> " + GlobalSaveDataManager.Instance.GetPlayerLv(targetType));
				}
			}
		}	
		return debugList;
	}
	
	#endregion
}
