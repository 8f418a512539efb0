/*
 * Shuffles two random names and one action into three text fields 35 times, 0.05 seconds apart,
 * with a sound on each tick. After that it plays a spring scale-in tween on every listed element.
 * The start button is disabled for the whole run, so a second press cannot start another
 * coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Test : MonoBehaviour {
	private string[] nameList = new string[] {
		"君", "ボク", "破壊神", "創造神", "ムジャキ", 
		"たまごかけごはん", "TKG", "タマちゃん", "トロイ", "魔神", 
		"侵入者", "永遠", "奴", "禁則事項", "猫", 
		"犬", "お母さん", "お父さん", "お金", "パンツ"
	};

	private string[] actList = new string[] {
		"殺す", "食べる", "飲む", "なめる", "触る", "撫でる", "潰す", "見る", "殴る", "蹴る", "投げる", "ぶつける", "ふっとばす", "踏む", "独り占めする", "破壊する", "閉じ込める", "禁則事項する"
	};

	public Text aText;
	public Text bText;
	public Text cText;

	public Button startButton;

	public void OnButtonClick() {
		this.StartCoroutine(this.Exec());
	}

	private IEnumerator Exec() {
		this.startButton.interactable = false;
		int count = 0;
		while (count < 35) {
			AudioManager.Instance.PlaySe("decision", 1);
			count++;
			this.aText.text = nameList[UnityEngine.Random.Range(0, nameList.Length)];
			this.bText.text = nameList[UnityEngine.Random.Range(0, nameList.Length)];
			this.cText.text = actList[UnityEngine.Random.Range(0, actList.Length)];
			yield return new WaitForSeconds(0.05f);
		}
		AudioManager.Instance.PlaySe("ko1");
		// Reset runs before the endpoints are set, so each tween restarts from zero scale.
		foreach (var utScale in this.utScaleList) {
			utScale.Reset();
			utScale.from = Vector3.zero;
			utScale.to = Vector3.one;
			utScale.duration = 0.5f;
			utScale.easeType = uTools.EaseType.spring;
			utScale.Play();
		}
		this.startButton.interactable = true;
	}

	public List<uTools.uTweenScale> utScaleList = new List<uTools.uTweenScale>();
}
