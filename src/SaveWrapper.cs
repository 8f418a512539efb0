/*
 * Static key-value persistence over the ES2 API, storing each key as its own entry under one
 * folder and caching values in memory per type. Most getters first check that the entry exists in
 * storage, then use the cache or load the value and cache it. Setters save first and then update
 * the cache. BigInteger values and serialised objects are kept as strings through SetString and
 * GetString, so they share stored entries with plain strings. Deleting a key clears the seven
 * dictionary caches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Numerics;
using System.Runtime.Serialization.Formatters.Binary;

public static class SaveWrapper
{
	/// <summary>
	/// Prefix joined to every key to form its ES2 path, so all entries sit in the one folder that
	/// DeleteAll lists.
	/// </summary>
	public const string FOLDER_PATH = "es2/";
	static Dictionary<string, bool> boolDic = new Dictionary<string, bool>();
	static Dictionary<string, int> intDic = new Dictionary<string, int>();
	static Dictionary<string, float> floatDic = new Dictionary<string, float>();
	static Dictionary<string, string> stringDic = new Dictionary<string, string>();
	static Dictionary<string, BigInteger> bigIntDic = new Dictionary<string, BigInteger>();
	static Dictionary<string, DateTime> dateTimeDic = new Dictionary<string, DateTime>();
	static Dictionary<string, List<string>> stringListDic = new Dictionary<string, List<string>>();
	/// <summary>
	/// Holds objects by key, storing the very object passed to SetClass or produced by GetClass.
	/// </summary>
	static Hashtable classHash = new Hashtable();

	#region Core

	public static bool HasKey(string key)
	{
		// Checks storage, not the caches, so a key counts as present only once it has been saved.
		return ES2.Exists(FOLDER_PATH + key);
	}

	public static bool GetBool (string key)
	{
		if(HasKey(key))
		{
			// The cache is read only after the existence check, so a deleted entry reads as false
			// even if it was cached.
			if (boolDic.ContainsKey(key)) return boolDic[key];
			bool value = ES2.Load<bool> (FOLDER_PATH + key);
			boolDic.Add (key, value);
			return value;
		}

		// A missing key reads as false and nothing is stored, so ToggleBool on a new key saves
		// true.
		return false;
	}

	public static void SetBool (string key, bool value)
	{
		ES2.Save<bool> (value, FOLDER_PATH + key);

		if (boolDic.ContainsKey(key))
			boolDic [key] = value;
		else
			boolDic.Add (key, value);
	}

	public static void ToggleBool (string key)
	{
		bool value = !GetBool (key);
		SetBool (key, value);
	}

	public static int GetInt (string key, int defaultValue = 0)
	{
		if(HasKey(key))
		{
			if (intDic.ContainsKey(key)) return intDic[key];
			int value = ES2.Load<int> (FOLDER_PATH + key);
			intDic.Add (key, value);
			return value;
		}

		// The default is returned without being saved.
		return defaultValue;
	}

	public static void SetInt (string key, int value)
	{
		ES2.Save<int> (value, FOLDER_PATH + key);

		if (intDic.ContainsKey (key))
			intDic [key] = value;
		else
			intDic.Add (key, value);
	}

	public static void IncrementInt(string key)
	{
		AttachInt (key, 1);
	}

	public static void DecrementInt(string key)
	{
		DetachInt (key, 1);
	}

	public static void AttachInt(string key, int value)
	{
		// A missing key counts as 0, so AttachInt(k, 5) on a new key stores 5.
		int num = GetInt (key) + value;
		SetInt (key, num);
	}

	public static void DetachInt(string key, int value)
	{
		int num = GetInt (key) - value;
		SetInt (key, num);
	}

	public static BigInteger GetBigInteger (string key)
	{
		// Unlike the other getters, this reads the cache before any existence check. For a missing
		// key it builds and caches a value from the string "0".
		if (bigIntDic.ContainsKey(key)) return bigIntDic[key];
		BigInteger value = new BigInteger(GetString (key, "0"));
		bigIntDic.Add (key, value);
		return value;
	}

	public static void SetBigInteger (string key, BigInteger value)
	{
		// Saved as the decimal digits in the string entry for the same key, so GetString on this
		// key returns those digits.
		SetString (key, value.ToString ());

		if (bigIntDic.ContainsKey (key))
			bigIntDic [key] = value;
		else
			bigIntDic.Add (key, value);
	}

	public static float GetFloat (string key, float defaultValue = 0f)
	{
		if(HasKey(key))
		{
			if (floatDic.ContainsKey(key)) return floatDic[key];
			float value = ES2.Load<float> (FOLDER_PATH + key);
			floatDic.Add (key, value);
			return value;
		}

		return defaultValue;
	}

	public static void SetFloat (string key, float value)
	{
		ES2.Save<float> (value, FOLDER_PATH + key);

		if (floatDic.ContainsKey (key))
			floatDic [key] = value;
		else
			floatDic.Add (key, value);
	}

	public static string GetString (string key, string defaultValue = "")
	{
		if(HasKey(key))
		{
			if (stringDic.ContainsKey(key)) return stringDic[key];
			string value = ES2.Load<string> (FOLDER_PATH + key);
			stringDic.Add (key, value);
			return value;
		}

		return defaultValue;
	}

	public static void SetString (string key, string value)
	{
		ES2.Save<string> (value, FOLDER_PATH + key);

		if (stringDic.ContainsKey (key))
			stringDic [key] = value;
		else
			stringDic.Add (key, value);
	}

	public static DateTime GetDate (string key, bool isDefaultNow = false)
	{
		if(HasKey(key))
		{
			if (dateTimeDic.ContainsKey(key)) return dateTimeDic[key];
			DateTime value = ES2.Load<DateTime> (FOLDER_PATH + key);
			dateTimeDic.Add (key, value);
			return value;
		}
		else
		{
			// A missing key is first written, as the current time or as DateTime.MinValue, and
			// then read back by the recursive call, so the default becomes a stored value.
			if (isDefaultNow) SetDateNow (key);
			else ResetDate (key);

			return GetDate (key);
		}
	}

	public static void SetDate (string key, DateTime value)
	{
		ES2.Save<DateTime> (value, FOLDER_PATH + key);
		if (dateTimeDic.ContainsKey(key)) dateTimeDic[key] = value;
		else dateTimeDic.Add (key, value);
	}

	public static void ResetDate (string key)
	{
		SetDate (key, DateTime.MinValue);
	}

	public static void SetDateNow (string key)
	{
		SetDate (key, DateTime.Now);
	}

	public static double GetPassedSec (string key, bool isDefaultNow = false)
	{
		DateTime now = DateTime.Now;
		DateTime savedDate = GetDate (key, isDefaultNow);
		// For a key reset to DateTime.MinValue, the result is the number of seconds since the
		// start of year 1.
		TimeSpan diff = now - savedDate;

		return diff.TotalSeconds;
	}

	public static void SetList<T>(List<T> list, string key)
	{
	}

	public static List<string> GetStringList(string key)
	{
		if(HasKey(key))
		{
			if (stringListDic.ContainsKey(key)) return stringListDic[key];
			List<string> value = ES2.LoadList<string>(FOLDER_PATH + key);
			stringListDic.Add (key, value);
			return value;
		}

		return new List<string>();
	}

	public static void SetStringList(string key, List<string> list)
	{
		ES2.Save<string> (list, FOLDER_PATH + key);
		// The cache keeps the caller's list itself, so later edits to that list show in
		// GetStringList until the caches are cleared.
		if (stringListDic.ContainsKey(key)) stringListDic[key] = list;
		else stringListDic.Add (key, list);
	}

	public static void SetClass<T> (string prefKey, T serializableObject)
	{
		MemoryStream memoryStream = new MemoryStream ();
		BinaryFormatter binaryFormatter = new BinaryFormatter ();
		// The object is serialised to bytes and Base64-encoded so it fits in a string entry;
		// BinaryFormatter throws if the type is not serialisable.
		binaryFormatter.Serialize (memoryStream, serializableObject);
		string objectBase64 = Convert.ToBase64String (memoryStream.ToArray ());

		SetString(prefKey, objectBase64);
		if (classHash.ContainsKey(prefKey)) classHash[prefKey] = serializableObject;
		else classHash.Add (prefKey, serializableObject);
	}

	public static T GetClass<T> (string prefKey)
	{
		if (!HasKey(prefKey)) return default(T);
		// Returns the held object itself, so callers share one instance with SetClass or an
		// earlier GetClass.
		if (classHash.ContainsKey(prefKey)) return (T) classHash[prefKey];

		BinaryFormatter binaryFormatter = new BinaryFormatter ();
		string objectBase64 = GetString (prefKey, string.Empty);

		// Reverses SetClass by decoding the Base64 and then deserialising; the cast throws if the
		// stored object is not a T.
		MemoryStream memory = new MemoryStream(Convert.FromBase64String(objectBase64));
		T t = (T)binaryFormatter.Deserialize(memory);

		classHash.Add (prefKey, t);

		return t;
	}

	public static void DeleteKey(string key)
	{
		ES2.Delete (FOLDER_PATH + key);
		// Deleting one key drops the cached values of every key, and later reads reload them from
		// storage.
		ClearAllDic ();
	}

	public static void DeleteAll()
	{
		string[] files = ES2.GetFiles(FOLDER_PATH);
		foreach (var fileName in files) {
			// Each file name listed under the folder is joined back onto the prefix to delete it.
			ES2.Delete (FOLDER_PATH + fileName);
		}
		ClearAllDic ();
	}

	static void ClearAllDic()
	{
		boolDic.Clear ();
		intDic.Clear ();
		floatDic.Clear ();
		bigIntDic.Clear ();
		stringDic.Clear ();
		dateTimeDic.Clear ();
		stringListDic.Clear ();
	}

	public static void Save()
	{
	}

	#endregion
}
