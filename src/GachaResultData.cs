/// <summary>
/// Holds a gacha content entry plus optional duplicate-reward settings, defaulting to off, zero and
/// GOD_BALL.
/// </summary>
public class GachaResultData {
    public GachaContentsMaster  gachaContentsMaster;
	
	public bool					isChangeDuplicateReward		= false;
	public int 					duplicateRewardNum			= 0;
	public GameMoney.TYPE		duplicateRewardType			= GameMoney.TYPE.GOD_BALL;
}
