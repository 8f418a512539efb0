/*
 * Material entry for a purchase screen. It shows the amount gained and the cost with its money
 * icon, and it forwards a click to a callback stored with the data. OnClick does nothing until
 * SetMaterialPurchaseCostData has run.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// マテリアルを購入する際に消費するゲームマネー欄を表示するコンテナ 
/// </summary>
public class ResourceContainerCost : ResourceContainer {

	public Text costText;

	public Image costImage;

	private System.Action clickCallback;

	/// <summary>
	/// Hides the base factory so that the ResourceContainerCost prefab is loaded instead.
	/// </summary>
	public static new ResourceContainerCost CreateInstance()
	{
		string prefabName = "ResourceContainerCost";
		
		GameObject prefab = Resources.Load( "Prefab/ui/" + prefabName ) as GameObject;
		GameObject go = Instantiate(prefab);
		
		ResourceContainerCost container = go.GetComponent<ResourceContainerCost>();

		return container;
	}

	/// <summary>
	/// booster 購入時使用足りないゲームマネーの情報を表示するために
	/// </summary>
	public void SetMaterialPurchaseCostData( MaterialMaster master, int getNum, int cost, GameMoney.TYPE costType, System.Action _clickCallback )
	{
		Sprite sprite = Resources.Load<Sprite>( "Sprite/material_icon/" + master.icon_sprite );

		SedImage( sprite );

		// The amount goes through the UI_NUM_COUNT string instead of SetNum.
		numText.text = StringMasterManager.Instance.Get( "UI_NUM_COUNT", getNum );

		SetCostData( cost, costType );

		this.id = master.material_id;
		
		this.clickCallback = _clickCallback;
	}

	private void SetCostData( int cost, GameMoney.TYPE costType )
	{
		costText.text = cost.ToString();

		// The cost icon uses the BIG sprite size, the same as the main icon.
		costImage.sprite = CommonSpriteLoader.Load( costType, CommonSpriteLoader.SIZE_TYPE.BIG );
	}
	
	/// <summary>
	/// 材料購入画面 ダイアログを開く
	/// </summary>
	public void OnClick()
	{
		// Without a stored callback, a click is ignored.
		if( null != clickCallback )
		{
			clickCallback();
		}
	}
}
