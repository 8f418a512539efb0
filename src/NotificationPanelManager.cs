/*
 * Queues title and body notifications and shows them one at a time through NotificationPanel.Show.
 * AddNotification appends to the list and tries to show the head entry, but only while nothing is
 * on screen. Each panel's completion callback clears isShowing, runs the caller's callback, and
 * then shows the next queued entry. AddNotificationDelay waits in a coroutine before queuing.
 * Instance creates its own GameObject on first access.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NotificationPanelManager : MonoBehaviour
{
	#region Singleton

	private static NotificationPanelManager _instance;

	public static NotificationPanelManager Instance {
		get {
			if (_instance == null) {
				_instance = (new GameObject ("NotificationPanelManager")).AddComponent<NotificationPanelManager> ();
			}
			return _instance;
		}
	}

	#endregion

	#region Field

	/// <summary>
	/// Set before NotificationPanel.Show and cleared only in that panel's completion callback, so
	/// later additions wait in the list instead of opening a second panel.
	/// </summary>
	bool isShowing	= false;

	#endregion

	#region Propertis

	List<NotifactionPanelData> notificationPanelDataList = new List<NotifactionPanelData>();

	#endregion

	#region Public


	public void AddNotification (string title, string body, Action callback = null)
	{
		NotifactionPanelData data = new NotifactionPanelData ();
		data.title = title;
		data.body = body;
		data.callback = callback;
		notificationPanelDataList.Add (data);

		ShowNotificationPanel ();
	}

	public void AddNotificationDelay (string title, string body, float delay, Action callback = null)
	{
		StartCoroutine (Delay (delay, () => {
			AddNotification(title, body, callback);
		}));
	}

	void ShowNotificationPanel ()
	{
		if (notificationPanelDataList.Count == 0) {
			return;
		}

		if (isShowing) {
			return;
		}

		// The entry is removed before the panel opens, so the list holds only entries still
		// waiting to be shown.
		NotifactionPanelData data = notificationPanelDataList [0];
		notificationPanelDataList.RemoveAt (0);

		isShowing = true;
		NotificationPanel.Show (data.title, data.body, () => {
			isShowing = false;
			if (data.callback != null) {
				data.callback ();
			}

			data = null;

			// Called after the callback runs, so a notification added inside the callback is shown
			// after any that were already waiting.
			ShowNotificationPanel();
		});
	}

	IEnumerator Delay (float delay, Action callback)
	{
		// The wait is scaled game time, so a time scale of zero holds the notification back.
		yield return new WaitForSeconds (delay);

		callback ();
	}

	#endregion
}
