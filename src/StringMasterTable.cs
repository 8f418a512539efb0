/*
 * Container whose public All list holds every StringMaster row.
 */
using System.Collections.Generic;

public class StringMasterTable : SOClassBase<StringMaster>
{
	public List<StringMaster> All = new List<StringMaster>();
}
