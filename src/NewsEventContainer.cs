/*
 * Fills one news entry about an event starting or ending, with its title, description and date
 * range, and forwards taps to a callback.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class NewsEventContainer : MonoBehaviour
{
    public Text titleText;
    public Text dateText;
    public Text eventTitleText;
    public Text eventDescText;
    public GameObject endImageObj;
    private Action buttonClickCallback;

    public void SetData(EventMaster master, NewsManager.NEWS_TYPE newsType, Action callback)
    {
        // Any type other than START is shown as an end notice, with the end image visible.
        if (newsType == NewsManager.NEWS_TYPE.START)
        {
            titleText.text = StringMasterManager.Instance.Get("UI_NEWS_EVENT_START");
            endImageObj.SetActive(false);
        }
        else //END
        {
            titleText.text = StringMasterManager.Instance.Get("UI_NEWS_EVENT_END");
            endImageObj.SetActive(true);
        }
        
        // The title and description are looked up in the string table by the master's keys.
        eventTitleText.text = StringMasterManager.Instance.Get(master.title_key);
        eventDescText.text = StringMasterManager.Instance.Get(master.desc_key);
        dateText.text = DispTimeString.GetDateStringFromToString(master.date_from, master.date_to);

        buttonClickCallback = callback;
    }

    public void OnButtonClick()
    {
        // The callback is optional; a tap without one does nothing.
        if (buttonClickCallback != null)
        {
            buttonClickCallback();
        }
    }


}
