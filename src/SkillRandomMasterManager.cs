/*
 * Splits one group's skill random master rows into a forced set and a random pool, based on the
 * current prestage count and the next skill number. GetForceList and GetRandomList apply the same
 * IsForce test with opposite outcomes. For the same arguments, each row of the group therefore
 * lands in exactly one of the two lists. The table is loaded in Awake of the lazily created
 * singleton.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkillRandomMasterManager : MasterManager {
	private static SkillRandomMasterManager _instance;
	
	private SkillRandomMasterTable table;
	
	public static SkillRandomMasterManager Instance {
		get {
			if(_instance == null) {
				GameObject managerObject = new GameObject("SkillRandomMasterManager");
				_instance = managerObject.AddComponent<SkillRandomMasterManager>();
				DontDestroyOnLoad(_instance.gameObject);
			}
			return _instance;
		}
	}
	
	private void Awake () {
		table = (SkillRandomMasterTable)AssetBundleManager.Instance.LoadBundleDataForScriptableObject("SkillRandomMasterTable");
	}

	/// <summary>
	/// 指定したgroup_idのうち、強制出現の対象ではないもの
	/// のリストを返す。
	/// </summary>
	/// <returns>The probability list.</returns>
	/// <param name="groupId">Group identifier.</param>
	/// <param name="currentPrestageCount">Current prestage count.</param>
	public List<SkillRandomMaster> GetRandomList(int groupId,int currentPrestageCount,int nextSkillNo) {
		List<SkillRandomMaster> resultList = new List<SkillRandomMaster>();
		for(int i=0;i<table.All.Count;i++) {
			SkillRandomMaster item = table.All[i];
			if(item.group_id == groupId && !IsForce(item,currentPrestageCount,nextSkillNo) ) {
				resultList.Add(item);
			}
		}
		return resultList;
	}

	/// <summary>
	/// 指定したgroup_idは、force_pop_prestage_countがcurrent_prestage_countであり、```且つ```force_pop_skill_noが
	/// 指定したnextSkillNoのままリストを返す。
	/// </summary>
	/// <returns>The force list.</returns>
	/// <param name="groupId">Group identifier.</param>
	/// <param name="currentPrestageCount">Current prestage count.</param>
	public List<SkillRandomMaster> GetForceList(int groupId,int currentPrestageCount,int nextSkillNo) {
		List<SkillRandomMaster> resultList = new List<SkillRandomMaster>();
		for(int i=0;i<table.All.Count;i++) {
			SkillRandomMaster item = table.All[i];
			if(item.group_id == groupId && IsForce(item,currentPrestageCount,nextSkillNo)) {
				resultList.Add(item);
			}
		}
		return resultList;
	}

	/// <summary>
	/// A row is forced only when force_pop_skill_no is nonzero, equals nextSkillNo, and
	/// force_pop_prestage_count equals currentPrestageCount. A zero skill number marks a row that
	/// is never forced. For example, a row with skill no 3 and prestage 2 is forced for (prestage
	/// 2, skill 3), but it sits in the random pool for (prestage 1, skill 3).
	/// </summary>
	private bool IsForce(SkillRandomMaster master,int currentPrestageCount,int nextSkillNo) {
		if(master.force_pop_skill_no == 0) {
			return false;
		}
		if(master.force_pop_skill_no == nextSkillNo && master.force_pop_prestage_count == currentPrestageCount) {
			return true;
		}
		return false;
	}
}
