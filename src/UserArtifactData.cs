/*
 * Per-artifact player state: master data, level, mix count and effect list.
 */
using System.Collections.Generic;

public class UserArtifactData
{
    public ArtifactMaster masterData;
    //Lvと何度も錬成したか
    public int lv;
    public int mixCount;
    public List<EffectData> effectDataList = new List<EffectData>();
}
