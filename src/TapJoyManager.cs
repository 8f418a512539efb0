using UnityEngine;

/// <summary>
/// オファーウォール (Tapjoy)
/// </summary>
public class TapJoyManager : MonoBehaviour
{
	private static TapJoyManager _instance;

	public static TapJoyManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new GameObject("TapJoyManager").AddComponent<TapJoyManager>();
				DontDestroyOnLoad(_instance.gameObject);
			}
			return _instance;
		}
	}

	const string OFFER_WALL_PLACEMENT = "offerwall";

	/// <summary>
	/// オファーウォールを表示 (Tapjoy SDK はこのビルドに無いので表示の依頼を記録する)
	/// </summary>
	public void ShowOfferWall()
	{
		EngineHost.Record("offerwall " + OFFER_WALL_PLACEMENT + " user " + GlobalSaveDataManager.Instance.GetUserId());
	}
}
