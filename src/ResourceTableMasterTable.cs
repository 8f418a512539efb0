/*
 * Container whose public All list holds every ResourceTableMaster row.
 */
using System.Collections.Generic;

public class ResourceTableMasterTable : SOClassBase<ResourceTableMaster>
{
	public List<ResourceTableMaster> All = new List<ResourceTableMaster>();
}
