/*
 * Shows one settings entry with an icon loaded from Resources by the master's sprite name, a
 * title, and a badge hidden on Awake; a click reports the entry's ConfigMaster to the callback
 * passed to SetData.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ConfigButton : MonoBehaviour {
    public Image iconImage;
    public Text titleText;
    public Button mainButton;
    public ConfigMaster master;
    public GameObject badgeImageObj;

    public Action<ConfigMaster> buttonClickCallback;

    void Awake() {

        badgeImageObj.SetActive(false);
     }
    //----------------------------------------.
    // 設定.
    //----------------------------------------.
    public void SetData(ConfigMaster _master, Action<ConfigMaster> clickCallback) {
        master = _master;
        buttonClickCallback = clickCallback;
        iconImage.sprite = Resources.Load<Sprite>("Sprite/config/"+master.icon_sprite);
        // The lambda reads master and the callback when clicked, not when added, and does nothing
        // while the callback is null.
        mainButton.onClick.AddListener(() => {
            if (buttonClickCallback != null) {
                buttonClickCallback(master);
            }
        });
    }

    public void SetText(string text)
    {
        titleText.text = text;
    }
}
