/*
 * Loads dungeon effect rows grouped by group id and returns either a whole group or one effect
 * within it.
 */
using UnityEngine;
using System.Collections.Generic;

public class DungeonEffectMasterManager : MasterManager
{
    static DungeonEffectMasterManager _instance = null;
    DungeonEffectMasterTable table;

    public static DungeonEffectMasterManager Instance
    {
        get
        {
            if (_instance == null)
            {
                //シーン上のGameObjectへアタッチ
                _instance = new GameObject("DungeonEffectMasterManager").AddComponent<DungeonEffectMasterManager>();
                DontDestroyOnLoad(_instance.gameObject);
            }

            return _instance;
        }
    }

    private void Awake()
    {
        table = (DungeonEffectMasterTable)AssetBundleManager.Instance.LoadBundleDataForScriptableObject("DungeonEffectMasterTable");
    }

    /// <summary>
    /// Returns the group's rows in table order in a fresh list, which is empty when the group is
    /// unknown.
    /// </summary>
    public List<DungeonEffectMaster> GetListFromGroupId(int groupId)
    {
        List<DungeonEffectMaster> retList = new List<DungeonEffectMaster>();
        foreach (var master in table.All)
        {
            if (groupId == master.group_id)
            {
                retList.Add(master);
            }
        }
        return retList;
    }

    /// <summary>
    /// Both ids must match, and with duplicates the first row wins. A miss returns a new default
    /// DungeonEffectMaster rather than null.
    /// </summary>
    public DungeonEffectMaster GetFromGroupIdEffectId(int groupId, int effectId)
    {
        foreach (var master in table.All)
        {
            if (groupId == master.group_id && effectId == master.effect_id)
            {
                return master;
            }
        }

        return new DungeonEffectMaster();
    }
}
