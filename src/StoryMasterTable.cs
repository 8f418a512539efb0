/*
 * Container whose public All list holds every StoryMaster row.
 */
using System.Collections.Generic;

public class StoryMasterTable : SOClassBase<StoryMaster>
{
	public List<StoryMaster> All = new List<StoryMaster>();
}
