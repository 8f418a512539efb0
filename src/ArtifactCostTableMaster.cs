/*
 * Serializable row tying a cost_table_id and level to resource_table_id and success_per.
 */
using UnityEngine;

[System.Serializable]
public class ArtifactCostTableMaster
{
	public int cost_table_id;
	public int lv;
	public int resource_table_id;
	public int success_per;
}
