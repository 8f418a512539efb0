/*
 * Container whose public All list holds every ContentsForceMaster row.
 */
using System.Collections.Generic;

public class ContentsForceMasterTable : SOClassBase<ContentsForceMaster>
{
	public List<ContentsForceMaster> All = new List<ContentsForceMaster>();
}
