/*
 * Builds modal dialogs from a prefab with a title, a body and a row of numbered buttons, and
 * reports which button was pressed through a callback. Callers create an instance, fill it with a
 * SetData variant, then call Show. While a dialog is open, stage UI, stage object and global menu
 * taps are disabled under a flag name unique to that dialog. Hide destroys the dialog and clears
 * those flags.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class MenuDialog : MonoBehaviour
{
    private const string STAGE_STATE_FLAG_NAME = "MENU_DIALOG";

    /// <summary>
    /// Counts dialogs created so far. It sets each new dialog's sorting order and flag name.
    /// </summary>
    private static int dialogCount;

    public Text titleText;
    public Text bodyText;
    public GameObject buttonPrefab;
    public GameObject buttonParentObj;
    public GameObject closeButton;
    public GameObject titleBaseImageObj;
    public bool isAutoHide = true;
    public uTools.uTweenScale utScale;
   

    private Action<int> buttonClickCallback;
    private string stageStateFlagNameLocal = string.Empty;

    public static MenuDialog CreateInstance()
    {
        GameObject menuDialogBase = (GameObject)Resources.Load("Prefab/ui/MenuDialog");

        GameObject obj = GameObject.Instantiate<GameObject>(menuDialogBase);
        return obj.GetComponent<MenuDialog>();
    }

    static public void SimpleShow(string title, string body)
    {
        MenuDialog dialog = MenuDialog.CreateInstance();
        dialog.SetData(title, body);
        dialog.Show();
    }

    static public void SimpleShow(string body)
    {
        MenuDialog dialog = MenuDialog.CreateInstance();
        dialog.SetData(body);
        dialog.Show();
    }

    void Awake()
    {
        GetComponent<Canvas>().worldCamera = Camera.main;
        dialogCount++;
        // Each later dialog gets a higher sorting order, so it draws above those already open.
        GetComponent<Canvas>().sortingOrder = 100 + dialogCount;
        // A per-dialog flag name, e.g. "MENU_DIALOG3", lets each dialog clear its own disable
        // flags without lifting those of another open dialog.
        stageStateFlagNameLocal = STAGE_STATE_FLAG_NAME + dialogCount;
    }

    public void SetData(string title, string body, List<string> buttonTitleList, bool isCanClose = false)
    {
        if (titleText != null)
        {
            titleText.text = title;
        }

        // Only an exactly empty title hides the title background.
        if (title == string.Empty && titleBaseImageObj != null)
        {
            titleBaseImageObj.SetActive(false);
        }

        if (bodyText != null)
        {
            bodyText.text = body;
        }

        // Buttons are numbered from 1 in list order, and that number is stored as the button's
        // name. The click handler parses it back, so the callback receives 1 for the first button,
        // 2 for the second, and so on.
        int i = 1;
        foreach (string buttonTitle in buttonTitleList)
        {
            GameObject button = GameObject.Instantiate<GameObject>(buttonPrefab);
            button.transform.SetParent(buttonParentObj.transform, false);

            button.GetComponentInChildren<Text>().text = buttonTitle;
            button.name = i.ToString();
            button.GetComponent<Button>().onClick.AddListener(() => OnButtonClick(int.Parse(button.name)));
            i++;
        }

        closeButton.SetActive(isCanClose);
    }

    
    //デフォルト表示。OKボタン1つ。
    public void SetData(string title, string body)
    {
        List<string> buttonTextList = new List<string>();
        buttonTextList.Add(StringMasterManager.Instance.Get("UI_BUTTON_OK"));

        SetData(title, body, buttonTextList);
    }

    public void SetData(string body)
    {
        SetData(string.Empty, body);
    }

    //キャンセル・OKボタンのダイアログ
    public void SetDataOkCancelDialog(string title, string body)
    {
        List<string> buttonTextList = new List<string>();
        // Cancel is button 1 and OK is button 2 in the callback.
        buttonTextList.Add(StringMasterManager.Instance.Get("UI_BUTTON_CANCEL"));
        buttonTextList.Add(StringMasterManager.Instance.Get("UI_BUTTON_OK"));

        SetData(title, body, buttonTextList);
    }

    //指定した文字の単独ボタンのダイアログ
    public void SetDataSingleButtonDialog(string title, string body, string singleButtonText)
    {
        List<string> buttonTextList = new List<string>();
        buttonTextList.Add(singleButtonText);

        SetData(title, body, buttonTextList);
    }


    public void Show(Action<int> callback = null)
    {
        utScale.Play(uTools.PlayDirection.Forward);
        buttonClickCallback = callback;

        StopStageState(stageStateFlagNameLocal);

    }

    /// <summary>
    /// A call without an argument reports 0, a number no list button uses. With isAutoHide the
    /// dialog closes after the callback runs.
    /// </summary>
    public void OnButtonClick(int buttonNo = 0)
    {
        if (buttonClickCallback != null)
        {
            buttonClickCallback(buttonNo);
        }
        if (isAutoHide)
        {
            Hide();
        }
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so the flags are still cleared here.
    /// </summary>
    public void Hide()
    {
        Destroy(gameObject);
        ResumeStageState(stageStateFlagNameLocal);
    }

    private void StopStageState(string flagName)
    {
        Debug.Log(flagName);
        StageStateManager.Instance.SetDisableFlag(StageStateManager.TYPE.STAGE_UI_TAP, flagName);
        StageStateManager.Instance.SetDisableFlag(StageStateManager.TYPE.STAGE_OBJ_TAP, flagName);
        StageStateManager.Instance.SetDisableFlag(StageStateManager.TYPE.GLOBAL_MENU_TAP, flagName);
    }

    private void ResumeStageState(string flagName)
    {
        Debug.Log(flagName);
        StageStateManager.Instance.ClearDisableFlag(StageStateManager.TYPE.STAGE_OBJ_TAP, flagName);
        StageStateManager.Instance.ClearDisableFlag(StageStateManager.TYPE.STAGE_UI_TAP, flagName);
        StageStateManager.Instance.ClearDisableFlag(StageStateManager.TYPE.GLOBAL_MENU_TAP, flagName);
    }

}
