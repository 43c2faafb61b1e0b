/*
 * Stores sunshine up to a cap set by Init, keeps the amount in PlayerPrefs, and lets the player
 * collect it with a click. AddSunshine clamps additions, resizes the icon by fill ratio and
 * returns what didn't fit. Collecting posts the stored amount to the server and opens the collect
 * dialog; on success the store is emptied and the reward flies to the accelerate button. During
 * tutorial step 3 the click skips the server and only flies the stored amount.
 */
using UnityEngine;
using UnityEngine.UI;

public class BigSunshine : MonoBehaviour
{

    public Image icon;
    public float valueMAX;
    private float sunNum;
    public Text numText;

    /// <summary>
    /// 阳光的数量
    /// </summary>
    public float SunNum
    {
        get
        {
            // Reloaded from PlayerPrefs on every read, keyed by this object's sibling index, so
            // each sibling keeps its own amount and reordering siblings changes which stored
            // amount it sees.
            sunNum = PlayerPrefs.GetFloat("sunNum" + transform.GetSiblingIndex(), 0);
            return sunNum;
        }
        set
        {
            PlayerPrefs.SetFloat("sunNum" + transform.GetSiblingIndex(), value);
            sunNum = value;
        }
    }

    void Start()
    {
        gameObject.GetComponent<Button>().onClick.AddListener(() =>
        {
            OnClickBigSunshine();
        });

    }

    private void OnClickBigSunshine()
    {
        // In tutorial step 3 no request is made: the stored amount flies to the accelerate button,
        // and only after that is it cleared and the tutorial moved to step 4.
        if (HelpUI.StepNum == HelpUI.HelpState.HelpStep3)
        {
            HelpUI.GetInstance().CloseALL();
            HelpUI.GetInstance().OpenShieldBg();
            gameObject.SetActive(false);
            EffectsManager.GetInstance().MoveToAccelerateSunBtn(transform.localScale, transform.position, SunNum, () =>
            {
                Clear();
                HelpUI.GetInstance().CloseShieldBg();
                HelpUI.GetInstance().CheckHelp(HelpUI.HelpState.HelpStep4);
            });
        }
        else
        {
            GameMain.GetInstance().sunLauncher.CloseSunBubbleTips();
            JSONObject requestJo = new JSONObject();
            requestJo.AddField("pos", "sun_collect_info");
            // The request carries the stored amount; the dialog's count, limits and multiplier
            // come back from the server.
            requestJo.AddField("count", SunNum);

            MySentManager.GetInstance().PostRequest("game/sun/collect/info", requestJo, (JSONObject jo) =>
            {
                if (jo["code"].ToInt() == 0)
                {
                    CollectUI.UIParams cyp = new CollectUI.UIParams();
                    cyp.adRewardType = jo["data"]["ad"]["reward_type"].ToInt();
                    cyp.collectType = CollectUI.CollectType.MultiSunlight;
                    cyp.collectNum = jo["data"]["count"].ToInt();
                    cyp.maxTimes = jo["data"]["total_times"].ToInt();
                    cyp.crtTimes = jo["data"]["used_times"].ToInt();
                    cyp.adRate = jo["data"]["rate"].ToInt();
                    cyp.pos = "sun_collect";
                    cyp.uiType = "BigSunshine";
                    cyp._closeHandler = (CollectUI.DoReceiveType rt, JSONObject treeJo, JSONObject postData) =>
                    {
                        Debug.Log("------------OnClickBigSunshine----OpenCollectUI- rt " + rt +  "  treejo " + treeJo);
                        if (rt == CollectUI.DoReceiveType.success)
                        {
                            this.gameObject.SetActive(false);
                            float num;
                            // With an ad the credited count is the posted count times the server's
                            // rate, e.g. 12 × 2 = 24.
                            if (postData["is_ad"].b)
                            {
                                num = (postData["count"].ToInt() * cyp.adRate);
                            }
                            else
                            {
                                num = postData["count"].ToInt();
                            }

                            // The store is emptied before the fly effect starts; the UI refreshes
                            // with the server's tree data only after it lands.
                            Clear();
                            EffectsManager.GetInstance().MoveToAccelerateSunBtn(this.transform.localScale, this.transform.position, num, () =>
                            {
                                GameMain.GetInstance().RefreshAllUI(treeJo);
                                GameCtrl.CheckShowInsterAD(treeJo, "sun_collect");
                            });

                        }
                    };
                    GameCtrl.GetInstance().OpenCollectUI(cyp);
                }
                else
                {
                    GameMain.GetInstance().RefreshAllUI();
                }
            },
            (string error) =>
                {
                    Debug.LogError(error);
                    GameMain.GetInstance().RefreshAllUI();
                }
            );
        }
    }
    public void Init(float m_valueMAX)
    {
        this.valueMAX = m_valueMAX;
    }

    /// <summary>
    /// 返回值：是否已经填满
    /// </summary>
    /// <returns></returns>
    public bool IsMax()
    {
        // A value above the cap is logged as an error but still counts as full.
        if (SunNum == valueMAX)
        {
            return true;
        }
        if (SunNum > valueMAX)
        {
            Debug.LogError("BigSunshine Error value  valueMAX ");
            return true;
        }
        return false;

    }

    public void Clear()
    {

        SunNum = 0f;
    }

    /// <summary>
    /// 增加阳光，如果填满了，就不增加了
    /// </summary>
    /// <param name="m_value"></param>
    /// <returns>返回溢出来的值，不溢出就返回0</returns>
    public float AddSunshine(float m_value)
    {
        float oldV = SunNum;
        // Example with valueMAX 100: 90 plus 25 is clamped to 100 and 15 is returned as overflow.
        // The icon scales from 0.7 when empty to 1 when full, so 50 of 100 gives 0.85.
        SunNum = Mathf.Clamp(SunNum + m_value, 0f, valueMAX);
        numText.text = SunNum.ToString();

        Vector3 s = Vector3.one * Mathf.Lerp(0.7f, 1f, SunNum / valueMAX);
        //大小变化
        // 转大
        icon.gameObject.LeanScale(s, 0.2f);

        float overV = m_value - (SunNum - oldV);
        //是否要显示
        if (SunNum == 0f)
        {
            // The object hides when empty and shows otherwise, so subtracting down to 0 hides it.
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);
        }

        return overV;
    }

}
