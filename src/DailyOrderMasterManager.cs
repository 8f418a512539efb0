/*
 * Builds one persistent manager on first use that loads the daily order table and returns all
 * orders or one order by id.
 */
using UnityEngine;
using System.Collections.Generic;

public class DailyOrderMasterManager : MasterManager
{
    static DailyOrderMasterManager _instance = null;
    DailyOrderMasterTable table;

    public static DailyOrderMasterManager Instance
    {
        get
        {
            if (_instance == null)
            {
                //シーン上のGameObjectへアタッチ
                _instance = new GameObject("DailyOrderMasterManager").AddComponent<DailyOrderMasterManager>();
                DontDestroyOnLoad(_instance.gameObject);
            }

            return _instance;
        }
    }

    private void Awake()
    {
        table = (DailyOrderMasterTable)AssetBundleManager.Instance.LoadBundleDataForScriptableObject("DailyOrderMasterTable");
    }

    public List<DailyOrderMaster> GetAll()
    {
        return table.All;
    }

    /// <summary>
    /// Returns the first row with this id. A miss gives a new default DailyOrderMaster, never null.
    /// </summary>
    public DailyOrderMaster Get(int orderId)
    {
        foreach (var order in table.All)
        {
            if (orderId == order.order_id)
            {
                return order;
            }
        }

        return new DailyOrderMaster();
    }
}
