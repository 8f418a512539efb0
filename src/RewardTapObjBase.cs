using UnityEngine;
using DG.Tweening;

/// <summary>
/// タップで取得する報酬オブジェクト（コイン・遺物・クリスタル・素材）の基底クラス
/// TapStart でターゲットを決めて取得数を表示し、ターゲットまで飛んでから TapEnd で加算、プールへ戻す。
/// </summary>
public abstract class RewardTapObjBase : TapObjBase
{
	/// <summary>
	/// ターゲットまで飛ぶ秒数
	/// </summary>
	private const float MOVE_SEC = 0.5f;

	/* アタッチ */
	public TapObjManager.POP_OBJ_TYPE type;
	public PopManager.REWARD_POP_OBJ_SIZE size;

	/* 移動中の再タップ防止 */
	private bool isTapped;

	/// <summary>
	/// Pooled objects come back through SetActive(true), so the tap state is cleared here.
	/// </summary>
	private void OnEnable()
	{
		isTapped = false;
	}

	public override void Tap()
	{
		// TapObjManager calls Tap on every frame the button is held, so only the first one counts.
		if (isTapped)
		{
			return;
		}
		isTapped = true;

		TapStart();

		// 物理の速度を止めてターゲットまで飛ばす
		GetComponent<Rigidbody2D>().velocity = Vector2.zero;
		selfTransform.DOMove(targetObj.transform.position, MOVE_SEC).OnComplete(() =>
		{
			TapEnd();

			// プールに戻してポップ数を減らす
			ObjectPool.instance.ReleaseGameObject(gameObject);
			PopManager.Instance.minusAlreadyPopObjCount(gameObject.tag);
		});
	}

	public abstract void TapStart();

	public abstract void TapEnd();

	/// <summary>
	/// サイズ別の値（小1・中10・大100）、PopManager が個数をこの単位でサイズ分けしている
	/// </summary>
	public int GetValueFromSize()
	{
		switch (size)
		{
			case PopManager.REWARD_POP_OBJ_SIZE.L:
				return PopManager.REWARD_POP_OBJ_L_VALUE;
			case PopManager.REWARD_POP_OBJ_SIZE.M:
				return PopManager.REWARD_POP_OBJ_M_VALUE;
			default:
				return PopManager.REWARD_POP_OBJ_S_VALUE;
		}
	}
}
