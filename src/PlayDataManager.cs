/*
 * Keeps cumulative play statistics per LOG_TYPE and builds a scrollable statistics menu from them.
 * Increments are buffered in memory and written to SaveWrapper under keys made from a fixed prefix
 * plus the enum name. The buffer is flushed every 30 seconds, on pause, on disable, and before the
 * menu is built. Update adds one PLAY_SEC count per elapsed second. Showing the menu pauses the
 * stage timer and disables stage taps under one flag name, and hiding it resumes and clears them
 * under the same name.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class PlayDataManager : MonoBehaviour
{
	/// <summary>
	/// Save keys use each member's name, not its number, so renaming a member moves its stored
	/// value to a new key, while reordering does not. MAX_STAGE is overwritten through SetLog
	/// rather than accumulated, and START_DATE holds a date rather than a count.
	/// </summary>
	public enum LOG_TYPE : int
	{
		ENEMY_NORMAL = 0,
		ENEMY_METAL,
		ENEMY_GOLD,
		ENEMY_BOSS,
		BALL_NORMAL,
		BALL_CRITICAL,
		COIN,
		VIDEO_BOX,
		INTERSTITIAL_BOX,
		SKILL,
		BOSS_BONUS_01,
		BOSS_BONUS_02,
		MAX_STAGE,
		PRESTAGE,
		PLAY_SEC,
		START_DATE,
	}

	#region constant

	/// <summary>
	/// The enum name is appended with no separator, so the COIN counter is saved under
	/// PLAY_LOG_SAVE_KEYCOIN.
	/// </summary>
	const string PLAY_LOG_SAVE_KEY = "PLAY_LOG_SAVE_KEY";
	/// <summary>
	/// The same name is passed to the pause and disable calls and to the matching resume and clear
	/// calls, so the two sets of calls pair up.
	/// </summary>
	const string STAGE_STATE_FLAG_NAME = "PLAY_DATA_MENU";

	#endregion

	#region public

	/// <summary>
	/// Must carry a ScrollMenuPanel component, which Awake reads.
	/// </summary>
	public GameObject menuPanelObj;
	/// <summary>
	/// Prefab for the section heading rows. The body container below is the prefab for the title
	/// and value rows.
	/// </summary>
	public GameObject menuPanelSubjectContainer;
	public GameObject menuPanelBodyContainer;

	#endregion

	#region private

	ScrollMenuPanel menuPanelComponent;
	/// <summary>
	/// Pending increments not yet saved. GetLog reads only saved values, so a read taken without a
	/// flush leaves out these amounts.
	/// </summary>
	Dictionary<LOG_TYPE, int> tempLogAddData = new Dictionary<LOG_TYPE, int> ();
	StringBuilder stringBuilder = new StringBuilder ();
	/// <summary>
	/// Seconds since the last flush. Every flush resets it, including flushes caused by pause or by
	/// opening the menu.
	/// </summary>
	float saveFlushTimer = 0;
	/// <summary>
	/// Carries the fractional remainder between frames. For example, two 0.6-second frames add up
	/// to 1.2, which logs one second and keeps 0.2.
	/// </summary>
	float playSecCountTimer = 0;

	#endregion

	#region Singleton

	private static PlayDataManager _instance;

	public static PlayDataManager Instance {
		get {
			if (_instance == null) {
				_instance = (new GameObject ("PlayDataManager")).AddComponent<PlayDataManager> ();
			}
			return _instance;
		}
	}

	void Awake ()
	{
		// The first instance to wake claims the singleton. A later instance keeps running, but
		// Instance still returns the first one.
		if (_instance == null) {
			_instance = this;
		}

		menuPanelComponent = menuPanelObj.GetComponent<ScrollMenuPanel> ();
	}

	void Start ()
	{
		// Runs before the panel is hidden. The start date is written only when no date has been
		// saved yet.
		CheckAndInitStartDate ();

		menuPanelObj.SetActive (false);
	}

	void Update ()
	{
		playSecCountTimer += Time.deltaTime;
		// At most one second is logged per frame. Any extra time stays in the timer and is logged
		// on later frames.
		if (playSecCountTimer >= 1) {
			playSecCountTimer -= 1;

			AddLogData (LOG_TYPE.PLAY_SEC);
		}

		saveFlushTimer += Time.deltaTime;
		if (saveFlushTimer >= 30) {
			// The flush resets saveFlushTimer itself, so the next flush comes 30 seconds later.
			ExecSaveFlushAddLogData ();
		}
	}

	#endregion

	#region button event

	public void ShowMenuPanel ()
	{
		if (!menuPanelComponent.isInitialized) {
			menuPanelComponent.isInitialized = true;
		}

		// The stage is paused and its taps are disabled before the panel shows, so the game does
		// not react while the menu is open.
		StopStageState ();

		menuPanelComponent.Show ();

		// Rows are rebuilt each time the menu opens, so the values shown are read at that moment.
		UpdateMenuPanel ();
	}

	public void HideMenuPanel ()
	{
		menuPanelComponent.Hide ();

		// Uses the same flag name as StopStageState, so this undoes exactly what ShowMenuPanel
		// applied.
		ResumeStageState ();
	}

	public void OnShareButtonClick (string buttonName)
	{
		// Only "share" is handled, and any other button name does nothing.
		switch (buttonName) {
		case "share":
			string message = StringMasterManager.Instance.Get ("SHARE_TEXT_STATUS");
			string url = "https://share.example/app";
			ShareManager.ShareFullCapture (message, url, ShareManager.SHARE_TYPE.ALL);

			// analytics
			AnalyticsManager.Instance.SendEvent ("ExecShare", "type", "playdata", "id", string.Empty, AnalyticsManager.SEND_TYPE.GOOGLE);
			break;
		}
	}

	#endregion

	#region private

	void UpdateMenuPanel ()
	{
		// Flushes first so the totals below include pending increments, because GetLog reads only
		// saved values.
		ExecSaveFlushAddLogData ();

		// remove
		menuPanelComponent.DeleteAllMenuItemObjs ();

		PlayDataMenuItemContainer container;
		float per = 0;

		// status
		container = menuPanelComponent.CreateAndGetMenuItemFromPrefab (menuPanelSubjectContainer).GetComponent<PlayDataMenuItemContainer> ();
		container.titleText.text = StringMasterManager.Instance.Get ("UI_PLAYDATA_SUBJECT_CURRENT");

		// player normal damage
		container = menuPanelComponent.CreateAndGetMenuItemFromPrefab (menuPanelBodyContainer).GetComponent<PlayDataMenuItemContainer> ();
		container.titleText.text = StringMasterManager.Instance.Get ("UI_PLAYDATA_TITLE_PLAYER_NORMAL_DAMAGE");
		container.bodyText.text = NumStringConverter.NumConvertToDispString (StatusManager.Instance.GetStatus ().playerNormalDamage);

		// player critical damage
		container = menuPanelComponent.CreateAndGetMenuItemFromPrefab (menuPanelBodyContainer).GetComponent<PlayDataMenuItemContainer> ();
		container.titleText.text = StringMasterManager.Instance.Get ("UI_PLAYDATA_TITLE_PLAYER_CRITICAL_DAMAGE");
		container.bodyText.text = NumStringConverter.NumConvertToDispString (StatusManager.Instance.GetStatus ().playerCriticalDamage);

		// servant damage
		container = menuPanelComponent.CreateAndGetMenuItemFromPrefab (menuPanelBodyContainer).GetComponent<PlayDataMenuItemContainer> ();
		container.titleText.text = StringMasterManager.Instance.Get ("UI_PLAYDATA_TITLE_SERVANT_DAMAGE");
		container.bodyText.text = StringMasterManager.Instance.Get ("UI_PLAYDATA_TITLE_SERVANT_DAMAGE_UNIT", NumStringConverter.NumConvertToDispString (ServantManager.Instance.GetServantDamagePerSec ()));

		// normal ball pop
		per = (StatusManager.Instance.GetStatus ().ballNormalPopWeight * 100) / (StatusManager.Instance.GetStatus ().ballNormalPopWeight + StatusManager.Instance.GetStatus ().ballCriticalPopWeight);
		container = menuPanelComponent.CreateAndGetMenuItemFromPrefab (menuPanelBodyContainer).GetComponent<PlayDataMenuItemContainer> ();
		container.titleText.text = StringMasterManager.Instance.Get ("UI_PLAYDATA_TITLE_NORMAL_BALL_POP_PER");
		container.bodyText.text = StringMasterManager.Instance.Get ("UI_PER_DISP_TEXT", per.ToString ("F1"));

		// critical ball pop
		per = (StatusManager.Instance.GetStatus ().ballCriticalPopWeight * 100) / (StatusManager.Instance.GetStatus ().ballNormalPopWeight + StatusManager.Instance.GetStatus ().ballCriticalPopWeight);
		container = menuPanelComponent.CreateAndGetMenuItemFromPrefab (menuPanelBodyContainer).GetComponent<PlayDataMenuItemContainer> ();
		container.titleText.text = StringMasterManager.Instance.Get ("UI_PLAYDATA_TITLE_CRITICAL_BALL_POP_PER");
		container.bodyText.text = StringMasterManager.Instance.Get ("UI_PER_DISP_TEXT", per.ToString ("F1"));

		// normal enemy pop
		per = (StatusManager.Instance.GetStatus ().enemyNormalWeight * 100) / (StatusManager.Instance.GetStatus ().enemyNormalWeight + StatusManager.Instance.GetStatus ().enemyMetalWeight + StatusManager.Instance.GetStatus ().enemyGoldWeight);
		container = menuPanelComponent.CreateAndGetMenuItemFromPrefab (menuPanelBodyContainer).GetComponent<PlayDataMenuItemContainer> ();
		container.titleText.text = StringMasterManager.Instance.Get ("UI_PLAYDATA_TITLE_NORMAL_ENEMY_POP_PER");
		container.bodyText.text = StringMasterManager.Instance.Get ("UI_PER_DISP_TEXT", per.ToString ("F1"));

		// gold enemy pop
		per = (StatusManager.Instance.GetStatus ().enemyGoldWeight * 100) / (StatusManager.Instance.GetStatus ().enemyNormalWeight + StatusManager.Instance.GetStatus ().enemyMetalWeight + StatusManager.Instance.GetStatus ().enemyGoldWeight);
		container = menuPanelComponent.CreateAndGetMenuItemFromPrefab (menuPanelBodyContainer).GetComponent<PlayDataMenuItemContainer> ();
		container.titleText.text = StringMasterManager.Instance.Get ("UI_PLAYDATA_TITLE_GOLD_ENEMY_POP_PER");
		container.bodyText.text = StringMasterManager.Instance.Get ("UI_PER_DISP_TEXT", per.ToString ("F1"));

		// metal enemy pop
		per = (StatusManager.Instance.GetStatus ().enemyMetalWeight * 100) / (StatusManager.Instance.GetStatus ().enemyNormalWeight + StatusManager.Instance.GetStatus ().enemyMetalWeight + StatusManager.Instance.GetStatus ().enemyGoldWeight);
		container = menuPanelComponent.CreateAndGetMenuItemFromPrefab (menuPanelBodyContainer).GetComponent<PlayDataMenuItemContainer> ();
		container.titleText.text = StringMasterManager.Instance.Get ("UI_PLAYDATA_TITLE_METAL_ENEMY_POP_PER");
		container.bodyText.text = StringMasterManager.Instance.Get ("UI_PER_DISP_TEXT", per.ToString ("F1"));

		// log
		container = menuPanelComponent.CreateAndGetMenuItemFromPrefab (menuPanelSubjectContainer).GetComponent<PlayDataMenuItemContainer> ();
		container.titleText.text = StringMasterManager.Instance.Get ("UI_PLAYDATA_SUBJECT_SUM");

		// play time
		container = menuPanelComponent.CreateAndGetMenuItemFromPrefab (menuPanelBodyContainer).GetComponent<PlayDataMenuItemContainer> ();
		container.titleText.text = StringMasterManager.Instance.Get ("UI_PLAYDATA_TITLE_PLAY_TIME");
		container.bodyText.text = GetPlayTimeText (GetLog (LOG_TYPE.PLAY_SEC));

		// play day
		container = menuPanelComponent.CreateAndGetMenuItemFromPrefab (menuPanelBodyContainer).GetComponent<PlayDataMenuItemContainer> ();
		container.titleText.text = StringMasterManager.Instance.Get ("UI_PLAYDATA_TITLE_PLAY_DAY");
		// Reads the first-run date saved by CheckAndInitStartDate from the START_DATE key.
		container.bodyText.text = GetPlayDayText (SaveWrapper.GetDate (GetLogSaveKey (LOG_TYPE.START_DATE), false));

		// max stage
		container = menuPanelComponent.CreateAndGetMenuItemFromPrefab (menuPanelBodyContainer).GetComponent<PlayDataMenuItemContainer> ();
		container.titleText.text = StringMasterManager.Instance.Get ("UI_PLAYDATA_TITLE_MAX_STAGE");
		container.bodyText.text = NumStringConverter.NumConvertToDispString (GetLog (LOG_TYPE.MAX_STAGE));

		// prestage count
		container = menuPanelComponent.CreateAndGetMenuItemFromPrefab (menuPanelBodyContainer).GetComponent<PlayDataMenuItemContainer> ();
		container.titleText.text = StringMasterManager.Instance.Get ("UI_PLAYDATA_TITLE_PRESTAGE_COUNT");
		container.bodyText.text = NumStringConverter.NumConvertToDispString (GetLog (LOG_TYPE.PRESTAGE));

		// normal enemy defeat num
		container = menuPanelComponent.CreateAndGetMenuItemFromPrefab (menuPanelBodyContainer).GetComponent<PlayDataMenuItemContainer> ();
		container.titleText.text = StringMasterManager.Instance.Get ("UI_PLAYDATA_TITLE_NORMAL_ENEMY_DEFEAT_NUM");
		container.bodyText.text = NumStringConverter.NumConvertToDispString (GetLog (LOG_TYPE.ENEMY_NORMAL));

		// boss enemy defeat num
		container = menuPanelComponent.CreateAndGetMenuItemFromPrefab (menuPanelBodyContainer).GetComponent<PlayDataMenuItemContainer> ();
		container.titleText.text = StringMasterManager.Instance.Get ("UI_PLAYDATA_TITLE_BOSS_ENEMY_DEFEAT_NUM");
		container.bodyText.text = NumStringConverter.NumConvertToDispString (GetLog (LOG_TYPE.ENEMY_BOSS));

		// boss bonus 01
		container = menuPanelComponent.CreateAndGetMenuItemFromPrefab (menuPanelBodyContainer).GetComponent<PlayDataMenuItemContainer> ();
		container.titleText.text = StringMasterManager.Instance.Get ("UI_PLAYDATA_TITLE_BOSS_BONUS_01");
		container.bodyText.text = NumStringConverter.NumConvertToDispString (GetLog (LOG_TYPE.BOSS_BONUS_01));

		// boss bonus 02
		container = menuPanelComponent.CreateAndGetMenuItemFromPrefab (menuPanelBodyContainer).GetComponent<PlayDataMenuItemContainer> ();
		container.titleText.text = StringMasterManager.Instance.Get ("UI_PLAYDATA_TITLE_BOSS_BONUS_02");
		container.bodyText.text = NumStringConverter.NumConvertToDispString (GetLog (LOG_TYPE.BOSS_BONUS_02));

		// gold enemy defeat num
		container = menuPanelComponent.CreateAndGetMenuItemFromPrefab (menuPanelBodyContainer).GetComponent<PlayDataMenuItemContainer> ();
		container.titleText.text = StringMasterManager.Instance.Get ("UI_PLAYDATA_TITLE_GOLD_ENEMY_DEFEAT_NUM");
		container.bodyText.text = NumStringConverter.NumConvertToDispString (GetLog (LOG_TYPE.ENEMY_GOLD));

		// metal enemy defeat num
		container = menuPanelComponent.CreateAndGetMenuItemFromPrefab (menuPanelBodyContainer).GetComponent<PlayDataMenuItemContainer> ();
		container.titleText.text = StringMasterManager.Instance.Get ("UI_PLAYDATA_TITLE_METAL_ENEMY_DEFEAT_NUM");
		container.bodyText.text = NumStringConverter.NumConvertToDispString (GetLog (LOG_TYPE.ENEMY_METAL));

		// skill use num
		container = menuPanelComponent.CreateAndGetMenuItemFromPrefab (menuPanelBodyContainer).GetComponent<PlayDataMenuItemContainer> ();
		container.titleText.text = StringMasterManager.Instance.Get ("UI_PLAYDATA_TITLE_SKILL_USE_NUM");
		container.bodyText.text = NumStringConverter.NumConvertToDispString (GetLog (LOG_TYPE.SKILL));

		// normal ball tap num
		container = menuPanelComponent.CreateAndGetMenuItemFromPrefab (menuPanelBodyContainer).GetComponent<PlayDataMenuItemContainer> ();
		container.titleText.text = StringMasterManager.Instance.Get ("UI_PLAYDATA_TITLE_NORMAL_BALL_TAP_NUM");
		container.bodyText.text = NumStringConverter.NumConvertToDispString (GetLog (LOG_TYPE.BALL_NORMAL));

		// critical ball tap num
		container = menuPanelComponent.CreateAndGetMenuItemFromPrefab (menuPanelBodyContainer).GetComponent<PlayDataMenuItemContainer> ();
		container.titleText.text = StringMasterManager.Instance.Get ("UI_PLAYDATA_TITLE_CRITICAL_BALL_TAP_NUM");
		container.bodyText.text = NumStringConverter.NumConvertToDispString (GetLog (LOG_TYPE.BALL_CRITICAL));

		// coin tap num
		container = menuPanelComponent.CreateAndGetMenuItemFromPrefab (menuPanelBodyContainer).GetComponent<PlayDataMenuItemContainer> ();
		container.titleText.text = StringMasterManager.Instance.Get ("UI_PLAYDATA_TITLE_COIN_TAP_NUM");
		container.bodyText.text = NumStringConverter.NumConvertToDispString (GetLog (LOG_TYPE.COIN));

		// video box tap num
		container = menuPanelComponent.CreateAndGetMenuItemFromPrefab (menuPanelBodyContainer).GetComponent<PlayDataMenuItemContainer> ();
		container.titleText.text = StringMasterManager.Instance.Get ("UI_PLAYDATA_TITLE_VIDEO_BOX_TAP_NUM");
		container.bodyText.text = NumStringConverter.NumConvertToDispString (GetLog (LOG_TYPE.VIDEO_BOX));

		// interstitial box tap num
		container = menuPanelComponent.CreateAndGetMenuItemFromPrefab (menuPanelBodyContainer).GetComponent<PlayDataMenuItemContainer> ();
		container.titleText.text = StringMasterManager.Instance.Get ("UI_PLAYDATA_TITLE_INTERSTITIAL_BOX_TAP_NUM");
		container.bodyText.text = NumStringConverter.NumConvertToDispString (GetLog (LOG_TYPE.INTERSTITIAL_BOX));
	}

	/// <summary>
	/// Formats total seconds as days:hh:mm:ss, with the days unpadded. For example, 90061 becomes
	/// 1:01:01:01: 90061/86400 = 1 day, 3661/3600 = 1 hour, 61/60 = 1 minute, 1 second.
	/// </summary>
	string GetPlayTimeText (int sec)
	{
		string result = string.Empty;
		result += (sec / 86400).ToString ();
		result += (":" + ((sec % 86400) / 3600).ToString ("D2"));
		result += (":" + ((sec % 3600) / 60).ToString ("D2"));
		result += (":" + (sec % 60).ToString ("D2"));

		return result;
	}

	string GetPlayDayText (DateTime startDate)
	{
		// TimeSpan.Days truncates, so one day and 23 hours shows 1. Local time is compared with
		// the saved date.
		return (DateTime.Now - startDate).Days.ToString ();
	}

	#endregion

	#region PlayLog

	/// <summary>
	/// Only the in-memory buffer changes, and nothing is saved until the next flush. Repeated calls
	/// for one type are summed, so three calls with the default add 3.
	/// </summary>
	public void AddLogData (LOG_TYPE type, int addNum = 1)
	{
		if (tempLogAddData.ContainsKey (type)) {
			tempLogAddData [type] += addNum;
		} else {
			tempLogAddData.Add (type, addNum);
		}
	}

	/// <summary>
	/// 保存されている値より大きい値が来た場合、値を更新するメソッド.
	/// </summary>
	public void CheckAndUpdateLogMaxValue (LOG_TYPE type, int newValue)
	{
		// Compares against the saved value only, not pending buffer amounts, and writes straight
		// to storage. An equal value writes nothing.
		if (newValue > GetLog (type)) {
			SetLog (type, newValue);
		}
	}

	void ExecSaveFlushAddLogData ()
	{
		// reset
		saveFlushTimer = 0;

		if (tempLogAddData.Count < 1) {
			return;
		}

		foreach (KeyValuePair<LOG_TYPE, int> pair in tempLogAddData) {
			AttachAndSaveLog (pair.Key, pair.Value);
		}

		// The buffer is cleared after the loop, because changing a Dictionary while enumerating it
		// throws.
		tempLogAddData.Clear ();
	}

	void OnApplicationPause (bool pauseStatus)
	{
		// Flushes only when the app is paused, not when it resumes.
		if (pauseStatus) {
			ExecSaveFlushAddLogData ();
		}
	}

	void OnDisable ()
	{
		// Saves pending amounts when the component is disabled or its object is destroyed.
		ExecSaveFlushAddLogData ();
	}

	void AttachAndSaveLog (LOG_TYPE type, int addNum = 1)
	{
		// Sends the pending sum to SaveWrapper.AttachInt under the type's key.
		SaveWrapper.AttachInt (GetLogSaveKey (type), addNum);
	}

	void SetLog (LOG_TYPE type, int value)
	{
		SaveWrapper.SetInt (GetLogSaveKey (type), value);
	}

	int GetLog (LOG_TYPE type)
	{
		// A key that was never saved reads as 0.
		return SaveWrapper.GetInt (GetLogSaveKey (type), 0);
	}

	string GetLogSaveKey (LOG_TYPE type)
	{
		// Reuses one builder. Setting Length to 0 clears the text left by the previous key before
		// appending.
		stringBuilder.Length = 0;
		return stringBuilder.Append (PLAY_LOG_SAVE_KEY).Append (type.ToString ()).ToString ();
	}

	void CheckAndInitStartDate ()
	{
		// START_DATE is written only once, on the first run, and later launches keep the original
		// date.
		if (!SaveWrapper.HasKey (GetLogSaveKey (LOG_TYPE.START_DATE))) {
			SaveWrapper.SetDateNow (GetLogSaveKey (LOG_TYPE.START_DATE));
		}
	}

	#endregion

	#region stage time

	void StopStageState ()
	{
		// Pauses the timer and disables both object taps and UI taps, all under
		// STAGE_STATE_FLAG_NAME.
		StageTimer.Instance.Pause (STAGE_STATE_FLAG_NAME);
		StageStateManager.Instance.SetDisableFlag (StageStateManager.TYPE.STAGE_OBJ_TAP, STAGE_STATE_FLAG_NAME);
		StageStateManager.Instance.SetDisableFlag (StageStateManager.TYPE.STAGE_UI_TAP, STAGE_STATE_FLAG_NAME);
	}

	void ResumeStageState ()
	{
		StageTimer.Instance.Resume (STAGE_STATE_FLAG_NAME);
		StageStateManager.Instance.ClearDisableFlag (StageStateManager.TYPE.STAGE_OBJ_TAP, STAGE_STATE_FLAG_NAME);
		StageStateManager.Instance.ClearDisableFlag (StageStateManager.TYPE.STAGE_UI_TAP, STAGE_STATE_FLAG_NAME);
	}

	#endregion

	#region max stage

	public int GetDefaultDungeonMaxStage ()
	{
		// Returns the saved MAX_STAGE value, or 0 if none has been saved.
		return GetLog (LOG_TYPE.MAX_STAGE);
	}

	#endregion
}
