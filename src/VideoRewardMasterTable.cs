/*
 * Container whose public All list holds every VideoRewardMaster row.
 */
using System.Collections.Generic;

public class VideoRewardMasterTable : SOClassBase<VideoRewardMaster>
{
	public List<VideoRewardMaster> All = new List<VideoRewardMaster>();
}
