/*
 * Loads the gacha contents table from an asset bundle in the Awake that AddComponent runs when the
 * singleton is first created, and hands the table out whole or filtered by gacha_contents_id.
 */
using UnityEngine;
using System.Collections.Generic;

public class GachaContentsMasterManager : MasterManager {

    private static GachaContentsMasterManager _instance;

    public static GachaContentsMasterManager Instance {
    	get{
    		if(_instance == null) {
    			_instance = new GameObject("GachaContentsMasterManager").AddComponent<GachaContentsMasterManager>();
    			DontDestroyOnLoad(_instance.gameObject);
    		}
    		return _instance;
		}
    }

	private GachaContentsMasterTable table;

	void Awake () {

		table = (GachaContentsMasterTable)AssetBundleManager.Instance.LoadBundleDataForScriptableObject("GachaContentsMasterTable");
	}

	public List<GachaContentsMaster> GetAll(){
		return table.All;
	}

	/// <summary>
	/// Keeps table order and may return several rows for one id; an unknown id gives an empty list,
	/// never null.
	/// </summary>
	public List<GachaContentsMaster> GetListFromGachaContentsId(int gachaContentsId){
		List<GachaContentsMaster> masterList = new List<GachaContentsMaster>();
		foreach(GachaContentsMaster master in table.All){
			if(master.gacha_contents_id == gachaContentsId){
				masterList.Add(master);
			}
		}
		return masterList;
	}

}
