/*
 * Loads one table that holds two kinds of attribute rows, told apart by a type string, and
 * resolves them to display names and icon sprites through StringMasterManager. The nested TYPE
 * enum selects the kind: its ToString text, "ATTRIBUTE" or "BATTLE_TYPE", is compared with each
 * row's type.
 */
using UnityEngine;
using System.Collections.Generic;


public class AttributeMasterManager : MasterManager
{
	static AttributeMasterManager _instance = null;
	AttributeMasterTable table;

	public static AttributeMasterManager Instance
	{
		get
		{
			if (_instance == null)
			{
				//シーン上のGameObjectへアタッチ
				_instance = new GameObject("AttributeMasterManager").AddComponent<AttributeMasterManager>();
				DontDestroyOnLoad(_instance.gameObject);
			}

			return _instance;
		}
	}

	private void Awake()
	{
		table = (AttributeMasterTable)AssetBundleManager.Instance.LoadBundleDataForScriptableObject("AttributeMasterTable");
	}

	/// <summary>
	/// Matches both the kind and the id. A miss returns the first row of the whole table, whichever
	/// kind that row is.
	/// </summary>
	public AttributeMaster Get(TYPE type, int id)
	{
		string typeString = type.ToString();
		for (int i = 0; i < table.All.Count; i++)
		{
			AttributeMaster master = table.All[i];
			if (typeString == master.type && id == master.id)
			{
				return master;
			}
		}
		return table.All[0];
	}

	/// <summary>
	/// Keeps table order and returns an empty list when no row has this kind.
	/// </summary>
	public List<AttributeMaster> GetList(TYPE type)
	{
		string typeString = type.ToString();

		List<AttributeMaster> list = new List<AttributeMaster>();
		for (int i = 0; i < table.All.Count; i++)
		{
			AttributeMaster master = table.All[i];
			if (typeString == master.type)
			{
				list.Add(master);
			}
		}

		return list;
	}

    public string GetNameString(TYPE type, int id)
    {
        var key = Get(type, id).name_key;
		return StringMasterManager.Instance.Get(key);
    }

    /// <summary>
    /// The row's icon_sprite is a string key, resolved to a file name that is loaded from Resources
    /// under Sprite/attribute_icon. Resources.Load returns null when no sprite is found there.
    /// </summary>
    public Sprite GetSprite(TYPE type, int id)
    {
        var icon_name = StringMasterManager.Instance.Get(Get(type, id).icon_sprite);
        return Resources.Load<Sprite>("Sprite/attribute_icon/" + icon_name);
    }

	public enum TYPE
	{
		ATTRIBUTE, BATTLE_TYPE
	}
}
