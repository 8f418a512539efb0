/*
 * Serializable row for one config entry: type, title key, icon, section index.
 */
using UnityEngine;

[System.Serializable]
public class ConfigMaster
{
	public string type;
	public string title_key;
	public string icon_sprite;
	public int section_index;
}
