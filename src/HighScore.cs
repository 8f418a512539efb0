/*
 * Keeps the best score as a decimal string in SaveWrapper, read as 0 when unset.
 */
using UnityEngine;

public class HighScore : MonoBehaviour {
	private static string saveKey = "highScoreString";

	public static decimal Get() {
		string str = SaveWrapper.GetString (saveKey, "0");
		return decimal.Parse (str);
	}

	public static bool UpdateHighScore(decimal num) {
		// The comparison is strictly greater, so a tie leaves storage untouched and returns false.
		if (num > Get ()) {
			SaveWrapper.SetString (saveKey, num.ToString ());
			return true;
		}
		return false;
	}
		
	public static void DebugReset() {
		SaveWrapper.SetString(saveKey, "0");
	}
}
