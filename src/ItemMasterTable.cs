/*
 * Container whose public All list holds every ItemMaster row.
 */
using System.Collections.Generic;

public class ItemMasterTable : SOClassBase<ItemMaster>
{
	public List<ItemMaster> All = new List<ItemMaster>();
}
