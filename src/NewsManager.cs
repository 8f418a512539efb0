/*
 * Builds a news list for events and gachas that have an end date, and records each news key it
 * shows in a saved string list. CreateNewsItems clears the scroll panel and adds the news items.
 * It then saves the keys and returns the item count. CheckAndShowPopUpNews opens the panel only
 * when unseen items exist, while ShowConfigNews opens it with every item. Opening pauses the stage
 * timer and disables stage taps under one flag name, and hiding clears them again.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// イベント・ガチャの開催と終了のお知らせの管理
/// </summary>
public class NewsManager : MonoBehaviour {
	/// <summary>
	/// Flag name passed to the stage timer and tap flags, so Stop and Resume act on this panel's
	/// own entry.
	/// </summary>
	private const string STAGE_STATE_FLAG_NAME = "NEWS_MENU";
	private const string SHOWN_NEWS_LIST_SAVE_KEY = "SHOWN_NEWS_LIST_SAVE_KEY"; // 保存用のキー(表示済みお知らせ)

	public enum NEWS_TYPE {
		START, // 開催
		END, // 終了
	}

	public GameObject menuPanelObj;
	public GameObject newsEventContainerPrefab;
	public GameObject newsGachaContainerPrefab;

	private ScrollMenuPanel menuPanelComponent;

	private static NewsManager _instance;
	public static NewsManager Instance {
		get {
			if (_instance == null) {
				var go = new GameObject ("NewsManager");
				_instance = go.AddComponent<NewsManager> ();
			}
			return _instance;
		}
	}

	void Awake() {
		if (_instance == null) {
			_instance = this;
		}
		this.menuPanelComponent = this.menuPanelObj.GetComponent<ScrollMenuPanel> ();
	}

	/// <summary>
	/// 未表示のお知らせがあればポップアップする
	/// </summary>
	public void CheckAndShowPopUpNews() {
		if (CreateNewsItems (true) > 0) {
			ShowMenuPanel ();
		}
	}

	/// <summary>
	/// 全てのお知らせを表示する
	/// </summary>
	public void ShowConfigNews() {
		CreateNewsItems (false);
		ShowMenuPanel ();
	}

	public void HideMenuPanel() {
		if (this.menuPanelComponent.isShowing) {
			this.menuPanelComponent.Hide ();
			ResumeStageState ();
		}
	}

	private void ShowMenuPanel() {
		// Stop runs only when the panel was closed, so reopening an open panel does not set the
		// flags a second time.
		if (!this.menuPanelComponent.isShowing) {
			StopStageState ();
		}
		this.menuPanelComponent.Show ();
	}

	/// <summary>
	/// お知らせの項目を作り直して表示済みにし、作った数を返す。期間の無いものはお知らせしない。
	/// 開催のお知らせをしたものだけ期間外になった時に終了をお知らせする
	/// </summary>
	private int CreateNewsItems(bool isUnseenOnly) {
		this.menuPanelComponent.DeleteAllMenuItemObjs ();
		var shownList = SaveWrapper.GetStringList (SHOWN_NEWS_LIST_SAVE_KEY);
		var newShownList = new List<string> (shownList);

		foreach (var master in EventMasterManager.Instance.GetAvailableEventList ()) {
			// A key joins the prefix, the enum name and the id, so event 12 gives EVENT_START12.
			var key = "EVENT_" + NEWS_TYPE.START + master.event_id;
			if (master.date_to != string.Empty && !(isUnseenOnly && shownList.Contains (key))) {
				AddNews (newShownList, key).GetComponent<NewsEventContainer> ().SetData (master, NEWS_TYPE.START, null);
			}
		}
		foreach (var shownKey in shownList) {
			// End keys such as EVENT_END12 fail this test, so only events whose start news was
			// saved can get end news.
			if (!shownKey.StartsWith ("EVENT_" + NEWS_TYPE.START)) {
				continue;
			}
			var master = EventMasterManager.Instance.Get (int.Parse (shownKey.Substring (("EVENT_" + NEWS_TYPE.START).Length)));
			var key = "EVENT_" + NEWS_TYPE.END + master.event_id;
			// マスタから消えたイベントは除く
			if (master.date_to != null && !EventMasterManager.Instance.IsAvailableDate (master) && !(isUnseenOnly && shownList.Contains (key))) {
				AddNews (newShownList, key).GetComponent<NewsEventContainer> ().SetData (master, NEWS_TYPE.END, null);
			}
		}

		foreach (var master in GachaMasterManager.Instance.GetAll ()) {
			var isAvailable = GachaMasterManager.Instance.IsAvailableDate (master);
			var newsType = isAvailable ? NEWS_TYPE.START : NEWS_TYPE.END;
			var key = "GACHA_" + newsType + master.gacha_id;
			// A gacha is skipped when it has no end date, when it has ended but its start news was
			// never saved, or when only unseen news is wanted and this key was already saved.
			if (master.date_to == string.Empty || (!isAvailable && !shownList.Contains ("GACHA_" + NEWS_TYPE.START + master.gacha_id)) || (isUnseenOnly && shownList.Contains (key))) {
				continue;
			}
			AddNews (newShownList, key).GetComponent<NewsGachaContainer> ().SetData (master, newsType, null);
		}

		// The list is saved on both paths, so opening the full list also marks every item as seen
		// for the next popup.
		SaveWrapper.SetStringList (SHOWN_NEWS_LIST_SAVE_KEY, newShownList);
		return this.menuPanelComponent.GetMenuItemObjCount ();
	}

	private GameObject AddNews(List<string> newShownList, string key) {
		if (!newShownList.Contains (key)) {
			newShownList.Add (key);
		}
		// The prefab follows the key prefix: event keys get the event container and gacha keys get
		// the gacha one.
		return this.menuPanelComponent.CreateAndGetMenuItemFromPrefab (key.StartsWith ("EVENT_") ? this.newsEventContainerPrefab : this.newsGachaContainerPrefab);
	}

	private void StopStageState() {
		StageTimer.Instance.Pause (STAGE_STATE_FLAG_NAME);
		StageStateManager.Instance.SetDisableFlag (StageStateManager.TYPE.STAGE_OBJ_TAP, STAGE_STATE_FLAG_NAME);
		StageStateManager.Instance.SetDisableFlag (StageStateManager.TYPE.STAGE_UI_TAP, STAGE_STATE_FLAG_NAME);
	}

	private void ResumeStageState() {
		StageTimer.Instance.Resume (STAGE_STATE_FLAG_NAME);
		StageStateManager.Instance.ClearDisableFlag (StageStateManager.TYPE.STAGE_OBJ_TAP, STAGE_STATE_FLAG_NAME);
		StageStateManager.Instance.ClearDisableFlag (StageStateManager.TYPE.STAGE_UI_TAP, STAGE_STATE_FLAG_NAME);
	}
}
