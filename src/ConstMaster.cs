/*
 * Serializable key and integer value pair for one named constant.
 */
using UnityEngine;

[System.Serializable]
public class ConstMaster
{
	public string key;
	public int value;
}
