/*
 * Serializable row configuring one dungeon: display keys and image, stage limits, prestage timing
 * and reward type, float multipliers for enemy hp, coin and relic, group ids shared with other
 * group-keyed tables, a date_from and date_to string pair, and availability flags.
 */
using UnityEngine;

[System.Serializable]
public class DungeonMaster
{
	public int dungeon_id;
	public bool is_default;
	public string image;
	public string name_key;
	public string desc_key;
	public string enemy_name_key;
	public int max_stage;
	public string max_stage_text_key;
	public int prestage_available_stage;
	public double prestage_interval_sec;
	public string prestage_reward_type;
	public float enemy_hp_coef;
	public float enemy_coin_coef;
	public float enemy_relic_coef;
	public int skill_random_group_id;
	public int effect_group_id;
	public int stage_asset_group_id;
	public int enemy_asset_group_id;
	public int stage_reward_group_id;
	public int story_condition_group_id;
	public int special_dialog_group_id;
	public string date_from;
	public string date_to;
	public int defualt_stage_progress_condition;
	public bool is_available;
}
