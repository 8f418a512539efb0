/*
 * Builds one persistent manager on first use that loads the artifact cost table from an asset
 * bundle and looks up rows by cost table id and level. Reading Instance creates the GameObject,
 * and AddComponent runs Awake at once, so the table is loaded before the first query.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArtifactCostTableMasterManager : MasterManager
{
    static ArtifactCostTableMasterManager _instance = null;
    ArtifactCostTableMasterTable table;

    public static ArtifactCostTableMasterManager Instance
    {
        get
        {
            if (_instance == null)
            {
                //シーン上のGameObjectへアタッチ
                _instance = new GameObject("ArtifactCostTableMasterManager").AddComponent<ArtifactCostTableMasterManager>();
                DontDestroyOnLoad(_instance.gameObject);
            }

            return _instance;
        }
    }

    private void Awake()
    {
        table = (ArtifactCostTableMasterTable)AssetBundleManager.Instance.LoadBundleDataForScriptableObject("ArtifactCostTableMasterTable");
    }

    public List<ArtifactCostTableMaster> GetAll()
    {
        return table.All;
    }

    /// <summary>
    /// Scans the rows in table order and returns the first one that matches both the cost table id
    /// and the level. With no match it returns a new, default-filled instance, never null.
    /// </summary>
    public ArtifactCostTableMaster Get(int costTableId, int lv)
    {
        for (int i = 0; i < table.All.Count; i++)
        {
            var master = table.All[i];
            if (master.cost_table_id == costTableId && master.lv == lv)
            {
                return master;
            }
        }
        return new ArtifactCostTableMaster();
    }
}
