/*
 * Container whose public All list holds every GachaContentsMaster row.
 */
using System.Collections.Generic;

public class GachaContentsMasterTable : SOClassBase<GachaContentsMaster>
{
	public List<GachaContentsMaster> All = new List<GachaContentsMaster>();
}
