/*
 * Serializable row giving a material's id, name key and icon sprite.
 */
using UnityEngine;

[System.Serializable]
public class MaterialMaster
{
	public int material_id; // オーダー内容ID
	public string name_key;
	public string icon_sprite;
}
