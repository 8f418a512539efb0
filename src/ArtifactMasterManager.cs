/*
 * Builds one persistent manager on first use that loads the artifact master table from an asset
 * bundle in Awake and looks up artifacts by id.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArtifactMasterManager : MasterManager
{
    static ArtifactMasterManager _instance = null;
    ArtifactMasterTable table;

    public static ArtifactMasterManager Instance
    {
        get
        {
            if (_instance == null)
            {
                //シーン上のGameObjectへアタッチ
                _instance = new GameObject("ArtifactMasterManager").AddComponent<ArtifactMasterManager>();
                DontDestroyOnLoad(_instance.gameObject);
            }

            return _instance;
        }
    }

    private void Awake()
    {
        table = (ArtifactMasterTable)AssetBundleManager.Instance.LoadBundleDataForScriptableObject("ArtifactMasterTable");
    }

    /// <summary>
    /// An unknown id falls back to the first row instead of null, so callers cannot tell a miss
    /// from that row. With an empty table this fallback throws.
    /// </summary>
    public ArtifactMaster Get(int artifactId)
    {
        foreach (var artifact in table.All)
        {
            if (artifactId == artifact.artifact_id)
            {
                return artifact;
            }
        }

        return table.All[0];
    }

    public List<ArtifactMaster> GetAll()
    {
        return table.All;
    }
}
