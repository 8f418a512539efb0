/*
 * Shows a dialog for picking a skill. Show creates one MenuItemContainer per offered skill, hides
 * its price parts and opens the dialog. It then plays a roulette of 30 ticks, 0.05 s apart,
 * showing random skills from the full list, before settling each container on its offered skill,
 * revealing the buttons and enabling reselect if the player can afford it. Container clicks pass
 * their 1-based id to OnButtonClick; a confirmed reselect purchase passes 0 instead. SetSkillData
 * builds a static list without the roulette.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class SkillSelectMenuDialog : MenuDialog
{
	//プレファブ
	public GameObject playerStatusItemContainerPrefab;
	public GameObject containerParentObj;
	public GameObject effectPrefab;

	//ボタン
	public Button reselectButton;
	public Text reselectPriceText;

	//リセレクトの値段
	private int reselectPrice;

	//インスタンスのメニュー群
	List<MenuItemContainer> containerList = new List<MenuItemContainer>();
	
	/// インスタンス生成.
	public static SkillSelectMenuDialog CreateInstance()
	{
		// Loads the dialog prefab from Resources and returns its SkillSelectMenuDialog component.
		GameObject loadObject = (GameObject)Resources.Load("Prefab/ui/SkillSelectMenuDialog");
		GameObject menuObject = Instantiate(loadObject);
		return menuObject.GetComponent<SkillSelectMenuDialog>();
	}


	/// ダイアログを表示
	public void Show(List<SkillData> allSkillDataList,List<SkillData> selectDataList,int _reselectPrice, Action<int> callback)
	{
		this.reselectPrice = _reselectPrice;
		// The close button is hidden, so the dialog can only end through a choice or a reselect.
		closeButton.SetActive(false);
		reselectPriceText.text = StringMasterManager.Instance.Get("UI_NUM_COUNT",reselectPrice);
		// Kept disabled during the roulette and set by affordability once it finishes.
		reselectButton.interactable = false;

		titleText.text = StringMasterManager.Instance.Get("DIALOG_SKILL_SELECT_ROULETTE_TITLE");

		// Ids start at 1, leaving 0 for the reselect path in OnReselectButtonClick.
		int nowId = 1;
        foreach (SkillData skillData in selectDataList )
		{
            GameObject conntainerObj = Instantiate(playerStatusItemContainerPrefab);
            conntainerObj.transform.SetParent(containerParentObj.transform,false);
			MenuItemContainer container = conntainerObj.GetComponent<MenuItemContainer>();
			container.id = nowId;
			container.buttonTitleText.text = StringMasterManager.Instance.Get("UI_STATUS_GET_SKILL");
			container.coinImageObj.SetActive(false);
			container.priceText.gameObject.SetActive(false);
			container.lvText.gameObject.SetActive(false);
			container.upNumText.gameObject.SetActive(false);
			container.priceContainer.SetActive(false);
			container.mainButtonClickAction = ((selectMenuItemContainer)=>{OnButtonClick(selectMenuItemContainer.id);});
			// Purchase buttons stay hidden during the roulette and appear at the reveal.
			container.purchaseButton.gameObject.SetActive(false);

			containerList.Add(container);
			nowId++;
		}
		
		Show(callback);
		StartCoroutine(ExecRouletteAnimation(allSkillDataList, ()=>{
			AudioManager.Instance.PlaySe("skill_decide", 1.0f);
			for(int i = 0 ; i < containerList.Count ; i++)
			{
				// Pairs containers and offered skills by index, so containerList must hold exactly
				// the containers built from selectDataList.
				SetContainerData(containerList[i],selectDataList[i]);
				containerList[i].purchaseButton.gameObject.SetActive(true);
				// Each button grows from zero to full size over 0.4 s with an OutBack overshoot.
				containerList[i].purchaseButton.transform.localScale = new Vector2(0, 0);
				containerList[i].purchaseButton.transform.DOScale(1, 0.4f).SetEase(Ease.OutBack);
				GameObject effect = Instantiate(effectPrefab);
				effect.transform.SetParent(containerList[i].iconImage.transform , false);
			}
			titleText.text = StringMasterManager.Instance.Get("DIALOG_SKILL_SELECT_TITLE");
			reselectButton.interactable = GameMoney.IsHave(reselectPrice, GameMoney.TYPE.IAP_ITEM);
		}));
	}

	/// アニメーション処理
	private IEnumerator ExecRouletteAnimation(List<SkillData> allSkillDataList ,Action callback)
	{
		// One WaitForSeconds is reused for every tick, so the spin lasts 30 × 0.05 = 1.5 s of
		// scaled time.
		WaitForSeconds wait = new WaitForSeconds(0.05f);
		int maxCount = 30;
		for(int nowExecCount = 0 ; nowExecCount < maxCount ; nowExecCount++)
		{
			AudioManager.Instance.PlaySe("se_coinget_1", 1.0f);
			foreach (MenuItemContainer container in containerList)
			{
				// allSkillDataList must not be empty, because an index is drawn from it for every
				// container on every tick.
				int rand = UnityEngine.Random.Range(0 , allSkillDataList.Count );
				SetContainerData(container, allSkillDataList[rand]);
			}
			yield return wait;
		}
		callback();
	}
	
	/// データ
	private void SetContainerData(MenuItemContainer menuItemContainer,SkillData skillData)
	{
		// The description becomes the effect description, a line break, the charge-time text and a
		// trailing line break.
		menuItemContainer.titleText.text = StringMasterManager.Instance.Get(skillData.masterData.name_key);
		menuItemContainer.iconImage.sprite = Resources.Load<Sprite> ("Sprite/skill_icon/" + skillData.masterData.icon_sprite);
		menuItemContainer.descriptionText.text = skillData.effectData.description;
		menuItemContainer.descriptionText.text += "\n";
        menuItemContainer.descriptionText.text += StringMasterManager.Instance.Get("UI_SKILL_CHARGE_TIME", DispTimeString.GetTimeDispStringFromSec(skillData.masterData.charge_sec));
		menuItemContainer.descriptionText.text += "\n";
	}

	/// 初期化.
	public void SetSkillData(List<SkillData> skillDataList)
	{
		int nowId = 1;
        foreach (SkillData skillData in skillDataList )
		{
            // These containers are not added to containerList, and their purchase button and price
            // container are left as the prefab has them.
            GameObject conntainerObj = Instantiate(playerStatusItemContainerPrefab);
            conntainerObj.transform.SetParent(containerParentObj.transform,false);
            MenuItemContainer playerStatusItemContainer = conntainerObj.GetComponent<MenuItemContainer>();
			playerStatusItemContainer.titleText.text = StringMasterManager.Instance.Get(skillData.masterData.name_key);
			playerStatusItemContainer.iconImage.sprite = Resources.Load<Sprite> ("Sprite/skill_icon/" + skillData.masterData.icon_sprite);
			playerStatusItemContainer.descriptionText.text = skillData.effectData.description;
			playerStatusItemContainer.descriptionText.text += "\n";
            playerStatusItemContainer.descriptionText.text += StringMasterManager.Instance.Get("UI_SKILL_CHARGE_TIME", DispTimeString.GetTimeDispStringFromSec(skillData.masterData.charge_sec));
			playerStatusItemContainer.descriptionText.text += "\n";
			playerStatusItemContainer.id = nowId;
			playerStatusItemContainer.buttonTitleText.text = StringMasterManager.Instance.Get("UI_STATUS_GET_SKILL");
			//ここでコールバック登録
			playerStatusItemContainer.coinImageObj.SetActive(false);
			playerStatusItemContainer.priceText.gameObject.SetActive(false);
			playerStatusItemContainer.lvText.gameObject.SetActive(false);
			playerStatusItemContainer.upNumText.gameObject.SetActive(false);
			playerStatusItemContainer.mainButtonClickAction = ((selectMenuItemContainer)=>{OnButtonClick(selectMenuItemContainer.id);});
			nowId++;
		}

		closeButton.SetActive(false);
	}

	//リセレクト購入ボタン
	public void OnReselectButtonClick()
	{
		PurchaseMenuDialog purchaseMenuDialog = PurchaseMenuDialog.CreateInstance();
		// The price is charged in the IAP_ITEM currency, the same one checked when the reselect
		// button is enabled.
		purchaseMenuDialog.SetPrice(reselectPrice, GameMoney.TYPE.IAP_ITEM);
		purchaseMenuDialog.SetText(StringMasterManager.Instance.Get("UI_DIALOG_SKILL_RESELECT_TEXT") , StringMasterManager.Instance.Get("UI_BUTTON_SKILL_RESELECT_EXEC"));
		purchaseMenuDialog.Show((isExec)=>{
			if(isExec)
			{
				// Id 0 marks a reselect, distinct from the 1-based ids of the choice containers.
				OnButtonClick(0);
			}
		});
	}
}
