/*
 * A servant that attacks its target on a timer while on the stage, or only displays while in view
 * mode. The stage code supplies its data, target and index. Its status effects are registered
 * under its servant id and removed when it leaves the stage.
 */
using System.Collections;
using System.Numerics;
using UnityEngine;

/// <summary>
/// 下僕キャラ（Prefab/servant/の各プリファブに付く）
/// ステージ上では攻撃目標へ一定間隔で攻撃し、詳細ダイアログでは表示のみ
/// </summary>
public class Servant : MonoBehaviour
{
	// 攻撃ヒット時のエフェクト（なくてもOK）
	public GameObject hitEffectPrefab;

	private UserServantData userData;
	private GameObject targetObj;
	private int frameIndex;
	private bool isViewMode = false;
	private float attackElapsedSec = 0f;

	#region unity event
	void Update ()
	{
		// 閲覧用、データ未設定、攻撃目標なしの時は攻撃しない
		if (isViewMode || userData == null || targetObj == null) {
			return;
		}

		attackElapsedSec += Time.deltaTime;
		// The interval is read every frame, so status changes apply at once; any time left over
		// past the interval is dropped on reset.
		if (attackElapsedSec < StatusManager.Instance.GetServantIntervalSec (userData.masterData)) {
			return;
		}
		attackElapsedSec = 0f;

		Attack ();
	}
	#endregion unity event

	private void Attack ()
	{
		BigInteger damage = StatusManager.Instance.GetServantDamage (userData.masterData, userData.attack);

		// フレームごとに当たる位置を少しずらしてダメージ表示が重ならないようにする
		UnityEngine.Vector3 hitPos = targetObj.transform.position + new UnityEngine.Vector3 ((frameIndex - 2.5f) * 0.2f, 0f, 0f);
		EnemyManager.Instance.OnDamageHit (damage, EnemyManager.DAMAGE_FROM_TYPE.SERVANT, hitPos, hitEffectPrefab);

		// イベントオーダー用（属性、攻撃タイプで絞り込むのでデータを渡す）
		Hashtable hash = new Hashtable ();
		hash.Add ("userServantData", userData);
		LogManager.Instance.AddLog (LogManager.LOG_TYPE.SERVANT_ATTACK, 1, hash);
	}

	public void SetData (UserServantData data)
	{
		userData = data;
	}

	public ServantMaster GetMasterData ()
	{
		return userData.masterData;
	}

	/// <summary>
	/// 下僕の特殊効果をステータスに設定しなおす（未開放の効果はステータス側で無視される）
	/// </summary>
	public void InitEffect ()
	{
		int servantId = userData.masterData.servant_id;
		// Removing first keeps repeated calls from stacking the same effects.
		StatusManager.Instance.RemoveEffect (StatusEffect.FROM_TYPE.SERVANT, servantId);
		StatusManager.Instance.AddEffectList (StatusEffect.FROM_TYPE.SERVANT, servantId, userData.effectDataList);
	}

	/// <summary>
	/// 攻撃目標の位置によって向きをかえる、閲覧用は正面のまま
	/// </summary>
	public void BodySetUp (bool isLeft, bool isLook = false)
	{
		UnityEngine.Vector3 scale = transform.localScale;
		// 左向きはx方向を反転
		if ((scale.x < 0f) != (isLeft && !isLook)) {
			scale.x = -scale.x;
		}
		transform.localScale = scale;
	}

	public void SetTargetObj (GameObject attackTarget)
	{
		targetObj = attackTarget;
		// A new target waits a full interval before its first hit.
		attackElapsedSec = 0f;
	}

	public void SetIndex (int index)
	{
		frameIndex = index;
	}

	/// <summary>
	/// 生成の次のフレームで子も含めたすべてのレンダラーの表示階層を設定する
	/// </summary>
	public IEnumerator SetSortingLayer (string sortingLayerName)
	{
		yield return null;

		// 1フレームの間に削除された
		if (this == null) {
			yield break;
		}

		// Without an argument, GetComponentsInChildren skips inactive children.
		foreach (Renderer r in GetComponentsInChildren<Renderer> ()) {
			r.sortingLayerName = sortingLayerName;
		}
	}

	public void SetViewMode ()
	{
		isViewMode = true;
	}

	public void RemoveFromStage ()
	{
		// Destroy takes effect at the end of the frame, so clearing the target stops Update from
		// attacking in the meantime.
		targetObj = null;
		if (userData != null) {
			StatusManager.Instance.RemoveEffect (StatusEffect.FROM_TYPE.SERVANT, userData.masterData.servant_id);
		}
		Destroy (gameObject);
	}
}
