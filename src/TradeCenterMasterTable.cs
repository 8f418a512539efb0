/*
 * Container whose public All list holds every TradeCenterMaster row.
 */
using System.Collections.Generic;

public class TradeCenterMasterTable : SOClassBase<TradeCenterMaster>
{
	public List<TradeCenterMaster> All = new List<TradeCenterMaster>();
}
