/*
 * Keeps a field of falling pop items (balls, coins, relics, crystals, materials, and video,
 * interstitial and share boxes) filled and saved across sessions. On the first Update it restores
 * saved items through PopInit. After that, each Update turns the seconds since the saved pop date
 * into random balls capped by MAX_POP_COUNT, spawns items where the player taps, and runs timers
 * that drop ad boxes. Most spawns go through _createObj, which takes objects from ObjectPool and
 * gives each one an offset, rotation and velocity based on its drop type. _createNewObj also adds
 * to a saved count for each tag. The per-tag counts, coin values, init flag and pop date are
 * stored in SaveWrapper under keys that end in the current dungeon id, and the counts are lowered
 * only through minusAlreadyPopObjCount, ChangeTagObjToCriticalBall and ResetAllPopData.
 */
using System.Collections.Generic;
using Fie.Utility;
using UnityEngine;
using UDebug = UnityEngine.Debug;
using System.Text;
using System.Numerics;

/// <summary>
/// ポップ管理クラス
/// </summary>
public class PopManager : MonoBehaviour
{
	#region // 定数

	/// <summary>
	/// 報酬ポップアイテムのサイズ別値: 小
	/// </summary>
	public const int REWARD_POP_OBJ_S_VALUE = 1;
	
	/// <summary>
	/// 報酬ポップアイテムのサイズ別値: 中
	/// </summary>
	public const int REWARD_POP_OBJ_M_VALUE = 10;
	
	/// <summary>
	/// 報酬ポップアイテムのサイズ別値: 大
	/// </summary>
	public const int REWARD_POP_OBJ_L_VALUE = 100;

	/// <summary>
	/// 最後にポップアイテムを出現させた日付(DateTime)のセーブキー
	/// 他のセーブデータのキーと重複しないように、文字列内で一意になるように文字列を渡して利用する
	/// </summary>
	private const string POP_DATE_SAVE_KEY = "POP_DATE_SAVE_KEY";

	/// <summary>
	/// 初期化完了フラグのセーブキー
	/// 他のセーブデータのキーと重複しないように、文字列内で一意になるように文字列を渡して利用する
	/// </summary>
	private const string POP_INIT_FLAG_NAME = "POP_INIT_FLAG_NAME";
	
	/// <summary>
	/// すでに出現させたアイテム数のセーブキー
	/// 他のセーブデータのキーと重複しないように、文字列内で一意になるように文字列を渡して利用する
	/// </summary>
	private const string ALREADY_POP_COUNT_SAVE_KEY = "ALREADY_POP_COUNT_SAVE_KEY";
	
	/// <summary>
	/// コイン個々の値のセーブキー
	/// 他のセーブデータのキーと重複しないように、文字列内で一意になるように文字列を渡して利用する
	/// </summary>
	private const string COIN_VALUE_LIST_SAVE_KEY = "COIN_VALUE_LIST_SAVE_KEY";
	
	/// <summary>
	/// 動画ボックスを出す秒数
	/// 定数で参照できるようになるまでの一時的な仮定数値
	/// </summary>
	private const float VIDEO_BOX_POP_INTERVAL_SEC = 30.0F;
	
	/// <summary>
	/// 動画ボックス用のタイマーのセーブキー
	/// </summary>
	private const string VIDEO_BOX_TIMER_SAVE_KEY = "VIDEO_BOX_TIMER_SAVE_KEY";

	/// <summary>
	/// 共有ボックス用の共有日時のセーブキー
	/// </summary>
	private const string SHARE_BOX_POP_DATE_SAVE_KEY = "SHARE_BOX_POP_DATE_SAVE_KEY";

	/// <summary>
	/// スペシャル動画ボックスの最終出現日のセーブキー
	/// </summary>
	private const string LAST_SP_VIDEO_BOX_USE_DATE_SAVE_KEY = "LAST_SP_VIDEO_BOX_USE_DATE_SAVE_KEY";
	

	#endregion

	#region // enum宣言

	/// <summary>
	/// ポップアイテムが出現時にどう落ちてくるかの分け方
	/// </summary>
	public enum POP_OBJ_DROP_TYPE
	{
		/// <summary>
		/// Each value selects a branch in _createObj's switch that sets the spawn offset, rotation
		/// and starting velocity. BALL_NORMAL spreads items up to 2.5 to either side, with random
		/// spin and sideways drift.
		/// </summary>
		BALL_NORMAL = 0,	// 通常玉
		BALL_RESTORE = 1,	// 玉が復元
		TAP = 2,    		// タップ時の玉
		ENEMY = 3,    		// 敵から
		AD_BOX = 4,    		// 広告ボックス
		REPLACE = 5,	// 入れ替え
	}

	/// <summary>
	/// 報酬アイテムの出現タイプ
	/// </summary>
	public enum REWARD_POP_OBJ_TYPE
	{
		/// <summary>
		/// PopRewardObj turns COIN, and any value it does not list, into small coins; RELIC into
		/// relics of size S, M and L split by decimal digit; and CRYSTAL into one crystal per
		/// count.
		/// </summary>
		COIN = 0,		// コイン
		RELIC,			// 遺物
		CRYSTAL,		// クリスタル

	}

	/// <summary>
	/// 報酬アイテムのサイズ
	/// </summary>
	public enum REWARD_POP_OBJ_SIZE
	{
		/// <summary>
		/// Sizes map to the _s, _m and _l prefab name suffixes in GetCoinPrefab and GetRelicPrefab,
		/// and S is also the fallback for other values.
		/// </summary>
		S,	// 小
		M,	// 中
		L,	// 大
	}

	#endregion

	#region // シングルトン

	/// <summary>
	/// PopManager型のprivate static変数
	/// </summary>
	private static PopManager _instance;

	/// <summary>
	/// シングルトン用のPopManager型のプロパティ
	/// </summary>
	/// <value>PropManager型の_instance</value>
	public static PopManager Instance
	{
		get
		{
			// When no instance exists yet, a new GameObject is created with this component.
			// AddComponent runs Awake at once, and Awake stores that same component in _instance
			// before the assignment below does.
			if (_instance == null)
			{
				// プロパティがnullだったら、GameObjectを作成して
				// PopManagerクラスをAddComponentしてからInstanceに代入する
                GameObject obj = new GameObject("PopManager");
				_instance = obj.AddComponent<PopManager>();
			}
			return _instance;
		}
	}

	#endregion

	#region // インスペクターで設定するやつ

	/// <summary>
	/// アイテムの最大表示数
	/// </summary>
	public int MAX_POP_COUNT = 80;

	/// <summary>
	/// 初期通常玉表示数
	/// </summary>
	public int INIT_NORMAL_BALL_POP_COUNT = 60;

	/// <summary>
	/// 初期クリティカル玉表示数
	/// </summary>
	public int INIT_CRITICAL_BALL_POP_COUNT = 0;

	/// <summary>
	/// デフォルトのポップ位置を修正する用のGameObject
	/// </summary>
	public GameObject defaultPopPoint;
	/// <summary>
	/// Start copies these anchors' positions into restorePopPos and enemyDropPopPos. Restore spawns
	/// use the first, and enemy and material drops use the second.
	/// </summary>
	public GameObject restorePopPoint;
	public GameObject enemyDropPopPoint;

	/// <summary>
	/// Passed to the Wiggler in Awake and shaken whenever a tap is accepted.
	/// </summary>
	public Transform tapShakeTransform;

	/// <summary>
	/// Spawned from the pool at each accepted tap position. It is separate from the items that tap
	/// drops and is not counted.
	/// </summary>
	public GameObject holeTapEffectPrefab;

	#endregion

