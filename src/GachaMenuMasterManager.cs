/*
 * Loads the gacha menu table from an asset bundle when the singleton is first created and hands it
 * out whole or filtered by gacha_id.
 */
using UnityEngine;
using System.Collections.Generic;

public class GachaMenuMasterManager : MasterManager {

    private static GachaMenuMasterManager _instance;

    public static GachaMenuMasterManager Instance {
    	get{
    		if(_instance == null) {
    			_instance = new GameObject("GachaMenuMasterManager").AddComponent<GachaMenuMasterManager>();
    			DontDestroyOnLoad(_instance.gameObject);
    		}
    		return _instance;
		}
    }

	private GachaMenuMasterTable table;

	void Awake () {

		table = (GachaMenuMasterTable)AssetBundleManager.Instance.LoadBundleDataForScriptableObject("GachaMenuMasterTable");
	}

	public List<GachaMenuMaster> GetAll(){
		return table.All;
	}

	/// <summary>
	/// Returns every row with the given gacha_id in table order, or an empty list when none match.
	/// </summary>
	public List<GachaMenuMaster> GetListFromGachaId(int gachaId){
		List<GachaMenuMaster> masterList = new List<GachaMenuMaster>();
		foreach(GachaMenuMaster master in table.All){
			if(master.gacha_id == gachaId){
				masterList.Add(master);
			}
		}
		return masterList;
	}
}
