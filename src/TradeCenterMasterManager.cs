/*
 * Lazily created singleton that loads the TradeCenterMasterTable from an asset bundle in Awake and
 * filters its rows. GetAvailableList keeps rows whose is_available is true and whose date window
 * contains the current local time, and GetListFromType narrows that result to one trade_type. The
 * stored dates carry no year, so the current year is prefixed before each parse.
 */
using System.Collections.Generic;
using UnityEngine;

public class TradeCenterMasterManager : MasterManager
{
    static TradeCenterMasterManager _instance;
    public static TradeCenterMasterManager Instance
    {
        get
        {
            if (_instance == null)
            {
                // AddComponent on the new active GameObject runs Awake at once, so the table is
                // loaded before Instance first returns.
                _instance = new GameObject("TradeCenterMasterManager").AddComponent<TradeCenterMasterManager>();
                // Keeps the manager and its loaded table alive across scene loads.
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }

    TradeCenterMasterTable table;

    void Awake()
    {
        table = (TradeCenterMasterTable)AssetBundleManager.Instance.LoadBundleDataForScriptableObject("TradeCenterMasterTable");
    }

    /// <summary>
    /// Result is a new list; an unknown type yields an empty list.
    /// </summary>
    public List<TradeCenterMaster> GetListFromType(string type)
    {
        var result = new List<TradeCenterMaster>();
        var list   = GetAvailableList();
        foreach (var item in list)
        {
            if (item.trade_type != type)
            {
                continue;
            }
            result.Add(item);
        }

        return result;
    }

    public List<TradeCenterMaster> GetAvailableList()
    {
        var result = new List<TradeCenterMaster>();

        foreach (var master in table.All)
        {
            if (!master.is_available)
            {
                continue;
            }

            if (!this.IsAvailableDate(master))
            {
                continue;
            }

            result.Add(master);
        }

        return result;
    }

    /// <summary>
    /// 現在取引可能期間か.(trueの場合は取引可能）
    /// </summary>
    public bool IsAvailableDate(TradeCenterMaster master)
    {
        // If either end is an empty string, the row has no window and stays open whenever
        // is_available is true.
        if (master.date_to == string.Empty || master.date_from == string.Empty)
        {
            return true;
        }

        // Start is inclusive: a row opens at exactly date_from.
        if (this.GetCurrentYearDateTime(master.date_from) > System.DateTime.Now)
        {
            //開始時間より前なら取引不可能
            return false;
        }

        // End is exclusive: at exactly date_to the row is already closed. Both ends use the
        // current year, so when date_to falls before date_from in the calendar, no moment passes
        // both checks.
        if (this.GetCurrentYearDateTime(master.date_to) <= System.DateTime.Now)
        {
            //終了時間より後なら取引不可能
            return false;
        }

        return true;
    }

    /// <summary>
    /// 現在の年月に変換したもの
    /// </summary>
    System.DateTime GetCurrentYearDateTime(string dateText)
    {
        // The year and a slash are prefixed to the text, which must then parse with
        // Convert.ToDateTime under the current culture; if it does not, the call throws.
        dateText = System.DateTime.Now.Year + "/" + dateText;

        //DateTime型に変換する
        return System.Convert.ToDateTime(dateText);
    }
}
