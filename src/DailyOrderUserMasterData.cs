/*
 * Pairs a saved daily mission record with its master row, status and parsed type.
 * UserDailyOrderData is the serializable record kept in each status list.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyOrderUserMasterData {
	public UserDailyOrderData	userData;
	public DailyOrderMaster		masterData;
	public int					status;
	public DailyOrderManager.ORDER_TYPE	orderType;	// ジャンル
}

[System.Serializable]
public class UserDailyOrderData {
	public int		id;
	public int		order_id;
	public string	start_date;
	public int		count;
	
	public UserDailyOrderData() {
	}

}
