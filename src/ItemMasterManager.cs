/*
 * Loads the item table when the singleton is first created and looks up items by id, falling back
 * to the first row when no item_id matches.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemMasterManager : MasterManager {

    private static ItemMasterManager _instance;

    public static ItemMasterManager Instance {
    	get{
    		if(_instance == null) {
    			_instance = new GameObject("ItemMasterManager").AddComponent<ItemMasterManager>();
    			DontDestroyOnLoad(_instance.gameObject);
    		}
    		return _instance;
		}
    }

	private ItemMasterTable table;

	void Awake () {

		table = (ItemMasterTable)AssetBundleManager.Instance.LoadBundleDataForScriptableObject("ItemMasterTable");
	}

	public ItemMaster Get(int itemId){
		foreach(ItemMaster master in table.All){
			if(itemId == master.item_id)return master;
		}
		// Indexing the first row needs a non-empty table.
		return table.All[0];
	}

	public List<ItemMaster> GetAll(){
		return table.All;
	}

}
