/*
 * Container whose public All list holds every ArtifactMaster row.
 */
using System.Collections.Generic;

public class ArtifactMasterTable : SOClassBase<ArtifactMaster>
{
	public List<ArtifactMaster> All = new List<ArtifactMaster>();
}
