/*
 * Handles a tap on a ball: plays the tap sound and effect, returns the ball to the pool and sends
 * a pooled mover to the ball target. When the mover hits, damage is read from current status and
 * applied to the enemy, and the pop count for the ball's tag goes down.
 */
using UnityEngine;
using System.Numerics;

public class Ball : TapObjBase
{
    /// <summary>
    /// PLAYER_NORMAL selects normal damage; any other value selects critical damage.
    /// </summary>
    public EnemyManager.DAMAGE_FROM_TYPE damageFromType;

    public override void Tap()
    {
        AudioManager.Instance.PlaySe(tapSeName);
        targetObj = TapObjManager.Instance.ballTargetObj;
        ObjectPool.instance.GetGameObject(tapEffectPrefab, selfTransform.position, selfTransform.rotation);
        ObjectPool.instance.ReleaseGameObject(this.gameObject, 0);
        var moveObj = ObjectPool.instance.GetGameObject(moveObjPrefab, selfTransform.position, selfTransform.rotation);
        moveObj.GetComponent<MoveObjBase>().StartMove(targetObj, (UnityEngine.Vector3 hitPos, GameObject hitEffectPrefab) =>
        {
            // Damage is read when the mover hits, not at tap time, so status changes during flight
            // apply.
            var hitDamage = new BigInteger(0);
            if (damageFromType == EnemyManager.DAMAGE_FROM_TYPE.PLAYER_NORMAL)
            {
                hitDamage = StatusManager.Instance.GetStatus().playerNormalDamage;
            }
            else
            {
                hitDamage = StatusManager.Instance.GetStatus().playerCriticalDamage;
            }

            EnemyManager.Instance.OnDamageHit(hitDamage, damageFromType, hitPos, hitEffectPrefab);
            PopManager.Instance.minusAlreadyPopObjCount(gameObject.tag);
        });
    }
}
