/*
 * Opens the offer wall placement through OfferWallService, identifying the player by the saved
 * user id as a string; the singleton survives scene loads.
 */
using UnityEngine;
using OfferWall;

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
	/// オファーウォールを表示
	/// </summary>
	public void ShowOfferWall()
	{
		OfferWallService.Show(OFFER_WALL_PLACEMENT, GlobalSaveDataManager.Instance.GetUserId().ToString());
	}
}
