/*
 * Tracks daily missions whose saved records sit in four lists keyed by status: active, not active
 * (expired), cleared and reward taken. Once per game day, which rolls over at LIMIT_HOUR,
 * AddNewDailyData creates an active record for every master whose rank is within the player's
 * dailyOrderRank. AddNewRankDailyOrder adds the masters unlocked by a later rank rise. AddCount
 * raises the count of active records of one type and moves any that reach order_count to cleared.
 * The menu lists cleared then active records, and a reward button moves a cleared record to reward
 * taken. The two in-memory active lists mirror the active save list and are rebuilt after each
 * change to it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;

public class DailyOrderManager : MonoBehaviour
{
	/// <summary>
	/// Names must equal the order_type strings in master data, because GetOrderTypeFromString
	/// parses them with Enum.Parse.
	/// </summary>
	public enum ORDER_TYPE
	{
		BALL_BREAK,
		SERVANT_LVUP,
		ARTIFACT_LVUP,
		PRESTAGE,
		DEFEAT_ENEMY,
		SKILL_USE,
	}

    /// <summary>
    /// Status values are appended to the save key, so each status has its own stored list; changing
    /// a value points that status at a different key.
    /// </summary>
    public const int STATUS_ACTIVE = 0;
    public const int STATUS_NOT_ACTIVE = 1;
    public const int STATUS_CLEARED = 2;
    public const int STATUS_GOT_REWARD = 3;
    private const string STAGE_STATE_FLAG_NAME = "DAILY_ORDER_MENU";

    public GameObject menuPanelObj;
    public GameObject buttonMarkImageObj;

    private ScrollMenuPanel menuPanelComponent;
    /// <summary>
    /// Active save records joined with master data. It is rebuilt by UpdateActiveUserMasterDataList
    /// and never saved.
    /// </summary>
    private List<DailyOrderUserMasterData> activeUserMasterDataList = new List<DailyOrderUserMasterData>();
    /// <summary>
    /// Cached last add date. The default DateTime means it has not been read yet, so
    /// IsAddNewDailyOrder loads it from save on first use.
    /// </summary>
    private DateTime tempLastOrderAddDate = new DateTime();
    /// <summary>
    /// Reused by GetSaveDataSaveKey to build keys without allocating a builder on each call.
    /// </summary>
    private StringBuilder stringBuilder = new StringBuilder();
    /// <summary>
    /// Distinct order types among active records, letting AddCount return early for a type with no
    /// active mission.
    /// </summary>
    private List<ORDER_TYPE> activeOrderTypeList = new List<ORDER_TYPE>();
    /// <summary>
    /// Deadline per start_date string. Records created in one call share a start_date and therefore
    /// one cache entry.
    /// </summary>
    private Dictionary<string, DateTime> limitDateCache = new Dictionary<string, DateTime>();

    #region ゲームに二つ以上置くと不正になるScriptの為、Singleton化
    // =============================================
    static private DailyOrderManager instance = null;
    
    // アプリケーション内に1つ.
    static public DailyOrderManager Instance
    {
        // Returns the instance registered in Awake, or creates a new GameObject with the component
        // if none exists yet.
        get
        {
            if(null == instance)
            {
                GameObject gameObject = new GameObject("DailyOrderManager");
                instance = gameObject.AddComponent< DailyOrderManager >();
            }
            return instance;
        }
    }
    #endregion

    private void Awake()
    {
        if( null == instance )
        {
            instance = this;
        }

        menuPanelComponent = this.menuPanelObj.GetComponent<ScrollMenuPanel>();

        NotificationManager.Instance.Regist
        (
            "OnStageUIButtonClick",
            OnStageUIButtonClick
        );
    }

    private void Start()
    {
        this.menuPanelObj.SetActive( false );
        // Sets the button mark from saved state at launch, before the menu is ever opened.
        this.UpdateMenuButtonMark();
    }

    private void OnStageUIButtonClick(Hashtable hash)
    {
        if
        (
            hash.ContainsKey("BUTTON_NAME") &&
            ((string)hash["BUTTON_NAME"] == "DAILY_ORDER")
        )
        {
            ShowMenuPanel();
        }
    }

    private void ShowMenuPanel()
    {
        this.StopStageState();

        this.menuPanelComponent.Show();
        this.UpdateMenuPanel();

        // The first open marks today's missions as seen. The mark then turns off unless a cleared
        // mission still awaits its reward.
        if( false == this.GetTodayOrderShowState() )
        {
            this.SetTodayOrderShowState( true );
            this.UpdateMenuButtonMark();
        }

    }

    public void HideMenuPanel()
    {
        this.menuPanelComponent.Hide();
        // Resumes under the same flag name StopStageState used; there is no isShowing check here.
        this.ResumeStageState();
    }

    private void UpdateMenuPanel()
    {
        // On the first update the active list is loaded, so ResetOutDateData has records to check.
        if( this.menuPanelComponent.isInitialized == false )
        {
            this.menuPanelComponent.isInitialized = true;
            this.UpdateActiveUserMasterDataList();
        }

        // Order matters: expired records move to not active before the new day's set is added, and
        // only then are the lists rebuilt.
        this.ResetOutDateData();
        this.CheckAddNewDailyOrderData();
        this.UpdateActiveUserMasterDataList();

        // Items are rebuilt from scratch. The loop indexes list by item index, so it expects
        // CreateMenuItems to produce list.Count items.
        this.menuPanelComponent.DeleteAllMenuItemObjs();

        List<DailyOrderUserMasterData> list = this.GetMenuShowUserMasterDataList();

        if( list.Count > 0 )
        {
            this.menuPanelComponent.CreateMenuItems( list.Count );

            for( int i=0;i<this.menuPanelComponent.GetMenuItemObjList().Count;i++ )
            {
                GameObject menuObj = this.menuPanelComponent.GetMenuItemObjList()[i];
                
                DailyOrderUserMasterData userMasterData = list[ i ];
                
                // For example, a deadline at 4:00 checked at 3:00 gives 3600 seconds.
                double remainSec = this.GetRemainSec( this.GetTimeLimitDateTime( userMasterData ) );

                DailyOrderMenuContainer container = menuObj.GetComponent< DailyOrderMenuContainer >();

                container.SetData
                (
                    userMasterData,
                    remainSec
                );

                container.buttonClickCallback = OnRewardGetButtonClick;
            }
        }
    }

    private void OnRewardGetButtonClick(DailyOrderUserMasterData userMasterData)
    {
        this.ExecOrderReward( userMasterData );
    }

    private void UpdateMenuButtonMark()
    {
        // The mark shows when today's missions are unseen or when at least one cleared record is
        // waiting for its reward.
        bool show =
            ( this.GetTodayOrderShowState() == false || this.GetSaveDataList( STATUS_CLEARED ).Count > 0 );

        // SetActive is called only when the wanted visibility differs from the current one.
        if( buttonMarkImageObj.activeInHierarchy != show )
        {
            buttonMarkImageObj.SetActive( show );
        }
    }

    private void UpdateActiveUserMasterDataList()
    {
        // Rebuilds both cached lists from the active save list and refreshes the button mark.
        this.activeUserMasterDataList.Clear();
        this.activeUserMasterDataList = this.GetDailyOrderUserMasterDataList( STATUS_ACTIVE );

        this.activeOrderTypeList.Clear();

        for(int i=0;i<this.activeUserMasterDataList.Count;i++)
        {
            if( false == this.activeOrderTypeList.Contains( this.activeUserMasterDataList[i].orderType ) )
            {
                this.activeOrderTypeList.Add( this.activeUserMasterDataList[i].orderType );
            }
        }

        this.UpdateMenuButtonMark();
    }

    private void ResetOutDateData()
    {
        bool isUpdateList = false;

        // Moves each cached active record whose deadline has passed (remaining seconds ≤ 0) to not
        // active. Moves edit the save lists, not this list, so the loop is safe while iterating.
        for(int i=0;i<this.activeUserMasterDataList.Count;i++)
        {
            DailyOrderUserMasterData userMasterData = this.activeUserMasterDataList[i];

            double remainSec = this.GetRemainSec( this.GetTimeLimitDateTime( userMasterData ) );

            if( remainSec <= 0 )
            {
                this.SetUserDataFromActiveToNotActive( userMasterData.userData );
                isUpdateList = true;
            }
        }

        if( isUpdateList )
        {
            this.UpdateActiveUserMasterDataList();
        }
    }

    private void CheckAddNewDailyOrderData()
    {
        if( this.IsAddNewDailyOrder() )
        {
            this.AddNewDailyData();
            this.UpdateActiveUserMasterDataList();
            
            // The date is saved and then read back, so the cache holds the same value as storage.
            SaveWrapper.SetDateNow( LAST_ORDER_ADD_DATE_SAVE_KEY );
            this.tempLastOrderAddDate = SaveWrapper.GetDate( LAST_ORDER_ADD_DATE_SAVE_KEY, false );
        }
    }

    /// <summary>
    /// Both dates are shifted back a day when their hour is before LIMIT_HOUR, so a game day runs
    /// from 4:00 to 4:00. Example: a last add at 2:00 on day 10 counts as day 9, and now at 5:00 on
    /// day 10 counts as day 10, so new missions are added; at 3:00 on day 10, now also counts as
    /// day 9 and nothing is added.
    /// </summary>
    private bool IsAddNewDailyOrder()
    {
        if( this.tempLastOrderAddDate.CompareTo( new DateTime() ) == 0 )
        {
            this.tempLastOrderAddDate = SaveWrapper.GetDate( LAST_ORDER_ADD_DATE_SAVE_KEY, false );
        }

        DateTime lastDateTime = this.tempLastOrderAddDate;

        // Nothing has been saved yet, so this is the first add.
        if( lastDateTime.CompareTo( new DateTime() ) == 0 )
        {
            return true;
        }

        if( lastDateTime.Hour < LIMIT_HOUR )
        {
            lastDateTime = lastDateTime.AddDays( -1 );
        }

        DateTime now = DateTime.Now;

        if( now.Hour < LIMIT_HOUR )
        {
            now = now.AddDays( -1 );
        }

        // Comparing short date strings means only the shifted calendar day matters, not the time.
        if( lastDateTime.ToShortDateString() != now.ToShortDateString() )
        {
            return true;
        }

        return false;
    }

    private List<DailyOrderUserMasterData> GetMenuShowUserMasterDataList()
    {
        List<DailyOrderUserMasterData> list = new List<DailyOrderUserMasterData>();

        // Cleared records come first so rewards waiting to be taken are listed before active
        // missions.
        list.AddRange( this.GetDailyOrderUserMasterDataList( STATUS_CLEARED ) );
        list.AddRange( this.GetDailyOrderUserMasterDataList( STATUS_ACTIVE ) );

        return list;
    }

    private List<DailyOrderUserMasterData> GetDailyOrderUserMasterDataList(int status)
    {
        // Joins each saved record of one status with its master by order_id and parses its type;
        // an unknown order_type throws. GetSaveDataList is read again on every iteration.
        List<DailyOrderUserMasterData> list = new List<DailyOrderUserMasterData>();

        for(int i=0;i<this.GetSaveDataList(status).Count;i++)
        {
            UserDailyOrderData userData = this.GetSaveDataList( status )[i];
            DailyOrderUserMasterData userMasterData = new DailyOrderUserMasterData();

            userMasterData.userData = userData;
            userMasterData.masterData = DailyOrderMasterManager.Instance.Get( userData.order_id );
            userMasterData.status = status;
            userMasterData.orderType = this.GetOrderTypeFromString( userMasterData.masterData.order_type );

            list.Add( userMasterData );
        }

        return list;
    }

    private void AddNewDailyData()
    {
        // The new records are appended to whatever is still active. ResetOutDateData runs first in
        // the normal flow, so expired records are already gone.
        List<UserDailyOrderData> saveList = this.GetSaveDataList( STATUS_ACTIVE );
        List<DailyOrderMaster> masterList = DailyOrderMasterManager.Instance.GetAll();

        int currentRank = StatusManager.Instance.GetStatus().dailyOrderRank;

        string dateStr = this.GetNowDateString();

        for(int i=0;i<masterList.Count;i++)
        {
            DailyOrderMaster master = masterList[i];

            // Every master with rank ≤ current rank gets a record with a fresh id, and all of them
            // share one start_date.
            if( currentRank >= master.rank )
            {
                UserDailyOrderData userData = new UserDailyOrderData();
                userData.id = this.GetNewMaxId();
                userData.order_id = master.order_id;
                userData.start_date = dateStr;

                saveList.Add( userData );
            }
        }

        this.SetSaveDataList( STATUS_ACTIVE, saveList );

        // 追加したデータの最大ランク情報を記録
        SaveWrapper.SetInt( LAST_ADD_ORDER_MAX_RANK_SAVE_KEY, currentRank );
        // Records the rank covered and marks the new set as unseen, which lights the button mark.
        this.SetTodayOrderShowState( false );
    }

    public void AddNewRankDailyOrder()
    {
        int currentRank = StatusManager.Instance.GetStatus().dailyOrderRank;
        int lastRank = SaveWrapper.GetInt( LAST_ADD_ORDER_MAX_RANK_SAVE_KEY, 0 );

        // Example: if records cover rank 2 and the player is now rank 4, masters of rank 3 and 4
        // are added; if the rank has not risen, nothing happens.
        if( lastRank >= currentRank )
        {
            return;
        }

        List<UserDailyOrderData> saveList = this.GetSaveDataList( STATUS_ACTIVE );
        List<DailyOrderMaster> masterList = DailyOrderMasterManager.Instance.GetAll();

        bool isNewAdd = false;
        string dateStr = this.GetNowDateString();

        for(int i=0;i<masterList.Count;i++)
        {
            DailyOrderMaster master = masterList[i];

            if( master.rank > lastRank && currentRank >= master.rank )
            {
                UserDailyOrderData userData = new UserDailyOrderData();
                userData.id = this.GetNewMaxId();
                userData.order_id = master.order_id;
                // Records added mid-day start now, so their deadline is the next LIMIT_HOUR
                // boundary.
                userData.start_date = dateStr;

                saveList.Add( userData );
                isNewAdd = true;

                // 新規ミッションオーダー事象のAnalytics
                AnalyticsManager.Instance.SendEvent("AddDailyMission", "order_id", "id"+master.order_id, AnalyticsManager.SEND_TYPE.GOOGLE);
            }
        }

        if( isNewAdd )
        {
            this.SetSaveDataList( STATUS_ACTIVE, saveList );
            this.SetTodayOrderShowState( false );
            this.UpdateActiveUserMasterDataList();

            // 追加したデータの最大ランク情報を記録
            SaveWrapper.SetInt( LAST_ADD_ORDER_MAX_RANK_SAVE_KEY, currentRank );
        }
    }

    public void AddCount(ORDER_TYPE orderType, int addCount = 1)
    {
        // An empty list may just mean it was never loaded (menu not yet opened), so it is loaded
        // before expired missions are retired.
        if( this.activeUserMasterDataList.Count == 0 )
        {
            this.UpdateActiveUserMasterDataList();
        }

        // Expiry and the new-day check run before counting, so counts go to current-day records.
        this.ResetOutDateData();
        this.CheckAddNewDailyOrderData();

        if( false == this.activeOrderTypeList.Contains( orderType ) )
        {
            // No active mission of this type exists, so nothing is counted.
            return;
        }

        bool isUpdateList = false;

        for(int i=0;i<this.activeUserMasterDataList.Count;i++)
        {
            DailyOrderUserMasterData userMasterData = this.activeUserMasterDataList[i];
            
            if( userMasterData.orderType == orderType )
            {
                // The count is raised on the cached record and then copied into the saved record
                // with the same id.
                userMasterData.userData.count += addCount;

                this.UpdateUserDataCount( STATUS_ACTIVE, userMasterData.userData );

                // Using >= means an addCount that overshoots order_count still clears the mission.
                if( userMasterData.userData.count >= userMasterData.masterData.order_count )
                {
                    this.SetUserDataFromActiveToCleared( userMasterData.userData );
                    isUpdateList = true;

                    // デイリーミッションクリア事象のAnalytics
                    AnalyticsManager.Instance.SendEvent("ClearDailyMission", "order_id", "id"+userMasterData.masterData.order_id, AnalyticsManager.SEND_TYPE.GOOGLE);
                }
            }
        }

        if( isUpdateList )
        {
            this.UpdateActiveUserMasterDataList();
        }

        if( this.menuPanelComponent.isShowing )
        {
            // An open menu is redrawn so the new counts and cleared rows show at once.
            this.UpdateMenuPanel();
        }
    }

    private void ExecOrderReward(DailyOrderUserMasterData userMasterData)
    {
        // The record must still be in the cleared list, so a repeated tap after it has moved
        // grants nothing more.
        if( false == this.IsExistUserData( STATUS_CLEARED, userMasterData.userData ) )
        {
            return;
        }

        DailyOrderMaster orderMaster = DailyOrderMasterManager.Instance.Get( userMasterData.masterData.order_id );
        // The reward is granted before the record moves to reward taken.
        ResourceTableMasterManager.Instance.ExecGetResource( orderMaster.reward_resource_table_id, true );
        this.SetUserDataFromClearedToGotReward( userMasterData.userData );

        this.ResetOutDateData();
        this.CheckAddNewDailyOrderData();

        this.UpdateActiveUserMasterDataList();
        this.UpdateMenuPanel();
    }

    /// <summary>
    /// Removes the first source record with a matching id, then appends the passed object to the
    /// target list. If the id is absent, the source is saved unchanged and the record is still
    /// added to the target.
    /// </summary>
    private void MoveUserDataFromTo(UserDailyOrderData userData, int fromStatus, int toStatus)
    {
        List<UserDailyOrderData> list;

        list = this.GetSaveDataList( fromStatus );

        for(int i=0;i<list.Count;i++)
        {
            if( list[i].id == userData.id )
            {
                list.RemoveAt( i );
                break;
            }
        }

        this.SetSaveDataList( fromStatus, list );

        list = this.GetSaveDataList( toStatus );
        list.Add( userData );

        this.SetSaveDataList( toStatus, list );
    }

    private void SetUserDataFromActiveToNotActive(UserDailyOrderData userData)
    {
        this.MoveUserDataFromTo
        (
            userData,
            STATUS_ACTIVE,
            STATUS_NOT_ACTIVE
        );
    }

    private void SetUserDataFromActiveToCleared(UserDailyOrderData userData)
    {
        this.MoveUserDataFromTo
        (
            userData,
            STATUS_ACTIVE,
            STATUS_CLEARED
        );
    }

    private void SetUserDataFromClearedToGotReward(UserDailyOrderData userData)
    {
        this.MoveUserDataFromTo
        (
            userData,
            STATUS_CLEARED,
            STATUS_GOT_REWARD
        );
    }

    /// <summary>
    /// Only count is copied into the saved record with the matching id; other fields are left as
    /// saved.
    /// </summary>
    private void UpdateUserDataCount(int status, UserDailyOrderData userData)
    {
        List<UserDailyOrderData> list = this.GetSaveDataList( status );

        for(int i=0;i<list.Count;i++)
        {
            if( list[i].id == userData.id )
            {
                list[i].count = userData.count;
                break;
            }
        }

        this.SetSaveDataList( status, list );
    }

    private bool IsExistUserData
    (
        int status,
        UserDailyOrderData userData
    )
    {
        List<UserDailyOrderData> list = this.GetSaveDataList( status );

        for(int i=0;i<list.Count;i++)
        {
            UserDailyOrderData storeData = list[i];

            if( storeData.id == userData.id )
            {
                return true;
            }
        }
        
        return false;
    }

    private string GetNowDateString()
    {
        // ToBinary packs the ticks with the DateTime kind; a local time is stored so that
        // FromBinary converts it back into the current time zone.
        return DateTime.Now.ToBinary().ToString();
    }
    
    private System.DateTime GetDateTimeFromString(string stringDate)
    {
        // Convert.ToInt64 throws if start_date is not a number.
        return DateTime.FromBinary( Convert.ToInt64( stringDate ) );
    }

    /// <summary>
    /// Example: a start at 2:30 gives a deadline of 4:00 the same day, and a start at 4:00 or later
    /// gives 4:00 the next day. Results are cached per start_date string.
    /// </summary>
    private DateTime GetTimeLimitDateTime(DailyOrderUserMasterData userMasterData)
    {
        if( this.limitDateCache.ContainsKey( userMasterData.userData.start_date ) )
        {
            return this.limitDateCache[ userMasterData.userData.start_date ];
        }

        DateTime startDateTime = this.GetDateTimeFromString( userMasterData.userData.start_date );

        DateTime limitDateTime = new DateTime
        (
            startDateTime.Year,
            startDateTime.Month,
            startDateTime.Day,
            LIMIT_HOUR,
            0,
            0
        );

        if( startDateTime.Hour >= LIMIT_HOUR )
        {
            limitDateTime = limitDateTime.AddDays( 1 );
        }

        limitDateCache.Add( userMasterData.userData.start_date, limitDateTime );

        return limitDateTime;
    }

    private double GetRemainSec(DateTime timeLimitDateTime)
    {
        // Positive while the deadline lies ahead, zero or negative once it has passed.
        double sec = timeLimitDateTime.Subtract( DateTime.Now ).TotalSeconds;
        return sec;
    }

    private void StopStageState()
    {
        StageTimer.Instance.Pause( STAGE_STATE_FLAG_NAME );
        StageStateManager.Instance.SetDisableFlag( StageStateManager.TYPE.STAGE_OBJ_TAP, STAGE_STATE_FLAG_NAME );
        StageStateManager.Instance.SetDisableFlag( StageStateManager.TYPE.STAGE_UI_TAP, STAGE_STATE_FLAG_NAME );
        StageStateManager.Instance.SetDisableFlag( StageStateManager.TYPE.GLOBAL_MENU_TAP, STAGE_STATE_FLAG_NAME );
    }

    private void ResumeStageState()
    {
        StageTimer.Instance.Resume( STAGE_STATE_FLAG_NAME );
        StageStateManager.Instance.ClearDisableFlag( StageStateManager.TYPE.STAGE_OBJ_TAP, STAGE_STATE_FLAG_NAME );
        StageStateManager.Instance.ClearDisableFlag( StageStateManager.TYPE.STAGE_UI_TAP, STAGE_STATE_FLAG_NAME );
        StageStateManager.Instance.ClearDisableFlag( StageStateManager.TYPE.GLOBAL_MENU_TAP, STAGE_STATE_FLAG_NAME );
    }

    private ORDER_TYPE GetOrderTypeFromString(string orderType)
    {
        return (ORDER_TYPE) Enum.Parse( typeof( ORDER_TYPE ), orderType );
    }

    private List<UserDailyOrderData> GetSaveDataList(int status)
    {
        UserDailyOrderDataList dataList = SaveWrapper.GetClass< UserDailyOrderDataList >( this.GetSaveDataSaveKey( status ) );

        if( dataList == null )
        {
            return new List<UserDailyOrderData>();
        }
        
        return dataList.list;
    }

    private void SetSaveDataList(int status, List<UserDailyOrderData> list)
    {
        UserDailyOrderDataList dataList = new UserDailyOrderDataList();
        dataList.list = list;

        SaveWrapper.SetClass< UserDailyOrderDataList >( this.GetSaveDataSaveKey( status ), dataList );
    }

    private string GetSaveDataSaveKey(int status)
    {
        // The key is the base key plus the status, so status 2 reads
        // "DAILY_ORDER_SAVE_DATA_SAVE_KEY2".
        this.stringBuilder.Length = 0;
        return this.stringBuilder
            .Append( DAILY_ORDER_SAVE_DATA_SAVE_KEY )
            .Append( status.ToString() )
            .ToString();
    }

    /// <summary>
    /// A persisted counter that is incremented and saved before returning, so ids start at 1 and
    /// each call yields a new one.
    /// </summary>
    private int GetNewMaxId()
    {
        int nowMax = SaveWrapper.GetInt( DAILY_ORDER_MAX_ID_SAVE_KEY, 0 );
        nowMax++;
        
        SaveWrapper.SetInt( DAILY_ORDER_MAX_ID_SAVE_KEY, nowMax );
        
        return nowMax;
    }

    private bool GetTodayOrderShowState()
    {
        // True once the menu has been opened since the last set of missions was added.
        return SaveWrapper.GetBool( TODAY_ORDER_SHOW_STATE_SAVE_KEY );
    }

    private void SetTodayOrderShowState(bool value)
    {
        SaveWrapper.SetBool( TODAY_ORDER_SHOW_STATE_SAVE_KEY, value );
    }

    public void DebugRefreshCurrentOrder()
    {
        // Expires every cached active record and adds a new set whatever the day, without updating
        // the saved add date.
        for(int i=0;i<this.activeUserMasterDataList.Count;i++)
        {
            DailyOrderUserMasterData userMasterData = this.activeUserMasterDataList[i];
            this.SetUserDataFromActiveToNotActive( userMasterData.userData );
        }

        this.AddNewDailyData();
        this.UpdateActiveUserMasterDataList();
    }

    private const string LAST_ORDER_ADD_DATE_SAVE_KEY = "LAST_ORDER_ADD_DATE_SAVE_KEY";
    private const string DAILY_ORDER_SAVE_DATA_SAVE_KEY = "DAILY_ORDER_SAVE_DATA_SAVE_KEY";
    private const string DAILY_ORDER_MAX_ID_SAVE_KEY = "DAILY_ORDER_MAX_ID_SAVE_KEY";
    private const string TODAY_ORDER_SHOW_STATE_SAVE_KEY = "TODAY_ORDER_SHOW_STATE_SAVE_KEY";
    private const string LAST_ADD_ORDER_MAX_RANK_SAVE_KEY = "LAST_ADD_ORDER_MAX_RANK_SAVE_KEY";
    /// <summary>
    /// Local hour at which the game day and mission deadlines roll over.
    /// </summary>
    private const int LIMIT_HOUR = 4;
}
