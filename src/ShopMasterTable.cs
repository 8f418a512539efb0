/*
 * Container whose public All list holds every ShopMaster row.
 */
using System.Collections.Generic;

public class ShopMasterTable : SOClassBase<ShopMaster>
{
	public List<ShopMaster> All = new List<ShopMaster>();
}
