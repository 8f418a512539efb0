/*
 * Container whose public All list holds every LvUpPercentCostMaster row.
 */
using System.Collections.Generic;

public class LvUpPercentCostMasterTable : SOClassBase<LvUpPercentCostMaster>
{
	public List<LvUpPercentCostMaster> All = new List<LvUpPercentCostMaster>();
}
