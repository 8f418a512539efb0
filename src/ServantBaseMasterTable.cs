/*
 * Container whose public All list holds every ServantBaseMaster row.
 */
using System.Collections.Generic;

public class ServantBaseMasterTable : SOClassBase<ServantBaseMaster>
{
	public List<ServantBaseMaster> All = new List<ServantBaseMaster>();
}
