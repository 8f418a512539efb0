/*
 * Holds the stage reward master table in a singleton that survives scene loads and returns the
 * rows of one reward group. Unlike the other managers shown, it derives from MonoBehaviour
 * directly rather than from MasterManager.
 */
using System.Collections.Generic;
using UnityEngine;

public class StageRewardMasterManager : MonoBehaviour {
	private static StageRewardMasterManager _instance;

	private StageRewardMasterTable table;

	public static StageRewardMasterManager Instance {
		get {
			if(_instance == null) {
				GameObject srm = new GameObject("StageRewardMasterManager");
				_instance = srm.AddComponent<StageRewardMasterManager>();
				DontDestroyOnLoad(_instance.gameObject);
			}
			return _instance;
		}
	}

	private void Awake () {
		table = (StageRewardMasterTable)AssetBundleManager.Instance.LoadBundleDataForScriptableObject("StageRewardMasterTable");
	}

	/// <summary>
	/// Gets the list from group identifier.
	/// </summary>
	/// <returns>The list from group identifier.</returns>
	/// <param name="groupId">Group identifier.</param>
	public List<StageRewardMaster> GetListFromGroupId(int groupId) {
		// Collects every row whose group_id matches, in table order. An unknown group gives an
		// empty list, never null.
		List<StageRewardMaster> resultList = new List<StageRewardMaster>();
		foreach(StageRewardMaster item in table.All) {
			if(item.group_id == groupId) {
				resultList.Add(item);
			}
		}
		return resultList;
	}
}
