using UnityEngine;

/// <summary>
/// 省電力モード (フレームレートと演出の切り替え)
/// </summary>
public static class BatteryMode
{
	const int LOW_FRAME_RATE = 30;
	const int HIGH_FRAME_RATE = 60;

	public enum MODE
	{
		NORMAL,
		LOW,	// 省電力
		HIGH,	// 省電力なし
	}

	static MODE currentMode = MODE.NORMAL;

	/// <summary>
	/// 現在のモード。省電力(LOW)以外は通常演出を行うので NORMAL を返す
	/// </summary>
	public static MODE GetCurrentBatteryMode()
	{
		return currentMode == MODE.LOW ? MODE.LOW : MODE.NORMAL;
	}

	/// <summary>
	/// モード変更。省電力ではフレームレートを下げる
	/// </summary>
	public static void SetBatteryMode(MODE mode)
	{
		currentMode = mode;
		Application.targetFrameRate = (mode == MODE.LOW) ? LOW_FRAME_RATE : HIGH_FRAME_RATE;
	}
}
