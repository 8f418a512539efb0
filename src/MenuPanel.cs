/*
 * Base for a full-screen menu panel that starts hidden. It shows with a quick scale-up at the
 * centre and hides by moving off to the side and deactivating.
 */
using UnityEngine;
using DG.Tweening;
using uTools;

public class MenuPanel : MonoBehaviour
{
    public GameObject contentNodeObj;

    [HideInInspector]
    public bool isInitialized = false;
    [HideInInspector]
    public bool isShowing = false;

    private uTweenScale utScale;
    private RectTransform rectTransform;

    private Vector3 centerPos = new Vector3(0, 0, 0);
    private Vector3 outPos = new Vector3(640, 0, 0);

    /// <summary>
    /// Subclasses that override this must call the base method, or the tween and the initial hide
    /// are skipped.
    /// </summary>
    protected virtual void Awake()
    {

        rectTransform = GetComponent<RectTransform>();

        utScale = gameObject.AddComponent<uTools.uTweenScale>();
        // Every panel starts inactive at the off-screen position.
        Hide();

    }

    public void Show()
    {
        gameObject.SetActive(true);

        rectTransform.localPosition = centerPos;
        // Resets the tween so it replays from 0.9 to full scale each time the panel opens, over
        // 0.2 seconds with a slight overshoot.
        utScale.Reset();
        utScale.from = new Vector3(0.9f, 0.9f, 0.9f);
        utScale.to = new Vector3(1f, 1f, 1f);
        utScale.easeType = EaseType.easeOutBack;
        utScale.duration = 0.2f;
        utScale.loopStyle = LoopStyle.Once;
        utScale.Play();

        isShowing = true;
    }

    public void Hide()
    {
        rectTransform.localPosition = outPos;

        isShowing = false;
        gameObject.SetActive(false);
    }


}
