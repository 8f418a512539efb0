using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Lazily created singleton that loads the event table from an asset bundle in Awake and answers
/// queries by linear scan.
/// </summary>
public class EventMasterManager : MasterManager {

    private static EventMasterManager _instance;

    public static EventMasterManager Instance {
    	get{
    		if(_instance == null) {
    			_instance = new GameObject("EventMasterManager").AddComponent<EventMasterManager>();
    			DontDestroyOnLoad(_instance.gameObject);
    		}
    		return _instance;
		}
    }

	private EventMasterTable table;

	void Awake () {

		table = (EventMasterTable)AssetBundleManager.Instance.LoadBundleDataForScriptableObject("EventMasterTable");
	}

	/// <summary>
	/// Returns a freshly constructed EventMaster when no row matches, so callers never get null but
	/// must recognise an empty default.
	/// </summary>
	public EventMaster Get(int eventId){
		foreach(EventMaster master in table.All){
			if(master.event_id == eventId)return master;
		}
		return new EventMaster();
	}

	public List<EventMaster> GetAvailableEventList(){
		List<EventMaster> tmpList = new List<EventMaster>();
		for(int i=0;i<table.All.Count;i++){
			EventMaster master = table.All[i];
			if(!IsAvailableDate(master)){
				continue;
			}
			tmpList.Add(master);
		}
		return tmpList;
	}

	/// <summary>
	/// An empty date_to means the event is always on. Otherwise dates are read as month/day in the
	/// current year, so an event is live strictly after date_from and strictly before date_to; a
	/// window whose date_to comes before its date_from crosses New Year and is live after
	/// date_from or before date_to.
	/// </summary>
	public bool IsAvailableDate(EventMaster master){
		if(master.date_to == string.Empty){
			return true;
		}

		if(this.GetCurrentYearDateTime(master.date_to) < this.GetCurrentYearDateTime(master.date_from)){
			return this.GetCurrentYearDateTime(master.date_from) < System.DateTime.Now || System.DateTime.Now < this.GetCurrentYearDateTime(master.date_to);
		}

		if(this.GetCurrentYearDateTime(master.date_from) >= System.DateTime.Now){
			return false;
		}

		if(this.GetCurrentYearDateTime(master.date_to) <= System.DateTime.Now){
			return false;
		}
		return true;
	}

	/// <summary>
	/// Prepends the current year, so "12/25" becomes "&lt;year&gt;/12/25".
	/// </summary>
	private System.DateTime GetCurrentYearDateTime(string dateText){
		dateText = System.DateTime.Now.Year.ToString() + "/" + dateText;
		return System.Convert.ToDateTime (dateText);
	}

	private System.DateTime GetNextYearDateTime(string dateText){
		dateText = (System.DateTime.Now.Year + 1).ToString() + "/" + dateText;
		return System.Convert.ToDateTime (dateText);
	}

	private List<EventMaster> GetNotAvailableEventList(){
		List<EventMaster> tmpList = new List<EventMaster>();

		for(int i=0;i<table.All.Count;i++){
			EventMaster master = table.All[i];
			if(IsAvailableDate(master)){
				continue;
			}
			tmpList.Add(master);
		}

		return tmpList;
	}

	public List<LocalNotifacationData> GetEventEndNotifactionList(){

		List<LocalNotifacationData> localList = new List<LocalNotifacationData>();
		List<EventMaster> tmpList = GetAvailableEventList();
		foreach(EventMaster master in tmpList){
			// An always-on event has no end to notify.
			if(master.date_to == string.Empty)continue;

			LocalNotifacationData notification = new LocalNotifacationData();
			notification.text = StringMasterManager.Instance.Get("NOTIFICATION_EVENT_END",StringMasterManager.Instance.Get(master.title_key));

			// The end time is resolved in the current year, the same way as in IsAvailableDate; a
			// running event whose end has passed this year crosses New Year and ends next year.
			System.DateTime toTime = this.GetCurrentYearDateTime(master.date_to);
			if(toTime <= System.DateTime.Now)toTime = this.GetNextYearDateTime(master.date_to);

			notification.sec = (toTime - System.DateTime.Now).TotalSeconds;

			//開催終了の半日前に通知
			notification.sec -= 12 * 60 * 60;

			if(notification.sec > 0)localList.Add(notification);
		}
		return localList;
	}

	public List<LocalNotifacationData> GetEventStartNotifactionList(){
		List<LocalNotifacationData> localList = new List<LocalNotifacationData>();
		List<EventMaster> tmpList = GetNotAvailableEventList();
		foreach(EventMaster master in tmpList){
			LocalNotifacationData notification = new LocalNotifacationData();
			notification.text = StringMasterManager.Instance.Get("NOTIFICATION_EVENT_START",StringMasterManager.Instance.Get(master.title_key));

			// A start time at midnight is pushed to 07:00 so the notification does not arrive at
			// night.
			System.DateTime fromTime = this.GetCurrentYearDateTime(master.date_from);
			if(fromTime.Hour  == 0){
				fromTime = fromTime.AddHours(7);	
			}

			// Starts already past this year are skipped, including ones that never reach a
			// positive delay.
			if(System.DateTime.Now > fromTime)continue;

			notification.sec = (fromTime - System.DateTime.Now).TotalSeconds;

			localList.Add(notification);

		}
		return localList;
	}


}
