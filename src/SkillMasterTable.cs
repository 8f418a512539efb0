/*
 * Container whose public All list holds every SkillMaster row.
 */
using System.Collections.Generic;

public class SkillMasterTable : SOClassBase<SkillMaster>
{
	public List<SkillMaster> All = new List<SkillMaster>();
}
