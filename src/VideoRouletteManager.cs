/*
 * Spins the reward roulette after a video: it bumps a saved spin counter, takes a result for the
 * "roulette" type at that count, opens the roulette canvas prefab to animate to that result and,
 * once the animation calls back, passes the result's reward_arg and freebie_crystal to the caller.
 */
using UnityEngine;
using System;
using System.Numerics;

/// <summary>
/// 動画視聴後の報酬ルーレットの管理
/// </summary>
public class VideoRouletteManager : MonoBehaviour {
	private const string ROULETTE_COUNT_SAVE_KEY = "VIDEO_ROULETTE_COUNT_SAVE_KEY"; // 保存用のキー(ルーレット回数)
	private const string VIDEO_TYPE = "roulette";

	private static VideoRouletteManager _instance;
	public static VideoRouletteManager Instance {
		get {
			if (_instance == null) {
				var go = new GameObject ("VideoRouletteManager");
				_instance = go.AddComponent<VideoRouletteManager> ();
			}
			return _instance;
		}
	}

	void Awake() {
		if (_instance == null) {
			_instance = this;
		}
	}

	/// <summary>
	/// ルーレットを回し、閉じた時に獲得コイン数とおまけクリスタル数でコールバック
	/// </summary>
	public void StartRoulette(BigInteger moneyPerCoin, Action<int, int> callback) {
		// 何回目のルーレットかで強制的に出る結果がある
		SaveWrapper.IncrementInt (ROULETTE_COUNT_SAVE_KEY);
		// The counter is incremented before it is read, so the very first spin asks with count 1.
		var result = VideoRewardMasterManager.Instance.GetRandomResult (VIDEO_TYPE, SaveWrapper.GetInt (ROULETTE_COUNT_SAVE_KEY));

		var go = Instantiate ((GameObject)Resources.Load ("Prefab/ui/VideoRewardRouletteCanvas"));
		var canvas = go.GetComponent<VideoRewardRouletteCanvas> ();
		canvas.SetData (VideoRewardMasterManager.Instance.Get (VIDEO_TYPE), moneyPerCoin);
		canvas.StartAnimation (result.id, delegate {
			callback (result.reward_arg, result.freebie_crystal);
		});
	}
}
