/*
 * Float form of the number animation. It declares its own float value fields and same-named
 * methods over the base ones. It interpolates without rounding to percent and prints the value
 * with ToString.
 */
using UnityEngine;
using UnityEngine.UI;

public class NumTextUpdaterFloat : NumTextUpdater
{
	float from = 0f;
	float to = 0f;
	float value = 0f;

	void Update ()
	{
		if (isEnd)
			return;

		timer += Time.deltaTime;
		if (timer >= duration) {
			timer = duration;	
			value = to;
			isEnd = true;
		} else {
			// e.g. from 0 to 10 with timer 0.25 of duration 1.0 gives 2.5.
			float diff = (to - from) * (timer / duration);
			value = from + diff;
		}
		text.text = headText + value.ToString() + afterText;
	}

	// テキスト設定
	public void SetHeadText (string text)
	{
		this.headText = text;
	}

	public void SetAfterText (string text)
	{
		this.afterText = text;
	}

	// 数値を徐々に表示
	public void UpdateNum (float num, float duration)
	{
		from = this.value;
		to = num;
		this.duration = duration;
		timer = 0;
		isEnd = false;
	}

	// 数値をすぐに表示
	public void SetNum (float num)
	{
		value = num;
		text.text = headText + value.ToString() + afterText;
	}
}
