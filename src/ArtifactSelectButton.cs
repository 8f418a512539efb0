/*
 * Select button for an artifact frame that can show a locked state naming the stage that opens it.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// アーティファクト選択ボタン
/// </summary>
public class ArtifactSelectButton : SelectButton
{
    [SerializeField] public Text openStageText;

    public void SetNormalState()
    {
        openStageText.gameObject.SetActive(false);
    }

    /// <summary>
    /// Clears the slot, shows the localized opening-stage text for the given stage and disables
    /// interaction; SetNormalState only hides that text again.
    /// </summary>
    public void SetNotOpenState( int stage )
    {
        SetEmpty();
        openStageText.text = StringMasterManager.Instance.Get( "UI_ARTIFACT_FRAME_OPEN_STAGE", stage );
        openStageText.gameObject.SetActive(true);
        SetInteractable( false );
    }
}
