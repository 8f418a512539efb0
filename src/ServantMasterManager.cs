/*
 * Keeps the servant master table in a scene-persistent singleton, for lookup by servant_id and for
 * the full listing.
 */
using System.Collections.Generic;
using UnityEngine;

public class ServantMasterManager : MasterManager {
	private static ServantMasterManager _instance;
	
	private ServantMasterTable table;
	
	public static ServantMasterManager Instance {
		get {
			if(_instance == null) {
				GameObject managerObject = new GameObject("ServantMasterManager");
				_instance = managerObject.AddComponent<ServantMasterManager>();
				DontDestroyOnLoad(_instance.gameObject);
			}
			return _instance;
		}
	}
	
	private void Awake () {
		table = (ServantMasterTable)AssetBundleManager.Instance.LoadBundleDataForScriptableObject("ServantMasterTable");
	}
	
	public ServantMaster Get(int servantId) {
		foreach(ServantMaster item in table.All) {
			if (item.servant_id == servantId) {
				return item;
			}
		}
		// An unknown servantId falls back to the first row instead of null. On an empty table,
		// this index throws.
		return table.All[0];
	}
	
	public List<ServantMaster> GetAll() {
		return table.All;
	}
}
