using UnityEngine;

/// <summary>
/// Holds three integer fields, each zero until assigned; no methods.
/// </summary>
public class PopWeightData
{
    public int nomralBallPopWeight;
    public int criticalBallPopWeight;
    public int coinPopWeight;
}
