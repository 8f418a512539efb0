/*
 * Pairs an event order's saved user progress with its master row and parsed order type.
 * UserEventOrderData is the serialized part.
 */
using System;

// マスタとユーザーデータを合体させるみたいな処理で作ったクラス
public class EventOrderUserMasterData {
  public UserEventOrderData userData;
  public EventOrderMaster masterData;
  public EventManager.ORDER_TYPE orderType;
}

// ユーザーの注文データ
[Serializable]
public class UserEventOrderData {
  public int event_id;
  public int group_id;
  public int order_id;
  public int count;
  public int year;
  public EventManager.ORDER_STATUS status;
}
