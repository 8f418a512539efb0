/// <summary>
/// Holds mutable per-instance values alongside a ServantMaster reference, with no logic; the effect
/// list starts empty, not null.
/// </summary>
public class UserServantData
{
    public ServantMaster masterData;
    public int lv;
    public float attack;
    public System.Collections.Generic.List<EffectData> effectDataList = new System.Collections.Generic.List<EffectData>();
    public int limitBreakCount;
    public int maxLv;
}
