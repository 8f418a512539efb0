/*
 * Picks a random enemy asset for a stage, enemy type and group, weighting each matching row by its
 * weight field.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyAssetMasterManager : MasterManager
{
    static EnemyAssetMasterManager _instance = null;
    EnemyAssetMasterTable table;

    public static EnemyAssetMasterManager Instance
    {
        get
        {
            if (_instance == null)
            {
                //シーン上のGameObjectへアタッチ
                _instance = new GameObject("EnemyAssetMasterManager").AddComponent<EnemyAssetMasterManager>();
                DontDestroyOnLoad(_instance.gameObject);
            }

            return _instance;
        }
    }

    private void Awake()
    {
        table = (EnemyAssetMasterTable)AssetBundleManager.Instance.LoadBundleDataForScriptableObject("EnemyAssetMasterTable");
    }

    /// <summary>
    /// A row matches when the type and group are equal and the stage lies in stage_min..stage_max
    /// inclusive. Random.Range with ints excludes total, so with weights 3 and 1 rnd runs 0..3:
    /// values 0-2 pick the first row and 3 picks the second. Zero-weight rows are never chosen.
    /// With no matches, or only zero-weight ones, the first row of the table is returned.
    /// </summary>
    public EnemyAssetMaster Get(int stage, string type, int groupId)
    {
        List<EnemyAssetMaster> candidateList = new List<EnemyAssetMaster>();
        int total = 0;

        foreach (var enemy in table.All)
        {
            if (type == enemy.enemy_type && stage >= enemy.stage_min && stage <= enemy.stage_max && groupId == enemy.group_id)
            {
                candidateList.Add(enemy);
                total += enemy.weight;
            }
        }

        int rnd = Random.Range(0, total);
        total = 0;
        foreach (var candidate in candidateList)
        {
            total += candidate.weight;
            if (rnd < total)
            {
                return candidate;
            }
        }

        return table.All[0];
    }
}
