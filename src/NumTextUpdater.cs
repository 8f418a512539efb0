/*
 * Animates a UI Text from its current big-integer value to a target over a set duration, with
 * optional text before and after the number. UpdateNum records the start and target values and
 * resets the timer, and Update then advances the timer each frame until it reaches the duration.
 * SetNum writes a value at once, and a later UpdateNum starts from the value last stored.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Numerics;

public class NumTextUpdater : MonoBehaviour
{
	protected float timer = 0f;
	BigInteger from = 0;
	BigInteger to = 0;
	BigInteger value = 0;
	protected float duration = 1.0f;
	protected bool isEnd = true;
	
	protected Text text;
	public string headTextKey = string.Empty;
	protected string headText = string.Empty;
	public string afterTextKey = string.Empty;
	protected string afterText = string.Empty;

	void Awake ()
	{
		text = GetComponent<Text> ();
		if (headTextKey != string.Empty) headText = StringMasterManager.Instance.Get (headTextKey);
		if (afterTextKey != string.Empty) afterText = StringMasterManager.Instance.Get (afterTextKey);
	}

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
			// Progress is cut to whole percent before scaling, so the value moves in steps of
			// 1/100 of the range; e.g. from 0 to 1000 at timer 0.337 of 1.0 gives 33 percent, so
			// the value is 330.
			BigInteger diff = (to - from) * new BigInteger ((int)((timer / duration) * 100)) / 100;
			value = from + diff;
		}
		text.text = headText + NumStringConverter.NumConvertToDispString (value) + afterText;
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
	public void UpdateNum (BigInteger num, float duration)
	{
		// Starting from the stored value lets a new animation carry on from wherever an earlier
		// one had reached.
		from = this.value;
		to = num;
		this.duration = duration;
		timer = 0;
		isEnd = false;
	}

	// 数値をすぐに表示
	public void SetNum (BigInteger num)
	{
		value = num;
		text.text = headText + NumStringConverter.NumConvertToDispString (value) + afterText;
	}
}
