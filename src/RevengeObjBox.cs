/*
 * A button that starts the stage's revenge when clicked, then stays disabled until Init makes it
 * clickable again.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 魔神復讐待機中ボックス。タップで魔神復讐を開始する
/// </summary>
public class RevengeObjBox : MonoBehaviour {
	private Button button;

	void Awake() {
		this.button = GetComponent<Button> ();
		this.button.onClick.AddListener (OnButtonClick);
	}

	/// <summary>
	/// 待機中ボックスの表示を再設定する
	/// </summary>
	public void Init() {
		this.button.interactable = true;
	}

	private void OnButtonClick() {
		// 連打で復讐を重ねて開始しないようにする
		this.button.interactable = false;
		StageManager.Instance.StartRevenge ();
	}
}
