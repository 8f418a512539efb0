/*
 * Relic pickup: a tap aims it at the relic target and pops its size value, and on arrival it plays
 * a sound and adds that value as relics.
 */
using UnityEngine;

public class Relic : RewardTapObjBase
{

#region implemented abstract members of TapObjBase

	public override void TapStart ()
	{
		targetObj = TapObjManager.Instance.relicTargetObj;
		TapObjManager.Instance.DispPopObjGetNumText(type, selfTransform.position, GetValueFromSize());
	}

	public override void TapEnd ()
	{
		AudioManager.Instance.PlaySe("decision8", 0.8f);

		// 遺物を加算
		GameMoney.Add (GetValueFromSize(), GameMoney.TYPE.RELIC);
	}

#endregion
}
