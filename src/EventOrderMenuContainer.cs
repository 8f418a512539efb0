/*
 * Displays one event order: a localized goal title, its reward resources, a progress count and
 * bar, and its cleared and reward-claim states. SetData builds the fixed parts from the order
 * master. UpdateData then applies the user's progress and stores the data that the reward button
 * later passes to buttonClickCallback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class EventOrderMenuContainer : MonoBehaviour {

	public Text titleText;
	public Text countText;
	public Slider progressBar;
	public GameObject rewardGetButtonObj;
	public GameObject cleardImageObj;

	public GameObject rewardContainerNode;

	private EventOrderUserMasterData eventOrderUserMasterData;

	[HideInInspector]
	public Action<EventOrderUserMasterData> buttonClickCallback;

	public void SetData(EventOrderMaster eventOrderMaster) {
		// Three order types fill a third format argument with a localized name looked up by
		// order_type_arg: a skill, an attribute or a battle type. Any other type formats only the
		// required count.
		switch (eventOrderMaster.order_type) {
		case "SKILL_USE_ID":
			titleText.text = StringMasterManager.Instance.Get(eventOrderMaster.description_key, eventOrderMaster.order_count.ToString(), StringMasterManager.Instance.Get(SkillMasterManager.Instance.Get(eventOrderMaster.order_type_arg).name_key));
			break;
		case "SERVANT_ATTACK_ATTRIBUTE":
			titleText.text = StringMasterManager.Instance.Get(eventOrderMaster.description_key, eventOrderMaster.order_count.ToString(), StringMasterManager.Instance.Get(AttributeMasterManager.Instance.Get(AttributeMasterManager.TYPE.ATTRIBUTE, eventOrderMaster.order_type_arg).name_key));
			break;
		case "SERVANT_ATTACK_BATTLE_TYPE":
			titleText.text = StringMasterManager.Instance.Get(eventOrderMaster.description_key, eventOrderMaster.order_count.ToString(), StringMasterManager.Instance.Get(AttributeMasterManager.Instance.Get(AttributeMasterManager.TYPE.BATTLE_TYPE, eventOrderMaster.order_type_arg).name_key));
			break;
		default:
			titleText.text = StringMasterManager.Instance.Get(eventOrderMaster.description_key, eventOrderMaster.order_count.ToString());
			break;
		}

		List<ResourceTableMaster> resourceTableMasterList = ResourceTableMasterManager.Instance.GetList(eventOrderMaster.reward_resource_table_id);
		// One ResourceContainer is created under the reward node for each row of the order's
		// reward resource table.
		foreach (ResourceTableMaster resourceTableMaster in resourceTableMasterList) {
			ResourceContainer resourceContainer = ResourceContainer.CreateInstance();
			resourceContainer.gameObject.transform.SetParent(rewardContainerNode.transform, false);

			resourceContainer.SetResourceTableData(resourceTableMaster);
		}

		rewardGetButtonObj.GetComponent<Button>().onClick.AddListener(() => {
			OnRewardGetButtonClick();
		});		
	}

	public void UpdateData(EventOrderUserMasterData _eventOrderUserMasterData) {
		this.eventOrderUserMasterData = _eventOrderUserMasterData;

		// CLEARED shows the cleared mark and the claim button. GOT_REWARD shows the mark without
		// the button. Any other status hides both.
		bool isCleared = (this.eventOrderUserMasterData.userData.status == EventManager.ORDER_STATUS.CLEARED || this.eventOrderUserMasterData.userData.status == EventManager.ORDER_STATUS.GOT_REWARD);
		bool isGetReward = (this.eventOrderUserMasterData.userData.status == EventManager.ORDER_STATUS.GOT_REWARD);
		this.cleardImageObj.SetActive(isCleared);
		this.rewardGetButtonObj.SetActive(isCleared && !isGetReward);

		this.countText.text = StringMasterManager.Instance.Get("UI_CURRENT_SLASH_MAX", eventOrderUserMasterData.userData.count.ToString(), eventOrderUserMasterData.masterData.order_count.ToString());

		// Both operands are cast to float, so a count of 3 out of 10 gives 0.3; integer division
		// would drop it to 0.
		this.progressBar.value = (float)eventOrderUserMasterData.userData.count / (float)eventOrderUserMasterData.masterData.order_count;
	}

	private void OnRewardGetButtonClick() {
		// The data passed on is whatever the latest UpdateData call stored.
		if (null != this.buttonClickCallback) {
			this.buttonClickCallback(this.eventOrderUserMasterData);
		}
	}
}
