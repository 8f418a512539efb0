/*
 * Serializable row for a grouped effect with max level, cost_base and cost_coef.
 */
using UnityEngine;

[System.Serializable]
public class DungeonEffectMaster
{
	public int group_id;
	public int effect_id;
	public int max_lv;
	public int cost_base;
	public int cost_coef;
}
