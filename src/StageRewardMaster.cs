/*
 * Serializable row giving a reward type, argument and count for one stage.
 */
using UnityEngine;

[System.Serializable]
public class StageRewardMaster
{
	public int group_id;
	public int stage;
	public string reward_type;
	public int reward_type_arg;
	public int reward_count;
}
