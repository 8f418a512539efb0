/*
 * Serializable row for one skill: name, icon, level cap with 0 as unlimited, effect id, charge
 * seconds and effect prefab.
 */
using UnityEngine;

[System.Serializable]
public class SkillMaster
{
	public int skill_id; // skillのＩＤ
	public string name_key;
	public string icon_sprite;
	public int max_lv; // 最大レベル、「0」で無制限
	public int effect_id; // エフェクトテーブルＩＤ
	public float charge_sec; // チャージ時間（秒）
	public string effect_prefab;
}
