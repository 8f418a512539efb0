/*
 * Computes the player's combined Status from upgrade levels and effects registered by other
 * systems, caching it until something changes. AddEffect, AddEffectList, the removal methods and
 * SetServantInDeckIdList each mark the cache dirty. GetStatus rebuilds it on the next read or when
 * the weekday changes. Effects count only when open and their condition matches, whether that is
 * the weekday, deck membership, or a per-servant or per-skill target. Reward, servant and skill
 * helpers apply the cached percentages and second offsets to base values, while ExecEffect passes
 * immediate effects to other managers without storing them.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using UnityEngine;

/// <summary>
/// ステータス管理クラス
/// プレイヤーのレベルと、各所（スキル・アーティファクト・アイテム・ダンジョン・VIP・月額・イベント）から
/// 追加されたエフェクトを元に Status を計算する。
/// Percent effects add up per type (effect_arg summed); the sources re-add their effects on start,
/// so nothing is saved here.
/// </summary>
public class StatusManager : MonoBehaviour
{
	/* 基本値 */
	private const int BASE_ENEMY_NORMAL_WEIGHT = 90;
	private const int BASE_ENEMY_GOLD_WEIGHT = 5;
	private const int BASE_ENEMY_METAL_WEIGHT = 5;
	private const int BASE_BALL_NORMAL_POP_WEIGHT = 90;
	private const int BASE_BALL_CRITICAL_POP_WEIGHT = 10;
	private const int BASE_TAP_BALL_POP_NUM = 1;
	private const int BASE_DAILY_ORDER_RANK = 1;
	private const int BASE_SKILL_SELECT_CHOICE_NUM = 3;

	private static StatusManager _instance;
	/// <summary>
	/// Creates a host GameObject on first access; Awake keeps the first registered instance.
	/// </summary>
	public static StatusManager Instance {
		get {
			if (_instance == null) {
				_instance = new GameObject("StatusManager").AddComponent<StatusManager>();
			}
			return _instance;
		}
	}

	/* 有効なエフェクト */
	private List<StatusEffect> effectList = new List<StatusEffect>();

	/* デッキに入っている下僕id（0は空き枠） */
	private List<int> servantInDeckIdList = new List<int>();

	private Status status;
	/// <summary>
	/// Starts true so the first GetStatus builds the status.
	/// </summary>
	private bool isNeedUpdate = true;
	// day_of_the_week conditions change with the date, so the status is rebuilt when the day changes.
	private DayOfWeek statusDayOfWeek;

	void Awake () {
		if (_instance == null) {
			_instance = this;
		}
	}

	#region STATUS

	public Status GetStatus() {
		if (isNeedUpdate || statusDayOfWeek != DateTime.Now.DayOfWeek) {
			UpdateStatus();
		}
		return status;
	}

	/// <summary>
	/// Rebuilds every field from the current player levels and the active effects.
	/// </summary>
	public void UpdateStatus() {
		var newStatus = new Status();
		statusDayOfWeek = DateTime.Now.DayOfWeek;

		// プレイヤーのレベルから攻撃力
		BigInteger attack = GetPlayerStatusValue(PlayerStatusManager.PLAYER_STATUS_TYPE.attack);
		BigInteger critical = GetPlayerStatusValue(PlayerStatusManager.PLAYER_STATUS_TYPE.critical);
		// BigInteger division truncates. Attack 250 with a 20 sum gives 250*120/100 = 300;
		// critical 3 with sum 50 then gives 300*3*150/100 = 1350, and a servant sum of 10 gives
		// 300*10/100 = 30.
		newStatus.playerNormalDamage = attack * (100 + GetEffectArgSum("PLAYER_NORMAL_DAMAGE_ADD")) / 100;
		// The critical value is a multiplier of the normal damage.
		newStatus.playerCriticalDamage = newStatus.playerNormalDamage * critical * (100 + GetEffectArgSum("PLAYER_CRITICAL_DAMAGE_ADD")) / 100;
		// Added to every servant hit, as a percent of the normal damage.
		newStatus.servantDamage = newStatus.playerNormalDamage * GetEffectArgSum("SERVANT_PLAYER_DAMAGE_ADD") / 100;

		// 出現の重み
		newStatus.enemyNormalWeight = BASE_ENEMY_NORMAL_WEIGHT + GetEffectArgSum("ENEMY_NORMAL_WEIGHT_ADD");
		// Weights are base plus summed args with no bounds, e.g. gold 5 plus 15 gives 20.
		newStatus.enemyGoldWeight = BASE_ENEMY_GOLD_WEIGHT + GetEffectArgSum("ENEMY_GOLD_WEIGHT_ADD");
		newStatus.enemyMetalWeight = BASE_ENEMY_METAL_WEIGHT + GetEffectArgSum("ENEMY_METAL_WEIGHT_ADD");
		newStatus.ballNormalPopWeight = BASE_BALL_NORMAL_POP_WEIGHT + GetEffectArgSum("BALL_NORMAL_POP_WEIGHT_ADD");
		newStatus.ballCriticalPopWeight = BASE_BALL_CRITICAL_POP_WEIGHT + GetEffectArgSum("BALL_CRITICAL_POP_WEIGHT_ADD");

		// ドロップ
		newStatus.allEnemyCoinDropAddPer = GetEffectArgSum("ALL_ENEMY_COIN_DROP_ADD");
		newStatus.enemyNormalCoinDropAddPer = GetEffectArgSum("ENEMY_NORMAL_COIN_DROP_ADD");
		newStatus.bossCoinDropAddPer = GetEffectArgSum("BOSS_COIN_DROP_ADD");
		newStatus.enemyGoldCoinDropAddPer = GetEffectArgSum("ENEMY_GOLD_COIN_DROP_ADD");
		newStatus.enemyMetalRelicDropAddPer = GetEffectArgSum("ENEMY_METAL_RELIC_DROP_ADD");
		newStatus.enemyMaterialDropAddPer = GetEffectArgSum("ENEMY_MATERIAL_DROP_ADD");
		newStatus.ballHitCoinDropPer = GetEffectArgSum("BALL_HIT_COIN_DROP");
		newStatus.servantDamageHitCoinDropPer = GetEffectArgSum("SERVANT_HIT_COIN_DROP");

		// ボス
		newStatus.bossHpMinusPer = GetEffectArgSum("BOSS_HP_MINUS");
		newStatus.bossTimeAddPer = GetEffectArgSum("BOSS_TIME_ADD");
		// Presence flags ignore effect_arg: any open effect with a matching condition turns them
		// on.
		newStatus.isBossTimerStop = IsExistEffect("BOSS_TIMER_STOP");

		// 玉
		// BALL_POP_SPEED_ADD shortens the master interval: 100 gives half the interval.
		newStatus.ballPopIntervalSec = ConstMasterManager.Instance.Get("BALL_POP_INTERVAL_SEC") * 100f / Mathf.Max(1, 100 + GetEffectArgSum("BALL_POP_SPEED_ADD"));
		newStatus.tapBallPopNum = BASE_TAP_BALL_POP_NUM + GetEffectArgSum("TAP_BALL_POP_NUM_ADD");

		// プレステージ・その他
		newStatus.prestageRelicAddPer = GetEffectArgSum("PRESTAGE_RELIC_ADD");
		newStatus.prestageDPAddPer = GetEffectArgSum("PRESTAGE_DP_ADD");
		newStatus.returnBonusCoinAddPer = GetEffectArgSum("RETURN_BONUS_COIN_ADD");
		newStatus.videoBoxCoinAddPer = GetEffectArgSum("VIDEO_BOX_COIN_ADD");
		newStatus.isReturnBonusAvailable = IsExistEffect("RETURN_BONUS_AVAILABLE");
		newStatus.dailyOrderRank = BASE_DAILY_ORDER_RANK + GetEffectArgSum("DAILY_ORDER_RANK_ADD");
		newStatus.skillSelectChoiceNum = BASE_SKILL_SELECT_CHOICE_NUM + GetEffectArgSum("SKILL_SELECT_CHOICE_NUM_ADD");

		// 下僕
		newStatus.allServantSpeedAddPer = GetServantEffectArgSum("SERVANT_SPEED_ADD", null);
		// Empty slots (id 0) are skipped; each filled slot adds its own entry, so a servant in two
		// slots yields two.
		for (int i = 0; i < servantInDeckIdList.Count; i++) {
			if (servantInDeckIdList[i] == 0) {
				continue;
			}
			ServantMaster master = ServantMasterManager.Instance.Get(servantInDeckIdList[i]);
			var servantEffect = new Status.ServantEffect();
			servantEffect.servantId = master.servant_id;
			// Per-servant sums include unconditioned effects plus those whose servant, attribute
			// or battle_type matches this servant.
			servantEffect.damageAddPer = GetServantEffectArgSum("SERVANT_DAMAGE_ADD", master);
			servantEffect.speedAddPer = GetServantEffectArgSum("SERVANT_SPEED_ADD", master);
			servantEffect.attribute = master.attribute;
			servantEffect.battle_type = master.battle_type;
			newStatus.servantEffectList.Add(servantEffect);
		}

		// スキル（skillId 0 は全スキル対象）
		foreach (StatusEffect statusEffect in effectList) {
			EffectData effectData = statusEffect.effectData;
			bool isEffectTime = IsActiveEffect(effectData, "SKILL_EFFECT_TIME_ADD");
			bool isChargeTime = IsActiveEffect(effectData, "SKILL_CHARGE_TIME_MINUS");
			if (!isEffectTime && !isChargeTime) {
				continue;
			}
			int skillId = 0;
			// Skill-conditioned effects go to their own skill id without a condition check; other
			// effects must match their condition and land under id 0, which applies to every
			// skill.
			if (effectData.effect_condition_type == "skill") {
				skillId = effectData.effect_condition_type_arg;
			}
			else if (!IsConditionMatch(effectData)) {
				continue;
			}
			// Entries merge by skill id, so two +3 s effects on skill 5 give one entry of 6 s.
			Status.SkillEffect skillEffect = newStatus.skillEffectList.Find(e => e.skillId == skillId);
			if (skillEffect == null) {
				skillEffect = new Status.SkillEffect();
				skillEffect.skillId = skillId;
				newStatus.skillEffectList.Add(skillEffect);
			}
			if (isEffectTime) {
				skillEffect.effectTimeAddSec += effectData.effect_arg;
			}
			else {
				skillEffect.chargeTimeMinusSec += effectData.effect_arg;
			}
		}

		// Assigned only when complete; with the weekday saved above, GetStatus skips rebuilding
		// until a change or a new day.
		status = newStatus;
		isNeedUpdate = false;
	}

	private BigInteger GetPlayerStatusValue(PlayerStatusManager.PLAYER_STATUS_TYPE type) {
		int lv = GlobalSaveDataManager.Instance.GetPlayerLv(type);
		return new BigInteger(PlayerStatusMasterManager.Instance.Get(type, lv).value);
	}

	#endregion

	#region EFFECT

	/// <summary>
	/// No duplicate check: adding the same effect twice counts it twice until RemoveEffect drops
	/// both.
	/// </summary>
	public void AddEffect(StatusEffect.FROM_TYPE fromType, int id, EffectData effectData) {
		var statusEffect = new StatusEffect();
		statusEffect.fromType = fromType;
		statusEffect.id = id;
		statusEffect.effectData = effectData;
		effectList.Add(statusEffect);
		isNeedUpdate = true;
	}

	public void AddEffectList(StatusEffect.FROM_TYPE fromType, int id, List<EffectData> effectDataList) {
		foreach (EffectData effectData in effectDataList) {
			AddEffect(fromType, id, effectData);
		}
	}

	/// <summary>
	/// Removes every effect added under this source and id.
	/// </summary>
	public void RemoveEffect(StatusEffect.FROM_TYPE fromType, int id) {
		effectList.RemoveAll(e => e.fromType == fromType && e.id == id);
		isNeedUpdate = true;
	}

	public void RemoveAllEffectFromType(StatusEffect.FROM_TYPE fromType) {
		effectList.RemoveAll(e => e.fromType == fromType);
		isNeedUpdate = true;
	}

	/// <summary>
	/// 指定元の指定タイプのエフェクト値の合計（条件は見ない）
	/// </summary>
	public int GetEffectArgSumFromFromType(StatusEffect.FROM_TYPE fromType, string effectType) {
		// Ignores conditions and truncates the float sum once, e.g. 0.5 + 0.7 gives 1.
		float sum = 0;
		foreach (StatusEffect statusEffect in effectList) {
			if (statusEffect.fromType == fromType && IsActiveEffect(statusEffect.effectData, effectType)) {
				sum += statusEffect.effectData.effect_arg;
			}
		}
		return (int)sum;
	}

	/// <summary>
	/// 即時発動のエフェクト（EXEC_）を実行する
	/// </summary>
	public void ExecEffect(EffectData effectData) {
		// effect_arg is truncated to an int, e.g. 12.9 becomes 12.
		int arg = (int)effectData.effect_arg;
		switch (effectData.effect_type) {
			case "EXEC_PER_DAMAGE": // 攻撃力の％ダメージ
				// With normal damage 300 and arg 50 the hit is 150.
				EnemyManager.Instance.OnDamageHit(GetStatus().playerNormalDamage * arg / 100, EnemyManager.DAMAGE_FROM_TYPE.SKILL);
				break;
			case "EXEC_HP_PER_DAMAGE": // 敵HPの％ダメージ
				EnemyManager.Instance.OnDamageHit(EnemyManager.Instance.GetEnemyPerHp(arg), EnemyManager.DAMAGE_FROM_TYPE.SKILL);
				break;
			case "EXEC_CHANGE_BALL_TO_CRITICAL_BALL":
				PopManager.Instance.ChangeBallToCriticalBall(arg);
				break;
			case "EXEC_CHANGE_COIN_TO_CRITICAL_BALL":
				PopManager.Instance.ChangeCoinToCriticalBall(arg);
				break;
			case "EXEC_POP_VIDEO_BOX":
				PopManager.Instance.ForcePopVideoBox();
				break;
			case "EXEC_POP_INTERSTITIAL_BOX":
				PopManager.Instance.PopInterstitialBox();
				break;
			case "EXEC_ALL_SKILL_RECOVER":
				SkillManager.Instance.RecoverAllSkillChargeSec();
				break;
			case "EXEC_PRESTAGE_TIME_RECOVER":
				PlayerStatusManager.Instance.ForceResetLastPrestageDate();
				break;
			case "EXEC_KILL_ENEMY":
				EnemyManager.Instance.ForceKillEnemey();
				break;
			default:
				Debug.LogError("effect_type:" + effectData.effect_type + " is not exec type");
				break;
		}
	}

	private bool IsActiveEffect(EffectData effectData, string effectType) {
		// Effects still locked by open_lv do not apply.
		return effectData.effect_type == effectType && effectData.is_open;
	}

	/// <summary>
	/// 条件の判定（下僕の条件はデッキにいるかで判定）、skill 条件は個別の計算でしか満たさない
	/// </summary>
	private bool IsConditionMatch(EffectData effectData) {
		// Skill conditions never match here, so those effects count only in the skill merge; a
		// missing or unknown condition matches.
		int arg = effectData.effect_condition_type_arg;
		switch (effectData.effect_condition_type) {
			case "day_of_the_week":
				// DayOfWeek runs from Sunday = 0 to Saturday = 6, and effect_condition_type_arg is
				// compared against that number.
				return (int)DateTime.Now.DayOfWeek == arg;
			case "skill":
				return false;
			case "servant":
				return servantInDeckIdList.Contains(arg);
			case "attribute":
			case "battle_type":
				// Matches when any filled slot holds a servant with that attribute or battle type.
				foreach (int servantId in servantInDeckIdList) {
					if (servantId != 0 && IsServantConditionMatch(effectData, ServantMasterManager.Instance.Get(servantId))) {
						return true;
					}
				}
				return false;
			default:
				return true;
		}
	}

	private bool IsServantConditionMatch(EffectData effectData, ServantMaster master) {
		int arg = effectData.effect_condition_type_arg;
		switch (effectData.effect_condition_type) {
			case "servant":
				return master.servant_id == arg;
			case "attribute":
				return master.attribute == arg;
			case "battle_type":
				return master.battle_type == arg;
			default:
				// Non-servant conditions such as weekday fall back to the global check.
				return IsConditionMatch(effectData);
		}
	}

	/// <summary>
	/// Sums as float and truncates once at the end, so 0.5 + 0.7 gives 1, not 0.
	/// </summary>
	private int GetEffectArgSum(string effectType) {
		float sum = 0;
		foreach (StatusEffect statusEffect in effectList) {
			if (IsActiveEffect(statusEffect.effectData, effectType) && IsConditionMatch(statusEffect.effectData)) {
				sum += statusEffect.effectData.effect_arg;
			}
		}
		return (int)sum;
	}

	private bool IsExistEffect(string effectType) {
		foreach (StatusEffect statusEffect in effectList) {
			if (IsActiveEffect(statusEffect.effectData, effectType) && IsConditionMatch(statusEffect.effectData)) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// 下僕対象のエフェクト合計、servant / attribute / battle_type の条件は対象の下僕で判定する
	/// master が null なら全下僕対象（条件なし）のものだけ
	/// </summary>
	private int GetServantEffectArgSum(string effectType, ServantMaster master) {
		// With master null, servant-targeted effects are skipped and only the rest count;
		// otherwise they count when they match that servant.
		float sum = 0;
		foreach (StatusEffect statusEffect in effectList) {
			EffectData effectData = statusEffect.effectData;
			if (!IsActiveEffect(effectData, effectType)) {
				continue;
			}
			bool isServantCondition = effectData.effect_condition_type == "servant" || effectData.effect_condition_type == "attribute" || effectData.effect_condition_type == "battle_type";
			if (isServantCondition ? (master != null && IsServantConditionMatch(effectData, master)) : IsConditionMatch(effectData)) {
				sum += effectData.effect_arg;
			}
		}
		return (int)sum;
	}

	#endregion

	#region REWARD

	public BigInteger GetEnemyRewardMoneyPerCoin(BigInteger baseMoneyPerCoin, string enemyType) {
		Status currentStatus = GetStatus();
		// Adds the all-enemy bonus to the type's own bonus: base 100 with 10 and 20 gives
		// 100*130/100 = 130. "metal" and other types get only the all-enemy bonus.
		int addPer = currentStatus.allEnemyCoinDropAddPer;
		switch (enemyType) {
			case "normal":
				addPer += currentStatus.enemyNormalCoinDropAddPer;
				break;
			case "gold":
				addPer += currentStatus.enemyGoldCoinDropAddPer;
				break;
			case "boss":
				addPer += currentStatus.bossCoinDropAddPer;
				break;
		}
		return baseMoneyPerCoin * (100 + addPer) / 100;
	}

	public int GetEnemyRewardRelic(int baseRelic, string enemyType) {
		if (enemyType == "metal") {
			// Integer arithmetic truncates: 7 with 50 gives 7*150/100 = 10.
			return baseRelic * (100 + GetStatus().enemyMetalRelicDropAddPer) / 100;
		}
		return baseRelic;
	}

	public BigInteger GetVideoBoxMoneyPerCoin(BigInteger stageMoneyPerCoin) {
		return stageMoneyPerCoin * (100 + GetStatus().videoBoxCoinAddPer) / 100;
	}

	#endregion

	#region SERVANT

	// デッキの枠ごとの下僕id（0は空き枠）、下僕の条件はこのリストで判定する
	public void SetServantInDeckIdList(List<int> servantIdPerFrame) {
		// Copies the list, so later edits by the caller do not change deck checks.
		servantInDeckIdList = new List<int>(servantIdPerFrame);
		isNeedUpdate = true;
	}

	public int GetServantAddPer(ServantMaster master) {
		return GetServantEffectArgSum("SERVANT_DAMAGE_ADD", master);
	}

	/// <summary>
	/// The divisor is at least 1. Interval 2 with sum 100 gives 2*100/200 = 1, and a sum of -100 or
	/// lower gives 200 rather than a division by zero or a negative interval. The ball pop interval
	/// in UpdateStatus uses the same formula.
	/// </summary>
	public float GetServantIntervalSec(ServantMaster master) {
		// SERVANT_SPEED_ADD 100 halves the interval.
		return master.attack_interval * 100f / Mathf.Max(1, 100 + GetServantEffectArgSum("SERVANT_SPEED_ADD", master));
	}

	public BigInteger GetServantDamage(ServantMaster master, float attack) {
		// The double is rounded to a whole number through "F0" text with invariant culture and
		// parsed, so the result is not limited to long's range. Attack 10.4 with 50 gives 15.6,
		// which becomes 16, plus status.servantDamage.
		double damage = (double)attack * (100 + GetServantAddPer(master)) / 100;
		return new BigInteger(damage.ToString("F0", System.Globalization.CultureInfo.InvariantCulture)) + GetStatus().servantDamage;
	}

	#endregion

	#region SKILL

	public float GetSkillChargeSec(SkillData skillData) {
		float minusSec = 0;
		foreach (Status.SkillEffect skillEffect in GetStatus().skillEffectList) {
			// Id 0 entries apply to every skill; others apply only to the matching skill_id.
			if (skillEffect.skillId == 0 || skillEffect.skillId == skillData.masterData.skill_id) {
				minusSec += skillEffect.chargeTimeMinusSec;
			}
		}
		// Clamped at 0: charge 60 with 10 and 5 s off gives 45, and 70 s off gives 0.
		return Mathf.Max(0, skillData.masterData.charge_sec - minusSec);
	}

	public float GetSkillEffectSec(SkillData skillData) {
		float addSec = 0;
		foreach (Status.SkillEffect skillEffect in GetStatus().skillEffectList) {
			if (skillEffect.skillId == 0 || skillEffect.skillId == skillData.masterData.skill_id) {
				addSec += skillEffect.effectTimeAddSec;
			}
		}
		return skillData.effectData.effect_sec + addSec;
	}

	#endregion
}
