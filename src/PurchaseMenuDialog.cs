/*
 * Confirmation dialog for spending money. Callers set the price and texts, then call Show with a
 * bool callback that is true only when button index 1, the purchase button, closed it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Numerics;

public class PurchaseMenuDialog : MenuDialog {
	public Text buttonTitleText;

	public Text priceText;

	public Image priceImage;

	public Button purchaseButton;

	public static PurchaseMenuDialog CreateInstance()
	{
		GameObject prefab = Resources.Load( "Prefab/ui/" + "PurchaseMenuDialog" ) as GameObject;
		GameObject go = Instantiate(prefab);
		
		PurchaseMenuDialog dialog = go.GetComponent<PurchaseMenuDialog>();
		
		return dialog;
	}

	public void SetPrice( int price, GameMoney.TYPE priceType )
	{
		priceText.text = NumStringConverter.NumConvertToDispString(price);

		priceImage.sprite = CommonSpriteLoader.Load( priceType, CommonSpriteLoader.SIZE_TYPE.SMALL );

		// The button is disabled when the player holds less than price of priceType.
		purchaseButton.interactable = GameMoney.IsHave( price, priceType );


		purchaseButton.onClick.AddListener(
			() => {
				OnButtonClick( 1 );
			}
		);
	}

	public void SetText( string body, string buttonTitle )
	{
		bodyText.text = body;

		buttonTitleText.text = buttonTitle;
	}

	public void Show(  System.Action<bool> callback )
	{
		base.Show( (int buttonIndex)=>
		{
			// Index 1 is what the purchase button wired in SetPrice sends; any other index reports
			// false.
			bool isPurchase = ( buttonIndex == 1 );
			callback( isPurchase );
		} );
	}

}
