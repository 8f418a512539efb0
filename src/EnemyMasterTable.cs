/*
 * Container whose public All list holds every EnemyMaster row.
 */
using System.Collections.Generic;

public class EnemyMasterTable : SOClassBase<EnemyMaster>
{
	public List<EnemyMaster> All = new List<EnemyMaster>();
}
