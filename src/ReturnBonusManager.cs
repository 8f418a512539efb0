/*
 * Grants money for time away, measured from a saved last-claim date. Master rows give time
 * thresholds in seconds and coin counts. The reward is the reached row's coins, raised by a status
 * percentage, times the current stage's money per coin. The dialog is checked one frame after
 * Start and after each resume, and it can also be opened from the button. Claiming saves the
 * current time as the new start, while closing lets the time keep running.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Numerics;

/// <summary>
/// 稼働停止時の報酬(お布施)の管理。最後に受け取ってからの経過時間で報酬段階が上がり、最終段階で満タンになる
/// </summary>
public class ReturnBonusManager : MonoBehaviour {
	private const string LAST_CLAIM_DATE_SAVE_KEY = "RETURN_BONUS_LAST_CLAIM_DATE_SAVE_KEY"; // 保存用のキー

	public enum RESULT {
		COIN, // 通常受け取り
		DOUBLE, // ２倍で受け取り
		CANCEL, // 閉じる
	}

	public GameObject buttonObj; // お布施ボタン

	private GameObject dialogObj;

	private static ReturnBonusManager _instance;
	public static ReturnBonusManager Instance {
		get {
			if (_instance == null) {
				var go = new GameObject ("ReturnBonusManager");
				_instance = go.AddComponent<ReturnBonusManager> ();
			}
			return _instance;
		}
	}

	void Awake() {
		if (_instance == null) {
			_instance = this;
		}
		this.buttonObj.GetComponent<Button> ().onClick.AddListener (ShowDialog);
	}

	void Start() {
		UpdateButtonState ();
		// ステージの準備が済んでから復帰時の報酬を確認する
		StartCoroutine (CheckAndShowDialog ());
	}

	void OnApplicationPause(bool pauseStatus) {
		if (!pauseStatus) {
			StartCoroutine (CheckAndShowDialog ());
		}
	}

	private IEnumerator CheckAndShowDialog() {
		yield return null;
		if (GetRewardCoinNum (GetPassedSec ()) > 0) {
			ShowDialog ();
		}
	}

	/// <summary>
	/// お布施ボタン表示状態更新
	/// </summary>
	public void UpdateButtonState() {
		this.buttonObj.SetActive (StatusManager.Instance.GetStatus ().isReturnBonusAvailable);
	}

	/// <summary>
	/// 報酬が満タンになるまでの残り秒数
	/// </summary>
	public double GetRemainSecToFull() {
		var list = ReturnBonusMasterManager.Instance.GetAll ();
		if (list.Count == 0) {
			return 0;
		}
		// The result turns negative once the last row is passed; 30000 seconds passed against a
		// last row of 28800 gives -1200.
		return list [list.Count - 1].sec - GetPassedSec ();
	}

	private double GetPassedSec() {
		return SaveWrapper.GetPassedSec (LAST_CLAIM_DATE_SAVE_KEY, true);
	}

	/// <summary>
	/// 経過時間で到達した段階のコイン数(ステータスの増加%込み)
	/// </summary>
	private int GetRewardCoinNum(double passedSec) {
		var coin = 0;
		foreach (var master in ReturnBonusMasterManager.Instance.GetAll ()) {
			// Rows are read in list order and the last one whose sec is below passedSec wins, so
			// with rows at 60, 3600 and 28800 seconds, 4000 seconds gives the 3600 row's coins.
			if (passedSec > master.sec) {
				coin = master.coin;
			}
		}
		return GetAddedCoinNum (coin);
	}

	private int GetAddedCoinNum(int coin) {
		// Integer math truncates: with 20 percent added, 10 coins become 120 * 10 / 100 = 12, and
		// 3 coins become 360 / 100 = 3.
		return (100 + StatusManager.Instance.GetStatus ().returnBonusCoinAddPer) * coin / 100;
	}

	private void ShowDialog() {
		var list = ReturnBonusMasterManager.Instance.GetAll ();
		// 表示中・段階が無い時は出さない
		if (this.dialogObj != null || list.Count == 0) {
			return;
		}

		var passedSec = GetPassedSec ();
		var moneyPerCoin = StageManager.Instance.GetCurrentStageMoneyPerCoin ();
		var timeStringList = new List<string> ();
		var rewardStringList = new List<string> ();
		foreach (var master in list) {
			timeStringList.Add (DispTimeString.GetTimeDispStringFromSec (master.sec));
			rewardStringList.Add (NumStringConverter.NumConvertToDispString (moneyPerCoin * GetAddedCoinNum (master.coin)));
		}
		BigInteger rewardMoney = moneyPerCoin * GetRewardCoinNum (passedSec);
		var progress = (float)Math.Min (1.0, passedSec / list [list.Count - 1].sec);
		var doublePrice = ConstMasterManager.Instance.Get ("RETURN_BONUS_DOUBLE_CRYSTAL");

		this.dialogObj = Instantiate ((GameObject)Resources.Load ("Prefab/ui/ReturnBonusDialog"));
		var dialog = this.dialogObj.GetComponent<ReturnBonusDialog> ();
		dialog.SetData (timeStringList, rewardStringList, rewardMoney, progress, doublePrice);
		// rewardMoney is fixed when the dialog opens, so time spent with the dialog open does not
		// raise the payout.
		dialog.Show (delegate (RESULT result) {
			switch (result) {
			case RESULT.COIN:
				GameMoney.Add (rewardMoney, GameMoney.TYPE.MONEY);
				break;
			case RESULT.DOUBLE:
				// クリスタルを払えた時だけ２倍
				if (GameMoney.Use (doublePrice, GameMoney.TYPE.IAP_ITEM)) {
					rewardMoney = rewardMoney * 2;
				}
				// When the crystals cannot be paid, the single amount is still granted and the
				// claim date is saved.
				GameMoney.Add (rewardMoney, GameMoney.TYPE.MONEY);
				break;
			case RESULT.CANCEL:
				// 受け取らなかった分は貯めたままにする
				return;
			}
			SaveWrapper.SetDateNow (LAST_CLAIM_DATE_SAVE_KEY);
		});
	}
}
