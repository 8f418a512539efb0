/*
 * A Unity text prompt that shows a description and an input field, then hands the typed text (or
 * an empty string on cancel) to a registered callback and destroys itself. Typed line breaks are
 * stripped, and the field is turned off and on over the next frames.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class InputCanvas : MonoBehaviour
{
    public Text descText;
    public InputField inputField;
    /// <summary>
    /// If never set, OnButtonClick still destroys the prompt without reporting any text.
    /// </summary>
    private System.Action<string> enterCallback;

    public void SetDescText( string text )
    {
        descText.text = text;
    }

    public void SetEnterCallback( System.Action<string> callback )
    {
        enterCallback = callback;
    }

    public void OnTextChange()
    {
        if (inputField.text.Contains("\r") || inputField.text.Contains("\n") )  // 입력 박스에 텍스트에 엔터가 있으면!!
        {
            inputField.text = inputField.text.Replace("\r", string.Empty).Replace("\n", string.Empty);    // 엔터키가 붙으면 다 지워준다!!
            
            StartCoroutine(DeselectInputField());

        }
    }

    public void OnButtonClick( string buttonName )
    {
       string text = inputField.text;
        
       if(buttonName == "cancel")
       {
            // On cancel the callback gets the same empty string as a confirmed blank entry.
            text = string.Empty;
       }
       
       if(enterCallback != null)
            enterCallback(text);

       // This runs after the callback, so the callback can still read this object.
       Destroy(gameObject);
   
    }

    IEnumerator DeselectInputField()
    {
        // 1프레임 쉬고 입력 필드 오브젝트를 Disable/Enable 해준다!!
        yield return null;
        inputField.gameObject.SetActive(false);
        yield return null;
        inputField.gameObject.SetActive(true);
    }
}
