/*
 * Shows one gacha's banner and date range and turns its menu entries into purchase buttons, one
 * per entry, up to the number of buttons in buttonList. A clicked button's index selects the entry
 * passed to buttonClickCallback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class GachaMenuContainer : MonoBehaviour {

	public Image gachaImage;
	public Text dateText;

	public List<GameObject> buttonList = new List<GameObject>();
	public List<Text> titleTextList = new List<Text>();
	public List<Text> priceTextList = new List<Text>();

	private GachaMaster gachaMaster;
	private List<GachaMenuMaster> gachaMenuMasterList = new List<GachaMenuMaster>();

	[HideInInspector]
	public Action<GachaMenuMaster> buttonClickCallback;

	public void SetData(GachaMaster _gachaMaster, List<GachaMenuMaster> _gachaMenuMasterList) {
		// ゲームオブジェクトを初期化
		foreach (GameObject obj in buttonList) {
			// Every button starts hidden so that only those matched with a menu entry become
			// visible: two entries and three buttons leave the third hidden.
			obj.gameObject.SetActive(false);
		}

		this.gachaMaster = _gachaMaster;
		this.gachaMenuMasterList = _gachaMenuMasterList;

		gachaImage.sprite = Resources.Load<Sprite>("Sprite/gacha_image/" + this.gachaMaster.image);
		dateText.text = DispTimeString.GetDateStringFromToString(_gachaMaster.date_from, _gachaMaster.date_to);

		for (int i = 0 ; i < this.gachaMenuMasterList.Count ; i ++) {			
			GachaMenuMaster master = this.gachaMenuMasterList[i];

			// テキストの内容をセット
			if (i < this.titleTextList.Count) {
				titleTextList[i].text = StringMasterManager.Instance.Get(master.name_key);
			}
			if (i < this.priceTextList.Count) {
				priceTextList[i].text = master.price.ToString();
			}						

			// データの分だけゲームオブジェクトを表示
			if (i < this.buttonList.Count) {
				GameObject button = this.buttonList[i];
				button.gameObject.SetActive(true);
				// The index is stored in the button's name and parsed back on click to pick the
				// matching entry.
				button.gameObject.name = i.ToString();
				button.GetComponent<Button>().onClick.AddListener(() => {
					OnGachaButtonClick(int.Parse(button.name));
				});

				// 石が足りない場合は押せないように
				if (GameMoney.IsHave(master.price, GameMoney.TYPE.IAP_ITEM)) {
					button.GetComponent<Button>().interactable = true;
				}
				else {
					button.GetComponent<Button>().interactable = false;
				}
			}
		}
	}

	private void OnGachaButtonClick(int buttonIndex) {
		// Ignores indexes beyond the stored menu list.
		if (gachaMenuMasterList.Count > buttonIndex) {
			GachaMenuMaster gachaMenuMaster = gachaMenuMasterList[buttonIndex];

			if (null != this.buttonClickCallback) {
				this.buttonClickCallback(gachaMenuMaster);
			}
		}
	}

}
