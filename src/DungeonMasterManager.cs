/*
 * Loads the dungeon table and picks out one dungeon by id, the default dungeon, or the dungeons
 * open now. A dungeon counts as open when it is not the default, its is_available flag is set, and
 * the local clock falls inside its date window.
 */
using UnityEngine;
using System.Collections.Generic;

public class DungeonMasterManager : MasterManager
{
    static DungeonMasterManager _instance = null;
    DungeonMasterTable table;

    public static DungeonMasterManager Instance
    {
        get
        {
            if (_instance == null)
            {
                //シーン上のGameObjectへアタッチ
                _instance = new GameObject("DungeonMasterManager").AddComponent<DungeonMasterManager>();
                DontDestroyOnLoad(_instance.gameObject);
            }

            return _instance;
        }
    }

    private void Awake()
    {
        table = (DungeonMasterTable)AssetBundleManager.Instance.LoadBundleDataForScriptableObject("DungeonMasterTable");
    }

    /// <summary>
    /// Returns the first row with this id, or a new default DungeonMaster when none matches.
    /// </summary>
    public DungeonMaster Get(int deungeonId)
    {
        foreach (var master in table.All)
        {
            if (master.dungeon_id == deungeonId)
            {
                return master;
            }
        }

        return new DungeonMaster();
    }

    /// <summary>
    /// Returns the first row flagged is_default; with none, it returns a new default DungeonMaster.
    /// </summary>
    public DungeonMaster GetDefaultData()
    {
        foreach (var master in table.All)
        {
            if (master.is_default)
            {
                return master;
            }
        }

        return new DungeonMaster();
    }

    public List<DungeonMaster> GetAvailableDungeonList()
    {
        List<DungeonMaster> retList = new List<DungeonMaster>();

        foreach (var master in table.All)
        {
            if(master.is_default)
            {
                continue;
            }

            if (!master.is_available)
            {
                continue;
            }

            if (!IsAvailableDate(master))
            {
                continue;
            }

            retList.Add(master);
        }

        return retList;
    }

    /// <summary>
    /// An empty date_to means there is no window, so date_from is not read. Otherwise the window
    /// includes date_from and excludes date_to: for a window from the 1st to the 8th, the 8th at
    /// that exact time is already closed. Both strings go through Convert.ToDateTime with the
    /// current culture and are compared with the local DateTime.Now. A string it cannot parse
    /// throws FormatException.
    /// </summary>
    public bool IsAvailableDate(DungeonMaster master)
    {
        if (master.date_to == string.Empty)
        {
            return true;
        }

        if (System.Convert.ToDateTime(master.date_from) > System.DateTime.Now)
        {
            return false;
        }

        if (System.Convert.ToDateTime(master.date_to) <= System.DateTime.Now)
        {
            return false;
        }

        return true;
    }
}
