/*
 * Container whose public All list holds every EventMaster row.
 */
using System.Collections.Generic;

public class EventMasterTable : SOClassBase<EventMaster>
{
	public List<EventMaster> All = new List<EventMaster>();
}
