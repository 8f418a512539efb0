/*
 * Container whose public All list holds every MaterialMaster row.
 */
using System.Collections.Generic;

public class MaterialMasterTable : SOClassBase<MaterialMaster>
{
	public List<MaterialMaster> All = new List<MaterialMaster>();
}
