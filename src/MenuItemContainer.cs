/*
 * Holds the UI parts of one purchasable menu row, plus its id, type, level and price. A tap passes
 * the whole row to a caller-supplied action.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System.Numerics;

public class MenuItemContainer : MonoBehaviour
{
    public Image baseImage;
    public Image iconImage;
    public Text titleText;
    public Text descriptionText;
    public Text lvText;
    public Button purchaseButton;
    public Text buttonTitleText;
    public Text upNumText;
    public Text priceText;
    public GameObject newObj;
    public GameObject coinImageObj;
    public GameObject priceContainer;


    /// <summary>
    /// These fields are hidden in the Inspector and set from code by whoever fills the row.
    /// </summary>
    [HideInInspector]
    public int id;
    [HideInInspector]
    public string type;
    [HideInInspector]
    public int lv;
    [HideInInspector]
    public System.Action<MenuItemContainer> mainButtonClickAction;
    [HideInInspector]
    public BigInteger price;


    void Awake()
    {
        // The "new" badge starts hidden; code must turn it on.
        newObj.SetActive(false);
    }

    public void OnMainButtonClick()
    {
        // mainButtonClickAction must be set before the button can be tapped.
        mainButtonClickAction(this);
    }

}
