/*
 * Runs a tappable reward box that counts down in stage time, blinks faster near the end, and
 * releases itself through ObjectPool if nobody taps it. Tap stops the countdown and blinking,
 * pauses the stage with StopStageState, and then branches by type into an interstitial flow, a
 * share dialog, or a video-ad dialog. The completing paths release the box, report the removal to
 * PopManager, and call ResumeStageState under the same flag name that StopStageState used.
 * OnEnable resets every piece of runtime state, so a reused object starts a fresh countdown each
 * time it is enabled.
 */
using System;
using System.Numerics;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class AdBoxObj : TapObjBase
{
	/// <summary>
	/// Seconds of stage time before an untapped box is released; Blink also measures its final five
	/// seconds against this value.
	/// </summary>
	[SerializeField]
	public float destroySec = 15;
	/// <summary>
	/// Recomputed in Blink from the remaining time before each wait that uses it.
	/// </summary>
	[SerializeField]
	private float blinkInterval = 0.4f;

	/// <summary>
	/// Key used to pause StageTimer and to set the tap-disable flags; ResumeStageState must use the
	/// same key to lift them.
	/// </summary>
	const string STAGE_STATE_FLAG_NAME = "VIDEO_BOX";
    /// <summary>
    /// A separate pause key for video playback, so resuming after the ad does not lift the pause
    /// held by STAGE_STATE_FLAG_NAME.
    /// </summary>
    const string DURING_VIDEO_TIMER_STOP_FLAG = "DURING_VIDEO_TIMER_STOP_FLAG";
    [SerializeField]
	public SpriteRenderer selfSpriteRenderer;
	/// <summary>
	/// The Blink loop runs while this is true; Tap clears it.
	/// </summary>
	[SerializeField]
	private bool isPlayAnimation = true;
	[SerializeField]
	public GameObject openEffectPrefab;
	/// <summary>
	/// Cleared by Tap, which stops the Update countdown and makes later taps return early.
	/// </summary>
	[SerializeField]
	private bool isTimerEnabled = true;

	/// <summary>
	/// Stage-time seconds accumulated since the object was last enabled.
	/// </summary>
	private float timer = 0;
	[SerializeField]
	public AD_BOX_TYPE type;
	[SerializeField]
	public GameObject videoRewardRouletteCanvasPrefab;

	/// <summary>
	/// Translucent white shown for 0.05 s at each blink.
	/// </summary>
	private Color skeltoneColor = new Color(1, 1, 1, 0.3f);
	private Color defaultColor;
	private Vector3 defaultScale = Vector3.one;

	public enum AD_BOX_TYPE
	{
		VIDEO_NORMAL,
		VIDEO_SPECIAL,
		INTERSTITIAL,
		SHARE
	}

	/// <summary>
	/// Captures the inspector colour and scale once. The tweens leave the scale at 0.8 or 1.5, so
	/// OnEnable needs these values to restore the box.
	/// </summary>
	private void Awake()
	{
		defaultColor = selfSpriteRenderer.color;
		defaultScale = transform.localScale;
	}

	/// <summary>
	/// Resets all state because the object can be enabled again after being released, and starts a
	/// new Blink coroutine.
	/// </summary>
	private void OnEnable()
	{
		timer = 0;
		isPlayAnimation = true;
		isTimerEnabled = true;
		selfSpriteRenderer.color = defaultColor;
		transform.localScale = defaultScale;
		StartCoroutine(Blink());
	}

    private void Update()
    {
        if(isTimerEnabled == false)
        {
            return;
        }

		// Counts StageTimer's delta rather than Unity's frame time.
		timer += (float)StageTimer.Instance.GetDeltaTime();
        if(timer >= destroySec)
        {
            // The timeout path passes false to MinusAdBoxObjNum, while the tap flows pass true. It
            // calls no ResumeStageState because nothing was paused.
            ObjectPool.instance.ReleaseGameObject(this.gameObject, 0);
			PopManager.Instance.MinusAdBoxObjNum(type, false);
        }
    }

    /// <summary>
    /// While more than 5 s remain, it only polls every 0.1 s. In the last 5 s it flashes
    /// translucent for 0.05 s, then waits a tenth of the remaining time, so the blinks speed up: 5
    /// s left gives a 0.5 s gap, and 1 s left gives 0.1 s.
    /// </summary>
    private IEnumerator Blink()
	{
		while (isPlayAnimation)
		{
			if(destroySec - timer > 5)
			{
				yield return new WaitForSeconds(0.1f);
			}
			else
			{
				blinkInterval = (destroySec - timer) / 10;
				selfSpriteRenderer.color = skeltoneColor;
				yield return new WaitForSeconds(0.05f);
				selfSpriteRenderer.color = defaultColor;
				yield return new WaitForSeconds(blinkInterval);
			}
		}
		// Runs once Tap has ended the loop, in case the loop stopped while the box was
		// translucent.
		selfSpriteRenderer.color = defaultColor;
	}

	public override void Tap()
	{
		if (!gameObject.activeSelf)
		{
			return;
		}

		// A second tap while a dialog is open lands here, because the flag is cleared just below.
		if (isTimerEnabled == false)
		{
			return;
		}

		isPlayAnimation = false;
		isTimerEnabled = false;
		// Restores the colour in case the tap lands mid-blink.
		selfSpriteRenderer.color = defaultColor;

		// Pauses the stage and blocks taps before any dialog opens; each completing branch below
		// must resume it.
		StopStageState();

		//動画の場合は表示向けのデータを作成しておく
		string rewardText = string.Empty;
		// Computed for every type but read only by the video branches. The drawn entry is kept so
		// the reward popped later matches the text shown now.
		VideoRewardMaster videoRewardMaster = VideoRewardMasterManager.Instance.GetRandomResult("stage");
		BigInteger retentionMoneyPerCoin = StatusManager.Instance.GetVideoBoxMoneyPerCoin(StageManager.Instance.GetCurrentStageMoneyPerCoin());
		Sprite rewardRouletteImage = null;
		switch (type)
		{
			case AD_BOX_TYPE.VIDEO_NORMAL:
				// Shows a range equal to the money per coin times the roulette's minimum and
				// maximum coin counts; for example, 100 per coin with 5 and 20 coins shows the
				// converted strings of 500 and 2000.
				rewardText = StringMasterManager.Instance.Get("UI_VIDEOAD_ROULETTE_DESC", 
					NumStringConverter.NumConvertToDispString(retentionMoneyPerCoin * (BigInteger)VideoRewardMasterManager.Instance.GetMinNum("roulette")),
					NumStringConverter.NumConvertToDispString(retentionMoneyPerCoin * (BigInteger)VideoRewardMasterManager.Instance.GetMaxNum("roulette")));
                rewardRouletteImage = CommonSpriteLoader.Load(GameMoney.TYPE.MONEY, CommonSpriteLoader.SIZE_TYPE.BIG);
				break;
			case AD_BOX_TYPE.VIDEO_SPECIAL:
				// A reward_type other than crystal or relic leaves the text empty and the image
				// null.
				switch (videoRewardMaster.reward_type)
				{
					case "crystal":
						rewardText = StringMasterManager.Instance.Get("UI_VIDEOAD_STAGE_BOX_DESC_FREE",
							StringMasterManager.Instance.Get("DEFINE_CRYSTAL"), videoRewardMaster.reward_arg.ToString());
                        rewardRouletteImage = CommonSpriteLoader.Load(GameMoney.TYPE.IAP_ITEM, CommonSpriteLoader.SIZE_TYPE.BIG);
						break;
					case "relic":
						rewardText = StringMasterManager.Instance.Get("UI_VIDEOAD_STAGE_BOX_DESC_FREE",
							StringMasterManager.Instance.Get("DEFINE_RELIC"), videoRewardMaster.reward_arg.ToString());
                        rewardRouletteImage = CommonSpriteLoader.Load(GameMoney.TYPE.RELIC, CommonSpriteLoader.SIZE_TYPE.BIG);
						break;
				}
				break;
			case AD_BOX_TYPE.INTERSTITIAL:
                //ビデオ広告以外の場合は、次のフローに進む
                ShowInstAd();
                // Returns here because ShowInstAd releases the box and resumes the stage itself.
                return;
			case AD_BOX_TYPE.SHARE:
				ShareMenuDialog dialog = ShareMenuDialog.CreateInstance();
				int sharePriceCrystal = ConstMasterManager.Instance.Get("SHARE_BOX_SKIP_CRYSTAL");
				int shareRewardCoinNum = ConstMasterManager.Instance.Get("SHARE_BOX_REWARD_COIN");
				// The share reward equals the stage's money per coin times the configured coin
				// count.
				BigInteger shareReward = StageManager.Instance.GetCurrentStageMoneyPerCoin() * shareRewardCoinNum;
				dialog.SetRewardMoneyString(NumStringConverter.NumConvertToDispString(shareReward));
				dialog.SetPrice(sharePriceCrystal);
				dialog.Show((ShareMenuDialog.RESULT_TYPE resultType) =>
				{
					// Every result releases the box, and the single ResumeStageState after this
					// switch covers all three results.
					switch (resultType)
					{
						//キャンセルしたらオーブを削除する
						case ShareMenuDialog.RESULT_TYPE.CANCEL:
							ObjectPool.instance.ReleaseGameObject(this.gameObject, 0);
							PopManager.Instance.MinusAdBoxObjNum(type, true);
							break;
						//クリスタル支払いして、オーブを削除し、報酬を出す
						case ShareMenuDialog.RESULT_TYPE.CRYSTAL:
							// If the crystal payment fails the box is released without the reward;
							// the stage is still resumed after the switch.
							if(GameMoney.Use(sharePriceCrystal, GameMoney.TYPE.IAP_ITEM))
							{
                                PlayBoxOpenAnimation(() =>
                                {
                                    ObjectPool.instance.ReleaseGameObject(this.gameObject, 0);
                                    PopManager.Instance.MinusAdBoxObjNum(type, true);
                                    PopManager.Instance.PopRewardObj(PopManager.REWARD_POP_OBJ_TYPE.COIN, shareRewardCoinNum, this.gameObject.transform.position, StageManager.Instance.GetCurrentStageMoneyPerCoin());
                                });
							}
							else
							{
								ObjectPool.instance.ReleaseGameObject(this.gameObject, 0);
								PopManager.Instance.MinusAdBoxObjNum(type, true);
							}
							break;
						case ShareMenuDialog.RESULT_TYPE.SHARE:
							PlayBoxOpenAnimation(() =>
							{
								ObjectPool.instance.ReleaseGameObject(this.gameObject, 0);
								PopManager.Instance.MinusAdBoxObjNum(type, true);
								PopManager.Instance.PopRewardObj(PopManager.REWARD_POP_OBJ_TYPE.COIN, shareRewardCoinNum, this.gameObject.transform.position, StageManager.Instance.GetCurrentStageMoneyPerCoin());
							});
							break;
					}
					ResumeStageState();
				});
				return;
		}

		//ここから動画広告フロー
		VideoBoxMenuDialog menuDialog = VideoBoxMenuDialog.CreateInstance();
		// Cancel is the first entry and the watch button is the second; the callback treats index
		// 2 as the watch button.
		List<string> buttonNameList = new List<string>();
		buttonNameList.Add(StringMasterManager.Instance.Get("UI_BUTTON_CANCEL"));
		buttonNameList.Add(StringMasterManager.Instance.Get("UI_VIDEOAD_SEE_BUTTON"));
		menuDialog.SetData(StringMasterManager.Instance.Get("UI_VIDEOAD_STAGE_BOX_TITLE"), rewardText, buttonNameList, false);
		menuDialog.SetImage(rewardRouletteImage);
		menuDialog.Show((int buttonIndex) =>
		{
			//キャンセルなら戻る
			if(buttonIndex != 2)
			{
				menuDialog.Hide();
				ObjectPool.instance.ReleaseGameObject(this.gameObject);
				PopManager.Instance.MinusAdBoxObjNum(type,true);
				ResumeStageState();
				return;
			}
			//広告があるかのチェック
			AdManager.Instance.IsVideoAdReady((bool isVideoAdReady) =>
			{
				// Returns without hiding the dialog or resuming the stage.
				if(isVideoAdReady == false)
				{
					//無いのであれば何も行わない
					return;
				}

				menuDialog.Hide();
				//動画広告を再生する
                StageTimer.Instance.Pause(DURING_VIDEO_TIMER_STOP_FLAG);
				AdManager.Instance.ShowVideoAd((bool result) =>
				{
                    StageTimer.Instance.Resume(DURING_VIDEO_TIMER_STOP_FLAG);
                    //失敗ならエラー出す
                    if (result == false)
					{
						Dialog.ShowTitleDialog(StringMasterManager.Instance.Get("DIALOG_VIDEO_FAILURE"));
						//ボックスを消す
						ObjectPool.instance.ReleaseGameObject(this.gameObject);
						PopManager.Instance.MinusAdBoxObjNum(type, true);
                        ResumeStageState();
                        return;
					}

                    LogManager.Instance.AddLog(LogManager.LOG_TYPE.VIDEO_BOX);

                    //動画広告とおまけ報酬受け取り
                    switch (type)
					{
						case AD_BOX_TYPE.VIDEO_NORMAL:
							// Coins pop at the per-coin value computed at tap time; freebieNum
							// adds crystals only when it is positive.
							VideoRouletteManager.Instance.StartRoulette(retentionMoneyPerCoin, (coinNum, freebieNum) =>
							{
                                PlayBoxOpenAnimation(() =>
                                {
                                    PopManager.Instance.PopRewardObj(PopManager.REWARD_POP_OBJ_TYPE.COIN, coinNum, this.gameObject.transform.position, retentionMoneyPerCoin);

                                    if (freebieNum > 0)
                                    {
                                        PopManager.Instance.PopRewardObj(PopManager.REWARD_POP_OBJ_TYPE.CRYSTAL, freebieNum, this.gameObject.transform.position, null);
                                    }

                                    ObjectPool.instance.ReleaseGameObject(this.gameObject);
                                    PopManager.Instance.MinusAdBoxObjNum(type, true);
                                    ResumeStageState();
                                });
                                // Sent when the roulette reports, without waiting for the open
                                // animation.
                                AnalyticsManager.Instance.SendEvent("SeeRewardAd", "type", "video_normal", AnalyticsManager.SEND_TYPE.ALL);
                            });
							break;
						case AD_BOX_TYPE.VIDEO_SPECIAL:
							MenuDialog doneDialog = MenuDialog.CreateInstance();
							// Reuses the list, now holding only the single confirm button.
							buttonNameList.Clear();
							buttonNameList.Add(StringMasterManager.Instance.Get("UI_VIDEOAD_RESULT_BUTTON_TEXT"));
							doneDialog.SetData
							(
								string.Empty, StringMasterManager.Instance.Get("UI_VIDEOAD_STAGE_BOX_TITLE_AFTER"), buttonNameList, false
							);
							// Any button proceeds to the reward.
							doneDialog.Show((int buttonIndex2) =>
							{
                                PlayBoxOpenAnimation(() =>
                                {
                                    switch (videoRewardMaster.reward_type)
                                    {
                                        case "crystal":
                                            PopManager.Instance.PopRewardObj(PopManager.REWARD_POP_OBJ_TYPE.CRYSTAL, videoRewardMaster.reward_arg, this.gameObject.transform.position, null);
                                            break;
                                        case "relic":
                                            PopManager.Instance.PopRewardObj(PopManager.REWARD_POP_OBJ_TYPE.RELIC, videoRewardMaster.reward_arg, this.gameObject.transform.position, null);
                                            break;
                                    }

                                    ObjectPool.instance.ReleaseGameObject(this.gameObject);
                                    PopManager.Instance.MinusAdBoxObjNum(type, true);
                                    ResumeStageState();
                                });
                                AnalyticsManager.Instance.SendEvent("SeeRewardAd", "type", "video_special", AnalyticsManager.SEND_TYPE.ALL);
							});
							break;
					}
				});
			});
		});
	}

    /// <summary>
    /// Plays a short squash, then shows the interstitial if one is ready; otherwise it asks to
    /// retry. With the threshold at 1, every retry calls ChangeInstAdType and passes 0 on.
    /// </summary>
    private void ShowInstAd(int retryCount = 0)
    {
        var boxType = AD_BOX_TYPE.INTERSTITIAL;
        PlayInstStartAnimation(() =>
        {
            // Random.Range with ints excludes the upper bound, so this yields 1 to 3 coins.
            var coinNum = UnityEngine.Random.Range(0, 3) + 1;

            //広告が再生できるか
            if (AdManager.Instance.IsInstReady())
            {
                //動画広告を再生する
                AdManager.Instance.ShowInterstitial(() =>
                {
                    PlayBoxOpenAnimation(() =>
                    {
                        ObjectPool.instance.ReleaseGameObject(this.gameObject);
                        PopManager.Instance.MinusAdBoxObjNum(boxType, true);
                        PopManager.Instance.PopRewardObj(PopManager.REWARD_POP_OBJ_TYPE.COIN, coinNum, this.gameObject.transform.position, StageManager.Instance.GetCurrentStageMoneyPerCoin());
                    });
                    LogManager.Instance.AddLog(LogManager.LOG_TYPE.INTERSTITIAL_BOX);
                    AnalyticsManager.Instance.SendEvent("SeeRewardAd", "type", "interstitial", AnalyticsManager.SEND_TYPE.ALL);
                });
                // Called right after ShowInterstitial is requested, not inside its callback, so
                // the stage resumes before the ad reports back.
                ResumeStageState();
            }
            else
            {
                var dialog = MenuDialog.CreateInstance();
                dialog.SetDataOkCancelDialog(string.Empty, StringMasterManager.Instance.Get("UI_DIALOG_INST_LOAD_FAILURE"));
                dialog.Show((int buttonIndex) =>
                {
                    // Index 2 is the OK button and retries; any other answer releases the box and
                    // resumes the stage.
                    if (buttonIndex == 2)
                    {
                        retryCount++;
                        if (retryCount >= 1)
                        {
                            AdManager.Instance.ChangeInstAdType();
                            retryCount = 0;
                        }
                        ShowInstAd(retryCount);
                    }
                    else
                    {
                        ObjectPool.instance.ReleaseGameObject(this.gameObject);
                        PopManager.Instance.MinusAdBoxObjNum(boxType, true);
                        ResumeStageState();
                    }
                });
            }
        });
    }

	/// <summary>
	/// Scales to 0.6, then to 0.8, 0.1 s each, and invokes the callback after the second tween
	/// completes.
	/// </summary>
	private void PlayInstStartAnimation(Action callback)
	{
		transform.DOScale(0.6f, 0.1f).OnComplete(() => 
		{ 
			transform.DOScale(0.8f, 0.1f).OnComplete(() =>
			{
				callback();
			});
		});
	}
	
	/// <summary>
	/// Rocks the box to +18°, -18° and back three times, then returns it to 0°, each step taking
	/// 0.08 s. After a 0.2 s delay it shrinks to 0.5, spawns the effect, and bounces to 1.5, so the
	/// callback fires after about 0.96 s.
	/// </summary>
	private void PlayBoxOpenAnimation(Action callback)
    {
        var rotation0 = Vector3.zero;
        var rotation1 = new Vector3(0, 0, 18);
        var rotation2 = new Vector3(0, 0, -18);
        var duration = 0.08f;

        transform.DOLocalRotate(rotation1, duration).OnComplete(() =>
        {
            transform.DOLocalRotate(rotation2, duration).OnComplete(() =>
            {
                transform.DOLocalRotate(rotation1, duration).OnComplete(() =>
                {
                    transform.DOLocalRotate(rotation2, duration).OnComplete(() =>
                    {
                        transform.DOLocalRotate(rotation1, duration).OnComplete(() =>
                        {
                            transform.DOLocalRotate(rotation2, duration).OnComplete(() =>
                            {
                                transform.DOLocalRotate(rotation0, duration).OnComplete(() =>
                                {
                                    transform.DOScale(0.5f, 0.1f).SetDelay(0.2f).OnComplete(() =>
                                    {
                                        Instantiate(openEffectPrefab, transform.position, Quaternion.identity);
                                        transform.DOScale(1.5f, 0.1f).SetEase(Ease.OutBounce).OnComplete(() => { callback(); });
                                    });
                                });
                            });
                        });
                    });
                });
            });
        });
    }

    /// <summary>
    /// Pauses the stage timer and disables stage UI, stage object and global menu taps, all under
    /// one key.
    /// </summary>
    private void StopStageState()
    {
        StageTimer.Instance.Pause(STAGE_STATE_FLAG_NAME);
        StageStateManager.Instance.SetDisableFlag(StageStateManager.TYPE.STAGE_UI_TAP, STAGE_STATE_FLAG_NAME);
        StageStateManager.Instance.SetDisableFlag(StageStateManager.TYPE.STAGE_OBJ_TAP, STAGE_STATE_FLAG_NAME);
        StageStateManager.Instance.SetDisableFlag(StageStateManager.TYPE.GLOBAL_MENU_TAP, STAGE_STATE_FLAG_NAME);
    }

    /// <summary>
    /// Lifts the same pause and the same three disable flags; the order of clearing differs but
    /// covers each flag.
    /// </summary>
    private void ResumeStageState()
    {
        StageTimer.Instance.Resume(STAGE_STATE_FLAG_NAME);
        StageStateManager.Instance.ClearDisableFlag(StageStateManager.TYPE.STAGE_OBJ_TAP, STAGE_STATE_FLAG_NAME);
        StageStateManager.Instance.ClearDisableFlag(StageStateManager.TYPE.STAGE_UI_TAP, STAGE_STATE_FLAG_NAME);
        StageStateManager.Instance.ClearDisableFlag(StageStateManager.TYPE.GLOBAL_MENU_TAP, STAGE_STATE_FLAG_NAME);
    }
}
