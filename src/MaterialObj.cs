/*
 * Tap reward for a material: tap start aims it at the material target and shows the amount; tap
 * end plays a sound and grants it.
 */
using UnityEngine;
using DG.Tweening;

public class MaterialObj : RewardTapObjBase
{
	public int materialId;

	public override void TapStart()
	{
		targetObj = TapObjManager.Instance.materialTargetObj;

        TapObjManager.Instance.DispPopObjGetNumText(this.type,this.selfTransform.position, GetValueFromSize());
    }

	public override void TapEnd()
	{
		AudioManager.Instance.PlaySe("decision8", 0.8f);

		MaterialManager.Instance.AddMaterial(materialId, GetValueFromSize());
	}
}
