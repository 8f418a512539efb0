/*
 * Creates on first use a persistent component that loads the config table from an asset bundle in
 * Awake and hands out all of its rows.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConfigMasterManager : MasterManager
{
    static ConfigMasterManager _instance = null;
    ConfigMasterTable table;

    /// <summary>
    /// The first access builds a GameObject named after the class and adds this component, which
    /// runs Awake and loads the table. DontDestroyOnLoad keeps it across scene changes.
    /// </summary>
    public static ConfigMasterManager Instance
    {
        get
        {
            if (_instance == null)
            {
                //シーン上のGameObjectへアタッチ
                _instance = new GameObject("ConfigMasterManager").AddComponent<ConfigMasterManager>();
                DontDestroyOnLoad(_instance.gameObject);
            }

            return _instance;
        }
    }

    private void Awake()
    {
        table = (ConfigMasterTable)AssetBundleManager.Instance.LoadBundleDataForScriptableObject("ConfigMasterTable");
    }

    public List<ConfigMaster> GetAll()
    {
        return table.All;
    }
}
