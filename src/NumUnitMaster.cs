/*
 * Serializable row mapping a digit count to one unit string per language.
 */
using UnityEngine;

[System.Serializable]
public class NumUnitMaster
{
	public int digits;
	public string ja;
	public string en;
	public string tc;
	public string sc;
	public string ko;
}
