using UnityEngine;

public class Crystal : RewardTapObjBase
{

	public Crystal ()
	{
	}
	
#region implemented abstract members of TapObjBase
	
	public override void TapStart ()
	{
		targetObj =  TapObjManager.Instance.crystalTargetObj; 
		// The shown amount and the credited amount both come from GetValueFromSize, so they agree
		// as long as the size does not change between tap start and end.
		TapObjManager.Instance.DispPopObjGetNumText(type,selfTransform.position, GetValueFromSize());
	}
	
	public override void TapEnd ()
	{

		AudioManager.Instance.PlaySe("decision8",0.8f);
		
		// お金を加算
		GameMoney.Add (GetValueFromSize(), GameMoney.TYPE.IAP_ITEM);
	}
	
#endregion
}
