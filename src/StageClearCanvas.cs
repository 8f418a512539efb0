/*
 * Plays the stage-clear overlay after a boss is defeated. SetData fills the stage and boss texts,
 * and Show plays a sound, fades in, then calls back. ShowButtonBox reveals the story button, and
 * FadeOut fades out and destroys the canvas before its callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using uTools;

/// <summary>
/// ボス討伐時のステージクリア演出キャンパス
/// </summary>
public class StageClearCanvas : MonoBehaviour {
	public uTweenAlpha utAlpha; // 表示・フェード用
	public Text stageText; // クリアしたステージ
	public Text bossNameText; // 討伐したボス名
	public Button storyButton; // ストーリーへ進むボタン
	private const float DISP_SEC = 2f; // クリア表示時間
	private const float FADE_DURATION = 0.3f; // フェード時間

	void Awake() {
		// Binds the canvas to the main camera present when it loads.
		GetComponent<Canvas>().worldCamera = Camera.main;
		storyButton.gameObject.SetActive(false);
	}

	public void SetData(StageData stageData) {
		this.stageText.text = StringMasterManager.Instance.Get ("UI_ENEMY_TITLE_DECORATION", new string[]{ stageData.stage.ToString (), DungeonManager.Instance.GetEnemyName() });
		this.bossNameText.text = stageData.bossName;
	}

	/// <summary>
	/// クリア演出を表示し、表示時間が過ぎたらコールバック
	/// </summary>
	public void Show(Action callback) {
		AudioManager.Instance.PlaySe ("se_great");
		StartCoroutine (PlayAlpha (0f, 1f, DISP_SEC, callback));
	}

	/// <summary>
	/// ストーリーへ進むボタンを表示し、押されたらコールバック
	/// </summary>
	public void ShowButtonBox(Action callback) {
		this.storyButton.gameObject.SetActive (true);
		this.storyButton.onClick.AddListener (delegate {
			// 連打で二重に遷移しないようにする
			if (!this.storyButton.interactable) {
				return;
			}
			this.storyButton.interactable = false;
			callback ();
		});
	}

	/// <summary>
	/// フェードアウトして削除した後にコールバック
	/// </summary>
	public void FadeOut(Action callback) {
		StartCoroutine (PlayAlpha (1f, 0f, FADE_DURATION, delegate {
			// Destroy takes effect at the end of the frame, so the callback still runs.
			Destroy (gameObject);
			callback ();
		}));
	}

	private IEnumerator PlayAlpha(float from, float to, float waitSec, Action callback) {
		this.utAlpha.Reset ();
		this.utAlpha.from = from;
		this.utAlpha.to = to;
		// The tween length is FADE_DURATION in every call; waitSec only sets when the callback
		// fires, e.g. Show fades in over 0.3 s and calls back after 2 s.
		this.utAlpha.duration = FADE_DURATION;
		this.utAlpha.Play (PlayDirection.Forward);

		yield return new WaitForSeconds (waitSec);
		callback ();
	}
}
