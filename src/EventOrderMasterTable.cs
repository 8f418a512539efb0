/*
 * Container whose public All list holds every EventOrderMaster row.
 */
using System.Collections.Generic;

public class EventOrderMasterTable : SOClassBase<EventOrderMaster>
{
	public List<EventOrderMaster> All = new List<EventOrderMaster>();
}
