/*
 * Container whose public All list holds every ArtifactFrameOpenMaster row.
 */
using System.Collections.Generic;

public class ArtifactFrameOpenMasterTable : SOClassBase<ArtifactFrameOpenMaster>
{
	public List<ArtifactFrameOpenMaster> All = new List<ArtifactFrameOpenMaster>();
}
