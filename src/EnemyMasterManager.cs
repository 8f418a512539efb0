/*
 * Builds one persistent manager on first use over the enemy table and returns the first row of the
 * normal, metal or gold enemy type.
 */
using UnityEngine;

public class EnemyMasterManager : MasterManager
{
    static EnemyMasterManager _instance = null;
    EnemyMasterTable table;

    /// <summary>
    /// The first access creates the hosting GameObject. Awake runs during AddComponent, so the
    /// table is loaded before Instance returns.
    /// </summary>
    public static EnemyMasterManager Instance
    {
        get
        {
            if (_instance == null)
            {
                //シーン上のGameObjectへアタッチ
                _instance = new GameObject("EnemyMasterManager").AddComponent<EnemyMasterManager>();
                DontDestroyOnLoad(_instance.gameObject);
            }

            return _instance;
        }
    }

    private void Awake()
    {
        table = (EnemyMasterTable)AssetBundleManager.Instance.LoadBundleDataForScriptableObject("EnemyMasterTable");
    }

    public EnemyMaster GetNormal()
    {
        return GetFromType("normal");
    }

    public EnemyMaster GetMetal()
    {
        return GetFromType("metal");
    }

    public EnemyMaster GetGold()
    {
        return GetFromType("gold");
    }

    /// <summary>
    /// Returns the first row whose enemy_type equals the string exactly. If none matches, it
    /// returns a new default EnemyMaster, never null.
    /// </summary>
    EnemyMaster GetFromType(string type)
    {
        foreach (var enemy in table.All)
        {
            if (type == enemy.enemy_type)
            {
                return enemy;
            }
        }

        return new EnemyMaster();
    }
}
