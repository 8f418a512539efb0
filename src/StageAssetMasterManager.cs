/*
 * Holds the stage asset master table in a scene-persistent singleton and picks the asset row for a
 * stage within a group.
 */
using UnityEngine;

public class StageAssetMasterManager : MasterManager {
	private static StageAssetMasterManager _instance;
	
	private StageAssetMasterTable table;
	
	public static StageAssetMasterManager Instance {
		get {
			if(_instance == null) {
				GameObject managerObject = new GameObject("StageAssetMasterManager");
				_instance = managerObject.AddComponent<StageAssetMasterManager>();
				DontDestroyOnLoad(_instance.gameObject);
			}
			return _instance;
		}
	}
	
	private void Awake () {
		table = (StageAssetMasterTable)AssetBundleManager.Instance.LoadBundleDataForScriptableObject("StageAssetMasterTable");
	}
	
	public StageAssetMaster Get(int stage,int groupId) {
		// Returns the first row of the group whose inclusive stage_min..stage_max range covers the
		// stage. With no match, including an unknown groupId, the last row of the whole table is
		// returned; an empty table throws.
		foreach(StageAssetMaster item in table.All) {
			if(item.group_id == groupId) {
				if( stage >= item.stage_min && stage <= item.stage_max ) {
					return item;	
				}	
			}
		}
		return table.All[table.All.Count - 1];
	}

}
