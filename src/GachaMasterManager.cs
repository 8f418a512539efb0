/*
 * Decides from month/day date strings which gachas are running now, and builds local notifications
 * for their starts and ends. Each date is resolved in the current year by GetCurrentYearDateTime,
 * and IsAvailableDate splits the table into the available and not-available lists. The two
 * notification builders work from those lists and return the seconds from now until each
 * notification should fire.
 */
using UnityEngine;
using System.Collections.Generic;

public class GachaMasterManager : MasterManager {

    private static GachaMasterManager _instance;

    public static GachaMasterManager Instance {
    	get{
    		if(_instance == null) {
    			_instance = new GameObject("GachaMasterManager").AddComponent<GachaMasterManager>();
    			DontDestroyOnLoad(_instance.gameObject);
    		}
    		return _instance;
		}
    }

	private GachaMasterTable table;

	void Awake () {

		table = (GachaMasterTable)AssetBundleManager.Instance.LoadBundleDataForScriptableObject("GachaMasterTable");
	}

	public List<GachaMaster> GetAll(){
		return table.All;
	}

	public List<GachaMaster> GetAvailableList(){
		List<GachaMaster> tmpList = new List<GachaMaster>();
		foreach(GachaMaster master in table.All){
			if(!IsAvailableDate(master)){
				continue;
			}
			tmpList.Add(master);
		}
		return tmpList;
	}

	private List<GachaMaster> GetNotAvailableList(){
		List<GachaMaster> tmpList = new List<GachaMaster>();
		foreach(GachaMaster master in table.All){
			if(IsAvailableDate(master)){
				continue;
			}
			tmpList.Add(master);
		}
		return tmpList;
	}

	/// <summary>
	/// Unlike the event version, a gacha whose date_from equals now already counts as available. An
	/// empty date_to means always available; a window whose date_to comes before its date_from
	/// crosses New Year.
	/// </summary>
	public bool IsAvailableDate(GachaMaster master){
		if(master.date_to == string.Empty){
			return true;
		}

		// Example: with date_from "12/20" and date_to "01/10", to resolves earlier than from, so
		// the gacha is live from Dec 20 onward or before Jan 10 of the current year.
		if(this.GetCurrentYearDateTime(master.date_to) < this.GetCurrentYearDateTime(master.date_from)){
			return this.GetCurrentYearDateTime(master.date_from) <= System.DateTime.Now || System.DateTime.Now < this.GetCurrentYearDateTime(master.date_to);
		}

		// In the plain case the gacha is live while from <= now < to.
		if(this.GetCurrentYearDateTime(master.date_from) > System.DateTime.Now){
			return false;
		}

		if(this.GetCurrentYearDateTime(master.date_to) <= System.DateTime.Now){
			return false;
		}
		
		return true;

	}

	/// <summary>
	/// Dates are month/day strings completed with the current year.
	/// </summary>
	private System.DateTime GetCurrentYearDateTime(string dateText){
		// Convert.ToDateTime parses with the current culture, and any time part in dateText is
		// kept, which is what the Hour check in GetGachaStartNotifactionList reads.
		dateText = System.DateTime.Now.Year.ToString() + "/" + dateText;
		return System.Convert.ToDateTime (dateText);
	}

	public List<LocalNotifacationData> GetGachaEndNotifactionList(){
		List<LocalNotifacationData> localList = new List<LocalNotifacationData>();
		List<GachaMaster> tmpList = GetAvailableList();
		foreach(GachaMaster master in tmpList){
			if(master.date_to == string.Empty)continue;
			LocalNotifacationData notification = new LocalNotifacationData();
			notification.text = StringMasterManager.Instance.Get("NOTIFICATION_GACHA_END");
			
			System.DateTime toTime = this.GetCurrentYearDateTime(master.date_to);
			// A running gacha whose end has passed this year crosses New Year and ends next year.
			if(toTime <= System.DateTime.Now)toTime = toTime.AddYears(1);
			
			// Example: an end 30 hours away gives 108000 seconds, and subtracting 43200 leaves
			// 64800; with under 12 hours left the result is not positive and the gacha is dropped.
			notification.sec = (toTime - System.DateTime.Now).TotalSeconds;
			
			//開催終了の半日前に通知
			notification.sec -= 12 * 60 * 60;
			
			if(notification.sec > 0)localList.Add(notification);
		}
		return localList;
	}
	
	public List<LocalNotifacationData> GetGachaStartNotifactionList(){
		List<LocalNotifacationData> localList = new List<LocalNotifacationData>();
		List<GachaMaster> tmpList = GetNotAvailableList();
		foreach(GachaMaster master in tmpList){
			LocalNotifacationData notification = new LocalNotifacationData();
			notification.text = StringMasterManager.Instance.Get("NOTIFICATION_GACHA_START");
			
			// Only gachas not running now reach here; a date_from at midnight is moved to 07:00,
			// and a start already past this year is skipped.
			System.DateTime fromTime = this.GetCurrentYearDateTime(master.date_from);
			if(fromTime.Hour  == 0){
				fromTime = fromTime.AddHours(7);	
			}
			
			if(System.DateTime.Now > fromTime)continue;
			
			notification.sec = (fromTime - System.DateTime.Now).TotalSeconds;
			
			localList.Add(notification);
			
		}
		return localList;
	}
}
