/*
 * Container whose public All list holds every StoryConditionMaster row.
 */
using System.Collections.Generic;

public class StoryConditionMasterTable : SOClassBase<StoryConditionMaster>
{
	public List<StoryConditionMaster> All = new List<StoryConditionMaster>();
}
