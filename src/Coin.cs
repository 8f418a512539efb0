/*
 * Holds a BigInteger coin amount for a tappable reward. At tap start it aims at the coin target,
 * shows the amount and drops it from PopManager's coin list; at tap end it credits the amount as
 * MONEY.
 */
using UnityEngine;
using System.Numerics;

public class Coin : RewardTapObjBase
{
	/// <summary>
	/// コイン値のバリューが入る
	/// </summary>
	private BigInteger coinValue = 0;
	
	public Coin() {
	}
	
	public void SetValue(BigInteger _value) {
		coinValue = _value;
	}

	public void SetValue(string _value) {
		coinValue = new BigInteger(_value);
	}
	
	public BigInteger GetValue() {
		return coinValue;
	}
	
#region implemented abstract members of TapObjBase
	
	public override void TapStart ()
	{
		targetObj = TapObjManager.Instance.coinTargetObj;
		TapObjManager.Instance.DispPopObjGetNumText(type,selfTransform.position, coinValue);
		// The amount leaves PopManager's list here, at tap start, before TapEnd credits it.
		PopManager.Instance.DelFromCoinValueList (coinValue);
	}
	
	public override void TapEnd ()
	{
		AudioManager.Instance.PlaySe("money", 0.8f);

		// お金を加算
		GameMoney.Add (coinValue, GameMoney.TYPE.MONEY);

		// ログ出力
		LogManager.Instance.AddLog (LogManager.LOG_TYPE.COIN);
	}
	
#endregion

}
