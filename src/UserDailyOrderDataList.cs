/*
 * Serializable wrapper so SaveWrapper.SetClass can store the daily order list.
 */
using System.Collections.Generic;

/// <summary>
/// デイリーオーダーの保存用リスト（SaveWrapper.SetClassで保存するため型名とフィールド名が保存形式になる）
/// </summary>
[System.Serializable]
public class UserDailyOrderDataList {
	public List<UserDailyOrderData> list = new List<UserDailyOrderData>();
}
