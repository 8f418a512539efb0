/*
 * Container whose public All list holds every AttributeMaster row.
 */
using System.Collections.Generic;

public class AttributeMasterTable : SOClassBase<AttributeMaster>
{
	public List<AttributeMaster> All = new List<AttributeMaster>();
}
