/*
 * Forwards a click through OnClick to clickCallback with this button's id, and does nothing when
 * no callback is set.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;

public class SimpleCallbackButton : MonoBehaviour
{
	//ボタン
	public Button button;
    public Text text;

    [HideInInspector]
	public int id = 0;

	//クリックのコールバックのセット
	public Action<int> clickCallback;

	//クリック処理
	public void OnClick()
	{
        if (clickCallback != null)
        {
            clickCallback(id);
        }
	}

}
