/// <summary>
/// ResourceTableMaster の resource_type の値
/// </summary>
public class ResourceTableManager
{
	/// <summary>
	/// Constant strings matched against the resource_type field; because they are consts, they can
	/// serve as switch case labels.
	/// </summary>
	public static class RESOURCE_TYPE
	{
		public const string CRYSTAL = "CRYSTAL";
		public const string GOD_BALL = "GOD_BALL";
		public const string RELIC = "RELIC";
		public const string GOD_JUICE = "GOD_JUICE";
		public const string DUNGEON_PT = "DUNGEON_PT";
		public const string VIP_PT = "VIP_PT";
		public const string MATERIAL = "MATERIAL";
	}
}
