/*
 * Serializable row per status type and level, with value and cost kept as strings.
 */
using UnityEngine;

[System.Serializable]
public class PlayerStatusMaster
{
	public string type;
	public int lv;
	public string value;
	public string cost;
	public bool is_limit_break;
	public bool is_multiple_text;
}
