/*
 * Entry point on the scene root, through which other code reaches the home screen's parts. Awake
 * publishes the instance. Start creates MySentManager and GameCtrl, reads the approve flag and
 * version, wires the buttons and requests game/info. Each reply goes through RefreshAllUI. That
 * method keeps the raw game and config JSON and fills GameInfo from them. It merges both into one
 * string whose fields set the params of the holes, launchers and panels, and it lays the fruits
 * onto the apple slots. The remaining public methods answer questions about apples, grass, sun
 * heaps and water drops from that stored state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameData;

/// <summary>
/// 游戏入口，挂在场景根节点上：创建并启动其余部分，并用服务器的果树数据渲染首页。
/// </summary>
public class GameMain : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and never cleared, so GetInstance returns null only before Awake has run.
    /// </summary>
    private static GameMain instance = null;

    /// <summary>
    /// 剩余关卡数不大于此值时预加载关卡数据
    /// </summary>
    public const int Load_advance_level = 2;

    public int LevelDataIndex;

    /// <summary>
    /// EffectsManager and RedEnvelopeUI are looked up by name under this canvas.
    /// </summary>
    public GameObject mainCanvas;
    //顶部数量栏，coinImage 是奖励飞行的终点
    public GameObject numInfo;
    [SerializeField]
    private Text coinText;
    [SerializeField]
    private Text appleText;

    /// <summary>
    /// Slot i shows fruits[i]; slots past the fruit count are hidden, and the apple counts and
    /// water checks skip hidden slots.
    /// </summary>
    public Apple[] appleArray;
    public WaterDrop[] waterDrop;
    /// <summary>
    /// Order matters: AddSunHeap fills these from first to last, and GetBigSunshineDefault returns
    /// the first one not full.
    /// </summary>
    public BigSunshine[] sunHeap;
    public SunLauncher sunLauncher;
    public WaterLauncher waterLauncher;
    public SunHole sunHole;
    public WaterHole waterHole;

    //新手引导和红包共用的手型
    public GameObject hand;

    public Button accelerateSunBtn;
    public Button cutGrassBtn;
    public Button turntableBtn;
    public Button limitedRewardBtn;
    public Button highTaskBtn;
    public Button highRewardBtn;
    public GameObject accelerateSunRedDot;
    public GameObject cutGrassRedDot;

    //过审模式
    [HideInInspector]
    public bool isApprove;
    [HideInInspector]
    public string Version;
    /// <summary>
    /// Type 0 means no red packet; it is replaced only when a reply carries red_packet.
    /// </summary>
    [HideInInspector]
    public RedPacketData redPacketData = new RedPacketData();

    /// <summary>
    /// The same GameInfo object is handed out by GetGameData, but its root and config are replaced
    /// with new objects on each refresh.
    /// </summary>
    private readonly GameInfo gameData = new GameInfo();
    /// <summary>
    /// configJo survives refreshes, so a reply holding only the game object reuses the last config;
    /// gameJo is what GetGrassCount and the cut-grass button read.
    /// </summary>
    private JSONObject gameJo;
    private JSONObject configJo;
    /// <summary>
    /// AddRipeAppleList checks Contains first, so an apple is listed at most once.
    /// </summary>
    private readonly List<Apple> ripeAppleList = new List<Apple>();
    private RedEnvelopeUI redEnvelopeUI;
    /// <summary>
    /// Makes the loading screen close and the tutorial start only on the first complete refresh.
    /// </summary>
    private bool isHelpStarted;

    public static GameMain GetInstance()
    {
        return instance;
    }

    public Text CoinText
    {
        get
        {
            return coinText;
        }
    }

    public Text AppleText
    {
        get
        {
            return appleText;
        }
    }

    public GameInfo GetGameData()
    {
        return gameData;
    }

    void Awake()
    {
        instance = this;
    }

    void OnEnable()
    {
        EventBus.GetInstance().AddListener(EventDef.REFRESH_ALL_UI, OnRefreshAllUI);
    }

    void OnDisable()
    {
        EventBus.GetInstance().RemoveListener(EventDef.REFRESH_ALL_UI, OnRefreshAllUI);
    }

    void Start()
    {
        // MySentManager must be initialised here, before GetConfig reads its config below.
        new GameObject("MySentManager").AddComponent<MySentManager>().Init();
        gameObject.AddComponent<GameCtrl>().Init();
        //加载错误码表
        DataManager.GetInstance();

        JSONObject config = MySentManager.GetInstance().GetConfig();
        // Approve mode is on only when is_approve is exactly 1.
        isApprove = config["is_approve"].ToInt() == 1;
        Version = config["version"].str;
        if (isApprove)
        {
            GameCtrl.GetInstance().settingUI.GetComponent<SettingUI>().InitApproveUI();
        }
        redEnvelopeUI = mainCanvas.transform.Find("RedEnvelopeUI").GetComponent<RedEnvelopeUI>();

        accelerateSunBtn.onClick.AddListener(OnClickAccelerateSunBtn);
        cutGrassBtn.onClick.AddListener(OnClickCutGrassBtn);
        turntableBtn.onClick.AddListener(() => { GameCtrl.GetInstance().OpenLuckyTurntableUI(); });
        highTaskBtn.onClick.AddListener(() => { MySentManager.GetInstance().ShowMgxq(); });
        highRewardBtn.onClick.AddListener(() => { MySentManager.GetInstance().ShowRewardTaskAd(); });
        limitedRewardBtn.onClick.AddListener(() => { MySentManager.GetInstance().ShowXianWan(); });

        GameCtrl.GetInstance().OpenLoadingUI();
        GameCtrl.GetInstance().SetLoadingProgress(0f);
        //首次启动先展示个人信息保护指引
        if (!PlayerPrefs.HasKey("showdProtocol"))
        {
            GameCtrl.GetInstance().OpenProtectionGuidelinesUI();
        }
        // The loading screen opened above stays until RefreshAllUI completes for the first time.
        LoadTreeData();
    }

    /// <summary>
    /// 从H5任务页回到游戏时通知刷新（ShowMgxq 等注册的监听）
    /// </summary>
    void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            EventBus.GetInstance().Emit(EventDef.H5_CALLBACK_REFRESHALLUI, null);
        }
    }

    /// <summary>
    /// 刷新所有UI：首页，以及任务和提现的数据
    /// </summary>
    private void OnRefreshAllUI(object data)
    {
        RefreshAllUI(data as JSONObject);
        EventBus.GetInstance().Emit(EventDef.REFRESH_TASK_DATA, null);
        EventBus.GetInstance().Emit(EventDef.REFRESH_CASH_DATA, null);
    }

    /// <summary>
    /// 请求首页果树数据
    /// </summary>
    public void LoadTreeData()
    {
        // The request body is empty; on success the whole reply goes to RefreshAllUI, which
        // unwraps it.
        RequestUtils.Request("game/info", new JSONObject(), data =>
        {
            RefreshAllUI(data);
        }, (code, msg) =>
        {
            // 表里没有的错误码，GetErrorData 给 null，这时显示服务器的 msg
            string error = DataManager.GetErrorData(code.ToString());
            // Code -1 always shows the server's msg.
            GameCtrl.GetInstance().OpenToastUI(code == -1 || error == null ? msg : error, "");
        });
    }

    /// <summary>
    /// 用果树数据刷新整个首页。jo 可以是整个回复、回复的 data 或 data.game（配置沿用上次的）；
    /// 没有果树数据时重新请求。delay 秒后再刷新，让收获的飞行动画先播完。
    /// </summary>
    public void RefreshAllUI(JSONObject jo = null, float delay = 0f)
    {
        // The delayed call passes no delay, so it runs the refresh once with the captured jo.
        if (delay > 0f)
        {
            LeanTween.delayedCall(delay, () => { RefreshAllUI(jo); });
            return;
        }
        // Unwraps step by step: for {data:{game:{…},config:{…}}} data becomes the inner object and
        // game its game field; if jo is already data.game, both stay jo.
        JSONObject data = jo != null && jo.HasField("data") ? jo["data"] : jo;
        JSONObject game = data != null && data.HasField("game") ? data["game"] : data;
        // A null jo, a game without fruits, or no config ever received leads to a fresh request
        // instead of a partial render.
        if (game == null || !game.HasField("fruits") || (configJo == null && !data.HasField("config")))
        {
            LoadTreeData();
            return;
        }
        if (data.HasField("config"))
        {
            configJo = data["config"];
        }
        gameJo = game;
        // JsonUtility fills only fields whose names match the JSON keys; others keep their
        // defaults.
        gameData.root = JsonUtility.FromJson<GameRoot>(game.ToString());
        gameData.config = JsonUtility.FromJson<GameConfig>(configJo.ToString());
        if (gameData.root.red_packet != null)
        {
            redPacketData = gameData.root.red_packet;
        }
        //服务器字段合在一起，按字段名填各部分的参数
        JSONObject all = new JSONObject(configJo.ToString());
        foreach (string key in game.keys)
        {
            all.AddField(key, game[key]);
        }
        string allStr = all.ToString();

        // Balance shown is total minus used, e.g. 1500 total and 300 used gives 1200.
        CoinText.text = (gameData.root.total_gold - gameData.root.used_gold).ToString();
        // NumTextJumpAnimation keeps this "个" suffix when it rolls the number.
        AppleText.text = gameData.root.fruit_count + "个";
        for (int i = 0; i < appleArray.Length; i++)
        {
            if (i < gameData.root.fruits.Count)
            {
                appleArray[i].SetData(gameData.root.fruits[i]);
            }
            else
            {
                appleArray[i].gameObject.SetActive(false);
            }
        }

        // During the tutorial heaps and drops are initialised but not given the AddSunshine(0) /
        // AddWater(0, false) calls.
        bool isHelpOver = HelpUI.StepNum == HelpUI.HelpState.HelpOver;
        foreach (BigSunshine bSun in sunHeap)
        {
            bSun.Init(configJo["sun_heap_max"].ToFloat());
            if (isHelpOver)
            {
                bSun.AddSunshine(0);
            }
        }
        foreach (WaterDrop wd in waterDrop)
        {
            wd.Init(configJo["water_drop_capacity"].ToFloat());
            if (isHelpOver)
            {
                wd.AddWater(0, false);
            }
        }
        sunHole.Init(JsonUtility.FromJson<SunHole.Params>(allStr));
        waterHole.Init(JsonUtility.FromJson<WaterHole.WaterHoleParams>(allStr));

        SunLauncher.SunLauncherParams slp = new SunLauncher.SunLauncherParams();
        slp.sunFallDuration = gameData.config.sun_fall_duration;
        slp.sunFallDayMax = configJo["sun_fall_day_max"].ToFloat();
        slp.sunFallDayCount = game["sun_fall_day_count"].ToFloat();
        // ts_server and sun_incr_time are read as integers through .i, the other fields as floats.
        slp.ts_server = game["ts_server"].i;
        slp.sun_incr_time = game["sun_incr_time"].i;
        slp.sun_second = configJo["sun_second"].ToFloat();
        slp.sunGainBase = configJo["sun_gain_base"].ToFloat();
        sunLauncher.StartContinuaCreateSunshine(slp);
        waterLauncher.StartContinuaCreateWater(JsonUtility.FromJson<WaterLauncher.WaterLauncherParams>(allStr));

        //加速面板的参数，它也决定加速按钮的红点
        GameCtrl.GetInstance().accelerateSunUI.GetComponent<AccelerateSunUI>().Init(
            JsonUtility.FromJson<AccelerateSunUI.AccelerateSunUIParams>(allStr));

        // GetParamsInstance gives a shared params object whose fields are overwritten on every
        // refresh.
        CaskUI.CaskUIParams cp = CaskUI.GetParamsInstance();
        cp.cask_count = game["beg_count"].ToFloat();
        cp.fruit_count = gameData.root.fruit_count;
        cp.fruit_price = game["fruit_price"].ToFloat();
        GameCtrl.GetInstance().caskUI.GetComponent<CaskUI>().Init(cp);

        // The dot shows when at least one grass countdown has reached zero.
        cutGrassRedDot.SetActive(GetGrassCount() > 0);

        //引导结束后关闭引导界面
        GameCtrl.GetInstance().helpUI.gameObject.SetActive(!isHelpOver);
        if (!isHelpStarted)
        {
            isHelpStarted = true;
            GameCtrl.GetInstance().SetLoadingProgress(1f);
            GameCtrl.GetInstance().CloseLoadingUI();
            HelpUI helpUI = GameCtrl.GetInstance().helpUI;
            helpUI.Init();
            helpUI.CloseShieldBg();
            helpUI.SetHelpData(configJo);
            helpUI.CheckHelp(HelpUI.StepNum);
        }
        limitedRewardBtn.gameObject.SetActive(isHelpOver);
        highTaskBtn.gameObject.SetActive(isHelpOver);
        highRewardBtn.gameObject.SetActive(isHelpOver);

        // The activeSelf check keeps repeated refreshes from calling Init again on an envelope
        // already shown.
        if (isHelpOver && redPacketData.type != 0 && !redEnvelopeUI.gameObject.activeSelf)
        {
            redEnvelopeUI.gameObject.SetActive(true);
            redEnvelopeUI.Init();
        }
    }

    /// <summary>
    /// At tutorial step 4 the click moves the tutorial to step 5 and does not open the panel.
    /// </summary>
    private void OnClickAccelerateSunBtn()
    {
        //新手引导第4步：点击加速后进入第5步
        if (HelpUI.StepNum == HelpUI.HelpState.HelpStep4)
        {
            HelpUI.GetInstance().CloseALL();
            HelpUI.GetInstance().CheckHelp(HelpUI.HelpState.HelpStep5);
            return;
        }
        GameCtrl.GetInstance().OpenAccelerateSunUI();
    }

    private void OnClickCutGrassBtn()
    {
        GameCtrl.GetInstance().OpenWeedingUI();
        // Reads entries 0, 1 and 2 of gameJo's grass list.
        JSONObject grass = gameJo["grass"];
        int grassNum = GetGrassCount();
        //每小时共消耗的阳光
        int consumption = (int)(grassNum * configJo["grass_sun_consume_speed"].ToFloat() * 3600 / configJo["sun_consume_interval"].ToFloat());
        GameCtrl.GetInstance().weedingUI.GetComponent<WeedingUI>().Init(
            JsonUtility.FromJson<GrassItem.GrassInfo>(grass[0].ToString()),
            JsonUtility.FromJson<GrassItem.GrassInfo>(grass[1].ToString()),
            JsonUtility.FromJson<GrassItem.GrassInfo>(grass[2].ToString()),
            consumption, grassNum);
    }

    /// <summary>
    /// 红包界面的开红包按钮：广告红包先看激励视频
    /// </summary>
    public void OpenRedEnvelope()
    {
        JSONObject data = new JSONObject();
        data.AddField("pos", "red_packet");
        // Type 2 posts only after the video succeeds; any other type posts at once with the same
        // "red_packet" pos.
        if (redPacketData.type == 2)
        {
            MySentManager.GetInstance().ADVideo(data, () =>
            {
                PostOpenRedEnvelope(data);
            }, error =>
            {
                GameCtrl.GetInstance().OpenToastUI("视频观看失败，请重试。");
            });
            return;
        }
        PostOpenRedEnvelope(data);
    }

    private void PostOpenRedEnvelope(JSONObject data)
    {
        // The reply is handed to the envelope UI first, then its open animation plays.
        RequestUtils.Request("redpacket/open", data, res =>
        {
            redEnvelopeUI.SetRedEnvelope(res);
            redEnvelopeUI.DoOpenRE();
        }, (code, msg) =>
        {
            GameCtrl.GetInstance().OpenToastUI(msg, "");
        });
    }

    /// <summary>
    /// 数字从 from 滚动到 from + add（保留文字后的单位，如“个”），然后回调
    /// </summary>
    public void NumTextJumpAnimation(Text text, decimal from, decimal add, Action onComplete)
    {
        // Strips leading digits, signs and dots, so "12个" keeps "个" and "1.5万" keeps "万".
        string unit = text.text.TrimStart("-0123456789.".ToCharArray());
        decimal to = from + add;
        // Cancels a roll still running on the same text so two tweens don't write it at once.
        LeanTween.cancel(text.gameObject);
        LeanTween.value(text.gameObject, v =>
        {
            // Frames show the floored float value; the completion step then sets the exact floored
            // decimal.
            text.text = Math.Floor(v) + unit;
        }, (float)from, (float)to, 0.5f).setOnComplete(() =>
        {
            text.text = decimal.Floor(to) + unit;
            onComplete?.Invoke();
        });
    }

    public void AddRipeAppleList(Apple apple)
    {
        if (!ripeAppleList.Contains(apple))
        {
            ripeAppleList.Add(apple);
        }
    }

    public void RemoveRipeAppleList(Apple apple)
    {
        ripeAppleList.Remove(apple);
    }

    public void StopGrowAllApples()
    {
        foreach (Apple apple in appleArray)
        {
            apple.StopGrow();
        }
    }

    public void StartGrowAllApples()
    {
        foreach (Apple apple in appleArray)
        {
            apple.StartGrow();
        }
    }

    /// <summary>
    /// 水池够所有未成熟的苹果长到成熟
    /// </summary>
    public bool HasWaterForApplesGrow()
    {
        // Sums GetNeedWaterAccelerate over visible unripe apples, e.g. needs of 30 and 50 against
        // a pool of 80 give true.
        decimal need = 0;
        foreach (Apple apple in appleArray)
        {
            if (apple.gameObject.activeSelf && apple.GROW_STATE != GrowState.RIPE)
            {
                need += apple.GetNeedWaterAccelerate();
            }
        }
        return WaterHole.GetParamsInstance().water_pool >= need;
    }

    /// <summary>
    /// 未成熟的苹果数
    /// </summary>
    public int GetImmatureAppleNum()
    {
        int num = 0;
        foreach (Apple apple in appleArray)
        {
            if (apple.gameObject.activeSelf && apple.GROW_STATE != GrowState.RIPE)
            {
                num++;
            }
        }
        return num;
    }

    /// <summary>
    /// 已长出的杂草数（倒计时为0的草地）
    /// </summary>
    public int GetGrassCount()
    {
        // Without game data or a grass field the count is 0.
        int num = 0;
        if (gameJo != null && gameJo.HasField("grass"))
        {
            foreach (JSONObject grass in gameJo["grass"].list)
            {
                if (grass["coutdown"].ToInt() <= 0)
                {
                    num++;
                }
            }
        }
        return num;
    }

    /// <summary>
    /// 第一个没满的阳光堆，都满了返回 null
    /// </summary>
    public BigSunshine GetBigSunshineDefault()
    {
        foreach (BigSunshine bSun in sunHeap)
        {
            if (!bSun.IsMax())
            {
                return bSun;
            }
        }
        return null;
    }

    /// <summary>
    /// 第一个没满的水滴，都满了返回 null
    /// </summary>
    public WaterDrop GetWaterdropDefault()
    {
        foreach (WaterDrop wd in waterDrop)
        {
            if (!wd.IsMax())
            {
                return wd;
            }
        }
        return null;
    }

    /// <summary>
    /// 把产出的水依次加到没满的水滴里，溢出的加到下一个
    /// </summary>
    public void AddWaterDrop(float num)
    {
        // Each drop gets what the previous one returned; once num reaches 0 the rest are skipped.
        foreach (WaterDrop wd in waterDrop)
        {
            if (num > 0 && !wd.IsMax())
            {
                num = wd.AddWater(num);
            }
        }
    }

    /// <summary>
    /// 把阳光依次加到没满的阳光堆里，溢出的加到下一个
    /// </summary>
    public void AddSunHeap(float num)
    {
        foreach (BigSunshine bSun in sunHeap)
        {
            if (num > 0 && !bSun.IsMax())
            {
                num = bSun.AddSunshine(num);
            }
        }
    }

    /// <summary>
    /// 阳光池消耗后刷新各处的阳光数
    /// </summary>
    public void RefreshAllSunNum(decimal sunPool)
    {
        // Only the accelerate panel is updated here.
        GameCtrl.GetInstance().accelerateSunUI.GetComponent<AccelerateSunUI>().RefreshSunData(sunPool);
    }

    public void ShowRedDotAccelerateSun()
    {
        accelerateSunRedDot.SetActive(true);
    }

    public void HideRedDotAccelerateSun()
    {
        accelerateSunRedDot.SetActive(false);
    }

    public void ShowRedDotCutGrass()
    {
        cutGrassRedDot.SetActive(true);
    }

    public void HideRedDotCutGrass()
    {
        cutGrassRedDot.SetActive(false);
    }
}
