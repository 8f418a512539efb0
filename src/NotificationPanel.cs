/*
 * Shows a short-lived notification banner that slides in, waits, slides out, runs an optional
 * callback and destroys itself. The static helpers create the panel from a prefab and set its
 * text. The instance methods run the DOTween sequence for the two slide styles.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class NotificationPanel : MonoBehaviour
{


    public Text titleText;
    public Text bodyText;

    public RectTransform baseRectTransform;

    public static void Show(string title, string body, Action callback = null)
    {

        GameObject baseObj = (GameObject)Resources.Load("Prefab/ui/NotificationPanel");
        GameObject obj = GameObject.Instantiate<GameObject>(baseObj);
        NotificationPanel panel = obj.GetComponent<NotificationPanel>();
        panel.SetText(title, body);
        panel.Show(callback);
        
    }

    /// <summary>
    /// Slides in from the right and back out to the right.
    /// </summary>
    public static void ShowRight(string title, string body, Action callback = null) //右からIN
    {

        GameObject baseObj = (GameObject)Resources.Load("Prefab/ui/NotificationPanel");
        GameObject obj = GameObject.Instantiate<GameObject>(baseObj);
        NotificationPanel panel = obj.GetComponent<NotificationPanel>();
        panel.SetText(title, body);
        panel.ShowRight(callback);

    }

    /// <summary>
    /// Slides to the centre, then leaves to the left.
    /// </summary>
    public static void ShowCenter(string title, string body, Action callback = null) //中央から消える
    {

        GameObject baseObj = (GameObject)Resources.Load("Prefab/ui/NotificationPanel");
        GameObject obj = GameObject.Instantiate<GameObject>(baseObj);
        NotificationPanel panel = obj.GetComponent<NotificationPanel>();
        panel.SetText(title, body);
        panel.ShowCenter(callback);

    }

    void Awake()
    {
        GetComponent<Canvas>().worldCamera = Camera.main;
    }

    public void SetText(string title, string body)
    {
        titleText.text = title;
        bodyText.text = body;
    }

    /// <summary>
    /// The default style is ShowRight.
    /// </summary>
    public void Show(Action callback = null)
    {
        ShowRight(callback);
    }

    public void ShowRight(Action callback = null)
    {
        // The banner moves to x 171 in 0.5 s, holds for 1.5 s, then moves to x 476 in 0.5 s, about
        // 2.5 s in all.
        baseRectTransform.DOLocalMoveX(171f, 0.5f).SetEase(Ease.OutBack).OnComplete(
            () =>
            {
                baseRectTransform.DOLocalMoveX(476f, 0.5f).SetDelay(1.5f).SetEase(Ease.InBack).OnComplete(
                    () =>
                    {
                        // The callback runs before the panel is destroyed.
                        if (callback != null)
                        {
                            callback();
                        }
                        Destroy(gameObject);
                    }
                );
            });

    }

    public void ShowCenter(Action callback = null)
    {
        // The banner moves to x 0 in 0.5 s, holds for 2 s, then moves to x -476 in 0.5 s, about 3
        // s in all.
        baseRectTransform.DOLocalMoveX(0f, 0.5f).SetEase(Ease.OutBack).OnComplete(
            () =>
            {
                baseRectTransform.DOLocalMoveX(-476f, 0.5f).SetDelay(2f).SetEase(Ease.InBack).OnComplete(
                    () =>
                    {
                        if (callback != null)
                        {
                            callback();
                        }
                        Destroy(gameObject);
                    }
                );
            });

    }
}
