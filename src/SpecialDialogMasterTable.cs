/*
 * Container whose public All list holds every SpecialDialogMaster row.
 */
using System.Collections.Generic;

public class SpecialDialogMasterTable : SOClassBase<SpecialDialogMaster>
{
	public List<SpecialDialogMaster> All = new List<SpecialDialogMaster>();
}
