/*
 * Serializable row linking a story id to a condition type and argument.
 */
using UnityEngine;

[System.Serializable]
public class StoryConditionMaster
{
	public int group_id;
	public int story_id;
	public string condition_type;
	public int condition_arg;
}
