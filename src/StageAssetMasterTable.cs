/*
 * Container whose public All list holds every StageAssetMaster row.
 */
using System.Collections.Generic;

public class StageAssetMasterTable : SOClassBase<StageAssetMaster>
{
	public List<StageAssetMaster> All = new List<StageAssetMaster>();
}
