/*
 * A single persistent instance chooses between the story and stage scenes and carries the chosen
 * story across the load. ExecSecneChange or DebugPlayStory stores the story id and condition type.
 * The story scene reads them through GetPlayingStoryData, and OnStoryEnd marks the story read and
 * loads the stage.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// シーン遷移とストーリー再生の管理 (シーンをまたいで残る)
/// ストーリーは StoryConditionMaster (現在のダンジョンのグループ、condition_type = 遷移元) の
/// condition_arg にステージ数 (PRESTAGE はプレステージ回数) が達していて、まだ見ていないものを再生する
/// </summary>
public class SceneManager : MonoBehaviour
{
	private static SceneManager _instance;

	public static SceneManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new GameObject("SceneManager").AddComponent<SceneManager>();
			}
			return _instance;
		}
	}

	// 遷移元 (StoryConditionMaster の condition_type と同じ名前)
	public enum FROM_TYPE
	{
		TITLE,
		STAGE,
		PRESTAGE,
	}

	int playingStoryId;				// 再生中のストーリーID
	string playingStoryFromType;	// 再生中のストーリーの condition_type
	bool isStoryEnding;				// ストーリー終了処理済み

	void Awake()
	{
		// The first instance is kept and marked DontDestroyOnLoad, and any later one destroys
		// itself.
		if (_instance == null)
		{
			_instance = this;
		}
		else if (_instance != this)
		{
			// シーンに置かれた2つ目は破棄
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// シーン遷移。再生できるストーリーがあればストーリーシーン、なければステージシーンへ
	/// </summary>
	public void ExecSecneChange(FROM_TYPE fromType, string arg = null)
	{
		// With stage 30 and unseen conditions at 10, 25 and 40, the story for 10 plays now, and
		// the one for 25 plays on a later change after 10 is marked read.
		var condition = GetPlayableStoryCondition(fromType);
		if (condition != null)
		{
			SetPlayingStory(condition.story_id, condition.condition_type);
			Application.LoadLevel("story");
		}
		else
		{
			Application.LoadLevel("stage");
		}
	}

	public bool IsExistPlayableStory(FROM_TYPE fromType)
	{
		return GetPlayableStoryCondition(fromType) != null;
	}

	/// <summary>
	/// 次にストーリーを再生するステージ番号 (無い時は0)
	/// </summary>
	public int GetNextStoryPlayStage()
	{
		int currentStage = GlobalSaveDataManager.Instance.GetCurrentStage();
		int nextStage = 0;
		foreach (var condition in GetUnseenConditionList(FROM_TYPE.STAGE))
		{
			// Picks the smallest condition_arg above the current stage, with 0 meaning none found
			// yet; stage 30 with 25, 40 and 55 gives 40.
			if (condition.condition_arg > currentStage && (nextStage == 0 || condition.condition_arg < nextStage))
				nextStage = condition.condition_arg;
		}
		return nextStage;
	}

	public int GetPlayingStoryId()
	{
		return playingStoryId;
	}

	public string GetPlayingStoryFromType()
	{
		return playingStoryFromType;
	}

	/// <summary>
	/// 再生するストーリーデータ。ストーリーシーンの開始時に呼ばれるので、ここから終了処理を受け付ける
	/// </summary>
	public List<StoryData> GetPlayingStoryData()
	{
		// Clearing the flag here lets OnStoryEnd run again for this playback.
		isStoryEnding = false;
		return StoryMasterManager.Instance.GetStoryData(playingStoryId);
	}

	/// <summary>
	/// ストーリー終了 (毎フレーム呼ばれるので1回だけ処理する)。既読にしてステージへ
	/// </summary>
	public void OnStoryEnd()
	{
		if (isStoryEnding)
			return;
		isStoryEnding = true;

		// playingStoryId stays 0 until a story is set, and in that case no read flag is written.
		if (playingStoryId != 0)
			GlobalSaveDataManager.Instance.SetStoryFlag(playingStoryId, true);

		Application.LoadLevel("stage");
	}

	public void DebugPlayStory(int storyId)
	{
		SetPlayingStory(storyId, StoryConditionMasterManager.Instance.Get(storyId).condition_type);
		Application.LoadLevel("story");
	}

	void SetPlayingStory(int storyId, string fromType)
	{
		playingStoryId = storyId;
		playingStoryFromType = fromType;
		isStoryEnding = false;
	}

	/// <summary>
	/// 条件を満たしている未読ストーリーのうち、条件値が一番小さいもの (無い時は null)
	/// </summary>
	StoryConditionMaster GetPlayableStoryCondition(FROM_TYPE fromType)
	{
		// PRESTAGE conditions compare against the prestage count, while TITLE and STAGE compare
		// against the current stage.
		int count = (fromType == FROM_TYPE.PRESTAGE) ? GlobalSaveDataManager.Instance.GetPrestageCount() : GlobalSaveDataManager.Instance.GetCurrentStage();
		StoryConditionMaster playable = null;
		foreach (var condition in GetUnseenConditionList(fromType))
		{
			// The strict < keeps the first row when two rows share a condition_arg.
			if (condition.condition_arg <= count && (playable == null || condition.condition_arg < playable.condition_arg))
				playable = condition;
		}
		return playable;
	}

	List<StoryConditionMaster> GetUnseenConditionList(FROM_TYPE fromType)
	{
		int groupId = DungeonMasterManager.Instance.Get(GlobalSaveDataManager.Instance.GetCurrentDungeonId()).story_condition_group_id;
		// The enum name is used as the condition_type string, for example PRESTAGE.
		var list = StoryConditionMasterManager.Instance.GetListFromTypeAndGroupId(fromType.ToString(), groupId);
		list.RemoveAll(condition => GlobalSaveDataManager.Instance.GetStoryFlag(condition.story_id));
		return list;
	}
}
