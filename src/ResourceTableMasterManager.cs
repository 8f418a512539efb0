/*
 * Loads the resource table master into a singleton that is created on first use and kept across
 * scene loads, then applies its rows to the player's holdings. Rows that share a resource_table_id
 * form one bundle. GetList narrows a bundle to rows with a positive count. ExecGetResource,
 * ExecUseResource and IsHaveResource all start from GetList, then dispatch each row by
 * resource_type to GameMoney or MaterialManager. Unity runs Awake inside AddComponent, so the
 * table is set before Instance first returns.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Numerics;

public class ResourceTableMasterManager : MasterManager {
	private static ResourceTableMasterManager _instance;

	private ResourceTableMasterTable table;

	/// <summary>
	/// On first access this builds a new GameObject carrying the component and marks it
	/// DontDestroyOnLoad. Later calls return the cached instance.
	/// </summary>
	public static ResourceTableMasterManager Instance {
		get {
			if(_instance == null) {
				GameObject resourceTableMasterManager = new GameObject("ResourceTableMasterManager");
				_instance = resourceTableMasterManager.AddComponent<ResourceTableMasterManager>();
				DontDestroyOnLoad(_instance.gameObject);
			}
			return _instance;
		}
	}

	private void Awake () {
		table = (ResourceTableMasterTable)AssetBundleManager.Instance.LoadBundleDataForScriptableObject("ResourceTableMasterTable");
	}
	
	/// <summary>
	/// 先頭から順に全て取得.
	/// </summary>
	/// <returns>The all.</returns>
	public List<ResourceTableMaster> GetAll() {
		return table.All;
	}
	/// <summary>
	/// 指定したresource_table_idの一覧を取得し返します.
	/// 但し、countが1以上のものだけ返します.
	/// </summary>
	/// <returns>The list.</returns>
	/// <param name="resourceTableId">Resource table identifier.</param>
	public List<ResourceTableMaster> GetList(int resourceTableId) {

		List<ResourceTableMaster> returnList = new List<ResourceTableMaster>();
		for(int i=0;i<table.All.Count;i++) {
			ResourceTableMaster item = table.All[i];
			// Rows with a count of 0 or less are dropped, so they are never granted, spent,
			// checked or shown in the reward dialog. For example, a bundle with counts 5, 0 and 3
			// yields two rows.
			if(item.resource_table_id == resourceTableId && item.count > 0) {
				returnList.Add(item);
			}
		}
		return returnList;
	}

	/// <summary>
	/// Exec the get resource.
	/// </summary>
	/// <param name="resourceTableId">Resource table identifier.</param>
	public void ExecGetResource(int resourceTableId,bool isShowDialog = true) {
		List<ResourceTableMaster> resourceTableMasterList = GetList(resourceTableId);
		for(int i=0;i<resourceTableMasterList.Count;i++) {
			var item = resourceTableMasterList[i];
			// CRYSTAL maps to GameMoney.TYPE.IAP_ITEM rather than a type of the same name.
			// MATERIAL passes resource_type_arg to pick which material. A resource_type with no
			// case here is skipped without error.
			switch (item.resource_type) {
			case "CRYSTAL":
				GameMoney.Add(item.count, GameMoney.TYPE.IAP_ITEM);
				break;
			case "GOD_BALL":
				GameMoney.Add(item.count, GameMoney.TYPE.GOD_BALL);
				break;
			case "RELIC":
				GameMoney.Add(item.count, GameMoney.TYPE.RELIC);
				break;
			case "GOD_JUICE":
				GameMoney.Add(item.count, GameMoney.TYPE.GOD_JUICE);
				break;
			case "DUNGEON_PT":
				GameMoney.Add(item.count, GameMoney.TYPE.DUNGEON_PT);
				break;
			case "VIP_PT":
				GameMoney.Add(item.count, GameMoney.TYPE.VIP_PT);
				break;
			case "MATERIAL":
				MaterialManager.Instance.AddMaterial(item.resource_type_arg,item.count);
				break;
			}
			
		}
		
		// The dialog gets the same filtered list that was granted, including rows whose
		// resource_type matched no case.
		if(isShowDialog) {
			RewardMenuDialog rewardMenuDialog = RewardMenuDialog.CreateInstance();
			rewardMenuDialog.SetRewardList(resourceTableMasterList);
			rewardMenuDialog.Show(null);
		}
	}

	/// <summary>
	/// Uses the resource.
	/// </summary>
	/// <param name="resourceTableId">Resource table identifier.</param>
	public void ExecUseResource(int resourceTableId) {
		List<ResourceTableMaster> resourceTableMasterList = GetList(resourceTableId);
		// Every row of the bundle is spent without checking first. Call IsHaveResource beforehand
		// to make sure the player holds enough.
		foreach(var item in resourceTableMasterList) {
			switch (item.resource_type) {
			case "CRYSTAL":
				GameMoney.Use(item.count, GameMoney.TYPE.IAP_ITEM);
				break;
			case "GOD_BALL":
				GameMoney.Use(item.count, GameMoney.TYPE.GOD_BALL);
				break;
			case "RELIC":
				GameMoney.Use(item.count, GameMoney.TYPE.RELIC);
				break;
			case "GOD_JUICE":
				GameMoney.Use(item.count, GameMoney.TYPE.GOD_JUICE);
				break;
			case "DUNGEON_PT":
				GameMoney.Use(item.count, GameMoney.TYPE.DUNGEON_PT);
				break;
			case "VIP_PT":
				GameMoney.Use(item.count, GameMoney.TYPE.VIP_PT);
				break;
			case "MATERIAL":
				MaterialManager.Instance.UseMaterial(item.resource_type_arg,item.count);
				break;
			}
		}
	}
	/// <summary>
	/// Determines whether this instance is have resource the specified resourceTableId.
	/// </summary>
	/// <returns><c>true</c> if this instance is have resource the specified resourceTableId; otherwise, <c>false</c>.</returns>
	/// <param name="resourceTableId">Resource table identifier.</param>
	public bool IsHaveResource(int resourceTableId) {
		var resourceTableMasterList = GetList(resourceTableId);
		foreach(var item in resourceTableMasterList) {
			// isHaveResource starts false, so a row with an unlisted resource_type makes the whole
			// check fail.
			bool isHaveResource = false;
			switch (item.resource_type) {
			case "CRYSTAL":
				isHaveResource = GameMoney.IsHave(item.count, GameMoney.TYPE.IAP_ITEM);
				break;
			case "GOD_BALL":
				isHaveResource = GameMoney.IsHave(item.count, GameMoney.TYPE.GOD_BALL);
				break;
			case "RELIC":
				isHaveResource = GameMoney.IsHave(item.count, GameMoney.TYPE.RELIC);
				break;
			case "GOD_JUICE":
				isHaveResource = GameMoney.IsHave(item.count, GameMoney.TYPE.GOD_JUICE);
				break;
			case "DUNGEON_PT":
				isHaveResource = GameMoney.IsHave(item.count, GameMoney.TYPE.DUNGEON_PT);
				break;
			case "VIP_PT":
				isHaveResource = GameMoney.IsHave(item.count, GameMoney.TYPE.VIP_PT);
				break;
			case "MATERIAL":
				isHaveResource = MaterialManager.Instance.IsHaveMaterial(item.resource_type_arg,item.count);
				break;
			}
			// Returns false at the first row the player cannot cover. An empty bundle, from an
			// unknown id or all counts zero, returns true.
			if(!isHaveResource) {
				return false;
			}
		}
		return true;
	}
}
