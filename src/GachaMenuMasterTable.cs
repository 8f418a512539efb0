/*
 * Container whose public All list holds every GachaMenuMaster row.
 */
using System.Collections.Generic;

public class GachaMenuMasterTable : SOClassBase<GachaMenuMaster>
{
	public List<GachaMenuMaster> All = new List<GachaMenuMaster>();
}
