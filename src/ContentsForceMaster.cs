/*
 * Serializable row keyed by id, with category, type, dungeon, prestage, stage and exec_num.
 */
using UnityEngine;

[System.Serializable]
public class ContentsForceMaster
{
	public int id;
	public string category;
	public string type;
	public int dungeon_id;
	public int prestage;
	public int stage;
	public int exec_num;
}
