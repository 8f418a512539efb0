/*
 * Drives the settings menu. A stage UI "CONFIG" click opens it: the button grid is built once from
 * ConfigMaster rows, then the stage timer and taps are paused and button titles are refreshed on
 * every open. The BGM, SE, NOTIFICATION and LOW_BATTERY rows flip a persisted Config disable flag,
 * and SendConfigValue then pushes all flags to audio, local notification and battery mode. Other
 * rows open a link, another manager's panel or a dialog. Every click is sent to analytics, and
 * HideMenuPanel undoes what ShowMenuPanel paused, under the same flag name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

public class ConfigMenuManager : MonoBehaviour {

	// static
	private const string STAGE_STATE_FLAG_NAME	= "CONFIG_MENU";

	// インスタンス
	private static ConfigMenuManager _instance;
	/// <summary>
	/// Returns the instance registered in Awake. If none exists yet, it creates a new GameObject
	/// carrying the component.
	/// </summary>
	public static  ConfigMenuManager Instance {
		get {
            if (_instance == null)
            {
                GameObject _gameObject = new GameObject("ConfigMenuManager");
            	_instance = _gameObject.AddComponent<ConfigMenuManager>();
            }
            return _instance;
		}
	}


	// prefab
	public GameObject menuPanelObj;
	public Text userIdText;
	public GameObject configButtonMainPrefab;
	public GameObject configButtonSubPrefab;

	// メンバ
	private ScrollMenuPanelMulti menuPanelComponent;

	void Awake() {
		if (_instance == null) {
            _instance = this;
		}
		// Registration happens in Awake rather than Start, so CONFIG clicks are received as soon
		// as the object exists.
		menuPanelComponent = menuPanelObj.GetComponent<ScrollMenuPanelMulti>();

		NotificationManager.Instance.Regist ("OnStageUIButtonClick", OnStageUIButtonClick);
    }

    // Use this for initialization
    void Start () {
		menuPanelObj.SetActive (false);

		// Pushes the saved flags to the systems at launch, so mute and battery mode apply without
		// the menu ever being opened.
		SendConfigValue ();
    }

	/// <summary>
	/// Notifications without BUTTON_NAME are ignored; only "CONFIG" opens this panel.
	/// </summary>
	private void OnStageUIButtonClick(Hashtable hash) {
		if (!hash.ContainsKey ("BUTTON_NAME")) {
			return;
		}

		string name = (string)hash["BUTTON_NAME"];
		if (name == "CONFIG") {
			ShowMenuPanel ();
		}
	}

	// コンフィグmenuPanelオブジェクトを表示する
	void ShowMenuPanel() {

		// Buttons are created only on the first show; the panel's isInitialized flag stops later
		// opens from duplicating the grid.
		if (!menuPanelComponent.isInitialized) {
			InitializeMenuPanel ();
			menuPanelComponent.isInitialized = true;
		}

		// ゲームの操作を停止する
		StopStageState();
		
		// Titles are refreshed after Show on every open, because toggle states can change after
		// the grid was built.
		menuPanelComponent.Show ();

		// メニューの内容を更新する
		UpdateMenuPanel();
	}
	
	// コンフィグmenuPanelオブジェクトを表示解除する
	public void HideMenuPanel(){
		// The isShowing guard keeps a repeated hide from resuming the stage state a second time.
		if (menuPanelComponent.isShowing) {
			menuPanelComponent.Hide ();
			
			// ゲームの操作を再開する
			ResumeStageState();
		}
	}

	// 各ボタンを初期化する
	private void InitializeMenuPanel() {
		// Sections 0 and 1 take their cell sizes from the main and sub prefabs. Rows with
		// section_index 0 use the main prefab, and any other index uses the sub prefab.
		menuPanelComponent.SetGridLayoutCellSize (0, configButtonMainPrefab);
		menuPanelComponent.SetGridLayoutCellSize (1, configButtonSubPrefab);

		List<ConfigMaster> list= ConfigMasterManager.Instance.GetAll ();
		for (int i = 0; i < list.Count; i++) {
			ConfigMaster master = list [i];
			GameObject buttonObj = null;
			if (master.section_index == 0) {
				buttonObj = menuPanelComponent.CreateAndGetMenuItemFromPrefab (master.section_index, configButtonMainPrefab);
			}else{
				buttonObj = menuPanelComponent.CreateAndGetMenuItemFromPrefab (master.section_index, configButtonSubPrefab);
			}
			// Each button keeps its ConfigMaster and passes it back to OnButtonClick, so the
			// action is chosen by master.type at click time.
			buttonObj.GetComponent<ConfigButton> ().SetData (master, OnButtonClick);
		}

	}

	// メニュー全体を更新（毎回呼んでいいかな）
	private void UpdateMenuPanel() {

		List<GameObject> buttonObjList = menuPanelComponent.GetAllMenuItemObjList ();
		foreach (GameObject buttonObj in buttonObjList) {

			ConfigButton button = buttonObj.GetComponent<ConfigButton>();
			ConfigMaster master = button.master;

			string titleText = string.Empty;
			// Only the four toggle types pass an ON/OFF word as the replace argument of the title
			// string; other types use the title key alone.
			switch (master.type) {
			case "BGM":
			case "SE":
			case "NOTIFICATION":
			case "LOW_BATTERY":
				titleText = StringMasterManager.Instance.Get (master.title_key, GetConfiTitleReplaceArgText(master));
				break;
			default:
				titleText = StringMasterManager.Instance.Get (master.title_key);
				break;
			}
			button.SetText (titleText);


			// プレゼントボタンのバッジ処理
			if (master.type == "PRESENT") {
				// The present button's badge object is handed to PresentManager again on every
				// refresh.
				PresentManager.Instance.SetConfigMenuBadgeObj(button.badgeImageObj);
			}

		}
	}

	// 設定項目のON/OFF文言を返す
	private string GetConfiTitleReplaceArgText(ConfigMaster master) {
		string text = string.Empty;

		// ONOFFフラグをとる
		Config.CONFIG_TYPE type = (Config.CONFIG_TYPE)Enum.Parse(typeof(Config.CONFIG_TYPE), master.type);
		bool isOff = Config.GetDisableFlag (type);

		// LOW_BATTERY is inverted for display. Its disable flag being true means low power mode is
		// on, so the label reads ON.
		if (master.type == "LOW_BATTERY") {
			isOff = !isOff;
		}

		if (isOff) {
			text = StringMasterManager.Instance.Get("UI_CONFIG_FLAG_OFF");
			// The OFF word is wrapped in a color tag, so it shows grey when the Text has rich text
			// enabled.
			text = "<color=#999>" + text + "</color>";
		}else{
			text = StringMasterManager.Instance.Get("UI_CONFIG_FLAG_ON");
		}

		return text;
	}

	private void OnButtonClick(ConfigMaster master) {
		switch (master.type) {
		case "BGM":
		case "SE":
		case "NOTIFICATION":
		case "LOW_BATTERY":
			// Afterwards the whole panel is refreshed so the clicked row shows its new ON/OFF
			// word.
			ToggleConfigValue (master.type);

			// 文言更新
			UpdateMenuPanel();
			break;

		case "REVIEW":
			Application.OpenURL ("https://info.example/url_index?appid=app_review");
			break;

		case "STAMP":
			Application.OpenURL ("https://store.line.me/stickershop/author/10000/ja");
			break;

		case "TWITTER":
			Application.OpenURL ("https://twitter.com/ExampleGameStudio");
			break;

		case "PREVIOUS_GAME":
			Application.OpenURL ("http://notice.example/url_index?appid=previous_app");
			break;
		
		case "LINE":
			Application.OpenURL ("https://line.me/R/ti/p/%40example");
			break;

		case "STATUS":
			PlayDataManager.Instance.ShowMenuPanel ();
			break;

		case "PRESENT":
			PresentManager.Instance.ShowMenuPanel ();
			break;

		case "VIP":
			VipManager.Instance.ShowMenuPanel ();
			break;
		
		case "MATERIAL":
			MaterialManager.Instance.ShowMenuPanel ();
			break;

		case "NEWS":
			NewsManager.Instance.ShowConfigNews ();
			break;

		case "WIKI":
			Application.OpenURL ("https://info.example/url_index?appid=app_bbs");
			break;
		
		case "HELP":
			Application.OpenURL ("https://info.example/url_index?appid=app_help");
			break;

		case "USER_ID":
			MenuDialog.SimpleShow (
				StringMasterManager.Instance.Get ("UI_DIALOG_USER_ID_TITLE", GlobalSaveDataManager.Instance.GetUserId ()),
				StringMasterManager.Instance.Get ("UI_DIALOG_USER_ID_BODY")
			);
			break;

		case "MATERIAL_SITE":
			MenuDialog.SimpleShow (StringMasterManager.Instance.Get ("UI_DIALOG_MATERIAL_SITE_LIST"));
			break;

		// Unknown types do nothing here but are still reported to analytics below.
		default:
			break;
		
		}

		// コンフィグボタンクリックアナリティクス通知
		AnalyticsManager.Instance.SendEvent(
			"ConfigButtonClick",
			"type",
			master.type,
			AnalyticsManager.SEND_TYPE.GOOGLE
		);

	}

	// Toggle系設定項目のトグル処理
	private void ToggleConfigValue(string typeString) {
		// Flips the stored disable flag, then re-sends every flag, not only the one that changed.
		Config.CONFIG_TYPE type = (Config.CONFIG_TYPE)Enum.Parse(typeof(Config.CONFIG_TYPE), typeString);

		// 切替
		bool disable = !Config.GetDisableFlag (type);
		Config.SetDisableFlag (type, disable);

		// フラグをシステムに送る
		SendConfigValue();

		// 省電力モードの時だけメッセージが出るよ
		if (type == Config.CONFIG_TYPE.LOW_BATTERY) {
			string title = string.Empty;
			string body = string.Empty;
			// disable true here means low power mode was just turned on.
			if (disable) {
				// The dialog title gets the ON or OFF word as its replace argument.
				title = StringMasterManager.Instance.Get ("UI_DIALOG_LOW_BATTERY_CHANGE_TITLE", StringMasterManager.Instance.Get("UI_CONFIG_FLAG_ON"));
				body = StringMasterManager.Instance.Get ("UI_DIALOG_LOW_BATTERY_ON");
			} else {
				title = StringMasterManager.Instance.Get ("UI_DIALOG_LOW_BATTERY_CHANGE_TITLE", StringMasterManager.Instance.Get("UI_CONFIG_FLAG_OFF"));
				body = StringMasterManager.Instance.Get ("UI_DIALOG_LOW_BATTERY_OFF");
			}
			MenuDialog.SimpleShow (title, body);
		}
	}

	// コンフィグ値をシステムに送る
	private void SendConfigValue() {
		// 起動時にローカルストレージから取得した値をシステムに通知する
		foreach (Config.CONFIG_TYPE type in Enum.GetValues(typeof(Config.CONFIG_TYPE))) {
			bool disable = Config.GetDisableFlag (type);

			// A CONFIG_TYPE value without a case here is read but not applied.
			switch(type) {
			case Config.CONFIG_TYPE.BGM:
				AudioManager.Instance.SetBgmMuteMode (disable);
				break;

			case Config.CONFIG_TYPE.SE:
				AudioManager.Instance.SetSeMuteMode (disable);
				break;

			case Config.CONFIG_TYPE.NOTIFICATION:
				LocalNotification.SetMuteMode (disable);
				break;

			case Config.CONFIG_TYPE.LOW_BATTERY:
				// Disable true selects LOW, false selects HIGH, matching the display inversion in
				// GetConfiTitleReplaceArgText.
				if (disable) {
					BatteryMode.SetBatteryMode (BatteryMode.MODE.LOW);
				}else{
					BatteryMode.SetBatteryMode (BatteryMode.MODE.HIGH);
				}
				break;
			}
		}

	}

	
	/// <summary>
	/// Pauses the stage timer and disables stage object, stage UI and global menu taps under this
	/// menu's flag name; ResumeStageState undoes exactly these four.
	/// </summary>
	private void StopStageState() {
		StageTimer.Instance.Pause (STAGE_STATE_FLAG_NAME);
		StageStateManager.Instance.SetDisableFlag (StageStateManager.TYPE.STAGE_OBJ_TAP, STAGE_STATE_FLAG_NAME);
		StageStateManager.Instance.SetDisableFlag (StageStateManager.TYPE.STAGE_UI_TAP, STAGE_STATE_FLAG_NAME);
		StageStateManager.Instance.SetDisableFlag (StageStateManager.TYPE.GLOBAL_MENU_TAP, STAGE_STATE_FLAG_NAME);
	}
	private void ResumeStageState() {
		StageTimer.Instance.Resume (STAGE_STATE_FLAG_NAME);
		StageStateManager.Instance.ClearDisableFlag (StageStateManager.TYPE.STAGE_OBJ_TAP, STAGE_STATE_FLAG_NAME);
		StageStateManager.Instance.ClearDisableFlag (StageStateManager.TYPE.STAGE_UI_TAP, STAGE_STATE_FLAG_NAME);
		StageStateManager.Instance.ClearDisableFlag (StageStateManager.TYPE.GLOBAL_MENU_TAP, STAGE_STATE_FLAG_NAME);
	}
}
