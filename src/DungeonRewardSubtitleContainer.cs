/*
 * Sets the single text label of a reward stage subtitle.
 */
using UnityEngine;
using UnityEngine.UI;

public class DungeonRewardSubtitleContainer : MonoBehaviour {
	public Text titleText;


	public void SetText(string text) {
		this.titleText.text = text;
	}
}
