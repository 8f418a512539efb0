/*
 * Serializable row selecting an enemy's prefab, sprite and effect within a group for a stage_min
 * to stage_max range, with a weight.
 */
using UnityEngine;

[System.Serializable]
public class EnemyAssetMaster
{
	public int group_id;
	public string enemy_type;
	public int stage_min;
	public int stage_max;
	public string prefab;
	public string sprite;
	public string effect_prefab;
	public int weight;
}
