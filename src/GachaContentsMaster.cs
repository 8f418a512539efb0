/*
 * Serializable weighted entry naming one contents type and id within a gacha contents group.
 */
using UnityEngine;

[System.Serializable]
public class GachaContentsMaster
{
	public int gacha_contents_id; // ガチャオーダリンググループＩＤ
	public string contents_type; // ガチャ対象種別
	public int contents_id; // ガチャコンテンツＩＤ
	public int weight; // ＩＤ別氏賞率
}
