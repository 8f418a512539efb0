/*
 * Presents gacha results as a grid of icons that start as blank frames and are then revealed one
 * at a time. Show creates one icon per result, in order, and starts the animation coroutine, which
 * pairs resultDataList[i] with resultIconComponentList[i], so both lists must keep the same order.
 * After the last reveal the close and share buttons appear and input is unblocked. Closing runs
 * the stored callback and destroys the canvas.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Collections;
using DG.Tweening;

public class GachaResultCanvas : MonoBehaviour {
	public GridLayoutGroup gridLayoutGroup;

	public GameObject baseObj;
	public GameObject contentNodeObj;
	public GameObject buttonContainer;
	public GameObject tapCoverObj;
	public GameObject artifactIconPrefab;
	public GameObject servantIconPrefab;
	public GameObject changeEffectPrefab;
	public GameObject gachaDuplicatePanelPrefab;

	private List<GachaResultData> resultDataList = new List<GachaResultData>();

	private List<SelectButton> resultIconComponentList = new List<SelectButton>();

	private Action closeCallback;

	void Awake() {
		// Points the canvas at the main camera and hides the panel and buttons until Show starts
		// the animation.
		this.GetComponent<Canvas>().worldCamera = Camera.main;
		this.baseObj.SetActive(false);
		this.buttonContainer.SetActive(false);
	}

	public void Show(List<GachaResultData> _resultDataList, Action callback) {
		this.resultDataList = _resultDataList;

		bool is_have_servant = false;

		foreach (GachaResultData data in this.resultDataList) {
			// ガチャ結果画面生成
			GameObject iconObj = null;
			SelectButton selectButtonComponent;

			// Any contents type other than "artifact" falls through to the servant branch, so
			// unknown types are loaded as servants.
			switch (data.gachaContentsMaster.contents_type) {
			case "artifact":
				iconObj = GameObject.Instantiate<GameObject>(artifactIconPrefab);
				selectButtonComponent = iconObj.GetComponent<SelectButton>();
				ArtifactMaster artifactMaster = ArtifactMasterManager.Instance.Get(data.gachaContentsMaster.contents_id);

				// 見た目を変更する
				selectButtonComponent.HideAll();
				// At this stage the icon gets only its frame, background and rarity. Its image,
				// name and id are filled in during the reveal.
				selectButtonComponent.SetFrameImage(Resources.Load<Sprite>("Sprite/artifact_icon/" + artifactMaster.frame_sprite));
				selectButtonComponent.SetBgImage(Resources.Load<Sprite>("Sprite/artifact_icon/" + artifactMaster.bg_sprite));
				selectButtonComponent.SetRarity(artifactMaster.rarity);

				break;
			case "servant":
			default:
				iconObj = GameObject.Instantiate<GameObject>(servantIconPrefab);
				selectButtonComponent = iconObj.GetComponent<SelectButton>();	
				ServantMaster servantMaster = ServantMasterManager.Instance.Get(data.gachaContentsMaster.contents_id);

				// 見た目を変更する
				selectButtonComponent.HideAll();
				selectButtonComponent.SetFrameImage(Resources.Load<Sprite>("Sprite/servant_icon/" + servantMaster.frame_sprite));
				selectButtonComponent.SetBgImage(Resources.Load<Sprite>("Sprite/servant_icon/" + servantMaster.bg_sprite));
				selectButtonComponent.SetRarity(servantMaster.rarity);

				is_have_servant = true;
				break;
			}

			iconObj.transform.SetParent(this.contentNodeObj.transform, false);


			// Icons stay unclickable until their reveal, so no detail dialog opens for a result
			// that is still hidden.
			selectButtonComponent.SetInteractable(false);
			this.resultIconComponentList.Add(selectButtonComponent);
		}

		// Any servant among the results switches every cell to the taller 140 by 170 size. An
		// artifact-only pull uses square 150 by 150 cells.
		if (true == is_have_servant) {
			this.gridLayoutGroup.cellSize = new Vector2(140f, 170f);
		}
		else {
			this.gridLayoutGroup.cellSize = new Vector2(150f, 150f);
		}

		this.closeCallback = callback;

		StartCoroutine(ExecAnimaiton());
	}

	// 演出
	private IEnumerator ExecAnimaiton() {
		this.baseObj.SetActive(true);
		this.tapCoverObj.SetActive(true);

		RectTransform baseObjRectTransform = this.baseObj.GetComponent<RectTransform>();
		baseObjRectTransform.localScale = new Vector3(0f, 0f, 1f);
		// The panel grows from zero to full scale over 0.5 seconds, and OutBack overshoots
		// slightly before settling.
		baseObjRectTransform.DOScale(1f, 0.5f).SetEase(Ease.OutBack);

		// The first reveal comes 1.3 seconds after the panel starts growing and each later one 0.8
		// seconds apart. Ten results therefore bring up the buttons at 1.3 + 0.8 × 10 = 9.3
		// seconds.
		yield return new WaitForSeconds(1.3f);

		int i = 0;
		while (i < this.resultDataList.Count) {
			GachaResultData resultData = this.resultDataList[i];
			SelectButton resultIconComponet = this.resultIconComponentList[i];

			GameObject effectObj = GameObject.Instantiate<GameObject>(this.changeEffectPrefab);
			effectObj.transform.SetParent(resultIconComponet.gameObject.transform, false);

			switch (resultData.gachaContentsMaster.contents_type) {
			case "artifact":
				ArtifactMaster artifactMaster = ArtifactMasterManager.Instance.Get(resultData.gachaContentsMaster.contents_id);
				resultIconComponet.SetId(artifactMaster.artifact_id, false);
				resultIconComponet.SetImage(Resources.Load<Sprite>("Sprite/artifact_icon/" + artifactMaster.icon_sprite));
				resultIconComponet.SetText(StringMasterManager.Instance.Get(artifactMaster.name_key));
				resultIconComponet.SetInteractable(true);

				// クリックコールバック設定
				resultIconComponet.clickCallback = (GameObject buttonObj) => {
					ArtifactManager.Instance.ShowDetailDialogLookOnlyMode(buttonObj.GetComponent<ArtifactSelectButton>().id);
				};
				break;
			case "servant":
			default:
				ServantMaster servantMaster = ServantMasterManager.Instance.Get(resultData.gachaContentsMaster.contents_id);
				resultIconComponet.SetId(servantMaster.servant_id, false);
				resultIconComponet.SetImage(Resources.Load<Sprite>("Sprite/servant_icon/" + servantMaster.icon_sprite));
				resultIconComponet.SetText(StringMasterManager.Instance.Get(servantMaster.name_key));
				resultIconComponet.SetInteractable(true);

				// クリックコールバック設定
				resultIconComponet.clickCallback = (GameObject buttonObj) => {
					ServantManager.Instance.ShowDetailDialogLookOnlyMode(buttonObj.GetComponent<ServantSelectButton>().id);
				};
				break;
			}

			// 重複枚数配布パネル表示
			if (resultData.isChangeDuplicateReward) {
				GameObject duplicatePanel = GameObject.Instantiate<GameObject>(this.gachaDuplicatePanelPrefab);
				duplicatePanel.GetComponent<GachaDuplicatePanel>().SetCountNum(resultData.duplicateRewardNum);
				duplicatePanel.transform.SetParent(resultIconComponet.gameObject.transform, false);
				// A result converted into a duplicate reward shows its count overlay and is made
				// unclickable again, so no detail dialog opens for it.
				resultIconComponet.SetInteractable(false);
			}

			yield return new WaitForSeconds(0.8f);


			i ++;
		}

		this.buttonContainer.SetActive(true);
		RectTransform buttonRectTransform = this.buttonContainer.GetComponent<RectTransform>();
		buttonRectTransform.localScale = new Vector3(0f, 1f, 1f);
		buttonRectTransform.DOScale(1f, 0.4f).SetEase(Ease.OutBack);

		// Removing the tap cover only after the buttons appear keeps input blocked until every
		// result is revealed.
		this.tapCoverObj.SetActive(false);

		GameMoney.SetIsSendGodBallChangedToObserver(true);
	}

	public void OnButtonClick(string buttonName) {
		switch (buttonName) {
		case "close":
			// The close callback runs before the canvas destroys itself. A button name that
			// matches neither case does nothing.
			if (null != this.closeCallback) {
				this.closeCallback();
			}
			GameObject.Destroy(this.gameObject);
			break;
		case "share":
			string message = StringMasterManager.Instance.Get("SHARE_TEXT_GACHA");
			string url = "https://goo.gl/tca3QT";
			// Shares a full-screen capture with the localized text and the fixed link, then logs
			// the share to analytics.
			ShareManager.ShareFullCapture(message, url, ShareManager.SHARE_TYPE.ALL, null);

			AnalyticsManager.Instance.SendEvent("ExecShare", "type", "gacha", "id", string.Empty, AnalyticsManager.SEND_TYPE.GOOGLE);
			break;
		}
	}
}
