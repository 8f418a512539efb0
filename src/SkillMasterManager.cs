/*
 * Holds the skill master table in a scene-persistent singleton. It offers lookup by skill_id, the
 * full list and the row count.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkillMasterManager : MasterManager {
	private static SkillMasterManager _instance;
	
	private SkillMasterTable table;
	
	public static SkillMasterManager Instance {
		get {
			if(_instance == null) {
				GameObject managerObject = new GameObject("SkillMasterManager");
				_instance = managerObject.AddComponent<SkillMasterManager>();
				DontDestroyOnLoad(_instance.gameObject);
			}
			return _instance;
		}
	}
	
	private void Awake () {
		table = (SkillMasterTable)AssetBundleManager.Instance.LoadBundleDataForScriptableObject("SkillMasterTable");
	}
	
	public SkillMaster Get(int skillId) {
		foreach(SkillMaster item in table.All) {
			if (item.skill_id == skillId) {
				return item;
			}
		}
		// A missing skillId is logged as an error and answered with the first row, so callers keep
		// running with a substitute skill. An empty table throws here.
		Debug.LogError("skillId:" + skillId + " is not found");
		return table.All[0];
	}

	/// <summary>
	/// スキルの先頭から順に全て.
	/// </summary>
	public List<SkillMaster> GetAll() {
		return table.All;
	}

	/// <summary>
	/// スキルの個数 get
	/// </summary>
	public int GetAllCount(){
		return table.All.Count;
	}
}