	#region // インスペクターで設定しないやつ

	/// <summary>
	/// アイテムのデフォルトポップ位置
	/// </summary>
	private Vector3 defaultPopPos;
	/// <summary>
	/// Copied once in Start. Later moves of the anchor objects do not change where items appear.
	/// </summary>
	private Vector3 restorePopPos;
	private Vector3 enemyDropPopPos;
	
	/// <summary>
	/// アイテムを落とす処理を行うかのフラグ
	/// </summary>
	private bool isCanPop = true;
	
	/// <summary>
	/// 初期化が終わっているかどうかのフラグ
	/// </summary>
	private bool isInitDone;
	
	/// <summary>
	/// レジュームされたかどうか
	/// </summary>
	private bool isResumed;

	/// <summary>
	/// クリティカル玉を出すかどうか
	/// </summary>
	private bool isCanPopBallCritical;

	/// <summary>
	/// 動画ボックスを出すかどうか
	/// </summary>
	private bool isCanPopVideoBox;

	/// <summary>
	/// 広告を表示できるかどうか
	/// </summary>
	private bool isCanShowAd = true;

	/// <summary>
	/// 現在出現している動画ボックスの数
	/// </summary>
	private int videoBoxObjNum = 0;

	/// <summary>
	/// 動画ボックスを出すまでのタイマー
	/// </summary>
	private float videoBoxTimer;
	/// <summary>
	/// Holds the timer value last written to save data. A value of -1 means "not loaded yet", so
	/// Update reads the saved timer once and then writes again only after another 10 seconds have
	/// built up.
	/// </summary>
	private float tempVideoBoxTimerSavedValue = -1.0F; // ボックス発動タイマーのセーブ処理を楽にさせるために他の変数を作っとく

	/// <summary>
	/// Replaced in Start by the master value VIDEO_BOX_POP_INTERVAL_SEC.
	/// </summary>
	private float videoPopIntervalSec = 240;

	/// <summary>
	/// The interstitial timer is never saved, so it starts from 0 every session. Its 120 s interval
	/// is not read from any master.
	/// </summary>
	private float interstitialBoxTimer = 0;
	private float interstitialBoxInterval = 120;
	private int interstitialBoxObjNum = 0;

	/// <summary>
	/// Counts share boxes on screen. The count is part of GetAdBoxObjNum, so while a share box is
	/// out, the timed boxes wait.
	/// </summary>
	private int shareBoxObjNum = 0;

	/// <summary>
	/// 玉の揺れ用のWigglerクラス
	/// </summary>
	private Wiggler wiggler;

    /// <summary>
    /// 生成したオブジェクトをリストで返すときの一時リスト
    /// </summary>
    private List<GameObject> tempCreateObjList = new List<GameObject>();

    /// <summary>
    /// One builder is reused by the save-key helpers. Each helper resets Length to 0 and returns a
    /// new string, so one call cannot change the key an earlier call returned.
    /// </summary>
    private StringBuilder _sb = new StringBuilder();
    #endregion

    /// <summary>
    /// Awake メソッド
    /// </summary>
    private void Awake()
    {
		// instanceがnullだったら自分自身を設定
		if (_instance == null)
		{
			// Only the first PopManager to wake is kept as the singleton.
			_instance = this;
		}

		// システムデータ更新時
		NotificationManager.Instance.Regist("OnSystemDisableDataUpdate", OnSystemDisableDataUpdate);

		// Created in Awake, so it exists before the first Update can call wiggler.Initialize on a
		// tap. LateUpdate advances it every frame.
		this.wiggler = new Wiggler(this.tapShakeTransform);
    }

	/// <summary>
	/// Start メソッド
	/// </summary>
	private void Start()
	{
		// 開始地点と終了地点それぞれのposと、ダメージ生成する距離を取得しておく
		this.defaultPopPos = this.defaultPopPoint.transform.position;
		this.restorePopPos = this.restorePopPoint.transform.position;
		this.enemyDropPopPos = this.enemyDropPopPoint.transform.position;

		// The master value decides how long Update waits between timed video boxes.
		videoPopIntervalSec = ConstMasterManager.Instance.Get("VIDEO_BOX_POP_INTERVAL_SEC");
	}

