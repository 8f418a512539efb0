/*
 * Container whose public All list holds every DailyOrderMaster row.
 */
using System.Collections.Generic;

public class DailyOrderMasterTable : SOClassBase<DailyOrderMaster>
{
	public List<DailyOrderMaster> All = new List<DailyOrderMaster>();
}
