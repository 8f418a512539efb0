/*
 * Keeps the special dialog master table in a scene-persistent singleton and selects the dialogs
 * that apply at a given point of play.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpecialDialogMasterManager : MasterManager {
	private static SpecialDialogMasterManager _instance;

	private SpecialDialogMasterTable table;

	public static SpecialDialogMasterManager Instance {
		get {
			if(_instance == null) {
				GameObject managerObject = new GameObject("SpecialDialogMasterManager");
				_instance = managerObject.AddComponent<SpecialDialogMasterManager>();
				DontDestroyOnLoad(_instance.gameObject);
			}
			return _instance;
		}
	}

	private void Awake () {
		table = (SpecialDialogMasterTable)AssetBundleManager.Instance.LoadBundleDataForScriptableObject("SpecialDialogMasterTable");
	}

	public List<SpecialDialogMaster> Get(int stage, int prestage_count, string timing_type, int groupId) {
		List<SpecialDialogMaster> list = new List<SpecialDialogMaster>();

		// A row is kept when its timing_type and group_id equal the arguments, stage lies within
		// stage_min..stage_max inclusive, prestage_count is at least prestage_count_min, and os is
		// empty or "android". For example, a row covering stages 10 to 20 with prestage_count_min
		// 1 matches stage 15 at prestage 1, but not stage 21 or prestage 0.
		foreach(SpecialDialogMaster item in table.All) {
			if (timing_type != item.timing_type) {
				continue;
			}
			if (item.stage_min > stage || item.stage_max < stage) {
				continue;
			}
			if (item.prestage_count_min > prestage_count) {
				continue;
			}
			if (item.os != string.Empty && item.os != "android") {
				continue;
			}
			if (item.group_id != groupId) {
				continue;
			}

			list.Add(item);
		}
		return list;
	}

	/// <summary>
	/// 先頭から順に全て取得.
	/// </summary>
	/// <returns>先頭から順に全て</returns>
	public List<SpecialDialogMaster> GetAll() {
		return table.All;
	}

}
