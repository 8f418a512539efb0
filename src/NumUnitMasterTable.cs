/*
 * Container whose public All list holds every NumUnitMaster row.
 */
using System.Collections.Generic;

public class NumUnitMasterTable : SOClassBase<NumUnitMaster>
{
	public List<NumUnitMaster> All = new List<NumUnitMaster>();
}
