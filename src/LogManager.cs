/*
 * Turns gameplay events into counter updates. Callers pass a LOG_TYPE and a count to AddLog.
 * AddLog forwards each event to up to three receivers: daily orders (DailyOrderManager), play
 * statistics (PlayDataManager) and event orders (EventManager). The lazily created singleton also
 * subscribes, in Awake, to the "OnGameMoneyUsed" notification. That way, spending of IAP_ITEM
 * money is logged as CRYSTAL_USE without the spender calling AddLog itself.
 */
using System.Collections;
using UnityEngine;

public class LogManager : MonoBehaviour
{
	public enum LOG_TYPE
	{
		ENEMY_NORMAL,
		ENEMY_METAL,
		ENEMY_GOLD,
		ENEMY_BOSS,
		NORMAL_BALL,
		CRITICAL_BALL,
		COIN,
		VIDEO_BOX,
		INTERSTITIAL_BOX,
		SKILL,
		BOSS_BONUS_01,
		BOSS_BONUS_02,
		SERVANT_ATTACK,
		PRESTAGE,
		SERVANT_LVUP,
		ARTIFACT_LVUP,
		CRYSTAL_USE,
		ITEM_USE,
	}

	/// <summary>
	/// Lazily created singleton: the first read of Instance with no instance builds a new
	/// GameObject named LogManager and attaches this component to it.
	/// </summary>
	static LogManager _instance;
	public static LogManager Instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = new GameObject("LogManager").AddComponent<LogManager>();
			}
			return _instance;
		}
	}

	void Awake()
	{
		// Only the first LogManager becomes the instance, but a later one still runs the
		// registration below, so its handler also receives money events.
		if(_instance == null)
		{
			_instance = this;
		}

		// Registers for money-spent notifications; the Hashtable payload is read by
		// OnGameMoneyUsed.
		NotificationManager.Instance.Regist("OnGameMoneyUsed", OnGameMoneyUsed);
	}

	void OnGameMoneyUsed(Hashtable hash)
	{
		// Reads the money type as an int and casts it; when the key is absent it falls back to
		// enum value 1.
		GameMoney.TYPE type = (GameMoney.TYPE)(hash.ContainsKey("TYPE") ? (int)hash["TYPE"] : 1);
		// Only IAP_ITEM spending counts as crystal use; every other money type is ignored.
		if(type != GameMoney.TYPE.IAP_ITEM)
		{
			return;
		}
		// VALUE is expected to hold a BigInteger, converted through its decimal string to int, so
		// int.Parse throws an OverflowException beyond int range; without the key the log is still
		// sent with a count of 0.
		int value = hash.ContainsKey("VALUE") ? int.Parse(((System.Numerics.BigInteger)hash["VALUE"]).ToString()) : 0;
		AddLog(LogManager.LOG_TYPE.CRYSTAL_USE, value, null);
	}

	/// <summary>
	/// Each case chooses which of the three counters receive the event, and addCount defaults to 1.
	/// argHash is forwarded only to the event orders that need extra detail: enemy asset group,
	/// skill id, servant attribute and servant battle type.
	/// </summary>
	public void AddLog(LOG_TYPE logType, int addCount = 1, Hashtable argHash = null)
	{
		switch(logType)
		{
			// All four enemy kinds add to the generic DEFEAT_ENEMY daily and event orders. Normal
			// enemies also report their asset group from argHash, while the other kinds add a
			// kind-specific event order.
			case LOG_TYPE.ENEMY_NORMAL:
				DailyOrderManager.Instance.AddCount(DailyOrderManager.ORDER_TYPE.DEFEAT_ENEMY, addCount);
				PlayDataManager.Instance.AddLogData(PlayDataManager.LOG_TYPE.ENEMY_NORMAL, addCount);
				EventManager.Instance.AddOrderCount(EventManager.ORDER_TYPE.DEFEAT_ENEMY, addCount);
				EventManager.Instance.AddOrderCount(EventManager.ORDER_TYPE.DEFEAT_ENEMY_ASSET_GROUP_ID, addCount, argHash);
				break;
			case LOG_TYPE.ENEMY_GOLD:
				DailyOrderManager.Instance.AddCount(DailyOrderManager.ORDER_TYPE.DEFEAT_ENEMY, addCount);
				PlayDataManager.Instance.AddLogData(PlayDataManager.LOG_TYPE.ENEMY_GOLD, addCount);
				EventManager.Instance.AddOrderCount(EventManager.ORDER_TYPE.DEFEAT_ENEMY, addCount);
				EventManager.Instance.AddOrderCount(EventManager.ORDER_TYPE.DEFEAT_ENEMY_GOLD, addCount);
				break;
			case LOG_TYPE.ENEMY_METAL:
				DailyOrderManager.Instance.AddCount(DailyOrderManager.ORDER_TYPE.DEFEAT_ENEMY, addCount);
				PlayDataManager.Instance.AddLogData(PlayDataManager.LOG_TYPE.ENEMY_METAL, addCount);
				EventManager.Instance.AddOrderCount(EventManager.ORDER_TYPE.DEFEAT_ENEMY, addCount);
				EventManager.Instance.AddOrderCount(EventManager.ORDER_TYPE.DEFEAT_ENEMY_METAL, addCount);
				break;
			case LOG_TYPE.ENEMY_BOSS:
				DailyOrderManager.Instance.AddCount(DailyOrderManager.ORDER_TYPE.DEFEAT_ENEMY, addCount);
				PlayDataManager.Instance.AddLogData(PlayDataManager.LOG_TYPE.ENEMY_BOSS, addCount);
				EventManager.Instance.AddOrderCount(EventManager.ORDER_TYPE.DEFEAT_ENEMY, addCount);
				EventManager.Instance.AddOrderCount(EventManager.ORDER_TYPE.DEFEAT_ENEMY_BOSS, addCount);
				break;
			// Normal and critical balls both count as BALL_BREAK; a critical ball also advances
			// BALL_CRITICAL_BREAK.
			case LOG_TYPE.NORMAL_BALL:
				DailyOrderManager.Instance.AddCount(DailyOrderManager.ORDER_TYPE.BALL_BREAK, addCount);
				PlayDataManager.Instance.AddLogData(PlayDataManager.LOG_TYPE.BALL_NORMAL, addCount);		
				EventManager.Instance.AddOrderCount(EventManager.ORDER_TYPE.BALL_BREAK, addCount);
				break;
			case LOG_TYPE.CRITICAL_BALL:
				DailyOrderManager.Instance.AddCount(DailyOrderManager.ORDER_TYPE.BALL_BREAK, addCount);
				PlayDataManager.Instance.AddLogData(PlayDataManager.LOG_TYPE.BALL_CRITICAL, addCount);		
				EventManager.Instance.AddOrderCount(EventManager.ORDER_TYPE.BALL_BREAK, addCount);
				EventManager.Instance.AddOrderCount(EventManager.ORDER_TYPE.BALL_CRITICAL_BREAK, addCount);
				break;
			// Coin, box and boss bonus logs skip the daily orders and go only to play statistics
			// and event orders.
			case LOG_TYPE.COIN:
				PlayDataManager.Instance.AddLogData(PlayDataManager.LOG_TYPE.COIN, addCount);	
				EventManager.Instance.AddOrderCount(EventManager.ORDER_TYPE.COIN, addCount);	
				break;
			case LOG_TYPE.VIDEO_BOX:
				PlayDataManager.Instance.AddLogData(PlayDataManager.LOG_TYPE.VIDEO_BOX, addCount);	
				EventManager.Instance.AddOrderCount(EventManager.ORDER_TYPE.VIDEO_BOX, addCount);	
				break;
			case LOG_TYPE.INTERSTITIAL_BOX:
				PlayDataManager.Instance.AddLogData(PlayDataManager.LOG_TYPE.INTERSTITIAL_BOX, addCount);
				EventManager.Instance.AddOrderCount(EventManager.ORDER_TYPE.INTERSTITIAL_BOX, addCount);
				break;
			case LOG_TYPE.SKILL:
				DailyOrderManager.Instance.AddCount(DailyOrderManager.ORDER_TYPE.SKILL_USE, addCount);
				PlayDataManager.Instance.AddLogData(PlayDataManager.LOG_TYPE.SKILL, addCount);
				EventManager.Instance.AddOrderCount(EventManager.ORDER_TYPE.SKILL_USE, addCount);
				EventManager.Instance.AddOrderCount(EventManager.ORDER_TYPE.SKILL_USE_ID, addCount, argHash);
				break;
			// Servant attacks reach only event orders, added three times with the same addCount:
			// total, by attribute and by battle type, the last two reading argHash.
			case LOG_TYPE.SERVANT_ATTACK:
				EventManager.Instance.AddOrderCount(EventManager.ORDER_TYPE.SERVANT_ATTACK, addCount);
				EventManager.Instance.AddOrderCount(EventManager.ORDER_TYPE.SERVANT_ATTACK_ATTRIBUTE, addCount, argHash);
				EventManager.Instance.AddOrderCount(EventManager.ORDER_TYPE.SERVANT_ATTACK_BATTLE_TYPE, addCount, argHash);
				break;
			case LOG_TYPE.BOSS_BONUS_01:
				PlayDataManager.Instance.AddLogData(PlayDataManager.LOG_TYPE.BOSS_BONUS_01, addCount);
				EventManager.Instance.AddOrderCount(EventManager.ORDER_TYPE.BOSS_BONUS_01, addCount);
				break;
			case LOG_TYPE.BOSS_BONUS_02:
				PlayDataManager.Instance.AddLogData(PlayDataManager.LOG_TYPE.BOSS_BONUS_02, addCount);
				EventManager.Instance.AddOrderCount(EventManager.ORDER_TYPE.BOSS_BONUS_02, addCount);
				break;
			case LOG_TYPE.PRESTAGE:
				DailyOrderManager.Instance.AddCount(DailyOrderManager.ORDER_TYPE.PRESTAGE, addCount);
				PlayDataManager.Instance.AddLogData(PlayDataManager.LOG_TYPE.PRESTAGE, addCount);
				EventManager.Instance.AddOrderCount(EventManager.ORDER_TYPE.PRESTAGE, addCount);
				break;
			// Level-ups feed daily and event orders but not play statistics.
			case LOG_TYPE.SERVANT_LVUP:
				DailyOrderManager.Instance.AddCount(DailyOrderManager.ORDER_TYPE.SERVANT_LVUP, addCount);
				EventManager.Instance.AddOrderCount(EventManager.ORDER_TYPE.SERVANT_LVUP, addCount);
				break;
			case LOG_TYPE.ARTIFACT_LVUP:
				DailyOrderManager.Instance.AddCount(DailyOrderManager.ORDER_TYPE.ARTIFACT_LVUP, addCount);
				EventManager.Instance.AddOrderCount(EventManager.ORDER_TYPE.ARTIFACT_LVUP, addCount);
				break;
			// Item and crystal use are tracked only by event orders; CRYSTAL_USE arrives through
			// OnGameMoneyUsed.
			case LOG_TYPE.ITEM_USE:
				EventManager.Instance.AddOrderCount(EventManager.ORDER_TYPE.ITEM_USE, addCount);
				break;
			case LOG_TYPE.CRYSTAL_USE:
				EventManager.Instance.AddOrderCount(EventManager.ORDER_TYPE.CRYSTAL_USE, addCount);
				break;
		}
	}
}
