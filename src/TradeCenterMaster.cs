using UnityEngine;

/// <summary>
/// One trade; the dates are "month/day" text that TradeCenterMasterManager prefixes with the
/// current year.
/// </summary>
[System.Serializable]
public class TradeCenterMaster
{
	public string trade_type; // 加算・乗算
	public int trade_type_arg;
	public int count; // 交換回数
	public int cost; // 必要コイン
	public string date_from; // 取引可能な日時
	public string date_to; // 取引不可能になる日時
	public bool is_available; // 日付指定が無い場合はfalseを入れる
}
