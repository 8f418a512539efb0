/*
 * Fills one VIP effect row: the title is formatted from the master's rank and required VIP points,
 * and the body is the string looked up by desc_key.
 */
using System.Numerics;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// VIP効果コンテナ
/// </summary>
public class VipEffectContainer : MonoBehaviour {

    /// <summary> タイトルテキスト </summary>
    public Text    titleText;

    /// <summary> 効果文章テキスト </summary>
    public Text    effectText;

    public void SetData( VipMaster master ) {
        titleText.text = StringMasterManager.Instance.Get( "UI_VIP_EFFECT_TITLE", new string[]{ master.rank.ToString(), master.vip_pt.ToString()} );
        
        effectText.text = StringMasterManager.Instance.Get( master.desc_key );
    }
}
