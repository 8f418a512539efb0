/*
 * Fills one row of the present list from a PresentData and reports a click on its claim button to
 * the owner through buttonClickCallback, passing along the stored data.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// プレゼントメニューの一項目の制御用
/// </summary>
public class PresentMenuContainer : MonoBehaviour {

	public Text titleText;

	public Text limitText;

	public Image rewardImage;

	public Text rewardText;

	public GameObject rewardGetButtonObj;

	private PresentData presentData;

	[HideInInspector]
	public System.Action<PresentData> buttonClickCallback;

	public void SetData( PresentData _presentData )
	{
		presentData = _presentData;

		titleText.text = presentData.text;
		limitText.text = StringMasterManager.Instance.Get("UI_PRESENT_LIMIT_DATE", presentData.limit_date.ToString());
		
		// The listener reads presentData at click time, so it sends the data that SetData stored
		// last.
		rewardGetButtonObj.GetComponent<Button>().onClick.AddListener(
			() =>
			{
				OnRewardGetButtonClick();
			}
		);

		string rewardDispText = CommonRewardManager.Instance.GetRewardDispText(presentData.present_type, presentData.present_type_arg, presentData.present_count);
		Sprite rewardSprite = CommonRewardManager.Instance.GetRewardSprite(presentData.present_type, presentData.present_type_arg, presentData.present_count);

		this.rewardText.text = rewardDispText;

		// When there is no sprite for the reward, the image is hidden and only the text shows.
		if( null != rewardSprite )
		{
			this.rewardImage.sprite = rewardSprite;
		}
		else
		{
			this.rewardImage.gameObject.SetActive(false);
		}
	}

	private void OnRewardGetButtonClick()
	{
		// A click with no callback assigned does nothing.
		if( null != buttonClickCallback )
		{
			buttonClickCallback( presentData );
		}
	}

}