	/// <summary>
	/// システム無効化時
	/// </summary>
	/// <param name="hash"></param>
	private void OnSystemDisableDataUpdate(System.Collections.Hashtable hash)
	{
		// 一旦どっちも解放
		this.isCanPopBallCritical = true;
		// Both features start enabled and are turned off only by matching "pop" entries. When an
		// entry leaves the disable list, the next notification enables that feature again.
		this.isCanPopVideoBox = true;
		foreach (SystemDisableMaster data in StageManager.Instance.GetSystemDisableDataList())
		{
			// ポップの場合
			if (data.category == "pop")
			{
				// Types in the pop category other than these two are ignored.
				switch (data.type)
				{
				case "ball_critical":
					this.isCanPopBallCritical = false;
					break;
				case "video_box":
					this.isCanPopVideoBox = false;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Update メソッド
	/// </summary>
	private void Update()
	{
		// アイテムを増やせなかったら処理抜け
		if (!this.isCanPop)
		{
			// While isCanPop is false, nothing below runs: no spawning, no tap handling and no
			// timers.
			return;
		}

		// 初期化が終わってなかったら初期化
		if (!this.isInitDone)
		{
			// Runs only once, because PopInit sets isInitDone. The time-diff call below in the
			// same frame finds little or no time passed, since PopInit either just refreshed the
			// pop date or found less than one interval.
			this.PopInit();
		}

		// 前回終了時からプレイ時間で、差の時間分玉を作る
		this._createTimeDiffObj(this.isResumed ? this.restorePopPos : this.defaultPopPos, this.isResumed ? POP_OBJ_DROP_TYPE.BALL_RESTORE : POP_OBJ_DROP_TYPE.BALL_NORMAL);
		// After a resume, the call above drops the time spent away as backlog at the restore point
		// with restore scatter. The flag is then cleared, so later frames use the default point
		// and BALL_NORMAL.
		if (this.isResumed) { this.isResumed = false; } // レジューム処理の場合は、フラグも戻しておく

		// 画面をタップタップしたら落ちてくる
		if( StageStateManager.Instance.IsEnable(StageStateManager.TYPE.STAGE_OBJ_TAP) && Input.GetMouseButtonDown(0) ) {
			// The main camera turns the mouse position into world coordinates, and the Vector2
			// cast drops z.
			Vector2 tapPos = (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition);
			// Only taps inside this world-space rectangle (x from -3.2 to 3.2, y from -2.6 to 2.4)
			// show the effect and spawn items. Taps outside it are ignored.
			if (tapPos.y <= 2.4F && tapPos.y >= -2.6F && tapPos.x <= 3.2F && tapPos.x >= -3.2F) {
				ObjectPool.instance.GetGameObject(this.holeTapEffectPrefab, tapPos);
				// tapBallPopNum from the player status sets how many items one tap tries to add.
				// _createTapPopItem still caps that number by MAX_POP_COUNT.
				this._createTapPopItem(tapPos, StatusManager.Instance.GetStatus().tapBallPopNum);
			}
		}

		// 動画ボックスのタイマーを更新
		if (this.isCanPopVideoBox && this.videoBoxObjNum == 0)
		{
			// The saved timer is loaded the first time this block runs. Loading is keyed on the -1
			// sentinel, not on a separate flag.
			if (tempVideoBoxTimerSavedValue < 0.0F)
			{
				tempVideoBoxTimerSavedValue = SaveWrapper.GetFloat(VIDEO_BOX_TIMER_SAVE_KEY, 0.0F);
				videoBoxTimer = tempVideoBoxTimerSavedValue; // 出現させてたらタイマー復元
			}

			// The timer advances only while no video box is on screen. Time during which a box is
			// showing does not count toward the next one.
			videoBoxTimer += Time.deltaTime;

			// 指定間隔置きに出現させる
			if (this.videoBoxTimer >= videoPopIntervalSec && GetAdBoxObjNum() == 0 && !StageManager.Instance.IsCurrentStageTimeBattle() && !StageManager.Instance.IsWaitingRevenge(0)) {
				// A box needs four things: the interval has passed, no ad box of any kind is out,
				// the stage is not a time battle, and no revenge is pending. While any of these
				// blocks it, the timer keeps growing, and the box pops on the first frame they all
				// hold.
				this._popViedoBoxObj();
				SaveWrapper.SetFloat(VIDEO_BOX_TIMER_SAVE_KEY, 0.0F);
				videoBoxTimer = 0.0F;
				tempVideoBoxTimerSavedValue = 0.0F;
			}

			// Example: the saved value is 0 and the timer reaches 10.02, so 10.02 is written; the
			// next write comes at 20.02 or later. After a restart the timer resumes from the last
			// written value and loses at most about 10 seconds.
			if (videoBoxTimer >= tempVideoBoxTimerSavedValue + 10.0F)// 10秒置きに保存しとく
			{
				SaveWrapper.SetFloat(VIDEO_BOX_TIMER_SAVE_KEY, videoBoxTimer);
				tempVideoBoxTimerSavedValue = videoBoxTimer;
			}
		}

		// インタースティシャルのボックスのタイマーを更新
		if (this.isCanPopVideoBox && this.interstitialBoxObjNum == 0)
		{
			// Uses the same disable flag as the video box. The timer is paused while an
			// interstitial box is on screen.
			this.interstitialBoxTimer += Time.deltaTime;
			
			// 指定間隔置きに出現させる
			if (this.interstitialBoxTimer >= this.interstitialBoxInterval && GetAdBoxObjNum() == 0 && !StageManager.Instance.IsCurrentStageTimeBattle())
			{
				// PopInterstitialBox resets the timer and raises interstitialBoxObjNum. That count
				// then stops this block until MinusAdBoxObjNum lowers it.
				this.PopInterstitialBox();
			}
		}
	}

	void LateUpdate()
	{
		// Advances the tap shake by the frame time. It runs after Update, where a tap may have
		// just restarted the shake.
		this.wiggler.UpdateWiggler(Time.deltaTime);
	}

	#region // ポップ処理関連

	/// <summary>
	/// ポップの初期化処理
	/// </summary>
	private void PopInit()
	{
		// 表示されていたアイテムを復元
		this._restoreAlreadyPopObj();
		
		// 前回終了時からプレイ時間で、差の時間分玉を作る
		this._createTimeDiffObj(this.restorePopPos, POP_OBJ_DROP_TYPE.BALL_RESTORE);

		// 初期化フラグがオフだったら初期玉を生成して初期化
		if (GetPopInitFlag() == false)
		{
			// 通常玉とクリティカル玉を作る
			this._createNewObj(GetNormalBallPrefab(), this.INIT_NORMAL_BALL_POP_COUNT, this.restorePopPos, POP_OBJ_DROP_TYPE.BALL_RESTORE);
			// Saved items are restored first, so the time-diff spawn counts them against the cap.
			// The initial batch is added only while the saved init flag is false, which is the
			// case on first play of a dungeon or after ResetAllPopData. This batch is not checked
			// against MAX_POP_COUNT, and with the critical count at its default of 0,
			// _createNewObj returns without spawning any critical balls.
			this._createNewObj(GetCriticalBallPrefab(), this.INIT_CRITICAL_BALL_POP_COUNT, this.restorePopPos, POP_OBJ_DROP_TYPE.BALL_RESTORE);

			// 初期化フラグを立てる
			SetPopInitFlag(true);
		}

		// 初期化完了フラグを立てる
		this.isInitDone = true;
	}

	/// <summary>
	/// 前回終了時からのプレイデータの差分の時間に基づいて玉を生成する処理
	/// </summary>
	private void _createTimeDiffObj(Vector3 pos, POP_OBJ_DROP_TYPE dropType)
	{
		// Example: 95 s have passed with a 10 s interval, so popNum is 9. If 75 items are already
		// out and the cap is 80, only 5 are created. The date is then set to now, so the 5 s left
		// over are dropped.
		double passedSec = GetPassedSecFromLastPopDate();
		float ballPopIntervalSec = StatusManager.Instance.GetStatus().ballPopIntervalSec;
		
		// ポップ間隔以上経ってたら
		if (passedSec >= ballPopIntervalSec)
		{
			// When stage state turns pop spawning off, the date below is still refreshed. The time
			// that passed is thrown away, not saved up for later.
			if( StageStateManager.Instance.IsEnable(StageStateManager.TYPE.STAGE_OBJ_POP) ) {
				// 何回表示されると計算して
				int popNum = (int)(passedSec / ballPopIntervalSec);

				// すでに出現させた数を取得して最大出現数との差から、追加で出現できる数を計算。その値までにterm的な
				int alreadyPopNum = _getAlreadyPopObjCountSum();
				// When items already fill the cap, this value is zero or negative, and
				// _createRandomNewObj returns without spawning.
				int nextPopNum = Mathf.Min(popNum, this.MAX_POP_COUNT - alreadyPopNum);

				// 計算分玉を生成
				this._createRandomNewObj(nextPopNum, pos, dropType);
			}

			// 日付を更新しておく
			UpdateLastPopDate();
		}
	}

	/// <summary>
	/// タップ時の玉の生成処理
	/// </summary>
	/// <param name="tapPos">タップした場所</param>
	/// <param name="newPopCount">生成する玉</param>
	private void _createTapPopItem(Vector3 tapPos, int newPopCount=1)
	{
		// Every accepted tap starts a shake, even when the cap stops any item from being added.
		wiggler.Initialize(0.1F, 3, new Vector3(0.02F, 0.02F, 0));

		int alreadyPopNum = _getAlreadyPopObjCountSum();
		// Limits the tap's count to the room left under the cap. A result of zero or less skips
		// spawning.
		newPopCount = Mathf.Min(newPopCount, this.MAX_POP_COUNT - alreadyPopNum);

		if (newPopCount > 0)
		{
			// Items start at the tap's x but at the default pop point's height and depth, then TAP
			// pushes them straight down.
			Vector3 diffPos = new Vector3();
			diffPos.x = tapPos.x;
			diffPos.y = defaultPopPos.y;
			diffPos.z = defaultPopPos.z;
			this._createRandomNewObj(newPopCount, diffPos, POP_OBJ_DROP_TYPE.TAP);
		}
	}

	/// <summary>
	/// ランダムにアイテムを複数作る処理
	/// </summary>
	/// <param name="count">生成数</param>
	private void _createRandomNewObj(int count, Vector3 pos, POP_OBJ_DROP_TYPE dropType)
	{
		// Each item gets its own weighted roll in _getRandomPopObjPrefab and is counted under its
		// own tag through _createNewObj.
		if (count < 1) return;

		for (int i = 0; i < count; i++)
		{
			GameObject objPrefab = this._getRandomPopObjPrefab();
			_createNewObj(objPrefab, 1, pos, dropType);
		}
	}
	
	/// <summary>
	/// 新規にポップさせるアイテムを作る処理
	/// </summary>
	/// <param name="objPrefab">生成するやつ</param>
	/// <param name="count">生成数</param>
	/// <param name="pos">生成座標</param>
	/// <param name="dropType">生成時の落ち方</param>
	private void _createNewObj(GameObject objPrefab, int count, Vector3 pos, POP_OBJ_DROP_TYPE dropType)
	{
		// The prefab's tag names the saved count that is increased. Only tags in GetAllPopObjTag
		// are later summed for the cap or restored.
		if (count < 1) return;
		
		this._createObj(objPrefab, count, pos, dropType);

		this._addAlreadyPopObjCount(objPrefab.tag, count);
	}

	/// <summary>
	/// コインの玉を作る処理
	/// </summary>
	private void _createNewCoinObj(GameObject objPrefab, int count, Vector3 pos, POP_OBJ_DROP_TYPE dropType, BigInteger moneyPerCoin)
	{
		if (count < 1) return;

		// Coins use the path that returns a list, so each spawned coin can be given its value. The
		// list is the shared tempCreateObjList and must be read before the next call that returns
		// a list.
		var popCoinList = this._createObj(objPrefab, count, pos, dropType, true);

		this._addAlreadyPopObjCount(objPrefab.tag, count); // コインの数を追加する

		// コインの値を追加しておく
		var tempMoneyPerCoinStr = moneyPerCoin.ToString();
		// The saved value list is loaded once, grown in memory by one string per coin, and written
		// back once after the loop. _restoreAlreadyPopObj later hands these values out in order.
		var valueList = GetCoinValueList();

		// 値を更新
		for (int i = 0; i < popCoinList.Count; i++)
		{
			GameObject each = popCoinList[i];

			Coin each_Coin = each.GetComponent<Coin>();
			each_Coin.SetValue(moneyPerCoin);
			valueList.Add(tempMoneyPerCoinStr);
		}

		// リスト保存処理
		SetCoinValueList(valueList);
	}

	/// <summary>
	/// 実際にアイテムを作成して返す処理
	/// </summary>
	/// <param name="objPrefab">生成するやつ</param>
	/// <param name="count">生成数</param>
	/// <param name="pos">生成位置</param>
	/// <param name="dropType">生成時の落ち方</param>
	/// <param name="isReturnObjList">生成したリストを返すならtrue</param>
	private List<GameObject> _createObj(GameObject objPrefab, int count, Vector3 pos, POP_OBJ_DROP_TYPE dropType, bool isReturnObjList = false)
	{
		if (count < 1) return this.tempCreateObjList;

		// The shared list is cleared and filled only when isReturnObjList is true. Callers that
		// pass false get the list back unchanged and do not use it.
		if (isReturnObjList)
		{
            tempCreateObjList.Clear();
        }

		Vector3 newPopPos = pos;
		Vector2 velocity = new Vector2();
		Quaternion quaternion = Quaternion.identity;

		for (int i = 0; i < count; i++)
		{
			// 毎回座標リセット
			newPopPos = pos;
			velocity = Vector2.zero;
			quaternion = Quaternion.identity;

			// ドロップの種類に応じて毎回座標修正
			switch (dropType)
			{
			case POP_OBJ_DROP_TYPE.BALL_NORMAL:
				newPopPos.x += Random.Range(-2.5f, 2.5f); // xに基づき生成数ちょっとずつずらしていく
				quaternion = Quaternion.Euler(0.0F, 0.0F, Random.Range(-180.0F, 180.0F));
				velocity = new Vector2(Random.Range(-1.5F, 1.5F), 0.0F);
				break;
				
			// Restored items scatter within a 2 by 2 square around the point, with no spin and no
			// push.
			case POP_OBJ_DROP_TYPE.BALL_RESTORE:
				newPopPos.x += Random.Range(-1.0F, 1.0F);
				newPopPos.y += Random.Range(-1.0F, 1.0F);
				break;
				
			case POP_OBJ_DROP_TYPE.ENEMY:
				// Enemy drops start exactly at the point and are thrown up to 3 to either side and
				// 3 to 5 upward.
				velocity = new Vector2(Random.Range(-3.0F, 3.0F), Random.Range(3.0F, 5.0F));
				break;
				
			case POP_OBJ_DROP_TYPE.TAP:
				newPopPos.x += Random.Range(-0.1F, 0.1F);
				newPopPos.y += Random.Range(-0.1F, 0.1F);
                // Tap items jitter by up to 0.1 and are pushed straight down at 7 units per
                // second.
                velocity = new Vector2(0f, -7f);
				break;
			// Ad boxes shift only sideways, by up to 2.5, with no spin or push.
			case POP_OBJ_DROP_TYPE.AD_BOX:
				newPopPos.x += Random.Range(-2.5F, 2.5F);
				break;
			case POP_OBJ_DROP_TYPE.REPLACE:
				newPopPos.x += Random.Range(-0.1F, 0.1F);
				newPopPos.y += Random.Range(-0.1F, 0.1F);
				break;
			default:
				// 回転も速度もしない
				break;
			}

			// 該当ポップ位置にアイテムを生成して、
			GameObject tempObj = ObjectPool.instance.GetGameObject(objPrefab, (Vector2)newPopPos);

			// Rotation and velocity are set on every spawn, which overwrites state left on a
			// pooled object from its earlier use.
			tempObj.transform.rotation = quaternion;
			// 指定の速度をセット
			tempObj.GetComponent<Rigidbody2D>().velocity = velocity;

			if (isReturnObjList)
			{
				this.tempCreateObjList.Add(tempObj);
			}
		}

		return this.tempCreateObjList;
	}

	/// <summary>
	/// 動画ボックスを出す処理
	/// </summary>
	private void _popViedoBoxObj(string type="")
	{
		GameObject popPrefab = null;

		switch (type)
		{
		case "normal":
			popPrefab = GetNormalVideoBoxPrefab();
			break;
		case "special":
			popPrefab = GetSpecialVideoBoxPrefab();
			break;
		default:

			// 20%の確率で、1日以上経っていたらスペシャル動画ボックスを出す
			int tempRand = UnityEngine.Random.Range(0, 100);

			// For an unlisted type, roll 0 to 99. Below 20 (a 20% chance), and if at least 86400 s
			// (one day) have passed since a special box was last tapped, the special box appears;
			// otherwise the normal one does.
			if ( tempRand < 20 && GetPassedSecFromSpVideoBoxUseDate() >= 86400) {
				popPrefab = GetSpecialVideoBoxPrefab();
			} else {
				popPrefab = GetNormalVideoBoxPrefab();
			}
			break;
		}

		// Every box, normal or special, and forced or timed, raises videoBoxObjNum. That pauses
		// the video timer in Update until MinusAdBoxObjNum lowers it.
		this._createObj(popPrefab , 1, defaultPopPos, POP_OBJ_DROP_TYPE.AD_BOX);
		this.videoBoxObjNum++;
	}

	// 画面に動画ボックスアイテムが表示されていなかったら出す処理
	public void PopVideoBoxIfNotExist(string type = "") {
		// Only a video box already on screen blocks this; interstitial and share boxes do not.
		if (this.videoBoxObjNum > 0) { return; }
		ForcePopVideoBox(type);
	}

	// 強制的に動画ボックスアイテムを表示する
	public void ForcePopVideoBox(string type = "") {
		// Spawns without checking any count, and restarts the timed cycle by writing 0 to save
		// data right away.
		this._popViedoBoxObj(type);
		SaveWrapper.SetFloat(VIDEO_BOX_TIMER_SAVE_KEY, 0.0F);
		videoBoxTimer = 0.0F;
		tempVideoBoxTimerSavedValue = 0.0F; // セーブに影響を与えないようにしておく
	}

	// インタースティシャルが見つけたらすぐ発動する処理
	public void PopInterstitialBox() {
		this._popInterstitialBoxObj();
		// The timer restarts here, and again in MinusAdBoxObjNum when the box is removed.
		this.interstitialBoxTimer = 0;
	}

	// インタースティシャル版のボックスを出す処理
	private void _popInterstitialBoxObj() {
		GameObject popPrefab = GetInterstitialAdBoxPrefab();
		this._createObj(popPrefab , 1, defaultPopPos, POP_OBJ_DROP_TYPE.AD_BOX);
		// The box is not added to any saved tally, so it is not restored after a restart.
		this.interstitialBoxObjNum++;
	}

	// 共有ボックスを最後に表示してから、指定時間以上経っていたら
	public void CheckAndPopShareBox() {
		// Requires at least 86400 s (one day) since a share box was last shown. The date updates
		// when the box appears, not when it is tapped.
		if (GetPassedSecFromShareBoxPopDate() >= 86400)
		{
			this._popShareBoxObj();
		}
	}

	// 強制的に共有ボックス表示
	public void ForcePopShareBox() {
		this._popShareBoxObj();
	}

	// 共有ボックスを出す処理
	private void _popShareBoxObj() {
		GameObject popPrefab = GetShareBoxPrefab();
		this._createObj(popPrefab , 1, defaultPopPos, POP_OBJ_DROP_TYPE.AD_BOX);
		this.shareBoxObjNum++;

		// The share date is stored under a fixed key, so the one-day wait is shared by all
		// dungeons.
		UpdateShareBoxPopDate();
	}


	// ランダムなポップアイテム
	private GameObject _getRandomPopObjPrefab()
	{
		// いろいろ用意して

		// ここで、それ以外の奴を乱数に応じて取得するようにする
		PopWeightData popWeight = new PopWeightData();
		// Both weights are read from the player status on every roll.
		popWeight.nomralBallPopWeight = StatusManager.Instance.GetStatus().ballNormalPopWeight;
		popWeight.criticalBallPopWeight = StatusManager.Instance.GetStatus().ballCriticalPopWeight;
		
		popWeight.coinPopWeight = 0;
		
		// 乱数を作ってそれぞれを返しておく
		int totalWeight = 0;
		totalWeight += popWeight.nomralBallPopWeight;
		if (isCanPopBallCritical)
		{
			totalWeight += popWeight.criticalBallPopWeight;
		}
		totalWeight += popWeight.coinPopWeight;

		// Example: normal weight 90 and critical weight 10 give a total of 100, so rolls 0 to 89
		// pick normal and 90 to 99 pick critical. With critical disabled the total is 90 and
		// critical can never be picked. If every weight is 0, Random.Range(0, 0) returns 0 and the
		// fallback returns a normal ball.
		int randNum = Random.Range(0, totalWeight);

		if (popWeight.nomralBallPopWeight > randNum)
		{
			return GetNormalBallPrefab();
		}

		if (popWeight.nomralBallPopWeight + popWeight.criticalBallPopWeight > randNum)
		{
			return GetCriticalBallPrefab();
		}

		if (popWeight.nomralBallPopWeight + popWeight.criticalBallPopWeight + popWeight.coinPopWeight > randNum)
		{
			return GetCoinPrefab(REWARD_POP_OBJ_SIZE.S);
		}

		// 該当しない場合は通常玉を返す
		return GetNormalBallPrefab();
	}

	/// <summary>
	/// アイテムを復元する処理
	/// </summary>
	private void _restoreAlreadyPopObj()
	{
		// 表示してた数を復元しつつ、その数のプレハブを作って復元する処理
		int totalCount = 0;
		// For each known tag, recreates as many objects as the saved tally says, at the restore
		// point with restore scatter. Tallies are left unchanged because those objects were
		// already counted when first spawned.
		var allObjTagList = GetAllPopObjTag();
		for (int i = 0; i < allObjTagList.Count; i++)
		{
			string objTag = allObjTagList[i];
			int objCount = _getAlreadyPopObjCountFromTag(objTag);
			if (objCount > 0)
			{
				totalCount += objCount;

				// ポップアイテムリストから同じ値のポップを実装する
				if (objTag != "coin_s")
				{
					this._createObj(GetObjPrefabFromTag(objTag), objCount, this.restorePopPos, POP_OBJ_DROP_TYPE.BALL_RESTORE);
				}
				else
				{
					// Small coins are rebuilt through the list-returning path and given saved
					// values by index. Coins beyond the end of the saved list keep whatever value
					// their Coin component already had.
					var coinList = this._createObj(GetObjPrefabFromTag(objTag), objCount, this.restorePopPos, POP_OBJ_DROP_TYPE.BALL_RESTORE, true);
					var valueList = GetCoinValueList();

					// 生成した数分個別に値を修正
					for (int j = 0; j < coinList.Count; j++)
					{
						GameObject each = coinList[j];

						Coin each_Coin = each.GetComponent<Coin>();
						if (j < valueList.Count)
						{
							each_Coin.SetValue(valueList[j]);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// 出現中のポップアイテム数を取得する
	/// </summary>
	private int _getAlreadyPopObjCountSum()
	{
		int sum = 0;
		var allObjTagList = GetAllPopObjTag();
		for (int i = 0; i < allObjTagList.Count; i++)
		{
			string objTag = allObjTagList[i];
			// Sums the saved tallies over the fixed tag list. Tags outside GetAllPopObjTag, and
			// all ad boxes, never count toward the cap.
			sum += _getAlreadyPopObjCountFromTag(objTag);
		}

		return sum;
	}

	public int GetAlreadyPopObjCountSum() {
		return _getAlreadyPopObjCountSum ();
	}

	/// <summary>
	/// tagからPopする数を取得する
	/// </summary>
	private int _getAlreadyPopObjCountFromTag(string tag)
	{
		int objCount = GetAlreadyPopCount(tag);
		
		// A negative saved value is treated as 0.
		return Mathf.Max(objCount, 0);
	}

	/// <summary>
	/// tagからPopする数を修正する
	/// </summary>
	private void _addAlreadyPopObjCount(string tag, int addNum=1)
	{
		// Reads, adds to and writes back the saved tally, with no upper limit applied here.
		int curCount = _getAlreadyPopObjCountFromTag(tag);
		int newCount = curCount + addNum;
		
		SetAlreadyPopCount(tag, newCount);
	}

	/// <summary>
	/// tagからPopする数を減らしつつ玉の残りが減ってる事を外部に通達する判定を行う処理
	/// </summary>
	public void minusAlreadyPopObjCount(string tag, int minusNum = 1)
	{
		// popオブジェクトの数を減らす
		int newCount = Mathf.Max(_getAlreadyPopObjCountFromTag(tag) - minusNum, 0);
		// Never stored below 0. Example: a tally of 1 minus 3 is stored as 0.
		SetAlreadyPopCount(tag, newCount);

		// 残りが少なくなったらダイアログのために報告しとく
		if ( newCount < 2 && _getAlreadyPopObjCountSum() < 2 ) {
			SpecialDialogManager.Instance.CheckAndDispDialog(SpecialDialogManager.TIMING_TYPE.POP_OBJ_MIN);
		}
	}
	#endregion

	#region // 通知系処理

	private void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus)
		{

		}
		else
		{
            // Only resume is handled. It makes the next Update drop the time spent paused as
            // backlog at the restore point with restore scatter.
            this.isResumed = true;
        }
	}

	#endregion

	#region // アイテムのPrefab関連処理

	/// <summary>
	/// 玉のプレハブを取得
	/// </summary>
	private GameObject GetNormalBallPrefab()
	{
		// Prefabs are loaded from Resources by path on every call. Each prefab's tag is the key
		// that the per-tag counts use.
		return (GameObject) Resources.Load("Prefab/pop_obj/ball_normal");
	}

	/// <summary>
	/// クリティカル玉のプレハブを取得
	/// </summary>
	/// <returns></returns>
	private GameObject GetCriticalBallPrefab()
	{
		return (GameObject) Resources.Load("Prefab/pop_obj/ball_critical");
	}

	/// <summary>
	/// コインのプレハブを取得
	/// </summary>
	/// <returns></returns>
	private GameObject GetCoinPrefab(REWARD_POP_OBJ_SIZE size)
	{
		string path = string.Empty;
		switch (size)
		{
			case REWARD_POP_OBJ_SIZE.L:
				path = "coin_l";
				break;
			case REWARD_POP_OBJ_SIZE.M:
				path = "coin_m";
				break;
			case REWARD_POP_OBJ_SIZE.S:
			default:
				path = "coin_s";
				break;
		}
		// Any size other than L or M falls back to coin_s.
		return (GameObject) Resources.Load("Prefab/pop_obj/" + path);
	}

	/// <summary>
	/// 遺物のプレハブを取得
	/// </summary>
	/// <returns></returns>
	private GameObject GetRelicPrefab(REWARD_POP_OBJ_SIZE size)
	{
		string path = string.Empty;
		switch (size)
		{
			case REWARD_POP_OBJ_SIZE.L:
				path = "relic_l";
				break;
			case REWARD_POP_OBJ_SIZE.M:
				path = "relic_m";
				break;
			case REWARD_POP_OBJ_SIZE.S:
			default:
				path = "relic_s";
				break;
		}
		return (GameObject) Resources.Load("Prefab/pop_obj/" + path);
	}

	/// <summary>
	/// ノーマル動画広告ボックスのプレハブを取得
	/// </summary>
	/// <returns></returns>
	private GameObject GetNormalVideoBoxPrefab()
	{
		return (GameObject) Resources.Load("Prefab/pop_obj/ad_box_video_normal");
	}
	
	/// <summary>
	/// スペシャル動画広告ボックスのプレハブを取得
	/// </summary>
	/// <returns></returns>
	private GameObject GetSpecialVideoBoxPrefab()
	{
		return (GameObject) Resources.Load("Prefab/pop_obj/ad_box_video_special");
	}

	/// <summary>
	/// インタースティシャルの広告ボックス時プレハブを取得
	/// </summary>
	/// <returns></returns>
	private GameObject GetInterstitialAdBoxPrefab()
	{
		return (GameObject) Resources.Load("Prefab/pop_obj/ad_box_interstitial");
	}

	/// <summary>
	/// 共有ボックスのプレハブを取得
	/// </summary>
	/// <returns></returns>
	private GameObject GetShareBoxPrefab()
	{
		return (GameObject) Resources.Load("Prefab/pop_obj/ad_box_share");
	}

	/// <summary>
	/// クリスタルのプレハブを取得
	/// </summary>
	private GameObject GetCrystalPrefab()
	{
		return (GameObject) Resources.Load("Prefab/pop_obj/crystal");
	}

	/// <summary>
	/// 素材の種類IDから素材のプレハブを取得
	/// </summary>
	/// <returns></returns>
	private GameObject GetMaterialPrefab(int materialId)
	{
		// The material id is zero-padded to two digits. Example: 3 becomes material_03 and 51
		// becomes material_51.
		return (GameObject)Resources.Load("Prefab/pop_obj/material_" + materialId.ToString("D2"));
	}

	/// <summary>
	/// 素材のタグから素材のプレハブを取得
	/// </summary>
	/// <returns></returns>
	private GameObject GetMaterialPrefab(string tag)
	{
		// The tag itself is the prefab name under Prefab/pop_obj.
		return (GameObject)Resources.Load("Prefab/pop_obj/" + tag);
	}

	/// ----------- それ以外

	/// <summary>
	/// 全ポップアイテムの種類のタグ
	/// </summary>
	/// <returns></returns>
	private List<string> GetAllPopObjTag()
	{
		// The fixed list of tags whose counts are saved, restored, summed and reset. Box spawns go
		// through _createObj without adding to any count, so they are not covered here.
		List<string> result = new List<string>();
		result.Add("ball_normal");
		result.Add("ball_critical");
		result.Add("coin_s");
		result.Add("coin_m");
		result.Add("coin_l");
		result.Add("relic_s");
		result.Add("relic_m");
		result.Add("relic_l");
		result.Add("crystal");
		result.Add("material_01");
		result.Add("material_02");
		result.Add("material_03");
		result.Add("material_04");
		result.Add("material_05");
		result.Add("material_51");
		result.Add("material_52");

		return result;
	}

	/// <summary>
	/// 全ポップアイテムの中からタグ値で見つけたやつ返す
	/// </summary>
	/// <returns></returns>
	private GameObject GetObjPrefabFromTag(string tag)
	{
		// Maps a saved tag back to its prefab for restoring.
		switch (tag)
		{
			case "ball_normal":return GetNormalBallPrefab();
			case "ball_critical":return GetCriticalBallPrefab();
			case "coin_s":return GetCoinPrefab(REWARD_POP_OBJ_SIZE.S);
			case "coin_m":return GetCoinPrefab(REWARD_POP_OBJ_SIZE.M);
			case "coin_l":return GetCoinPrefab(REWARD_POP_OBJ_SIZE.L);
			case "relic_s":return GetRelicPrefab(REWARD_POP_OBJ_SIZE.S);
			case "relic_m":return GetRelicPrefab(REWARD_POP_OBJ_SIZE.M);
			case "relic_l":return GetRelicPrefab(REWARD_POP_OBJ_SIZE.L);
			case "ad_box_video_normal":return GetNormalVideoBoxPrefab();
			case "ad_box_video_special":return GetSpecialVideoBoxPrefab();
			case "crystal":return GetCrystalPrefab();
			case "material_01":
			case "material_02":
			case "material_03":
			case "material_04":
			case "material_05":
			case "material_51":
			case "material_52":return GetMaterialPrefab(tag);
			// Any unknown tag falls back to the normal ball prefab.
			default:return GetNormalBallPrefab();
		}
	}

	#endregion
	#region // 他のクラスから呼び出してアイテムを落とす用の処理

	/// <summary>
	/// 報酬アイテムを落とす処理
	/// </summary>
	/// <param name="type">報酬アイテムのタイプ</param>
	/// <param name="count">生成数</param>
	/// <param name="moneyPerCoin">コインの値。コイン生成以外時はnull</param>
	public void PopRewardObj(REWARD_POP_OBJ_TYPE type, int count, Vector2 popPos, BigInteger moneyPerCoin=null) {
		// This overload, which takes a position, drops items with REPLACE jitter. The overload
		// below drops from the enemy point with ENEMY velocity.
		this.PopRewardObj(type, count, popPos, POP_OBJ_DROP_TYPE.REPLACE, moneyPerCoin);
	}
	public void PopRewardObj(REWARD_POP_OBJ_TYPE type, int count, BigInteger moneyPerCoin=null) {
		this.PopRewardObj(type, count, enemyDropPopPos, POP_OBJ_DROP_TYPE.ENEMY, moneyPerCoin);
	}
	public void PopRewardObj(REWARD_POP_OBJ_TYPE type, int count, Vector2 popPos, POP_OBJ_DROP_TYPE dropType, BigInteger moneyPerCoin=null)
	{
		// 適当にサイズ違いの数を計算
		int popObjCountS = count % REWARD_POP_OBJ_M_VALUE;
		// Splits count by decimal digit. Example: 234 gives S 4, M 3 and L 2. Only relics use this
		// split; coins spawn as count small coins and crystals as count crystals.
		int popObjCountM = count % REWARD_POP_OBJ_L_VALUE / REWARD_POP_OBJ_M_VALUE;
		int popObjCountL = count / REWARD_POP_OBJ_L_VALUE;
		
		switch (type)
		{
		case REWARD_POP_OBJ_TYPE.CRYSTAL:
			// Reward spawns are counted under their tag but are not limited by MAX_POP_COUNT.
			this._createNewObj(GetCrystalPrefab(), count, popPos, dropType);
			break;
		case REWARD_POP_OBJ_TYPE.RELIC:
			// 各サイズの遺物を生成
			if (popObjCountS > 0){ this._createNewObj(GetRelicPrefab(REWARD_POP_OBJ_SIZE.S), popObjCountS, popPos, dropType); }
			if (popObjCountM > 0){ this._createNewObj(GetRelicPrefab(REWARD_POP_OBJ_SIZE.M), popObjCountM, popPos, dropType); }
			if (popObjCountL > 0){ this._createNewObj(GetRelicPrefab(REWARD_POP_OBJ_SIZE.L), popObjCountL, popPos, dropType); }
			break;
		default:
		// default is grouped with COIN, so any other type value also spawns small coins.
		case REWARD_POP_OBJ_TYPE.COIN:
			// 小サイズのコインを生成
			this._createNewCoinObj(GetCoinPrefab(REWARD_POP_OBJ_SIZE.S), count, popPos, dropType, moneyPerCoin);
			break;
		}
	}

	/// <summary>
	/// 通常玉を指定数落とす処理
	/// </summary>
	/// <param name="count"></param>
	public void PopNormalBall(int count = 1)
	{
		// Adds to the saved tally without checking MAX_POP_COUNT.
		this._createNewObj(GetNormalBallPrefab(), count, defaultPopPos, POP_OBJ_DROP_TYPE.BALL_NORMAL);
	}

	/// <summary>
	/// クリティカル玉を指定数落とす処理
	/// </summary>
	/// <param name="count"></param>
	public void PopCriticalBall(int count = 1)
	{
		this._createNewObj(GetCriticalBallPrefab(), count, defaultPopPos, POP_OBJ_DROP_TYPE.BALL_NORMAL);
	}

	/// <summary>
	/// 素材系ポップアイテムを出す処理
	/// </summary>
	public void PopMaterialObj(int materialId, int count=1)
	{
		// Enemy drop with an upward throw. The count is saved under material_NN and is restored
		// only if that tag is in GetAllPopObjTag.
		this._createNewObj(GetMaterialPrefab(materialId), count, enemyDropPopPos, POP_OBJ_DROP_TYPE.ENEMY);
	}
	#endregion
	#region // 各PopObjのためのGetSet関連処理

	/// <summary>
	/// 玉が満タン状態になるまでの秒数を返す
	/// </summary>
	/// <returns></returns>
	public double GetRemainSecToBallFull()
	{
		// 現在出現してる玉の残りの数と、玉を作るまでの秒数を計算して返せば良いかな
		int popNum = MAX_POP_COUNT - _getAlreadyPopObjCountSum();
		// Example: a cap of 80, 50 items out and an interval of 10 give 300 s. The interval is the
		// master BALL_POP_INTERVAL_SEC, not the status value that spawning uses. The result is
		// negative when the count is above the cap.
		return popNum * ConstMasterManager.Instance.Get("BALL_POP_INTERVAL_SEC");
	}

	/// <summary>
	/// 広告ボックスの出現数を獲得
	/// </summary>
	/// <returns></returns>
	public int GetAdBoxObjNum()
	{
		// Update holds back both timed boxes while this total is above 0.
		return videoBoxObjNum + interstitialBoxObjNum + shareBoxObjNum;
	}

	/// <summary>
	/// 広告ボックスの生成数を減らす
	/// </summary>
	/// <param name="type"></param>
	public void MinusAdBoxObjNum(AdBoxObj.AD_BOX_TYPE type, bool isTap = true)
	{
		switch (type) {
			case AdBoxObj.AD_BOX_TYPE.INTERSTITIAL:
				interstitialBoxObjNum--;
				// Removing an interstitial box also restarts its interval.
				interstitialBoxTimer = 0;
				break;
			case AdBoxObj.AD_BOX_TYPE.VIDEO_NORMAL:
			case AdBoxObj.AD_BOX_TYPE.VIDEO_SPECIAL:
				videoBoxObjNum--;
                if (videoBoxObjNum < 0) {
                    videoBoxObjNum = 0;
                }
				// Restarts only the in-memory timer. The saved timer and
				// tempVideoBoxTimerSavedValue keep their values.
				videoBoxTimer = 0;

				// スペシャル動画ボックスの最終処理日更新
				if (type == AdBoxObj.AD_BOX_TYPE.VIDEO_SPECIAL) {
					// The special box date is updated only when isTap is true, so a box removed
					// without a tap does not start the one-day wait.
					if (isTap) {
						UpdateSpVideoBoxUseDate();
					}
				}
				break;
			case AdBoxObj.AD_BOX_TYPE.SHARE:
				shareBoxObjNum--;
				if (shareBoxObjNum < 0) {
					shareBoxObjNum = 0;
				}
				break;
		}
	}

	/// <summary>
	/// 通常玉をクリティカル玉に変化させる処理
	/// </summary>
	/// <param name="per">0-100の割合</param>
	public void ChangeBallToCriticalBall(int per)
	{
		this.ChangeTagObjToCriticalBall("ball_normal", per);
	}

	/// <summary>
	/// コインをクリティカル玉に変化させる処理
	/// </summary>
	/// <param name="per">0-100の割合</param>
	public void ChangeCoinToCriticalBall(int per)
	{
		this.ChangeTagObjToCriticalBall("coin_s", per);
	}
	
	private void ChangeTagObjToCriticalBall( string changeObjTag, int per)
	{
		// 検索
		GameObject[] changeObjArr = GameObject.FindGameObjectsWithTag(changeObjTag);
		int changeObjArrLength = changeObjArr.Length;
		
		// Example: 7 objects at 30% give 7 * 30 / 100 = 2 by integer division. 1 object at 10%
		// gives 0, which is raised to 1. A per above 100 is capped at the object count.
		int changeCount = changeObjArrLength * per / 100;
		if (changeCount < 1 && changeObjArrLength > 0)
		{
			changeCount = 1;
		}
		if (changeCount > changeObjArrLength)
		{
			changeCount = changeObjArrLength;
		}
		
		// クリティカル玉のプレハブを設定しておく
		GameObject criticalPrefab = GetCriticalBallPrefab();
		
		for (int i = 0; i < changeCount; i++)
		{
			GameObject changeObj = changeObjArr[i];
			// 対象がコインだったら値も削除
			if (changeObjTag == "coin_s")
			{
				// For a coin, one saved entry equal to its value is removed, which keeps the saved
				// list the same length as the coins on screen.
				BigInteger tempValue = changeObj.GetComponent<Coin>().GetValue();
				this.DelFromCoinValueList(tempValue);
			}

			// クリティカル玉のPrefabを作ると同時に、存在していた通常玉を消す処理
			ObjectPool.instance.GetGameObject(criticalPrefab, (Vector2)changeObj.transform.position, changeObj.transform.localRotation);
			
			// The old object goes back to the pool with no delay. The critical ball that replaces
			// it keeps the position and local rotation but gets no velocity.
			ObjectPool.instance.ReleaseGameObject(changeObj, 0.0f);
		}
		
		// 普通の玉減らすのとクリティカル玉増やす
		minusAlreadyPopObjCount(changeObjTag, changeCount);
		_addAlreadyPopObjCount("ball_critical", changeCount);
	}

	#endregion

	#region // セーブ・ロード系メソッド群

	/// <summary>
	/// ポップ表示数を取得する処理
	/// </summary>
	/// <returns>表示数</returns>
	private int GetAlreadyPopCount(string tag)
	{
		// Returns 0 for a tag that has never been saved.
		return SaveWrapper.GetInt(GetAlreadyPopCountSaveKey(tag), 0);
	}

	/// <summary>
	/// ポップ表示数を保存する処理
	/// </summary>
	/// <param name="tag">保存先見分けタグ</param>
	/// <param name="setNum">セットする値</param>
	private void SetAlreadyPopCount(string tag, int setNum)
	{
		SaveWrapper.SetInt(GetAlreadyPopCountSaveKey(tag), setNum);
	}

	/// <summary>
	/// 表示数保存のセーブキーを獲得
	/// </summary>
	/// <param name="tag">保存先見分けタグ</param>
	/// <returns>表示数保存のセーブキー</returns>
	private string GetAlreadyPopCountSaveKey(string tag)
	{
        _sb.Length = 0;
        // The key is ALREADY_POP_COUNT_SAVE_KEY, an underscore, the tag and then the dungeon id.
        // Example: ball_normal in dungeon 2 gives ALREADY_POP_COUNT_SAVE_KEY_ball_normal2, so each
        // dungeon keeps its own tallies.
        return _sb.Append(ALREADY_POP_COUNT_SAVE_KEY).Append("_")
			.Append(tag)
			.Append(GlobalSaveDataManager.Instance.GetCurrentDungeonId().ToString())
			.ToString();
	}

	/// <summary>
	/// 最終ポップ日時から経過した秒数を計算
	/// 年またいで長時間使用してないと正しく動かないので注意
	/// </summary>
	/// <returns></returns>
	private double GetPassedSecFromLastPopDate()
	{
		// This call passes true, while the share box and special box checks pass false.
		return SaveWrapper.GetPassedSec(GetLastPopDateSaveKey(), true);
	}

	/// <summary>
	/// 最終ポップ日時の更新
	/// </summary>
	private void UpdateLastPopDate()
	{
		// Called only when at least one interval has passed, so time shorter than one interval
		// keeps building across frames.
		SaveWrapper.SetDateNow(GetLastPopDateSaveKey());
	}
	
	/// <summary>
	/// 最終ポップ日時のセーブキーを獲得
	/// </summary>
	/// <returns></returns>
	private string GetLastPopDateSaveKey()
	{
        _sb.Length = 0;
        // The dungeon id is appended with no separator, giving one pop date per dungeon.
        return _sb.Append(POP_DATE_SAVE_KEY).Append(GlobalSaveDataManager.Instance.GetCurrentDungeonId().ToString()).ToString();
	}
	
	/// <summary>
	/// 初期化完了フラグの取得処理
	/// </summary>
	/// <returns>保存されてる初期化完了フラグ値（保存されていない場合は0）</returns>
	private bool GetPopInitFlag()
	{
		return SaveWrapper.GetBool(GetPopInitFlagSaveKey());
	}
	
	/// <summary>
	/// 初期化フラグの保存
	/// </summary>
	/// <param name="value">保存するフラグ値</param>
	private void SetPopInitFlag(bool value)
	{
		SaveWrapper.SetBool(GetPopInitFlagSaveKey(), value);
	}
	
	/// <summary>
	/// 初期化フラグのキー文字列を取得
	/// </summary>
	/// <returns>初期化フラグのキー</returns>
	private string GetPopInitFlagSaveKey()
	{
		// Per dungeon, so each dungeon gets its own initial batch.
		return POP_INIT_FLAG_NAME + GlobalSaveDataManager.Instance.GetCurrentDungeonId().ToString();
	}


	/// <summary>
	/// 最終共有日時から経過した秒数を計算
	/// 年またいで長時間使用してないと正しく動かないので注意
	/// </summary>
	/// <returns></returns>
	private double GetPassedSecFromShareBoxPopDate()
	{
		// The share and special box dates use fixed keys with no dungeon id, so every dungeon
		// shares them.
		return SaveWrapper.GetPassedSec(SHARE_BOX_POP_DATE_SAVE_KEY, false);
	}

	/// <summary>
	/// 共有ボックス出現日時の更新
	/// </summary>
	private void UpdateShareBoxPopDate()
	{
		SaveWrapper.SetDateNow(SHARE_BOX_POP_DATE_SAVE_KEY);
	}

	/// <summary>
	/// 最終スペシャル動画ボックス使用日時から経過した秒数を計算
	/// 年またいで長時間使用してないと正しく動かないので注意
	/// </summary>
	/// <returns></returns>
	private double GetPassedSecFromSpVideoBoxUseDate()
	{
		return SaveWrapper.GetPassedSec(LAST_SP_VIDEO_BOX_USE_DATE_SAVE_KEY, false);
	}
	
	/// <summary>
	/// スペシャル動画ボックス使用日時の更新
	/// </summary>
	private void UpdateSpVideoBoxUseDate()
	{
		SaveWrapper.SetDateNow(LAST_SP_VIDEO_BOX_USE_DATE_SAVE_KEY);
	}

	
	/// <summary>
	/// コインの値リストを獲得
	/// 多くの情報が入るとパフォーマンスが不安だな・・・
	/// </summary>
	/// <returns></returns>
	private List<string> GetCoinValueList()
	{
		// Coin values for the current dungeon, stored as decimal strings in spawn order.
		return SaveWrapper.GetStringList(GetCoinValueListSaveKey());
	}

	/// <summary>
	/// コインの値リストを保存
	/// 多くの情報が入るとパフォーマンスが不安だな・・・
	/// </summary>
	private void SetCoinValueList(List<string> valueList)
	{
		SaveWrapper.SetStringList(GetCoinValueListSaveKey(), valueList);
	}
	
	/// <summary>
	/// コインの値保存のセーブキーを獲得
	/// </summary>
	/// <returns>コインの値保存のセーブキー</returns>
	private string GetCoinValueListSaveKey()
	{
        _sb.Length = 0;
        return _sb.Append(COIN_VALUE_LIST_SAVE_KEY).Append(GlobalSaveDataManager.Instance.GetCurrentDungeonId().ToString()).ToString();
	}
	
	/// <summary>
	/// コインの値を1個削除
	/// </summary>
	public void DelFromCoinValueList(BigInteger value)
	{
		// Removes only the first entry whose string matches, so a repeated value loses one entry
		// per call. If nothing matches, the list is saved back unchanged.
		string valueStr = value.ToString();
		List<string> valueList = GetCoinValueList();
		for (int i = 0; i < valueList.Count; i++) {
			if (valueList [i] == valueStr) {
				valueList.RemoveAt(i);
				break;
			}
		}
		SetCoinValueList(valueList);
	}
	//////////////////////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// すべてのポップデータをリセットする
	/// </summary>
	public void ResetAllPopData()
	{
		// 各ポップの数を0
		var allObjTagList = GetAllPopObjTag();
		for (int i = 0; i < allObjTagList.Count; i++)
		{
			string objTag = allObjTagList[i];
			// Sets every tag's tally to 0, empties the coin values and clears the init flag, so
			// the initial batch is created again the next time PopInit runs for this dungeon.
			// Dates, box timers and objects already on screen are left as they are.
			SetAlreadyPopCount(objTag, 0);
		}
		SetCoinValueList(new List<string>());
		SetPopInitFlag(false);
	}

	#endregion
}
