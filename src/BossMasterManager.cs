/*
 * Builds one persistent manager on first use over the boss table. It answers whether a stage has a
 * boss, which boss that is, and which boss is the first at or after a stage.
 */
using UnityEngine;

public class BossMasterManager : MasterManager
{
    static BossMasterManager _instance = null;
    BossMasterTable table;

    public static BossMasterManager Instance
    {
        get
        {
            if (_instance == null)
            {
                //シーン上のGameObjectへアタッチ
                _instance = new GameObject("BossMasterManager").AddComponent<BossMasterManager>();
                DontDestroyOnLoad(_instance.gameObject);
            }

            return _instance;
        }
    }

    private void Awake()
    {
        table = (BossMasterTable)AssetBundleManager.Instance.LoadBundleDataForScriptableObject("BossMasterTable");
    }

    public bool IsBossStage(int stage)
    {
        foreach (var boss in table.All)
        {
            if (stage == boss.stage)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A miss returns a new default BossMaster, so call IsBossStage first when a miss must be told
    /// apart from a real row.
    /// </summary>
    public BossMaster Get(int stage)
    {
        foreach (var boss in table.All)
        {
            if (stage == boss.stage)
            {
                return boss;
            }
        }

        return new BossMaster();
    }

    /// <summary>
    /// Returns the first row in table order whose stage is at or above the given one. That is the
    /// nearest upcoming boss only when rows are sorted by stage. Past the last boss it returns the
    /// last row, and an empty table throws there.
    /// </summary>
    public BossMaster GetNearestData(int stage)
    {
        foreach (var boss in table.All)
        {
            if (boss.stage >= stage)
            {
                return boss;
            }
        }

        return table.All[table.All.Count - 1];
    }
}
