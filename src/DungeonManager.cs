/*
 * Runs the dungeon layer of the stage scene: it reads the current dungeon ID from global save
 * data, applies that dungeon's effects to StatusManager, and opens the list panel (default
 * dungeon) or the detail panel (event dungeon) when the global EVENT panel is shown. Effect levels
 * and reward-claim flags live in SaveWrapper under keys that include the dungeon ID. Buying a
 * level spends DUNGEON_PT, then rebuilds the effects and the panel. Changing dungeon saves the new
 * ID and reloads the stage scene, and each dialog pauses the stage until it closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Numerics;
using UnityEngine;
using UnityEngine.UI;

public class DungeonManager : MonoBehaviour
{
    /// <summary>
    /// ダンジョンのエフェクトレベルを保存するために使用.
    /// 他のインスタンスと重複しないように、値の後ろにダンジョンIDとエフェクトIDを付与して保存している.
    /// </summary>
    private const string DUNGEON_EFFECT_LV_SAVE_KEY = "DUNGEON_EFFECT_LV_SAVE_KEY";

    /// <summary>
    /// ステージ到達報酬の獲得状態を保存するために使用.
    /// 他のインスタンスと重複しないように、値の後ろにダンジョンIDとステージ番号を付与して保存している.
    /// </summary>
    private const string DUNGEON_STAGE_REWARD_STATE_SAVE_KEY = "DUNGEON_STAGE_REWARD_STATE_SAVE_KEY";

    /// <summary>
    /// ダンジョンのエフェクトのエフェクトセットID.
    /// </summary>
    private const int EFFECT_SET_ID_FROM_DUNGEON = 1;

    /// <summary>
    /// ステージのステート管理フラグ名(ダンジョンメインメニュー画面遷移時).
    /// </summary>
    private const string STAGE_STATE_FLAG_NAME_DUNGEON_MENU = "DUNGEON_MENU";

    /// <summary>
    /// ステージのステート管理フラグ名(ダンジョン報酬獲得メニュー画面遷移時).
    /// </summary>
    private const string STAGE_STATE_FLAG_NAME_REWARD_DIALOG = "DUNGEON_STGAE_REWARD_DIALOG";

    /// <summary>
    /// ダンジョンエフェクトの種別.
    /// </summary>
    private enum DUNGEON_EFFECT_TYPE
    {
        /// <summary>
        /// Every effect of the dungeon, whatever its max level.
        /// </summary>
        ALL,
        /// <summary>
        /// Effects with max_lv of 1 or less, which cannot be levelled and are shown as joined text.
        /// </summary>
        FIX,
        /// <summary>
        /// Effects with max_lv above 1, which get a level-up container in the detail panel.
        /// </summary>
        GROW
    }

    /// <summary>
    /// シングルトン用のインスタンス.
    /// </summary>
    private static DungeonManager _instance;

    // 本ManagerクラスのSingleton化.
    public static DungeonManager Instance
    {
        get
        {
            // When no instance has woken yet, a new GameObject hosting the component is created;
            // its inspector fields are not set by this path.
            if (_instance == null)
            {
                _instance = new GameObject("DungeonManager").AddComponent<DungeonManager>();
            }
            return _instance;
        }
    }

    // ダンジョンボタン.
    public Button dungeonButton;
    // ダンジョン一覧画面のオブジェクト.
    public GameObject dungeonListMenuPanelObj;
    // ダンジョン詳細画面のオブジェクト.
    public GameObject dungeonDetailMenuPanelObj;

    // デフォルトのダンジョン情報ボックスのオブジェクト.
    public GameObject defaultDungeonInfoBoxObj;
    // イベントダンジョン情報ボックスのオブジェクト.
    public GameObject eventDungeonInfoBoxObj;
    // イベントダンジョン名のテキスト.
    public Text eventDungeonNameText;

    /// <summary>
    /// Particle prefab spawned under an effect's description text each time a level is bought.
    /// </summary>
    public GameObject lvUpEffectPrefab;
    /// <summary>
    /// Shown only in event dungeons, where it leads back to the default dungeon.
    /// </summary>
    public GameObject dungeonExitButtonObj;

    // ダンジョン一覧画面のスクロールパネルコンポーネント.
    private ScrollMenuPanel dungeonListMenuPanelComponent;
    // ダンジョン詳細画面のパネルコンポーネント.
    private DungeonDetailMenuPanel dungeonDetailMenuPanelComponent;
    /// <summary>
    /// 現在のダンジョンマスター.
    /// ダンジョン掲載中に変化することはない.
    /// </summary>
    private DungeonMaster currentDungeonMaster;
    /// <summary>
    /// ステージ到達報酬マスターのリスト.
    /// </summary>
    private List<StageRewardMaster> stageRewardMasterList = new List<StageRewardMaster>();

    /// <summary>
    /// 現在のダンジョンの敵名をキャッシュしておくための文字列.
    /// </summary>
    private string currentDungeonEnemyName = string.Empty;

    private void Awake()
    {
        // The first instance to wake keeps the singleton slot.
        if (_instance == null)
        {
            _instance = this;
        }

        // ボタンアクションを登録.
        NotificationManager.Instance.Regist("OnStageUIButtonClick", OnStageUIButtonClick);
        // グローバルメニューパネル表示時処理を登録.
        NotificationManager.Instance.Regist("OnGlobalMenuPanelShow", OnGlobalMenuPanelShow);

        // 現在ダンジョンのエフェクトステータスを設定.
        UpdateDungeonEffect();
    }

    /// <summary>
    /// Switches the info box and exit button by dungeon kind, caches the panel components and hides
    /// both panels, loads the reward list, then checks the event period, which may force a move at
    /// once.
    /// </summary>
    private void Start()
    {
        // デフォルトダンジョンの場合.
        if (IsCurrentDungeonDefault())
        {
            // Default dungeon: generic info box, and no exit button since there is nowhere to
            // return to.
            eventDungeonInfoBoxObj.SetActive(false);
            defaultDungeonInfoBoxObj.SetActive(true);
            dungeonExitButtonObj.SetActive(false);
        }
        // 特殊ダンジョンの場合.
        else
        {
            // Event dungeon: shows its localized name and offers the exit button.
            defaultDungeonInfoBoxObj.SetActive(false);
            eventDungeonInfoBoxObj.SetActive(true);
            eventDungeonNameText.text = StringMasterManager.Instance.Get(GetCurrentDungeonMaster().name_key);
            dungeonExitButtonObj.SetActive(true);
        }

        // ダンジョン一覧画面のスクロールパネルコンポーネントを取得.
        dungeonListMenuPanelComponent = dungeonListMenuPanelObj.GetComponent<ScrollMenuPanel>();
        dungeonListMenuPanelObj.SetActive(false);
        // ダンジョン詳細画面のパネルコンポーネントを取得.
        dungeonDetailMenuPanelComponent = dungeonDetailMenuPanelObj.GetComponent<DungeonDetailMenuPanel>();
        dungeonDetailMenuPanelObj.SetActive(false);

        // Must run before any detail panel build or ExecStageReward, both of which read
        // stageRewardMasterList.
        InitStageRewardMasterList();

        // Catches a dungeon whose period ended while the scene was loading.
        CheckDungeonDateLimit();
    }

    #region ボタンアクション

    /// <summary>
    /// ボタンアクション.
    /// </summary>
    private void OnStageUIButtonClick(Hashtable hash)
    {
        // Only the DUNGEON_EXIT button is handled; other button names are ignored.
        if (hash.ContainsKey("BUTTON_NAME") && (string)hash["BUTTON_NAME"] == "DUNGEON_EXIT")
        {
            OnDungeonExitButtonClick();
        }
    }

    #endregion

    #region フック

    /// <summary>
    /// グローバルメニューパネル表示時.
    /// </summary>
    private void OnGlobalMenuPanelShow(Hashtable hash)
    {
        // ダンジョン画面を開いた場合.
        if (hash.ContainsKey("PANEL_NAME") && (string)hash["PANEL_NAME"] == "EVENT")
        {
            // 各ダンジョン画面を表示.
            if (IsCurrentDungeonDefault())
            {
                // The default dungeon lists the dungeons the player can enter.
                ShowListMenuPanel();
            }
            else
            {
                // An event dungeon shows its own effects and rewards directly.
                ShowDetailMenuPanel();
            }
        }
    }

    #endregion

    #region ダンジョン一覧画面

    /// <summary>
    /// ダンジョン一覧画面を表示する.
    /// </summary>
    private void ShowListMenuPanel()
    {
        // The flag is only set here; the list is rebuilt from scratch on every show anyway.
        if (!dungeonListMenuPanelComponent.isInitialized)
        {
            dungeonListMenuPanelComponent.isInitialized = true;
        }

        dungeonListMenuPanelComponent.Show();
        // Rebuilds after Show so the list reflects dungeons whose dates changed since the last
        // visit.
        UpdateListMenuPanel();
    }

    /// <summary>
    /// ダンジョン一覧画面の内容を更新する.
    /// </summary>
    private void UpdateListMenuPanel()
    {
        // 一度すべてのオブジェクトを削除.
        dungeonListMenuPanelComponent.DeleteAllMenuItemObjs();

        // 利用可能なダンジョンマスターリストを取得.
        var dungeonMasterList = DungeonMasterManager.Instance.GetAvailableDungeonList();
        // With no available dungeon the list stays empty after the delete above.
        if (dungeonMasterList.Count > 0)
        {
            // メニューオブジェクトを作成.
            dungeonListMenuPanelComponent.CreateMenuItems(dungeonMasterList.Count);

            // メニューオブジェクトにダンジョン情報をUI反映.
            var index = 0;
            // Items are paired with masters by position, so this relies on CreateMenuItems
            // producing exactly dungeonMasterList.Count objects in list order.
            foreach (var itemObj in dungeonListMenuPanelComponent.GetMenuItemObjList())
            {
                var dungeonMenuContainer = itemObj.GetComponent<DungeonMenuContainer>();
                dungeonMenuContainer.SetData(dungeonMasterList[index]);
                dungeonMenuContainer.buttonClickCallback = OnDungeonEnterButtonClick;
                index++;
            }
        }
    }

    /// <summary>
    /// ダンジョン入場ボタン.
    /// </summary>
    private void OnDungeonEnterButtonClick(DungeonMaster master)
    {
        // 期限切れの場合は開催終了を通知して再描画.
        if (!DungeonMasterManager.Instance.IsAvailableDate(master))
        {
            // The list may be stale, so the date is checked again at the moment of entry; on
            // expiry a single OK dialog closes and rebuilds the list.
            var dialog = MenuDialog.CreateInstance();
            var buttons = new List<string>();
            buttons.Add(StringMasterManager.Instance.Get("UI_BUTTON_OK"));
            dialog.SetData(string.Empty, StringMasterManager.Instance.Get("DIALOG_DUNGEON_DATE_END_BODY"), buttons, false);
            dialog.Show((buttonIndex) =>
            {
                // リストを更新.
                UpdateListMenuPanel();
            });
        }
        else
        {
            ExecMoveDugneon(master.dungeon_id);
        }
    }

    /// <summary>
    /// デフォルトダンジョンへの戻るボタンのアクション.
    /// </summary>
    private void OnDungeonExitButtonClick()
    {
        // Confirmation dialog with Cancel and Exit; the stage is paused while it is open.
        var dialog = MenuDialog.CreateInstance();
        var buttons = new List<string>();
        buttons.Add(StringMasterManager.Instance.Get("UI_BUTTON_CANCEL"));
        buttons.Add(StringMasterManager.Instance.Get("UI_BUTTON_DUNGEON_EXIT"));
        dialog.SetData(string.Empty, StringMasterManager.Instance.Get("DIALOG_DUNGEON_EXIT_BODY"), buttons, false);

        // Paused under the DUNGEON_MENU flag; the callback resumes with the same flag name before
        // acting on the choice.
        StopStageState(STAGE_STATE_FLAG_NAME_DUNGEON_MENU);

        dialog.Show((buttonIndex) =>
        {
            ResumeStageState(STAGE_STATE_FLAG_NAME_DUNGEON_MENU);

            // 戻る画面へ遷移.
            if (buttonIndex == 2)
            {
                // Only button index 2 triggers the return to the default dungeon; any other index
                // just closes the dialog.
                ExecMoveDugneon(DungeonMasterManager.Instance.GetDefaultData().dungeon_id);
            }
        });
    }

    /// <summary>
    /// ダンジョン遷移の処理.
    /// </summary>
    private void ExecMoveDugneon(int dungeonId)
    {
        // ダンジョンIDを保存.
        GlobalSaveDataManager.Instance.SetCurrentDungeonId(dungeonId);
        // バナーを非表示.
        AdManager.Instance.HideBanner();
        // ステージシーンを再読み込み.
        SceneManager.Instance.ExecSecneChange(SceneManager.FROM_TYPE.STAGE, string.Empty);
    }

    #endregion

    #region ダンジョン詳細画面

    /// <summary>
    /// ダンジョン詳細画面を表示する.
    /// </summary>
    private void ShowDetailMenuPanel()
    {
        // Show happens before the content update, which builds the containers lazily on the first
        // call.
        dungeonDetailMenuPanelComponent.Show();
        UpdateDetailMenuPanel();
    }

    /// <summary>
    /// ダンジョン詳細画面の初期化を行う.
    /// </summary>
    private void InitDetailMenuPanel()
    {
        // ダンジョンマスターを取得.
        var dungeonMaster = GetCurrentDungeonMaster();
        // タイトル設定.
        dungeonDetailMenuPanelComponent.SetDungeonTitleText(StringMasterManager.Instance.Get(dungeonMaster.name_key));

        // 固定効果合成.
        var fixEffectDataList = GetDungeonEffectDataList(DUNGEON_EFFECT_TYPE.FIX);
        // Descriptions of FIX effects joined by newlines, e.g. "A" and "B" become "A\nB"; no FIX
        // effects gives an empty text.
        var spEffectText = string.Empty;
        for (var i = 0; i < fixEffectDataList.Count; i++)
        {
            var effectData = fixEffectDataList[i];
            if (i > 0)
            {
                spEffectText += "\n";
            }
            spEffectText += effectData.description;
        }
        dungeonDetailMenuPanelComponent.SetSpEffectText(spEffectText);

        // LvUp効果.
        var growEffectDataList = GetDungeonEffectDataList(DUNGEON_EFFECT_TYPE.GROW);
        // One container per GROW effect; the loop is bounded by both counts in case the panel
        // returns fewer containers.
        dungeonDetailMenuPanelComponent.InitGrowStatusContainer(growEffectDataList.Count);
        var growContainerList = dungeonDetailMenuPanelComponent.GetGrowStatusContainerList();
        for (var i = 0; i < growEffectDataList.Count && i < growContainerList.Count; i++)
        {
            var effectData = growEffectDataList[i];
            var container = growContainerList[i];
            container.SetData(effectData);
            // Each container's purchase button is routed to OnEffectLvUpButtonClick.
            container.SetMainButtonClickAction(OnEffectLvUpButtonClick);
        }

        // ステージ到達報酬リスト.
        dungeonDetailMenuPanelComponent.InitRewardContainer(stageRewardMasterList);
    }

    /// <summary>
    /// ダンジョン詳細画面の内容を更新する.
    /// </summary>
    private void UpdateDetailMenuPanel()
    {
        // First update builds the static parts once; later updates only refresh levels, prices and
        // reward flags.
        if (!dungeonDetailMenuPanelComponent.isInitialized)
        {
            InitDetailMenuPanel();
            dungeonDetailMenuPanelComponent.isInitialized = true;
        }

        // レベルアップ効果.
        var growEffectDataList = GetDungeonEffectDataList(DUNGEON_EFFECT_TYPE.GROW);
        var growContainerList = dungeonDetailMenuPanelComponent.GetGrowStatusContainerList();
        for (var i = 0; i < growEffectDataList.Count && i < growContainerList.Count; i++)
        {
            var effectData = growEffectDataList[i];
            var container = growContainerList[i];

            // Levels are read from save data each time, so they reflect purchases made since the
            // last update.
            var lv = GetDungeonEffectLv(effectData.effect_id);
            container.lvText.text = StringMasterManager.Instance.Get("UI_STATUS_LV_NUM", lv);
            container.descriptionText.text = effectData.description;
            // 最大レベルの場合はボタン変化.
            if (IsMaxDugneonEffectLv(effectData.effect_id))
            {
                // At max level the button is disabled and price and increase show the "none" text
                // with the price icon hidden.
                container.purchaseButton.interactable = false;
                container.buttonTitleText.text = StringMasterManager.Instance.Get("UI_STATUS_MAX_LV");
                container.upNumText.text = StringMasterManager.Instance.Get("UI_UP_NUM_NONE");
                container.priceText.text = StringMasterManager.Instance.Get("UI_UP_NUM_NONE");
                container.priceImageObj.SetActive(false);
            }
            else
            {
                container.buttonTitleText.text = StringMasterManager.Instance.Get("UI_STATUS_LV_UP");
                container.upNumText.text = effectData.up_num_text;
                // Price depends on the current level, so it changes after each purchase.
                var price = GetDungeonEffectLvUpPrice(effectData.effect_id);
                container.priceText.text = NumStringConverter.NumConvertToDispString(price);
                // The button is enabled only when the player holds enough DUNGEON_PT for this
                // price.
                container.purchaseButton.interactable = GameMoney.IsHave(price, GameMoney.TYPE.DUNGEON_PT);
                container.priceImageObj.SetActive(true);
            }
        }

        // 到達報酬.
        var rewawrdContainerList = dungeonDetailMenuPanelComponent.GetRewardContainerList();
        // Marks each reward container as claimed or not from its saved flag, paired by position.
        for (var i = 0; i < stageRewardMasterList.Count && i < rewawrdContainerList.Count; i++)
        {
            var master = stageRewardMasterList[i];
            var container = rewawrdContainerList[i];
            container.SetDoneStatus(GetStageRewardState(master));
        }
    }

    /// <summary>
    /// レベルアップボタンが押された際の処理.
    /// </summary>
    private void OnEffectLvUpButtonClick(DungeonGrowStatusContainer container)
    {
        // Repeats the max-level and funds checks made when the button state was set, as the state
        // may have changed since.
        var id = container.GetId();

        // 最大レベルの場合は終了.
        if (IsMaxDugneonEffectLv(id))
        {
            return;
        }

        var price = GetDungeonEffectLvUpPrice(id);
        // 不足している場合.
        if (!GameMoney.IsHave(price, GameMoney.TYPE.DUNGEON_PT))
        {
            return;
        }

        // パーティクル出力.
        var effect = Instantiate(lvUpEffectPrefab);
        // レベルアップ.
        AddDungeonEffectLv(id);

        // パーティクル.
        effect.transform.SetParent(container.descriptionText.transform, false);

        // ダンジョンPTを消費.
        GameMoney.Use(price, GameMoney.TYPE.DUNGEON_PT);

        // ダンジョンエフェクト更新.
        UpdateDungeonEffect();
        // 詳細画面を更新.
        UpdateDetailMenuPanel();
    }

    #endregion

    #region ダンジョンエフェクト

    /// <summary>
    /// 現在のダンジョンエフェクトステータスを再構築して設定する.
    /// </summary>
    private void UpdateDungeonEffect()
    {
        // 現在のダンジョンエフェクトを削除.
        StatusManager.Instance.RemoveEffect(StatusEffect.FROM_TYPE.DUNGEON, EFFECT_SET_ID_FROM_DUNGEON);

        // エフェクトデータリストを取得.
        var effectDataList = GetDungeonEffectDataList(DUNGEON_EFFECT_TYPE.ALL);
        // An empty list leaves no dungeon effect applied at all.
        if (effectDataList.Count > 0)
        {
            // ダンジョンエフェクトを適用.
            StatusManager.Instance.AddEffectList(StatusEffect.FROM_TYPE.DUNGEON, EFFECT_SET_ID_FROM_DUNGEON, effectDataList);
        }
    }

    /// <summary>
    /// 指定したエフェクトのエフェクトデータリストを取得する.
    /// </summary>
    private List<EffectData> GetDungeonEffectDataList(DUNGEON_EFFECT_TYPE type)
    {
        // Builds EffectData for each matching effect at its saved level, so the same effect yields
        // different data as its level rises.
        var list = new List<EffectData>();

        var master = GetCurrentDungeonMaster();
        // An effect_group_id of 0 means the dungeon has no effects, giving an empty list.
        if (master.effect_group_id != 0)
        {
            // ダンジョンエフェクトリストを取得.
            var dungeonEffectMasterList = DungeonEffectMasterManager.Instance.GetListFromGroupId(master.effect_group_id);

            // ダンジョンエフェクトを反映用リストへ取り込み.
            foreach (var dungeonEffectMaster in dungeonEffectMasterList)
            {
                // 条件判定.
                var isAdd = false;
                switch (type)
                {
                    case DUNGEON_EFFECT_TYPE.ALL:
                    {
                        isAdd = true;
                        break;
                    }
                    case DUNGEON_EFFECT_TYPE.FIX:
                    {
                        // max_lv of 1 or less counts as fixed; anything larger as growable, so FIX
                        // and GROW split ALL with no overlap.
                        isAdd = dungeonEffectMaster.max_lv <= 1;
                        break;
                    }
                    case DUNGEON_EFFECT_TYPE.GROW:
                    {
                        isAdd = dungeonEffectMaster.max_lv > 1;
                        break;
                    }
                }

                if (isAdd)
                {
                    // Levels default to 1 when nothing is saved, so every effect contributes at
                    // least level-1 data.
                    list.AddRange(EffectMasterManager.Instance.GetEffectDataList(dungeonEffectMaster.effect_id, GetDungeonEffectLv(dungeonEffectMaster.effect_id)));
                }
            }
        }

        return list;
    }

    /// <summary>
    /// 指定したダンジョンエフェクトが最大レベルか否かを判定する.
    /// </summary>
    private bool IsMaxDugneonEffectLv(int effectId)
    {
        var master = GetCurrentDungeonMaster();
        if (master.effect_group_id != 0)
        {
            // ダンジョンエフェクト情報を取得.
            var dungeonEffectMaster = DungeonEffectMasterManager.Instance.GetFromGroupIdEffectId(master.effect_group_id, effectId);
            var currentLv = GetDungeonEffectLv(effectId);
            // Max is reached once the saved level meets or exceeds max_lv, e.g. level 5 with
            // max_lv 5 is maxed.
            return currentLv >= dungeonEffectMaster.max_lv;
        }

        // A dungeon without effects is never treated as maxed.
        return false;
    }

    /// <summary>
    /// 指定したダンジョンエフェクトのレベルアップ価格を取得する.
    /// </summary>
    private int GetDungeonEffectLvUpPrice(int effectId)
    {
        var master = GetCurrentDungeonMaster();
        if (master.effect_group_id != 0)
        {
            // ダンジョンエフェクト情報を取得.
            var dungeonEffectMaster = DungeonEffectMasterManager.Instance.GetFromGroupIdEffectId(master.effect_group_id, effectId);
            // 現在のレベルを取得.
            var currentLv = GetDungeonEffectLv(effectId);
            // 本来の価格を返す.
            return dungeonEffectMaster.cost_base + dungeonEffectMaster.cost_coef * (currentLv - 1);
        }
        else
        {
            // 安全のためのデータなので、本来は使用されない処理.
            return 0;
        }
    }

    #endregion

    #region ステージ到達報酬

    /// <summary>
    /// マスターデータからステージ到達報酬マスターのリストを初期化する.
    /// </summary>
    private void InitStageRewardMasterList()
    {
        // Reset first so a dungeon without a reward group (ID 0) ends with an empty list rather
        // than old entries.
        stageRewardMasterList = new List<StageRewardMaster>();

        // ステージ到達報酬リストを取得.
        var master = GetCurrentDungeonMaster();
        if (master.stage_reward_group_id != 0)
        {
            // ステージ到達報酬リストを取得.
            stageRewardMasterList = StageRewardMasterManager.Instance.GetListFromGroupId(master.stage_reward_group_id);
        }
    }

    /// <summary>
    /// ステージ到達リストから、報酬の受け取り処理を実行する.
    /// </summary>
    public void ExecStageReward(int stage)
    {
        // 報酬が一つも無い場合は終了.
        if (stageRewardMasterList.Count == 0)
        {
            return;
        }

        // 指定ステージ到達に約束された、かつ未受取の報酬マスターリストを取得.
        var commitRewardMasterList = new List<StageRewardMaster>();
        for (var i = 0; i < stageRewardMasterList.Count; i++)
        {
            var master = stageRewardMasterList[i];
            // Claim flags are keyed by dungeon and stage, so all rewards of one stage share a flag
            // and are granted together in this single pass.
            if (master.stage == stage && !GetStageRewardState(master))
            {
                commitRewardMasterList.Add(master);
            }
        }

        // 指定ステージの到達報酬を受け取る処理.
        if (commitRewardMasterList.Count > 0)
        {
            // タイトル作成.
            var titleText = StringMasterManager.Instance.Get("DIALOG_STAGE_REWARD_TITLE", stage.ToString(), StringMasterManager.Instance.Get(GetCurrentDungeonMaster().enemy_name_key));

            var bodyText = string.Empty;
            for (var i = 0; i < commitRewardMasterList.Count; i++)
            {
                var master = commitRewardMasterList[i];

                // 報酬を受け取る.
                CommonRewardManager.Instance.ExecRewardGet(master.reward_type, master.reward_type_arg, master.reward_count);
                // 報酬受け取り済みとしてセット.
                SetStageRewardState(master, true);

                // 報酬表示文字列作成.
                if (i > 0)
                {
                    bodyText += "\n";
                }
                bodyText += CommonRewardManager.Instance.GetRewardDispText(master.reward_type, master.reward_type_arg, master.reward_count);
            }

            // 共通報酬説明文を付与.
            bodyText = bodyText + "\n\n" + StringMasterManager.Instance.Get("DIALOG_STAGE_REWARD_BODY_ENDING");

            // ダイアログを表示.
            var dialog = MenuDialog.CreateInstance();
            dialog.SetData(titleText, bodyText);

            // Paused under a flag name separate from the dungeon-menu one; the close callback
            // resumes with the same name.
            StopStageState(STAGE_STATE_FLAG_NAME_REWARD_DIALOG);

            dialog.Show((buttonIndex) =>
            {
                ResumeStageState(STAGE_STATE_FLAG_NAME_REWARD_DIALOG);
            });
        }
    }

    /// <summary>
    /// ステージ読み込み開始時点で解放されているべきステージ数を取得する.
    /// </summary>
    public int GetPrestageAvailableStage(int dungeonId = 0)
    {
        if (dungeonId == 0)
        {
            dungeonId = GlobalSaveDataManager.Instance.GetCurrentDungeonId();
        }

        return DungeonMasterManager.Instance.Get(dungeonId).prestage_available_stage;
    }

    #endregion

    /// <summary>
    /// Cached on first call and reused; ExecMoveDugneon reloads the scene, which gives a fresh
    /// manager for the new dungeon.
    /// </summary>
    public DungeonMaster GetCurrentDungeonMaster()
    {
        if (currentDungeonMaster == null)
        {
            var dungeonId = GlobalSaveDataManager.Instance.GetCurrentDungeonId();
            currentDungeonMaster = DungeonMasterManager.Instance.Get(dungeonId);
        }
        return currentDungeonMaster;
    }

    /// <summary>
    /// Reads the saved ID on each call instead of using the cached master.
    /// </summary>
    public bool IsCurrentDungeonDefault()
    {
        var dungeonId = GlobalSaveDataManager.Instance.GetCurrentDungeonId();
        var dungeonMaster = DungeonMasterManager.Instance.Get(dungeonId);
        return dungeonMaster.is_default;
    }

    /// <summary>
    /// Localized enemy name, looked up once and then returned from the field.
    /// </summary>
    public string GetEnemyName()
    {
        // 未取得の場合のみ、文字列を取得.
        if (currentDungeonEnemyName == string.Empty)
        {
            currentDungeonEnemyName = StringMasterManager.Instance.Get(GetCurrentDungeonMaster().enemy_name_key);
        }

        return currentDungeonEnemyName;
    }

    #region ダンジョンエフェクトレベルの保存アクセス

    /// <summary>
    /// ダンジョンエフェクトのレベルを取得.
    /// </summary>
    private int GetDungeonEffectLv(int effectId, int dungeonId = 0)
    {
        // 0 selects the current dungeon, so callers normally pass only the effect ID.
        if (dungeonId == 0)
        {
            dungeonId = GlobalSaveDataManager.Instance.GetCurrentDungeonId();
        }
        // A level never saved reads as 1, so new effects start at level 1.
        return SaveWrapper.GetInt(GetDungeonEffectLvSaveKey(effectId, dungeonId), 1);
    }

    /// <summary>
    /// ダンジョンエフェクトのレベルを追加.
    /// </summary>
    private void AddDungeonEffectLv(int effectId, int addNum = 1, int dungeonId = 0)
    {
        if (dungeonId == 0)
        {
            dungeonId = GlobalSaveDataManager.Instance.GetCurrentDungeonId();
        }
        // Adds to the saved level (default 1), e.g. from nothing saved, one purchase stores 2.
        SaveWrapper.SetInt(GetDungeonEffectLvSaveKey(effectId, dungeonId), GetDungeonEffectLv(effectId, dungeonId) + addNum);
    }

    /// <summary>
    /// ダンジョンエフェクトレベルの保存キーを取得.
    /// </summary>
    private string GetDungeonEffectLvSaveKey(int effectId, int dungeonId)
    {
        // For dungeon 5 and effect 12 this gives "DUNGEON_EFFECT_LV_SAVE_KEY_5_12", so each
        // dungeon keeps its own levels.
        return DUNGEON_EFFECT_LV_SAVE_KEY + "_" + dungeonId + "_" + effectId;
    }

    #endregion

    #region ステージ報酬の保存アクセス

    /// <summary>
    /// ステージ報酬の受け取り状態を取得.
    /// </summary>
    private bool GetStageRewardState(StageRewardMaster master, int dungeonId = 0)
    {
        if (dungeonId == 0)
        {
            dungeonId = GlobalSaveDataManager.Instance.GetCurrentDungeonId();
        }
        return SaveWrapper.GetBool(GetStageRewardStateSaveKey(master, dungeonId));
    }

    /// <summary>
    /// ステージ報酬の受け取り状態を設定.
    /// </summary>
    private void SetStageRewardState(StageRewardMaster master, bool value, int dungeonId = 0)
    {
        if (dungeonId == 0)
        {
            dungeonId = GlobalSaveDataManager.Instance.GetCurrentDungeonId();
        }
        SaveWrapper.SetBool(GetStageRewardStateSaveKey(master, dungeonId), value);
    }

    /// <summary>
    /// ステージ報酬の受け取り状態の保存キーを取得.
    /// </summary>
    private string GetStageRewardStateSaveKey(StageRewardMaster master, int dungeonId)
    {
        // Keyed by dungeon and stage number only, e.g. dungeon 3 stage 10 gives
        // "DUNGEON_STAGE_REWARD_STATE_SAVE_KEY_3_10".
        return DUNGEON_STAGE_REWARD_STATE_SAVE_KEY + "_" + dungeonId + "_" + master.stage;
    }

    #endregion

    #region 期限管理

    /// <summary>
    /// 画面から離れた際に、イベントダンジョンの開催期間が過ぎていた場合はデフォルトダンジョンへ戻る処理を行う.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        // アプリが離れた場合は何もしない.
        if (pauseStatus)
        {
            // Unity passes true when the app goes to the background; the check runs only on the
            // false call when it returns.
            return;
        }

        CheckDungeonDateLimit();
    }

    /// <summary>
    /// ダンジョンに期限切れがないかをチェックし、切れている場合はデフォルトダンジョンへ戻る処理を行う.
    /// </summary>
    private void CheckDungeonDateLimit()
    {
        var dungeonMaster = GetCurrentDungeonMaster();

        // 期限切れの場合は、デフォルトダンジョンへの強制遷移を実行.
        if (!DungeonMasterManager.Instance.IsAvailableDate(dungeonMaster))
        {
            // Pausing before the dialog keeps the stage from running while the forced move waits
            // for OK.
            StopStageState(STAGE_STATE_FLAG_NAME_DUNGEON_MENU);

            var dialog = MenuDialog.CreateInstance();
            var buttons = new List<string>();
            buttons.Add(StringMasterManager.Instance.Get("UI_BUTTON_OK"));
            dialog.SetData(string.Empty, StringMasterManager.Instance.Get("DIALOG_DUNGEON_DATE_END_AND_BACK_BODY"), buttons, false);
            dialog.Show((buttonIndex) =>
            {
                // The single OK button always leads back to the default dungeon; there is no way
                // to stay.
                ResumeStageState(STAGE_STATE_FLAG_NAME_DUNGEON_MENU);

                // デフォルトダンジョンへの遷移を実行.
                ExecMoveDugneon(DungeonMasterManager.Instance.GetDefaultData().dungeon_id);
            });
        }
    }

    #endregion

    #region ステージのステート管理

    /// <summary>
    /// ステージの各種状態管理を更新する.
    /// </summary>
    private void StopStageState(string flagName)
    {
        // Pauses the timer and blocks stage UI, stage object and global menu taps, each tagged
        // with flagName so the matching resume releases the same entries.
        StageTimer.Instance.Pause(flagName);
        StageStateManager.Instance.SetDisableFlag(StageStateManager.TYPE.STAGE_UI_TAP, flagName);
        StageStateManager.Instance.SetDisableFlag(StageStateManager.TYPE.STAGE_OBJ_TAP, flagName);
        StageStateManager.Instance.SetDisableFlag(StageStateManager.TYPE.GLOBAL_MENU_TAP, flagName);
    }

    /// <summary>
    /// ステージの各種状態管理を更新する.
    /// </summary>
    private void ResumeStageState(string flagName)
    {
        // Counterpart of StopStageState; must be called with the same flag name to lift that
        // pause.
        StageTimer.Instance.Resume(flagName);
        StageStateManager.Instance.ClearDisableFlag(StageStateManager.TYPE.STAGE_OBJ_TAP, flagName);
        StageStateManager.Instance.ClearDisableFlag(StageStateManager.TYPE.STAGE_UI_TAP, flagName);
        StageStateManager.Instance.ClearDisableFlag(StageStateManager.TYPE.GLOBAL_MENU_TAP, flagName);
    }

    #endregion
}
