/*
 * Serializable row: one resource type, argument and count inside a resource table.
 */
using UnityEngine;

[System.Serializable]
public class ResourceTableMaster
{
	public int resource_table_id;
	public string resource_type;
	public int resource_type_arg;
	public int count;
}
