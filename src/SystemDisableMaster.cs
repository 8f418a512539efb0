/*
 * Serializable row giving a category, type, dungeon, prestage and stage range.
 */
using UnityEngine;

[System.Serializable]
public class SystemDisableMaster
{
	public string category; // カテゴリ
	public string type; // 種別
	public int dungeon_id;
	public int prestage;
	public int stage_min;
	public int stage_max;
}
