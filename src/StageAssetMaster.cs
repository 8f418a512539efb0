/*
 * Serializable row assigning background, ground sprite, BGM and effect to a stage range within a
 * group.
 */
using UnityEngine;

[System.Serializable]
public class StageAssetMaster
{
	public int group_id;
	public int stage_min;
	public int stage_max;
	public string bg_sprite;
	public string ground_sprite;
	public string bgm;
	public string effect_prefab;
}
