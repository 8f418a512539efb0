/*
 * Serializable menu option for a gacha: name, image, draw count, price, contents group and
 * guarantee type, argument and count.
 */
using UnityEngine;

[System.Serializable]
public class GachaMenuMaster
{
	public int gacha_id; // ガチャＩＤ
	public string name_key;
	public string image;
	public int gacha_count;
	public int price;
	public int gacha_contents_id; // ガチャオーダリンググループＩＤ
	public string guarantee_type;
	public int guarantee_arg;
	public int guarantee_count;
}
