using UnityEngine;

/// <summary>
/// A debug setting whose value is kept as text and parsed by type.
/// </summary>
[System.Serializable]
public class DebugDataMaster
{
	public string set_name; // 設定名
	public string type; // データ種別（今のところはfloat,bool固定）
	public int id; // ID
	public string value; // 設定ランダム
}
