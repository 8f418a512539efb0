/*
 * Tracks the VIP rank earned by spending in-app currency and applies the status effects of that
 * rank. Awake subscribes to the OnGameMoneyUsed notification. Each IAP_ITEM spend adds the same
 * amount of VIP points. When the rank changes, the cached rank data, status effects and related
 * managers are refreshed before notices are shown. The menu panel reads the cached rank and point
 * thresholds, which UpdateCurrentRankData recomputes from the current VIP_PT balance.
 */
using System.Collections;
using System.Collections.Generic;
using System.Numerics;
using UnityEngine;

public class VipManager : MonoBehaviour
{
	private static VipManager _instance;
	public static VipManager Instance
	{
		get
		{
			if( _instance == null ) {
				var obj = new GameObject( "VipManager" );
				_instance = obj.AddComponent<VipManager>();
			}

			return _instance;
		}
	}

	private const string STAGE_STATE_FLAG_NAME_MENU = "VIP_MENU";
	private const string STAGE_STATE_FLAG_NAME_DIALOG = "VIP_DIALOG";

	private const int EFFECT_SET_ID_FROM_VIP = 1;


	private VipMenuPanel menuPanelComponent;
	public GameObject menuPanelObj;


	/// <summary>
	/// Cached from the VIP_PT balance; OnGameMoneyUsed compares against its rank to detect a
	/// rank-up.
	/// </summary>
	private VipMaster currentRankMaster;
	private bool isMaxRank = false;
	/// <summary>
	/// Point threshold of the next rank; at max rank it holds the current rank's own threshold.
	/// </summary>
	private BigInteger nextRankVp = -1;


	private void Awake()
	{
		if( _instance == null ) {
			_instance = this;
		}

		menuPanelComponent = menuPanelObj.GetComponent<VipMenuPanel>();

		NotificationManager.Instance.Regist( "OnGameMoneyUsed", OnGameMoneyUsed );
	}


	private void Start()
	{
		// The panel starts hidden; rank and effects are computed from saved points at startup.
		menuPanelObj.SetActive( false );
		UpdateCurrentRankData();
		UpdateVipEffect();
	}


	private void UpdateCurrentRankData()
	{
		int currentRank = VipMasterManager.Instance.GetRank( GameMoney.Get( GameMoney.TYPE.VIP_PT ) );
		currentRankMaster = VipMasterManager.Instance.Get( currentRank );
		isMaxRank = VipMasterManager.Instance.IsMaxRank( currentRank );

		if( isMaxRank ) {
			this.nextRankVp = (BigInteger)currentRankMaster.vip_pt;
		} else {
			var nextMaster = VipMasterManager.Instance.Get( currentRank + 1 );
			this.nextRankVp = (BigInteger)nextMaster.vip_pt;
		}

		UpdateVipEffect();
	}


	private void OnGameMoneyUsed( Hashtable hash )
	{
		// A missing TYPE counts as NONE and is ignored; a missing VALUE adds 0.
		GameMoney.TYPE moneyType = (hash.ContainsKey( "TYPE" ) ? (GameMoney.TYPE)(int)hash["TYPE"] : GameMoney.TYPE.NONE);

		/* 課金通貨以外の変更ならばVIPポイント増加はしない */
		if( moneyType != GameMoney.TYPE.IAP_ITEM ) {
			return;
		}

		// Spending 500 IAP_ITEM adds 500 VIP points.
		BigInteger addValue = (hash.ContainsKey( "VALUE" ) ? (BigInteger)hash["VALUE"] : 0);

		GameMoney.Add( addValue, GameMoney.TYPE.VIP_PT );
		int newRank = VipMasterManager.Instance.GetRank( GameMoney.Get( GameMoney.TYPE.VIP_PT ) );

		/* VIPランクアップ */
		bool isRankUp = ( currentRankMaster.rank != newRank );
		if( isRankUp ) {
			/* ランク情報更新 */
			UpdateCurrentRankData();

			/* お布施ボタン表示状態更新 */
			ReturnBonusManager.Instance.UpdateButtonState();

			/* 本日のノルマミッションにランクアップを追加 */
			DailyOrderManager.Instance.AddNewRankDailyOrder();
		}

		/* VIPポイント獲得通知 */
		AudioManager.Instance.PlaySe( "se_good", 1.0f );
		string titleText = StringMasterManager.Instance.Get( "UI_VIP_PT_CRYSTAL_BONUS_TITLE", addValue.ToString() );
		string text = StringMasterManager.Instance.Get( "UI_VIP_PT_GET_TEXT", addValue.ToString() );
		// The rank-up notice runs in the callback, after the points notice, and reads the already
		// updated rank.
		NotificationPanel.ShowCenter( titleText, text, () => {
			/* VIPランクアップ通知 */
			if( isRankUp ) {
				/* VIPレベルアップ通知 */
				AudioManager.Instance.PlaySe( "lvup", 1.0f );

				/* ダイアログ表示 */
				string dialogTitle = StringMasterManager.Instance.Get( "DIALOG_VIP_RANK_UP_TITLE", currentRankMaster.rank );
				string dialogText = string.Empty;
				NotificationPanel.ShowCenter( dialogTitle, dialogText, null );

				/* 分析レポート送信 */
				AnalyticsManager.Instance.SendEvent( "VipRankUp", "rank", currentRankMaster.rank, AnalyticsManager.SEND_TYPE.ALL );
			}
		} );
	}


