using UnityEngine;

/// <summary>
/// Data of Local Notifacation
/// </summary>
public class LocalNotifacationData{
	public double sec;
	public string text;
}

/// <summary>
/// Local Notification for Native OSs.
/// </summary>
public class LocalNotification : MonoBehaviour {

	/// <summary>
	/// Whether or not notifications are muted
	/// </summary>
	private static bool muteMode = false;

	/// <summary>
	/// Reset all local notifications
	/// </summary>
	public static void ResetAllLocalNotifications(){
		SA_Singleton<AndroidNotificationManager>.instance.CancelAllLocalNotifications();
	}

	/// <summary>
	/// Registers the local notification.
	/// </summary>
	/// <param name="id">Identifier.</param>
	/// <param name="sec">Update timing as a second.</param>
	/// <param name="message">Message text.</param>
	public static void RegisterLocalNotification(int id, double sec, string message){
		// While muted, registrations are dropped without any notice to the caller.
		if (muteMode) {
			return;
		}
		// Only the Android scheduler is called.
		SetAndroidLocalNotification (id, sec, message);
		Debug.Log ("[LocalNotification] sec:"+sec+" "+message);
	}

	/// <summary>
	/// Sets the I OS local notification.
	/// </summary>
	/// <param name="sec">Sec.</param>
	/// <param name="body">Body.</param>
	private static void SetIOSLocalNotification(double sec, string body){
	}

	/// <summary>
	/// Sets the android local notification.
	/// </summary>
	/// <param name="id">Identifier.</param>
	/// <param name="sec">Sec.</param>
	/// <param name="body">Body.</param>
	private static void SetAndroidLocalNotification(int id, double sec, string body){
		// The title is fixed, and seconds are truncated to whole seconds, e.g. 90.7 schedules at
		// 90.
		SA_Singleton <AndroidNotificationManager>.instance.ScheduleLocalNotification("ボク殺３", body, (int)sec);
	}

	public static void SetMuteMode(bool isMute){
		// Muting also cancels everything already scheduled; unmuting does not bring those back.
		muteMode = isMute;
		if (muteMode) {
			ResetAllLocalNotifications ();
		}
	}
}
