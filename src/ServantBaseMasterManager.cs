/*
 * Keeps the servant base master table in a scene-persistent singleton and looks up a row by level.
 */
using UnityEngine;

public class ServantBaseMasterManager : MasterManager {
	private static ServantBaseMasterManager _instance;

	private ServantBaseMasterTable table;
	
	public static ServantBaseMasterManager Instance {
		get {
			if(_instance == null) {
				GameObject managerObject = new GameObject("ServantBaseMasterManager");
				_instance = managerObject.AddComponent<ServantBaseMasterManager>();
				DontDestroyOnLoad(_instance.gameObject);
			}
			return _instance;
		}
	}
	
	private void Awake () {
		table = (ServantBaseMasterTable)AssetBundleManager.Instance.LoadBundleDataForScriptableObject("ServantBaseMasterTable");
	}
	
	/// <summary>
	/// Get the specified lv.
	/// </summary>
	/// <param name="lv">Lv.</param>
	public ServantBaseMaster Get(int lv) {
		// This is a linear scan that returns the first row whose lv matches. An unknown level
		// yields a new default ServantBaseMaster instead of null, so callers read its default
		// field values.
		foreach(ServantBaseMaster item in table.All) {
			if (lv==item.lv) {
				return item;
			}
		}
		return new ServantBaseMaster();
	}
}
