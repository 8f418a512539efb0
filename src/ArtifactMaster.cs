/*
 * Serializable row for one artifact: rarity, text keys, sprites, level cap, cost, effect id,
 * duplicate reward and cost table id.
 */
using UnityEngine;

[System.Serializable]
public class ArtifactMaster
{
	public int artifact_id; // aritifactのＩＤ
	public int sort_id; // ソート用ＩＤ
	public int rarity;
	public string name_key;
	public string desc_key;
	public string icon_sprite;
	public string bg_sprite;
	public string frame_sprite;
	public int max_lv;
	public int cost;
	public int effect_id; // エフェクトテーブルＩＤ
	public int duplicate_reward;
	public int cost_table_id;
}
