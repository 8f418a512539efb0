/*
 * Serializable row for one event: title and description keys, effect id, order group, enemy asset
 * group and rate, and a date_from and date_to string pair.
 */
using UnityEngine;

[System.Serializable]
public class EventMaster
{
	public int event_id;
	public string title_key;
	public string desc_key;
	public int effect_id; // エフェクトＩＤ
	public int event_order_group_id; // ミッションＩＤグループＩＤ
	public int enemy_asset_group_id; // エネミーアセットグループＩＤ
	public int enemy_asset_per; // エネミーアセット使用絶対率
	public string date_from; // 開催日時（セット型）
	public string date_to; // 開催日時（セット型）
}
