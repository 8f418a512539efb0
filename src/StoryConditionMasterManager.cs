/*
 * Holds the story condition master table in a scene-persistent singleton. It supports lookup by
 * story_id, lookup by condition type within a group, and the full list.
 */
using System.Collections.Generic;
using UnityEngine;

public class StoryConditionMasterManager : MasterManager {
	private static StoryConditionMasterManager _instance;
	
	private StoryConditionMasterTable table;
	
	public static StoryConditionMasterManager Instance {
		get {
			if(_instance == null) {
				GameObject scmm = new GameObject("StoryConditionMasterManager");
				_instance = scmm.AddComponent<StoryConditionMasterManager>();
				DontDestroyOnLoad(_instance.gameObject);
			}
			return _instance;
		}
	}
	
	private void Awake () {
		table = (StoryConditionMasterTable)AssetBundleManager.Instance.LoadBundleDataForScriptableObject("StoryConditionMasterTable");
	}
	
	public StoryConditionMaster Get(int storyId) {
		// Returns the first row with the given story_id. When none matches, a new default
		// StoryConditionMaster is returned instead of null.
		foreach(StoryConditionMaster item in table.All) {
			if(item.story_id == storyId) {
				return item;	
			}	
		}
		return new StoryConditionMaster();
	}
	
	public List<StoryConditionMaster> GetListFromTypeAndGroupId(string type,int groupId) {
		List<StoryConditionMaster> returnList = new List<StoryConditionMaster>();
		foreach(StoryConditionMaster item in table.All) {
			// Both group_id and condition_type must match, and the string comparison is ordinal
			// and case-sensitive.
			if(item.group_id == groupId && item.condition_type == type) {
				returnList.Add(item);
			}
		}
		return returnList;
	}

	/// <summary>
	/// StoryConditionMaster先頭から順に全て.
	/// </summary>
	/// <returns>The all.</returns>
	public List<StoryConditionMaster> GetAll() {
		return table.All;
	}
}
