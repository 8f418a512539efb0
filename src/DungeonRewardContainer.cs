/*
 * Shows one stage reward whose display text and sprite come from CommonRewardManager, with a
 * separate marker that can flag it as done.
 */
using UnityEngine;
using UnityEngine.UI;

public class DungeonRewardContainer : MonoBehaviour {

	public Image rewardImage;
	public Text titleText;
	public Text descText;

	public GameObject doneImageObj;

	public void SetData(StageRewardMaster master) {
		string rewardText = CommonRewardManager.Instance.GetRewardDispText(master.reward_type, master.reward_type_arg, master.reward_count);
		Sprite sprite = CommonRewardManager.Instance.GetRewardSprite(master.reward_type, master.reward_type_arg, master.reward_count);

		this.titleText.text = rewardText;
		// With no sprite for the reward, the whole image object is hidden rather than left showing
		// the prefab's default sprite.
		if (null != sprite) {
			this.rewardImage.sprite = sprite;
		}
		else {
			this.rewardImage.gameObject.SetActive(false);
		}
	}

	public void SetDoneStatus(bool isDone) {
		this.doneImageObj.SetActive(isDone);
	}
}
