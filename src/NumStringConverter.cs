/*
 * Formats numbers for display from the leading digits of the decimal string plus a unit chosen by
 * NumUnitMasterManager; the int and float overloads funnel into the BigInteger one.
 */
using System.Text;
using System.Numerics;
using UnityEngine;

/// <summary>
/// 数値をいい感じの文字列に変えるやつ
/// </summary>
public class NumStringConverter : MonoBehaviour {

	private static StringBuilder stringBuilder = new StringBuilder ();

	/// <summary>
	/// 数値から単位を取得して文字列にして返す
	/// </summary>
	/// <returns>The convert to display string.</returns>
	/// <param name="num">Number.</param>
	public static string NumConvertToDispString (BigInteger num)
	{
		stringBuilder.Length = 0;
		//頭から取得して利用する
		string baseStr = num.ToString();
		NumUnitData unitData = NumUnitMasterManager.Instance.GetNumUnitData (baseStr);
		// Example: for "1234567" with topCharaNum 1 and underCharaNum 2 this builds "1.23"
		// followed by the unit.
		stringBuilder.Append (baseStr.Substring (0, unitData.topCharaNum));
		if (unitData.underCharaNum > 0) {
			stringBuilder.Append (".").Append (baseStr.Substring (unitData.topCharaNum, unitData.underCharaNum));
		}
		stringBuilder.Append (unitData.unit);
		return stringBuilder.ToString ();
	}

	public static string NumConvertToDispString (int num)
	{
		return NumConvertToDispString (new BigInteger (num));
	}

	public static string NumConvertToDispString (float num)
	{
		// Values below 1000 keep one decimal, so 12.34 gives "12.3"; larger values are truncated
		// to int first.
		if (num < 1000) {
			return num.ToString ("F1");
		}
		return NumConvertToDispString ((int)num);
	}
}
