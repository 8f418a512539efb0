using System.Numerics;

/// <summary>
/// BigInteger の計算補助
/// </summary>
public static class BigIntegerHelper
{
	const long MAX_DENOMINATOR = 1000000000000000000;

	/// <summary>
	/// BigInteger に float を掛ける。float を10進の分数 (分子/10^n) にして整数で計算する (小数点以下切り捨て)
	/// </summary>
	public static BigInteger MultipleFloat(BigInteger value, float multiplier)
	{
		decimal numerator = (decimal)multiplier;
		long denominator = 1;
		while (numerator != decimal.Truncate(numerator) && denominator < MAX_DENOMINATOR)
		{
			numerator *= 10;
			denominator *= 10;
		}
		return value * (long)decimal.Truncate(numerator) / denominator;
	}
}
