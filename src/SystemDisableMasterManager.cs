/*
 * Holds the system disable master table in a scene-persistent singleton and returns the rows of a
 * dungeon that apply at a given progress.
 */
using System.Collections.Generic;
using UnityEngine;

public class SystemDisableMasterManager : MasterManager {
	private static SystemDisableMasterManager _instance;
	
	private SystemDisableMasterTable table;
	
	public static SystemDisableMasterManager Instance {
		get {
			if(_instance == null) {
				GameObject managerObject = new GameObject("SystemDisableMasterManager");
				_instance = managerObject.AddComponent<SystemDisableMasterManager>();
				DontDestroyOnLoad(_instance.gameObject);
			}
			return _instance;
		}
	}
	
	private void Awake () {
		table = (SystemDisableMasterTable)AssetBundleManager.Instance.LoadBundleDataForScriptableObject("SystemDisableMasterTable");
	}

	public List<SystemDisableMaster> Get(int dungeonId, int stage, int prestageCount) {
		List<SystemDisableMaster> list = new List<SystemDisableMaster>();

		foreach(SystemDisableMaster item in table.All) {
			if (item.dungeon_id == dungeonId) {

				// For rows of the dungeon, a prestage count above the row's prestage excludes the
				// row. A count below it includes the row at any stage. An equal count includes it
				// only when stage lies within stage_min..stage_max. For example, take a row with
				// prestage 2 and stages 5 to 9: prestage 1 at stage 50 matches, and prestage 2 at
				// stage 7 matches, but prestage 2 at stage 10 and prestage 3 do not.
				if (prestageCount > item.prestage) {
					continue;
				} else if (prestageCount == item.prestage) {
					if (item.stage_min <= stage && item.stage_max >= stage) {
						list.Add(item);
					}
				}else {
					list.Add(item);
				}
			}
		}

		return list;
	}
}
