/*
 * Container whose public All list holds every ReturnBonusMaster row.
 */
using System.Collections.Generic;

public class ReturnBonusMasterTable : SOClassBase<ReturnBonusMaster>
{
	public List<ReturnBonusMaster> All = new List<ReturnBonusMaster>();
}
