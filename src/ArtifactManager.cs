/*
 * Tracks which artifacts the player owns, their levels and mix counts, and which ones sit in the
 * equip deck, and draws them in the menu panel and in detail dialogs. Levels and mix counts are
 * stored per artifact id through SaveWrapper, and deck frames are held by DeckDataManager.
 * UpdateEquipArtifact rebuilds the cached equipped list and re-registers those artifacts' effects
 * with StatusManager. UpdateMenuPanel then redraws the deck row (list 0) and the
 * owned-but-unequipped row (list 1). Button clicks open a new ArtifactDetailDialog whose callback
 * changes save or deck state and then runs those two refreshes in that order. Notifications redraw
 * the panel when the artifact panel opens and update the menu mark when materials change.
 */
using UnityEngine;
using System.Collections;
using System.Numerics;
using System.Collections.Generic;
using UnityEngine.UI;

using System;

public class ArtifactManager : MonoBehaviour
{
    public ScrollMenuPanelMulti menuPanelComponent;
    public GameObject buttonMarkImageObj;
    public GameObject detailDialogPrefab;
    public GameObject lvUpEffectPrefab;
    public Text ballPerText;

    /// <summary>
    /// Base of the per-artifact level key; the artifact id is appended, and a stored level of 0
    /// means the artifact is not owned.
    /// </summary>
    private const string ARTIFACT_LV_SAVE_KEY = "ARTIFACT_LV_SAVE_KEY";
    private const string ARTIFACT_MIX_COUNT_SAVE_KEY = "ARTIFACT_MIX_COUNT_SAVE_KEY";
    /// <summary>
    /// Deck prefix; GetArtifactDeckName appends the deck id, giving "ARTIFACT_DECK_1" for the
    /// current deck.
    /// </summary>
    private const string DECK_NAME = "ARTIFACT_DECK";
    private const int DEFAULT_DECK_MAX_FRAME_NUM = 4;
    private const string ARTIFACT_EQUIP_TUTO_FLAG_SAVE_KEY = "ARTIFACT_EQUIP_TUTO_FLAG_SAVE_KEY";

    /// <summary>
    /// Rich-text colours: the first marks the next-level value appended to open effects, the second
    /// greys out effects that are not open yet.
    /// </summary>
    private const string NEXT_LV_PARAM_COLOR_STRING = "#00FF00";
    private const string NOT_OPEN_EFFECT_COLOR_STRING = "#999999";

    private static ArtifactManager _instance;
    /// <summary>
    /// Returns the instance registered in Awake, or creates a bare GameObject with a new component;
    /// a component created this way has none of the inspector fields above assigned.
    /// </summary>
    public static ArtifactManager Instance
    {
        get
        {
            if (_instance == null)
            {
                var obj = new GameObject("ArtifactManager");
                _instance = obj.AddComponent<ArtifactManager>();
            }
            return _instance;
        }
    }

    private int selectDeckFramId;

