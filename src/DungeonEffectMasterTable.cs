/*
 * Container whose public All list holds every DungeonEffectMaster row.
 */
using System.Collections.Generic;

public class DungeonEffectMasterTable : SOClassBase<DungeonEffectMaster>
{
	public List<DungeonEffectMaster> All = new List<DungeonEffectMaster>();
}
