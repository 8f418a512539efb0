/*
 * Serializable row pairing an elapsed-seconds threshold with an approximate coin amount.
 */
using UnityEngine;

[System.Serializable]
public class ReturnBonusMaster
{
	public double sec; // 秒（ログアウト〜ログイン間の時間差）この値より大きい場合はボーナスが受け取れる
	public int coin; // 獲得コイン概算
}
