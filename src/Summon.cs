/*
 * Hits a target object once per second with the player's critical damage until RemoveFromStage
 * clears the target and destroys the object.
 */
using UnityEngine;
using System.Numerics;

/// <summary>
/// スキル「SUMMON_WEAPON」の召喚物（Prefab/summon/の各プリファブに付く）
/// スキル終了でRemoveFromStageされるまで攻撃目標へ一定間隔で攻撃する
/// </summary>
public class Summon : MonoBehaviour
{
	// 攻撃間隔（秒）
	private const float ATTACK_INTERVAL_SEC = 1f;
	// 攻撃ヒット時のエフェクト（なくてもOK）
	public GameObject hitEffectPrefab;

	private GameObject targetObj;
	private float attackElapsedSec = 0f;

	void Update ()
	{
		if (targetObj == null) {
			return;
		}

		// The timer resets to 0 instead of subtracting, so 0.6 s frames fire at 1.2 s and drop the
		// 0.2 s excess.
		attackElapsedSec += Time.deltaTime;
		if (attackElapsedSec < ATTACK_INTERVAL_SEC) {
			return;
		}
		attackElapsedSec = 0f;

		// 召喚物の攻撃はクリティカル玉と同じダメージ
		BigInteger damage = StatusManager.Instance.GetStatus ().playerCriticalDamage;
		EnemyManager.Instance.OnDamageHit (damage, EnemyManager.DAMAGE_FROM_TYPE.SUMMON, targetObj.transform.position, hitEffectPrefab);
	}

	public void SetTargetObj (GameObject attackTarget)
	{
		// Restarting the timer puts the first hit a full interval after retargeting.
		targetObj = attackTarget;
		attackElapsedSec = 0f;
	}

	public void RemoveFromStage ()
	{
		targetObj = null;
		Destroy (gameObject);
	}
}
