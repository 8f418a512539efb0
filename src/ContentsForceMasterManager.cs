/*
 * Selects the forced-content rows that apply to a dungeon, stage and category, and limits how
 * often each may fire with per-id counters kept through SaveWrapper. GetList only reads the
 * counters. The caller must call IncrementExecCount for each row it actually runs, or a limited
 * row keeps being offered.
 */
using UnityEngine;
using System.Collections.Generic;

public class ContentsForceMasterManager : MasterManager
{
    const string CONTENTS_FORCE_MASTER_EXEC_COUNT_SAVE_KEY = "CONTENTS_FORCE_MASTER_EXEC_COUNT_SAVE_KEY";
    static ContentsForceMasterManager _instance = null;
    ContentsForceMasterTable table;

    public static ContentsForceMasterManager Instance
    {
        get
        {
            if (_instance == null)
            {
                //シーン上のGameObjectへアタッチ
                _instance = new GameObject("ContentsForceMasterManager").AddComponent<ContentsForceMasterManager>();
                DontDestroyOnLoad(_instance.gameObject);
            }

            return _instance;
        }
    }

    private void Awake()
    {
        table = (ContentsForceMasterTable)AssetBundleManager.Instance.LoadBundleDataForScriptableObject("ContentsForceMasterTable");
    }

    /// <summary>
    /// A row matches when the dungeon and stage are equal, prestageCount is at least the row's
    /// prestage, and the category strings are equal.
    /// </summary>
    public List<ContentsForceMaster> GetList(int dungeonId, int stage, int prestageCount, string category)
    {
        List<ContentsForceMaster> list = new List<ContentsForceMaster>();

        foreach (var master in table.All)
        {
            if (master.dungeon_id == dungeonId && stage == master.stage && prestageCount >= master.prestage)
            {
                if (master.category == category)
                {
                    //回数無制限、または発動回数が未達
                    if (master.exec_num == 0 || master.exec_num > GetExecCount(master.id))
                    {
                        list.Add(master);
                    }
                }
            }
        }

        return list;
    }

    public void IncrementExecCount(int id)
    {
        SaveWrapper.IncrementInt(GetExecCountSaveKey(id));
    }

    /// <summary>
    /// An id that was never incremented reads as 0.
    /// </summary>
    int GetExecCount(int id)
    {
        return SaveWrapper.GetInt(GetExecCountSaveKey(id), 0);
    }

    /// <summary>
    /// Appends the id to the prefix, so id 12 is stored under the prefix followed by "12".
    /// </summary>
    string GetExecCountSaveKey(int id)
    {
        return CONTENTS_FORCE_MASTER_EXEC_COUNT_SAVE_KEY + id;
    }
}
