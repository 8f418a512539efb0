/*
 * Shows a duplicate reward count formatted through the UI_NUM_COUNT string.
 */
using UnityEngine;
using UnityEngine.UI;

public class GachaDuplicatePanel : MonoBehaviour {
	public Text countText;


	public void SetCountNum(int num) {
		countText.text = StringMasterManager.Instance.Get("UI_NUM_COUNT", num);
	}
}
