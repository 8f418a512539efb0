/*
 * Loads the player status table when the singleton is first created and serves per-level rows and
 * maximum levels for the attack, money and critical status types. Enum values are mapped to the
 * type strings stored in the rows, and the maximum level of each type is computed on first request
 * and kept in a field.
 */
using UnityEngine;

public class PlayerStatusMasterManager : MasterManager {

    private static PlayerStatusMasterManager _instance;

    public static PlayerStatusMasterManager Instance {
    	get{
    		if(_instance == null) {
    			_instance = new GameObject("PlayerStatusMasterManager").AddComponent<PlayerStatusMasterManager>();
    			DontDestroyOnLoad(_instance.gameObject);
    		}
    		return _instance;
		}
    }

	private PlayerStatusMasterTable table;

	void Awake () {

		table = (PlayerStatusMasterTable)AssetBundleManager.Instance.LoadBundleDataForScriptableObject("PlayerStatusMasterTable");
	}

	public PlayerStatusMaster Get(PlayerStatusManager.PLAYER_STATUS_TYPE type,int lv){

		switch(type){
		case PlayerStatusManager.PLAYER_STATUS_TYPE.attack:
			return GetFromString("attack",lv);
		case PlayerStatusManager.PLAYER_STATUS_TYPE.money:
			return GetFromString("money",lv);
		case PlayerStatusManager.PLAYER_STATUS_TYPE.critical:
			return GetFromString("critical",lv);
		}

		// Any other enum value gets a new default PlayerStatusMaster.
		return new PlayerStatusMaster();
	}

	/// <summary>
	/// Returns the first row that matches both lv and type, or a new default row.
	/// </summary>
	private PlayerStatusMaster GetFromString(string type,int lv){
		foreach(PlayerStatusMaster master in table.All){
			if(lv == master.lv){
				if(master.type == type){
					return master;
				}
			}
		}
		return new PlayerStatusMaster();
	}

    /// <summary>
    /// Cached maximum levels; 0 means not yet computed, so a type with no rows is rescanned on
    /// every call.
    /// </summary>
    private int maxLvAttack;
    private int maxLvMoney;
    private int maxLvCritical;

	public int GetMaxLv(PlayerStatusManager.PLAYER_STATUS_TYPE type){
		int maxLv = 0;

		switch(type){
			case PlayerStatusManager.PLAYER_STATUS_TYPE.attack:
                // Example: attack rows for levels 1 to 50 set maxLvAttack to 50 on the first call,
                // and later calls skip the scan.
                if (maxLvAttack == 0)
                {
                    foreach (PlayerStatusMaster master in table.All)
                    {
                        if (master.type == "attack")
                        {
                            if (master.lv > maxLvAttack)
                            {
                                maxLvAttack = master.lv;
                            }
                        }
                    }
                }
                maxLv = maxLvAttack;
				break;
			case PlayerStatusManager.PLAYER_STATUS_TYPE.money:
                if (maxLvMoney == 0)
                {
                    foreach (PlayerStatusMaster master in table.All)
                    {
                        if (master.type == "money")
                        {
                            if (master.lv > maxLvMoney)
                            {
                                maxLvMoney = master.lv;
                            }
                        }
                    }
                }
                maxLv = maxLvMoney;
				break;
			case PlayerStatusManager.PLAYER_STATUS_TYPE.critical:
                if (maxLvCritical == 0)
                {
                    foreach (PlayerStatusMaster master in table.All)
                    {
                        if (master.type == "critical")
                        {
                            if (master.lv > maxLvCritical)
                            {
                                maxLvCritical = master.lv;
                            }
                        }
                    }
                }
                maxLv = maxLvCritical;
				break;
		}

		// Enum values outside the three cases return 0.
		return maxLv;
	}

}
