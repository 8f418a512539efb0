/*
 * Persists per-dungeon progress (current and highest stage, story flags, prestige count and
 * per-status player levels) plus the current dungeon id and a user id, all through SaveWrapper
 * under string keys built by private helpers. Every dungeon-scoped method treats a dungeonId of 0
 * as "use the current dungeon" and resolves it through GetCurrentDungeonId. When the stored
 * dungeon id is 0, GetCurrentDungeonId first saves the default dungeon from DungeonMasterManager.
 * Stage advances go through UpdateMaxStage, which keeps the highest value reached and reports
 * analytics at multiples of 10. Callers reach the class through a lazily created singleton that
 * survives scene loads.
 */
using UnityEngine;

/// <summary>
/// ゲーム全体のグローバルなデータセーブ、ロードを行うクラス
/// </summary>
public class GlobalSaveDataManager : MonoBehaviour
{
    /// <summary>
    /// Backing field for the singleton; only the Instance getter assigns it.
    /// </summary>
    private static GlobalSaveDataManager _instance;

    /// <summary>
    /// On first access this creates a new GameObject carrying the component and marks it
    /// DontDestroyOnLoad, so the same instance stays reachable across scene changes.
    /// </summary>
    public static GlobalSaveDataManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameObject("GlobalSaveDataManager").AddComponent<GlobalSaveDataManager>();

                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }

    /// <summary>
    /// The dungeon id and user id keys are used exactly as written; every other prefix here is
    /// combined by a key helper below with a dungeon id, and sometimes with a status type or story
    /// id.
    /// </summary>
    const string CURRENT_STAGE_SAVE_KEY = "CURRENT_STAGE_SAVE_KEY";             // 現在のステージ
    const string MAX_STAGE_SAVE_KEY = "MAX_STAGE_SAVE_KEY";                     // 現在到達している最大のステージ
    const string STORY_FLAG_SAVE_KEY = "STORY_FLAG_SAVE_KEY";                   // ストーリー、フラグ
    const string PRESTAGE_COUNT_SAVE_KEY = "PRESTAGE_COUNT_SAVE_KEY";           // プレステージ回数
    const string PLAYER_LV_SAVE_KEY = "PLAYER_LV_SAVE_KEY";                     // 各プレイヤーステータスのレベル
    const string CURRENT_DUNGEON_ID_SAVE_KEY = "CURRENT_DUNGEON_ID_SAVE_KEY";   // 現在挑戦しているダンジョンのID
    const string USER_ID_SAVE_KEY = "USER_ID_SAVE_KEY";                         // ユーザーID

    /// <summary>
    /// 現在のステージ番号を取得
    /// </summary>
    /// <param name="dungeonId">ダンジョンID デフォルトは今プレイしているダンジョンを取得</param>
    /// <returns>現在のステージ番号</returns>
    public int GetCurrentStage(int dungeonId = 0)
    {
        // 0 is the sentinel for "the dungeon currently selected". It is resolved here, before any
        // key is built, and every public dungeon-scoped method repeats the same substitution.
        if (dungeonId == 0)
            dungeonId = GetCurrentDungeonId();

        return SaveWrapper.GetInt(GetCurrentStageSaveKey(dungeonId));
    }

    /// <summary>
    /// 現在のステージ番号を進める
    /// </summary>
    /// <param name="dungeonId">ダンジョンID デフォルトは今プレイしているダンジョンを取得</param>
    public void ProgressCurrentStage(int dungeonId = 0)
    {
        if (dungeonId == 0)
            dungeonId = GetCurrentDungeonId();

        // Reads through GetCurrentStage with the id already resolved, so the read and the write
        // hit the same key; for example, stage 9 becomes 10.
        var newVal = GetCurrentStage(dungeonId) + 1;
        SaveWrapper.SetInt(GetCurrentStageSaveKey(dungeonId), newVal);

        // Only ProgressCurrentStage calls UpdateMaxStage. Return, Reset and Set leave the stored
        // maximum as it is, so within this class the maximum never goes down.
        UpdateMaxStage(newVal, dungeonId);
    }

    /// <summary>
    /// 現在のステージ番号を戻す
    /// </summary>
    /// <param name="returnNum">戻るステージ数</param>
    /// <param name="dungeonId">ダンジョンID デフォルトは今プレイしているダンジョンを取得</param>
    public void ReturnCurrentStage(int returnNum = 9, int dungeonId = 0)
    {
        if (dungeonId == 0)
            dungeonId = GetCurrentDungeonId();

        // With the default of 9, stage 25 goes back to 16. Stage 5 would give -4, which Mathf.Max
        // clamps to 0.
        var newVal = GetCurrentStage(dungeonId) - returnNum;
        newVal = Mathf.Max(0, newVal);
        SaveWrapper.SetInt(GetCurrentStageSaveKey(dungeonId), newVal);
    }

    /// <summary>
    /// ステージ番号をリセットする
    /// </summary>
    /// <param name="dungeonId">ダンジョンID デフォルトは今プレイしているダンジョンを取得</param>
    public void ResetCurrentStage(int dungeonId = 0)
    {
        if (dungeonId == 0)
            dungeonId = GetCurrentDungeonId();

        // 0 is the lowest stage, the same floor that ReturnCurrentStage clamps to.
        var newVal = 0;
        SaveWrapper.SetInt(GetCurrentStageSaveKey(dungeonId), newVal);
    }

    /// <summary>
    /// 現在のステージを任意の番号にする
    /// </summary>
    /// <param name="stage">任意のステージ番号</param>
    /// <param name="dungeonId">ダンジョンID デフォルトは今プレイしているダンジョンを取得</param>
    public void SetCurrentStage(int stage, int dungeonId = 0)
    {
        if (dungeonId == 0)
            dungeonId = GetCurrentDungeonId();

        // Writes the value as given, with no clamping and no max-stage update.
        SaveWrapper.SetInt(GetCurrentStageSaveKey(dungeonId), stage);
    }    

    /// <summary>
    /// 現在のステージセーブキーを取得
    /// </summary>
    /// <returns>現在のステージセーブキー</returns>
    string GetCurrentStageSaveKey(int dungeonId)
    {
        // The id is appended with no separator; for example, dungeon 3 gives
        // "CURRENT_STAGE_SAVE_KEY3".
        return CURRENT_STAGE_SAVE_KEY + dungeonId.ToString();
    }

    /// <summary>
    /// 現在到達している最大のステージ番号を取得
    /// </summary>
    /// <param name="dungeonId">ダンジョンID デフォルトは今プレイしているダンジョンを取得</param>
    /// <returns>現在到達している最大のステージ番号</returns>
    public int GetMaxStage(int dungeonId = 0)
    {
        if (dungeonId == 0)
            dungeonId = GetCurrentDungeonId();

        return SaveWrapper.GetInt(GetMaxStageSaveKey(dungeonId));
    }

    /// <summary>
    /// 現在到達している最大のステージ番号を更新 必ず最大値が更新される場合のみ、最大値を更新する
    /// </summary>
    /// <param name="stage">ステージ番号</param>
    /// <param name="dungeonId">ダンジョンID デフォルトは今プレイしているダンジョンを取得</param>
    void UpdateMaxStage(int stage, int dungeonId = 0)
    {
        if (dungeonId == 0)
            dungeonId = GetCurrentDungeonId();

        // Writes only when the new value is strictly higher, so an equal or lower stage causes no
        // save and no analytics event.
        if (stage > GetMaxStage(dungeonId))
        {
            SaveWrapper.SetInt(GetMaxStageSaveKey(dungeonId), stage);
            
            // Example: progressing from 9 to 10 with a stored maximum of 9 saves 10 and sends
            // StageClear with dungeon_id and stage. Later reaching 11 saves 11 but sends nothing.
            if (stage % 10 == 0)    // とりあえず10の倍数でクリアしたことにしておく
                AnalyticsManager.Instance.SendEvent("StageClear", "dungeon_id", dungeonId, "stage", stage, AnalyticsManager.SEND_TYPE.ALL);
        }
    }

    /// <summary>
    /// 現在到達している最大のステージ番号セーブキーを取得
    /// </summary>
    /// <param name="dungeonId">ダンジョンID</param>
    /// <returns></returns>
    string GetMaxStageSaveKey(int dungeonId)
    {
        // Same shape as the current-stage key; for example, "MAX_STAGE_SAVE_KEY3" for dungeon 3.
        return MAX_STAGE_SAVE_KEY + dungeonId.ToString();
    }

    /// <summary>
    /// ストーリーフラグを取得
    /// </summary>
    /// <param name="storyId">ストーリーID</param>
    /// <param name="dungeonId">ダンジョンID デフォルトは今プレイしているダンジョンを取得</param>
    /// <returns>ストーリーフラグ</returns>
    public bool GetStoryFlag(int storyId, int dungeonId = 0)
    {
        if (dungeonId == 0)
            dungeonId = GetCurrentDungeonId();

        return SaveWrapper.GetBool(GetStoryFlagSaveKey(storyId, dungeonId));
    }

    /// <summary>
    /// ストーリーフラグを変更
    /// </summary>
    /// <param name="storyId">ストーリーID</param>
    /// <param name="flag">フラグ</param>
    /// <param name="dungeonId">ダンジョンID デフォルトは今プレイしているダンジョンを取得</param>
    public void SetStoryFlag(int storyId, bool flag, int dungeonId = 0)
    {
        if (dungeonId == 0)
            dungeonId = GetCurrentDungeonId();

        SaveWrapper.SetBool(GetStoryFlagSaveKey(storyId, dungeonId), flag);
    }

    /// <summary>
    /// ストーリーフラグのセーブキーを取得
    /// </summary>
    /// <param name="storyId">ストーリーID</param>
    /// <param name="dungeonId">ダンジョンID</param>
    /// <returns>ストーリーフラグのセーブキー</returns>
    string GetStoryFlagSaveKey(int storyId, int dungeonId)
    {
        // The parts are separated by underscores; for example, dungeon 3 and story 7 give
        // "STORY_FLAG_SAVE_KEY_3_7". The separators keep pairs such as 1/23 and 12/3 on distinct
        // keys.
        return STORY_FLAG_SAVE_KEY + "_" + dungeonId + "_" + storyId;
    }

    /// <summary>
    /// プレステージ回数を取得
    /// </summary>
    /// <param name="dungeonId">ダンジョンID デフォルトは今プレイしているダンジョンを取得</param>
    /// <returns>プレステージ回数</returns>
    public int GetPrestageCount(int dungeonId = 0)
    {
        if (dungeonId == 0)
            dungeonId = GetCurrentDungeonId();

        return SaveWrapper.GetInt(GetPrestageCountSaveKey(dungeonId));
    }

    /// <summary>
    /// プレステージ回数を増やす
    /// </summary>
    /// <param name="dungeonId">ダンジョンID デフォルトは今プレイしているダンジョンを取得</param>
    public void AddPrestageCount(int dungeonId = 0)
    {
        if (dungeonId == 0)
            dungeonId = GetCurrentDungeonId();

        SaveWrapper.AttachInt(GetPrestageCountSaveKey(dungeonId), 1);
    }

    /// <summary>
    /// プレステージ回数をセット
    /// </summary>
    /// <param name="count"></param>
    /// <param name="dungeonId">ダンジョンID デフォルトは今プレイしているダンジョンを取得</param>
    public void SetPrestageCount(int count, int dungeonId = 0)
    {
        if (dungeonId == 0)
            dungeonId = GetCurrentDungeonId();

        SaveWrapper.SetInt(GetPrestageCountSaveKey(dungeonId), count);
    }

    /// <summary>
    /// Passes dungeonId on unchanged, so SetPrestageCount still applies the rule that 0 means the
    /// current dungeon.
    /// </summary>
    public void ResetPrestageCount(int dungeonId = 0)
    {
        SetPrestageCount(0, dungeonId);
    }

    /// <summary>
    /// プレステージ回数のセーブキーを取得
    /// </summary>
    /// <param name="dungeonId">ダンジョンID デフォルトは今プレイしているダンジョンを取得</param>
    /// <returns>プレステージ回数のセーブキー</returns>
    string GetPrestageCountSaveKey(int dungeonId)
    {
        // For example, "PRESTAGE_COUNT_SAVE_KEY3" for dungeon 3, with no separator.
        return PRESTAGE_COUNT_SAVE_KEY + dungeonId.ToString();
    }

    /// <summary>
    /// プレイヤーのステータスのLVを初期値にする
    /// </summary>
    /// <param name="dungeonId">ダンジョンID デフォルトは今プレイしているダンジョンを取得</param>
    public void ResetAllPlayerLv(int dungeonId = 0)
    {
        if (dungeonId == 0)
            dungeonId = GetCurrentDungeonId();

        // Iterates every value of the PLAYER_STATUS_TYPE enum, so a newly added status type is
        // reset too without any change to this method.
        var types = System.Enum.GetValues(typeof(PlayerStatusManager.PLAYER_STATUS_TYPE));
        foreach (PlayerStatusManager.PLAYER_STATUS_TYPE type in types)
        {
            // 1 is the starting level, the same value GetPlayerLv writes when it finds 0.
            SaveWrapper.SetInt(GetPlayerLvSaveKey(type, dungeonId), 1);                
        }
    }

    /// <summary>
    /// プレイヤーのステータスのLVを取得
    /// </summary>
    /// <param name="type">プレイヤー・モンスターステータスのタイプ</param>
    /// <param name="dungeonId">ダンジョンID デフォルトは今プレイしているダンジョンを取得</param>
    /// <returns>プレイヤーのステータスのLV</returns>
    public int GetPlayerLv(PlayerStatusManager.PLAYER_STATUS_TYPE type, int dungeonId = 0)
    {
        if (dungeonId == 0)
            dungeonId = GetCurrentDungeonId();

        var playerLv = SaveWrapper.GetInt(GetPlayerLvSaveKey(type, dungeonId));
        // A stored 0 is treated as unset. The method writes 1, then calls itself to read the value
        // back, and the recursion stops once the stored value is non-zero.
        if (playerLv == 0)
        {
            // 取得できなかった場合は、その項目だけDefaultのLvで上書きしてから取得
            SaveWrapper.SetInt(GetPlayerLvSaveKey(type, dungeonId), 1);
            return GetPlayerLv(type, dungeonId);
        }
        return playerLv;
    }

    /// <summary>
    /// プレイヤーのステータスのLVを上げる
    /// </summary>
    /// <param name="type">プレイヤー・モンスターステータスのタイプ</param>
    /// <param name="addNum">追加するLV数 デフォルトは1</param>
    /// <param name="dungeonId">ダンジョンID デフォルトは今プレイしているダンジョンを取得</param>
    public void AddPlayerLv(PlayerStatusManager.PLAYER_STATUS_TYPE type, int addNum = 1, int dungeonId = 0)
    {
        if (dungeonId == 0)
            dungeonId = GetCurrentDungeonId();

        // Reads through GetPlayerLv rather than the raw key, so an unset level counts as 1; for
        // example, adding 2 to an unset status stores 3.
        var playerLv = GetPlayerLv(type, dungeonId);
        SaveWrapper.SetInt(GetPlayerLvSaveKey(type, dungeonId), playerLv + addNum);
    }   

    /// <summary>
    /// プレイヤーのステータスのLVをセット
    /// </summary>
    /// <param name="type">プレイヤー・モンスターステータスのタイプ</param>
    /// <param name="lv">任意のLV</param>
    /// <param name="dungeonId">ダンジョンID デフォルトは今プレイしているダンジョンを取得</param>
    public void SetPlayerLv(PlayerStatusManager.PLAYER_STATUS_TYPE type, int lv, int dungeonId = 0)
    {
        if (dungeonId == 0)
            dungeonId = GetCurrentDungeonId();

        // No lower bound is applied. Storing 0 makes the next GetPlayerLv call reset that level to
        // 1.
        SaveWrapper.SetInt(GetPlayerLvSaveKey(type, dungeonId), lv);
    }    

    /// <summary>
    /// プレイヤーのステータスのセーブキーを取得
    /// </summary>
    /// <param name="type">プレイヤー・モンスターステータスのタイプ</param>
    /// <param name="dungeonId">ダンジョンID</param>
    /// <returns>プレイヤーのステータスのLVのセーブキー</returns>
    string GetPlayerLvSaveKey(PlayerStatusManager.PLAYER_STATUS_TYPE type, int dungeonId)
    {
        // The enum value is concatenated by its name, giving "PLAYER_LV_SAVE_KEY_<name>_3" for
        // dungeon 3. Renaming an enum member therefore changes the key its level is stored under.
        return PLAYER_LV_SAVE_KEY + "_" + type + "_" + dungeonId.ToString();
    }

    /// <summary>
    /// 現在のダンジョンIDを取得
    /// </summary>
    public int GetCurrentDungeonId()
    {
        var id = SaveWrapper.GetInt(CURRENT_DUNGEON_ID_SAVE_KEY);
        // A stored 0 means no dungeon has been chosen yet. The default dungeon id from
        // DungeonMasterManager is saved, and the method reads again, returning once a non-zero id
        // is stored.
        if (id == 0)
        {
            // 取得できなかった場合は、Defaultのデータで初期化してから取得
            SetCurrentDungeonIdToDefault();
            return GetCurrentDungeonId();
        }

        return id;
    }

    /// <summary>
    /// 現在のダンジョンIDをセット
    /// </summary>
    public void SetCurrentDungeonId(int dungeonId)
    {
        // The id is not validated. Passing 0 makes the next GetCurrentDungeonId fall back to the
        // default dungeon.
        SaveWrapper.SetInt(CURRENT_DUNGEON_ID_SAVE_KEY, dungeonId);
    }

    /// <summary>
    /// デフォルトのデータで現在のダンジョンIDをセット
    /// </summary>
    void SetCurrentDungeonIdToDefault()
    {
        // Needs DungeonMasterManager's default data to be available when the current dungeon id is
        // first resolved.
        SetCurrentDungeonId(DungeonMasterManager.Instance.GetDefaultData().dungeon_id);
    }

    /// <summary>
    /// ユーザーIDを取得
    /// </summary>
    /// <returns></returns>
    public int GetUserId()
    {
        // The id is generated only on the first call and read back on every later call.
        // Random.Range with int arguments excludes the upper bound, so the id falls between
        // 100000000 and 999999999 and always has nine digits.
        if (SaveWrapper.HasKey(USER_ID_SAVE_KEY) == false)
        {
            // 未作成だった場合は作成
            SaveWrapper.SetInt(USER_ID_SAVE_KEY, Random.Range(100000000, 1000000000));
        }
        return SaveWrapper.GetInt(USER_ID_SAVE_KEY);
    }
}
