/*
 * Static helpers that open dialogs through the DialogManager singleton. Each helper first sets the
 * OK, cancel and close button labels, then opens a submit or select dialog, then logs its text.
 * The two submit forms discard the dialog's result. The select form passes the result on to the
 * caller's callback.
 */
using UnityEngine;
using System;

public class Dialog : MonoBehaviour {
	public static void ShowTitleDialog(string title){
		DialogManager.Instance.SetLabel (StringMasterManager.Instance.Get ("UI_BUTTON_OK"), StringMasterManager.Instance.Get ("UI_BUTTON_CANCEL"), StringMasterManager.Instance.Get ("UI_BUTTON_CLOSE"));
		DialogManager.Instance.ShowSubmitDialog (title, (bool result) => {});
		Debug.Log ("ダイアログ: " + title);
	}
	public static void ShowNormalDialog(string title, string message){
		DialogManager.Instance.SetLabel (StringMasterManager.Instance.Get ("UI_BUTTON_OK"), StringMasterManager.Instance.Get ("UI_BUTTON_CANCEL"), StringMasterManager.Instance.Get ("UI_BUTTON_CLOSE"));
		DialogManager.Instance.ShowSubmitDialog (title, message, (bool result) => {});
		Debug.Log ("ダイアログ: " + title + " " + message);
	}
	public static void ShowSelectDialog(string title, string yesText, string noText, Action<bool> callback){
		// The yes and no labels come from the caller, and only the close label is looked up from
		// the string table.
		DialogManager.Instance.SetLabel (yesText, noText, StringMasterManager.Instance.Get ("UI_BUTTON_CLOSE"));
		DialogManager.Instance.ShowSelectDialog (title, (bool result) => {
			callback(result);
		});
		Debug.Log ("ダイアログ: " + title);
	}
}
