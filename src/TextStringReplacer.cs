/*
 * At Start, sets the sibling Text's string from the string table when a key is given, loads a font
 * by language and fontId from Resources, then destroys this component so the work runs only once.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextStringReplacer : MonoBehaviour
{
	public string stringKey;
	public string[] replaceArgs;
	public int fontId = 1;

	void Start ()
	{
		var text = gameObject.GetComponent<Text>();
		if(text != null)
		{
			if(stringKey != string.Empty && stringKey != null)
				text.text = StringMasterManager.Instance.Get(stringKey, replaceArgs);

			var font = Resources.Load<Font>("Font/" + StringMasterManager.Instance.GetLangName() + "/" + fontId.ToString ());
			if (font != null)
				text.font = font;
		}
        Destroy(this);
	}
}
