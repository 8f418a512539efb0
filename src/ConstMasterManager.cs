/*
 * Builds one persistent manager on first use that loads a table of integer constants and reads
 * values by string key.
 */
using UnityEngine;

public class ConstMasterManager : MasterManager
{
    static ConstMasterManager _instance = null;
    ConstMasterTable table;

    public static ConstMasterManager Instance
    {
        get
        {
            if (_instance == null)
            {
                //シーン上のGameObjectへアタッチ
                _instance = new GameObject("ConstMasterManager").AddComponent<ConstMasterManager>();
                DontDestroyOnLoad(_instance.gameObject);
            }

            return _instance;
        }
    }

    private void Awake()
    {
        table = (ConstMasterTable)AssetBundleManager.Instance.LoadBundleDataForScriptableObject("ConstMasterTable");
    }

    /// <summary>
    /// Uses an exact, case-sensitive match on the key, and the first row wins when keys repeat. A
    /// missing key yields 0, the same as a stored 0.
    /// </summary>
    public int Get(string key)
    {
        foreach (var const_val in table.All)
        {
            if (const_val.key == key)
            {
                return const_val.value;
            }
        }
        return 0;
    }
}
