/*
 * Sends analytics events through EventLog, turning a flat argument list into key/value pairs plus
 * an optional trailing destination, and passes purchase data through unchanged.
 */
using System.Collections.Generic;
using UnityEngine;
using Analytics;

/// <summary>
/// 分析イベントの送信
/// </summary>
public class AnalyticsManager : MonoBehaviour
{
	private static AnalyticsManager _instance;

	public static AnalyticsManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new GameObject("AnalyticsManager").AddComponent<AnalyticsManager>();
				DontDestroyOnLoad(_instance.gameObject);
			}
			return _instance;
		}
	}

	// 送信先
	public enum SEND_TYPE
	{
		ALL,	// 全ての分析サービス
		GOOGLE,	// Google Analytics のみ
	}

	/// <summary>
	/// イベント送信。引数は (キー, 値) の組を並べ、最後に送信先
	/// 例: SendEvent("GachaExec", "gacha_id", "id1", "gacha_count", 10, SEND_TYPE.ALL)
	/// </summary>
	public void SendEvent(string eventName, params object[] args)
	{
		int pairEnd = args.Length;
		SEND_TYPE sendType = SEND_TYPE.ALL;
		// Only a SEND_TYPE in the last position is read as the destination; without one every
		// service is targeted.
		if (pairEnd > 0 && args[pairEnd - 1] is SEND_TYPE)
		{
			sendType = (SEND_TYPE)args[pairEnd - 1];
			pairEnd--;
		}

		var parameters = new List<KeyValuePair<string, object>>();
		// Arguments pair up from the start and an odd leftover is dropped, e.g. ("a", 1, "b",
		// SEND_TYPE.GOOGLE) gives pairEnd 3, one pair a=1, and "b" is ignored.
		for (int i = 0; i + 1 < pairEnd; i += 2)
		{
			parameters.Add(new KeyValuePair<string, object>(args[i].ToString(), args[i + 1]));
		}
		EventLog.Send(sendType.ToString(), eventName, parameters);
	}

	/// <summary>
	/// 課金の売上送信
	/// </summary>
	public void SendIAPTransaction(string productId, decimal price, string currencyCode, string receipt, string signature)
	{
		EventLog.SendPurchase(productId, price, currencyCode, receipt, signature);
	}
}
