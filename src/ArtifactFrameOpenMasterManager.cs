/*
 * Loads the artifact frame-open table, whose rows pair a stage with a frame count. It answers how
 * many frames are open and at which stage the next one opens for a player's highest stage. Both
 * stage queries walk the rows in table order and stop at the first row whose stage lies beyond the
 * given one. Their answers follow progression only when rows are ordered by rising stage.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArtifactFrameOpenMasterManager : MasterManager
{
    static ArtifactFrameOpenMasterManager _instance = null;
    ArtifactFrameOpenMasterTable table;
    /// <summary>
    /// Cache for GetMaxFrameNum; 0 means it has not been computed yet.
    /// </summary>
    int maxFrameNum = 0;

    public static ArtifactFrameOpenMasterManager Instance
    {
        get
        {
            if (_instance == null)
            {
                //シーン上のGameObjectへアタッチ
                _instance = new GameObject("ArtifactFrameOpenMasterManager").AddComponent<ArtifactFrameOpenMasterManager>();
                DontDestroyOnLoad(_instance.gameObject);
            }

            return _instance;
        }
    }

    private void Awake()
    {
        table = (ArtifactFrameOpenMasterTable)AssetBundleManager.Instance.LoadBundleDataForScriptableObject("ArtifactFrameOpenMasterTable");
    }

    public List<ArtifactFrameOpenMaster> GetAll()
    {
        return table.All;
    }

    /// <summary>
    /// Example: with rows (stage 10, 2 frames) and (stage 30, 3 frames) and currentMaxStage 15, the
    /// scan stops at the second row and returns 3 - 1 = 2. Once the stage is past every row it
    /// returns the last row's frame count. An empty table makes that last index fail.
    /// </summary>
    public int GetCurrentDeckOpenNum(int currentMaxStage)
    {
        for (int i = 0; i < table.All.Count; i++)
        {
            var master = table.All[i];
            if (master.stage > currentMaxStage)
            {
                return master.frame_num - 1;
            }
        }
        return table.All[table.All.Count - 1].frame_num;
    }

    /// <summary>
    /// Returns 0 once currentMaxStage reaches or passes every row's stage.
    /// </summary>
    public int GetNextDeckOpenStage(int currentMaxStage)
    {
        for (int i = 0; i < table.All.Count; i++)
        {
            var master = table.All[i];
            if (master.stage > currentMaxStage)
            {
                return master.stage;
            }
        }
        return 0;
    }

    /// <summary>
    /// If every row has frame_num 0, the cache stays 0 and the scan repeats on each call.
    /// </summary>
    public int GetMaxFrameNum()
    {
        if (maxFrameNum != 0)
        {
            return maxFrameNum;
        }

        for (int i = 0; i < table.All.Count; i++)
        {
            var master = table.All[i];
            if (master.frame_num > maxFrameNum)
            {
                maxFrameNum = master.frame_num;
            }
        }
        return maxFrameNum;
    }
}
