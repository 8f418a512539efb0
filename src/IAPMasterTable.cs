/*
 * Container whose public All list holds every IAPMaster row.
 */
using System.Collections.Generic;

public class IAPMasterTable : SOClassBase<IAPMaster>
{
	public List<IAPMaster> All = new List<IAPMaster>();
}
