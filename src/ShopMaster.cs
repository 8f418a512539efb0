/*
 * Plain data record holding two integer fields and one string field, which Unity can serialize
 * because the class is marked Serializable.
 */
using System;
using UnityEngine;

[Serializable]
public class ShopMaster
{
	public int shop_id;

	public string type;

	public int type_id;
}
