/*
 * Serializable row for a gacha: image, condition type and argument, date strings.
 */
using UnityEngine;

[System.Serializable]
public class GachaMaster
{
	public int gacha_id; // ガチャＩＤ
	public string image;
	public string condition_type;
	public int condition_arg;
	public string date_from;
	public string date_to;
}
