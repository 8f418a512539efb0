/*
 * Fills one news entry about a gacha starting or ending with its banner image and date range, and
 * forwards taps to a callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class NewsGachaContainer : MonoBehaviour
{
    public Text titleText;
    public Text dateText;
    public Image image;
    public GameObject endImageObj;

    private Action buttonClickCallback;

    public void SetData(GachaMaster master, NewsManager.NEWS_TYPE newsType, Action callback)
    {
        if (newsType == NewsManager.NEWS_TYPE.START)
        {
            titleText.text = StringMasterManager.Instance.Get("UI_NEWS_GACHA_START");
            endImageObj.SetActive(false);
        }
        else
        {
            titleText.text = StringMasterManager.Instance.Get("UI_NEWS_GACHA_END");
            endImageObj.SetActive(true);
        }
        
        // The banner is loaded by name from Resources under "Sprite/gacha_image/". A missing file
        // leaves the sprite null.
        image.sprite = Resources.Load<Sprite>("Sprite/gacha_image/" + master.image);
        dateText.text = DispTimeString.GetDateStringFromToString(master.date_from, master.date_to);

        buttonClickCallback = callback;
    }

    public void OnButtonClick()
    {
        if (buttonClickCallback != null)
        {
            buttonClickCallback();
        }
    }

}
