/*
 * String-keyed publish/subscribe hub: Regist stores callbacks per event name, and Notify passes
 * one Hashtable to each callback registered under that name in registration order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NotifcationData
{
    public string eventName;
    public List<System.Action<Hashtable>> eventList = new List<System.Action<Hashtable>>();
    public NotifcationData() { }
}

public class NotificationManager : MonoBehaviour
{
    /// <summary>
    /// Set only by the Instance getter, so a scene-placed component does not become the instance.
    /// </summary>
    static NotificationManager _instance;
    public static NotificationManager Instance
    {
        get
        {
            if(_instance == null)
            {
                _instance = new GameObject("NotificationManager").AddComponent<NotificationManager>();
            }
            return _instance;
        }
    }

    public List<NotifcationData> notificationDataList = new List<NotifcationData>();

    public void Regist(string eventName, System.Action<Hashtable> callback)
    {
        // Appends to an existing entry for the name; the same callback registered twice is kept
        // twice and runs twice per Notify.
        int i = 0;
        NotifcationData notificationData;
        for (i = 0; i < notificationDataList.Count; i++)
        {
            notificationData = notificationDataList[i];
            if (notificationData.eventName == eventName)
            {
                notificationData.eventList.Add(callback);
                return;
            }
        }
        NotifcationData newNotificationData = new NotifcationData();
        newNotificationData.eventName = eventName;
        newNotificationData.eventList.Add(callback);
        notificationDataList.Add(newNotificationData); 
    }

    public void Notify(string eventName, Hashtable hash = null)
    {
        // A null payload becomes an empty Hashtable so handlers can call ContainsKey on it, as
        // OnGameMoneyUsed does.
        if(hash == null)
        {
            hash = new Hashtable();
        }

        for(int i=0; i<notificationDataList.Count;i++)
        {
            var notificationData = notificationDataList[i];
            if(notificationData.eventName == eventName)
            {
                // Count is re-read each pass, so a callback added to this event during the loop
                // also runs in the same Notify.
                for(int j=0;j<notificationData.eventList.Count;j++)
                {
                    var action = notificationData.eventList[j];
                    action.Invoke(hash);
                }
                // Regist keeps one entry per name, so the search stops at the first match.
                break;
            }
        }
    }
}
