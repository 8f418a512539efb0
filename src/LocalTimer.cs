/*
 * Adds up wall-clock seconds from DateTime.Now each frame into totalSec and deltaTime, apart from
 * Unity's Time. Pause zeroes the per-frame delta while still moving the last-frame mark, so paused
 * time is never added later.
 */
using UnityEngine;

/// <summary>
/// ローカルの時間を計算するタイマー
/// 外部からTimeの加算をしたいときに利用
/// 自前のTimeUpdateの代わりとして利用する
/// 実値通りの時間を計算する
/// </summary>
public class LocalTimer : MonoBehaviour
{
	protected double _totalSec = 0;
	protected double _deltaTime = 0;
	protected double _pauseSec = 0;
	private System.DateTime _startTime;
	private System.DateTime _lastFrameTime;
	private bool _isPause = false;
	public bool isSuspendStop = false;

	public static LocalTimer Create(string name="LocalTimer")
	{
		GameObject obj = new GameObject(name);
		return obj.AddComponent<LocalTimer> ();
	}

	public double totalSec {
		get{ return _totalSec; }
	}

	public double deltaTime {
		get{ return _deltaTime; }
	}

	void Start()
	{
		_startTime = System.DateTime.Now;
		_lastFrameTime = System.DateTime.Now;
		_deltaTime = 0;
		_totalSec = 0;
	}

	void Update()
	{
		if (_isPause) {
			_deltaTime = 0;
		} else {
			_deltaTime = (System.DateTime.Now - _lastFrameTime).TotalSeconds;
		}
		_totalSec += _deltaTime;
		_lastFrameTime = System.DateTime.Now;
	}

	public void Pause()
	{
		_isPause = true;
	}

	public void Resume()
	{
		_isPause = false;
	}

	public void PauseToggle()
	{
		_isPause = _isPause ? false : true;
	}

	public bool IsPause()
	{
		return _isPause;
	}

	public void Destroy()
	{
		Destroy (this.gameObject);
	}
	
	private void OnApplicationPause(bool isSuspend)
	{
		// On resume with isSuspendStop set, moving the mark to now drops the time the app spent
		// suspended; without the flag, that gap is added on the next Update.
		if (isSuspendStop && !isSuspend) {
			_lastFrameTime = System.DateTime.Now;
		}
	}
}
