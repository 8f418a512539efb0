/*
 * Holds stage modifiers as data: weights for enemy kinds, damage values, percentage bonuses, and
 * per-skill and per-servant adjustments. It has no methods of its own.
 */
using System.Collections.Generic;

public class Status
{
	public int enemyNormalWeight;
	public int enemyGoldWeight;
	public int enemyMetalWeight;


	/// <summary>
	/// BigInteger lets damage values grow past the range of long without overflowing.
	/// </summary>
	public System.Numerics.BigInteger playerNormalDamage = 0;
	public System.Numerics.BigInteger playerCriticalDamage = 0;
	public System.Numerics.BigInteger servantDamage = 0;

	public int ballNormalPopWeight;
	public int ballCriticalPopWeight;
	// 全体ドロップ増加%
	public int allEnemyCoinDropAddPer;
	// 敵通常ドロップ増加%
	public int enemyNormalCoinDropAddPer;
	// ボス戦ドロップ増加%
	public int bossCoinDropAddPer;
	// 敵金ドロップ増加%
	public int enemyGoldCoinDropAddPer;
	// 敵メタルレリック増加%
	public int enemyMetalRelicDropAddPer;
	// 武器素材ドロップ増加%
	public int enemyMaterialDropAddPer;
	// ボスHP減少%
	public int bossHpMinusPer;
	// ボスタイム追加%
	public int bossTimeAddPer;
	public float ballPopIntervalSec;
	public int tapBallPopNum;
	public bool isBossTimerStop;
	public int allServantSpeedAddPer;
	// スキルボールのpopに成功時一定確率で金のドロップ
	public int ballHitCoinDropPer;
	// サーヴァントの攻撃に金が当選して消えた時一定確率で金のドロップ
	public int servantDamageHitCoinDropPer;
	// 戦闘に入る前の獲得レリック増加%
	public int prestageRelicAddPer;
	// 戦闘に入る前の獲得DreamPoint増加%
	public int prestageDPAddPer;
	// 獲得コイングレード増加%
	public int returnBonusCoinAddPer;
	public int videoBoxCoinAddPer;
	public bool isReturnBonusAvailable;
	public int dailyOrderRank;
	public int skillSelectChoiceNum;


	/// <summary>
	/// Each entry names a skill by skillId and carries seconds added to its effect time and seconds
	/// taken off its charge time.
	/// </summary>
	public List<SkillEffect> skillEffectList = new List<SkillEffect>();

	public class SkillEffect
	{
		public int skillId;
		public float effectTimeAddSec;
		public float chargeTimeMinusSec;
	}



	/// <summary>
	/// Each entry names a servant by servantId and carries percentage bonuses to its damage and
	/// speed.
	/// </summary>
	public List<ServantEffect> servantEffectList = new List<ServantEffect>();

	public class ServantEffect
	{
		public int servantId;
		public int damageAddPer;
		public int speedAddPer;
		public int attribute;
		public int battle_type;
	}
}