    /// <summary>
    /// Only the first instance becomes _instance, but every instance registers both handlers.
    /// Registering here lets them receive notifications before Start has run.
    /// </summary>
    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        NotificationManager.Instance.Regist("OnGlobalMenuPanelShow", OnGlobalMenuPanelShow);
        NotificationManager.Instance.Regist("OnMaterialChanged", OnMaterialChanged);
    }

    void Start()
    {
        // Registers equipped artifact effects with StatusManager at startup, before the panel has
        // ever been opened.
        UpdateEquipArtifact();
    }

    /// <summary>
    /// Snapshot of the equipped artifacts, rebuilt by UpdateEquipArtifact and read by
    /// UpdateMenuButtonMark so the mark check needs no deck lookup.
    /// </summary>
    List<UserArtifactData> equipArtifactUserDataList = new List<UserArtifactData>();
    /// <summary>
    /// Clears every ARTIFACT-sourced effect first, so an unequipped artifact loses its bonus, then
    /// re-adds one effect list per filled frame. Frames holding 0 are empty and skipped; for
    /// example, a deck of [5, 0, 7] yields two entries. Ends by refreshing the menu mark because
    /// the equipped set may have changed.
    /// </summary>
    private void UpdateEquipArtifact()
    {
        equipArtifactUserDataList.Clear();
        StatusManager.Instance.RemoveAllEffectFromType(StatusEffect.FROM_TYPE.ARTIFACT);
        List<int> equipIdList = DeckDataManager.GetAllFrameSetId(GetArtifactDeckName(0));

        for (var i = 0; i < equipIdList.Count; i++)
        {
            int artifactId = equipIdList[i];
            if (artifactId == 0)
            {
                continue;
            }
            UserArtifactData userData = GetUserArtifactData(artifactId);
            equipArtifactUserDataList.Add(userData);
            // Effects are keyed by artifact id and taken from the artifact's current level, so
            // this must run again after any level change.
            StatusManager.Instance.AddEffectList(StatusEffect.FROM_TYPE.ARTIFACT, userData.masterData.artifact_id, userData.effectDataList);
        }
        UpdateMenuButtonMark();
    }
    /// <summary>
    /// Sizes and fills both panel rows from current save and deck data. The deck row gets one
    /// button per open frame, plus one locked button when more frames can still open. The second
    /// row lists owned artifacts that are not in the deck. Finally the bonus text is updated from
    /// StatusManager, so UpdateEquipArtifact must run first whenever the equipped set or levels
    /// change.
    /// </summary>
    private void UpdateMenuPanel()
    {
        if (!menuPanelComponent.isInitialized)
        {
            menuPanelComponent.isInitialized = true;
        }
        List<ArtifactSelectButton> selectButtonComponentList = GetSelectButtonComponentListFromObjList(menuPanelComponent.GetMenuItemObjList(0));
        // The number of open frames follows the highest stage cleared and is written back to the
        // deck, so the deck grows as the player progresses.
        int displayObjNum = GetCurrentDeckOpenNum();

        if (DeckDataManager.GetDeckMaxFrameNum(GetArtifactDeckName()) != displayObjNum)
        {
            DeckDataManager.SetDeckMaxFrameNum(GetArtifactDeckName(), displayObjNum);
        }
        
        var totalDisplayObjNum = displayObjNum;
        // IsMaxFrameNum reads the value written just above. For example, with 2 of 4 frames open,
        // 3 buttons are shown and the last one shows the stage that unlocks the next frame.
        var isMaxFrameNum = IsMaxFrameNum();
        if (!isMaxFrameNum)
        {
            totalDisplayObjNum++;
        }

        // Pooled menu items are created or destroyed to match the count, and the list is fetched
        // again because the set of objects has changed.
        if (totalDisplayObjNum > selectButtonComponentList.Count)
        {
            menuPanelComponent.CreateMenuItems(totalDisplayObjNum - selectButtonComponentList.Count);
            selectButtonComponentList = GetSelectButtonComponentListFromObjList(menuPanelComponent.GetMenuItemObjList(0));
        }
        else if (selectButtonComponentList.Count > totalDisplayObjNum)
        {
            menuPanelComponent.DestroyMenuItems(selectButtonComponentList.Count - totalDisplayObjNum);
            selectButtonComponentList = GetSelectButtonComponentListFromObjList(menuPanelComponent.GetMenuItemObjList(0));
        }

        int frameId = 0;
        List<int> deckIdList = DeckDataManager.GetAllFrameSetId(GetArtifactDeckName());

        for (frameId = 0; frameId < deckIdList.Count; frameId++)
        {
            selectButtonComponentList[frameId].SetNormalState();
            selectButtonComponentList[frameId].frameId = frameId;
            int deckArtifactId = deckIdList[frameId];
            if (deckArtifactId == 0)
            {
                // Empty frame: id 0, blank visuals and not clickable.
                selectButtonComponentList[frameId].SetId(0, true);
                selectButtonComponentList[frameId].SetEmpty();
                selectButtonComponentList[frameId].SetInteractable(false);
            }
            else
            {
                UserArtifactData userData = GetUserArtifactData(deckArtifactId);
                // Passing true plays the icon animation for deck buttons only; the lv-up mark is
                // set only here, so out-of-deck buttons never show it.
                SetSelectButtonData(selectButtonComponentList[frameId], userData, true);
                SetSelectButtonLvUpState(selectButtonComponentList[frameId], userData);
            }
            // The click handler is attached to every frame, but empty frames are non-interactable,
            // so it only fires for filled ones.
            selectButtonComponentList[frameId].clickCallback = OnDeckSelectButtonClick;
        }
        if (!isMaxFrameNum)
        {
            // The locked slot is always the last button. Its id of -1 marks that it holds no
            // artifact.
            frameId = selectButtonComponentList.Count - 1;
            selectButtonComponentList[frameId].SetNotOpenState(GetNextDeckOpenStage());
            selectButtonComponentList[frameId].id = -1;
        }
        // Owned artifacts come back sorted by sort_id. Those already in the deck are dropped, so
        // each artifact appears in only one row.
        List<UserArtifactData> allUserDataList = GetAllUserArtifactDataList();
        var outDeckUserArtifactDataList = new List<UserArtifactData>();
        foreach (var userData in allUserDataList)
        {
            if (DeckDataManager.IsIdAlreadySet(GetArtifactDeckName(0), userData.masterData.artifact_id))
            {
                continue;
            }
            outDeckUserArtifactDataList.Add(userData);
        }
        List<ArtifactSelectButton> outDeckSelectButtonComponentList = GetSelectButtonComponentListFromObjList(menuPanelComponent.GetMenuItemObjList(1));

        // The second row (index 1) is resized the same way, sized to the unequipped list.
        totalDisplayObjNum = outDeckUserArtifactDataList.Count;
        if (totalDisplayObjNum > outDeckSelectButtonComponentList.Count)
        {
            menuPanelComponent.CreateMenuItems(totalDisplayObjNum - outDeckSelectButtonComponentList.Count, 1);
            outDeckSelectButtonComponentList = GetSelectButtonComponentListFromObjList(menuPanelComponent.GetMenuItemObjList(1));
        }
        else if (outDeckSelectButtonComponentList.Count > totalDisplayObjNum)
        {
            menuPanelComponent.DestroyMenuItems(outDeckSelectButtonComponentList.Count - totalDisplayObjNum, 1);
            outDeckSelectButtonComponentList = GetSelectButtonComponentListFromObjList(menuPanelComponent.GetMenuItemObjList(1));
        }
        frameId = 0;
        foreach (var userData in outDeckUserArtifactDataList)
        {
            SetSelectButtonData(outDeckSelectButtonComponentList[frameId], userData);
            outDeckSelectButtonComponentList[frameId].clickCallback = OnOutDeckSelectButtonClick;
            frameId++;
        }

        // Sums the PLAYER_NORMAL_DAMAGE_ADD arguments over all effects registered with the
        // ARTIFACT source.
        var addPer = StatusManager.Instance.GetEffectArgSumFromFromType(StatusEffect.FROM_TYPE.ARTIFACT, "PLAYER_NORMAL_DAMAGE_ADD");
        ballPerText.text = StringMasterManager.Instance.Get("UI_PLUS_NUM_PER", addPer);
    }

    /// <summary>
    /// Loads the icon, frame and background sprites from the same Resources folder and shows the
    /// level. It hides the lv-up mark, which SetSelectButtonLvUpState may turn on afterwards.
    /// </summary>
    private void SetSelectButtonData(ArtifactSelectButton button, UserArtifactData userData, bool isPlayAnimation = false)
    {
        button.SetImage(Resources.Load<Sprite>("Sprite/artifact_icon/" + userData.masterData.icon_sprite));
        button.SetFrameImage(Resources.Load<Sprite>("Sprite/artifact_icon/" + userData.masterData.frame_sprite));
        button.SetBgImage(Resources.Load<Sprite>("Sprite/artifact_icon/" + userData.masterData.bg_sprite));
        button.SetRarity(userData.masterData.rarity);
        button.SetText(StringMasterManager.Instance.Get("UI_STATUS_LV_NUM", userData.lv.ToString()));
        button.SetInteractable(true);
        button.SetId(userData.masterData.artifact_id, isPlayAnimation);
        button.lvUpMarkObj.SetActive(false);
    }
    /// <summary>
    /// The mark shows only below max_lv and only when the player holds the resources of the cost
    /// row for (cost_table_id, current lv), which is the cost of the next level.
    /// </summary>
    private void SetSelectButtonLvUpState(ArtifactSelectButton button, UserArtifactData userData)
    {
        bool isCanLvUp = false;
        if (userData.lv < userData.masterData.max_lv)
        {
            var costMaster = ArtifactCostTableMasterManager.Instance.Get(userData.masterData.cost_table_id, userData.lv);
            isCanLvUp = ResourceTableMasterManager.Instance.IsHaveResource(costMaster.resource_table_id);
        }
        button.lvUpMarkObj.SetActive(isCanLvUp);
    }

    /// <summary>
    /// Returns one entry per object, in the same order as objList.
    /// </summary>
    private List<ArtifactSelectButton> GetSelectButtonComponentListFromObjList(List<GameObject> objList)
    {
        List<ArtifactSelectButton> returnList = new List<ArtifactSelectButton>();
        foreach (GameObject obj in objList)
        {
            returnList.Add(obj.GetComponent<ArtifactSelectButton>());
        }
        return returnList;
    }

    private void OnDeckSelectButtonClick(GameObject buttonObj)
    {
        OnSelectButtonClick(buttonObj, SelectMenuMode.IN_DECK);
    }
    private void OnOutDeckSelectButtonClick(GameObject buttonObj)
    {
        OnSelectButtonClick(buttonObj, SelectMenuMode.OUT_DECK);
    }
    /// <summary>
    /// Opens a new dialog for the clicked button's id. The callback captures artifactId, the mode
    /// and the clicked button, so later actions refer to this click, not the current panel.
    /// </summary>
    private void OnSelectButtonClick(GameObject buttonObj, SelectMenuMode selectMenuMode)
    {
        ArtifactSelectButton clickedButton = buttonObj.GetComponent<ArtifactSelectButton>();
        int artifactId = clickedButton.id;

        var detailDialogComponet = GetDetailDialog(artifactId, selectMenuMode);
        detailDialogComponet.Show();

        detailDialogComponet.SetButtonClickCallback(buttonName =>
        {
            switch (buttonName)
            {
                // ExecLvUp spends the cost and raises the level. The dialog is refreshed, then
                // equip effects are rebuilt for the new level's values before the panel redraws.
                case "lvup": // レベルアップ
                    if (ExecLvUp(artifactId))
                    {
                        UpdateDetailDialogData(detailDialogComponet, artifactId, selectMenuMode);
                        UpdateEquipArtifact();
                        UpdateMenuPanel();
                    }
                    break;

                // Spends the cost without raising the level. Equip effects are not rebuilt because
                // the level, and so the effect values, are unchanged.
                case "lvup_failure": // レベルアップ
                    if (UseLvUpCost(artifactId))
                    {
                        UpdateDetailDialogData(detailDialogComponet, artifactId, selectMenuMode);
                        UpdateMenuPanel();
                    }
                    break;

                case "select": // 選択
                    // Returns -1 when no frame is empty; in that case a cannot-equip dialog is
                    // shown instead.
                    int minNotSetFrameId = DeckDataManager.GetMinNotSetFrameId(GetArtifactDeckName());
                    if (minNotSetFrameId != -1)
                    {
                        DeckDataManager.SetFrameSetId(GetArtifactDeckName(), minNotSetFrameId, artifactId);
                        UpdateEquipArtifact();
                        UpdateMenuPanel();
                        
                        // The tutorial flag is set inside the delayed callback, so the equip
                        // tutorial dialog shows once, 0.5 seconds after the first equip.
                        if (!SaveWrapper.GetBool(ARTIFACT_EQUIP_TUTO_FLAG_SAVE_KEY))
                        {
                            InstantTimer.Instance.Wait(0.5f, () =>
                            {
                                MenuDialog.SimpleShow(StringMasterManager.Instance.Get("SP_DIALOG_TUTO_ARTIFACT_EQUIPED"));
                                SaveWrapper.SetBool(ARTIFACT_EQUIP_TUTO_FLAG_SAVE_KEY, true);
                            });
                        }
                        AnalyticsManager.Instance.SendEvent("EquipArtifact", "artifact_id", ("id" + artifactId), AnalyticsManager.SEND_TYPE.GOOGLE);
                    } else
                    {
                        MenuDialog.SimpleShow(StringMasterManager.Instance.Get("UI_DIALOG_ARITFACT_CANT_EQUIP"));
                    }
                    break;

                case "close": // 閉じる
                    break;

                case "unEquip": // 装備外し
                    // Clears the frame recorded on the clicked button; frameId is assigned to
                    // deck-row buttons in UpdateMenuPanel.
                    DeckDataManager.ClearFrame(GetArtifactDeckName(), clickedButton.frameId);
                    UpdateEquipArtifact();
                    UpdateMenuPanel();
                    AnalyticsManager.Instance.SendEvent("UnEquipArtifact", "artifact_id", ("id" + artifactId), AnalyticsManager.SEND_TYPE.GOOGLE);
                    break;

                case "share":
                    var userArtifactData = GetUserArtifactData(artifactId);
                    // Repeats the first character of the rarity mark string rarity times; for
                    // example, rarity 3 gives three marks.
                    var rarityMark = new string(StringMasterManager.Instance.Get("DEFINE_RARITY_MARK").ToCharArray()[0], userArtifactData.masterData.rarity);
                    var text = StringMasterManager.Instance.Get("SHARE_TEXT_ARTIFACT",
                        StringMasterManager.Instance.Get(userArtifactData.masterData.name_key),
                        rarityMark,
                        userArtifactData.lv.ToString(),
                        StringMasterManager.Instance.Get(userArtifactData.masterData.desc_key));
                    var url = "https://goo.gl/tca3QT";
                    ShareManager.ShareFullCapture(text, url);
                    AnalyticsManager.Instance.SendEvent("ExecShare", "type", "artifact", "id", ("id" + userArtifactData.masterData.artifact_id), AnalyticsManager.SEND_TYPE.GOOGLE);
                    break;
            }
        });
    }

    /// <summary>
    /// Shows level-1 data with every action hidden and no click callback attached.
    /// </summary>
    public void ShowDetailDialogLookOnlyMode(int artifactId)
    {
        var detailDialogComponet = GetDetailDialog(artifactId, SelectMenuMode.LOOK_ONLY);
        detailDialogComponet.Show();
    }
    /// <summary>
    /// The trade button is enabled only if the player holds tradeCost of GOD_BALL. Pressing trade
    /// reports true and hides the dialog; any other button reports false and this code leaves the
    /// dialog open.
    /// </summary>
    public void ShowDetailDialogTradeMode(int artifactId, int tradeCost, System.Action<bool> callback)
    {
        var detailDialogComponet = GetDetailDialog(artifactId, SelectMenuMode.TRADE);
        detailDialogComponet.tradeButton.gameObject.SetActive(true);
        detailDialogComponet.tardeButtonText.text = tradeCost.ToString();
        detailDialogComponet.tradeButton.interactable = GameMoney.IsHave(tradeCost, GameMoney.TYPE.GOD_BALL);

        detailDialogComponet.Show();

        detailDialogComponet.SetButtonClickCallback(buttonName =>
        {
            UnityEngine.Debug.Log(buttonName);

            switch (buttonName)
            {
                case "trade": // 交換
                    callback(true);
                    detailDialogComponet.Hide();
                    break;

                default:
                    callback(false);
                    break;
            }
        });
    }

    /// <summary>
    /// Instantiates a new dialog and fills it, first with the static part and then with the
    /// level-dependent part; the caller must call Show.
    /// </summary>
    private ArtifactDetailDialog GetDetailDialog(int artifactId, SelectMenuMode selectMenuMode)
    {
        var detailDialog = Instantiate(detailDialogPrefab);
        ArtifactDetailDialog detailDialogComponet = detailDialog.GetComponent<ArtifactDetailDialog>();
        SetDetailDialogData(detailDialogComponet, artifactId, selectMenuMode);
        UpdateDetailDialogData(detailDialogComponet, artifactId, selectMenuMode);
        return detailDialogComponet;
    }
    /// <summary>
    /// Scales fixed offsets and sizes by the camera viewport over 640 and 1136. For example, with a
    /// full 1280 by 2272 viewport the scale is 2, giving width 1222, height 1556, x 29 and y 2272 −
    /// 1556 − 288 = 428.
    /// </summary>
    private Rect GetDialogCaptureRect()
    {
        var aspectCam = FindObjectOfType<AspectCamera>();
        var cameraRect = aspectCam.GetCameraRect();
        var screenWidth = Screen.width * cameraRect.width;
        var screenHeight = Screen.height * cameraRect.height;
        var captureWidth = (611) * (screenWidth / 640);
        var captureHeight = (778) * (screenHeight / 1136);
        var captureX = (14.5f) * (screenWidth / 640);
        var captureY = -144 * (screenHeight / 1136);
        var captureRect = new Rect((Screen.width * cameraRect.x) + captureX, screenHeight - captureHeight + captureY, captureWidth, captureHeight);
        return captureRect;
    }
    /// <summary>
    /// LOOK_ONLY and TRADE show default status (level 1), whatever level is saved; the other modes
    /// read the saved level.
    /// </summary>
    private void SetDetailDialogData(ArtifactDetailDialog detailDialogComponent, int artifactId, SelectMenuMode selectMenuMode)
    {
        UserArtifactData userData;
        if (selectMenuMode == SelectMenuMode.LOOK_ONLY || selectMenuMode == SelectMenuMode.TRADE)
        {
            userData = GetUserArtifactData(artifactId, true);
        }
        else
        {
            userData = GetUserArtifactData(artifactId);
        }

        // Hides the buttons that do not apply to each mode; NONE hides nothing. TRADE leaves the
        // trade button as it is, and ShowDetailDialogTradeMode turns it on.
        switch (selectMenuMode)
        {
            case SelectMenuMode.IN_DECK:
                detailDialogComponent.selectButton.gameObject.SetActive(false);
                detailDialogComponent.tradeButton.gameObject.SetActive(false);
                break;
            case SelectMenuMode.OUT_DECK:
                detailDialogComponent.unEquipButton.gameObject.SetActive(false);
                detailDialogComponent.tradeButton.gameObject.SetActive(false);
                break;
            case SelectMenuMode.LOOK_ONLY:
                detailDialogComponent.selectButton.gameObject.SetActive(false);
                detailDialogComponent.unEquipButton.gameObject.SetActive(false);
                detailDialogComponent.lvUpContainer.gameObject.SetActive(false);
                detailDialogComponent.tradeButton.gameObject.SetActive(false);
                detailDialogComponent.shareButtonObj.SetActive(false);
                break;
            case SelectMenuMode.TRADE:
                detailDialogComponent.selectButton.gameObject.SetActive(false);
                detailDialogComponent.unEquipButton.gameObject.SetActive(false);
                detailDialogComponent.lvUpContainer.gameObject.SetActive(false);
                detailDialogComponent.shareButtonObj.SetActive(false);
                break;
        }
        string name = StringMasterManager.Instance.Get(userData.masterData.name_key);
        detailDialogComponent.nameText.text = name;
        detailDialogComponent.descText.text = StringMasterManager.Instance.Get(userData.masterData.desc_key);
        detailDialogComponent.SetRarity(userData.masterData.rarity);
        detailDialogComponent.image.sprite = Resources.Load<Sprite>("Sprite/artifact_icon/" + userData.masterData.icon_sprite);

        detailDialogComponent.dialogType = DetailDialog.DETAIL_DIALOG_TYPE.ARTIFACT;
        detailDialogComponent.id = userData.masterData.artifact_id;
    }
    /// <summary>
    /// Fills the level-dependent part of the dialog and is called again after level changes,
    /// without rebuilding the static part.
    /// </summary>
    private void UpdateDetailDialogData(ArtifactDetailDialog detailDialogComponent, int artifactId, SelectMenuMode selectMenuMode)
    {
        UserArtifactData userData;
        if (selectMenuMode == SelectMenuMode.LOOK_ONLY || selectMenuMode == SelectMenuMode.TRADE)
        {
            userData = GetUserArtifactData(artifactId, true);
        }
        else
        {
            userData = GetUserArtifactData(artifactId);
        }

        var isMaxLv = userData.lv >= userData.masterData.max_lv;

        if (isMaxLv)
        {
            detailDialogComponent.lvUpButtonText.text = StringMasterManager.Instance.Get("UI_LV_MAX");
            detailDialogComponent.SetIsCanLvUp(false);
            detailDialogComponent.DeleteAllLvUpResourcesItem();
        }
        else
        {
            // The cost row is keyed by the current level, so it is the price of reaching the next
            // level, together with that step's success chance.
            var costMaster = ArtifactCostTableMasterManager.Instance.Get(userData.masterData.cost_table_id, userData.lv);
            var resourceList = ResourceTableMasterManager.Instance.GetList(costMaster.resource_table_id);
            detailDialogComponent.SetLvUpResources(resourceList);
            var isCanLvUp = ResourceTableMasterManager.Instance.IsHaveResource(costMaster.resource_table_id);
            detailDialogComponent.SetIsCanLvUp(isCanLvUp);
            detailDialogComponent.SetSuccessPer(costMaster.success_per);
        }
        
        // Builds one line per effect, joined by newlines. Unopened effects are shown greyed out.
        // Open effects get a green next-level value only below max level, only in owned modes and
        // only when that text is non-empty.
        detailDialogComponent.spStatusText.text = string.Empty;
        var effectCount = 0;
        foreach (var effectData in userData.effectDataList)
        {
            if (effectCount > 0)
            {
                detailDialogComponent.spStatusText.text += "\n";
            }
            if(!effectData.is_open)
            {
                detailDialogComponent.spStatusText.text += "<color=" + NOT_OPEN_EFFECT_COLOR_STRING + ">" + effectData.description + "</color>";
            }
            else
            {
                detailDialogComponent.spStatusText.text += effectData.description;
                if (!isMaxLv
                    && selectMenuMode != SelectMenuMode.LOOK_ONLY
                    && selectMenuMode != SelectMenuMode.TRADE
                    && effectData.next_lv_param_text != string.Empty)
                {
                    detailDialogComponent.spStatusText.text += "<color=" + NEXT_LV_PARAM_COLOR_STRING + ">" + StringMasterManager.Instance.Get("UI_NEXT_LV_PARAM", effectData.next_lv_param_text) + "</color>";
                }
            }
            effectCount++;
        }

        // Shows the level as current and max, for example "3/10".
        detailDialogComponent.lvText.text = StringMasterManager.Instance.Get("UI_CURRENT_SLASH_MAX", userData.lv.ToString(), userData.masterData.max_lv.ToString());

        detailDialogComponent.lv = userData.lv;
    }
    private void OnMaterialChanged(Hashtable hash)
    {
        UpdateMenuButtonMark();
    }
    /// <summary>
    /// Only equipped artifacts are checked, and the loop stops at the first affordable level up.
    /// SetActive is called only when the state actually changes.
    /// </summary>
    private void UpdateMenuButtonMark()
    {
        bool isExistCanLvUpArtifact = false;
        for(var i = 0; i < equipArtifactUserDataList.Count; i++)
        {
            var userData = equipArtifactUserDataList[i];
            if (userData.lv >= userData.masterData.max_lv)
            {
                continue;
            }
            var costMaster = ArtifactCostTableMasterManager.Instance.Get(userData.masterData.cost_table_id, userData.lv);
            var isCanLvUp = ResourceTableMasterManager.Instance.IsHaveResource(costMaster.resource_table_id);
            if(isCanLvUp)
            {
                isExistCanLvUpArtifact = true;
                break;
            }
        }

        if (buttonMarkImageObj.activeSelf != isExistCanLvUpArtifact)
        {
            buttonMarkImageObj.SetActive(isExistCanLvUpArtifact);
        }
    }
    /// <summary>
    /// Redraws only when the shown panel's PANEL_NAME is "ARTIFACT".
    /// </summary>
    void OnGlobalMenuPanelShow(Hashtable hash)
    {
        if (hash.ContainsKey("PANEL_NAME") && (string)hash["PANEL_NAME"] == "ARTIFACT")
        {
            UpdateMenuPanel();
        }
    }

    /// <summary>
    /// Pays the cost first; the level is raised and the level-up logged only when payment
    /// succeeded, otherwise nothing changes.
    /// </summary>
    private bool ExecLvUp(int artifactId, int upNum = 1)
    {
        if (UseLvUpCost(artifactId, upNum))
        {
            AddArtifactLv(artifactId, upNum);
            LogManager.Instance.AddLog(LogManager.LOG_TYPE.ARTIFACT_LVUP, upNum);
            return true;
        }
        else
        {
            return false;
        }
    }
    /// <summary>
    /// Checks that the player holds the cost row for the current level, then consumes it; returns
    /// false and spends nothing when the player does not.
    /// </summary>
    private bool UseLvUpCost(int artifactId, int upNum = 1)
    {
        UserArtifactData userData = GetUserArtifactData(artifactId);
        var costMaster = ArtifactCostTableMasterManager.Instance.Get(userData.masterData.cost_table_id, userData.lv);
        var isCanLvUp = ResourceTableMasterManager.Instance.IsHaveResource(costMaster.resource_table_id);
        if(isCanLvUp)
        {
            ResourceTableMasterManager.Instance.ExecUseResource(costMaster.resource_table_id);
            return true;
        }
        else
        {
            return false;
        }
    }
    /// <summary>
    /// Master cost times upNum; for example, cost 100 and upNum 3 gives 300.
    /// </summary>
    private int GetLvUpPrice(int artifactId, int upNum = 1)
    {
        ArtifactMaster master = ArtifactMasterManager.Instance.Get(artifactId);
        return master.cost * upNum;
    }
    /// <summary>
    /// Frames open by the highest stage reached, taken from ArtifactFrameOpenMasterManager.
    /// </summary>
    private int GetCurrentDeckOpenNum()
    {
        int maxStage = GlobalSaveDataManager.Instance.GetMaxStage();
        return ArtifactFrameOpenMasterManager.Instance.GetCurrentDeckOpenNum(maxStage);
    }
    private int GetNextDeckOpenStage()
    {
        int maxStage = GlobalSaveDataManager.Instance.GetMaxStage();
        return ArtifactFrameOpenMasterManager.Instance.GetNextDeckOpenStage(maxStage);
    }
    /// <summary>
    /// True once the deck's stored frame count reaches the master maximum, which means no locked
    /// slot is shown.
    /// </summary>
    private bool IsMaxFrameNum()
    {
        var maxFrameNum = DeckDataManager.GetDeckMaxFrameNum(GetArtifactDeckName());
        return maxFrameNum >= ArtifactFrameOpenMasterManager.Instance.GetMaxFrameNum();
    }

    /// <summary>
    /// Returns 0 for an artifact that was never stored, which IsHaveArtifact treats as not owned.
    /// </summary>
    private int GetArtifactLv(int artifactId)
    {
        return SaveWrapper.GetInt(GetArtifactLvSaveKey(artifactId), 0);
    }
    private void AddArtifactLv(int artifactId, int addNum)
    {
        var lv = GetArtifactLv(artifactId);
        lv += addNum;
        SetArtifactLv(artifactId, lv);
    }
    private void IncrementArtifactLv(int artifactId)
    {
        AddArtifactLv(artifactId, 1);
    }
    public void SetArtifactLv(int artifactId, int newLv)
    {
        SaveWrapper.SetInt(GetArtifactLvSaveKey(artifactId), newLv);
    }
    /// <summary>
    /// For example, artifact 12 gives "ARTIFACT_LV_SAVE_KEY_12".
    /// </summary>
    private string GetArtifactLvSaveKey(int artifactId)
    {
        return ARTIFACT_LV_SAVE_KEY + "_" + artifactId;
    }
    private int GetArtifactMixCount(int artifactId)
    {
        return SaveWrapper.GetInt(GetArtifactMixCountSaveKey(artifactId), 0);
    }
    private void AddArtifactMixCount(int artifactId, int addNum)
    {
        int mixCount = GetArtifactMixCount(artifactId);
        mixCount += addNum;
        SetArtifactMixCount(artifactId, mixCount);
    }
    private void IncrementArtifactMixCount(int artifactId)
    {
        AddArtifactMixCount(artifactId, 1);
    }
    private void SetArtifactMixCount(int artifactId, int newMixCount)
    {
        SaveWrapper.SetInt(GetArtifactMixCountSaveKey(artifactId), newMixCount);
    }
    private string GetArtifactMixCountSaveKey(int artifactId)
    {
        return ARTIFACT_MIX_COUNT_SAVE_KEY + "_" + artifactId;
    }
    /// <summary>
    /// 0 means the current deck, and GetCurrentDeckId always returns 1.
    /// </summary>
    private string GetArtifactDeckName(int deckId = 0)
    {
        if(deckId == 0)
        {
            deckId = GetCurrentDeckId();
        }
        return DECK_NAME + "_" + deckId;
    }
    private int GetCurrentDeckId()
    {
        return 1;
    }

    public bool IsHaveArtifact(int artifactId)
    {
        return (GetArtifactLv(artifactId) != 0);
    }

    /// <summary>
    /// Scans every master and keeps the owned artifacts, sorted by ascending sort_id.
    /// </summary>
    private List<UserArtifactData> GetAllUserArtifactDataList(int sortIndex = 0)
    {
        List<UserArtifactData> returnList = new List<UserArtifactData>();
        foreach (ArtifactMaster master in ArtifactMasterManager.Instance.GetAll())
        {
            if (IsHaveArtifact(master.artifact_id))
            {
                UserArtifactData userData = GetUserArtifactData(master.artifact_id);
                returnList.Add(userData);
            }
        }
        returnList.Sort(delegate (UserArtifactData a, UserArtifactData b) { return a.masterData.sort_id - b.masterData.sort_id; });
        return returnList;
    }

    /// <summary>
    /// Builds a new snapshot on each call. Default status forces level 1 and mix count 0; otherwise
    /// saved values are used. Effects are fetched for the resulting level.
    /// </summary>
    UserArtifactData GetUserArtifactData(int artifactId, bool isDefaultStatus = false)
    {
        UserArtifactData userData = new UserArtifactData();
        userData.masterData = ArtifactMasterManager.Instance.Get(artifactId);
        if(isDefaultStatus)
        {
            userData.lv = 1;
            userData.mixCount = 0;
        }
        else
        {
            userData.lv = GetArtifactLv(artifactId);
            userData.mixCount = GetArtifactMixCount(userData.masterData.artifact_id);
        }
        userData.effectDataList = EffectMasterManager.Instance.GetEffectDataList(userData.masterData.effect_id, userData.lv);
        return userData;
    }
    public bool IsMaxLv(int artifactId)
    {
        var userData = GetUserArtifactData(artifactId);
        return userData.lv >= userData.masterData.max_lv;
    }

    /// <summary>
    /// Only an unowned artifact (level 0) is set to level 1; adding an artifact already owned
    /// leaves its level alone.
    /// </summary>
    public void AddArtifact(int artifactId)
    {
        UserArtifactData userData = GetUserArtifactData(artifactId);
        int lv = userData.lv;
        if (lv == 0)
        {
            lv = 1;
            SetArtifactLv(artifactId, lv);
        }
    }
    /// <summary>
    /// Does not change ownership or level; it pays the artifact's duplicate_reward in GOD_BALL and
    /// returns that amount.
    /// </summary>
    public int AddArtifactAndReturnDuplicateRewardNum(int artifactId)
    {
        UserArtifactData userData = GetUserArtifactData(artifactId);
        var rewardNum = userData.masterData.duplicate_reward;
        GameMoney.Add(rewardNum, GameMoney.TYPE.GOD_BALL);
        return rewardNum;
    }

    public int GetUserArtifactDataCount()
    {
        return GetAllUserArtifactDataList().Count;
    }

    /// <summary>
    /// IN_DECK and OUT_DECK come from the two panel rows, LOOK_ONLY and TRADE from the public show
    /// methods.
    /// </summary>
    private enum SelectMenuMode
    {
        NONE, IN_DECK, OUT_DECK, LOOK_ONLY, TRADE
    }

    //////////////////////// 以下デバッグ用

    //未所持のジンギをすべて所持状態にする
    public void DebugAddAllArtifact()
    {
        // Does nothing unless DEBUG_MODE is set; unowned artifacts are given level 1 and owned
        // levels are kept.
        if (!Define.DEBUG_MODE) { return; }
        foreach (ArtifactMaster master in ArtifactMasterManager.Instance.GetAll())
        {
            var lv = GetArtifactLv(master.artifact_id);
            if (lv == 0)
            {
                lv = 1;
                SetArtifactLv(master.artifact_id, lv);
            }
        }
    }

    public void DebugAddArtifact(int artifactId)
    {
        // Same debug guard; sets level 1 only when the artifact is not owned.
        if (!Define.DEBUG_MODE) { return; }
        var lv = GetArtifactLv(artifactId);
        if (lv == 0)
        {
            lv = 1;
            SetArtifactLv(artifactId, lv);
        }
    }
}
