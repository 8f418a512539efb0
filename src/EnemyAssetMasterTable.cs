/*
 * Container whose public All list holds every EnemyAssetMaster row.
 */
using System.Collections.Generic;

public class EnemyAssetMasterTable : SOClassBase<EnemyAssetMaster>
{
	public List<EnemyAssetMaster> All = new List<EnemyAssetMaster>();
}
