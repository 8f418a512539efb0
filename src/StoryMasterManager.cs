/*
 * Turns one story's master rows into a list of StoryData lines, choosing the body text for the
 * current language. Awake loads the table and then reads the language name from
 * StringMasterManager. lang holds "ja" until then.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Story master manager.
/// </summary>
public class StoryMasterManager : MasterManager {
	private static StoryMasterManager _instance;

	private StoryMasterTable table;

	public static StoryMasterManager Instance {
		get {
			if(_instance == null) {
				GameObject sm = new GameObject("StoryMasterManager");
				_instance = sm.AddComponent<StoryMasterManager>();
				DontDestroyOnLoad(_instance.gameObject);
			}
			return _instance;
		}
	}

	private void Awake () {
		table = (StoryMasterTable)AssetBundleManager.Instance.LoadBundleDataForScriptableObject("StoryMasterTable");
		SetLang();
	}

	void SetLang() {
		lang = StringMasterManager.Instance.GetLangName();
	}
	

	private string lang = "ja";


	/// <summary>
	/// Get the specified storyId.
	/// </summary>
	/// <param name="storyId">Story identifier.</param>
	public List<StoryData> GetStoryData(int storyId) {
		List<StoryData> list = new List<StoryData>();
		// Every row of the story is copied in table order, so the returned lines follow the stored
		// order.
		foreach(StoryMaster item in table.All) {
			if (item.story_id == storyId) {
				StoryData data = new StoryData();
				data.bgm = item.bgm;
				data.chara_prefab = item.chara_prefab;
				data.body = GetBodyByLang(item);
				data.bg_sprite = item.bg_sprite;
				data.effect_prefab = item.effect_prefab;
				list.Add(data);
			}
		}
		return list;
	}

	private string GetBodyByLang(StoryMaster master) {
		// Only "ja", "en" and "tc" have their own body column. Any other language name, such as
		// "ko" or "sc", falls back to body_ja.
		switch(lang) {
		case "ja":
			return master.body_ja;
		case "en":
			return master.body_en;
		case "tc":
			return master.body_tc;
		default:
			return master.body_ja;
		}
	}

}
