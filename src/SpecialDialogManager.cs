/*
 * Shows one-time dialogs picked from master data at fixed game timings, and notices fetched from
 * the server, one per check. CheckAndDispDialog asks SpecialDialogMasterManager for entries
 * matching the current stage, prestage count, timing and dungeon group. It shows the first entry
 * IsShown rejects and saves the app version under a per-id key. CheckAndDispServerDialog downloads
 * a JSON notice list and opens a dialog for the first id missing from a saved id list, which
 * SetFlag extends. When nothing is shown the callback runs at once; otherwise it goes to the
 * dialog.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// 決まったタイミングで一度だけ出すダイアログ(チュートリアル・告知)と、サーバーからのお知らせダイアログの管理
/// </summary>
public class SpecialDialogManager : MonoBehaviour {
	private const string SHOWN_FLAG_SAVE_KEY = "SPECIAL_DIALOG_SHOWN_FLAG_SAVE_KEY"; // 保存用のキー(+id)、表示したバージョンを保存
	private const string SERVER_NOTICE_SHOWN_ID_LIST_SAVE_KEY = "SERVER_NOTICE_SHOWN_ID_LIST_SAVE_KEY"; // 保存用のキー
	private const string SERVER_NOTICE_FILE_NAME = "ServerNotice.json"; // サーバーのお知らせ一覧

	public enum TIMING_TYPE {
		STAGE_START, // ステージ開始時
		SKILL_OPEN, // スキル取得可能時
		SKILL_GET, // スキル取得時
		POP_OBJ_MIN, // フィールドのオブジェクトが少なくなった時
	}

	private static SpecialDialogManager _instance;
	/// <summary>
	/// Creates a host GameObject on first access when none is registered; Awake keeps the first
	/// registered instance.
	/// </summary>
	public static SpecialDialogManager Instance {
		get {
			if (_instance == null) {
				var go = new GameObject ("SpecialDialogManager");
				_instance = go.AddComponent<SpecialDialogManager> ();
			}
			return _instance;
		}
	}

	void Awake() {
		if (_instance == null) {
			_instance = this;
		}
	}

	/// <summary>
	/// タイミングに該当する未表示のダイアログがあれば1つ表示する。閉じた時(無い時は即時)にコールバック
	/// </summary>
	public void CheckAndDispDialog(TIMING_TYPE timingType, Action callback = null) {
		var stage = GlobalSaveDataManager.Instance.GetCurrentStage () + 1;
		var prestageCount = GlobalSaveDataManager.Instance.GetPrestageCount ();
		var groupId = DungeonManager.Instance.GetCurrentDungeonMaster ().special_dialog_group_id;
		// timingType.ToString() passes the enum name, e.g. "SKILL_GET", to the lookup; entries are
		// tried in the returned order and only the first unshown one is displayed per call.
		foreach (var master in SpecialDialogMasterManager.Instance.Get (stage, prestageCount, timingType.ToString (), groupId)) {
			if (IsShown (master)) {
				continue;
			}
			// 表示した時点で表示済みにする
			SaveWrapper.SetString (SHOWN_FLAG_SAVE_KEY + master.id, Application.version);
			// Returning here leaves the callback to the dialog's close handler, so it is not also
			// called below.
			ShowDialog (master, callback);
			return;
		}

		if (callback != null) {
			callback ();
		}
	}

	/// <summary>
	/// An id with no saved key is unshown. A saved one counts as shown unless is_version_up_reset
	/// is set and the versions differ, e.g. saved "1.0" with app "1.1" shows it again.
	/// </summary>
	private bool IsShown(SpecialDialogMaster master) {
		if (!SaveWrapper.HasKey (SHOWN_FLAG_SAVE_KEY + master.id)) {
			return false;
		}
		// バージョンアップでリセットするものは表示した時のバージョンと比べる
		return !master.is_version_up_reset || SaveWrapper.GetString (SHOWN_FLAG_SAVE_KEY + master.id) == Application.version;
	}

	private void ShowDialog(SpecialDialogMaster master, Action callback) {
		var dialog = Instantiate ((GameObject)Resources.Load ("Prefab/ui/" + master.dialog_prefab)).GetComponent<MenuDialog> ();
		var imageDialog = dialog as ImageMenuDialog;
		// The image is set only when the prefab's dialog is an ImageMenuDialog and image is
		// non-empty.
		if (imageDialog != null && master.image != string.Empty) {
			imageDialog.SetImage (Resources.Load<Sprite> ("Sprite/special_dialog/" + master.image));
		}

		// ボタン文言が無い時はOKボタンのみ
		var buttonTitleList = new List<string> ();
		// Empty keys are skipped, so key 1 "X" with key 2 empty gives one button, and two empty
		// keys fall back to the single OK title below.
		foreach (var key in new string[]{ master.button_title_key_1, master.button_title_key_2 }) {
			if (key != string.Empty) {
				buttonTitleList.Add (StringMasterManager.Instance.Get (key));
			}
		}
		if (buttonTitleList.Count == 0) {
			buttonTitleList.Add (StringMasterManager.Instance.Get ("UI_BUTTON_OK"));
		}

		dialog.SetData (string.Empty, StringMasterManager.Instance.Get (master.text_key), buttonTitleList);
		dialog.Show (delegate (int buttonNo) {
			// 最後のボタンがアクションボタン
			var isAction = (buttonNo == buttonTitleList.Count);
			// 報酬はreward_type_argの数だけ受け取る
			if (master.reward_type != string.Empty && (isAction || !master.is_action_reward)) {
				CommonRewardManager.Instance.ExecRewardGet (master.reward_type, 0, master.reward_type_arg);
			}
			// アクションはメニューを開く。ダイアログが閉じてタップ可能になってから実行する
			if (isAction && master.action_type != string.Empty) {
				InstantTimer.Instance.Wait (0f, delegate {
					GlobalMenuManager.Instance.ForceShowMenu (master.action_type);
				});
			}
			// Runs in the close handler, before the deferred menu open above.
			if (callback != null) {
				callback ();
			}
		});
	}

	/// <summary>
	/// サーバーのお知らせで未表示のものがあれば1つ表示する。閉じた時(無い時は即時)にコールバック
	/// </summary>
	public void CheckAndDispServerDialog(Action callback) {
		StartCoroutine (LoadAndDispServerDialog (callback));
	}

	private IEnumerator LoadAndDispServerDialog(Action callback) {
		// A request error leaves noticeList empty, which ends in an immediate callback.
		var www = new WWW (Define.SERVER_URL + SERVER_NOTICE_FILE_NAME);
		yield return www;

		// 取得できない時はお知らせ無しとする
		var noticeList = new ServerNoticeData[0];
		if (string.IsNullOrEmpty (www.error)) {
			noticeList = JsonMapper.ToObject<ServerNoticeData[]> (www.text);
		}

		var shownIdList = SaveWrapper.GetStringList (SERVER_NOTICE_SHOWN_ID_LIST_SAVE_KEY);
		foreach (var notice in noticeList) {
			// This loop does not mark the notice; it is offered again until SetFlag records its
			// id.
			if (shownIdList.Contains (notice.id)) {
				continue;
			}
			var go = Instantiate ((GameObject)Resources.Load ("Prefab/ui/ServerNoticeDialog"));
			go.GetComponent<ServerNoticeDialog> ().SetData (notice, callback);
			yield break;
		}

		if (callback != null) {
			callback ();
		}
	}

	/// <summary>
	/// お知らせを表示済みにする
	/// </summary>
	public void SetFlag(ServerNoticeData notice) {
		var shownIdList = SaveWrapper.GetStringList (SERVER_NOTICE_SHOWN_ID_LIST_SAVE_KEY);
		// A duplicate id is ignored and nothing is written.
		if (!shownIdList.Contains (notice.id)) {
			shownIdList.Add (notice.id);
			SaveWrapper.SetStringList (SERVER_NOTICE_SHOWN_ID_LIST_SAVE_KEY, shownIdList);
		}
	}

	/// <summary>
	/// Deletes every master's shown key and the whole notice list, so all dialogs count as unshown.
	/// </summary>
	public void DebugResetAllFlag() {
		foreach (var master in SpecialDialogMasterManager.Instance.GetAll ()) {
			SaveWrapper.DeleteKey (SHOWN_FLAG_SAVE_KEY + master.id);
		}
		SaveWrapper.DeleteKey (SERVER_NOTICE_SHOWN_ID_LIST_SAVE_KEY);
	}
}
