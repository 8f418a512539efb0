/*
 * Runs the stage loop for the current dungeon. It builds or restores the current stage's data,
 * applies that stage's background, effects, music and timer UI, and has EnemyManager spawn the
 * enemy. When the enemy leaves, it advances to the next stage. Progress flags are stored per
 * dungeon in SaveWrapper: enemy present, waiting for revenge, remaining seconds, stage data, the
 * record-notice stage, the last lost stage and the video use count. Start restores a live enemy,
 * restores the revenge-waiting screen, or calls InitStage. Boss stages count down in Update; a
 * timeout leads to OnLostBoss and a revenge wait that only StartRevenge ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using System;
using System.Linq;

public class StageManager : MonoBehaviour {
	// 定数プロパティ
	private const string IS_EXIST_ENEMY_SAVE_KEY = "IS_EXIST_ENEMY_SAVE_KEY"; // 保存用のキー
	private const string IS_WAITING_REVENGE_SAVE_KEY = "IS_WAITING_REVENGE_SAVE_KEY"; // 保存用のキー
	private const string STAGE_REMAIN_SEC_SAVE_KEY = "STAGE_REMAIN_SEC_SAVE_KEY"; // 保存用のキー
	private const string STAGE_DATA_SAVE_KEY = "STAGE_DATA_SAVE_KEY"; // 保存用のキー
	private const string STAGE_RECORD_UPDATE_NOTICE_STAGE_SAVE_KEY = "STAGE_RECORD_UPDATE_NOTICE_STAGE_SAVE_KEY"; // 保存用のキー
	private const string LAST_LOSE_STAGE_SAVE_KEY = "LAST_LOSE_STAGE_SAVE_KEY"; // 保存用のキー
	private const string BOSS_LOSE_VIDEO_USE_COUNT_SAVE_KEY = "BOSS_LOSE_VIDEO_USE_COUNT_SAVE_KEY"; // 保存用のキー
	/// <summary>
	/// ProgressStage sets this flag when it shows the stage record notice. InitStage reads it, pops
	/// the share box once and resets it to false, so each notice gives at most one forced pop.
	/// </summary>
	private const string FORCE_POP_SHARE_BOX_STATE_SAVE_KEY = "FORCE_POP_SHARE_BOX_STATE_SAVE_KEY"; // 保存用のキー
	/// <summary>
	/// Reason name passed to StageTimer.Pause/Resume and StageStateManager Set/ClearDisableFlag
	/// during the boss intro and the boss clear canvas. Every Set under this name needs a matching
	/// Clear under the same name, or taps and auto play stay blocked.
	/// </summary>
	private const string STAGE_STATE_FLAG_NAME_BOSS_ANIMATION = "BOSS_ANIMATION"; // ステージStateのポーズ理由フラグ名
	/// <summary>
	/// Reason name for the pause and input block held during the boss defeat sequence in
	/// OnLostBoss. The callback of CheckAndDispBossLoseTutoDialog releases it.
	/// </summary>
	private const string STAGE_STATE_FLAG_NAME_OVERLAY_MENU = "OVERLAY_MENU"; // ステージStateのポーズ理由フラグ名

	// インスペクタ
	public Text enemyTitleText; // 敵タイトル
	public SpriteRenderer bgSprite; // 背景スプライト
	public SpriteRenderer groundSprite; // 地面スプライト
	public GameObject hpBox; // HPボックス
	public GameObject timerBox; // 制限時間ボックス
	public Text timerText; // 制限時間
	public Slider timerBar; // 制限時間バー
	public GameObject storyRemainNumBox; // ストーリー残りNumボックス
	public Text storyRemainNumHeadText; // ストーリー残りNum用先頭文字
	public Text storyRemainNumBodyText; // ストーリー残りNum本文
	public GameObject bossRevengeTitleTextObj; // 魔神復讐タイトルテキストオブジェクト
	public GameObject bossRevengeBoxObj; // 魔神復讐ボックスオブジェクト
	public GameObject upperUiCoverObj; // 上部UI部分の隠蔽オブジェクト
	public GameObject dungeonClearPanel; // ダンジョン公略済みパネル
	public Text dungeonClearText; // ダンジョン公略済みテキスト
	/// <summary>
	/// Two markers on the timer bar. UpdateTimerBonusLinePos places them at the points where 5 and
	/// 15 seconds have elapsed, the two boss speed-bonus thresholds checked in OnWonEnemy.
	/// </summary>
	public RectTransform timerBonusLineTransform1; // 制限時間ボーナス用の線
	public RectTransform timerBonusLineTransform2; // 制限時間ボーナス用の線
	public GameObject bossStartAnimationPrefab; // ボス出現演出
	public GameObject stageClaerCanvasPrefab; // ステージクリアキャンパスプレハブ
	public GameObject effectBossLosePrefab; // ボス敗北演出プレハブ
	public GameObject fadeCoverCanvasPrefab; // フェード表示に使うキャンパスプレハブ

	// プロパティ
	private uTools.uTweenSlider timerBarTweenSlider; // 制限時間バー
	private uTools.uTweenText timerTextTweenText; // 制限時間テキスト用
	/// <summary>
	/// Can be null when the title has no TypefaceAnimator; SetStageAsset checks for that before
	/// playing it.
	/// </summary>
	private TypefaceAnimator typeFaceStart; // 敵タイトルの表示演出用
	/// <summary>
	/// The stage now in play. Most methods read it without a null check, so it must be set before
	/// SetStageAsset, Update's timer view or any reward calculation runs. StartRevenge nulls it
	/// just before InitStage rebuilds it.
	/// </summary>
	private StageData currentStageData; // 現在のステージデータ
	/// <summary>
	/// Previous stage, compared by SetStageAsset so unchanged sprites, effects and title are not
	/// reloaded. A null value forces every asset to load again; OnLostBoss and StartRevenge both
	/// lead to that.
	/// </summary>
	private StageData lastStageData; // 最後のステージデータ
	private GameObject stageEffectObj; // ステージエフェクトのオブジェクト
	private GameObject enemyEffectObj; // 敵エフェクトのオブジェクト
	/// <summary>
	/// True only while a boss limit runs. It gates the Update countdown and the time adjustment in
	/// OnApplicationPause, and it is cleared on win, loss or debug loss so the timeout fires only
	/// once.
	/// </summary>
	private bool isDuringTimeBattle; // 制限時間つき戦闘中か
	private bool isPlayVideoAfterBattle; // 戦闘終了時の動画広告を鑑賞済みか
	/// <summary>
	/// Set only when InitStage finds the next stage beyond the dungeon's max_stage; nothing in this
	/// class resets it.
	/// </summary>
	private bool isClearAllStage; // 全ステージクリアしているか
	/// <summary>
	/// Stage at which the next story plays, read once in Awake. A value below 1 means no story is
	/// pending: the remaining-count box is hidden and no story notification is registered.
	/// </summary>
	private int nextStoryPlayStage; // 次にストーリーを再生するステージの番号
	/// <summary>
	/// Stage whose clear triggers the record notice. 0 means no notice is pending; ProgressStage
	/// writes 0 after showing it once.
	/// </summary>
	private int stageRecordUpdateNoticeStage; // ステージ記録更新を知らせるステージ番号
	/// <summary>
	/// Extra stop switch for the boss countdown, checked in Update together with the status flag
	/// isBossTimerStop.
	/// </summary>
	private bool isForceBossTimerStop; // ボスのタイマーを強制停止にする

	// 定義
	private static StageManager _instance;

	// 一時領域
	private List<SystemDisableMaster> systemDisableMasterList = new List<SystemDisableMaster>();

	// ローカル変数
	private DateTime suspendDateTime = new DateTime ();

	/// <summary>
	/// シングルトンのインスタンスを取得します。
	/// </summary>
	/// <value>The instance.</value>
	public static StageManager Instance
	{
		// Returns the instance registered in Awake. If there is none yet, it creates a new
		// GameObject named StageManager, adds a StageManager component and returns that component.
		get
		{
			if (_instance == null) {
				var go = new GameObject ("StageManager");
				_instance = go.AddComponent<StageManager> ();
			}
			return _instance;
		}
	}

	public STATE state { set; get; }
	public enum STATE
	{
		NONE,
		NORMAL,
		PLAY_STORY_WAITING, // ストーリー再生待ち
		PLAY_STORY, // ストーリー再生待ち中
	}

	void Awake() {
		// Only the first instance is kept as the singleton. A later instance still runs the rest
		// of Awake on its own fields.
		if (_instance == null) {
			_instance = this;
		}
		// Caches the tween components and clears the title and story texts so nothing stale shows
		// before Start restores or builds the stage.
		this.timerBarTweenSlider = this.timerBar.GetComponent<uTools.uTweenSlider> ();
		this.timerTextTweenText = this.timerText.GetComponent<uTools.uTweenText> ();
		this.enemyTitleText.text = string.Empty;
		this.storyRemainNumBodyText.text = string.Empty;
		this.typeFaceStart = this.enemyTitleText.GetComponent<TypefaceAnimator> ();

		// ストーリー再生するストーリー番号を設定
		this.nextStoryPlayStage = SceneManager.Instance.GetNextStoryPlayStage();
		// For example, a next story stage of 0 hides the box for good in this scene; the box is
		// never shown again here, even if the value changes later.
		if (this.nextStoryPlayStage < 1) {
			this.storyRemainNumBox.SetActive (false);
		}

		// 魔神復讐中は非アクティブにしておく
		SetWaitingRevangeStageState (false);

		// ステージ記録更新を知らせるステージ番号を設定
		this.stageRecordUpdateNoticeStage = GetStageRecordUpdateNoticeStage();
	}

	void Start() {
		// Loads the system-disable list first so listeners receive it before any stage path runs.
		// InitStage loads it again for the stage it is about to build.
		UpdateSystemDisableData ();

		NewsManager.Instance.CheckAndShowPopUpNews();

		// 継続中のステージデータを復元
		if(IsExistEnemy()) {
			// 魔神復讐中は非アクティブにしておく
			SetIsWaitingRevenge (false);

			// ステージ内容を復元
			this.currentStageData = GetCurrentStageData ();
			// Restore path for a saved live enemy. The stage data comes back from SaveWrapper, and
			// SetStageAsset runs with lastStageData null, so every sprite and effect loads fresh.
			this.SetStageAsset ();
			// A nonzero limitSec marks a boss time battle. The bar and text are filled at once
			// from StageTimer, and isDuringTimeBattle resumes the Update countdown. The server
			// dialog check runs only in the untimed branch.
			if (this.currentStageData.limitSec != 0) {
				StageTimer.Instance.SetRamainSec (GetStageRemainSecSaveKey (), 0);
				UpdateStageTimerView (StageTimer.Instance.GetRemainSec (GetStageRemainSecSaveKey ()));
				this.isDuringTimeBattle = true;
			} else {
				// 制限時間戦闘の場合はダイアログチェック処理を後ろに回して表示しない
				SpecialDialogManager.Instance.CheckAndDispServerDialog (null);
			}

			// 敵の内容も復元
			EnemyManager.Instance.RestoreEnemy (this.currentStageData);
		} else if (IsWaitingRevenge ()) {
			// 魔神復讐待機中の場合は、魔神復讐時に必要な情報のみ復元
			this.currentStageData = GetCurrentStageData ();
			// Revenge-waiting path: SetStageAsset sees the saved revenge flag, so it skips the
			// enemy effect, hides the timer and stops the BGM. The revenge box is then shown, and
			// no enemy is created until StartRevenge.
			this.SetStageAsset ();
			SetWaitingRevangeStageState (true);
		} else {
			// 新規ステージに移行
			InitStage ();
		}
	}

	void Update() {			
		// All three conditions must hold for time to pass: a boss battle is running, the status
		// isBossTimerStop flag is off, and the forced stop is off. ForceProgressAndGetRemainSec
		// advances the saved timer and returns what is left.
		if (this.isDuringTimeBattle && !StatusManager.Instance.GetStatus().isBossTimerStop && !this.isForceBossTimerStop) {
			var remainSec = StageTimer.Instance.ForceProgressAndGetRemainSec (GetStageRemainSecSaveKey ());
			UpdateStageTimerView (remainSec);

			// The first frame at or below zero calls OnLostBoss, which clears isDuringTimeBattle,
			// so the loss is handled once.
			if (remainSec <= 0) {
				OnLostBoss ();
			}
		}
	}

	/// <summary>
	/// ボスタイマーの強制停止状態を設定する
	/// </summary>
	public void SetForceBossTimerStopState(bool flag) {
		// While true, Update neither advances the boss timer nor checks for a timeout; the saved
		// remaining time stays frozen.
		this.isForceBossTimerStop = flag;
	}

	/// <summary>
	/// 新規のステージ準備
	/// </summary>
	private void InitStage() {
		// The disable list is refreshed for the stage about to be built (saved current stage + 1)
		// because GetEnemyMaster reads it through IsCanAppearEnemyGold and IsCanAppearEnemyMetal.
		UpdateSystemDisableData ();

		// ステージ取得
		var stage = GlobalSaveDataManager.Instance.GetCurrentStage () + 1;

		// 最大ステージ超えチェック
		var currentDungeonMaster = DungeonManager.Instance.GetCurrentDungeonMaster ();
		// Past the last stage, for example max_stage 100 with saved stage 100, so stage is 101.
		// The clear panel covers the UI and the data for stage 100 is rebuilt for reward lookups,
		// but it is not saved and no enemy spawns. The early return also skips the forced pop
		// handling below.
		if (stage > currentDungeonMaster.max_stage) {
			// データを残しつつ敵を存在させない
			this.upperUiCoverObj.SetActive(true);
			this.dungeonClearPanel.SetActive (true);
			this.dungeonClearText.text = StringMasterManager.Instance.Get (currentDungeonMaster.max_stage_text_key);
			this.isClearAllStage = true;

			// 現在ステージデータを最大ステージで復元させる
			this.currentStageData = GetNewStageData (stage - 1);
			return;
		}

		// 古いステージ情報の保存
		this.lastStageData = this.currentStageData;

		// ステージ情報の生成
		this.currentStageData = GetNewStageData (stage); 
		// The new stage is saved before the enemy is created. The enemy-present flag is saved only
		// in the creation callback, so a restart before that point goes through InitStage again
		// instead of restoring.
		SetCurrentStageData (this.currentStageData);

		// 敵を生成してステージデータ保存
		if (this.currentStageData.enemyType != "boss") {
			// Normal, gold and metal enemies spawn at once. The saved enemy flag and the
			// stage-start dialog wait for EnemyManager's creation callback.
			SetStageAsset ();
			EnemyManager.Instance.CreateNewEnemy(this.currentStageData, delegate {
				SetIsExistEnemy(true);
				SpecialDialogManager.Instance.CheckAndDispDialog (SpecialDialogManager.TIMING_TYPE.STAGE_START);
			});

			// 即退治スキップモード
			if (Define.DEBUG_MODE && Define.DEBUG_SKIP_MODE) {
				// Debug-only shortcut that kills each new normal enemy as soon as it is requested.
				EnemyManager.Instance.ForceKillEnemey ();
			}
		} else {
			// ネイティブ広告操作を無効化
			AdManager.Instance.HideNativeAd();

			// ボスメッセージ中は一時ストップ
			StageTimer.Instance.Pause (STAGE_STATE_FLAG_NAME_BOSS_ANIMATION);
			// Boss path: the timer is paused and object taps, UI taps and pops are blocked under
			// BOSS_ANIMATION for the whole intro. The delegate passed to PlayBossStartFlow
			// releases all four.
			StageStateManager.Instance.SetDisableFlag (StageStateManager.TYPE.STAGE_OBJ_TAP, STAGE_STATE_FLAG_NAME_BOSS_ANIMATION);
			StageStateManager.Instance.SetDisableFlag (StageStateManager.TYPE.STAGE_UI_TAP, STAGE_STATE_FLAG_NAME_BOSS_ANIMATION);
			StageStateManager.Instance.SetDisableFlag (StageStateManager.TYPE.STAGE_OBJ_POP, STAGE_STATE_FLAG_NAME_BOSS_ANIMATION);
			// The title is emptied so that SetStageAsset's empty-title check rebuilds and replays
			// it after the intro, even though the stage number may match lastStageData.
			this.enemyTitleText.text = string.Empty;

			StartCoroutine(PlayBossStartFlow(delegate {
				// オートプレイを復帰させる
				StageTimer.Instance.Resume (STAGE_STATE_FLAG_NAME_BOSS_ANIMATION);
				StageStateManager.Instance.ClearDisableFlag (StageStateManager.TYPE.STAGE_OBJ_TAP, STAGE_STATE_FLAG_NAME_BOSS_ANIMATION);
				StageStateManager.Instance.ClearDisableFlag (StageStateManager.TYPE.STAGE_UI_TAP, STAGE_STATE_FLAG_NAME_BOSS_ANIMATION);
				StageStateManager.Instance.ClearDisableFlag (StageStateManager.TYPE.STAGE_OBJ_POP, STAGE_STATE_FLAG_NAME_BOSS_ANIMATION);

				SetStageAsset ();
				// The boss timer is set to the full limitSec and the countdown starts only when
				// the boss exists, so intro time is never charged against the limit.
				EnemyManager.Instance.CreateNewEnemy (this.currentStageData, delegate {
					// ボスステージ用にステージ内部存在時間をセット
					StageTimer.Instance.SetRamainSec (GetStageRemainSecSaveKey (), this.currentStageData.limitSec);

					SetIsExistEnemy (true);
					this.isDuringTimeBattle = true;

					SpecialDialogManager.Instance.CheckAndDispDialog (SpecialDialogManager.TIMING_TYPE.STAGE_START);
				});
			}));
		}

		// プレステージ回数ベースのポップ処理(ステージクリア演出を映す必要があるので残りはProgressStageインで)
		var contentsForceMasterList = ContentsForceMasterManager.Instance.GetList (GlobalSaveDataManager.Instance.GetCurrentDungeonId (), GlobalSaveDataManager.Instance.GetCurrentStage () + 1, GlobalSaveDataManager.Instance.GetPrestageCount (), "pop");
		// Applies "pop" forced-content rows for the upcoming stage at the current prestige count.
		// Each known type pops its box and increments that row's exec count; any other type is
		// ignored and not counted.
		for (var i = 0; i < contentsForceMasterList.Count; ++i) {
			var contentsForceMaster = contentsForceMasterList [i];
			switch (contentsForceMaster.type) {
			case "video_box":
				PopManager.Instance.PopVideoBoxIfNotExist ("normal");
				ContentsForceMasterManager.Instance.IncrementExecCount(contentsForceMaster.id);
				break;
			case "inst_box":
				PopManager.Instance.PopInterstitialBox ();
				ContentsForceMasterManager.Instance.IncrementExecCount(contentsForceMaster.id);
				break;
			case "share_box":
				PopManager.Instance.ForcePopShareBox ();
				ContentsForceMasterManager.Instance.IncrementExecCount(contentsForceMaster.id);
				break;
			}
		}

		// シェアボックスポップシグナルが残っていた場合、強制ポップさせる
		if (SaveWrapper.GetBool (FORCE_POP_SHARE_BOX_STATE_SAVE_KEY)) {
			// Consumes the signal left by ProgressStage's record notice, so the share box pops on
			// the stage after the record.
			PopManager.Instance.ForcePopShareBox ();
			SaveWrapper.SetBool (FORCE_POP_SHARE_BOX_STATE_SAVE_KEY, false);
		}
	}

	/// <summary>
	/// 次のステージに進む
	/// </summary>
	private void ProgressStage() {
		// ステージ進捗保存
		GlobalSaveDataManager.Instance.ProgressCurrentStage ();

		// 敵討伐ログを追加
		var logType = LogManager.LOG_TYPE.ENEMY_NORMAL;
		// The log type defaults to ENEMY_NORMAL. Only boss, metal and gold map to their own types,
		// so any other enemyType string logs as normal.
		switch (this.currentStageData.enemyType) {
		case "boss":
			logType = LogManager.LOG_TYPE.ENEMY_BOSS;
			break;
		case "metal":
			logType = LogManager.LOG_TYPE.ENEMY_METAL;
			break;
		case "gold":
			logType = LogManager.LOG_TYPE.ENEMY_GOLD;
			break;
		}
		// Each clear logs one kill, tagged with the asset group id; bosses carry group id 0 from
		// GetNewStageData.
		var logTable = new Hashtable ();
		logTable.Add ("enemyAssetGroupId", this.currentStageData.enemyAssetGroupId);
		LogManager.Instance.AddLog (logType, 1, logTable);

		// The max-stage play record is only updated in the default dungeon; other dungeons leave
		// it untouched.
		if (DungeonManager.Instance.IsCurrentDungeonDefault()) {
			PlayDataManager.Instance.CheckAndUpdateLogMaxValue (PlayDataManager.LOG_TYPE.MAX_STAGE, GlobalSaveDataManager.Instance.GetCurrentStage ());
		}

		// ステージ記録更新通知を行う
		if (GlobalSaveDataManager.Instance.GetCurrentStage () == this.stageRecordUpdateNoticeStage) {
			// Fires when the newly saved current stage equals the stored notice stage. The notice
			// value is then zeroed in memory and in the save so it shows only once, and the
			// share-box signal is armed for InitStage.
			NotificationPanel.ShowCenter (StringMasterManager.Instance.Get ("UI_STAGE_RECORD_UPDATE_TITLE"), StringMasterManager.Instance.Get ("UI_STAGE_RECORD_UPDATE_BODY", this.currentStageData.stage), null);
			this.stageRecordUpdateNoticeStage = 0;
			SetStageRecordUpdateNoticeStage (0);

			// The stage reward call that follows uses the already progressed stage number.
			SaveWrapper.SetBool (FORCE_POP_SHARE_BOX_STATE_SAVE_KEY, true);
		}

		// ステージ討伐報酬を付与
		DungeonManager.Instance.ExecStageReward(GlobalSaveDataManager.Instance.GetCurrentStage ());
			
		// ボスの場合はポーズしてステージクリアキャンパスを表示
		if (this.currentStageData.enemyType == "boss") {
			// A boss clear blocks play under BOSS_ANIMATION while the clear canvas shows. Only the
			// FadeOut branch clears these flags; the story branch leaves the scene without
			// clearing them.
			StageTimer.Instance.Pause (STAGE_STATE_FLAG_NAME_BOSS_ANIMATION);
			StageStateManager.Instance.SetDisableFlag (StageStateManager.TYPE.STAGE_OBJ_TAP, STAGE_STATE_FLAG_NAME_BOSS_ANIMATION);
			StageStateManager.Instance.SetDisableFlag (StageStateManager.TYPE.STAGE_UI_TAP, STAGE_STATE_FLAG_NAME_BOSS_ANIMATION);
			StageStateManager.Instance.SetDisableFlag (StageStateManager.TYPE.STAGE_OBJ_POP, STAGE_STATE_FLAG_NAME_BOSS_ANIMATION);
			var go = Instantiate (this.stageClaerCanvasPrefab);
			var scCanvasClass = go.GetComponent<StageClearCanvas> ();
			scCanvasClass.SetData (this.currentStageData);
			scCanvasClass.Show (delegate() {
				// When a story can play, the canvas shows a button. Pressing it hides the banner,
				// fades to black and changes scene; otherwise the canvas fades out and the next
				// stage starts here.
				if(SceneManager.Instance.IsExistPlayableStory(SceneManager.FROM_TYPE.STAGE)) {
					// ストーリー再生分岐に進む
					scCanvasClass.ShowButtonBox(delegate {
						AdManager.Instance.HideBanner() ; // バナー広告操作を無効化
						var fadeCoverCanvasGo = Instantiate (this.fadeCoverCanvasPrefab);
						var fadeCoverCanvasClass = fadeCoverCanvasGo.GetComponent<FadeCoverCanvas>();
						// ExecSecneChange runs only after the fade-out finishes, so the screen is
						// fully covered when the scene switches.
						fadeCoverCanvasClass.ExecFadeOut (delegate {
							SceneManager.Instance.ExecSecneChange (SceneManager.FROM_TYPE.STAGE, string.Empty);
						});
					});
				} else {
					// ストーリー再生分岐に進むボタンが作れない時は即時フェードアウトし再生終了
					scCanvasClass.FadeOut(delegate {
						// The next stage is built first, and only then is the BOSS_ANIMATION pause
						// released.
						InitStage();
						// オートプレイを復帰させる
						StageTimer.Instance.Resume (STAGE_STATE_FLAG_NAME_BOSS_ANIMATION);
						StageStateManager.Instance.ClearDisableFlag (StageStateManager.TYPE.STAGE_OBJ_TAP, STAGE_STATE_FLAG_NAME_BOSS_ANIMATION);
						StageStateManager.Instance.ClearDisableFlag (StageStateManager.TYPE.STAGE_UI_TAP, STAGE_STATE_FLAG_NAME_BOSS_ANIMATION);
						StageStateManager.Instance.ClearDisableFlag (StageStateManager.TYPE.STAGE_OBJ_POP, STAGE_STATE_FLAG_NAME_BOSS_ANIMATION);
					});
				}
			});
		} else {
			// その他は即新しいステージに移行
			InitStage ();
		}
	}

	// 敵を討伐成功した時
	public void OnWonEnemy () {
		// タイマーバーを非表示にしておく(遷移が動画情報挿入にブロックされる場合があるので早めに消す)
		this.timerBox.SetActive(false);

		// Stopping the time battle first keeps Update from reaching zero and calling OnLostBoss
		// for a boss already beaten.
		this.isDuringTimeBattle = false;

		// タイトル文字を消しておく(次の画面遷移を邪魔しないように)
		this.enemyTitleText.text = string.Empty;

		// ボス戦闘中だった場合はボス後の演出を指定
		if (this.currentStageData.enemyType == "boss") {
			// BGM停止
			AudioManager.Instance.StopBgm ();

			// 経過時間15秒以下だった場合はボーナスコインを付与
			var elapsedSec = this.currentStageData.limitSec - StageTimer.Instance.GetRemainSecWithoutProgress (GetStageRemainSecSaveKey ());
			// Elapsed time is limitSec minus the saved remaining time, read without advancing the
			// timer. For example, limit 30 with 27 left gives 3 s elapsed (top tier), 18 left
			// gives 12 s (second tier), and 10 left gives 20 s (no bonus).
			if (elapsedSec <= 15f) {
				var title = string.Empty;
				var body = string.Empty;
				// mul scales the coin reward; sec is only the tier threshold shown in the
				// notification text (5 or 15), not the actual elapsed time.
				var mul = 0;
				var sec = 0;
				if (elapsedSec <= 5f) {
					mul = 3;
					sec = 5;
					title = StringMasterManager.Instance.Get ("UI_BOSS_BONUS_TITLE_1");

					LogManager.Instance.AddLog (LogManager.LOG_TYPE.BOSS_BONUS_01);
					AudioManager.Instance.PlaySe ("se_great");
				} else {
					mul = 1;
					sec = 15;
					title = StringMasterManager.Instance.Get ("UI_BOSS_BONUS_TITLE_2");

					LogManager.Instance.AddLog (LogManager.LOG_TYPE.BOSS_BONUS_02);
					AudioManager.Instance.PlaySe ("se_good");
				}

				// The displayed reward is moneyPerCoin × mul; for example, moneyPerCoin 200 in the
				// top tier shows 600. PopRewardObj receives mul and moneyPerCoin separately.
				var reward = this.currentStageData.moneyPerCoin * mul;
				body = StringMasterManager.Instance.Get ("UI_BOSS_BONUS_TIME_SCORE", sec.ToString ());
				body += "\n" + StringMasterManager.Instance.Get ("UI_BOSS_BONUS_REWARD", NumStringConverter.NumConvertToDispString(reward));

				// 通知パネル追加
				NotificationPanelManager.Instance.AddNotification (title, body, null);

				// 報酬獲得演出
				PopManager.Instance.PopRewardObj (PopManager.REWARD_POP_OBJ_TYPE.COIN, mul, this.currentStageData.moneyPerCoin);
			}
		}
	}

	/// <summary>
	/// 敵が退散したときに呼ばれる
	/// </summary>
	public void OnEnemyDisappeared() {
		// The saved enemy flag is cleared before ProgressStage advances, so a save taken in
		// between does not restore an enemy that has already left.
		SetIsExistEnemy (false);
		ProgressStage ();
	}

	/// <summary>
	/// ボスに負けたときの処理
	/// </summary>
	private void OnLostBoss(bool isEscape = false) {
		// ボス敵死亡状態にしておく
		EnemyManager.Instance.SetEnemyNotExistState ();

		// 敵不在セーブ
		SetIsExistEnemy (false);

		// ステート再設定
		this.isDuringTimeBattle = false;
		// A null lastStageData makes the next SetStageAsset reload all assets and the title when
		// revenge starts or the app restores.
		this.lastStageData = null;

		// 停止
		AudioManager.Instance.StopBgm ();
		// Holds auto play and all stage input under OVERLAY_MENU for the whole defeat sequence.
		// The tutorial-dialog callback at the end releases it.
		StageTimer.Instance.Pause (STAGE_STATE_FLAG_NAME_OVERLAY_MENU);
		StageStateManager.Instance.SetDisableFlag (StageStateManager.TYPE.STAGE_OBJ_TAP, STAGE_STATE_FLAG_NAME_OVERLAY_MENU);
		StageStateManager.Instance.SetDisableFlag (StageStateManager.TYPE.STAGE_UI_TAP, STAGE_STATE_FLAG_NAME_OVERLAY_MENU);
		StageStateManager.Instance.SetDisableFlag (StageStateManager.TYPE.STAGE_OBJ_POP, STAGE_STATE_FLAG_NAME_OVERLAY_MENU);

		// 復讐状態にしておく
		this.bossRevengeTitleTextObj.SetActive(true);
		var textRect = this.bossRevengeTitleTextObj.GetComponent<RectTransform> ();

		// 魔神復讐演出を実行
		InstantTimer.Instance.Wait (0.7f, delegate {
			// ボス敗北エフェクト
			Instantiate(this.effectBossLosePrefab);

			// ダメージエフェクトを削除
			EnemyManager.Instance.ResetCurrentEnemey();

			// 敵タイトルを消す
			this.enemyTitleText.text = string.Empty;

			// 制限時間バー非表示
			timerBox.SetActive(false);

			// HPバー非表示(敵死亡時に消えるので既存敵ののHPバーを切り替える必要はない)
			hpBox.SetActive(false);

			// 敵エフェクトを削除
			if (this.enemyEffectObj != null) {
				Destroy (this.enemyEffectObj);
				this.enemyEffectObj = null;
			}
		});

		// Starting at y 645, the first relative move of −479 lands at 166 with a bounce over 2 s.
		// After a 0.5 s pause, +280 moves it to 446 in 0.5 s.
		textRect.localPosition = new Vector3(0, 645, 0);

		textRect.DOLocalMoveY (-479, 2f).SetEase(Ease.OutBounce).SetRelative ().OnComplete(delegate {
			// 0.5秒休んでから、魔神復讐へリザルト表示して確認
			textRect.DOLocalMoveY (280, 0.5f).SetDelay (0.5f).SetRelative().OnComplete(delegate {
				// セーブ
				SetIsWaitingRevenge (true);
				// The revenge flag is saved only after both title moves finish, so quitting during
				// the drop leaves neither the enemy flag (already cleared) nor the revenge flag
				// set.
				SetWaitingRevangeStageState (true);

				// 登場演出
				this.bossRevengeBoxObj.transform.localScale = new Vector3(0f, 1f, 1f);
				// The box opens horizontally from zero width to full width with an OutBack
				// overshoot.
				this.bossRevengeBoxObj.transform.DOScaleX (1f, 0.5f).SetEase(Ease.OutBack);
				var coverImage = this.upperUiCoverObj.GetComponent<Image> ();
				// The cover starts fully transparent; the tween below raises its alpha to 0.5 over
				// 0.5 s through the getter and setter pair.
				coverImage.color = new Color(0f, 0f, 0f, 0f);

				DOTween.
					ToAlpha(
						delegate() {
							return coverImage.color;
						},
						delegate (Color color) {
							coverImage.color = color;
						},
						0.5f,
						0.5f
					);

				// The overlay pause and input block lift only when this callback runs, either
				// right away or after the tutorial dialog is closed.
				CheckAndDispBossLoseTutoDialog(delegate {
					// オートプレイ停止を解除する
					StageTimer.Instance.Resume (STAGE_STATE_FLAG_NAME_OVERLAY_MENU);
					StageStateManager.Instance.ClearDisableFlag (StageStateManager.TYPE.STAGE_OBJ_TAP, STAGE_STATE_FLAG_NAME_OVERLAY_MENU);
					StageStateManager.Instance.ClearDisableFlag (StageStateManager.TYPE.STAGE_UI_TAP, STAGE_STATE_FLAG_NAME_OVERLAY_MENU);
					StageStateManager.Instance.ClearDisableFlag (StageStateManager.TYPE.STAGE_OBJ_POP, STAGE_STATE_FLAG_NAME_OVERLAY_MENU);
				});
			});
		});
	}

	/// <summary>
	/// 負けた時のチェックとチュートリアルダイアログ表示処理
	/// </summary>
	private void CheckAndDispBossLoseTutoDialog(Action callback) {
		// The tutorial appears when the player loses again on the same stage as last time and
		// prestige is available. For example, a first loss at 50 saves 50 with no dialog; a second
		// loss at 50 with prestige possible shows it.
		if (this.currentStageData.stage == GetLastLoseStage() && PlayerStatusManager.Instance.IsCanPrestage()) {
			var dialog = ImageMenuDialog.CreateInstance();
			dialog.SetImage (Resources.Load<Sprite> ("Sprite/special_dialog/tuto_skill_get"));
			dialog.SetData (StringMasterManager.Instance.Get ("UI_DIALOG_TUTO_LOSE_PRESTAGE"));
			// Any button index closes the dialog and runs the same callback.
			dialog.Show (delegate (int buttonIndex) {
				callback();
			}); 
		} else {
			// 該当が無い時に前回負けたステージセーブ
			SetLastLoseStage(this.currentStageData.stage);
			// Saving the stage happens only in this branch; when the dialog shows, the saved stage
			// already equals the current one.
			callback();
		}
	}

	/// <summary>
	/// 魔人復讐中の状態を設定します
	/// </summary>
	/// <param name="flag">Flag.</param>
	private void SetWaitingRevangeStageState(bool flag) {
		// The revenge box, the upper cover and the revenge title are switched together, so they
		// always share one visibility state.
		this.bossRevengeBoxObj.SetActive(flag);
		this.upperUiCoverObj.SetActive(flag);
		this.bossRevengeTitleTextObj.SetActive(flag);
		// On entering the waiting state, the HP box and title are hidden and RevengeObjBox.Init
		// runs again, so its display is refreshed each time the box is shown.
		if (flag) {
			// 復讐中に非表示にするべきUIを非表示にする
			this.hpBox.SetActive (false);
			this.enemyTitleText.text = string.Empty;

			// 復讐待機中ボックスの実行時の表示を再設定させる
			this.bossRevengeBoxObj.GetComponent<RevengeObjBox>().Init();
		}
	}

	/// <summary>
	/// 魔神復讐を開始する
	/// </summary>
	public void StartRevenge() {
		// Does nothing unless the saved revenge flag is set; for example, a second call after
		// revenge has started returns here.
		if (!IsWaitingRevenge()) {
			return;
		}

		// 魔神復讐待機中のセーブを無効にする
		SetIsWaitingRevenge (false);
		// Clearing the flag and UI before InitStage means SetStageAsset sees no revenge state. The
		// saved current stage has not advanced, so InitStage rebuilds the same boss stage with a
		// new intro and full timer.
		SetWaitingRevangeStageState (false);

		// 魔神復讐待機中に使用していた現在のステージデータを削除
		this.currentStageData = null;

		// 魔神復讐ステージに移行
		InitStage ();
	}
		
	/// <summary>
	/// プレステージ報酬の基準数値を返します
	/// </summary>
	public int GetPrestageRewardBaseNum() {
		var currentDungeonMaster = DungeonManager.Instance.GetCurrentDungeonMaster ();
		// Every prestage_reward_type, including unknown ones through default, returns the current
		// stage's prestageRelic.
		switch (currentDungeonMaster.prestage_reward_type) {
		case "DUNGEON_PT":
			// 現在ダンジョンポイント
			return this.currentStageData.prestageRelic;
		case "RELIC":
		default:
			// 現在ステージのレリック数
			return this.currentStageData.prestageRelic;
		}
	}

	/// <summary>
	/// ステージ進捗を再度読み込み直す。
	/// </summary>
	private void SetStageAsset () {
		// 敵タイトルは未設定の場合は常に表示しておく
		if(this.lastStageData == null || this.currentStageData.stage != this.lastStageData.stage || this.enemyTitleText.text == string.Empty) {
			// The title is rebuilt when there is no previous stage, the stage number changed, or
			// the title was emptied. A restore on the same stage with text still present keeps it
			// and skips the type animation.
			this.enemyTitleText.text = StringMasterManager.Instance.Get ("UI_ENEMY_TITLE_DECORATION", new string[]{ this.currentStageData.stage.ToString (), DungeonManager.Instance.GetEnemyName()});

			// ボスだった時は敵タイトルの表示文字を追記する
			if (this.currentStageData.bossName != null && this.currentStageData.bossName != string.Empty) {
				// Bosses get their name on a second line under the stage title.
				this.enemyTitleText.text += "\n" + this.currentStageData.bossName;
			}

			// 表示演出開始
			if (this.typeFaceStart != null) {
				// The type animation plays only in NORMAL battery mode. In other modes the
				// animator is disabled and the text appears at once.
				if (BatteryMode.GetCurrentBatteryMode () == BatteryMode.MODE.NORMAL) {
					if (this.typeFaceStart.enabled == false) {
						this.typeFaceStart.enabled = true;
					}
					this.typeFaceStart.Play ();
				} else {
					this.typeFaceStart.enabled = false;
				}
			}
		}

		// Sprites load from Resources only when their name differs from the previous stage, so
		// consecutive stages sharing a background do not reload it.
		if (lastStageData == null || this.currentStageData.bgSprite != lastStageData.bgSprite) {
			this.bgSprite.sprite = Resources.Load<Sprite> ("Sprite/bg_stage/" + this.currentStageData.bgSprite);
		}
		if (lastStageData == null || this.currentStageData.groundSprite != lastStageData.groundSprite) {
			this.groundSprite.sprite = Resources.Load<Sprite> ("Sprite/ground_stage/" + this.currentStageData.groundSprite);
		}

		if (lastStageData == null || this.currentStageData.stageEffectPrefab != lastStageData.stageEffectPrefab) {
			// ステージエフェクトプレハブ生成
			if (this.stageEffectObj != null) {
				Destroy (this.stageEffectObj);
				this.stageEffectObj = null;
			}

			// An empty prefab name means no effect. A name with no matching resource leaves
			// stageEffectObj null without error.
			if (this.currentStageData.stageEffectPrefab != string.Empty) {
				var prefab = Resources.Load<GameObject> ("Prefab/stage_effect/" + this.currentStageData.stageEffectPrefab);
				if (prefab != null) {
					this.stageEffectObj = Instantiate (prefab);
				}
			}
		}

		if (lastStageData == null || this.currentStageData.enemyEffectPrefab != lastStageData.enemyEffectPrefab) {
			// 敵エフェクトプレハブ生成
			if (this.enemyEffectObj != null) {
				Destroy (this.enemyEffectObj);
				this.enemyEffectObj = null;
			}

			// 魔人復讐待機中は敵エフェクトを表示しない
			if (this.currentStageData.enemyEffectPrefab != string.Empty && !IsWaitingRevenge ()) {
				// While waiting for revenge the old enemy effect is destroyed and no new one is
				// created, even when the prefab name changed.
				var prefab = Resources.Load<GameObject> ("Prefab/enemy_effect/" + this.currentStageData.enemyEffectPrefab);
				if (prefab != null) {
					this.enemyEffectObj = Instantiate (prefab);
				}
			}
		}

		// BGMを変更
		AudioManager.Instance.PlayBgm (this.currentStageData.bgm);

		// 制限時間部分の設定
		if (this.currentStageData.limitSec != 0) {
			this.timerBox.SetActive (true);

			// 制限時間ボーナスライン画像位置の設定
			UpdateTimerBonusLinePos ();
		} else {
			this.timerBox.SetActive (false);
		}

		// ネイティブ広告表示確率
		if (currentStageData.enemyType != "boss") {
			// Native ads are only considered for non-boss stages past 100 or after at least one
			// prestige.
			if (currentStageData.stage > 100 || GlobalSaveDataManager.Instance.GetPrestageCount() > 0) {
				// Only stages ending in 1 qualify (111, 121, …), and Random.Range(0, 3) returns 0,
				// 1 or 2, so such a stage shows the ad one time in three.
				if (currentStageData.stage % 10 == 1 && UnityEngine.Random.Range(0, 3) == 0) {
					AdManager.Instance.ShowNativeAd();
				}
			}
		}

		// ストーリー残り数の設定
		if (this.nextStoryPlayStage > 0) {
			// Remaining count is story stage minus saved current stage; for example, 120 − 105
			// shows 15.
			var remainNum = this.nextStoryPlayStage - GlobalSaveDataManager.Instance.GetCurrentStage ();
			this.storyRemainNumBodyText.text = StringMasterManager.Instance.Get ("UI_STORY_REMAIN_ENEMY_TEXT_BODY", remainNum.ToString ());
		}

		// Revenge waiting overrides the earlier steps: the timer box shown above is hidden again,
		// and the BGM just started is stopped immediately.
		if (IsWaitingRevenge ()) {
			// タイマーバーを非表示にしておく
			this.timerBox.SetActive(false);

			// 魔神復讐遷移中はBGMを停止する
			AudioManager.Instance.StopBgmImmediately ();
		}
	}		

	/// <summary>
	/// システム抑制データを更新する。
	/// </summary>
	private void UpdateSystemDisableData() {
		// Looked up for the next stage (saved current + 1) at the current dungeon and prestige
		// count. The list is replaced, not edited, each time.
		this.systemDisableMasterList = SystemDisableMasterManager.Instance.Get (GlobalSaveDataManager.Instance.GetCurrentDungeonId(), GlobalSaveDataManager.Instance.GetCurrentStage () + 1, GlobalSaveDataManager.Instance.GetPrestageCount ());
		// The notification tells listeners to re-read the list through GetSystemDisableDataList.
		NotificationManager.Instance.Notify ("OnSystemDisableDataUpdate", null);
	}

	// システム制限データリストの取得
	public List<SystemDisableMaster> GetSystemDisableDataList() {
		// Returns the live list; a later UpdateSystemDisableData swaps in a new list rather than
		// changing this one.
		return this.systemDisableMasterList;
	}

	/// <summary>
	/// 金の敵が出現可能か
	/// </summary>
	private bool IsCanAppearEnemyGold () {
		// Any single "enemy"/"gold" row blocks gold; an empty list allows it.
		foreach (var systemDisableMaster in this.systemDisableMasterList) {
			if (systemDisableMaster.category == "enemy" && systemDisableMaster.type == "gold") {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// メタル敵が出現可能か
	/// </summary>
	private bool IsCanAppearEnemyMetal () {
		// Same rule as gold: any "enemy"/"metal" row blocks metal spawns.
		foreach (var systemDisableMaster in this.systemDisableMasterList) {
			if (systemDisableMaster.category == "enemy" && systemDisableMaster.type == "metal") {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// 現在のステージが制限時間戦闘か
	/// </summary>
	public bool IsCurrentStageTimeBattle() {
		// Zero or negative limitSec counts as untimed.
		if (this.currentStageData.limitSec <= 0) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// ボス出現演出を再生する。
	/// </summary>
	private IEnumerator PlayBossStartFlow(Action callback) {
		// ボス登場までのカウントダウンに入る
		this.hpBox.SetActive (false);
		// Both boxes are hidden during the alert animation and reappear below with animated fills.
		this.timerBox.SetActive (false);

		// BGMの変更
		AudioManager.Instance.StopBgm ();
		// The boss BGM is only loaded here; SetStageAsset, run in the callback, starts playing it.
		AudioManager.Instance.LoadBgm (this.currentStageData.bgm);

		// ボス出現演出の再生
		AudioManager.Instance.PlaySe("alert");
		var animationObj = Instantiate (this.bossStartAnimationPrefab);
		var animation = animationObj.GetComponent<Animation> ();
		// Polls once per frame until the spawned animation reports its end; the alert object
		// itself is not destroyed here.
		while (!animation.IsAnimationEnd ()) {
			yield return null;
		}
		AudioManager.Instance.PlaySe ("laugh");

		// 制限時間表示の開始
		this.timerBox.SetActive (true);
		this.UpdateTimerBonusLinePos ();
		// The bar tween, the text count-up and the HP bar animation all use this 0.5 s, and the
		// coroutine waits the same time before calling back, so all three finish before the boss
		// spawns.
		float timerDuration = 0.5f;

		this.timerBarTweenSlider.Reset ();
		this.timerBarTweenSlider.duration = timerDuration;
		this.timerBarTweenSlider.from = 0f;
		this.timerBarTweenSlider.to = 1;
		this.timerBarTweenSlider.Play ();

		this.timerTextTweenText.Reset ();
		this.timerTextTweenText.duration = timerDuration;
		this.timerTextTweenText.from = 0f;
		// The text counts up from 0 to the full limit, for example 0 → 33.
		this.timerTextTweenText.to = this.currentStageData.limitSec;
		this.timerTextTweenText.Play ();

		this.hpBox.SetActive (true);
		// The HP bar animates toward the boss HP already reduced in GetNewStageData.
		EnemyManager.Instance.PlayBossHpBarStartAnimation (this.currentStageData.enemyHp, timerDuration);
		yield return new WaitForSeconds (timerDuration);

		callback ();
	}

	/// <summary>
	/// ステージタイマー関連の表示更新処理
	/// </summary>
	private void UpdateStageTimerView(float remainSec) {
		// Bar value is the remaining fraction of the limit; for example, 12 s left of 30 gives
		// 0.4.
		this.timerBar.value = remainSec / this.currentStageData.limitSec;
		var remainSecStr = remainSec.ToString("F1");
		// Assigned only when the one-decimal string changes, for example "12.4" → "12.3", so the
		// Text is not reset every frame.
		if (this.timerText.text != remainSecStr) {
			this.timerText.text = remainSecStr;
		}
	}

	/// <summary>
	/// 時間ボーナスのライン位置を制限時間に合わせて更新
	/// </summary>
	private void UpdateTimerBonusLinePos() {
		// 元の位置
		var lineY = this.timerBonusLineTransform1.localPosition.y;
		// 10~6秒
		var pos1 = Mathf.Lerp (-139.5f+0, 139.5f+0, (this.currentStageData.limitSec - 5f) / this.currentStageData.limitSec);
		// 20~16秒
		var pos2 = Mathf.Lerp (-139.5f+0, 139.5f+0, (this.currentStageData.limitSec - 15f) / this.currentStageData.limitSec);
		// The bar spans x −139.5 to 139.5 (width 279). For limitSec 30, marker 1 is at t 25/30 → x
		// 93 and marker 2 at t 15/30 → x 0. Mathf.Lerp clamps t, so with a 10 s limit marker 2
		// sits at the left edge.
		this.timerBonusLineTransform1.localPosition = new Vector2(pos1, lineY);
		this.timerBonusLineTransform2.localPosition = new Vector2(pos2, lineY);
	}

	// 指定されたステージに就任するステージデータを取得する
	private StageData GetNewStageData(int stage) {
		// 割合データはプレハブ後に食わせる
		var nearestBossMaster = BossMasterManager.Instance.GetNearestData (stage);

		// ステージ背景
		var stageAssetMaster = StageAssetMasterManager.Instance.Get (stage, DungeonManager.Instance.GetCurrentDungeonMaster().stage_asset_group_id);

		// 強制登場表の確認
		var contentsForceMasterList = ContentsForceMasterManager.Instance.GetList (GlobalSaveDataManager.Instance.GetCurrentDungeonId (), stage, GlobalSaveDataManager.Instance.GetPrestageCount (), "enemy");

		// Builds a fresh StageData for the given stage from the asset, boss, enemy and event
		// masters. It does not save it; callers decide whether to store it.
		var stageData = new StageData ();
		stageData.stage = stage;
		stageData.bgSprite = stageAssetMaster.bg_sprite;
		stageData.groundSprite = stageAssetMaster.ground_sprite;
		stageData.stageEffectPrefab = stageAssetMaster.effect_prefab;
		// prestageRelic and moneyPerCoin always come from the nearest boss master, even on normal
		// stages.
		stageData.prestageRelic = nearestBossMaster.prestage_relic;
		stageData.moneyPerCoin = new System.Numerics.BigInteger(nearestBossMaster.money_per_coin);

		// Boss stages take their enemy and music from the boss master. Other stages draw an enemy
		// type and use the stage asset's BGM.
		if (BossMasterManager.Instance.IsBossStage (stage)) {
			stageData.enemyType = "boss";

			var bossMaster = BossMasterManager.Instance.Get(stage);
			stageData.bgm = bossMaster.bgm;
			stageData.enemyPrefab = bossMaster.prefab;
			stageData.enemySprite = bossMaster.sprite;
			stageData.enemyEffectPrefab = bossMaster.effect_prefab;
			stageData.enemyAssetGroupId = 0;
			// HP is cut by the bossHpMinusPer status with integer division; for example, hp 1000
			// at 20% gives 800.
			stageData.enemyHp = new System.Numerics.BigInteger(bossMaster.hp) * (100 - StatusManager.Instance.GetStatus().bossHpMinusPer) / 100;
			stageData.enemyCoin = bossMaster.coin;
			stageData.enemyRelic = bossMaster.relic;
			// The limit is stretched by bossTimeAddPer; for example, 30 s at 10% gives 33.
			stageData.limitSec = bossMaster.limit_sec * (100 + StatusManager.Instance.GetStatus().bossTimeAddPer) / 100;
			stageData.bossName = StringMasterManager.Instance.Get(bossMaster.boss_name_key);
			stageData.dropTableId = bossMaster.drop_table_id;
		} else {
			// The enemy type comes from forced content or a weighted draw. Only the "normal" type
			// can be swapped to an event asset group.
			var enemyMaster = GetEnemyMaster(stage, contentsForceMasterList);
			var enemyAssetGroupId = DungeonManager.Instance.GetCurrentDungeonMaster().enemy_asset_group_id;

			// イベント敵抽選
			if (enemyMaster.enemy_type == "normal") {
				// 通常敵タイプの敵はイベント敵の抽選
				var eventMasterList = EventManager.Instance.GetCurrentEventMasterList ();
				for (var i = 0; i < eventMasterList.Count; ++i) {
					var eventMaster = eventMasterList [i];
					// Events are tried in list order, and the first one whose per beats
					// Random.Range(0, 100), which gives 0..99, wins. A per of 30 succeeds on rolls
					// 0–29; 100 or more always succeeds.
					if (eventMaster.enemy_asset_group_id != 0 && eventMaster.enemy_asset_per > 0 && eventMaster.enemy_asset_per > UnityEngine.Random.Range (0, 100)) {
						enemyAssetGroupId = eventMaster.enemy_asset_group_id;
						break;
					}
				}
			}

			// The asset lookup uses the stage, the drawn type and either the dungeon's group or
			// the winning event group.
			var enemyAssetMaster = EnemyAssetMasterManager.Instance.Get (stage, enemyMaster.enemy_type, enemyAssetGroupId);

			stageData.enemyType = enemyMaster.enemy_type;
			stageData.isMetal = enemyMaster.is_metal;
			stageData.bgm = stageAssetMaster.bgm;
			stageData.enemyPrefab = enemyAssetMaster.prefab;
			stageData.enemySprite = enemyAssetMaster.sprite;
			stageData.enemyEffectPrefab = enemyAssetMaster.effect_prefab;
			stageData.enemyAssetGroupId = enemyAssetMaster.group_id;
			stageData.enemyHp = GetEnemyHp (enemyMaster, nearestBossMaster);
			stageData.enemyCoin = enemyMaster.coin;
			// Relic is the enemy's relic factor times the nearest boss prestage_relic, truncated
			// to int.
			stageData.enemyRelic = (int)(enemyMaster.relic * nearestBossMaster.prestage_relic);
		}

		// ボスと退散型はステージ難易度で倍率がかかる
		if (stageData.enemyType != "metal") {
			// All types except metal get the dungeon HP coefficient, including bosses whose HP was
			// already reduced.
			stageData.enemyHp = BigIntegerHelper.MultipleFloat (stageData.enemyHp, DungeonManager.Instance.GetCurrentDungeonMaster ().enemy_hp_coef);
		}
		// Coin and relic coefficients apply to every type and truncate to int; for example, coin 7
		// × 1.5 gives 10.
		stageData.enemyCoin = (int)(stageData.enemyCoin * DungeonManager.Instance.GetCurrentDungeonMaster().enemy_coin_coef);
		stageData.enemyRelic = (int)(stageData.enemyRelic * DungeonManager.Instance.GetCurrentDungeonMaster().enemy_relic_coef);

		return stageData;
	}

	// 敵マスター取得
	private EnemyMaster GetEnemyMaster(int stage, List<ContentsForceMaster> contentsForceMasterList) {
		// 強制登場対象コンテンツIDがあった場合はそちらから探して返す
		for (int i = 0; i < contentsForceMasterList.Count; ++i) {
			// Forced "enemy" rows for this stage are checked first. A gold or metal row counts one
			// execution and is returned at once; other types in the list are skipped.
			if (contentsForceMasterList [i].category == "enemy") {
				switch (contentsForceMasterList [i].type) {
				case "gold":
					ContentsForceMasterManager.Instance.IncrementExecCount(contentsForceMasterList[i].id);
					return EnemyMasterManager.Instance.GetGold ();
				case "metal":
					ContentsForceMasterManager.Instance.IncrementExecCount(contentsForceMasterList[i].id);
					return EnemyMasterManager.Instance.GetMetal ();
				}
			}
		}

		// The three spawn weights come from the current status.
		var normalWeight = StatusManager.Instance.GetStatus().enemyNormalWeight;
		var enemyGoldWeight = StatusManager.Instance.GetStatus().enemyGoldWeight;
		var enemyMetalWeight = StatusManager.Instance.GetStatus().enemyMetalWeight;

		// Gold and metal weights are only added when the system-disable list allows them. When
		// they are excluded, the total is smaller; an excluded gold range is skipped below, so the
		// draws past the normal range fall to metal.
		var totalEnemyWeight = 0;
		totalEnemyWeight += normalWeight;
		if (IsCanAppearEnemyGold ()) {
			totalEnemyWeight += enemyGoldWeight;
		}

		if (IsCanAppearEnemyMetal ()) {
			totalEnemyWeight += enemyMetalWeight;
		}

		// Random.Range with ints excludes the upper bound, so the roll is 0..total−1. With all
		// weights zero the roll is 0, every check fails, and the final return gives a normal
		// enemy.
		var enemyWeight = UnityEngine.Random.Range (0, totalEnemyWeight);

		// With weights 80/15/5 all allowed, rolls 0–79 give normal, 80–94 gold and 95–99 metal.
		// With gold disabled the total is 85, and rolls 80–84 become metal.
		if (normalWeight > enemyWeight) {
			return EnemyMasterManager.Instance.GetNormal ();
		} else if (IsCanAppearEnemyGold () && normalWeight + enemyGoldWeight > enemyWeight) {
			return EnemyMasterManager.Instance.GetGold ();
		} else if (normalWeight + enemyGoldWeight + enemyMetalWeight > enemyWeight) {
			return EnemyMasterManager.Instance.GetMetal ();
		}
		// Reached only when no range matched, such as a zero total.
		return EnemyMasterManager.Instance.GetNormal ();
	}

	// 敵のHPを取得
	private System.Numerics.BigInteger GetEnemyHp(EnemyMaster enemyMaster, BossMaster nearestBossMaster) {
		// Metal enemies use their master hp directly as a fixed value, ignoring the nearest boss.
		if (enemyMaster.is_metal) {
			return (int)enemyMaster.hp;
		}
		// Normal enemies take the nearest boss HP times that boss's enemy_hp factor.
		if (enemyMaster.enemy_type == "normal") {
			return BigIntegerHelper.MultipleFloat (new System.Numerics.BigInteger (nearestBossMaster.hp), nearestBossMaster.enemy_hp);
		}
		// Gold and other non-metal types scale the nearest boss HP by their own hp field used as a
		// factor.
		return BigIntegerHelper.MultipleFloat (new System.Numerics.BigInteger (nearestBossMaster.hp), enemyMaster.hp);
	}

	/// <summary>
	/// Returns the value for the stage in play; it needs currentStageData to be set.
	/// </summary>
	public System.Numerics.BigInteger GetCurrentStageMoneyPerCoin() {
		return this.currentStageData.moneyPerCoin;
	}

	/// <summary>
	/// On suspend it registers local notifications and records the time. On resume it clears them,
	/// may show an interstitial, and charges the time away against a running boss timer.
	/// </summary>
	void OnApplicationPause(bool pauseStatus) {
		if(pauseStatus){
			RegistLocalNotification();
		
			// 中断開始時刻
			this.suspendDateTime = DateTime.Now;
		}else{
			// Pending notifications are removed on return, so none fire while the player is in the
			// app.
			LocalNotification.ResetAllLocalNotifications ();

			// 中断時間
			var betweenTime = DateTime.Now - this.suspendDateTime;
			// After at least 300 s away, Random.Range(0, 2) gives 0 or 1, so the interstitial
			// shows half the time.
			if (betweenTime.TotalSeconds >= 300 && UnityEngine.Random.Range(0, 2) == 0) {
				AdManager.Instance.ShowInterstitial ();
			}

			// タイムバトルだった場合は制限時間を変更する
			if (this.isDuringTimeBattle) {
				// 中断時刻を制限時間が戻っていた場合の対応
				if (this.suspendDateTime > DateTime.Now) {
					// If the clock now reads earlier than the suspend time, the remaining time is
					// set to zero. Update then ends the battle on its next unstopped frame.
					StageTimer.Instance.SetRamainSec (GetStageRemainSecSaveKey(), 0);
					return;
				}

				// スリープ期間中にタイムアウトしていた場合は、負けにする
				if (betweenTime.TotalSeconds > StageTimer.Instance.GetRemainSecWithoutProgress (GetStageRemainSecSaveKey())) {
					// Time away beyond what was left also zeroes the timer, leading to a loss in
					// Update.
					StageTimer.Instance.SetRamainSec (GetStageRemainSecSaveKey(), 0);
				} else {
					// Otherwise the time away is subtracted; for example, 20 s left and 8 s away
					// leaves 12 s.
					var betweenAppSec = (float)betweenTime.TotalSeconds;
					StageTimer.Instance.MinusRemainSec (GetStageRemainSecSaveKey(), betweenAppSec);
				}
			}
		}
	}

	/// <summary>
	/// アプリ停止時のローカル通知を登録します
	/// </summary>
	private void RegistLocalNotification() {
		// ローカル通知をリセットする
		LocalNotification.ResetAllLocalNotifications ();

		// Existing notifications are reset first so repeated suspends do not stack. Ids count up
		// from 1 in registration order, so each notification gets a distinct id.
		var sec = 0.0;
		var notifyId = 0;

		// コインが一杯になる
		sec = ReturnBonusManager.Instance.GetRemainSecToFull ();
		// The coin-full notice is registered only when there is positive time left to fill.
		if (sec > 0) {
			notifyId++;
			LocalNotification.RegisterLocalNotification (notifyId, sec, StringMasterManager.Instance.Get ("NOTIFICATION_COIN_FULL"));
		}
			
		// 転生可能になる
		if (GlobalSaveDataManager.Instance.GetCurrentStage () >= DungeonManager.Instance.GetPrestageAvailableStage ()) {
			// The prestige notice is only considered once the saved stage reaches the dungeon's
			// prestige stage, and only with positive time remaining.
			sec = PlayerStatusManager.Instance.GetPrestageRemainSec ();
			if (sec > 0) {
				notifyId++;
				LocalNotification.RegisterLocalNotification (notifyId, sec, StringMasterManager.Instance.Get ("NOTIFICATION_PRESTAGE_AVAILABLE"));
			}
		}

		// ストーリードロップ残数報知
		if (this.nextStoryPlayStage > 0) {
			// Like the on-screen count, remaining is story stage minus saved stage; a count of 0
			// or less registers nothing.
			var remainNum = this.nextStoryPlayStage - GlobalSaveDataManager.Instance.GetCurrentStage ();
			if (remainNum > 0) {
				notifyId++;
				// 12 h = 43,200 s after suspend.
				sec = 12f * 60 * 60; // 12時間後にストーリードロップ残数報知
				LocalNotification.RegisterLocalNotification (notifyId, sec, StringMasterManager.Instance.Get ("NOTIFICATION_NEXT_STORY", remainNum));
			}
		}

		// ガチャ終了報知
		if (GachaManager.Instance.IsGachaAvailable ()) {
			// Gacha end and start notices are registered only while gacha is available, one per
			// entry, using each entry's own seconds and text.
			var gachaEndOriginalSecList = GachaMasterManager.Instance.GetGachaEndNotifactionList ();
			foreach (var gachaEndOriginalSecData in gachaEndOriginalSecList) {
				notifyId++;
				LocalNotification.RegisterLocalNotification (notifyId, gachaEndOriginalSecData.sec, gachaEndOriginalSecData.text);
			}

			// ガチャ開始報知
			var gachaStarOriginaltSecList = GachaMasterManager.Instance.GetGachaStartNotifactionList ();
			foreach (var gachaStarOriginaltSecData in gachaStarOriginaltSecList) {
				notifyId++;
				LocalNotification.RegisterLocalNotification (notifyId, gachaStarOriginaltSecData.sec, gachaStarOriginaltSecData.text);
			}
		}

		// イベント終了報知
		if (EventManager.Instance.IsEventAvailable()) {
			// Event end and start notices follow the same rule, gated on an event being available.
			var eventEndOriginalSecList = EventMasterManager.Instance.GetEventEndNotifactionList ();
			foreach (var eventEndOriginalSecData in eventEndOriginalSecList) {
				notifyId++;
				LocalNotification.RegisterLocalNotification (notifyId, eventEndOriginalSecData.sec, eventEndOriginalSecData.text);
			}

			// イベント開始報知
			var eventStarOriginaltSecList = EventMasterManager.Instance.GetEventStartNotifactionList ();
			foreach (var eventStarOriginaltSecData in eventStarOriginaltSecList) {
				notifyId++;
				LocalNotification.RegisterLocalNotification (notifyId, eventStarOriginaltSecData.sec, eventStarOriginaltSecData.text);
			}
		}

		// Six return reminders are always registered, whatever the state.
		var returnNotifyTextList = new List<string> ();
		returnNotifyTextList.Add (StringMasterManager.Instance.Get ("NOTIFICATION_RETURN_01"));
		returnNotifyTextList.Add (StringMasterManager.Instance.Get ("NOTIFICATION_RETURN_02"));
		returnNotifyTextList.Add (StringMasterManager.Instance.Get ("NOTIFICATION_RETURN_03"));
		returnNotifyTextList.Add (StringMasterManager.Instance.Get ("NOTIFICATION_RETURN_04"));
		returnNotifyTextList.Add (StringMasterManager.Instance.Get ("NOTIFICATION_RETURN_05"));
		returnNotifyTextList.Add (StringMasterManager.Instance.Get ("NOTIFICATION_RETURN_06"));

		for (int i = 0; i < returnNotifyTextList.Count; ++i) {
			// Delay doubles per index: i = 0 gives 86,400 s (1 day) and i = 5 gives 2,764,800 s
			// (32 days).
			sec = Mathf.Pow (2, i) * 24 * 60 * 60; // 帰還報知は現在所1、2、4、8、16、32日後
			notifyId++;
			LocalNotification.RegisterLocalNotification (notifyId, sec, returnNotifyTextList [i]);
		}
	}

	/// <summary>
	/// 敵を放置しているかを判定する
	/// </summary>
	public bool IsExistEnemy(int dungeonId = 0) {
		// A dungeonId of 0 means the current dungeon; every per-dungeon accessor below uses the
		// same rule.
		if (dungeonId == 0) {
			dungeonId = GlobalSaveDataManager.Instance.GetCurrentDungeonId ();
		}

		// Stored as int 1 or 0; a missing key reads as 0, which is false.
		return SaveWrapper.GetInt(GetIsExistEnemySaveKey(dungeonId), 0) == 1;
	}

	/// <summary>
	/// 敵を放置しているかを設定する
	/// </summary>
	private void SetIsExistEnemy(bool flag, int dungeonId = 0) {
		if (dungeonId == 0) {
			dungeonId = GlobalSaveDataManager.Instance.GetCurrentDungeonId ();
		}

		// Writes 1 for true and 0 for false.
		int setFlag = (!flag) ? 0 : 1;
		SaveWrapper.SetInt(GetIsExistEnemySaveKey(dungeonId), setFlag);
	}

	/// <summary>
	/// 敵放置フラグ保存用キーを返す
	/// </summary>
	private string GetIsExistEnemySaveKey(int dungeonId) {
		// Key is prefix + id; for dungeon 2 this is the constant followed by "2".
		return IS_EXIST_ENEMY_SAVE_KEY + dungeonId.ToString();
	}

	/// <summary>
	/// 魔人復讐待機中現状を取得
	/// </summary>
	public bool IsWaitingRevenge(int dungeonId = 0) {
		if (dungeonId == 0) {
			dungeonId = GlobalSaveDataManager.Instance.GetCurrentDungeonId ();
		}

		// Missing key defaults to 0, so a dungeon never entered is not waiting for revenge.
		return SaveWrapper.GetInt(GetIsWaitingRevengeSaveKey(dungeonId), 0) == 1;
	}

	/// <summary>
	/// 魔人復讐状態かを設定する
	/// </summary>
	private void SetIsWaitingRevenge(bool flag, int dungeonId = 0) {
		if (dungeonId == 0) {
			dungeonId = GlobalSaveDataManager.Instance.GetCurrentDungeonId ();
		}

		int setFlag = (!flag) ? 0 : 1;
		SaveWrapper.SetInt(GetIsWaitingRevengeSaveKey(dungeonId), setFlag);
	}

	/// <summary>
	/// 魔人復讐待機中フラグ保存用キーを返す
	/// </summary>
	private string GetIsWaitingRevengeSaveKey(int dungeonId) {
		// Same prefix + dungeon id rule as the other keys.
		return IS_WAITING_REVENGE_SAVE_KEY + dungeonId.ToString();
	}

	/// <summary>
	/// ステージ中の残り時間保存用のキーを返す
	/// </summary>
	private string GetStageRemainSecSaveKey(int dungeonId = 0) {
		if (dungeonId == 0) {
			dungeonId = GlobalSaveDataManager.Instance.GetCurrentDungeonId ();
		}

		// StageTimer stores and reads the boss remaining time under this per-dungeon key.
		return STAGE_REMAIN_SEC_SAVE_KEY + dungeonId.ToString();
	}

	/// <summary>
	/// 現在ステージ情報の保存
	/// </summary>
	private void SetCurrentStageData(StageData data, int dungeonId = 0) {
		if (dungeonId == 0) {
			dungeonId = GlobalSaveDataManager.Instance.GetCurrentDungeonId ();
		}

		// Serialized whole under the dungeon's key. InitStage saves it before the enemy exists, so
		// Start can restore it once a flag says so.
		SaveWrapper.SetClass(GetCurrentStageDataSaveKey(dungeonId), data);
	}

	/// <summary>
	/// 現在ステージ情報の取得
	/// </summary>
	private StageData GetCurrentStageData(int dungeonId = 0) {
		if (dungeonId == 0) {
			dungeonId = GlobalSaveDataManager.Instance.GetCurrentDungeonId ();
		}

		// Start calls this only when the enemy or revenge flag is set, relying on the stage data
		// having been saved with it.
		return SaveWrapper.GetClass<StageData>(GetCurrentStageDataSaveKey(dungeonId));
	}

	/// <summary>
	/// 現在ステージ情報を明示的に削除する
	/// </summary>
	public void ClearCurrentStageData(int dungeonId = 0) {
		// Resets the given dungeon: both state flags go to false, the video count to 0 and the
		// stored stage data is deleted. A later Start for that dungeon therefore takes the
		// InitStage path.
		if (dungeonId == 0) {
			dungeonId = GlobalSaveDataManager.Instance.GetCurrentDungeonId ();
		}

		// 敵放置、魔神放置だったシグナルだけクリアしておく(enemyTitleと分けた時に同時に再生される挙動をさける)
		SetIsExistEnemy (false, dungeonId);
		// Both flags are cleared, so the next load cannot take either restore path.
		SetIsWaitingRevenge (false, dungeonId);

		// 視聴回数をリセット
		ClearBossLoseVideoUseCount (dungeonId);

		// 現在ステージデータ消去
		SaveWrapper.DeleteKey(GetCurrentStageDataSaveKey(dungeonId));
	}

	/// <summary>
	/// 現在ステージ情報保存用キーを返す
	/// </summary>
	private string GetCurrentStageDataSaveKey(int dungeonId) {
		// Same prefix + dungeon id rule.
		return STAGE_DATA_SAVE_KEY + dungeonId.ToString();
	}

	/// <summary>
	/// 魔人復讐時補填の残り回数を取得する
	/// </summary>
	public int GetBossLoseVideoUseCountRemainNum(int dungeonId = 0) {
		if (dungeonId == 0) {
			dungeonId = GlobalSaveDataManager.Instance.GetCurrentDungeonId ();
		}

		// Remaining uses = constant limit minus uses so far. Nothing here clamps it, so extra
		// increments give a negative value.
		var remainNum = ConstMasterManager.Instance.Get("BOSS_LOSE_VIDEO_USE_LIMIT_COUNT") - GetBossLoseVideoUseCount(dungeonId);
		return remainNum;
	}

	/// <summary>
	/// 魔人復讐時補填の使用回数を取得する
	/// </summary>
	private int GetBossLoseVideoUseCount(int dungeonId = 0) {
		if (dungeonId == 0) {
			dungeonId = GlobalSaveDataManager.Instance.GetCurrentDungeonId ();
		}

		// Missing key reads as 0 uses.
		return SaveWrapper.GetInt(GetBossLoseVideoUseCountSaveKey(dungeonId), 0);
	}

	/// <summary>
	/// 魔人復讐時補填の使用回数をインクリメントする
	/// </summary>
	public void IncrementBossLoseVideoUseCount(int dungeonId = 0) {
		if (dungeonId == 0) {
			dungeonId = GlobalSaveDataManager.Instance.GetCurrentDungeonId ();
		}

		// Adds one use under the dungeon's key; nothing here checks the limit.
		SaveWrapper.IncrementInt(GetBossLoseVideoUseCountSaveKey(dungeonId));
	}

	/// <summary>
	/// 魔人復讐時補填の使用回数を削除する
	/// </summary>
	private void ClearBossLoseVideoUseCount(int dungeonId = 0) {
		if (dungeonId == 0) {
			dungeonId = GlobalSaveDataManager.Instance.GetCurrentDungeonId ();
		}

		// Writes 0 rather than deleting the key; both read as 0 uses.
		SaveWrapper.SetInt(GetBossLoseVideoUseCountSaveKey(dungeonId), 0);
	}

	/// <summary>
	/// 魔人復讐時補填の使用回数保存用キーを返す
	/// </summary>
	private string GetBossLoseVideoUseCountSaveKey(int dungeonId) {
		return BOSS_LOSE_VIDEO_USE_COUNT_SAVE_KEY + dungeonId.ToString();
	}

	/// <summary>
	/// 全ステージなのかを返す
	/// </summary>
	public bool IsClearAllStage() {
		// True only after InitStage found the next stage past max_stage in this scene.
		return this.isClearAllStage;
	}

	/// <summary>
	/// ステージ記録更新関連の処理
	/// </summary>
	private int GetStageRecordUpdateNoticeStage(int dungeonId = 0) {
		if (dungeonId == 0) {
			dungeonId = GlobalSaveDataManager.Instance.GetCurrentDungeonId ();
		}

		// 0, the default, means no record notice is pending.
		return SaveWrapper.GetInt(GetStageRecordUpdateNoticeStageSaveKey(dungeonId), 0);
	}
	/// <summary>
	/// Writing 0 disables the notice; any other value is the stage whose clear triggers it.
	/// </summary>
	private void SetStageRecordUpdateNoticeStage(int setNum, int dungeonId = 0) {
		if (dungeonId == 0) {
			dungeonId = GlobalSaveDataManager.Instance.GetCurrentDungeonId ();
		}

		SaveWrapper.SetInt(GetStageRecordUpdateNoticeStageSaveKey(dungeonId), setNum);
	}
	/// <summary>
	/// ステージ報告フラグを最大ステージ数から更新する
	/// </summary>
	public void UpdateStageRecordUpdateNoticeStage(int dungeonId = 0) {
		// Arms the notice one past the saved max stage; for example, max 49 fires it when the
		// progressed stage reaches 50.
		SetStageRecordUpdateNoticeStage (GlobalSaveDataManager.Instance.GetMaxStage () + 1);
	}
	/// <summary>
	/// 最大ステージ数として更新するステージ数を返す保存用キーを返す
	/// </summary>
	private string GetStageRecordUpdateNoticeStageSaveKey(int dungeonId) {
		return STAGE_RECORD_UPDATE_NOTICE_STAGE_SAVE_KEY + dungeonId.ToString();
	}

	/// <summary>
	/// 前回魔神に負けたステージを取得する
	/// </summary>
	private int GetLastLoseStage(int dungeonId = 0) {
		if (dungeonId == 0) {
			dungeonId = GlobalSaveDataManager.Instance.GetCurrentDungeonId ();
		}

		// Missing key reads as 0.
		return SaveWrapper.GetInt(GetLastLooseStageSaveKey(dungeonId), 0);
	}

	/// <summary>
	/// 前回魔神に負けたステージをセーブする
	/// </summary>
	private void SetLastLoseStage(int stage, int dungeonId = 0) {
		if (dungeonId == 0) {
			dungeonId = GlobalSaveDataManager.Instance.GetCurrentDungeonId ();
		}

		// Stored per dungeon; CheckAndDispBossLoseTutoDialog compares the current boss stage
		// against it.
		SaveWrapper.SetInt(GetLastLooseStageSaveKey(dungeonId), stage);
	}

	/// <summary>
	/// 前回魔神に負けたステージを削除する
	/// </summary>
	public void ClearLastLoseStage(int dungeonId = 0) {
		// Writes 0, so the next boss loss saves its stage instead of showing the tutorial.
		SetLastLoseStage (0);
	}

	/// <summary>
	/// 前回魔神に負けたステージをセーブする用のキーを返す
	/// </summary>
	private string GetLastLooseStageSaveKey(int dungeonId) {
		// Same prefix + dungeon id rule.
		return LAST_LOSE_STAGE_SAVE_KEY + dungeonId.ToString();
	}

	/// <summary>
	/// Debug simulation that clears stages in a loop from estimated damage per second, granting
	/// real rewards and saving each new stage, until a boss outlasts its limit. It then writes a
	/// log file and reloads the scene.
	/// </summary>
	public void DebugProgressStage(int maxProgressStage = 0) {
		// Does nothing outside DEBUG_MODE.
		if (!Define.DEBUG_MODE) {
			return;
		}

		// Every line of the run is collected here and written to the file at the end.
		var logTextList = new List<string> ();

		// 開始ステージ取得
		var startStage = GlobalSaveDataManager.Instance.GetCurrentStage ();

		// 取得にかかる時間計算に使用するDPS算出用データ（テスト用の適当に決定している数値）
		var ballNormalDamage = 1f;
		// Fixed multipliers for the simulation: ×1 for ordinary enemies and ×3 for bosses.
		var ballCriticalDamage = 3f;
		var ballServantDamage = ServantManager.Instance.GetServantBallPerSec ();

		// 推定プレイ時間（秒）
		var estimatedPlaySec = 0;

		// 開始ステージ情報をログ内に追加
		logTextList.Add ("開始ステージ:" + (startStage + 1));
		logTextList.Add ("ザコに対して1秒間にぶつけるタマちゃんの個数:" + ballNormalDamage.ToString ());
		logTextList.Add ("ボスに対して1秒間にぶつけるタマちゃんの個数:" + ballCriticalDamage.ToString ());

		// 開始ステージ中のレベルをログ内に追加
		logTextList.AddRange (PlayerStatusManager.Instance.DebugGetAllLvTextList());

		// Runs until a boss loss breaks the loop. Non-boss stages always count as wins.
		while (true) {
			logTextList.Add ("--------");
			if (this.currentStageData.enemyType != "normal") {
				logTextList.Add ("★★" + this.currentStageData.enemyType + "★★");
			}

			// Status is recalculated each stage because the automatic level-ups below change
			// damage and weights.
			StatusManager.Instance.UpdateStatus ();

			var ballNormalDamageBigint = StatusManager.Instance.GetStatus ().playerNormalDamage;
			var ballCriticalDamageBigInt = StatusManager.Instance.GetStatus ().playerCriticalDamage;
			var ballNormalPopWeight = StatusManager.Instance.GetStatus ().ballNormalPopWeight;
			var ballCriticalPopWeight = StatusManager.Instance.GetStatus ().ballCriticalPopWeight;
			var totalBallPopWeightNum = ballNormalPopWeight + ballCriticalPopWeight;
			// Weighted average damage; for example, normal 10 at weight 90 and critical 50 at
			// weight 10 gives (900 + 500) / 100 = 14.
			var ballDamageAvg = (ballNormalDamageBigint * ballNormalPopWeight + ballCriticalDamageBigInt * ballCriticalPopWeight) / totalBallPopWeightNum;
			System.Numerics.BigInteger ballDamagePerSec = 0;

			// プレイヤー秒間ダメージ取得
			var servantDamagePerSec = ServantManager.Instance.GetServantDamagePerSec ();
			// Metal uses a fixed 1 plus the servant ball rate in place of servant DPS; bosses use
			// the average × 3; every other type uses the average × 1.
			switch (this.currentStageData.enemyType) {
			case "metal":
				// メタル敵は硬めにしておく、サーヴァント貢献優先にする（快適プレイ可能）
				ballDamagePerSec = (int)ballNormalDamage;
				servantDamagePerSec = (int)ballServantDamage;
				break;
			case "boss":
				// ボス敵はボスクリティカル倍率に強化倍率倍をかける
				ballDamagePerSec = BigIntegerHelper.MultipleFloat(ballDamageAvg, ballCriticalDamage);
				break;
			default:
				ballDamagePerSec = BigIntegerHelper.MultipleFloat(ballDamageAvg, ballNormalDamage);
				break;
			}
			logTextList.Add ("playerDPS:" + ballDamagePerSec.ToString() + " servantDPS:" + servantDamagePerSec.ToString ());

			var dpsAll = ballDamagePerSec + servantDamagePerSec;

			var resultText = string.Empty;
			// A boss is lost when its HP is at least total DPS × limitSec, meaning it could not be
			// finished in time.
			if (this.currentStageData.enemyType == "boss" && this.currentStageData.enemyHp >= dpsAll * this.currentStageData.limitSec) {
				// 負け
				var remainHpPer = (this.currentStageData.enemyHp - dpsAll * this.currentStageData.limitSec) * 100 / this.currentStageData.enemyHp;
				// Remaining HP percent; for example, HP 1000, DPS 20 and limit 30 gives (1000 −
				// 600) × 100 / 1000 = 40.
				resultText = this.currentStageData.stage + "の魔神に敗北(残HP:" + remainHpPer + "%)";
				// Zeroes the saved boss timer before leaving the loop.
				StageTimer.Instance.SetRamainSec (GetStageRemainSecSaveKey(), 0);
				logTextList.Add (resultText);
				break;
			} else {
				// 勝ち
				resultText = resultText + this.currentStageData.stage + "の魔神に勝利";

				// 制限時間より(HP/秒間ダメージ) 但し0以下ならば1で設定
				resultText += "(";
				// Seconds per stage = HP / DPS truncated; for example, 95 / 20 gives 4, and
				// results below 1 are raised to 1.
				var requiredSec = int.Parse((this.currentStageData.enemyHp / dpsAll).ToString()); // リミットキーワードのために切り捨て
				if (requiredSec < 1) {
					requiredSec = 1;
				}

				estimatedPlaySec += requiredSec;
				resultText = resultText + requiredSec + "秒";
				var rewardCoin = this.currentStageData.enemyCoin;
				var rewardRelic = StatusManager.Instance.GetEnemyRewardRelic(this.currentStageData.enemyRelic, this.currentStageData.enemyType);
				var rewardMoney = StatusManager.Instance.GetEnemyRewardMoneyPerCoin(this.currentStageData.enemyCoin, this.currentStageData.enemyType) * rewardCoin;
				// Money and relics are added to the real save, not only to the log.
				GameMoney.Add (rewardMoney, GameMoney.TYPE.MONEY);
				resultText = resultText + " お金+" + rewardMoney;
				if (rewardRelic > 0) {
					GameMoney.Add (rewardRelic, GameMoney.TYPE.RELIC);
					resultText = resultText + " レリック+" + rewardRelic;
				}
				resultText += ")";
				logTextList.Add (resultText);

				// 次のステージに進む
				GlobalSaveDataManager.Instance.ProgressCurrentStage ();
				// Mirrors InitStage's data steps (advance, rebuild and save) without spawning an
				// enemy or touching the UI.
				var stage = GlobalSaveDataManager.Instance.GetCurrentStage () + 1;
				// currentStageData must be valid on entry, since the loop reads it before any
				// rebuild.
				this.lastStageData = this.currentStageData;
				this.currentStageData = GetNewStageData (stage);
				SetCurrentStageData (this.currentStageData);

				// ステージの始めにレベルアップ
				var autoLvUpLogTextList = PlayerStatusManager.Instance.DebugAutoLvUp();
				logTextList.AddRange (autoLvUpLogTextList);
			}
		}

		// 終了報告をログ内に追加
		var confirmText = string.Empty;

		confirmText += "★★RESULT★★";
		// Progress counts saved stages from start to end; the text shows both plus one as played
		// stage numbers.
		var endStage = GlobalSaveDataManager.Instance.GetCurrentStage ();
		var progressStageCount = endStage - startStage;
		confirmText += "\n" + (startStage+1) + "から" + (endStage+1) + "まで進捗！";
		// Formats total seconds as hh:mm:ss; for example, 3725 gives 01:02:05.
		confirmText += "\n推定プレイ時間:" + 
			(estimatedPlaySec / 60 / 60).ToString ("00") + ":" + 
			((estimatedPlaySec % (60 * 60)) / 60).ToString("00") + ":" + 
			(estimatedPlaySec % 60).ToString("00");
		foreach (var lvText in PlayerStatusManager.Instance.DebugGetAllLvTextList()) {
			confirmText += "\n" + lvText;
		}

		// ファイル名
		var fileName = "AutoProgressLog.txt";
		// The dialog names a path under Application.dataPath. The StreamWriter below opens the
		// bare file name relative to the process working directory.
		Dialog.ShowTitleDialog (confirmText + "\n\n" + Application.dataPath + "/" + fileName + "\nにログファイルを出力しました");

		// ファイル出力下処理
		confirmText = "--------\n" + confirmText;
		logTextList.Add (confirmText);
		// Opened with append false, so each run replaces the previous log.
		var sw = new System.IO.StreamWriter (fileName, false);
		foreach (string text in logTextList)
		{
			sw.WriteLine(text);
		}
		sw.Flush ();
		sw.Close ();

		// 最後に？シーンリロード
		// ステージ再シミュ用
		Application.LoadLevel (Application.loadedLevelName);
	}

	public void DebugClearCurrentEnemy() {
		// Clears only the saved enemy flag; the enemy on screen and the stage data are left as
		// they are.
		SetIsExistEnemy (false);
	}

	public void DebugForceLoseBoss() {
		// Only acts during a boss time battle. It zeroes the timer and stops the countdown itself
		// before calling OnLostBoss, so Update does not trigger a second loss.
		if (this.isDuringTimeBattle) {
			StageTimer.Instance.SetRamainSec (GetStageRemainSecSaveKey(), 0);
			this.isDuringTimeBattle = false;
			OnLostBoss (true);
		}
	}
}
