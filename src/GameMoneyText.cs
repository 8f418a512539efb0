/*
 * Shows one currency amount in a UI Text and animates changes to it. When a money-change
 * notification arrives for this currency, the shown number counts from its current value to the
 * new target over `duration` seconds instead of jumping. Awake subscribes to the notification and
 * Start reads the starting amount. Update then advances the count each frame until it reaches the
 * target.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Numerics;

public class GameMoneyText : MonoBehaviour
{
    public GameMoney.TYPE type = GameMoney.TYPE.MONEY;
    public bool IS_DISP_DIRECT_NUM = true;

    private Text selfText;

    private string textBefore = string.Empty;
    private string textAfter = string.Empty;

    /// <summary>
    /// Length of the count animation in seconds. If it is 0 or less, the first Update jumps
    /// straight to the target.
    /// </summary>
    private float duration = 0.3f;
    private BigInteger from = 0;
    private BigInteger to = 0;
    private BigInteger currentNum = 0;
    private float timer;
    /// <summary>
    /// While true, Update does nothing; OnGameMoneyChanged sets it false to start a count.
    /// </summary>
    private bool isEnd = true; //数字の変化が終了したか

    BigInteger lastCurrentNum;
    BigInteger addNum;


    void Awake()
    {
        NotificationManager.Instance.Regist("OnGameMoneyChanged", OnGameMoneyChanged);
    }

    void Start()
    {
        selfText = GetComponent<Text>();
        currentNum = GameMoney.Get(type);
        to = currentNum;
        UpdateText();
    }

    void OnGameMoneyChanged(Hashtable hash)
    {
        // A notification without a TYPE key counts as MONEY, so displays for other currencies
        // ignore it.
        GameMoney.TYPE type = (GameMoney.TYPE)(hash.ContainsKey("TYPE") ? hash["TYPE"] : GameMoney.TYPE.MONEY);
        if (type != this.type)
        {
            return;
        }

        // The VALUE key, when present, is the new target; otherwise the amount is read again from
        // GameMoney. Starting from currentNum means a change that arrives mid-count carries on
        // from the value already on screen.
        to = hash.ContainsKey("VALUE") ? (BigInteger)hash["VALUE"] : GameMoney.Get(this.type);
        from = currentNum;
        timer = 0;
        isEnd = false;
    }

    void Update()
    {
        ExecTextChange();
    }

    //数据变化的演出
    private void ExecTextChange()
    {
        if (isEnd)
        {
            return;
        }

        timer += Time.deltaTime;

        if (timer >= duration)
        {
            currentNum = to;
        }
        else
        {
            lastCurrentNum = currentNum;

            // Progress is cut to whole percent before scaling. Example: from 0 to 1000 with
            // duration 0.3 at timer 0.15 gives 50, so addNum = 1000*50/100 = 500.
            addNum = (to - from) * new BigInteger((int)(timer / duration * 100)) / 100;

            currentNum = from + addNum;

            // Forces at least one unit of movement per frame toward the target. Example: from 0 to
            // 5 at 16% gives 5*16/100 = 0, so currentNum is bumped to 1.
            if (to > currentNum && lastCurrentNum >= currentNum)
            {
                currentNum = lastCurrentNum + 1;
            }
            if (to < currentNum && lastCurrentNum <= currentNum)
            {
                currentNum = lastCurrentNum - 1;
            }
        }

        // Reaching the target by either branch ends the count and pins the timer.
        if (currentNum == to)
        {
            timer = duration;
            isEnd = true;
        }

        UpdateText();
    }

    private void UpdateText()
    {
        if (IS_DISP_DIRECT_NUM)
        {
            selfText.text = textBefore + currentNum.ToString() + textAfter;
        }
        else
        {
            selfText.text = textBefore + NumStringConverter.NumConvertToDispString(currentNum) + textAfter;
        }
    }

    public void SetDuration(float newDuration)
    {
        duration = newDuration;
    }

}
