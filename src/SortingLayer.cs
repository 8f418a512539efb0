using UnityEngine;

/// <summary>
/// Applies layerName and orderInLayer to every Renderer on this GameObject, in edit mode too.
/// </summary>
[RequireComponent(typeof(Renderer))]
[ExecuteInEditMode]
public class SortingLayer : MonoBehaviour
{
	// SortingLayerAttribute で SortingLayer を使えるようにします
	[SerializeField]
	[SortingLayerAttribute]
	private string layerName = "Default";

	[SerializeField]
	private int orderInLayer = 0;
	private Renderer _renderer;

	// 自分がアタッチされた時と、Isnpector上でのバリューの変更があったときは設定コードが呼ばれます
	void Awake ()
	{ // 起動時に呼ばれます
		LayerName = layerName;
		OrderInLayer = orderInLayer;
	}

	/// <summary>
	/// Runs on Inspector edits, so renderers follow serialized changes outside play mode.
	/// </summary>
	void OnValidate ()
	{ // アタッチ時、Isnpector上で変更があったときに呼ばれます
		LayerName = layerName;
		OrderInLayer = orderInLayer;
	}

	/// <summary>
	/// レイヤー名
	/// </summary>
	public string LayerName {
		set { // 設定時
			layerName = value;
			// この GameObject にアタッチされているすべてのレンダラーの sortingLayerName に反映させます
			foreach (Renderer r in GetComponents <Renderer>()) {
				r.sortingLayerName = layerName;
			}
		}
		get { // 取得時
			return layerName;
		}
	}

	/// <summary>
	/// レイヤー内の表示順
	/// </summary>
	public int OrderInLayer {
		set { // 設定時
			orderInLayer = value;
			// この GameObject にアタッチされているすべてのレンダラーの sortingOrder に反映させます
			foreach (Renderer r in GetComponents <Renderer>()) {
				r.sortingOrder = orderInLayer;
			}
		}
		get { // 取得時
			return orderInLayer;
		}
	}

}

// SortingLayerAttribute

class SortingLayerAttribute : PropertyAttribute
{
}
