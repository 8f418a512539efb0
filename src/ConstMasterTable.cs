/*
 * Container whose public All list holds every ConstMaster row.
 */
using System.Collections.Generic;

public class ConstMasterTable : SOClassBase<ConstMaster>
{
	public List<ConstMaster> All = new List<ConstMaster>();
}
