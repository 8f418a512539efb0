/*
 * Serializable row giving an enemy type's hp, coin, relic and is_metal flag.
 */
using UnityEngine;

[System.Serializable]
public class EnemyMaster
{
	public string enemy_type; // 敵種別
	public float hp; // 敵のHP
	public int coin; // 敵が持つコインの量
	public float relic; // 敵が持っているレリックの量
	public bool is_metal;
}
