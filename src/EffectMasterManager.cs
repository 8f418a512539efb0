/*
 * Turns effect rows into EffectData for a given level. Each holds a scaled argument and duration,
 * an open state, a localized description naming the condition target, and texts for the gain at
 * the next level. Names come from StringMasterManager, while skill, servant and attribute names
 * are fetched through their own managers. EffectData is the record that holds the result.
 */
using UnityEngine;
using System.Collections.Generic;

public class EffectMasterManager : MasterManager
{
    static EffectMasterManager _instance = null;
    EffectMasterTable table;

    public static EffectMasterManager Instance
    {
        get
        {
            if (_instance == null)
            {
                //シーン上のGameObjectへアタッチ
                _instance = new GameObject("EffectMasterManager").AddComponent<EffectMasterManager>();
                DontDestroyOnLoad(_instance.gameObject);
            }

            return _instance;
        }
    }

    private void Awake()
    {
        table = (EffectMasterTable)AssetBundleManager.Instance.LoadBundleDataForScriptableObject("EffectMasterTable");
    }

    /// <summary>
    /// One effect id may own several rows. Each becomes one EffectData at the same level, in table
    /// order, and lv defaults to 1.
    /// </summary>
    public List<EffectData> GetEffectDataList(int effectId, int lv = 1)
    {
        List<EffectData> list = new List<EffectData>();
        for (int i = 0; i < table.All.Count; i++)
        {
            var master = table.All[i];
            if (effectId == master.effect_id)
            {
                list.Add(GetEffectData(master, lv));
            }
        }
        return list;
    }

    /// <summary>
    /// Builds the whole list and keeps only the first entry; a miss gives a new empty EffectData.
    /// </summary>
    public EffectData GetFirstEffectData(int effectId, int lv)
    {
        List<EffectData> list = GetEffectDataList(effectId, lv);
        if (list.Count > 0)
        {
            return list[0];
        }
        return new EffectData();
    }

    EffectData GetEffectData(EffectMaster master, int lv)
    {
        var retData = new EffectData();

        retData.is_open = lv >= master.open_lv;
        retData.effect_id = master.effect_id;
        retData.effect_type = master.effect_type;

        // Levels count from the open level: the bonus steps are lv - 1 - max(0, open_lv - 1),
        // floored at 0. Example: open_lv 3 at lv 5 gives 2 steps, so the result is base + 2 ×
        // coef. At lv 3 or below it is just base, and with open_lv 0 or 1 the steps are lv - 1.
        retData.effect_arg = master.effect_arg_base + master.effect_arg_lv_coef * Mathf.Max(0, lv - 1 - Mathf.Max(0, master.open_lv - 1));
        retData.effect_condition_type = master.effect_condition_type;
        retData.effect_condition_type_arg = master.effect_condition_type_arg;
        // The duration scales by the same steps as the argument.
        retData.effect_sec = master.effect_sec_base + master.effect_sec_lv_coef * Mathf.Max(0, lv - 1 - Mathf.Max(0, master.open_lv - 1));

        var condition_name = string.Empty;
        // The condition type picks which manager names the condition target. day_of_the_week and
        // unknown types leave the name empty.
        switch (master.effect_condition_type)
        {
            case "skill":
                condition_name = StringMasterManager.Instance.Get(SkillMasterManager.Instance.Get(master.effect_condition_type_arg).name_key);
                break;
            case "servant":
                condition_name = StringMasterManager.Instance.Get(ServantMasterManager.Instance.Get(master.effect_condition_type_arg).name_key);
                break;
            case "day_of_the_week":
                break;
            case "attribute":
                condition_name = AttributeMasterManager.Instance.GetNameString(AttributeMasterManager.TYPE.ATTRIBUTE, master.effect_condition_type_arg);
                break;
            case "battle_type":
                condition_name = AttributeMasterManager.Instance.GetNameString(AttributeMasterManager.TYPE.BATTLE_TYPE, master.effect_condition_type_arg);
                break;
            default:
                break;
        }
        // The description key receives the argument, the duration and the condition name as its
        // three values.
        retData.description = StringMasterManager.Instance.Get(master.desc_key, retData.effect_arg.ToString(), retData.effect_sec.ToString(), condition_name);

        // Below the open level, a note with the required level is appended to the description.
        if (master.open_lv > lv)
        {
            retData.description += StringMasterManager.Instance.Get("UI_EFFECT_RELEASE_BY_LV", master.open_lv);
        }

        // Next-level texts are built only for a nonzero level at or above the open level, and only
        // when at least one coefficient is nonzero. Otherwise next_lv_param_text is emptied and
        // up_num_text is left unset.
        if (lv != 0 && (master.effect_arg_lv_coef != 0f || master.effect_sec_lv_coef != 0f) && lv >= master.open_lv)
        {
            string prefix = string.Empty;
            // The argument coefficient takes precedence, and the duration coefficient is used only
            // when the argument does not scale. next_lv_param_text shows the value one step up.
            if (master.effect_arg_lv_coef != 0f)
            {
                prefix = master.effect_arg_lv_coef.ToString();
                retData.next_lv_param_text = StringMasterManager.Instance.Get(master.up_num_key,
                                                                              (retData.effect_arg + master.effect_arg_lv_coef).ToString());
            }
            else
            {
                prefix = master.effect_sec_lv_coef.ToString();
                retData.next_lv_param_text = StringMasterManager.Instance.Get(master.up_num_key,
                                                                              (retData.effect_sec + master.effect_sec_lv_coef).ToString());
            }

            retData.up_num_text = StringMasterManager.Instance.Get(master.up_num_key, prefix);
            // The sign is taken from the argument coefficient. In the duration branch that
            // coefficient is 0, so a plus is added there as well.
            if (master.effect_arg_lv_coef >= 0f)
            {
                retData.up_num_text = "+" + retData.up_num_text;
            }
        }
        else
        {
            retData.next_lv_param_text = string.Empty;
        }

        return retData;
    }
}

/// <summary>
/// Per-level view of one effect row as filled in by GetEffectData. is_open is false while lv is
/// below the row's open level.
/// </summary>
public class EffectData : MasterBase
{
    public int effect_id;

    public string description;
    public string up_num_text;
    public string next_lv_param_text;

    public string effect_type;
    public float effect_arg;
    public string effect_condition_type;
    public int effect_condition_type_arg;
    public float effect_sec;
    public bool is_open;
}
