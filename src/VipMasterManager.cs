/*
 * Lazily created singleton that loads the VipMasterTable from an asset bundle in Awake and answers
 * rank queries over its rows. GetRank walks rows in list order and stops at the first whose vip_pt
 * exceeds the points, so it depends on rows being sorted by ascending vip_pt. Get and IsMaxRank
 * search by rank, and GetAll returns the loaded list itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class VipMasterManager : MasterManager
{
    static VipMasterManager _instance;
    public static VipMasterManager Instance
    {
        get
        {
            if (_instance == null)
            {
                // AddComponent runs Awake immediately, so table is loaded before Instance returns.
                _instance = new GameObject("VipMasterManager").AddComponent<VipMasterManager>();
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }

    VipMasterTable table;

    void Awake()
    {
        table = (VipMasterTable)AssetBundleManager.Instance.LoadBundleDataForScriptableObject("VipMasterTable");
    }

    /// <summary>
    /// 現在のvipポイントからランク取得
    /// </summary>
    public int GetRank(System.Numerics.BigInteger vipPt)
    {
        // Example: rows (rank 1, 0 pt) and (rank 2, 100 pt): 50 points stops at the second row and
        // returns 1, 150 passes both and returns 2; points below the first row's vip_pt return 0.
        int result = 0;
        foreach (var master in table.All)
        {
            if (master.vip_pt > vipPt)
            {
                //次のマスターの段階でポイントが足りない場合確定する
                return result;
            }
            result = master.rank;
        }

        //最大値を既に超えている場合ここに到達
        return result;
    }

    /// <summary>
    /// 全Vipデータ取得
    /// </summary>
    public List<VipMaster> GetAll()
    {
        // Returns the table's own list object, so changes made by a caller are seen by this
        // manager.
        return table.All;
    }

    /// <summary>
    /// 指定のランクのマスター取得
    /// </summary>
    public VipMaster Get(int rank)
    {
        foreach (var master in table.All)
        {
            if (master.rank == rank)
            {
                return master;
            }
        }

        // An unmatched rank gets a new default row with zero and null fields, never null.
        return new VipMaster();
    }

    /// <summary>
    /// あたえられたランクが最大ランクかどうかbool値が帰る
    /// </summary>
    public bool IsMaxRank(int rank)
    {
        foreach (var master in table.All)
        {
            // True when no row has a higher rank, including for an empty table or a rank above all
            // rows.
            if (master.rank > rank)
            {
                return false;
            }
        }

        return true;
    }
}
