/*
 * Rebroadcasts a stage UI button click as an OnStageUIButtonClick notification, passing the button
 * name under the BUTTON_NAME key.
 */
using UnityEngine;
using System.Collections;

public class StageButtonListener : MonoBehaviour
{
    public void OnButtonClick(string buttonName)
    {
        // Clicks are dropped without notifying while STAGE_UI_TAP is disabled.
        if (!StageStateManager.Instance.IsEnable(StageStateManager.TYPE.STAGE_UI_TAP))
        {
            return;
        }

        Hashtable table = new Hashtable();
        table.Add("BUTTON_NAME", buttonName);
        NotificationManager.Instance.Notify("OnStageUIButtonClick", table);
    }
}
