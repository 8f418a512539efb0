using System.Collections.Generic;

/// <summary>
/// Container whose public All list holds every SkillRandomMaster row.
/// </summary>
public class SkillRandomMasterTable : SOClassBase<SkillRandomMaster>
{
	public List<SkillRandomMaster> All = new List<SkillRandomMaster>();
}
