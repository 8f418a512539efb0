/*
 * Runs time-limited events and their missions ("orders"). Once OnSystemDisableDataUpdate finds no
 * EVENT disable entry, it refreshes the active event list every 60 s. When the event ids change,
 * it reapplies event status effects, rebuilds saved order progress and updates the menu badge.
 * Other code reports progress through AddOrderCount, which counts matching ACTIVE orders, marks
 * them CLEARED at their target and saves. The event menu builds one container per event, and its
 * reward buttons grant a resource table and move CLEARED orders to GOT_REWARD. All progress is
 * saved as one list under a fixed key, and entries from another year or from ended events are
 * dropped.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using LitJson;

public class EventManager : MonoBehaviour {
    /// <summary>
    /// Finds the scene's EventManager on first use. It can return null if none is in the scene.
    /// </summary>
    public static EventManager Instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<EventManager>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Orders move ACTIVE → CLEARED in AddOrderCount, then CLEARED → GOT_REWARD in
    /// OnRewardGetButtonClick.
    /// </summary>
    public enum ORDER_STATUS : int {
        ACTIVE = 0,
        CLEARED,
        GOT_REWARD,
    }

    /// <summary>
    /// Names must match the order_type strings in the master data, because GetOrderTypeFromString
    /// parses them by name.
    /// </summary>
    public enum ORDER_TYPE : int {
        DEFEAT_ENEMY = 0,
        DEFEAT_ENEMY_METAL,
        DEFEAT_ENEMY_GOLD,
        DEFEAT_ENEMY_BOSS,
        DEFEAT_ENEMY_ASSET_GROUP_ID,
        BALL_BREAK,
        BALL_CRITICAL_BREAK,
        COIN,

        VIDEO_BOX,
        INTERSTITIAL_BOX,

        SKILL_USE,
        SKILL_USE_ID,
        BOSS_BONUS_01,
        BOSS_BONUS_02,
        SERVANT_ATTACK,
        SERVANT_ATTACK_ATTRIBUTE,
        SERVANT_ATTACK_BATTLE_TYPE,
        PRESTAGE,

        SERVANT_LVUP,
        ARTIFACT_LVUP,

        CRYSTAL_USE,
        ITEM_USE,
    }

    private const string STAGE_STATE_FLAG_NAME = "EVENT_MENU";

    private const string EVENT_ORDER_SAVE_DATA_SAVE_KEY   = "EVENT_ORDER_SAVE_DATA_SAVE_KEY";
    /// <summary>
    /// Prefix of a per-event, per-year key that records whether the start dialog was shown.
    /// </summary>
    private const string EVENT_START_DIALOG_STATE_SAVE_KEY = "EVENT_START_DIALOG_STATE_SAVE_KEY";

    private static EventManager _instance;

    public GameObject menuPanelObj;
    public GameObject buttonMarkImageObj;

    public GameObject eventMenuContainerPrefab;

    /// <summary>
    /// Replaced as a whole on each refresh. Its order matches the order of the menu items built in
    /// InitMenuPanel.
    /// </summary>
    private List<EventMaster> currentEventMasterList = new List<EventMaster>();

    private ScrollMenuPanel menuPanelComponent;

    private float currentEventUpdateTimer;
    private float dataSaveFlushTimer;

    /// <summary>
    /// Stays false until OnSystemDisableDataUpdate runs, and gates Update, list refreshes and
    /// AddOrderCount.
    /// </summary>
    private bool isEventAvailable;

    /// <summary>
    /// Every saved order joined with its master row, including cleared and rewarded ones.
    /// AddOrderCount and reward claims change its userData objects, which are then saved.
    /// </summary>
    private List<EventOrderUserMasterData> activeUserMasterDataList = new List<EventOrderUserMasterData>();

    private List<EventMaster> tmpCurrentEventMasterList = new List<EventMaster>();

    /// <summary>
    /// Distinct order types across the joined orders, so AddOrderCount can return early for types
    /// no order uses.
    /// </summary>
    private List<ORDER_TYPE>  activeOrderTypeList  = new List<ORDER_TYPE>();

    private void Awake () {
        if (_instance == null) {
            _instance = this;
        }

        // The badge stays hidden until UpdateMenuButtonMark finds a CLEARED order.
        this.buttonMarkImageObj.SetActive(false);

        NotificationManager.Instance.Regist("OnSystemDisableDataUpdate", OnSystemDisableDataUpdate);
        NotificationManager.Instance.Regist("OnGlobalMenuPanelShow", OnGlobalMenuPanelShow);
    }

    // Use this for initialization
    private void Start () {
        // Fetched in Start, so menuPanelComponent is null before then; later callers check it.
        this.menuPanelComponent = this.menuPanelObj.GetComponent<ScrollMenuPanel>();

        this.menuPanelObj.SetActive(false);
    }
    
    // Update is called once per frame
    private void Update () {
        if (this.isEventAvailable == false) {
            return;
        }

        this.currentEventUpdateTimer += Time.deltaTime;

        this.dataSaveFlushTimer += Time.deltaTime;
        // Refreshes the event list once a minute, so events that start or end are noticed while
        // playing.
        if (this.currentEventUpdateTimer >= 60.0f) {
            this.currentEventUpdateTimer = 0.0f;
            this.UpdateCurrentEventMasterList();
        }

        if (this.dataSaveFlushTimer >= 5.0f) {
            this.dataSaveFlushTimer = 0.0f;
        }
    }

    // システム無効（イベント）
    private void OnSystemDisableDataUpdate (Hashtable hash) {
        // Assumes events are on, then turns them off if any disable entry has category "menu" and
        // type "EVENT". This is re-evaluated on every notification.
        this.isEventAvailable = true;

        List<SystemDisableMaster> disableList = StageManager.Instance.GetSystemDisableDataList();
        for (int i = 0; i < disableList.Count; i++) {
            SystemDisableMaster systemDisableMaster = disableList[i];

            if (systemDisableMaster.category == "menu" && systemDisableMaster.type == "EVENT") {
                this.isEventAvailable = false;
            }
        }

        if (isEventAvailable) {
            this.UpdateCurrentEventMasterList();
        }
    }

    public bool IsEventAvailable () {
        return this.isEventAvailable;
    }

    public List<EventMaster> GetCurrentEventMasterList () {
        return this.currentEventMasterList;
    }

    private void UpdateCurrentEventMasterList () {
        if (this.isEventAvailable == false) {
            return;
        }

        this.tmpCurrentEventMasterList = EventMasterManager.Instance.GetAvailableEventList();

        bool isEventChanged = false;

        // Detects changes by count, then by event_id at each index. The same ids in a new order
        // count as a change, and two empty lists do not.
        if (this.currentEventMasterList.Count != this.tmpCurrentEventMasterList.Count) {
            isEventChanged = true;
        } else {
            for (int i = 0; i < this.currentEventMasterList.Count && i < this.tmpCurrentEventMasterList.Count; i++) {
                if (this.currentEventMasterList[i].event_id != this.tmpCurrentEventMasterList[i].event_id) {
                    isEventChanged = true;
                    break;
                }
            }
        }

        // Adopts the fresh list even when unchanged, so its objects are the latest ones.
        this.currentEventMasterList = this.tmpCurrentEventMasterList;

        if (isEventChanged == true) {
            this.UpdateEventEffect();
            this.UpdateActiveUserOrderDataList();
            this.UpdateMenuButtonMark();

            if (this.menuPanelComponent != null) {
                // Forces UpdateMenuPanel to rebuild the menu items for the new event set.
                this.menuPanelComponent.isInitialized = false;
            }
        }
    }

    //イベント実行（現在の共通メニューで表示されているイベント一覧を操作する）
    private void UpdateActiveUserOrderDataList () {
        List<UserEventOrderData> orderSaveDataList = this.GetOrderSaveDataList();

        // Every entry carries a year. Entries from another year are discarded, so an event that
        // recurs yearly starts its progress again.
        int currentYear = System.DateTime.Now.Year;

        //イベント開始時に状態の復元（消えている物の削除）
        for (int i = 0; i < orderSaveDataList.Count; i++) {
            if (this.IsExistEventIdInCurrentEventMasterList(orderSaveDataList[i].event_id) == false ||
                orderSaveDataList[i].year != currentYear) {
                orderSaveDataList.RemoveAt(i);
                // Steps back after RemoveAt so the element that moved into slot i is checked too.
                i -= 1;
            }
        }

        //イベント開始時に、状態の作成
        for (int i = 0; i < this.currentEventMasterList.Count; i++) {
            EventMaster eventMaster = this.currentEventMasterList[i];

            // Entries are created only for events that have no saved entry at all. An event
            // already in save gets no new orders here.
            if (this.IsExistEventIdInSaveUserEventDataList(eventMaster.event_id, orderSaveDataList) == false) {
                List <EventOrderMaster> eventOrderMasterList = EventOrderMasterManager.Instance.GetList(eventMaster.event_order_group_id);
                for (int j = 0; j < eventOrderMasterList.Count; j++) {
                    EventOrderMaster eventOrderMaster = eventOrderMasterList[j];

                    UserEventOrderData userEventOrderData = new UserEventOrderData();

                    userEventOrderData.event_id   = eventMaster.event_id;
                    userEventOrderData.group_id   = eventMaster.event_order_group_id;
                    userEventOrderData.order_id = eventOrderMaster.order_id;
                    userEventOrderData.year     = currentYear;
                    userEventOrderData.count    = 0;
                    userEventOrderData.status   = ORDER_STATUS.ACTIVE;

                    orderSaveDataList.Add(userEventOrderData);

                    AnalyticsManager.Instance.SendEvent("AddEventMission", "event_id", "id" + userEventOrderData.event_id, "order_id", "id" + userEventOrderData.order_id, AnalyticsManager.SEND_TYPE.GOOGLE);
                }
            }
        }

        // Saved before rebuilding the joined list, because GetEventOrderUserMasterDataList reads
        // the orders back from save.
        this.SetOrderSaveDataList(orderSaveDataList);

        this.activeUserMasterDataList = this.GetEventOrderUserMasterDataList();

        // Rebuilt from scratch so order types of ended events no longer pass the AddOrderCount
        // gate.
        activeOrderTypeList.Clear();

        for (int i = 0; i < activeUserMasterDataList.Count; i++) {
            if(!activeOrderTypeList.Contains(activeUserMasterDataList[i].orderType)) {
                activeOrderTypeList.Add(activeUserMasterDataList[i].orderType);
            }
        }
    }

    //アクティブなイベントマスター
    private List<EventOrderUserMasterData> GetEventOrderUserMasterDataList () {
        // Joins each saved entry with the master row found by group_id and order_id, and parses
        // its order type.
        List<EventOrderUserMasterData> eventOrderUserMasterDataList = new List<EventOrderUserMasterData>();

        List<UserEventOrderData> orderSaveDataList = this.GetOrderSaveDataList();
        for (int i = 0; i < orderSaveDataList.Count; i++) {
            UserEventOrderData userEventOrderData = orderSaveDataList[i];

            EventOrderUserMasterData eventOrderUserMasterData = new EventOrderUserMasterData();

            eventOrderUserMasterData.userData   = userEventOrderData;
            eventOrderUserMasterData.masterData = EventOrderMasterManager.Instance.Get(userEventOrderData.group_id, userEventOrderData.order_id);
            eventOrderUserMasterData.orderType  = this.GetOrderTypeFromString(eventOrderUserMasterData.masterData.order_type);

            eventOrderUserMasterDataList.Add(eventOrderUserMasterData);
        }

        return eventOrderUserMasterDataList;
    }

    //EventMasterからアクティブなOrderマスターリストを返す
    private List<EventOrderUserMasterData> GetActiveEventOrderUserMasterDataListFromEventMaster (EventMaster eventMaster) {
        List<EventOrderUserMasterData> eventOrderUserMasterDataList = new List<EventOrderUserMasterData>();


        // An event whose event_order_group_id is 0 has no orders, so it gets an empty list.
        if (eventMaster.event_order_group_id != 0) {
            for (int i = 0; i < this.activeUserMasterDataList.Count; i++) {
                EventOrderUserMasterData eventOrderUserMasterData = this.activeUserMasterDataList[i];

                if (eventOrderUserMasterData.userData.event_id == eventMaster.event_id) {
                    eventOrderUserMasterDataList.Add(eventOrderUserMasterData);
                }
            }
        }

        return eventOrderUserMasterDataList;
    }

    private bool IsExistEventIdInCurrentEventMasterList (int eventId) {
        for (int i = 0; i < this.currentEventMasterList.Count; i++) {
            if (this.currentEventMasterList[i].event_id == eventId) {
                return true;
            }
        }

        return false;
    }

    private bool IsExistEventIdInSaveUserEventDataList (int eventId, List<UserEventOrderData> saveUserEventDataList) {
        for (int i = 0; i < saveUserEventDataList.Count; i++) {
            if (saveUserEventDataList[i].event_id == eventId) {
                return true;
            }
        }

        return false;
    }

    private ORDER_TYPE GetOrderTypeFromString (string orderTypeString) {
        // Enum.Parse is case-sensitive and throws ArgumentException for a string that names no
        // ORDER_TYPE.
        return (ORDER_TYPE)Enum.Parse(typeof(ORDER_TYPE),orderTypeString);
    }

    /// <summary>
    /// Refreshes the event list first so progress only counts toward current events. Arg-specific
    /// types need argHash entries: "skillId" (int), "userServantData" (UserServantData) or
    /// "enemyAssetGroupId" (int).
    /// </summary>
    public void AddOrderCount (ORDER_TYPE orderType, int addCount = 1, Hashtable argHash = null) {
        if (this.isEventAvailable == false) {
            return;
        }

        this.UpdateCurrentEventMasterList();

        if (!activeOrderTypeList.Contains(orderType)) {
            return;
        }

        bool isOrderDataChanged = false;
        bool isOrderDataClreaed = false;

        for (int i = 0; i < this.activeUserMasterDataList.Count; i++) {
            if (this.activeUserMasterDataList[i].orderType == orderType &&
               this.activeUserMasterDataList[i].userData.status == ORDER_STATUS.ACTIVE) {
                // For arg-specific types, orders whose order_type_arg differs are skipped.
                // continue moves to the next order, while break only leaves the switch.
                switch (orderType) {
                    case ORDER_TYPE.SKILL_USE_ID: {
                            int skillId = (int)argHash["skillId"];
                            if (this.activeUserMasterDataList[i].masterData.order_type_arg != skillId) {
                                continue;
                            }
                            break;
                        }
                    case ORDER_TYPE.SERVANT_ATTACK_ATTRIBUTE: {
                            UserServantData userServantData = (UserServantData)argHash["userServantData"];
                            int attribute = userServantData.masterData.attribute;
                            if (this.activeUserMasterDataList[i].masterData.order_type_arg != attribute) {
                                continue;
                            }
                            break;
                        }
                    case ORDER_TYPE.SERVANT_ATTACK_BATTLE_TYPE: {
                            UserServantData userServantData = (UserServantData)argHash["userServantData"];
                            int battleType = userServantData.masterData.battle_type;
                            if (this.activeUserMasterDataList[i].masterData.order_type_arg != battleType) {
                                continue;
                            }
                            break;
                        }
                    case ORDER_TYPE.DEFEAT_ENEMY_ASSET_GROUP_ID: {
                            int enemyAssetGroupId = (int)argHash["enemyAssetGroupId"];
                            if (this.activeUserMasterDataList[i].masterData.order_type_arg != enemyAssetGroupId) {
                                continue;
                            }
                            break;
                        }
                }

                isOrderDataChanged = true;

                // The count is not capped at the target: count 9, target 10 and addCount 3 give
                // 12, and the order becomes CLEARED.
                this.activeUserMasterDataList[i].userData.count += addCount;

                if (this.activeUserMasterDataList[i].userData.count >= this.activeUserMasterDataList[i].masterData.order_count) {
                    this.activeUserMasterDataList[i].userData.status = ORDER_STATUS.CLEARED;

                    isOrderDataClreaed = true;

                    AnalyticsManager.Instance.SendEvent("ClearEventMission", "event_id", "id" + this.activeUserMasterDataList[i].userData.event_id, "order_id", "id" + this.activeUserMasterDataList[i].userData.order_id, AnalyticsManager.SEND_TYPE.GOOGLE);
                }
            }
        }

        // Saves only when at least one order was counted.
        if (isOrderDataChanged == true) {
            this.SaveCurrentActiveUserMasterDataList();
        }

        if (isOrderDataClreaed) {
            UpdateMenuButtonMark();
        }

        // Refreshes the open event panel so new progress shows at once.
        if (this.menuPanelComponent != null) {
            if (this.menuPanelComponent.isShowing == true) {
                UpdateMenuPanel();
            }
        }
    }

    private void OnGlobalMenuPanelShow (Hashtable hash) {
        // Reacts only when the global menu opens the panel named "EVENT".
        if (hash.ContainsKey("PANEL_NAME") && (string)hash["PANEL_NAME"] == "EVENT") {
            this.UpdateMenuPanel();
        }
    }

    /// <summary>
    /// Needs menuPanelComponent, which is set in Start. Menu items are paired with events by index,
    /// up to the shorter of the two lists.
    /// </summary>
    private void UpdateMenuPanel () {
        this.UpdateCurrentEventMasterList();

        if (this.menuPanelComponent.isInitialized == false) {
            this.InitMenuPanel();
            this.menuPanelComponent.isInitialized = true;
        }

        List<GameObject> menuItemObjList = this.menuPanelComponent.GetMenuItemObjList();

        for (int i = 0; i < this.currentEventMasterList.Count && i < menuItemObjList.Count; i++) {
            EventMaster eventMaster = this.currentEventMasterList[i];
            GameObject  menuItemObj = menuItemObjList[i];

            EventMenuContainer eventMenuContainer = menuItemObj.GetComponent<EventMenuContainer>();

            eventMenuContainer.UpdateOrderDataList(this.GetActiveEventOrderUserMasterDataListFromEventMaster(eventMaster));
        }
    }

    /// <summary>
    /// Clears the panel and creates one container per current event. Each gets every order master
    /// of its group and the reward-claim callback.
    /// </summary>
    private void InitMenuPanel () {
        this.menuPanelComponent.DeleteAllMenuItemObjs();

        for (int i = 0; i < this.currentEventMasterList.Count; i++) {
            EventMaster eventMaster = this.currentEventMasterList[i];

            GameObject menuItemObj = this.menuPanelComponent.CreateAndGetMenuItemFromPrefab(this.eventMenuContainerPrefab);

            EventMenuContainer eventMenuContainer = menuItemObj.GetComponent<EventMenuContainer>();

            eventMenuContainer.SetEventMasterData(eventMaster);
            eventMenuContainer.CreateOrderContainerList(EventOrderMasterManager.Instance.GetList(eventMaster.event_order_group_id), this.OnRewardGetButtonClick);
        }
    }

    /// <summary>
    /// Claims only a matching order still in CLEARED. Once marked GOT_REWARD, a repeated click
    /// finds no CLEARED match and grants nothing.
    /// </summary>
    private void OnRewardGetButtonClick (EventOrderUserMasterData  eventOrderUserMasterData) {
        for (int i = 0; i < this.activeUserMasterDataList.Count; i++) {
            EventOrderUserMasterData orderUserMasterData = this.activeUserMasterDataList[i];
            if (orderUserMasterData.userData.event_id == eventOrderUserMasterData.userData.event_id &&
               orderUserMasterData.userData.group_id == eventOrderUserMasterData.userData.group_id &&
               orderUserMasterData.userData.order_id == eventOrderUserMasterData.userData.order_id &&
               orderUserMasterData.userData.status   == ORDER_STATUS.CLEARED) {
                ResourceTableMasterManager.Instance.ExecGetResource(orderUserMasterData.masterData.reward_resource_table_id, true);

                this.activeUserMasterDataList[i].userData.status = ORDER_STATUS.GOT_REWARD;

                this.SaveCurrentActiveUserMasterDataList();

                this.UpdateMenuButtonMark();

                this.UpdateMenuPanel();
            }
        }
    }

    /// <summary>
    /// The badge is shown exactly when some order is CLEARED but not yet rewarded. SetActive is
    /// called only when that state changes.
    /// </summary>
    private void UpdateMenuButtonMark () {
        bool isButtonMarkVisible = false;
        for (int i = 0; i < this.activeUserMasterDataList.Count; i++) {
            if (this.activeUserMasterDataList[i].userData.status == ORDER_STATUS.CLEARED) {
                isButtonMarkVisible = true;
                break;
            }
        }

        if (this.buttonMarkImageObj.activeSelf != isButtonMarkVisible) {
            this.buttonMarkImageObj.SetActive(isButtonMarkVisible);
        }
    }

    /// <summary>
    /// Shows a start dialog once per event per year. The shown state is saved before the dialog
    /// opens, so it is not shown again. A button index other than 0 opens the EVENT menu.
    /// </summary>
    private void DispEventStartDialog () {
        for (int i = 0; i < currentEventMasterList.Count; i++) {
            EventMaster eventMaster = currentEventMasterList[i];

            if (this.GetEventStartDialogState(eventMaster) == false) {
                this.SetEventStartDialogState(eventMaster);

                MenuDialog menuDialog = MenuDialog.CreateInstance();

                List<string> buttonTextList = new List<string>();
                buttonTextList.Add(StringMasterManager.Instance.Get("UI_BUTTON_EVENT_START_DIALOG"));

                menuDialog.SetData(StringMasterManager.Instance.Get("DIALOG_EVENT_START_TITLE",
                    StringMasterManager.Instance.Get(eventMaster.title_key)),
                    StringMasterManager.Instance.Get(eventMaster.desc_key),
                    buttonTextList,
                    true);

                menuDialog.Show((int buttonIndex) =>
                    {
                        if (buttonIndex != 0) {
                            //イベントメニューの表示
                            GlobalMenuManager.Instance.ForceShowMenu("EVENT");
                        }
                    }
                );
            }
        }
    }

    /// <summary>
    /// Removes all event-sourced status effects, then adds the effect data of each current event
    /// with a non-zero id.
    /// </summary>
    private void UpdateEventEffect () {
        StatusManager.Instance.RemoveAllEffectFromType(StatusEffect.FROM_TYPE.EVENT);

        this.UpdateCurrentEventMasterList();

        for (int i = 0; i < this.currentEventMasterList.Count; i++) {
            EventMaster eventMaster = this.currentEventMasterList[i];
            if (eventMaster.event_id != 0) {
                List<EffectData> effectData = EffectMasterManager.Instance.GetEffectDataList(eventMaster.event_id, 1);
                if (effectData.Count > 0) {
                    StatusManager.Instance.AddEffectList(StatusEffect.FROM_TYPE.EVENT, eventMaster.event_id, effectData);
                }
            }
        }
    }

    //-------------------------------------------------------------
    // order save ------------------------- 
    //-------------------------------------------------------------
    private List<UserEventOrderData> GetOrderSaveDataList () {
        // Returns an empty list when nothing has been saved yet.
        UserEventOrderDataList userEventOrderDataList = SaveWrapper.GetClass<UserEventOrderDataList>(this.GetOrderSaveDataSaveKey());
        if (userEventOrderDataList == null) {
            return new List<UserEventOrderData>();
        }
        return userEventOrderDataList.list;
    }

    /// <summary>
    /// Writes every joined order's userData, so the save mirrors activeUserMasterDataList exactly.
    /// </summary>
    private void SaveCurrentActiveUserMasterDataList () {
        List<UserEventOrderData> orderSaveDataList = new List<UserEventOrderData>();

        foreach (EventOrderUserMasterData eventOrderUserMasterData in this.activeUserMasterDataList) {
            orderSaveDataList.Add(eventOrderUserMasterData.userData);
        }

        this.SetOrderSaveDataList(orderSaveDataList);
    }

    private void SetOrderSaveDataList (List<UserEventOrderData> list) {
        UserEventOrderDataList userEventOrderDataList = new UserEventOrderDataList();
        userEventOrderDataList.list = list;
        SaveWrapper.SetClass<UserEventOrderDataList>(this.GetOrderSaveDataSaveKey(), userEventOrderDataList);
    }

    private string GetOrderSaveDataSaveKey () {
        return EVENT_ORDER_SAVE_DATA_SAVE_KEY;
    }

    //-------------------------------------------------------------
    // state save ------------------------- 
    //-------------------------------------------------------------
    private bool GetEventStartDialogState (EventMaster eventMaster) {
        return SaveWrapper.GetBool(this.GetEventStartDialogStateSaveKey(eventMaster));
    }

    private void SetEventStartDialogState (EventMaster eventMaster) {
        SaveWrapper.SetBool(this.GetEventStartDialogStateSaveKey(eventMaster), true);
    }

    private string GetEventStartDialogStateSaveKey (EventMaster eventMaster) {
        // For example, event 7 gives the prefix + "7_" + the current year, so the dialog can show
        // again in a new year.
        return EVENT_START_DIALOG_STATE_SAVE_KEY + eventMaster.event_id + "_" + System.DateTime.Now.Year;
    }
}
