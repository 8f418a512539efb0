/*
 * Loads the level-up cost table when the singleton is first created and finds the row for a type
 * and percent pair.
 */
using UnityEngine;

public class LvUpPercentCostMasterManager : MasterManager {

    private static LvUpPercentCostMasterManager _instance;

    public static LvUpPercentCostMasterManager Instance {
    	get{
    		if(_instance == null) {
    			_instance = new GameObject("LvUpPercentCostMasterManager").AddComponent<LvUpPercentCostMasterManager>();
    			DontDestroyOnLoad(_instance.gameObject);
    		}
    		return _instance;
		}
    }

	private LvUpPercentCostMasterTable table;

	void Awake () {

		table = (LvUpPercentCostMasterTable)AssetBundleManager.Instance.LoadBundleDataForScriptableObject("LvUpPercentCostMasterTable");
	}

	/// <summary>
	/// Both type and percent must match, and the first such row wins; a miss returns a new default
	/// LvUpPercentCostMaster instead of null.
	/// </summary>
	public LvUpPercentCostMaster Get(string type,int percent){
		foreach(LvUpPercentCostMaster master in table.All){
			if(master.type == type){
				if(master.percent == percent){
					return master;
				}
			}
		}
		return new LvUpPercentCostMaster();
	}

}
