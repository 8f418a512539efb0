/*
 * Loads the in-app purchase table when the singleton is first created and looks up rows by id or
 * by the "month" type.
 */
using UnityEngine;
using System.Collections.Generic;

public class IAPMasterManager : MasterManager {

    private static IAPMasterManager _instance;

    public static IAPMasterManager Instance {
    	get{
    		if(_instance == null) {
    			_instance = new GameObject("IAPMasterManager").AddComponent<IAPMasterManager>();
    			DontDestroyOnLoad(_instance.gameObject);
    		}
    		return _instance;
		}
    }

	private IAPMasterTable table;

	void Awake () {

		table = (IAPMasterTable)AssetBundleManager.Instance.LoadBundleDataForScriptableObject("IAPMasterTable");
	}

	/// <summary>
	/// An unknown id falls back to the first row, so this needs a non-empty table.
	/// </summary>
	public IAPMaster Get(int iapId){
		foreach(IAPMaster master in table.All){
			if(iapId == master.iap_id)return master;
		}
		return table.All[0];
	}

	public List<IAPMaster> GetAll(){
		return table.All;
	}

	/// <summary>
	/// Returns the first row whose iap_type is "month"; when there is none, it returns the first
	/// row.
	/// </summary>
	public IAPMaster GetMonthMaster(){
		foreach(IAPMaster master in table.All){
			if(master.iap_type == "month"){
				return master;
			}
		}
		return table.All[0];
	}

}
