/// <summary>
/// Story data.
/// </summary>
public class StoryData {

	public string chara_prefab {
		get;
		set;
	}

	public string effect_prefab{
		get;
		set;
	}

	public string bg_sprite{
		get;
		set;
	}

	public string bgm{
		get;
		set;
	}

	/// <summary>
	/// Filled by StoryMasterManager.GetStoryData, with body already chosen for the current
	/// language.
	/// </summary>
	public string body{
		get;
		set;
	}
}
