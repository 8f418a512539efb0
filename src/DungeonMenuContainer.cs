using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Entry card for a dungeon. The enter button is enabled only when the player's best stage reaches
/// the entry requirement.
/// </summary>
public class DungeonMenuContainer : MonoBehaviour {
	
	public Image image;
	public Text titleText;
	public Text descText;
	public Text remainTimeText;
	public Button enterButton;
	public Text enterButtonText;

	[HideInInspector]
	public Action<DungeonMaster> buttonClickCallback;

	private DungeonMaster master;
	
	public void SetData(DungeonMaster _master) {
		this.master = _master;
		this.image.sprite = Resources.Load<Sprite>("Sprite/dungeon_image/" + this.master.image);
		this.titleText.text = StringMasterManager.Instance.Get(this.master.name_key);
		this.descText.text = StringMasterManager.Instance.Get(this.master.desc_key);
		// An empty date_to means no end date (as the availability filter reads it), so no remaining time is shown.
		this.remainTimeText.text = this.master.date_to == string.Empty ? string.Empty : DispTimeString.GetRemainTimeDispStringFromLimitDate(Convert.ToDateTime(this.master.date_to));

		// A condition of 0 means no stage requirement, which any max stage meets.
		if (this.master.defualt_stage_progress_condition <= PlayDataManager.Instance.GetDefaultDungeonMaxStage()) {
			this.enterButton.interactable = true;
			this.enterButtonText.text = StringMasterManager.Instance.Get("UI_BUTTON_DUNGEON_ENTER");
			// A listener is added on every call, so calling SetData twice fires the callback
			// twice.
			this.enterButton.onClick.AddListener(OnEnterButtonClick);
		}
		else {
			this.enterButton.interactable = false;
			this.enterButtonText.text = StringMasterManager.Instance.Get("UI_BUTTON_DUNGEON_CANT_ENTER", this.master.defualt_stage_progress_condition.ToString());
		}
	}

	private void OnEnterButtonClick() {
		if (null != this.buttonClickCallback) {
			this.buttonClickCallback(this.master);
		}
	}
}
