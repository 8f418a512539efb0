/*
 * Container whose public All list holds every DungeonMaster row.
 */
using System.Collections.Generic;

public class DungeonMasterTable : SOClassBase<DungeonMaster>
{
	public List<DungeonMaster> All = new List<DungeonMaster>();
}
