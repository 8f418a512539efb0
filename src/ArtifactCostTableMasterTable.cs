/*
 * Container whose public All list holds every ArtifactCostTableMaster row.
 */
using System.Collections.Generic;

public class ArtifactCostTableMasterTable : SOClassBase<ArtifactCostTableMaster>
{
	public List<ArtifactCostTableMaster> All = new List<ArtifactCostTableMaster>();
}
