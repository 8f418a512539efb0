/*
 * Serializable wrapper so SaveWrapper.SetClass can store the event order list.
 */
using System.Collections.Generic;

/// <summary>
/// イベントオーダーの保存用リスト（SaveWrapper.SetClassで保存するため型名とフィールド名が保存形式になる）
/// </summary>
[System.Serializable]
public class UserEventOrderDataList {
	public List<UserEventOrderData> list = new List<UserEventOrderData>();
}
