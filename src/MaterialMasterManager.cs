/*
 * Loads the material table when the singleton is first created and looks up materials by id or
 * returns the whole table.
 */
using UnityEngine;
using System.Collections.Generic;

public class MaterialMasterManager : MasterManager {

    private static MaterialMasterManager _instance;

    public static MaterialMasterManager Instance {
    	get{
    		if(_instance == null) {
    			_instance = new GameObject("MaterialMasterManager").AddComponent<MaterialMasterManager>();
    			DontDestroyOnLoad(_instance.gameObject);
    		}
    		return _instance;
		}
    }

	private MaterialMasterTable table;

	void Awake () {

		table = (MaterialMasterTable)AssetBundleManager.Instance.LoadBundleDataForScriptableObject("MaterialMasterTable");
	}

	public MaterialMaster Get(int materialId){
		foreach(MaterialMaster master in table.All){
			if(materialId == master.material_id)return master;
		}
		// An unmatched material_id yields a new default MaterialMaster, so callers never receive
		// null here.
		return new MaterialMaster();
	}

	public List<MaterialMaster> GetAll(){
		return table.All;
	}

}
