/*
 * Container whose public All list holds every VipMaster row.
 */
using System.Collections.Generic;

public class VipMasterTable : SOClassBase<VipMaster>
{
	public List<VipMaster> All = new List<VipMaster>();
}
