/*
 * Container whose public All list holds every DropTableMaster row.
 */
using System.Collections.Generic;

public class DropTableMasterTable : SOClassBase<DropTableMaster>
{
	public List<DropTableMaster> All = new List<DropTableMaster>();
}
