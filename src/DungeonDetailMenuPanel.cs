/*
 * Fills a dungeon detail panel with a title, a special effect line, grow-status rows, and reward
 * rows grouped under per-stage subtitles. Each Init method instantiates prefabs under its content
 * node and records them in a private list. The matching Delete method destroys the recorded
 * objects, empties the list and shows the placeholder again. Init appends rather than replaces, so
 * call Delete before refreshing or the rows double up.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class DungeonDetailMenuPanel : MenuPanel
{
	public Text dungeonTitleText;
	public Text spEffectText;
	public GameObject growStatusContentsNode;
	public GameObject rewardContentsNode;
	public GameObject growStatusNothingObj;
	public GameObject rewardNothingObj;
	public GameObject growStatusContainerPrefab;
	public GameObject rewardContainerPrefab;
	public GameObject rewardSubtitleContainerPrefab;

	/// <summary>
	/// Tracks the rows this panel created, so the Delete methods destroy only those and nothing
	/// else under the content nodes.
	/// </summary>
	private List<DungeonGrowStatusContainer> growStatusContainerList = new List<DungeonGrowStatusContainer>();
	private List<DungeonRewardContainer> rewardContainerList = new List<DungeonRewardContainer>();
	private List<GameObject> rewardSubtitleObjList = new List<GameObject>();

	// Use this for initialization
	void Awake () {
		// Runs MenuPanel's own Awake, because Unity calls only this class's Awake and the base one
		// would otherwise be skipped.
		base.Awake();		
	}
	
	public void SetDungeonTitleText(string text) {
		this.dungeonTitleText.text = text;
	}

	public void SetSpEffectText(string text) {
		this.spEffectText.text = text;
	}
		
	// 攻防可変管理
	public void InitGrowStatusContainer(int count) {
		// A count of 0 shows the empty placeholder. A negative count takes the else branch, which
		// hides the placeholder and creates no rows.
		if (0 == count) {
			this.growStatusNothingObj.SetActive(true);
		}
		else {
			this.growStatusNothingObj.SetActive(false);

			for (int i = 0 ; i < count ; i ++) {				
				GameObject growStatusContainerObj = GameObject.Instantiate<GameObject>(this.growStatusContainerPrefab);
				// Passing false keeps the prefab's local layout values instead of preserving its
				// world position under the new parent.
				growStatusContainerObj.transform.SetParent(this.growStatusContentsNode.transform, false);

				// The rows are created empty. Callers fill them through
				// GetGrowStatusContainerList, which returns this same list and not a copy.
				this.growStatusContainerList.Add(growStatusContainerObj.GetComponent<DungeonGrowStatusContainer>());
			}
		}
	}

	public void DeleteGrowStatusContainer() {
		foreach (DungeonGrowStatusContainer container in this.growStatusContainerList) {
			GameObject.Destroy(container.gameObject);
		}
		this.growStatusContainerList.Clear();

		this.growStatusNothingObj.SetActive(true);
	}

	public List<DungeonGrowStatusContainer> GetGrowStatusContainerList() {
		return this.growStatusContainerList;
	}

	// 報酬管理
	public void InitRewardContainer(List<StageRewardMaster> stageRewardMasterList) {		
		if (1 > stageRewardMasterList.Count) {
			this.rewardNothingObj.SetActive(true);
		}
		else {
			this.rewardNothingObj.SetActive(false);

			int currentStageReward = 0;

			for (int i = 0 ; i < stageRewardMasterList.Count ; i ++) {
				StageRewardMaster stageReward = stageRewardMasterList[i];

				// Rewardのサブタイトルを作成
				if (stageReward.stage != currentStageReward) {
					GameObject subtitleRewardContainerObj = GameObject.Instantiate<GameObject>(this.rewardSubtitleContainerPrefab);
					subtitleRewardContainerObj.transform.SetParent(this.rewardContentsNode.transform, false);
					DungeonRewardSubtitleContainer subtitleContainer = subtitleRewardContainerObj.GetComponent<DungeonRewardSubtitleContainer>();
					subtitleContainer.SetText( StringMasterManager.Instance.Get("UI_ENEMY_TITLE_DEFAULT", stageReward.stage.ToString(), DungeonManager.Instance.GetEnemyName()) );
					this.rewardSubtitleObjList.Add(subtitleRewardContainerObj);

					currentStageReward = stageReward.stage;
				}

				// Rewardのコンテンツを作成
				GameObject rewardContainerObj = GameObject.Instantiate<GameObject>(this.rewardContainerPrefab);
				rewardContainerObj.transform.SetParent(this.rewardContentsNode.transform, false);

				DungeonRewardContainer container = rewardContainerObj.GetComponent<DungeonRewardContainer>();
				container.SetData(stageReward);
				this.rewardContainerList.Add(container);
			}
		}
	}

	public void DeleteRewardContainer() {
		foreach (DungeonRewardContainer container in this.rewardContainerList) {
			GameObject.Destroy(container.gameObject);
		}
		this.rewardContainerList.Clear();
		foreach (GameObject subtitleObj in this.rewardSubtitleObjList) {
			GameObject.Destroy(subtitleObj);
		}
		this.rewardSubtitleObjList.Clear();

		this.rewardNothingObj.SetActive(true);
	}

	public List<DungeonRewardContainer> GetRewardContainerList() {
		return this.rewardContainerList;
	}
}
