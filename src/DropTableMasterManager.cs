/*
 * Builds one persistent manager on first use over the drop table, whose rows are grouped by a
 * shared drop table id.
 */
using UnityEngine;
using System.Collections.Generic;

public class DropTableMasterManager : MasterManager
{
	static DropTableMasterManager _instance = null;
	DropTableMasterTable table;

	public static DropTableMasterManager Instance
	{
		get
		{
			if (_instance == null)
			{
				//シーン上のGameObjectへアタッチ
				_instance = new GameObject("DropTableMasterManager").AddComponent<DropTableMasterManager>();
				DontDestroyOnLoad(_instance.gameObject);
			}

			return _instance;
		}
	}

	private void Awake()
	{
		table = (DropTableMasterTable)AssetBundleManager.Instance.LoadBundleDataForScriptableObject("DropTableMasterTable");
	}
	
	public List<DropTableMaster> GetAll()
	{
		return table.All;
	}

	/// <summary>
	/// Collects every row of the group in table order into a new list. An unknown id gives an empty
	/// list.
	/// </summary>
	public List<DropTableMaster> GetList(int dropTableId)
	{
		List<DropTableMaster> retList = new List<DropTableMaster>();
		for (int i = 0; i < table.All.Count; i++)
		{
			var master = table.All[i];
			if (master.drop_table_id == dropTableId)
			{
				retList.Add(master);
			}
		}

		return retList;
	}
}
