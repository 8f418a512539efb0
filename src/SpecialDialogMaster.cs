/*
 * Serializable row for one dialog within a group: the stage range and minimum prestage count that
 * gate it, timing type, prefab, image, text, button and action types, OS string, reward, and two
 * flags.
 */
using UnityEngine;

[System.Serializable]
public class SpecialDialogMaster
{
	public int group_id;
	public string id;
	public int stage_min;
	public int stage_max;
	public int prestage_count_min;
	public string timing_type;
	public string dialog_prefab;
	public string image;
	public string text_key;
	public string button_type;
	public string button_title_key_1;
	public string button_title_key_2;
	public string action_type;
	public string os;
	public string reward_type;
	public int reward_type_arg;
	public bool is_action_reward;
	public bool is_version_up_reset;
}
