/*
 * Lazily created singleton that loads the VideoRewardMasterTable from an asset bundle in Awake.
 * Get filters rows by video_type, and the other methods build on it: GetRandomResult returns a row
 * whose force_time matches a nonzero time, or else makes a weight-proportional pick, while
 * GetMinNum and GetMaxNum scan reward_arg over the matching rows.
 */
using System.Collections.Generic;
using UnityEngine;

public class VideoRewardMasterManager : MasterManager
{
    static VideoRewardMasterManager _instance;
    public static VideoRewardMasterManager Instance
    {
        get
        {
            if (_instance == null)
            {
                // AddComponent runs Awake immediately, so table is set before Instance returns.
                _instance = new GameObject("VideoRewardMasterManager").AddComponent<VideoRewardMasterManager>();
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }

    VideoRewardMasterTable table;

    void Awake()
    {
        table = (VideoRewardMasterTable)AssetBundleManager.Instance.LoadBundleDataForScriptableObject("VideoRewardMasterTable");
    }

    /// <summary>
    /// Linear scan in table order; returns a new list, empty when no row matches.
    /// </summary>
    public List<VideoRewardMaster> Get(string videoType)
    {
        var result = new List<VideoRewardMaster>();

        foreach (var master in table.All)
        {
            if (master.video_type == videoType)
            {
                result.Add(master);
            }
        }

        return result;
    }

    public VideoRewardMaster GetRandomResult(string videoType, int time = 0)
    {
        var masters = this.Get(videoType);

        //連打確認
        if (time != 0)
        {
            foreach (var master in masters)
            {
                if (master.force_time == time)
                {
                    return master;
                }
            }
        }

        //重みを合体
        var  weight = 0;
        foreach (var master in masters)
        {
            weight += master.weight;
        }

        // With int arguments Random.Range excludes the upper bound, so rand runs from 0 to weight
        // minus 1. Example: weights 1 and 3 total 4; rand 0 picks the first row, 1 to 3 the
        // second.
        var rand = Random.Range(0, weight);
        weight = 0;
        foreach (var master in masters)
        {
            weight += master.weight;
            if (rand < weight)
            {
                return master;
            }
        }

        // Reached when the total weight is zero, since Random.Range(0, 0) gives 0 and no row
        // passes; it needs at least one matching row.
        return masters[0];
    }

    public int GetMinNum(string videoType)
    {
        var result = 0;
        var masters = this.Get(videoType);
        foreach (var master in masters)
        {
            // A result of 0 counts as unset, so the first row always sets it and any later row
            // replaces a 0; no matching rows returns 0.
            if (result == 0 || result > master.reward_arg)
            {
                result = master.reward_arg;
            }
        }

        return result;
    }

    public int GetMaxNum(string videoType)
    {
        var result = 0;
        var masters = this.Get(videoType);
        foreach (var master in masters)
        {
            // Starting at 0 means an empty list, or only negative reward_arg values, returns 0.
            if (result < master.reward_arg)
            {
                result = master.reward_arg;
            }
        }

        return result;
    }
}
