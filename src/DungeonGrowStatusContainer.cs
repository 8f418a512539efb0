/*
 * Holds one grow-status row's effect id and hands the row itself to a registered click handler,
 * which can read the id back through GetId.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class DungeonGrowStatusContainer : MonoBehaviour {

	public Text descriptionText;
	public Text lvText;
	public Button purchaseButton;
	public Text buttonTitleText;
	public Text upNumText;
	public Text priceText;
	public GameObject priceImageObj;

	private int id;
	private Action<DungeonGrowStatusContainer> mainButtonClickAction;

	public void SetData(EffectData effectData) {
		this.id = effectData.effect_id;
	}

	public void SetMainButtonClickAction(Action<DungeonGrowStatusContainer> action) {
		this.mainButtonClickAction = action;
	}

	public int GetId() {
		return this.id;
	}

	// メインボタンが押されたとき
	public void OnMainButtonClick() {
		// Does nothing until SetMainButtonClickAction has been called.
		if (null != this.mainButtonClickAction) {
			this.mainButtonClickAction(this);
		}
	}
}
