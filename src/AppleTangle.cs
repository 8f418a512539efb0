/// <summary>
/// App Store のレシート検証データ (ストアの鍵はこのビルドに含めない)
/// </summary>
public class AppleTangle
{
	public static byte[] Data()
	{
		return new byte[0];
	}
}
