/*
 * Downloads the present list from the server and keeps the entries that are not yet received and
 * not past their deadline in presentList, which the scroll panel and the badge both read. Start
 * loads the list once to set the badge, and ShowMenuPanel reloads it before opening and rebuilding
 * the panel. Receiving a present removes it from presentList and appends its id to the saved
 * received list. It then grants the reward and rebuilds the panel, which also refreshes the badge.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// プレゼントボックスの管理。プレゼントはサーバーから取得し、受け取ったものを端末に記録する
/// </summary>
public class PresentManager : MonoBehaviour {
	private const string STAGE_STATE_FLAG_NAME = "PRESENT_MENU";
	private const string RECEIVED_ID_LIST_SAVE_KEY = "PRESENT_RECEIVED_ID_LIST_SAVE_KEY"; // 保存用のキー(受け取り済みプレゼント)
	private const string PRESENT_FILE_NAME = "Present.json"; // サーバーのプレゼント一覧

	public GameObject menuPanelObj;
	public GameObject presentMenuContainerPrefab;

	private ScrollMenuPanel menuPanelComponent;
	private GameObject configMenuBadgeObj;
	private List<PresentData> presentList = new List<PresentData> ();

	private static PresentManager _instance;
	public static PresentManager Instance {
		get {
			if (_instance == null) {
				var go = new GameObject ("PresentManager");
				_instance = go.AddComponent<PresentManager> ();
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

	void Start() {
		StartCoroutine (LoadPresentList (UpdateBadge));
	}

	public void ShowMenuPanel() {
		StartCoroutine (LoadPresentList (delegate {
			// Stop runs only when the panel was closed, so the stage flags are set once per
			// opening.
			if (!this.menuPanelComponent.isShowing) {
				StopStageState ();
			}
			this.menuPanelComponent.Show ();
			UpdateMenuPanel ();
		}));
	}

	public void HideMenuPanel() {
		if (this.menuPanelComponent.isShowing) {
			this.menuPanelComponent.Hide ();
			ResumeStageState ();
		}
	}

	/// <summary>
	/// コンフィグメニューのプレゼントボタンのバッジを設定する
	/// </summary>
	public void SetConfigMenuBadgeObj(GameObject badgeObj) {
		this.configMenuBadgeObj = badgeObj;
		// The badge may arrive before or after the first download finishes, so both paths call
		// UpdateBadge.
		UpdateBadge ();
	}

	/// <summary>
	/// 受け取っていない期限内のプレゼントを取得する(取得できない時は無し)
	/// </summary>
	private IEnumerator LoadPresentList(Action callback) {
		var www = new WWW (Define.SERVER_URL + PRESENT_FILE_NAME);
		yield return www;

		// The list is cleared before the error check, so a failed download leaves no presents and
		// the callback still runs.
		this.presentList.Clear ();
		if (string.IsNullOrEmpty (www.error)) {
			var receivedIdList = SaveWrapper.GetStringList (RECEIVED_ID_LIST_SAVE_KEY);
			foreach (var data in JsonMapper.ToObject<PresentData[]> (www.text)) {
				DateTime limitDate;
				// A limit_date that does not parse counts as no deadline and is kept; a parsed one
				// earlier than DateTime.Now is dropped.
				if (receivedIdList.Contains (data.id) || (DateTime.TryParse (data.limit_date, out limitDate) && limitDate < DateTime.Now)) {
					continue;
				}
				this.presentList.Add (data);
			}
		}
		callback ();
	}

	private void UpdateMenuPanel() {
		this.menuPanelComponent.DeleteAllMenuItemObjs ();
		foreach (var data in this.presentList) {
			var container = this.menuPanelComponent.CreateAndGetMenuItemFromPrefab (this.presentMenuContainerPrefab).GetComponent<PresentMenuContainer> ();
			container.SetData (data);
			container.buttonClickCallback = ReceivePresent;
		}
		UpdateBadge ();
	}

	private void ReceivePresent(PresentData data) {
		// 連打で二重に受け取らない
		if (!this.presentList.Remove (data)) {
			return;
		}
		var receivedIdList = SaveWrapper.GetStringList (RECEIVED_ID_LIST_SAVE_KEY);
		// The id is appended without a duplicate check; the Remove guard above keeps it to one
		// entry per present.
		receivedIdList.Add (data.id);
		SaveWrapper.SetStringList (RECEIVED_ID_LIST_SAVE_KEY, receivedIdList);

		CommonRewardManager.Instance.ExecRewardGet (data.present_type, data.present_type_arg, data.present_count);
		UpdateMenuPanel ();
	}

	private void UpdateBadge() {
		if (this.configMenuBadgeObj != null) {
			// The badge is visible only while at least one present is waiting.
			this.configMenuBadgeObj.SetActive (this.presentList.Count > 0);
		}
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
