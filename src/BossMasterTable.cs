/*
 * Container whose public All list holds every BossMaster row.
 */
using System.Collections.Generic;

public class BossMasterTable : SOClassBase<BossMaster>
{
	public List<BossMaster> All = new List<BossMaster>();
}
