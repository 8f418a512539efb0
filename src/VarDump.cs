/*
 * Reflection helpers that turn each public field of an object into a "name: value" line. The lines
 * are either logged one per field or returned as a list. A null object throws when its type is
 * read.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class VarDump : MonoBehaviour {

	public static void LogDump(object obj) {
		FieldInfo[] fields = obj.GetType().GetFields();
		foreach (FieldInfo field in fields) {
			Debug.Log(string.Format("{0}: {1}", field.Name, field.GetValue(obj)));
		}
	}

	public static List<string> GetDumpStringList(object obj) {
		List<string> result = new List<string> ();
		FieldInfo[] fields = obj.GetType().GetFields();
		foreach (FieldInfo field in fields) {
			result.Add(string.Format("{0}: {1}", field.Name, field.GetValue(obj)));
		}
		return result;
	}

}
