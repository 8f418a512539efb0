using System;
using System.Collections.Generic;

// イベントオーダーの保存用リスト（SaveWrapper.SetClassで保存するため型名とフィールド名が保存形式になる）
[Serializable]
public class UserEventOrderDataList {
  public List<UserEventOrderData> list = new List<UserEventOrderData>();
}
