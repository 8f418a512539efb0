/*
 * Serializable save record for one skill's frame, number, id and level.
 */
using System;


[Serializable]
public class SkillSaveData
{
    public int skillFrameId;
    public int skillNo;
    public int skillId;
    public int lv;
  
}
