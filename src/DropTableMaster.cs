/*
 * Serializable row giving a drop table id, drop type, argument and float per.
 */
using UnityEngine;

[System.Serializable]
public class DropTableMaster
{
	public int drop_table_id;
	public string drop_type;
	public int drop_type_arg;
	public float per;
}
