/*
 * Container whose public All list holds every GachaMaster row.
 */
using System.Collections.Generic;

public class GachaMasterTable : SOClassBase<GachaMaster>
{
	public List<GachaMaster> All = new List<GachaMaster>();
}
