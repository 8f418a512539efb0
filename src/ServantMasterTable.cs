/*
 * Container whose public All list holds every ServantMaster row.
 */
using System.Collections.Generic;

public class ServantMasterTable : SOClassBase<ServantMaster>
{
	public List<ServantMaster> All = new List<ServantMaster>();
}
