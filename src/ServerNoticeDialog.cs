/*
 * Shows a notice sent by the server, with text and an optional downloaded image. While it is open,
 * the stage timer is paused and stage and menu taps are disabled. SetData is expected to run
 * before Start, because the pause and resume flags are keyed by the notice id. A close, yes or no
 * button hides the dialog, records the notice with SpecialDialogManager, resumes the stage, runs
 * the close callback and sends an analytics event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ServerNoticeDialog : MonoBehaviour
{
	private const string STAGE_STATE_FLAG_NAME = "SERVER_NOTICE_DIALOG";
	public RawImage image;
	public Text text;
	public GameObject yesButton;
	public GameObject noButton;
	private ServerNoticeData serverNoticeData;
	private Action closeCallback;

	private void Awake()
	{
		GetComponent<Canvas>().worldCamera = Camera.main;
	}

	private void Start()
	{
		StopStageState();
	}

	private void Hide()
	{
		// Destroy takes effect at the end of the frame, so the rest of Hide still runs.
		Destroy(gameObject);

		if(serverNoticeData != null) {
			SpecialDialogManager.Instance.SetFlag(serverNoticeData);
		}

		// Resume uses the same flag name as the pause, so it releases exactly the holds this
		// notice placed.
		ResumeStageState();

		if(closeCallback != null) {
			closeCallback();
		}
	}

	public void SetData(ServerNoticeData _data, Action callback)
	{
		serverNoticeData = _data;
		closeCallback = callback;

		image.gameObject.SetActive(false);
		// An empty URL skips the download, and the image stays hidden.
		if(serverNoticeData.image_url != string.Empty) {
			StartCoroutine(SetImage(serverNoticeData.image_url));
		}

		text.text = serverNoticeData.text;
	}

	IEnumerator SetImage(string imageUrl)
	{
		if(imageUrl != null) {
			var www = new WWW(imageUrl);
			yield return www;
			// A failed download leaves the image hidden.
			if(www.error != null) yield break;

			image.texture = www.textureNonReadable;
			image.gameObject.SetActive(true);
		}
	}

	public void OnButtonClick(string buttonName)
	{
		switch (buttonName)
		{
			case "close":
			{
				Hide();
				break;
			}
			case "yes":
			{
				// Opens the notice's link before closing.
				Application.OpenURL(serverNoticeData.link_url);
				Hide();
				break;
			}
			case "no":
			{
				Hide();
				break;
			}
		}

		// Sent after the switch for every button name. An unrecognised name sends the event
		// without closing the dialog.
		AnalyticsManager.Instance.SendEvent("ServerDialog", "dialog_id", "id" + serverNoticeData.id, "button", buttonName, AnalyticsManager.SEND_TYPE.GOOGLE);
	}

	private void StopStageState()
	{
		StageTimer.Instance.Pause(GetStageStateFlagName());
		StageStateManager.Instance.SetDisableFlag(StageStateManager.TYPE.STAGE_OBJ_TAP, GetStageStateFlagName());
		StageStateManager.Instance.SetDisableFlag(StageStateManager.TYPE.STAGE_UI_TAP, GetStageStateFlagName());
		StageStateManager.Instance.SetDisableFlag(StageStateManager.TYPE.GLOBAL_MENU_TAP, GetStageStateFlagName());
	}

	private void ResumeStageState()
	{
		StageTimer.Instance.Resume(GetStageStateFlagName());
		StageStateManager.Instance.ClearDisableFlag(StageStateManager.TYPE.STAGE_OBJ_TAP, GetStageStateFlagName());
		StageStateManager.Instance.ClearDisableFlag(StageStateManager.TYPE.STAGE_UI_TAP, GetStageStateFlagName());
		StageStateManager.Instance.ClearDisableFlag(StageStateManager.TYPE.GLOBAL_MENU_TAP, GetStageStateFlagName());
	}

	private string GetStageStateFlagName()
	{
		// A notice with id 7 gives "SERVER_NOTICE_DIALOG7".
		return STAGE_STATE_FLAG_NAME + serverNoticeData.id;
	}
}
