/*
 * Serializable row giving an attribute's type, id, name key and icon sprite.
 */
using UnityEngine;

[System.Serializable]
public class AttributeMaster
{
	public string type;
	public int id;
	public string name_key;
	public string icon_sprite;
}
