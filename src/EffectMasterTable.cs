/*
 * Container whose public All list holds every EffectMaster row.
 */
using System.Collections.Generic;

public class EffectMasterTable : SOClassBase<EffectMaster>
{
	public List<EffectMaster> All = new List<EffectMaster>();
}
