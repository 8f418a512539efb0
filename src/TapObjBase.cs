using UnityEngine;

/// <summary>
/// タップできるステージ上のオブジェクトの基底クラス
/// TapObjManager がレイキャストで当てたコライダーからこのコンポーネントを取得して Tap を呼ぶ。
/// </summary>
public abstract class TapObjBase : MonoBehaviour
{
	/* アタッチ */
	public string tapSeName;
	public GameObject tapEffectPrefab;
	public GameObject moveObjPrefab;

	/* タップ後に向かう先（TapObjManager のターゲット） */
	protected GameObject targetObj;

	/* キャッシュ */
	protected Transform selfTransform;

	/// <summary>
	/// A subclass that declares its own Awake (AdBoxObj) hides this one; such a class does not
	/// read selfTransform.
	/// </summary>
	private void Awake()
	{
		selfTransform = transform;
	}

	/* タップされた */
	public abstract void Tap();
}
