/*
 * Moves one apple through growth stages whose durations come from fruit_config, and sells or
 * stores it once ripe. SetData turns an accumulated growth time into a stage, ChangeState applies
 * that stage's sprite, scale and ripe lights, and RefreshTimeBar counts growTime up to the stage's
 * end, then calls GrowChangeState and starts again. StopGrow and StartGrow pause and resume that
 * countdown. Clicking a ripe apple fetches a harvest offer from the server and opens the collect
 * dialog; on success the apple resets and the coin or apple counter is animated.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;
using GameData;

public class Apple : Fruit
{
    public Image imageApple;
    public float growTime;//成长时间
    /// <summary>
    /// Cumulative growTime at which the current stage ends, set by ChangeState; it is -1 once ripe,
    /// so RefreshTimeBar starts no countdown.
    /// </summary>
    public float nextGrowSumTime;//下个成长时间点

    public AppleTimeBar timeBar;

    public GrowState GROW_STATE = GrowState.GROW1;
    public Sprite[] appleSArray;
    private FruitsItem fItem;
    /// <summary>
    /// Set by StopGrow and cleared by StartGrow; while it is set, clicks on an unripe apple don't
    /// show the time bar.
    /// </summary>
    private bool isStopGrow = false;//标记苹果是否停止育

    public GameObject light1;
    public GameObject light2;

    void Start()
    {
        transform.GetComponent<Button>().onClick.AddListener(() =>
            {
                OnClickApple();
            }
        );
    }

    public void OnClickApple()
    {
        // During tutorial step 6 a click only closes the help overlay and moves the tutorial to
        // step 7; the apple is neither harvested nor shown.
        if (HelpUI.StepNum == HelpUI.HelpState.HelpStep6)
        {
            HelpUI.GetInstance().CloseALL();
            HelpUI.GetInstance().CheckHelp(HelpUI.HelpState.HelpStep7);
            return;
        }

        if (GROW_STATE == GrowState.RIPE)
        {
            Harvest();
        }
        else
        {
            if (isStopGrow == false)
            {
                if (GROW_STATE < GrowState.RIPE)
                {
                    ShowTimeBar();

                }
            }
        }
    }

    public void Harvest()
    {
        // Asks the server for the harvest offer for this apple's pos; the dialog reports back
        // through _closeHandler, and only that handler resets the apple and credits the reward.
        JSONObject requestJo = new JSONObject();
        requestJo.AddField("pos", fItem.pos);

        MySentManager.GetInstance().PostRequest("game/fruit/gain/info", requestJo, (JSONObject jo) =>
        {
             if(jo["code"].ToInt() == 0)
                {
                    AppleCollectUI.UIParams cyp = AppleCollectUI.GetParamsInstance();
                    cyp.fruitPrice = jo["data"]["fruit_price"].ToFloat();
                    cyp.caskNum = jo["data"]["bag_count"].ToInt();
                    cyp.pos = fItem.pos;
                    cyp.adRate = jo["data"]["ad_rate"].ToInt();
                    cyp._closeHandler = (AppleCollectUI.AppleCollectUICloseType eventName, JSONObject treeJo, JSONObject postData) =>
                    {
                        Debug.Log("---------------------OpenAppleCollectUI succ " + eventName + " treeJo  " + treeJo);
                        switch (eventName)
                        {
                            case AppleCollectUI.AppleCollectUICloseType.sellSuccess:

                                float price;
                                // Example: fruit_price 0.5 and ad_rate 3 give 1.5 when is_ad is
                                // true; the (long) cast below then adds 1 to total_gold.
                                if (postData["is_ad"].b)
                                {
                                    price = cyp.fruitPrice * cyp.adRate;
                                }
                                else
                                {
                                    price = cyp.fruitPrice;
                                }

                                // Harvesting resets the apple to GROW1; ChangeState then takes it
                                // off GameMain's ripe list through ClearLight.
                                GROW_STATE = GrowState.GROW1;
                                ChangeState(GROW_STATE);
                                GameMain.GetInstance().RefreshAllUI(treeJo,2.1f);

                                //慢慢的加
                                long lastNumL = GameMain.GetInstance().GetGameData().root.total_gold - GameMain.GetInstance().GetGameData().root.used_gold;
                                GameMain.GetInstance().GetGameData().root.total_gold += (long)price;
                                // The balance rises at once, but the label is first set to the
                                // spendable amount before the reward, which NumTextJumpAnimation
                                // receives as its start value together with price after the fly
                                // effect.
                                GameMain.GetInstance().CoinText.text = lastNumL.ToString();

                                EffectsManager.GetInstance().PlayFlyAppleOrCoin(transform.position, true, () =>
                                {
                                    GameMain.GetInstance().NumTextJumpAnimation(GameMain.GetInstance().CoinText, lastNumL,
                                        (decimal)price, () =>
                                        {
                                            GameCtrl.CheckShowInsterAD(treeJo,fItem.pos);
                                        });
                                    EffectsManager.GetInstance().PlayAddCoinTextEffect(transform, price);
                                });

                                break;
                            case AppleCollectUI.AppleCollectUICloseType.saveCaskSuccess:

                                int appleNum;
                                if (postData["is_ad"].b)
                                {
                                    appleNum = cyp.adRate;
                                }
                                else
                                {
                                    appleNum = 1;
                                }

                                GROW_STATE = GrowState.GROW1;
                                ChangeState(GROW_STATE);
                                GameMain.GetInstance().RefreshAllUI(treeJo,2.1f);
                                //慢慢的加
                                int lastNumI = GameMain.GetInstance().GetGameData().root.fruit_count;
                                GameMain.GetInstance().GetGameData().root.fruit_count += appleNum;
                                // As with coins, the stored count rises now while the label shows
                                // the old count until the jump animation runs.
                                GameMain.GetInstance().AppleText.text = lastNumI + "个";
                                EffectsManager.GetInstance().PlayFlyAppleOrCoin(transform.position, false, () =>
                                {
                                    GameMain.GetInstance().NumTextJumpAnimation(GameMain.GetInstance().AppleText, lastNumI,
                                        appleNum, () => {
                                            GameCtrl.CheckShowInsterAD(treeJo,fItem.pos);
                                        });
                                    EffectsManager.GetInstance().PlayAddAppleTextEffect(transform, appleNum);
                                });

                                break;
                        }
                        
                    };
                    GameCtrl.GetInstance().OpenAppleCollectUI(cyp);

                }
                else
                {
                    // A non-zero code or a request error only refreshes the UI; the apple stays
                    // ripe.
                    GameMain.GetInstance().RefreshAllUI();
                } 
            },
            (string error) =>
            {
                Debug.LogError("FRUIT_GAIN_INFO error：" + error);
                GameMain.GetInstance().RefreshAllUI();
            }
        );
    }

    public void SetData(FruitsItem fi)
    {
        // The stage is derived from the server's time, and ChangeState runs in both branches so
        // sprite, lights and nextGrowSumTime match the new time; the change effect plays only when
        // the stage differs.
        fItem = fi;
        growTime = fi.grow_time;
        GrowState oldGS = GROW_STATE;
        GrowState newGS = GrowTimeToGrowState(fi.grow_time);
        GROW_STATE = newGS;
        if (newGS != oldGS)
        {
            EffectsManager.GetInstance().PlayAppleChangeEffect(transform, () =>
            {

            });
            ChangeState(GROW_STATE);
        }
        else
        {
            ChangeState(GROW_STATE);
        }

        RefreshTimeBar(fi.grow_time);
    }

    /// <summary>
    /// 让苹果继续成长
    /// </summary>
    public void StartGrow()
    {
        // The countdown is restarted only if it was stopped; it resumes from nextGrowSumTime minus
        // growTime, so progress made before the pause is kept.
        if (isStopGrow)
        {
            RefreshTimeBar();
        }
        isStopGrow = false;
    }

    /// <summary>
    /// 让苹果停止成长
    /// </summary>
    public void StopGrow()
    {
        // Cancelling tweens on the apple stops the growth countdown registered on it, and
        // cancelling on the time bar drops a pending two-second hide.
        LeanTween.cancel(gameObject);
        LeanTween.cancel(timeBar.gameObject);
        CloseTimeBar();
        isStopGrow = true;
    }
    private void RefreshTimeBar(float m_growTime = -1f)//更新 下个等级 苹果成熟时长时间条
    {
        LeanTween.cancel(gameObject);
        if (m_growTime == -1f)
        {
            m_growTime = growTime;
        }
        // Time left in the current stage. Example with stage times 10, 20, 30, 40, stage index 1
        // and growTime 25: nextGrowSumTime 30 gives 5. Zero or less, including ripe at -1, starts
        // nothing.
        float dTime = nextGrowSumTime - growTime;
        if (dTime <= 0f)
        {
            return;
        }

        float allGrowTime = GetGrowTime((int)GROW_STATE);
        float fruit_grow_time = GameMain.GetInstance().GetGameData().config.fruit_grow_time;

        // Each tick raises growTime by one; the label shows the time left to fruit_grow_time, and
        // the slider shows growTime's share of it, e.g. 45 of 100 gives 0.45.
        Constant.CountDownTimer(gameObject, dTime, (float s) =>
         {
             timeBar.timeText.text = Constant.FormatTime(fruit_grow_time - growTime) + "后成熟";
             growTime++;
             float v = growTime / fruit_grow_time;
             timeBar.progressBar.value = v;
             // When the countdown reaches zero the stage advances and a countdown for the next
             // stage starts, chaining stage by stage up to RIPE.
             if(s == 0f)//时间到
             {
                 if(GROW_STATE < GrowState.RIPE)
                {
                    GrowChangeState();//该等级苹果成熟
                    RefreshTimeBar();
                }
             }
             
         }, true);
    }

    /// <summary>
    /// Sums stage durations in order and returns the first stage whose cumulative end exceeds time.
    /// With times 10, 20, 30, 40: time 25 passes 10, stops at 30 and gives stage index 1; time 100
    /// or more passes every sum and gives RIPE.
    /// </summary>
    public GrowState GrowTimeToGrowState(float time)
    {
        var datas = GameMain.GetInstance().GetGameData().config.fruit_config;

        float sumTime = 0f;
        for (int i = 0; i < datas.Count; i++)
        {
            sumTime += datas[i].time;
            if (time < sumTime)
            {
                return (GrowState)i;
            }
        }
        return GrowState.RIPE;
    }

    private void ShowTimeBar()
    {
        if (GROW_STATE < GrowState.RIPE)
        {
            LeanTween.cancel(timeBar.gameObject);
            OpenTimeBar();
            // Each click cancels a pending hide before reopening, so the bar stays two seconds
            // after the latest click.
            LeanTween.delayedCall(timeBar.gameObject, 2f, () =>
            {
                CloseTimeBar();
            });   //延时2秒关闭时间条
        }
    }

    private void OpenTimeBar()
    {
        timeBar.gameObject.SetActive(true);
    }

    private void CloseTimeBar()
    {
        timeBar.gameObject.SetActive(false);
    }

    /// <summary>
    /// 获取当前果实生长需要浇灌次数
    /// </summary>
    /// <param name="accelerate_duration">多少秒水量衰减到 0</param>
    /// <returns></returns>
    public decimal GetNeedWaterAccelerate(decimal accelerate_duration=0)
    {
        // A given duration is capped at the time left to ripeness, then scaled to
        // fruit_grow_water_count. Example: fruit_grow_time 100, water count 20, growTime 90,
        // duration 30: capped to 10, giving 10/100*20 = 2.
        if(accelerate_duration > 0)
        {
            decimal diff = (decimal)(GameMain.GetInstance().GetGameData().config.fruit_grow_time - growTime);
            if(diff < accelerate_duration)
            {
                accelerate_duration = diff;
            }
            return (accelerate_duration / (decimal)GameMain.GetInstance().GetGameData().config.fruit_grow_time) * (decimal)GameMain.GetInstance().GetGameData().config.fruit_grow_water_count;
        }
        else
        {
            // Without a duration the whole remaining time is used; the same numbers give
            // (100-90)/100*20 = 2.
            return (decimal)((GameMain.GetInstance().GetGameData().config.fruit_grow_time - growTime) / GameMain.GetInstance().GetGameData().config.fruit_grow_time) * (decimal)GameMain.GetInstance().GetGameData().config.fruit_grow_water_count;
        }
        
    }

    /// <summary>
    /// 马上成熟
    /// </summary>
    public void RipeNow()
    {
        // Jumps growTime to the start of the RIPE stage. SetData then derives the stage from the
        // new time.
        decimal s = (decimal)(GetBeforeSumTime((int)GrowState.RIPE) - growTime);
        // If growTime is already past the start of RIPE, s is negative and growTime moves back to
        // that start.
        AddGrowTime(s);
    }

    /// <summary>
    ///  增加生长时间
    /// </summary>
    /// <param name="s"></param>
    public void AddGrowTime(decimal s)
    {
        // The new time goes through SetData, so a jump across several stages plays one change
        // effect and restarts the countdown.
        growTime += (float)s;

        FruitsItem fi = new FruitsItem();
        fi.pos = fItem.pos;
        fi.grow_time = growTime;

        SetData(fi);
    }

    public void GrowChangeState()
    {
        // Runs when a stage countdown ends; it moves exactly one stage forward with effect and
        // level-up sound.
        if (GROW_STATE < GrowState.RIPE)//苹果 成长到第四状态时候，开始计时成熟 周期，第五阶段标识成熟
        {
            EffectsManager.GetInstance().PlayAppleChangeEffect(transform, () =>
            {

            });
            if (GROW_STATE < GrowState.RIPE)
            {
                GROW_STATE = GROW_STATE + 1;
                AudioCtrl.GetInstance().PlayAppleLevelupAudio();
            }
            ChangeState(GROW_STATE);
        }
    }

    public void ChangeState(GrowState gs)
    {
        gameObject.SetActive(true);
        if (gs < GrowState.RIPE)
        {
            // Stage end is the sum of earlier stages plus its own; with times 10, 20, 30, 40,
            // stage index 2 gives 30 + 30 = 60.
            nextGrowSumTime = GetBeforeSumTime((int)gs) + GetGrowTime((int)gs);
        }
        else
        {
            nextGrowSumTime = -1f;
        }

        // appleSArray needs a sprite for every stage index, RIPE included; SetNativeSize applies
        // before the stage scale.
        imageApple.GetComponent<Image>().sprite = appleSArray[(int)gs];
        imageApple.GetComponent<Image>().SetNativeSize();

        switch (gs)
        {

            case GrowState.GROW1:
                {
                    imageApple.gameObject.transform.localScale = Vector3.one;
                    imageApple.GetComponent<Image>().color = Color.white;
                    ClearLight();
                }
                break;
            case GrowState.GROW2:
                {
                    imageApple.gameObject.transform.localScale = Vector3.one * 0.8f;
                    imageApple.GetComponent<Image>().color = Color.white;
                    ClearLight();
                }
                break;
            case GrowState.GROW3:
                {
                    imageApple.gameObject.transform.localScale = Vector3.one;
                    imageApple.GetComponent<Image>().color = Color.white;
                    ClearLight();
                }
                break;
            case GrowState.GROW4:
                {
                    imageApple.gameObject.transform.localScale = Vector3.one;
                    imageApple.GetComponent<Image>().color = Color.white;
                    ClearLight();
                }
                break;
            case GrowState.RIPE:
                {
                    imageApple.gameObject.transform.localScale = Vector3.one;
                    // Ripe apples join GameMain's ripe list, hide the time bar and show the
                    // lights; every other stage undoes the list entry and lights through
                    // ClearLight.
                    imageApple.GetComponent<Image>().color = Color.clear;
                    GameMain.GetInstance().AddRipeAppleList(this);
                    CloseTimeBar();
                    ShowLight();
                }
                break;
        }
    }

    private void ShowLight()
    {
        light1.SetActive(true);
        light2.SetActive(true);
    }

    private void ClearLight()
    {
        GameMain.GetInstance().RemoveRipeAppleList(this);
        light1.SetActive(false);
        light2.SetActive(false);
    }

    public float GetGrowTime(int gs)
    {
        if (gs > GameMain.GetInstance().GetGameData().config.fruit_config.Count - 1)
        {
            return 0f;
        }
        return GameMain.GetInstance().GetGameData().config.fruit_config[gs].time;
    }

    /// <summary>
    /// Sum of durations of stages before gs; with times 10, 20, 30, 40, gs 2 gives 30, and any gs
    /// at or past the count gives the full 100.
    /// </summary>
    private float GetBeforeSumTime(int gs)
    {
        var datas = GameMain.GetInstance().GetGameData().config.fruit_config;
        float sumTime = 0f;
        for (int i = 0; i < datas.Count; i++)
        {
            if (i < gs)
            {
                sumTime += datas[i].time;
            }
            else
            {
                return sumTime;
            }
        }
        return sumTime;
    }
}
