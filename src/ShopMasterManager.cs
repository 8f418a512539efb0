/*
 * Holds the shop master table in a scene-persistent singleton loaded from an asset bundle in
 * Awake. It serves lookups by shop_id and the full list.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShopMasterManager : MasterManager {
	private static ShopMasterManager _instance;
	
	private ShopMasterTable table;
	
	public static ShopMasterManager Instance {
		get {
			if(_instance == null) {
				GameObject managerObject = new GameObject("ShopMasterManager");
				_instance = managerObject.AddComponent<ShopMasterManager>();
				DontDestroyOnLoad(_instance.gameObject);
			}
			return _instance;
		}
	}
	
	private void Awake () {
		table = (ShopMasterTable)AssetBundleManager.Instance.LoadBundleDataForScriptableObject("ShopMasterTable");
	}

	/// <summary>
	/// Get the specified shopId.
	/// </summary>
	/// <param name="shopId">Shop identifier.</param>
	public ShopMaster Get(int shopId) {
		// The first row with a matching shop_id wins. If none matches, the table's first row is
		// returned, and an empty table throws.
		foreach(ShopMaster item in table.All) {
			if (item.shop_id == shopId) {
				return item;
			}
		}
		return table.All[0];
	}

	/// <summary>
	/// 先頭から順に全て取得.
	/// </summary>
	/// <returns>先頭から順に全て</returns>
	public List<ShopMaster> GetAll() {
		return table.All;
	}
}
