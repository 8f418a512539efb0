/*
 * Loads the debug data table and reads named sets out of it. A row with a set name starts a set,
 * and the rows after it with an empty set name belong to that set.
 */
using UnityEngine;
using System.Collections.Generic;

public class DebugDataMasterManager : MasterManager
{
    static DebugDataMasterManager _instance = null;
    DebugDataMasterTable table;

    public static DebugDataMasterManager Instance
    {
        get
        {
            if (_instance == null)
            {
                //シーン上のGameObjectへアタッチ
                _instance = new GameObject("DebugDataMasterManager").AddComponent<DebugDataMasterManager>();
                DontDestroyOnLoad(_instance.gameObject);
            }

            return _instance;
        }
    }

    private void Awake()
    {
        table = (DebugDataMasterTable)AssetBundleManager.Instance.LoadBundleDataForScriptableObject("DebugDataMasterTable");
    }

    public List<DebugDataMaster> GetAll()
    {
        return table.All;
    }

    /// <summary>
    /// Collecting starts at the row named setName and stops before the next row with a different
    /// non-empty name. Example: rows named A, empty, empty, B give Get("A") three rows. An unknown
    /// name yields an empty list.
    /// </summary>
    public List<DebugDataMaster> Get(string setName)
    {
        List<DebugDataMaster> list = new List<DebugDataMaster>();
        bool isInSet = false;
        foreach (var debugData in table.All)
        {
            if (debugData.set_name == setName)
            {
                isInSet = true;
            }

            if (isInSet)
            {
                if (debugData.set_name != string.Empty && debugData.set_name != setName)
                {
                    break;
                }
                list.Add(debugData);
            }
        }
        return list;
    }

    /// <summary>
    /// Lists each non-empty set name in table order; a name used on several rows appears once per
    /// row.
    /// </summary>
    public List<string> GetSetNameList()
    {
        List<string> list = new List<string>();
        foreach (var debugData in table.All)
        {
            if (debugData.set_name != string.Empty)
            {
                list.Add(debugData.set_name);
            }
        }
        return list;
    }
}
