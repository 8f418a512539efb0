/*
 * Shows the reward summary before a stage and returns the player's choice as a RESULT_TYPE.
 * SetData fills the texts for a relic or dungeon-point reward and picks one of two layouts. While
 * remainTimerSec is positive, only the timer-reset purchase is offered; otherwise the normal and
 * double buttons are. Show plays the scale tween and stores the callback. The double and reset
 * paths open a PurchaseMenuDialog and report only after the purchase is confirmed, and each
 * reported result is followed by destroying the dialog.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class PrestageMenuDialog : MenuDialog {
	public enum DIALOG_TYPE
	{
		NORMAL = 0,
		EVENT,
	}

	/// <summary>
	/// CANCEL, NORMAL and DOUBLE come from button numbers 0, 1 and 2 in OnButtonClick, while
	/// TIME_RESET comes from the reset purchase path.
	/// </summary>
	public enum RESULT_TYPE
	{
		CANCEL = 0,
		NORMAL,
		DOUBLE,
		TIME_RESET,
	}

	private System.Action<RESULT_TYPE> buttonClickCallback;

	public Text stageText;

	public Text baseNumText;

	public Text vipBonusNumText;

	public Text monthlyBonusNumText;

	public Text sumNumText;

	public Text doubleDescText;

	public Text doublePriceText;

	public Button normalButton;
	public Button doubleButton;

	public Text timeText;

	public List<Image> rewardImageList = new List<Image>();

	public Text rewardTitleText;

	public Text cautionText;

	public GameObject resetContainer;
	public Text resetPriceText;
	public Button resetButton;

	public static PrestageMenuDialog CreateInstance()
	{
		GameObject prefab = Resources.Load( "Prefab/ui/PrestageMenuDialog" ) as GameObject;
		GameObject go = Instantiate(prefab);

		PrestageMenuDialog dialog = go.GetComponent<PrestageMenuDialog>();

		return dialog;
	}

	public void SetData(
		GameMoney.TYPE rewardType,
		int currentStage,
		int baseNum,
		int vipBonusNum,
		int monthlyBonusNum,
		int sumNum,
		int doublePrice,
		double intervalSec,
		double remainTimerSec
	)
	{
		// OnButtonClick needs this price when the double button opens the purchase dialog.
		tempDoublePrice = doublePrice;

		string rewardTypeText = string.Empty;
		Sprite rewardIcon = new Sprite();

		// Only DUNGEON_PT gets its own texts and icon; every other reward type is shown as relic.
		switch( rewardType )
		{
			case GameMoney.TYPE.DUNGEON_PT:

			rewardTypeText = StringMasterManager.Instance.Get("DEFINE_DUNGEON_PT");
			rewardIcon = CommonSpriteLoader.Load(CommonSpriteLoader.RESOURCE_TYPE.DUNGEON_PT, CommonSpriteLoader.SIZE_TYPE.SMALL);
			bodyText.text = StringMasterManager.Instance.Get("UI_PRESTAGE_DIALOG_DESC_EVENT_DUNGEON", DungeonManager.Instance.GetEnemyName());

			break;

			default:

			rewardTypeText = StringMasterManager.Instance.Get("DEFINE_RELIC");
			rewardIcon = CommonSpriteLoader.Load(CommonSpriteLoader.RESOURCE_TYPE.RELIC, CommonSpriteLoader.SIZE_TYPE.SMALL);
			bodyText.text = StringMasterManager.Instance.Get("UI_PRESTAGE_DIALOG_DESC_NORMAL", DungeonManager.Instance.GetEnemyName());

			break;
		}

		stageText.text = StringMasterManager.Instance.Get("UI_ENEMY_TITLE_DEFAULT", currentStage.ToString(), DungeonManager.Instance.GetEnemyName());

		baseNumText.text = baseNum.ToString();

		rewardTitleText.text = rewardTypeText;

		vipBonusNumText.text = StringMasterManager.Instance.Get("UI_PRESTAGE_DIALOG_BONUS_NUM", vipBonusNum.ToString());
		monthlyBonusNumText.text = StringMasterManager.Instance.Get("UI_PRESTAGE_DIALOG_BONUS_NUM", monthlyBonusNum.ToString());

		sumNumText.text = sumNum.ToString();

		cautionText.text = StringMasterManager.Instance.Get("UI_PRESTAGE_DIALOG_CAUTION_TEXT", DungeonManager.Instance.GetEnemyName(), rewardTypeText);

		// The same small icon goes on every image in rewardImageList.
		foreach( Image image in rewardImageList )
		{
			image.sprite = rewardIcon;
		}

		// While the timer is still running, the claim buttons are hidden and only the reset offer
		// and the time text show.
		if( remainTimerSec > 0 )
		{
			normalButton.gameObject.SetActive(false);
			doubleButton.gameObject.SetActive(false);

			resetContainer.SetActive(true);

			timeText.text = StringMasterManager.Instance.Get("UI_PRESTAGE_DIALOG_TIME_TEXT", DispTimeString.GetTimeDispStringFromSec( intervalSec ), DispTimeString.GetFullTimeDispStringFromSec( remainTimerSec ));

			// The reset price comes from the constant master and is paid in IAP_ITEM, the same
			// money type that the purchase dialog is set to.
			int resetPrice = ConstMasterManager.Instance.Get("PRESTAGE_TIME_RESET_CRYSTAL");

			resetPriceText.text = resetPrice.ToString();

			// The button is disabled when the player holds less IAP_ITEM than the reset price.
			resetButton.interactable = GameMoney.IsHave( resetPrice, GameMoney.TYPE.IAP_ITEM );

			resetButton.onClick.AddListener(
				() =>
				{
					PurchaseMenuDialog purchaseMenuDialog = PurchaseMenuDialog.CreateInstance();
					purchaseMenuDialog.SetPrice( resetPrice, GameMoney.TYPE.IAP_ITEM );
					purchaseMenuDialog.SetText( StringMasterManager.Instance.Get("UI_DIALOG_PRESTAGE_TIMER_RESET"), StringMasterManager.Instance.Get("UI_BUTTON_PRESTAGE_TIMER_RESET") );
					// Declining leaves this dialog open. Only a confirmed purchase reports
					// TIME_RESET and closes it, and the dialog closes even when no callback was
					// given.
					purchaseMenuDialog.Show( (bool isPurchase)=>
					{
						if( isPurchase )
						{
							if( null != buttonClickCallback )
							{
								RESULT_TYPE result = RESULT_TYPE.TIME_RESET;
								buttonClickCallback(result);
							}

							Destroy(gameObject);
						}
					});
				}
			);
		
		}
		else
		{
			normalButton.gameObject.SetActive(true);
			doubleButton.gameObject.SetActive(true);

			resetContainer.SetActive(false);
		
			doubleDescText.text = StringMasterManager.Instance.Get("UI_PRESTAGE_DIALOG_BUTTON_DOUBLE_DESC", rewardTypeText);
			
			doublePriceText.text = doublePrice.ToString();

			// The double button is disabled when the player holds less IAP_ITEM than doublePrice.
			doubleButton.interactable = GameMoney.IsHave( doublePrice, GameMoney.TYPE.IAP_ITEM );


			normalButton.onClick.AddListener(
				() =>
				{
					OnButtonClick(1);
				}
			);
			doubleButton.onClick.AddListener(
				() =>
				{
					OnButtonClick(2);
				}
			);

			// With no running timer, the time text has nothing to show and is hidden.
			timeText.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Listeners read buttonClickCallback only when a button fires, so Show may come before or
	/// after SetData.
	/// </summary>
	public void Show( System.Action<RESULT_TYPE> callback = null )
	{
		utScale.Play();

		buttonClickCallback = callback;
	}

	/// <summary>
	/// buttonNo 0 is cancel, 1 is normal and 2 is double, matching the listeners in SetData. If no
	/// callback is set, or the number is anything else, nothing happens and the dialog stays open.
	/// </summary>
	public void OnButtonClick( int buttonNo = 0 )
	{
		if( null != buttonClickCallback )
		{
			RESULT_TYPE result = RESULT_TYPE.CANCEL;

			switch(buttonNo)
			{
				// キャンセル押下時
				case 0:
					result = RESULT_TYPE.CANCEL;

					buttonClickCallback( result );
					Destroy(gameObject);
				break;
			
				// 通常報酬取得時
				case 1:
					result = RESULT_TYPE.NORMAL;

					buttonClickCallback( result );
					Destroy(gameObject);
				break;

				// ボーナス報酬取得(2倍)時
				case 2:

					// Double is not reported at once. The purchase dialog opens, and only a
					// confirmed purchase reports DOUBLE and destroys this dialog; a refusal keeps
					// it open for another choice.
					PurchaseMenuDialog purchaseMenuDialog = PurchaseMenuDialog.CreateInstance();
					purchaseMenuDialog.SetPrice( tempDoublePrice, GameMoney.TYPE.IAP_ITEM );
					purchaseMenuDialog.SetText( StringMasterManager.Instance.Get("UI_DIALOG_PRESTAGE_REWARD_DOUBLE_TEXT"), StringMasterManager.Instance.Get("UI_BUTTON_PRESTAGE_REWARD_DOUBLE_EXEC") );
					purchaseMenuDialog.Show( (bool isExec)=>
					{
						if( isExec )
						{
							result = RESULT_TYPE.DOUBLE;

							buttonClickCallback( result );
							Destroy(gameObject);
						}
					});

				break;
			}
		}
	}

	/// <summary>
	/// Set by SetData and zero until then.
	/// </summary>
	private int tempDoublePrice;


}
