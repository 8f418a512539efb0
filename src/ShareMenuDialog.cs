/*
 * Offers to share a screenshot or spend crystals, and reports the choice through the callback
 * given to Show. Cancel and crystal hide the dialog and report at once. The share buttons hide the
 * dialog while ShareManager shares a capture with a stage message, then show it again. On success
 * they hide it and report SHARE. SetPrice enables the crystal button only if the player holds
 * enough IAP_ITEM currency.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ShareMenuDialog : MenuDialog
{
	public enum RESULT_TYPE
	{
		CANCEL,
		SHARE,
		CRYSTAL,
	}

	public Button crystalButton;
	public Text crystalCostText;
	public Text bodyText2;
	private int crystalPrice;
	private Action<RESULT_TYPE> resultCallback;

	public static ShareMenuDialog CreateInstance()
	{
		GameObject prefabObj = Resources.Load("Prefab/ui/ShareMenuDialog") as GameObject;
		GameObject instantiatedObj = Instantiate(prefabObj);

		return instantiatedObj.GetComponent<ShareMenuDialog>();
	}

	public void SetRewardMoneyString(string rewardMoneyString)
	{
		bodyText.text = StringMasterManager.Instance.Get("UI_DIALOG_SHARE_BODY1", rewardMoneyString);
		bodyText2.text = StringMasterManager.Instance.Get("UI_DIALOG_SHARE_BODY2", rewardMoneyString);
	}

	public void SetPrice(int price)
	{
		crystalCostText.text = price.ToString();
		crystalButton.interactable = GameMoney.IsHave(price, GameMoney.TYPE.IAP_ITEM);
	}

	public void Show(Action<RESULT_TYPE> callback)
	{
		this.resultCallback = callback;
		// The base dialog's button result is ignored; outcomes are reported only from
		// OnButtonClick.
		base.Show(delegate (int buttonIndex) {
		});
	}

	public void OnButtonClick(string buttonName)
	{
		AnalyticsManager.Instance.SendEvent("ShareBox", "result", buttonName, AnalyticsManager.SEND_TYPE.ALL);

		// An unrecognised button name keeps ALL as the share type and still shares.
		ShareManager.SHARE_TYPE shareType = ShareManager.SHARE_TYPE.ALL;

		switch (buttonName)
		{
			case "cancel":
			{
				Hide();
				if(resultCallback != null) resultCallback(RESULT_TYPE.CANCEL);
				return;
			}
			case "crystal":
			{
				Hide();
				if(resultCallback != null) resultCallback(RESULT_TYPE.CRYSTAL);
				return;
			}
			case "line":
			{
				shareType = ShareManager.SHARE_TYPE.LINE;
				break;
			}
			case "twitter":
			{
				shareType = ShareManager.SHARE_TYPE.TWITTER;
				break;
			}
			case "facebook":
			{
				shareType = ShareManager.SHARE_TYPE.FACEBOOK;
				break;
			}
		}

		// The dialog stays inactive during the share and is reactivated in the share callback.
		gameObject.SetActive(false);

		// The stage number shown is the current stage plus one, so stage 0 appears as "1".
		var shareTitle = StringMasterManager.Instance.Get("SHARE_TEXT_STAGE", (GlobalSaveDataManager.Instance.GetCurrentStage() + 1).ToString(), DungeonManager.Instance.GetEnemyName());
		var shareURL = "https://share.example/app";
		ShareManager.ShareFullCapture(shareTitle, shareURL, shareType, delegate(bool result) {
			gameObject.SetActive(true);

			// A failed share leaves the dialog open and sends no result.
			if(result) {
				Hide();
				if(resultCallback != null) resultCallback(RESULT_TYPE.SHARE);
			}
		});
	}
}
