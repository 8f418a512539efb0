/// <summary>
/// Groups a skill's save data, master data and effect data.
/// </summary>
public class SkillData
{
    public SkillSaveData saveData;
    public SkillMaster masterData;
    public EffectData effectData;
 }
