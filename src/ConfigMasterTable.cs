/*
 * Container whose public All list holds every ConfigMaster row.
 */
using System.Collections.Generic;

public class ConfigMasterTable : SOClassBase<ConfigMaster>
{
	public List<ConfigMaster> All = new List<ConfigMaster>();
}
