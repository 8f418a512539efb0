/// <summary>
/// Google Play のレシート検証データ (ストアの鍵はこのビルドに含めない)
/// </summary>
public class GooglePlayTangle
{
	public static byte[] Data()
	{
		return new byte[0];
	}
}
