/*
 * Holds the choice buttons of a story branch: StoryManager fills captions and jump labels through
 * its select tags, and a click passes the label at the button's index to StoryManager.JumpToLabel
 * and destroys the panel.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class StorySelectPanel : MonoBehaviour
{
    public List<Button> buttonList = new List<Button> ();
    private List<Text> buttonTextList = new List<Text>();
    private List<string> jumpLabelList = new List<string>();

    public void ClearButtonTitle()
    {
        foreach ( var button in buttonList ) button.GetComponentInChildren<Text>().text = string.Empty;
    }

    /// <summary>
    /// Captions beyond the button count are dropped, and buttons without a caption keep the empty
    /// text set by ClearButtonTitle.
    /// </summary>
    public void SetButtonTitleList(List<string> titlelist)
    {
        foreach ( var button in buttonList ) 
        {
            buttonTextList.Add( button.GetComponentInChildren<Text>() );
            AddButtonEvent( button );
        }

        for( int i = 0; i < titlelist.Count; i++ )
        {
            if( buttonTextList.Count > i ) buttonTextList[i].text = titlelist[i];
        }
    }

    public void SetJumpLabelList( List<string> list )
    {
        jumpLabelList = list;
    }

    private void AddButtonEvent( Button button )
    {
        button.onClick.AddListener( () =>
        {
            OnButtonClick( button );
        } );
    }

    private void OnButtonClick( Button button )
    {
        Debug.Log( button.name );

        var buttonIndex = 0;
        // The clicked button's position selects its jump label; with fewer labels than buttons the
        // label is an empty string.
        for( int i = 0; i < buttonList.Count; i++ ) if( buttonList[i] == button ) { buttonIndex = i; break; }

        var jumpLabel = string.Empty;
        if( jumpLabelList.Count > buttonIndex ) jumpLabel = jumpLabelList[buttonIndex];

        GameObject.FindObjectOfType<StoryManager>().JumpToLabel( jumpLabel );

        Destroy(this.gameObject);
    }
}
