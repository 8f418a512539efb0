/*
 * Detail dialog that places a character object under charaPosObj and destroys it when hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class ServantDetailDialog : DetailDialog
{
	public GameObject charaPosObj;
	public Text attackText;
	public Text intervalText;
	public Text battleTypeText;
	public Text attributeText;
	private GameObject charaObj;

	public void Hide()
	{
		base.Hide();

		if(charaObj != null) {
			Destroy(charaObj);
		}
	}

	public void SetCharaObj(GameObject obj)
	{
		// The stored reference is replaced, so Hide destroys only the object set last.
		charaObj = obj;
		charaObj.transform.SetParent(charaPosObj.transform, false);
	}
}
