/*
 * Shows the rewards earned while the game was not running and returns the player's choice to
 * ReturnBonusManager through the callback given to Show. SetData fills the time and reward rows,
 * the progress bar and the double price, and OnButtonClick maps a button name to a result. Claim
 * and close always destroy the dialog. The double path does so only after a confirmed purchase
 * with a callback set.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Numerics;
using uTools;
using UnityEngine.UI;

/// <summary>
/// 稼働停止時の報酬状況を表示
/// </summary>
public class ReturnBonusDialog : MonoBehaviour {

	public uTweenScale utScale;

	public List<Text> timeTextList = new List<Text>();

	public List<Text> rewardTextList = new List<Text>();

	private const string DURING_VIDEO_TIMER_STOP_FLAG = "DURING_VIDEO_TIMER_STOP_FLAG";

	public Image barImage;

	public Text resultText;

	// 動画見るボタン
	public GameObject videoButtonObj;
	// 受け取るボタン
	public GameObject claimButtonObj;
	// 閉じるボタン
	public GameObject closeButtonObj;

	public Button doubleButton;

	public Text doublePriceText;

	private int doubleCrystalPrice;

	private System.Action<ReturnBonusManager.RESULT> claimCallback;

	private bool isVideoDone = false;

	private void Awake()
	{
		// The canvas renders with the main camera, set once in Awake.
		GetComponent<Canvas>().worldCamera = Camera.main;
	}

	public void SetData(
		List<string> timeStringList,
		List<string> rewardStringList,
		BigInteger rewardMoneySum,
		float timeProgressPer,
		int doublePrice
	)
	{
		// The lists may differ in length. Strings beyond the number of text fields are dropped,
		// and extra text fields keep their old text.
		for( int i = 0; i < timeStringList.Count; i++ )
		{
			if( timeTextList.Count > i )
			{
				timeTextList[i].text = timeStringList[i];
			}
		}

		for( int i = 0; i < rewardStringList.Count; i++ )
		{
			if( rewardTextList.Count > i )
			{
				rewardTextList[i].text = rewardStringList[i];
			}
		}

		// timeProgressPer is used as an image fill amount, which Unity clamps to the range 0 to 1.
		barImage.fillAmount = timeProgressPer;

		doubleCrystalPrice = doublePrice;
		doublePriceText.text = StringMasterManager.Instance.Get("UI_NUM_COUNT", doubleCrystalPrice);

		doubleButton.interactable = GameMoney.IsHave( doubleCrystalPrice, GameMoney.TYPE.IAP_ITEM );

		resultText.text = StringMasterManager.Instance.Get("UI_RETURN_DIALOG_RESULT", NumStringConverter.NumConvertToDispString( rewardMoneySum ));

		// When nothing was earned, the claim and video buttons are hidden.
		if( rewardMoneySum < 1) {
			claimButtonObj.SetActive(false);
			videoButtonObj.SetActive(false);
		}
	}

	public void Show( System.Action<ReturnBonusManager.RESULT> callback )
	{
		utScale.Play();

		claimCallback = callback;
	}

	public void OnButtonClick( string buttonName )
	{
		switch( buttonName )
		{
			// 受け取るボタン押下
			case "claim":
				if( null != claimCallback )
				{
					// Reports DOUBLE when isVideoDone is set and COIN otherwise.
					claimCallback( isVideoDone ? ReturnBonusManager.RESULT.DOUBLE : ReturnBonusManager.RESULT.COIN );
				}
				Destroy(gameObject);

				break;

			// ２倍で受け取る押下時（非公開）
			case "double":
				
				PurchaseMenuDialog purchaseMenuDialog = PurchaseMenuDialog.CreateInstance();
				purchaseMenuDialog.SetPrice( doubleCrystalPrice, GameMoney.TYPE.IAP_ITEM );
				purchaseMenuDialog.SetText( StringMasterManager.Instance.Get("UI_DIALOG_RETURN_BONUS_DOUBLE_TEXT"), StringMasterManager.Instance.Get("UI_BUTTON_RETURN_BONUS_DOUBLE_EXEC") );
				purchaseMenuDialog.Show( (bool isDouble)=>
				{
					// A refused purchase keeps this dialog open.
					if( isDouble && null != claimCallback )
					{
						claimCallback( ReturnBonusManager.RESULT.DOUBLE );
						Destroy(gameObject);
					}
				});

				break;

			// 閉じるボタン押下
			case "close":
				if( null != claimCallback )
				{
					claimCallback( ReturnBonusManager.RESULT.CANCEL );
				}
				Destroy(gameObject);


				break;
		}
	}
}
