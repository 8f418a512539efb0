/*
 * Serializable row for one daily order: description key, rank, order type and argument, required
 * count, reward resource table.
 */
using UnityEngine;

[System.Serializable]
public class DailyOrderMaster
{
	public int order_id;
	public string description_key;
	public int rank;
	public string order_type;
	public int order_type_arg;
	public int order_count;
	public int reward_resource_table_id;
}
