/*
 * Runs one skill slot on the stage. After SetSkillData, the charge is measured against a last-use
 * timestamp kept through SaveWrapper under a key built from the current dungeon and the skill
 * frame, so charging goes on even while this object is not updating. Update polls that charge at
 * an interval until it completes, which makes the button interactable. A click starts the skill:
 * it records the use time, spawns effects and applies the effect by type. While the skill runs,
 * its time is counted with StageTimer deltas. At the end, the use time is recorded again, the
 * charge length is reread and the effect or summon is removed. One StringBuilder is shared by the
 * timer text and the save key, and each use clears it first.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SkillButton : MonoBehaviour
{
    /// セーブキー
    private const string SKILL_LAST_USE_DATE_SAVE_KEY = "SKILL_LAST_USE_DATE_SAVE_KEY";

    public Button execButton;
    public Image iconImage;
    public Image timerImage;
    public Text timerText;

    public GameObject skillEffectChargePrefab;
    public GameObject skillEffectStartPrefab;
    public GameObject skillEffectUsingPrefab;

    /// <summary>
    /// Null until SetSkillData; Update, the charge queries and the save key all depend on it.
    /// </summary>
    private SkillData skillData;

    /// チャージ（クールタイム）更新インターバル
    private float chargeTimerUpdateInterval = 1f;
    /// <summary>
    /// Accumulates Time.deltaTime between charge polls and is zeroed after each poll.
    /// </summary>
    private float updateTimer;
    /// 効果時間
    private float duringSkillTimer;

    /// スキル使用可能状態か
    private bool isSkillAvailable;
    /// スキル使用中状態か
    private bool isDuringSkill;

    /// スキル効果時間
    private float skillEffectSec;
    /// スキルチャージ時間
    private double skillChargeSec;

    /// <summary>
    /// Cache of the last whole second shown; remaining seconds are always at least 1, so setting it
    /// to 0 forces the next text rebuild.
    /// </summary>
    private int lastRemainIntSec;
    private int lastChargeIntSec;
    
    private GameObject skillEffectUsingObj;
    private GameObject summonObj;

	/// <summary>
	/// Shared by the charge and effect phases, so switching phase only rewrites the label when the
	/// string differs.
	/// </summary>
	private string tempTimerText = string.Empty;
    private StringBuilder stringBuilder = new StringBuilder();
    private Hashtable logArgHash = new Hashtable();

    void Awake()
    {
        // The slot stays hidden and unclickable until SetSkillData activates it.
        execButton.interactable = false;
        gameObject.SetActive(false);
    }

	public void Reset()
	{
		// The stored timestamp is cleared before skillData is dropped, because the save key is
		// built from skillData.saveData.
		if(skillData != null)
		{
			ClearLastSkillUseDate ();
		}
		skillData = null;
		execButton.interactable = false;	
		gameObject.SetActive(false);
	}


    //スキルデータのセット
    public void SetSkillData(SkillData _skillData)
    {
        // Reassigning the same skill id only swaps the data object; the icon, charge length, poll
        // interval and log arguments stay as they were.
        if (skillData != null && skillData.masterData.skill_id == _skillData.masterData.skill_id)
        {
            this.skillData = _skillData;
            return;
        }

        // A running skill is ended first, so its effect is removed under its own skill id.
        if (isDuringSkill && skillData != null)
        {
            EndSkill();
        }

        gameObject.SetActive(true);
        this.skillData = _skillData;

        iconImage.sprite = Resources.Load<Sprite>("Sprite/skill_icon/" + skillData.masterData.icon_sprite);        

        UpdateSkillChargeSec();
        // Passing false means a slot that is already charged becomes available without spawning
        // the charge-complete effect.
        UpdateChargingSkillState(false);

        // Example: a 90 s charge is polled once per second, a 30 s charge every 0.1 s.
        if (skillData.masterData.charge_sec > 60)
        {
            this.chargeTimerUpdateInterval = 1f;
        }
        else
        {
            this.chargeTimerUpdateInterval = 0.1f;
        }

        this.logArgHash = new Hashtable();
        logArgHash.Add("skillId", skillData.masterData.skill_id);
    }


    void Update()
    {
        if (this.skillData == null)
        {
            return;
        }

        if (isDuringSkill)
        {
            UpdateDuringSkillState();
        }
        else
        {
            // Once the charge completes, polling stops until StartSkill or EndSkill clears
            // isSkillAvailable again.
            if (isSkillAvailable == false)
            {
                updateTimer += Time.deltaTime;
                if (updateTimer >= this.chargeTimerUpdateInterval)
                {
                    UpdateChargingSkillState();
                    updateTimer = 0;
                }
            }
        }
    }

    //スキルを使い始めた場合の値更新
    private void UpdateDuringSkillState()
    {
        // Counted with the stage clock rather than Time.deltaTime; a negative running total is
        // clamped to zero.
        duringSkillTimer += (float)StageTimer.Instance.GetDeltaTime();
        if (duringSkillTimer < 0)
        {
            duringSkillTimer = 0;
        }
        float remainSec = skillEffectSec - duringSkillTimer;
        if (remainSec < 0)
        {
            remainSec = 0;
        }
        // Example: a 10 s effect with 3.2 s elapsed leaves 6.8 s, a fill of 0.68 and the label
        // 00:07.
        timerImage.fillAmount = remainSec / skillEffectSec;

        if (remainSec <= 0)
        {
            EndSkill();
        }
        int remainIntSec = (int)remainSec + 1;//画面に表示する整数値に切り上げ
        if (remainIntSec == lastRemainIntSec) //文字列の更新が不要か確認
        {
            return;
        }
        lastRemainIntSec = remainIntSec;
        this.stringBuilder.Length = 0;
        this.stringBuilder.Append((remainIntSec / 60).ToString("D2")).Append(":").Append((remainIntSec % 60).ToString("D2"));
        string timeString = this.stringBuilder.ToString();
        if (timeString != tempTimerText)
        {
            tempTimerText = timeString;
            timerText.text = tempTimerText;
        }
    }

    //スキルのチャージ状態時の値更新
    private void UpdateChargingSkillState(bool isDispChargeEffect = true)
    {
        // Elapsed time comes from the saved timestamp, not from a frame counter, so it includes
        // time spent away.
        double elapsedSec = GetPassedSecFromLastSkillUseDate();
        double remainSec = skillChargeSec - elapsedSec;
        if (remainSec < 0)
        {
            remainSec = 0;
        }

        // Example: a 90 s charge with 30.5 s elapsed leaves 59.5 s, shown as 01:00 with a fill of
        // 30.5 / 90, about 0.34.
        if (remainSec == 0) //チャージ完了
        {
            this.timerText.text = string.Empty;
            this.isSkillAvailable = true;
            this.execButton.interactable = true;

            // From Update this is reached only on the first poll that finds the charge done,
            // because polling stops once isSkillAvailable is set.
            if (isDispChargeEffect) //チャージ完了後最初の１回だけ
            {
                GameObject go = ObjectPool.instance.GetGameObject(skillEffectChargePrefab, this.transform.position);
                go.transform.SetParent(this.transform, true);
            }
        }
        else
        {
            if (execButton.interactable)
            {
                execButton.interactable = false;
            }

            isSkillAvailable = false;
            int remainIntSec = (int)remainSec + 1;//画面に表示する整数値に切り上げ
            if (remainIntSec != lastChargeIntSec) //文字列の更新が不要か確認
            {
                lastChargeIntSec = remainIntSec;
                this.stringBuilder.Length = 0;
                this.stringBuilder.Append((remainIntSec / 60).ToString("D2")).Append(":").Append((remainIntSec % 60).ToString("D2"));
                string timeString = this.stringBuilder.ToString();
                if (timeString != tempTimerText)
                {
                    tempTimerText = timeString;
                    timerText.text = tempTimerText;
                }
            }
        }
        //チャージ進捗ゲージ（クールタイムは逆回転）
        timerImage.fillAmount = (float)((this.skillChargeSec - remainSec) / this.skillChargeSec);
    }

    public void OnButtonClick()
    {
        // Taps are ignored while the stage state disallows UI taps, even when the skill is
        // charged.
        if (!StageStateManager.Instance.IsEnable(StageStateManager.TYPE.STAGE_UI_TAP))
        {
            return;
        }

        if (this.isSkillAvailable)
        {
            StartSkill();
        }
    }

    private void StartSkill()
    {
        isSkillAvailable = false;
        isDuringSkill = true;

        this.skillEffectSec = StatusManager.Instance.GetSkillEffectSec(this.skillData);
        this.duringSkillTimer = 0;
        // Zeroing the cache forces the first UpdateDuringSkillState call to write the label.
        this.lastRemainIntSec = 0;

        /// 最終発動日更新
        UpdateLastSkillUseDate();

        /// ログに保存する
        LogManager.Instance.AddLog(LogManager.LOG_TYPE.SKILL, 1, this.logArgHash);

		AudioManager.Instance.PlaySe ("flash", 1.0f);

        /// スキル開始用のエフェクトを生成
        GameObject go = ObjectPool.instance.GetGameObject(skillEffectStartPrefab, this.transform.position);
        go.transform.SetParent(this.transform, true);

        // スキルエフェクト
        GameObject effectPrefab = null;
        if (this.skillData.masterData.effect_prefab != string.Empty)
        {
            effectPrefab = Instantiate(Resources.Load<GameObject>("Prefab/skill_effect/" + this.skillData.masterData.effect_prefab));
        }

        // Kept in a field so EndSkill can return it to the pool.
        skillEffectUsingObj = ObjectPool.instance.GetGameObject(skillEffectUsingPrefab, this.transform.position);
        skillEffectUsingObj.transform.SetParent(this.transform, true);

        switch (this.skillData.effectData.effect_type)
        {
            case "EXEC_PER_DAMAGE": //攻撃力を減らす
            case "EXEC_HP_PER_DAMAGE": //回復にダメージを与える
                // The damage effects are applied after a 0.5 s coroutine on this object; Unity
                // stops such coroutines if the object is deactivated first.
                StartCoroutine(Delay(0.5f, () => 
                {
                    //爆弾SE
                    AudioManager.Instance.PlaySe("cannon1", 1.0f);
                    //パンチ
                    AudioManager.Instance.PlaySe("punch-high2", 1.0f);
                    StatusManager.Instance.ExecEffect(skillData.effectData);
                }));
                break;
            case "EXEC_CHANGE_BALL_TO_CRITICAL_BALL": //ボールをクリティカルボールに変換する
                // These effect types are applied once through ExecEffect, so EndSkill has nothing
                // to undo for them.
                StatusManager.Instance.ExecEffect(skillData.effectData);
                break;
            case "EXEC_CHANGE_COIN_TO_CRITICAL_BALL": //コインをクリティカルボールに変換する
                StatusManager.Instance.ExecEffect(skillData.effectData);
                break;
            case "EXEC_POP_VIDEO_BOX": //動画ガチャを確定で出す
                StatusManager.Instance.ExecEffect(skillData.effectData);
                break;
            case "EXEC_POP_INTERSTITIAL_BOX": //動画終了ガチャを確定で出す
                StatusManager.Instance.ExecEffect(skillData.effectData);
                break;
            case "SUMMON_WEAPON":
                //召喚物生成
                summonObj = Instantiate(Resources.Load("Prefab/summon/" + skillData.effectData.effect_arg)) as GameObject;
                Summon summon = summonObj.GetComponent<Summon>();
                if (summon != null)
                {
                    summon.SetTargetObj(ServantManager.Instance.GetServantAttackTargetObj());
                }
                break;
            default:
                //ステータスにエフェクトを追加
                StatusManager.Instance.AddEffect(StatusEffect.FROM_TYPE.SKILL, skillData.masterData.skill_id, skillData.effectData);
                break;
        }

        /// スキル発動開始のアップデート (after the effects are set up, since a zero effect time ends the skill here)
        UpdateDuringSkillState();
    }

    private void EndSkill()
    {
        isSkillAvailable = false;
        isDuringSkill = false;

        /// 最終発動日更新
        UpdateLastSkillUseDate();

        /// スキル効果時間更新
        UpdateSkillChargeSec();

        // With a zero charge length this immediately marks the skill available and spawns the
        // charge effect.
        UpdateChargingSkillState(true);

        if (skillEffectUsingObj != null)
        {
            ObjectPool.instance.ReleaseGameObject(skillEffectUsingObj);
            skillEffectUsingObj = null;
        }

        switch (this.skillData.effectData.effect_type)
        {
            case "EXEC_PER_DAMAGE": //攻撃力を減らす
                break;
            case "EXEC_HP_PER_DAMAGE": //回復にダメージを与える
                break;
            case "EXEC_CHANGE_BALL_TO_CRITICAL_BALL": //ボールをクリティカルボールに変換する
                break;
            case "EXEC_CHANGE_COIN_TO_CRITICAL_BALL": //コインをクリティカルボールに変換する
                break;
            case "EXEC_POP_VIDEO_BOX": //動画ガチャを確定で出す
                break;
            case "EXEC_POP_INTERSTITIAL_BOX": //動画終了ガチャを確定で出す
                break;
            case "SUMMON_WEAPON": //召喚物生成
                if (summonObj != null)
                {
                    Summon summon = summonObj.GetComponent<Summon>();
                    if (summon != null)
                    {
                        summon.RemoveFromStage();
                    }
                    summonObj = null;
                }
                break;
            default:
                //ステータスにエフェクトを削除
                StatusManager.Instance.RemoveEffect(StatusEffect.FROM_TYPE.SKILL, skillData.masterData.skill_id);
                break;
        }
    }

	//スキルチャージ時間を元に戻す
	public void RecoverChargeSec ()
	{
		// Clears the stored last-use timestamp for the current dungeon and frame key; without
		// skill data nothing happens.
		if(this.skillData != null)
		{ 
		SaveWrapper.ResetDate (GetSkillLastUseDateSaveKey ());
		}
	}

	//スキルチャージ残り時間を秒で取得
	public double GetSkillChargeRemainSec()
	{
		if(this.skillData == null)
		{
			return 0;
		}
		// Reads the charge length fresh from StatusManager rather than the cached skillChargeSec,
		// and returns 0 when no skill is set.
		float maxChargeSec = StatusManager.Instance.GetSkillChargeSec(this.skillData);
		double elapsedSec = GetPassedSecFromLastSkillUseDate();
		double remainSec = maxChargeSec - elapsedSec;
		if (remainSec < 0)
		{
			remainSec = 0;
		}
		return remainSec;
	}

    /// スキルのチャージ量を更新（取得方法がいろんなところにあるから関数化）
    private void UpdateSkillChargeSec()
    {
        this.skillChargeSec = StatusManager.Instance.GetSkillChargeSec(this.skillData);
        // Setting 0 forces the next charge poll to rewrite the label.
        this.lastChargeIntSec = 0; //秒数を変更したため、文字列更新フラグを上げておく。
    }

    //最終発動日から経過した時間
    private double GetPassedSecFromLastSkillUseDate()
    {
        return SaveWrapper.GetPassedSec(GetSkillLastUseDateSaveKey(), false);
    }

    //スキル最終発動日を更新
    private void UpdateLastSkillUseDate()
    {
        SaveWrapper.SetDateNow(GetSkillLastUseDateSaveKey());
    }

    //セーブキーを取得
    private string GetSkillLastUseDateSaveKey()
    {
        //  ダンジョン毎・ルーレットの枠毎にチャージ管理のキーを切り替える
        this.stringBuilder.Length = 0; //string.Format禁止のため文字列操作はStringBuilderを使う
        // Example: dungeon 3 and frame 2 give SKILL_LAST_USE_DATE_SAVE_KEY_3_2; the skill id is
        // not part of the key, so a new skill in the same frame and dungeon reads the same
        // timestamp.
        this.stringBuilder.Append(SKILL_LAST_USE_DATE_SAVE_KEY).Append("_").Append(GlobalSaveDataManager.Instance.GetCurrentDungeonId().ToString()).Append("_").Append(this.skillData.saveData.skillFrameId.ToString());
        return this.stringBuilder.ToString();
    }

    private void ClearLastSkillUseDate()
    {
        SaveWrapper.ResetDate(GetSkillLastUseDateSaveKey());
    }

    /// <summary>
    /// Waits in scaled game time through WaitForSeconds, then runs the callback.
    /// </summary>
    private IEnumerator Delay(float delay, Action callback)
    {
        yield return new WaitForSeconds(delay);
        callback();
    }
}
