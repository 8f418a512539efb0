/*
 * Holds the title and body Text of one play-data row.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayDataMenuItemContainer : MonoBehaviour
{
    public Text titleText;
    public Text bodyText;
}
