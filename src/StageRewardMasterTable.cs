/*
 * Container whose public All list holds every StageRewardMaster row.
 */
using System.Collections.Generic;

public class StageRewardMasterTable : SOClassBase<StageRewardMaster>
{
	public List<StageRewardMaster> All = new List<StageRewardMaster>();
}
