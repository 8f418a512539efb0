/*
 * Shows one icon with a number for a reward or resource. The Get methods show a given amount, and
 * the Have methods show what the player currently owns. Resource table rows are routed by type
 * either to a game-money icon or to a material looked up by id. Material entries store their id
 * for GetId, and subclasses reuse the icon, numText and these helpers.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Numerics;

/// <summary>
/// 報酬アイコン表示  
/// </summary>
public class ResourceContainer : MonoBehaviour {

	public Image iconImage;

	/// <summary>
	/// 通常時テキストカラー
	/// </summary>
	public Color numNormalColor = Color.white;

	/// <summary>
	/// 所持数不足時テキストカラー
	/// </summary>
	public Color numNGColor = Color.red;

	/// <summary>
	/// 所持数途とない時テキストカラー
	/// </summary>
	public Color numOKColor = Color.green;

	/// <summary>
	/// 数量テキスト
	/// </summary>
	public Text numText;

	/// <summary>
	/// ロジック渡し用ID
	/// </summary>
	protected int id;

	public static ResourceContainer CreateInstance()
	{
		// The prefab name comes from the class name, so it must be ResourceContainer under
		// Prefab/ui. Subclasses hide this factory with their own.
		string prefabName = typeof(ResourceContainer).Name;
		
		GameObject prefab = Resources.Load( "Prefab/ui/" + prefabName ) as GameObject;
		GameObject go = Instantiate(prefab);
		
		ResourceContainer container = go.GetComponent<ResourceContainer>();

		return container;
	}

	public void SetResourceTableData( ResourceTableMaster master )
	{
		// A type outside the listed cases leaves the container unchanged. CRYSTAL is shown as the
		// IAP_ITEM money.
		switch( master.resource_type )
		{
			// シャードの場合
			case ResourceTableManager.RESOURCE_TYPE.CRYSTAL:
				SetGameMoneyGetData( GameMoney.TYPE.IAP_ITEM, master.count );

				break;
			
			// ゴッドボールの場合
			case ResourceTableManager.RESOURCE_TYPE.GOD_BALL:
				SetGameMoneyGetData( GameMoney.TYPE.GOD_BALL, master.count );

				break;

			// 遺物の場合
			case ResourceTableManager.RESOURCE_TYPE.RELIC:
				SetGameMoneyGetData( GameMoney.TYPE.RELIC, master.count );

				break;
			
			// ゴッドジュースの場合
			case ResourceTableManager.RESOURCE_TYPE.GOD_JUICE:
				SetGameMoneyGetData( GameMoney.TYPE.GOD_JUICE, master.count );

				break;

			// ダンジョンポイントの場合
			case ResourceTableManager.RESOURCE_TYPE.DUNGEON_PT:
				SetGameMoneyGetData( GameMoney.TYPE.DUNGEON_PT, master.count );


				break;

			// VIP経験値の場合
			case ResourceTableManager.RESOURCE_TYPE.VIP_PT:
				SetGameMoneyGetData( GameMoney.TYPE.VIP_PT, master.count );

				break;

			// マテリアルの場合
			case ResourceTableManager.RESOURCE_TYPE.MATERIAL:
				// For materials, resource_type_arg is the material id used to look up the master
				// row.
				SetMaterialGetData( MaterialMasterManager.Instance.Get( master.resource_type_arg ), master.count );
				break;
		}
	}

	public void SetMaterialHaveData( MaterialMaster master )
	{
		// Material icons load by name from Resources under Sprite/material_icon.
		Sprite sprite = Resources.Load<Sprite>( "Sprite/material_icon/" + master.icon_sprite );
		SedImage( sprite );

		// Shows the count the player owns, unlike SetMaterialGetData, which shows the amount
		// passed in.
		int num = MaterialManager.Instance.GetMaterialNum( master.material_id );
		SetNum( num );

		this.id = master.material_id;
	}

	/// <summary>
	/// 獲得数量を持つマテリアルの情報を表示
	/// </summary>
	/// <param name="master">Master.</param>
	public void SetMaterialGetData( MaterialMaster master, int getNum )
	{
		Sprite sprite = Resources.Load<Sprite>( "Sprite/material_icon/" + master.icon_sprite );
		SedImage( sprite );

		SetNum(getNum);

		this.id = master.material_id;
	}

	/// <summary>
	/// 備考：獲得数用として使わないように
	/// </summary>
	/// <param name="type">Type.</param>
	public void SetGameMoneyHaveData( GameMoney.TYPE type )
	{
		iconImage.sprite = CommonSpriteLoader.Load(type, CommonSpriteLoader.SIZE_TYPE.BIG);

		// Reads the player's current holding from GameMoney instead of an amount passed in.
		SetNum( GameMoney.Get(type) );
	}

	/// <summary>
	/// 指定のゲームマネーの獲得数を表示
	/// </summary>
	/// <param name="type">Type.</param>
	public void SetGameMoneyGetData( GameMoney.TYPE type, BigInteger getNum )
	{
		iconImage.sprite = CommonSpriteLoader.Load(type, CommonSpriteLoader.SIZE_TYPE.BIG);

		SetNum( getNum );
	}

	/// <summary>
	/// サーヴァント情報表示
	/// </summary>
	/// <param name="master">Master.</param>
	public void SetServantGetData( ServantMaster master )
	{
		iconImage.sprite = Resources.Load<Sprite>( "Sprite/servant_icon/" + master.icon_sprite );

		// Servants and artifacts always show a count of 1.
		SetNum( 1 );
	}

	/// <summary>
	/// 秘宝情報表示
	/// </summary>
	/// <param name="master">Master.</param>
	public void SetArtifactGetData( ArtifactMaster master )
	{
		iconImage.sprite = Resources.Load<Sprite>( "Sprite/artifact_icon/" + master.icon_sprite );

		SetNum( 1 );
	}

	public void SedImage( Sprite sprite )
	{
		this.iconImage.sprite = sprite;
	}

	/// <summary>
	/// An int prints in full, while the BigInteger overload uses NumStringConverter's display
	/// format.
	/// </summary>
	public void SetNum( int num )
	{
		this.numText.text = num.ToString();
	}

	public void SetNum( BigInteger num )
	{
		this.numText.text = NumStringConverter.NumConvertToDispString( num );
	}

	/// <summary>
	/// Returns the material id last stored, or zero if no material method has run.
	/// </summary>
	public int GetId()
	{
		return id;
	}

}
