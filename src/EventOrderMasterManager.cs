/*
 * Loads the event order table from an asset bundle when the singleton is first created, then
 * answers lookups by scanning its rows in order: every row of one group, or the first row that
 * matches both a group and an order id.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventOrderMasterManager : MasterManager {

    private static EventOrderMasterManager _instance;

    public static EventOrderMasterManager Instance {
    	get{
    		if(_instance == null) {
    			_instance = new GameObject("EventOrderMasterManager").AddComponent<EventOrderMasterManager>();
    			DontDestroyOnLoad(_instance.gameObject);
    		}
    		return _instance;
		}
    }

	private EventOrderMasterTable table;

	void Awake () {

		table = (EventOrderMasterTable)AssetBundleManager.Instance.LoadBundleDataForScriptableObject("EventOrderMasterTable");
	}

	public List<EventOrderMaster> GetAll(){
		return table.All;
	}

	public List<EventOrderMaster> GetList(int groupId){
		List<EventOrderMaster> orderList = new List<EventOrderMaster>();
		foreach(EventOrderMaster master in table.All){
			if(groupId == master.group_id){
				orderList.Add(master);
			}
		}
		return orderList;
	}

	public EventOrderMaster Get(int groupId,int orderId){
		foreach(EventOrderMaster master in table.All){
			if(groupId == master.group_id){
				if(orderId == master.order_id){
					return master;
				}
			}
		}
		// A missing group and order pair yields a new default EventOrderMaster, not null.
		return new EventOrderMaster();
	}

}
