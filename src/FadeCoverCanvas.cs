/*
 * Fades the cover from transparent to opaque over fadeDuration, then runs the callback after a
 * coroutine wait of the same length. Destroying or deactivating the object before then stops the
 * coroutine, so the callback never runs.
 */
using UnityEngine;
using System.Collections;
using uTools;
using System;

public class FadeCoverCanvas : MonoBehaviour {
	public uTweenAlpha utAlpha;

	public Color fadeColor = Color.black;
	public float fadeDuration = 0.2f;

	public void ExecFadeOut(Action callback) {
		this.utAlpha.Reset();

		this.utAlpha.from = 0f;
		this.utAlpha.to = 1f;
		this.utAlpha.duration = this.fadeDuration;
		this.utAlpha.Play(uTools.PlayDirection.Forward);

		StartCoroutine(this.Wait(this.fadeDuration, callback));
	}

	private IEnumerator Wait(float duration, Action callback) {
		yield return new WaitForSeconds(duration);
		callback();
	}

	public void Destroy() {
		GameObject.Destroy(this.gameObject);
	}
}
