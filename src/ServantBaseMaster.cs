/*
 * Serializable row per level: attack, resource table, limit break flag, success_per.
 */
using UnityEngine;

[System.Serializable]
public class ServantBaseMaster
{
	public int lv;
	public float attack;
	public int resource_table_id;
	public bool is_limit_break;
	public int success_per; // 成功確率
}
