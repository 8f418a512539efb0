/*
 * Keeps the return bonus master table in a singleton that is created on first use and survives
 * scene loads. The table is loaded from an asset bundle in Awake, and GetAll hands back its rows
 * in stored order.
 */
using System.Collections.Generic;
using UnityEngine;

public class ReturnBonusMasterManager : MasterManager {
	private static ReturnBonusMasterManager _instance;
	
	private ReturnBonusMasterTable table;
	
	public static ReturnBonusMasterManager Instance {
		get {
			if(_instance == null) {
				GameObject managerObject = new GameObject("ReturnBonusMasterManager");
				_instance = managerObject.AddComponent<ReturnBonusMasterManager>();
				DontDestroyOnLoad(_instance.gameObject);
			}
			return _instance;
		}
	}
	
	private void Awake () {
		table = (ReturnBonusMasterTable)AssetBundleManager.Instance.LoadBundleDataForScriptableObject("ReturnBonusMasterTable");
	}
	
	/// <summary>
	/// 先頭から順に全て取得.
	/// </summary>
	/// <returns>The all.</returns>
	public List<ReturnBonusMaster> GetAll() {
		return table.All;
	}
}
