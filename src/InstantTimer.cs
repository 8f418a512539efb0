/*
 * Runs a callback after a delay through a lazily created singleton that survives scene loads, so
 * callers need no MonoBehaviour of their own.
 */
using UnityEngine;
using System;
using System.Collections;

public class InstantTimer : MonoBehaviour {
	private static InstantTimer _instance;

	public static InstantTimer Instance {
		get {
			if (_instance == null) {
				GameObject gameObj = new GameObject ("InstantTimer");
				_instance = gameObj.AddComponent<InstantTimer> ();
				GameObject.DontDestroyOnLoad (_instance.gameObject);
			}
			return _instance;
		}
	}

	public void Wait(float sec, Action callback) {
		StartCoroutine (Delay (sec, callback));
	}

	private IEnumerator Delay(float sec, Action callback) {
		// WaitForSeconds counts scaled time, so a Time.timeScale change stretches or shrinks the
		// delay.
		yield return new WaitForSeconds (sec);
		callback ();

	}
}
