/*
 * Container whose public All list holds every DebugDataMaster row.
 */
using System.Collections.Generic;

public class DebugDataMasterTable : SOClassBase<DebugDataMaster>
{
	public List<DebugDataMaster> All = new List<DebugDataMaster>();
}
