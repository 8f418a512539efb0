/*
 * Adds a second text under the number that compares a required amount with what the player owns.
 * Resource table rows are routed as in the base class, but to require methods that read the
 * current holding from MaterialManager or GameMoney. The sub text shows the held count in the
 * normal colour when it covers the requirement and in the NG colour otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Numerics;

/// <summary>
/// 必要数が表示できるリソースコンテナ
/// </summary>
public class ResourceContainerSubText : ResourceContainer {

	public Text numSubText;

	/// <summary>
	/// Hides the base factory so that this class's own prefab is loaded.
	/// </summary>
	public static new ResourceContainerSubText CreateInstance()
	{
		string prefabName = "ResourceContainerSubText";
		
		GameObject prefab = Resources.Load( "Prefab/ui/" + prefabName ) as GameObject;
		GameObject go = Instantiate(prefab);
		
		ResourceContainerSubText container = go.GetComponent<ResourceContainerSubText>();
		
		return container;
	}

	public void SetResourceTableRequireData( ResourceTableMaster master )
	{
		// A type outside the listed cases leaves the container unchanged. CRYSTAL maps to
		// IAP_ITEM, as in the base class.
		switch( master.resource_type )
		{
			// シャードの場合
			case ResourceTableManager.RESOURCE_TYPE.CRYSTAL:
				SetGameMoneyRequireData( GameMoney.TYPE.IAP_ITEM, master.count );

				break;
			
			// ゴッドボールの場合
			case ResourceTableManager.RESOURCE_TYPE.GOD_BALL:
				SetGameMoneyRequireData( GameMoney.TYPE.GOD_BALL, master.count );

				break;

			// 遺物の場合
			case ResourceTableManager.RESOURCE_TYPE.RELIC:
				SetGameMoneyRequireData( GameMoney.TYPE.RELIC, master.count );

				break;
			
			// ゴッドジュースの場合
			case ResourceTableManager.RESOURCE_TYPE.GOD_JUICE:
				SetGameMoneyRequireData( GameMoney.TYPE.GOD_JUICE, master.count );

				break;

			// ダンジョンポイントの場合
			case ResourceTableManager.RESOURCE_TYPE.DUNGEON_PT:
				SetGameMoneyRequireData( GameMoney.TYPE.DUNGEON_PT, master.count );
				
				
				break;

			// VIP経験値の場合
			case ResourceTableManager.RESOURCE_TYPE.VIP_PT:
				SetGameMoneyRequireData( GameMoney.TYPE.VIP_PT, master.count );
				
				break;

			// マテリアルの場合
			case ResourceTableManager.RESOURCE_TYPE.MATERIAL:
				SetMaterialRequireData( MaterialMasterManager.Instance.Get( master.resource_type_arg ), master.count );
				break;
		}
	}

	public void SetMaterialRequireData( MaterialMaster master, int requireNum )
	{

		Sprite sprite = Resources.Load<Sprite>( "Sprite/material_icon/" + master.icon_sprite );
		
		SedImage( sprite );

		// For example, with 5 required and 3 held, the main text reads 5 and the sub text uses
		// numNGColor.
		int currentNum = MaterialManager.Instance.GetMaterialNum( master.material_id );

		SetRequireCurrentNum( requireNum, currentNum );
		
		this.id = master.material_id;

	}


	public void SetGameMoneyRequireData( GameMoney.TYPE type, BigInteger requireNum )
	{
		iconImage.sprite = CommonSpriteLoader.Load(type, CommonSpriteLoader.SIZE_TYPE.BIG);

		BigInteger currentNum = GameMoney.Get(type);

		SetRequireCurrentNum( requireNum, currentNum );
	}

	public void SetRequireCurrentNum( int requireNum, int currentNum )
	{
		this.numText.text = requireNum.ToString();

		// numSubText is optional. Without it, only the required amount shows.
		if( null != numSubText )
		{
			numSubText.text = StringMasterManager.Instance.Get( "UI_HAVE_NUM", currentNum );

			numSubText.gameObject.SetActive(true);

			// Holding exactly the required number counts as enough and shows the normal colour.
			if( currentNum >= requireNum )
			{
				numSubText.color = base.numNormalColor;
			}
			else
			{
				numSubText.color = base.numNGColor;
			}
		}
	}

	/// <summary>
	/// BigInteger variant for game money. Both numbers pass through NumStringConverter before
	/// display.
	/// </summary>
	public void SetRequireCurrentNum(  BigInteger requireNum, BigInteger currentNum )
	{
		this.numText.text = NumStringConverter.NumConvertToDispString( requireNum);

		if( null != numSubText )
		{
			numSubText.text = StringMasterManager.Instance.Get( "UI_HAVE_NUM", NumStringConverter.NumConvertToDispString( currentNum ) );
			numSubText.gameObject.SetActive(true);

			if( currentNum >= requireNum )
			{
				numSubText.color = base.numNormalColor;
			}
			else
			{
				numSubText.color = base.numNGColor;
			}
		}
	}
	
}