	public void ShowMenuPanel()
	{
		StopStageState( STAGE_STATE_FLAG_NAME_MENU );
		menuPanelComponent.Show();
		UpdateMenuPanel();
	}

	public void HideMenuPanel()
	{
		menuPanelComponent.Hide();
		ResumeStageState( STAGE_STATE_FLAG_NAME_MENU );
	}

	private void UpdateMenuPanel()
	{
		// The full reward list is filled once; later calls refresh only the current rank and
		// points.
		if( !menuPanelComponent.isInitialized ) {
			menuPanelComponent.SetAllVipReward( VipMasterManager.Instance.GetAll() );
			menuPanelComponent.isInitialized = true;
		}

		UpdateCurrentRankData();
		menuPanelComponent.SetCurrentVipMaster( currentRankMaster );
		// Passes the balance, the current rank's threshold and the next rank's threshold.
		menuPanelComponent.SetVipPt( GameMoney.Get( GameMoney.TYPE.VIP_PT ), (BigInteger)currentRankMaster.vip_pt, nextRankVp );
	}

	private void UpdateVipEffect()
	{
		// Removing the VIP effect set before adding keeps repeated calls from stacking effects.
		StatusManager.Instance.RemoveEffect( StatusEffect.FROM_TYPE.VIP, EFFECT_SET_ID_FROM_VIP );
		int currentRank = VipMasterManager.Instance.GetRank( GameMoney.Get( GameMoney.TYPE.VIP_PT ) );

		var addEffectDataList = GetEffectDataList( currentRank );
		if( addEffectDataList.Count > 0 ) {
			StatusManager.Instance.AddEffectList( StatusEffect.FROM_TYPE.VIP, EFFECT_SET_ID_FROM_VIP, addEffectDataList );
		}
	}

	/// <summary>
	/// Effects are cumulative: rank 3 collects the effects of every master up to rank 3. The break
	/// relies on GetAll listing masters in ascending rank.
	/// </summary>
	private List<EffectData> GetEffectDataList( int rank )
	{
		var ret = new List<EffectData>();

		/* 指定ランク以下のVIPマスターを獲得 */
		var masterList = VipMasterManager.Instance.GetAll();
		foreach( var master in masterList ) {
			/* ランクを超えたら中止 */
			if( master.rank > rank ) {
				break;
			}
			/* 効果を加える */
			ret.AddRange( EffectMasterManager.Instance.GetEffectDataList( master.effect_id, 1 ) );
		}

		return ret;
	}


	/// <summary>
	/// Pauses the timer and disables both tap types under the given name; ResumeStageState must be
	/// called with the same name to clear them.
	/// </summary>
	private void StopStageState( string flagName )
	{
		StageTimer.Instance.Pause( flagName );
		StageStateManager.Instance.SetDisableFlag( StageStateManager.TYPE.STAGE_OBJ_TAP, flagName );
		StageStateManager.Instance.SetDisableFlag( StageStateManager.TYPE.STAGE_UI_TAP, flagName );
	}

	private void ResumeStageState( string flagName )
	{
		StageTimer.Instance.Resume( flagName );
		StageStateManager.Instance.ClearDisableFlag( StageStateManager.TYPE.STAGE_OBJ_TAP, flagName );
		StageStateManager.Instance.ClearDisableFlag( StageStateManager.TYPE.STAGE_UI_TAP, flagName );
	}
}
