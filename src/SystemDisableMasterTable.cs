/*
 * Container whose public All list holds every SystemDisableMaster row.
 */
using System.Collections.Generic;

public class SystemDisableMasterTable : SOClassBase<SystemDisableMaster>
{
	public List<SystemDisableMaster> All = new List<SystemDisableMaster>();
}
