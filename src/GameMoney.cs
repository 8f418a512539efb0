/*
 * Stores each currency balance as a BigInteger in the save store, keyed by a fixed prefix plus the
 * type name, with MONEY and DUNGEON_PT also keyed by the current dungeon id. Add, Use and IsHave
 * go through Get, and Add and Use write through Set, which clamps negatives to zero and sends
 * OnGameMoneyChanged. GOD_BALL change notices can be switched off.
 */
using UnityEngine;
using System.Collections;
using System.Text;
using System.Numerics;
public class GameMoney : MonoBehaviour
{
  const string SAVE_KEY = "GAME_MONEY_STRING_SAVE_KEY";

  public enum TYPE
  {
    NONE = 0,
    MONEY,
    IAP_ITEM,
    RELIC,
    GOD_JUICE,
    DUNGEON_PT,
    GOD_BALL,
    VIP_PT,
  }

  public static BigInteger Get(GameMoney.TYPE type = GameMoney.TYPE.MONEY)
  {
    return SaveWrapper.GetBigInteger(GetSaveKey(type));
  }

  public static void Set(BigInteger num, GameMoney.TYPE type = GameMoney.TYPE.MONEY)
  {
    // Clamping means Add(-8) on a balance of 5 stores 0, not -3.
    if(num < 0)
    {
      num = 0;
    }
    SaveWrapper.SetBigInteger(GetSaveKey(type), num);
    
    // While the flag is off, GOD_BALL writes are saved silently.
    if(type != TYPE.GOD_BALL || isSendGodBallChangedToObserver)
    {
      SendGameMoneyChangedToObserver(type, num);
    }
  }
  static void SendGameMoneyChangedToObserver(GameMoney.TYPE type, BigInteger num)
  {
    Hashtable table = new Hashtable();
    table.Add("TYPE", type);
    table.Add("VALUE", num);
    NotificationManager.Instance.Notify("OnGameMoneyChanged", table);
  }

  public static void Add(BigInteger addNum, GameMoney.TYPE type = GameMoney.TYPE.MONEY)
  {
    BigInteger num = GameMoney.Get(type);
    BigInteger setNum = num + addNum;
    GameMoney.Set(setNum, type);
    if (Define.DEBUG_MODE == false)
    {
      return;
    }
    if (type == TYPE.GOD_BALL)
    {
      Dialog.ShowTitleDialog("いま、神玉が" + addNum.ToString() + "個増えました");
    }
  }

  public static bool IsHave(BigInteger checkNum, GameMoney.TYPE type = GameMoney.TYPE.MONEY)
  {
    return GameMoney.Get(type) >= checkNum;
  }

  public static bool Use(BigInteger useNum, GameMoney.TYPE type = GameMoney.TYPE.MONEY)
  {
    // Zero or negative amounts report success without changing anything.
    if (useNum < 1)
    {
      return true;
    }
    BigInteger myNum = GameMoney.Get(type) - useNum;
    // With balance 3, Use(5) gives -2, so it fails and nothing is saved or sent.
    if (myNum < 0)
    {
      return false;
    }
    GameMoney.Set(myNum, type);
    var table = new Hashtable() 
    {
      {"TYPE", type},
      {"VALUE", useNum},
    };
    // Observers get OnGameMoneyChanged from Set first, then this notice carrying the amount spent.
    NotificationManager.Instance.Notify("OnGameMoneyUsed", table);

    if (type == GameMoney.TYPE.IAP_ITEM)
    {
      AnalyticsManager.Instance.SendEvent("UseRuby", "count", useNum, AnalyticsManager.SEND_TYPE.ALL);
    }

    return true;
  }

  private static string GetSaveKey(GameMoney.TYPE type = GameMoney.TYPE.MONEY)
  {
    // The builder is shared static state, so it is emptied before each key is built.
    stringBuilder.Length = 0;
    switch (type)
    {
      case TYPE.MONEY:
      // These types keep a separate balance for each dungeon id.
      case TYPE.DUNGEON_PT:
        return stringBuilder
          .Append(GameMoney.SAVE_KEY)
          .Append(type.ToString())
          .Append(GlobalSaveDataManager.Instance.GetCurrentDungeonId().ToString())
          .ToString();
    }

    return stringBuilder
      .Append(GameMoney.SAVE_KEY)
      .Append(type.ToString())
      .ToString();
  }

  static StringBuilder stringBuilder = new StringBuilder();
  static bool isSendGodBallChangedToObserver = true;
  public static void SetIsSendGodBallChangedToObserver(bool flag)
  {
    isSendGodBallChangedToObserver = flag;
    // Re-enabling sends the current GOD_BALL balance once, covering writes made while notices were
    // off.
    if(flag == true)
    {
      SendGameMoneyChangedToObserver(GameMoney.TYPE.GOD_BALL, GameMoney.Get(GameMoney.TYPE.GOD_BALL));
    }
  }
}
