/*
 * Container whose public All list holds every PlayerStatusMaster row.
 */
using System.Collections.Generic;

public class PlayerStatusMasterTable : SOClassBase<PlayerStatusMaster>
{
	public List<PlayerStatusMaster> All = new List<PlayerStatusMaster>();
}
