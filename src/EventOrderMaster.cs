/*
 * Serializable row for one order inside an event order group, with type, required count and reward
 * resource table.
 */
using UnityEngine;

[System.Serializable]
public class EventOrderMaster
{
	public int group_id;
	public int order_id;
	public string description_key;
	public string order_type;
	public int order_type_arg;
	public int order_count;
	public int reward_resource_table_id;
}
