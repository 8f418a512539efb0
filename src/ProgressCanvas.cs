/*
 * Shows a progress bar with description and percent text, and hiding destroys it.
 */
using UnityEngine; using UnityEngine.UI;

public class ProgressCanvas : MonoBehaviour {
	
	public Text         descText;
	public Text         perText;
	public Slider       progressSlider;

	public void SetDescText(string text) {
		descText.text = text;
	}

	public void SetPer(float per) {
		progressSlider.value = per;
		// The cast truncates, so a per of 0.456 shows 45 in the localized text.
		perText.text         = StringMasterManager.Instance.Get("UI_UP_NUM_PER", ((int)(per * 100.0f)).ToString());
	}

	public void Hide() {
		Destroy(gameObject);
	}
}
