/*
 * Runs the single active enemy of a stage. It spawns the enemy's prefab and keeps its HP in save
 * storage, keyed by dungeon id. It takes damage from player balls, servants, skills and summons.
 * Hits go from OnDamageHit to MinusCurrentHp, which shows a pooled damage number, clamps and saves
 * the new HP, shakes the camera or the enemy, and refreshes the HP bars. At zero HP it pops the
 * coin, relic and material rewards, tells StageManager, and plays the death animation before it
 * destroys the object. CreateNewEnemy or RestoreEnemy must run before any damage, because they set
 * currentStageData and enemyObj.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using System.Numerics;
using DG.Tweening;
using Fie.Utility;
using UnityEngine.UI;

public class EnemyManager : MonoBehaviour {
  const string CURRENT_HP_SAVE_KEY = "CURRENT_HP_SAVE_KEY"; // ローカル保存に必要な文字列
  /// <summary>
  /// Used as the owner name for the timer pause and the tap/pop disable flags set during a boss
  /// death, so the same name clears them again in the death callback.
  /// </summary>
  private const string STAGE_STATE_FLAG_NAME = "ENEMY_ANIMATION";

  public enum DAMAGE_TYPE {
    NORMAL,
    HP_PER // 敵のHP％だけのダメージ
  }

  // ダメージの大元 ダメージ表示などの参照に利用
  public enum DAMAGE_FROM_TYPE {
    PLAYER_NORMAL, // 通常玉
    PLAYER_CRITICAL, // クリティカル
    SERVANT, // サーバント
    SKILL, // スキル
    SUMMON // サモン（スキル）
  }

  // ////////////////////////////////////////////////
  public static EnemyManager Instance {
    get {
      if (_instance == null) {
        GameObject obj = new GameObject("EnemyManager");
        _instance = obj.AddComponent<EnemyManager>();
      }
      return _instance;
    }
  }
  // ////////////////////////////////////////////////
  private static EnemyManager _instance;

  public Text currentHpText;
  public Slider hpBar;
  public Slider hpBarRed;
  public GameObject normalDamageTextPrefab;
  public GameObject criticalDamageTextPrefab;
  public GameObject servantDamageTextPrefab;
  public GameObject effectEnemyExplosionPrefab;
  public RectTransform damageTextParentCanvasRectTransform;

  public GameObject skillHitPosObj;

  /// <summary>
  /// The tween sliders on the two bars, fetched in Awake. The main bar moves at once and the red
  /// bar trails behind it to show the HP just lost.
  /// </summary>
  private uTools.uTweenSlider hpBarTweenSlider;
  private uTools.uTweenSlider hpBarRedTweenSlider;

  private NumTextUpdater currentHpTextUpdater;

  /// <summary>
  /// HP value the bars last showed. UpdateHpBar tweens from it, and PlayBossHpBarStartAnimation
  /// sets it.
  /// </summary>
  private BigInteger lastHp = 0;

  private GameObject enemyObj;
  private Animator enemyObjAnimator;

  private StageData currentStageData;

  /// <summary>
  /// Gate for OnDamageHit and GetEnemyPerHp. It is false from the killing hit until the next
  /// CreateNewEnemy or RestoreEnemy.
  /// </summary>
  private bool isEnemyExist = false;

  /// <summary>
  /// Reused for every save key and cleared before each use, because HP is read from save on every
  /// hit.
  /// </summary>
  StringBuilder stringBuilder = new StringBuilder();
  private Wiggler wigglerCamera;
  private Wiggler wigglerEnemy;

  // ////////////////////////////////////////////////
  void Awake () {
    // Only the first instance registers itself as _instance.
    if (_instance == null) {
      _instance = this;
    }
    hpBarTweenSlider = hpBar.GetComponent<uTools.uTweenSlider>();
    hpBarRedTweenSlider = hpBarRed.GetComponent<uTools.uTweenSlider>();
    currentHpTextUpdater = currentHpText.GetComponent<NumTextUpdater>();

    // The bars start empty and the text blank until an enemy is shown.
    currentHpText.text = string.Empty;
    hpBar.value = 0;
    hpBarRed.value = hpBar.value;

    wigglerCamera = new Wiggler(Camera.main.transform);
  }

  /// <summary>
  /// Shakes run in LateUpdate so they offset the transforms after the normal Update movement. The
  /// enemy wiggler exists only once SetView has run.
  /// </summary>
  private void LateUpdate () {
    wigglerCamera.UpdateWiggler(Time.deltaTime);
    if (wigglerEnemy != null) {
      wigglerEnemy.UpdateWiggler(Time.deltaTime);
    }
  }

  // ////////////////////////////////////////////////
  // 新しい敵
  public void CreateNewEnemy (StageData stageData, Action callback) {
    currentStageData = stageData;

    // Full HP is saved before SetView because SetView's UpdateHpBar reads HP back from save. The
    // callback runs at once, in the same call.
    SetCurrentHp(stageData.enemyHp);
    SetView();
    SetEnemyExist(true);

    callback();
  }

  // 敵を復元して表示する ステージ開始時などに復元
  public void RestoreEnemy (StageData stageData) {
    currentStageData = stageData;

    var currentHp = GetCurrentHp();
    // Saved HP below 1 means this enemy was already beaten. The stage is told it is gone, and
    // nothing is spawned.
    if (currentHp < 1) {
      StageManager.Instance.OnEnemyDisappeared();
      return;
    }

    SetView();
    SetEnemyExist(true);
  }

  // 敵の表示
  private void SetView (bool isSkipAnimation = false) {
    // Loads the prefab from Resources. An empty enemySprite keeps the prefab's own sprite.
    var loadPrefab = Resources.Load<GameObject>("Prefab/enemy_stage/" + currentStageData.enemyPrefab);

    enemyObj = Instantiate(loadPrefab);
    if (currentStageData.enemySprite != string.Empty) {
      enemyObj.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Sprite/enemy_stage/" + currentStageData.enemySprite);
    }
    enemyObjAnimator = enemyObj.GetComponent<Animator>();

    // Tweens from lastHp. After a kill lastHp is 0, so a new enemy's bar fills from empty to its
    // saved HP.
    UpdateHpBar();
    // Replaces the previous enemy's wiggler, so LateUpdate shakes only the new object.
    wigglerEnemy = new Wiggler(enemyObj.transform);
  }

  // 存在する敵を消す（オブジェクトを破棄する ステージ切り替え時に）
  public void ResetCurrentEnemey () {
    // Safe to call with no enemy shown. Saved HP is left untouched, so RestoreEnemy can show the
    // same enemy later.
    if (enemyObj != null) {
      Destroy(enemyObj);
    }
    SetEnemyExist(false);
  }

  // 敵が存在しない状態に（それ以上、生きた敵が出てこない）
  public void SetEnemyNotExistState () {
    // Only clears the flag. The enemy object stays in the scene.
    SetEnemyExist(false);
  }

  // 現在のHPを減らす
  private void MinusCurrentHp (
    BigInteger minusNum, // 減らす値
    Vector2 damageTextPos,
    DAMAGE_FROM_TYPE damageFromType) {
    // HP is read from save on every hit rather than cached.
    var currentHp = GetCurrentHp();

    // 死んでいるので何もしない
    if (currentHp <= 0) {
      return;
    }

    GameObject damageTextObj;
    // Picks the damage-number prefab. SKILL reuses the critical prefab, and SUMMON falls through
    // to the normal one.
    switch (damageFromType) {
    case DAMAGE_FROM_TYPE.SERVANT:
      damageTextObj = ObjectPool.instance.GetGameObject(servantDamageTextPrefab);
      break;
    case DAMAGE_FROM_TYPE.PLAYER_CRITICAL:
      damageTextObj = ObjectPool.instance.GetGameObject(criticalDamageTextPrefab);
      break;
    case DAMAGE_FROM_TYPE.SKILL:
      damageTextObj = ObjectPool.instance.GetGameObject(criticalDamageTextPrefab);
      break;
    case DAMAGE_FROM_TYPE.PLAYER_NORMAL:
    default:
      damageTextObj = ObjectPool.instance.GetGameObject(normalDamageTextPrefab);
      break;
    }
    // worldPositionStays false keeps the prefab's local layout under the damage canvas.
    damageTextObj.GetComponent<RectTransform>().SetParent(damageTextParentCanvasRectTransform, false);

    var damageText = damageTextObj.GetComponent<DamageText>();
    damageText.SetNum(minusNum);
    damageText.SetPos(damageTextParentCanvasRectTransform, damageTextPos);

    // Clamps to 0..max. For example, HP 50 with damage 80 gives -30, saved as 0. The upper clamp
    // stops a negative amount from raising HP above enemyHp.
    var newHp = currentHp - minusNum;
    if (newHp < 0) { newHp = 0; }
    if (newHp > currentStageData.enemyHp) { newHp = currentStageData.enemyHp; }
    SetCurrentHp(newHp);

    // Critical and skill hits get a short camera shake. A boss kill below calls Initialize again
    // with a longer, stronger shake.
    if (damageFromType == DAMAGE_FROM_TYPE.PLAYER_CRITICAL || damageFromType == DAMAGE_FROM_TYPE.SKILL) {
      wigglerCamera.Initialize(0.2f, 6, new Vector3(0.2f, 0.2f, 0f));
    }
    // ボスのラスト 派手に演出
    if (newHp == 0 && currentStageData.enemyType == "boss") {
      wigglerCamera.Initialize(1.8f, 50, new Vector3(0.12f, 0.12f, 0f));
    } else if (damageFromType == DAMAGE_FROM_TYPE.PLAYER_NORMAL) {
      wigglerEnemy.Initialize(0.1f, 2, new Vector3(0.05f, 0.05f, 0f));
    }
    damageText.Play();

    // Must come after SetCurrentHp, because UpdateHpBar reads the new HP from save.
    UpdateHpBar();

    // 倒した
    if (newHp == 0) {
      // Cleared first, so hits that land during the death animation take the no-enemy path in
      // OnDamageHit.
      SetEnemyExist(false);
      // 倒した報酬
      ExecEnemyRewardGet();
      // 勝利通知
      StageManager.Instance.OnWonEnemy();

      // ボスはアニメーション停止
      if (currentStageData.enemyType == "boss") {
        // For a boss, the stage timer and taps/pops stay blocked until its death animation ends.
        // The callback below lifts them under the same flag name.
        StageTimer.Instance.Pause(STAGE_STATE_FLAG_NAME);
        StageStateManager.Instance.SetDisableFlag(StageStateManager.TYPE.STAGE_OBJ_TAP, STAGE_STATE_FLAG_NAME);
        StageStateManager.Instance.SetDisableFlag(StageStateManager.TYPE.STAGE_UI_TAP, STAGE_STATE_FLAG_NAME);
        StageStateManager.Instance.SetDisableFlag(StageStateManager.TYPE.STAGE_OBJ_POP, STAGE_STATE_FLAG_NAME);
      } else {
        // Non-boss enemies get a pooled explosion effect.
        ObjectPool.instance.GetGameObject(effectEnemyExplosionPrefab);
      }

      // Runs once the die animation has finished. It destroys the enemy and lets StageManager move
      // on.
      StartCoroutine(EnemyDeadAnimation(() => {

        if (currentStageData.enemyType == "boss") {
          StageTimer.Instance.Resume(STAGE_STATE_FLAG_NAME);
          StageStateManager.Instance.ClearDisableFlag(StageStateManager.TYPE.STAGE_OBJ_TAP, STAGE_STATE_FLAG_NAME);
          StageStateManager.Instance.ClearDisableFlag(StageStateManager.TYPE.STAGE_UI_TAP, STAGE_STATE_FLAG_NAME);
          StageStateManager.Instance.ClearDisableFlag(StageStateManager.TYPE.STAGE_OBJ_POP, STAGE_STATE_FLAG_NAME);
        }

        Destroy(enemyObj);
        StageManager.Instance.OnEnemyDisappeared();
      }));

    }
    // まだ敵生きてる
    else if (damageFromType != DAMAGE_FROM_TYPE.SERVANT && damageFromType != DAMAGE_FROM_TYPE.SUMMON) {

      if (enemyObj != null) {
        // Only player balls and skills play the damage reaction. Servant and summon hits do not.
        enemyObjAnimator.SetTrigger("damage");
      }
    }
  }

  // 敵が倒れる時のアニメーション
  IEnumerator EnemyDeadAnimation (Action callback) {
    // Waits 0.1 s after triggering "die" so the animator has moved into the die state. It then
    // polls layer 0 each frame until normalizedTime reaches 1, one full play, before running the
    // callback.
    AudioManager.Instance.PlaySe("dead");

    enemyObjAnimator.SetTrigger("die");
    yield return new WaitForSeconds(0.1f);
    var info = enemyObjAnimator.GetCurrentAnimatorStateInfo(0);
    while (true) {
      if (enemyObjAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f) {
        break;
      }
      yield return null;
    }
    callback();
  }

  // 敵の討伐報酬を受け取る
  void ExecEnemyRewardGet () {
    // お金
    if (currentStageData.enemyCoin > 0) {
      // Pops enemyCoin coins, each worth moneyPerCoin as adjusted by StatusManager for the enemy
      // type.
      var moneyPerCoin = StatusManager.Instance.GetEnemyRewardMoneyPerCoin(currentStageData.moneyPerCoin, currentStageData.enemyType);
      PopManager.Instance.PopRewardObj(PopManager.REWARD_POP_OBJ_TYPE.COIN, currentStageData.enemyCoin, moneyPerCoin);
    }

    {
      // StatusManager gives the relic count. A result of 0 pops nothing.
      int relicNum = StatusManager.Instance.GetEnemyRewardRelic(currentStageData.enemyRelic, currentStageData.enemyType);
      if (relicNum > 0) {
        PopManager.Instance.PopRewardObj(PopManager.REWARD_POP_OBJ_TYPE.RELIC, relicNum, null);
      }
    }

    //////////////////////////////
    // 敵素材ドロップ
    {
      var dropTableId = currentStageData.dropTableId;
      // A dropTableId of 0 means the stage has no material drops.
      if (dropTableId != 0) {
        var dropTableList = DropTableMasterManager.Instance.GetList(dropTableId);
        if (dropTableList.Count > 0) {
          var dropStatus = StatusManager.Instance.GetStatus();
          float enemyMaterialDropAddPer = dropStatus.enemyMaterialDropAddPer;

          for (int i = 0; i < dropTableList.Count; i++) {
            var item = dropTableList[i];
            // The drop bonus scales each entry's chance: per 10 with a bonus of 50 gives 15,
            // compared against a 0–100 roll. Each entry rolls on its own, so several materials can
            // drop at once. Only MATERIAL entries pop, one each.
            float dropPer = item.per * (100 + enemyMaterialDropAddPer) / 100;
            if (dropPer > 0) {
              float targetPer = UnityEngine.Random.Range(0f, 100f);
              if (dropPer >= targetPer) {
                if (item.drop_type == "MATERIAL") {
                  PopManager.Instance.PopMaterialObj(item.drop_type_arg, 1);
                }
              }
            }
          }
        }
      }
    }
  }

  // HPゲージを更新
  private void UpdateHpBar () {
    var currentHp = GetCurrentHp();

    // Computes per-mille in BigInteger so very large HP values never go through float first. For
    // example, 750 of 1000 gives 750, so 0.75. Any remainder is truncated.
    var fromPerMille = (1000 * lastHp) / currentStageData.enemyHp;
    var toPerMille = (1000 * currentHp) / currentStageData.enemyHp;

    // The BigInteger result is turned into a float through its decimal string.
    float from = float.Parse(fromPerMille.ToString()) / 1000f;
    float to = float.Parse(toPerMille.ToString()) / 1000f;

    hpBarTweenSlider.Reset();
    hpBarTweenSlider.duration = 0.1f;
    hpBarTweenSlider.from = from;
    hpBarTweenSlider.to = to;
    hpBarTweenSlider.Play();

    // The red bar starts its own delayed tween toward the same target.
    StartCoroutine(UpdateRedHpBar(from, to));

    // The number counts to the new HP over the same 0.1 s as the main bar.
    currentHpTextUpdater.UpdateNum(currentHp, 0.1f);

    // Remembered so the next hit tweens from where this one ended.
    lastHp = currentHp;
  }

  // 赤色のhpを少し遅れて動かす
  IEnumerator UpdateRedHpBar (float from, float to) {
    // The red bar waits 0.2 s, then moves for 0.2 s, so it lags behind the main bar.
    yield return new WaitForSeconds(0.2f);

    hpBarRedTweenSlider.Reset();
    hpBarRedTweenSlider.duration = 0.2f;
    hpBarRedTweenSlider.from = from;
    hpBarRedTweenSlider.to = to;
    hpBarRedTweenSlider.Play();
  }

  // //////////////////////////////////////////////
  // HP
  // 現在のHPをローカルに保存
  private void SetCurrentHp (BigInteger hp, int dungeonId = 0) {
    // A dungeonId of 0 means the current dungeon, so each dungeon keeps its own enemy HP.
    if (dungeonId == 0) {
      dungeonId = GlobalSaveDataManager.Instance.GetCurrentDungeonId();
    }

    SaveWrapper.SetBigInteger(GetCurrentHpSaveKey(dungeonId), hp);
  }

  // ローカルから現在のHPを取得
  private BigInteger GetCurrentHp (int dungeonId = 0) {
    // Reads from the same per-dungeon key that SetCurrentHp writes.
    if (dungeonId == 0) {
      dungeonId = GlobalSaveDataManager.Instance.GetCurrentDungeonId();
    }

    return SaveWrapper.GetBigInteger(GetCurrentHpSaveKey(dungeonId));
  }

  // 現在のHP保存キーを作る
  private string GetCurrentHpSaveKey (int dungeonId) {
    // Builds a key such as CURRENT_HP_SAVE_KEY + 3 → "CURRENT_HP_SAVE_KEY3".
    stringBuilder.Length = 0;
    return stringBuilder.Append(CURRENT_HP_SAVE_KEY).Append(dungeonId).ToString();
  }

  // 敵HPを最大まで減らす
  public void ForceKillEnemey () {
    // Deals exactly the remaining HP as SKILL, so the normal kill path runs with rewards, shake
    // and a critical-style number. enemyObj must be present.
    MinusCurrentHp(GetCurrentHp(), enemyObj.transform.position, DAMAGE_FROM_TYPE.SKILL);
  }

  // デバッグで敵を強制的に倒す
  public void DebugKill () {
    // Same kill as ForceKillEnemey, but only when Define.DEBUG_MODE is on.
    if (!Define.DEBUG_MODE) return;

    MinusCurrentHp(GetCurrentHp(), enemyObj.transform.position, DAMAGE_FROM_TYPE.SKILL);
  }

  // デバッグで敵の体力を最大にする
  public void DebugSetHpMax () {
    if (!Define.DEBUG_MODE) return;

    // Only the saved value changes. The bars show it on the next UpdateHpBar.
    SetCurrentHp(currentStageData.enemyHp);
  }

  // //////////////////////////////////////////////////////
  // hitEffectPrefab ヒット時のエフェクト エフェクトがなくてもOK
  // ダメージを与えた
  public void OnDamageHit (
    BigInteger damageNum, // ダメージの数値
    DAMAGE_FROM_TYPE damageFromType = DAMAGE_FROM_TYPE.PLAYER_NORMAL,
    GameObject hitEffectPrefab = null) {

    // Without a hit position, the damage number and effect use skillHitPosObj's position.
    OnDamageHit(damageNum, damageFromType, skillHitPosObj.transform.position, hitEffectPrefab);
  }

  // ダメージを与えた 位置指定あり
  public void OnDamageHit (
    BigInteger damageNum, // ダメージの数値
    DAMAGE_FROM_TYPE damageFromType,
    Vector3 hitPos, // キャラが攻撃した位置
    GameObject hitEffectPrefab = null) {

    // 敵が存在しない時は何もしない
    if (!IsEnemyExist()) {
      // With no enemy, normal and critical balls are popped back as balls instead of being lost.
      // Other damage sources are ignored.
      switch (damageFromType) {
      case DAMAGE_FROM_TYPE.PLAYER_NORMAL:
        PopManager.Instance.PopNormalBall(1);
        break;
      case DAMAGE_FROM_TYPE.PLAYER_CRITICAL:
        PopManager.Instance.PopCriticalBall(1);
        break;
      }
      return;
    }

    switch (damageFromType) {
    case DAMAGE_FROM_TYPE.PLAYER_NORMAL:
      // Ball hits are logged only when an enemy is there to take them.
      LogManager.Instance.AddLog(LogManager.LOG_TYPE.NORMAL_BALL, 1);
      break;
    case DAMAGE_FROM_TYPE.PLAYER_CRITICAL:
      LogManager.Instance.AddLog(LogManager.LOG_TYPE.CRITICAL_BALL, 1);
      break;
    }

    // エフェクトがあれば
    if (hitEffectPrefab != null) {
      // The effect spawns at the hit position; the cast to Vector2 drops z.
      ObjectPool.instance.GetGameObject(hitEffectPrefab, (Vector2)hitPos);
    }

    // メタルスライムなら1
    if (currentStageData.enemyType == "metal") {
      // Metal enemies lose exactly 1 HP per hit, whatever the source or amount.
      damageNum = 1;
    }

    // ダメージを与える
    MinusCurrentHp(damageNum, hitPos, damageFromType);

    // ダメージからのお金ドロップ
    var coinDropPer = 0;
    // Coin chance is an integer percent. Random.Range(0, 100) gives 0–99, so 30 succeeds on rolls
    // 0–29, which is 30%. Skill and summon hits get 0. The roll happens even on the killing hit.
    if (damageFromType == DAMAGE_FROM_TYPE.PLAYER_NORMAL || damageFromType == DAMAGE_FROM_TYPE.PLAYER_CRITICAL) {
      coinDropPer = StatusManager.Instance.GetStatus().ballHitCoinDropPer;
    } else if (damageFromType == DAMAGE_FROM_TYPE.SERVANT) {
      coinDropPer = StatusManager.Instance.GetStatus().servantDamageHitCoinDropPer;
    }
    if (coinDropPer > 0 && coinDropPer > UnityEngine.Random.Range(0, 100)) {
      PopManager.Instance.PopRewardObj(PopManager.REWARD_POP_OBJ_TYPE.COIN, 1, StageManager.Instance.GetCurrentStageMoneyPerCoin());
    }
  }

  // //////////////////////////////////////////////
  // セッター ゲッター

  private void SetEnemyExist (bool flag) {
    isEnemyExist = flag;
  }

  // 敵の何％
  public BigInteger GetEnemyPerHp (int per) {
    if (!IsEnemyExist()) {
      return 0;
    }
    return currentStageData.enemyHp * per / 100;
  }

  private bool IsEnemyExist () {
    return isEnemyExist;
  }

  // ボスのスタート演出
  public void PlayBossHpBarStartAnimation (BigInteger hp, float duration) {
    float from = 0f;
    float to = 1f;

    hpBarTweenSlider.Reset();
    hpBarTweenSlider.duration = duration;
    hpBarTweenSlider.from = from;
    hpBarTweenSlider.to = to;
    hpBarTweenSlider.Play();

    hpBarRedTweenSlider.Reset();
    hpBarRedTweenSlider.duration = duration;
    hpBarRedTweenSlider.from = from;
    hpBarRedTweenSlider.to = to;
    hpBarRedTweenSlider.Play();

    currentHpTextUpdater.UpdateNum(hp, duration);

    lastHp = hp;
  }
}
