/*
 * Drives one shop row: an icon, text in either a single centered layout or a
 * title-plus-description layout, a purchase button that shows either a caption or a price, and an
 * optional popup. SetTimerTextCountDown disables the button and hands the countdown to Update,
 * which writes the remaining time as mm:ss into the button caption and runs the callback once the
 * time runs out. Clicks are forwarded with the row's id.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;

public class ShopItemContainer : MonoBehaviour
{
	//アイコン画像
	public Image image;

	//タイトル
	public Text titleText;
	public Text descriptionText;
	public Text centerText;

	//購入ボタン
	public Button purchaseButton;
	public Text buttonCenterText;
	public Text buttonPriceText;
	public Image buttonPriceimage;
	//ポップアップ
	public GameObject popContentNode;
	public Image popImage;
	public Text popText;

	[HideInInspector]
	public int id;
	public Action<int> buttonClickCallback;
	private double timerSec;
	private bool isUpdateTimerText;
	private Action timerEndcallback;
	/// <summary>
	/// Last string written to buttonCenterText, so the label is only reassigned when the displayed
	/// second changes.
	/// </summary>
	private string tempTimerText = string.Empty;
	void Update()
	{
		if(isUpdateTimerText == true)
		{
			timerSec -= Time.deltaTime;
			// The callback fires once, because the flag is cleared in the same step and later
			// frames skip the countdown.
			if(timerSec < 0)
			{
				timerSec = 0;
				isUpdateTimerText = false;
				if (timerEndcallback != null)
				{
					timerEndcallback();
				}
			}

			// Example: 75.4 s left gives 75 + 1 = 76, shown as 01:16; any fraction under one
			// second shows 00:01.
			int remainIntSec = (int)timerSec + 1;//画面に表示する整数値に切り上げ
			string remainTimeText = (remainIntSec/ 60).ToString ("D2") + ":" + (remainIntSec % 60).ToString ("D2");
            if (remainTimeText != tempTimerText)
            {
                tempTimerText = remainTimeText;
                buttonCenterText.text = tempTimerText;
            }
		}
	}

	//アイコン画像セット
	public void SetImage(Sprite sprite)
	{
		image.sprite = sprite;
	}

	/// テキストのセットアップ中央テキスト
	public void SetTextData(string title)
	{
        // If centerText is unassigned, the title is not shown at all, while the title and
        // description texts are still hidden.
        if (centerText != null)
        {
            centerText.gameObject.SetActive(true);
            centerText.text = title;
        }
		titleText.gameObject.SetActive(false);
		descriptionText.gameObject.SetActive(false);
	}
	
	
	/// テキストのセットアップ2
	public void SetTextData(string title, string description)
	{
        if (centerText != null)
        {
            centerText.gameObject.SetActive(false);
        }

		titleText.gameObject.SetActive(true);
		descriptionText.gameObject.SetActive(true);
		titleText.text = title;
		descriptionText.text = description;
	}
	
	/// テキスト
	public void SetButtonData(string buttonTitle)
	{
		buttonCenterText.gameObject.SetActive(true);
		buttonPriceText.gameObject.SetActive(false);
		buttonPriceimage.gameObject.SetActive(false);
		buttonCenterText.text = buttonTitle;
	}
	
	//ボタンの値段をセット
	public void SetButtonData(int priceCount)
	{
		buttonCenterText.gameObject.SetActive(false);
		buttonPriceText.gameObject.SetActive(true);
		buttonPriceimage.gameObject.SetActive(true);
		buttonPriceText.text = StringMasterManager.Instance.Get("UI_NUM_COUNT",priceCount.ToString());
	}

	//カウントダウン開始
	public void SetTimerTextCountDown(double _timerSec, Action callback)
	{
		// The button stays non-interactable after the countdown ends unless other code re-enables
		// it; the empty caption switches to the caption layout that Update then fills in.
		purchaseButton.interactable = false;
		SetButtonData(string.Empty);
		this.timerSec = _timerSec;
		this.isUpdateTimerText = true;
		this.timerEndcallback = callback;
	}

	/// ポップアップのセット
	public void SetPopData(Sprite sprite,string text)
	{
		popContentNode.SetActive(true);
		popImage.sprite = sprite;
		popText.text = text;
	}

	/// ポップアップのを非表示
	public void HidePopData()
	{
		if(popContentNode != null)
		{
			popContentNode.SetActive(false);
		}
	}

	///　ボタンクリック
	public void OnButtonClick()
	{
		if(buttonClickCallback != null)
		{
			buttonClickCallback(id);
		}
	}

}
