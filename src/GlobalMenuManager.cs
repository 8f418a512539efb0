/*
 * Runs the row of global menu buttons along the bottom of the screen and the panels they open,
 * with at most one panel open at a time. Buttons and panels are found by casting MENU_PANEL_INDEX
 * to an int, so both lists must follow the enum's order. A tap closes the open panel and opens the
 * new one, or closes it if it is already open. Opening a panel pauses parts of the stage under the
 * "GLOBAL_MENU" flag name, and closing it clears them. It also hides the header counter of each
 * currency the player has never held, shows it on that currency's first change, and saves a flag
 * so it stays visible.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;
using System.Numerics;

public class GlobalMenuManager : MonoBehaviour
{

    /// <summary>
    /// Prefix of the saved flag key; the currency type's enum name is appended, e.g.
    /// "HEADER_CONTAINER_FLAG_NAMERELIC".
    /// </summary>
    private const string HEADER_CONTAINER_FLAG_NAME = "HEADER_CONTAINER_FLAG_NAME";
    private const string STAGE_STATE_FLAG_NAME = "GLOBAL_MENU";

    public GameObject buttonEffectPrefab;
    public GameObject headerRelicContainer;
    public GameObject headerCrystalContainer;
    public GameObject headerGodBallContainer;

    /// <summary>
    /// Indexed by (int)MENU_PANEL_INDEX, so the element order must match the enum.
    /// </summary>
    public List<Button> globalButtonlList = new List<Button>();
    public List<MenuPanel> menuPanelList = new List<MenuPanel>();

    public enum MENU_PANEL_INDEX
    {
        PLAYER = 0,
        SERVANT = 1,
        ARTIFACT= 2,
        GACHA = 3,
        SHOP = 4,
        EVENT = 5
    }

    /// <summary>
    /// Index of the open panel, or -1 when none is open.
    /// </summary>
    private int showingPanelIndex = -1;
    private GameObject buttonEffectObj;

    private bool isHiddenHeaderRelicConatiner = false;
    private bool isHiddenHeaderCrystalConatiner = false;
    private bool isHiddenHeaderGodBallConatiner = false;

    private static GlobalMenuManager _instance;
    /// <summary>
    /// Returns the instance set in Awake. If none exists yet, it creates a new GameObject with this
    /// component.
    /// </summary>
    public static GlobalMenuManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameObject("GlobalMenuManager").AddComponent<GlobalMenuManager>();
            }

            return _instance;
        }
    }

    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        NotificationManager.Instance.Regist("OnSystemDisableDataUpdate", OnSystemDisableDataUpdate);

        // A header stays hidden only if no saved flag says it was shown before and the player
        // holds less than 1 of that currency.
        if (!GetHeaderFlag(GameMoney.TYPE.RELIC) && !(GameMoney.IsHave(1, GameMoney.TYPE.RELIC)))
        {
            headerRelicContainer.SetActive(false);
            isHiddenHeaderRelicConatiner = true;
        }

        if (!GetHeaderFlag(GameMoney.TYPE.IAP_ITEM) && !(GameMoney.IsHave(1, GameMoney.TYPE.IAP_ITEM)))
        {
            headerCrystalContainer.SetActive(false);
            isHiddenHeaderCrystalConatiner = true;
        }

        if (!GetHeaderFlag(GameMoney.TYPE.GOD_BALL) && !(GameMoney.IsHave(1, GameMoney.TYPE.GOD_BALL)))
        {
            headerGodBallContainer.SetActive(false);
            isHiddenHeaderGodBallConatiner = true;
        }

        // The money-change listener is needed only to reveal a hidden header, so it is registered
        // only when at least one is hidden.
        if (isHiddenHeaderRelicConatiner || isHiddenHeaderCrystalConatiner || isHiddenHeaderGodBallConatiner)
        {
            NotificationManager.Instance.Regist("OnGameMoneyChanged", OnGameMoneyChanged);
        }

    }

    private void OnSystemDisableDataUpdate(Hashtable hash)
    {
        // For each menu, a SystemDisableMaster entry with category "menu" and a type equal to the
        // enum name disables its button. A menu without such an entry is enabled again if it was
        // disabled.
        foreach (MENU_PANEL_INDEX enumValue in Enum.GetValues(typeof(MENU_PANEL_INDEX)))
        {
            int enumValueInt = (int)enumValue;
            string buttonName = enumValue.ToString();
            bool disableFlag = false;

            foreach (SystemDisableMaster systemDisableMaster in StageManager.Instance.GetSystemDisableDataList())
            {
                if(systemDisableMaster.category == "menu" && systemDisableMaster.type == buttonName)
                {
                    // The PlayerStatusManager mark is touched only when the button's state
                    // actually changes, not on every update.
                    if (globalButtonlList[enumValueInt].interactable)
                    {
                        globalButtonlList[enumValueInt].interactable = false;

                        if (enumValue == MENU_PANEL_INDEX.PLAYER) //是玩家人的菜单的情况下
                        {
                            PlayerStatusManager.Instance.DisableMenuButtonMark();
                        }
                    }

                    disableFlag = true;
                    break;
                }
            }

            if (!disableFlag && !globalButtonlList[enumValueInt].interactable)
            {
                globalButtonlList[enumValueInt].interactable = true;

                if (enumValue == MENU_PANEL_INDEX.PLAYER) //是玩家人的菜单的情况下
                {
                    PlayerStatusManager.Instance.UpdateMenuButtonMark();
                }
            }

        }

    }

    public bool IsButtonAvailable(MENU_PANEL_INDEX menuPanelIndex)
    {
        int panelIndex = (int)menuPanelIndex;
        return globalButtonlList[panelIndex].interactable;
    }

    public void OnButtonClick(string buttonName)
    {

        if (!StageStateManager.Instance.IsEnable(StageStateManager.TYPE.GLOBAL_MENU_TAP))
        {
            return;
        }

        // Enum.Parse throws if buttonName is not exactly one of the enum names.
        int panelIndex = GetPanelIndexFromButtonName(buttonName);
        if (!globalButtonlList[panelIndex].interactable) // disableだったら無効
        {
            return;
        }

        // Tapping the button of the panel that is already open closes it.
        if (panelIndex == showingPanelIndex)
        {
            HideShowingPanel();
        }
        else
        {

            // Closes the previous panel first, which also resumes the stage state it paused before
            // the new panel applies its own.
            HideShowingPanel();

            showingPanelIndex = panelIndex;
            menuPanelList[showingPanelIndex].Show();


            //通知：パネルが表示された
            Hashtable hash = new Hashtable();
            hash.Add("PANEL_NAME", buttonName);
            NotificationManager.Instance.Notify("OnGlobalMenuPanelShow", hash);

            StopStageState(buttonName);

            // The effect is parented to the tapped button; HideShowingPanel destroys it.
            buttonEffectObj = Instantiate(buttonEffectPrefab, globalButtonlList[panelIndex].transform.position, Quaternion.identity);
            buttonEffectObj.transform.SetParent(globalButtonlList[panelIndex].transform, false);
        }

    }

    //外部から有る「メニューを強制的に表示させる」用
    public void ForceShowMenu(string menuName)
    {
        int panelIndex = GetPanelIndexFromButtonName(menuName);
        // Needed because OnButtonClick on the open panel would close it. The forced show still
        // obeys the GLOBAL_MENU_TAP check and the button's interactable state.
        if (panelIndex == showingPanelIndex)
        {
            //もうすでに表示していたらreturn
            return;
        }

        OnButtonClick(menuName);
    }

    //外部から有る「メニューを強制的に非表示させる」用
    public void ForceHideShowingMenuPanel()
    {
        HideShowingPanel();
    }


    private void HideShowingPanel()
    {
        // Stage state is resumed only if a panel was actually open.
        if (showingPanelIndex != -1)
        {
            menuPanelList[showingPanelIndex].Hide();
            showingPanelIndex = -1;

            ResumeStageState();
        }

        if (buttonEffectObj != null)
        {
            Destroy(buttonEffectObj);
        }
    }

    public void OnCloseButtonClick()
    {
        HideShowingPanel();
    }

    private int GetPanelIndexFromButtonName(string buttonName)
    {
        MENU_PANEL_INDEX menuPanelIndexType = (MENU_PANEL_INDEX)Enum.Parse(typeof(MENU_PANEL_INDEX), buttonName);
        return (int)menuPanelIndexType;

    }

    private MENU_PANEL_INDEX GetPanelIndexEnumFromButtonName(string buttonName)
    {
        return (MENU_PANEL_INDEX)Enum.Parse(typeof(MENU_PANEL_INDEX), buttonName);
    }

    private int GetPanelIndexFromPanelIndexEnum(MENU_PANEL_INDEX panelIndex)
    {
        return (int)panelIndex;
    }

    //メニューを表示させるときのステージの状態をStop(Pause)状態にする
    private void StopStageState(string buttonName)
    {
        MENU_PANEL_INDEX buttonNameEnum = GetPanelIndexEnumFromButtonName(buttonName);

        // PLAYER and SHOP keep the stage timer running and stage UI tappable. SERVANT, ARTIFACT,
        // GACHA and EVENT pause the timer and block stage UI taps.
        switch (buttonNameEnum)
        {
            case MENU_PANEL_INDEX.PLAYER:
            case MENU_PANEL_INDEX.SHOP:
                StageTimer.Instance.Resume(STAGE_STATE_FLAG_NAME);
                StageStateManager.Instance.ClearDisableFlag(StageStateManager.TYPE.STAGE_UI_TAP, STAGE_STATE_FLAG_NAME);
                break;
            case MENU_PANEL_INDEX.SERVANT:
            case MENU_PANEL_INDEX.ARTIFACT:
            case MENU_PANEL_INDEX.GACHA:
            case MENU_PANEL_INDEX.EVENT:
                StageTimer.Instance.Pause(STAGE_STATE_FLAG_NAME);
                StageStateManager.Instance.SetDisableFlag(StageStateManager.TYPE.STAGE_UI_TAP, STAGE_STATE_FLAG_NAME);
                break;
        }

        // Every panel blocks taps on stage objects.
        StageStateManager.Instance.SetDisableFlag(StageStateManager.TYPE.STAGE_OBJ_TAP, STAGE_STATE_FLAG_NAME);

    }

    /// <summary>
    /// Clears every flag StopStageState may have set under the same flag name.
    /// </summary>
    private void ResumeStageState()
    {
        StageTimer.Instance.Resume(STAGE_STATE_FLAG_NAME);
        StageStateManager.Instance.ClearDisableFlag(StageStateManager.TYPE.STAGE_OBJ_TAP, STAGE_STATE_FLAG_NAME);
        StageStateManager.Instance.ClearDisableFlag(StageStateManager.TYPE.STAGE_UI_TAP, STAGE_STATE_FLAG_NAME);
    }

    private void OnGameMoneyChanged(Hashtable hash)
    {
        if (!isHiddenHeaderRelicConatiner && !isHiddenHeaderCrystalConatiner && !isHiddenHeaderGodBallConatiner) // 全部表示してる状態
        {
            return;
        }

        GameMoney.TYPE type = (GameMoney.TYPE)(hash.ContainsKey("TYPE") ? hash["TYPE"] : GameMoney.TYPE.MONEY);

        // Each header is revealed only by a change of its own currency type. The saved flag keeps
        // it visible on later launches even when the balance is 0.
        if (isHiddenHeaderRelicConatiner && type == GameMoney.TYPE.RELIC)
        {
            headerRelicContainer.SetActive(true);
            isHiddenHeaderRelicConatiner = false;
            SetHeaderFlag(GameMoney.TYPE.RELIC);
        }

        if (isHiddenHeaderCrystalConatiner && type == GameMoney.TYPE.IAP_ITEM)
        {
            headerCrystalContainer.SetActive(true);
            isHiddenHeaderCrystalConatiner = false;
            SetHeaderFlag(GameMoney.TYPE.IAP_ITEM);
        }

        if (isHiddenHeaderGodBallConatiner && type == GameMoney.TYPE.GOD_BALL)
        {
            headerGodBallContainer.SetActive(true);
            isHiddenHeaderGodBallConatiner = false;
            SetHeaderFlag(GameMoney.TYPE.GOD_BALL);
        }

    }

    private void SetHeaderFlag(GameMoney.TYPE type)
    {
        SaveWrapper.SetBool(GetHeaderFlagName(type), true);
    }

    private bool GetHeaderFlag(GameMoney.TYPE type)
    {
        return SaveWrapper.GetBool(GetHeaderFlagName(type));
    }

    private string GetHeaderFlagName(GameMoney.TYPE type)
    {
        return HEADER_CONTAINER_FLAG_NAME + type;
    }


}
