/*
 * Shows one event's title, date range and description, and builds one order row per order master
 * under the order node. CreateOrderContainerList must run before UpdateOrderDataList.
 * UpdateOrderDataList later pushes user progress into those rows by list position.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class EventMenuContainer : MonoBehaviour {

	public Text titleText;
	public Text dateText;
	public Text descText;

	public GameObject orderContainerNode;
	public GameObject orderContainerPrefab;

	private EventMaster eventMaster;

	private List<EventOrderMenuContainer> eventOrderMenuContainerList = new List<EventOrderMenuContainer>();

	public void SetEventMasterData(EventMaster _master) {
		this.eventMaster = _master;
		this.titleText.text = StringMasterManager.Instance.Get(this.eventMaster.title_key);
		this.dateText.text = GetDateText(this.eventMaster);
		this.descText.text= StringMasterManager.Instance.Get(this.eventMaster.desc_key);
	}

	public void CreateOrderContainerList(List<EventOrderMaster> masterDataList, Action<EventOrderUserMasterData> buttonClickCallback) {
		this.eventOrderMenuContainerList.Clear();

		for (int i = 0 ; i < masterDataList.Count ; i ++) {
			EventOrderMaster orderMaster = masterDataList[i];

			GameObject obj = GameObject.Instantiate<GameObject>(this.orderContainerPrefab);
			obj.transform.SetParent(this.orderContainerNode.transform, false);
			EventOrderMenuContainer container = obj.GetComponent<EventOrderMenuContainer>();
			container.SetData(orderMaster);
			// Each row's reward button is forwarded straight to the handler passed in, so every
			// row reports to the same handler with its own data.
			container.buttonClickCallback = (EventOrderUserMasterData eventOrderUserMasterData) => {
				buttonClickCallback(eventOrderUserMasterData);
			};
			this.eventOrderMenuContainerList.Add(container);
		}
	}

	public void UpdateOrderDataList(List<EventOrderUserMasterData> dataList) {
		// Pairs data and rows by index and stops at the shorter list: with three rows and two data
		// entries, the third row is left untouched.
		for (int i = 0 ; i < dataList.Count && i < this.eventOrderMenuContainerList.Count ; i ++) {
			EventOrderUserMasterData data = dataList[i];
			EventOrderMenuContainer container = this.eventOrderMenuContainerList[i];
			container.UpdateData(data);
		}
	}

	public EventMaster GetEventMaster() {
		return this.eventMaster;
	}
		
	private string GetDateText(EventMaster master) {
		return DispTimeString.GetDateStringFromToString(master.date_from, master.date_to);
	}
}
