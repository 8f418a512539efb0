/*
 * Turns a select button into a locked slot that shows a plus sprite and hides the frame,
 * background, rarity, label, level-up mark and percentage text.
 */
using UnityEngine;
using UnityEngine.UI;

public class ServantSelectButton : SelectButton
{
	public Text addPerText;

	public void SetLocked()
	{
		image.sprite = Resources.Load<Sprite>("Sprite/servant_icon/plus");
		var scale = image.transform.localScale;
		// Forcing x to 1 shows an icon that had a negative x scale unflipped.
		scale.x = 1;
		image.transform.localScale = scale;
		frameImage.gameObject.SetActive(false);
		bgImage.gameObject.SetActive(false);
		rarityNode.gameObject.SetActive(false);
		text.gameObject.SetActive(false);
		lvUpMarkObj.SetActive(false);
		addPerText.gameObject.SetActive(false);
	}
}
