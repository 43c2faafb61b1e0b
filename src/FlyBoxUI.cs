/*
 * Runs a tap-to-boost minigame. Each tap makes the car rise at speedUp for speedUpTime seconds,
 * after which it falls at speedDown, stopping at carStartY. Reaching carEndY stops the Box and NOS
 * components and, half a second later, requests the flybox result and opens a receive popup whose
 * choice requests the reward. Start may override the boost settings from the client config.
 * OnEnable resets the car and speeds each time the UI opens, and the speeds stay zero until the
 * first tap.
 */
using UnityEngine;
using UnityEngine.UI;

//飞宝箱界面
public class FlyBoxUI : MonoBehaviour
{
    private const string TAG = "【FlyBoxUI】 ";
    public RectTransform rtCar;
    public RectTransform rtProgress;
    public Button btnBack;
    public Button btnSpeedUp;

    /// <summary>
    /// The car travels between y = -60 (rest) and y = 388 (finish).
    /// </summary>
    private const float carStartY = -60;
    private const float carEndY = 388;

    //加速
    private float normalSpeedUp = 300;
    private float normalSpeedDown = 300;
    private float normalSpeedUpTime = 0.3f;

    /// <summary>
    /// These are zero until the first tap copies the normal values in, so the car stays put at the
    /// start.
    /// </summary>
    private float speedUp;
    private float speedDown;
    private float speedUpTime; //加速时间

    /// <summary>
    /// A boost is active while this is below speedUpTime.
    /// </summary>
    private float crtSpeedUpTime; //当前加速时间

    /// <summary>
    /// Becomes false when the car reaches the top. It stops Update and makes later taps ignore the
    /// boost.
    /// </summary>
    private bool isRunning = true;

    private Timer timer;

    void Start()
    {
        Debug.Log("【FlyBoxUI】 Start-----");
        btnBack.onClick.AddListener(CloseSelf);
        btnSpeedUp.onClick.AddListener(OnClickedSpeedUp);

        timer = GetComponent<Timer>();

        JSONObject clientConf = MySentManager.GetInstance().GetConfig();
        Debug.Log("【FlyBoxUI】 clientConf: " + clientConf);

        if (!clientConf.IsNull)
        {
            Debug.Log("【FlyBoxUI】 has clientConf-----");
            JSONObject flyBoxConfData = clientConf["fly_box_client_conf"];
            Debug.Log("【FlyBoxUI】 flyBoxConfData: " + flyBoxConfData);
            if (flyBoxConfData != null && !flyBoxConfData.IsNull)
            {
                Debug.Log("【FlyBoxUI】 FlyBoxConf: " + flyBoxConfData.str);
                // The config field holds the settings as a string. Every backslash is stripped
                // before it is parsed as JSON.
                string jsonStr = flyBoxConfData.str.Replace("\\", "");
                Debug.Log("【FlyBoxUI】 FlyBoxConf parsed string: " + jsonStr);
                JSONObject flyBoxConf = new JSONObject(jsonStr, -2, false, false);
                Debug.Log("【FlyBoxUI】 FlyBoxConf: " + flyBoxConf);
                if (!flyBoxConf.IsNull)
                {

                    Debug.Log("【FlyBoxUI】 FlyBoxConf: parse success.");
                    // Each key overrides its default only when present. Missing keys keep 300, 300
                    // and 0.3.
                    if (flyBoxConf.HasField("normalSpeedUp")) normalSpeedUp = flyBoxConf["normalSpeedUp"].f;
                    if (flyBoxConf.HasField("normalSpeedDown")) normalSpeedDown = flyBoxConf["normalSpeedDown"].f;
                    if (flyBoxConf.HasField("normalSpeedUpTime")) normalSpeedUpTime = flyBoxConf["normalSpeedUpTime"].f;
                }
            }
        }
    }

    private void OnEnable()
    {
        btnSpeedUp.enabled = true;

        SetBtnPos();

        transform.GetComponent<Box>().SetRunning(true);
        transform.GetComponent<NOS>().SetRunning(true);
        isRunning = true;

        // With both timers at zero no boost is running, and with speedDown at zero the fall branch
        // does nothing.
        speedUp = 0;
        speedDown = 0;
        speedUpTime = 0;
        crtSpeedUpTime = 0;

        Vector2 rtPos = rtCar.anchoredPosition;
        rtPos.y = carStartY;
        rtCar.anchoredPosition = rtPos;
    }

    private void OnDisable()
    {
        MySentManager.GetInstance().HideFlowAd("");
        EventBus.GetInstance().Emit(EventDef.REFRESH_ALL_UI, null);
    }

    void SetBtnPos()
    {
        // Integer arguments pick a whole number from 0 to 199. The progress bar lands between -460
        // and -261 and the button between -640 and -441, always 180 apart.
        float valueDistance = Random.Range(0, 200);

        Vector2 rtPos = rtProgress.anchoredPosition;
        rtPos.y = -460 + valueDistance;
        rtProgress.anchoredPosition = rtPos;

        RectTransform rtButton = btnSpeedUp.GetComponent<RectTransform>();
        Vector2 rtbtnPos = rtButton.anchoredPosition;
        rtbtnPos.y = -640 + valueDistance;
        rtButton.anchoredPosition = rtbtnPos;
    }

    void Update()
    {
        if (!isRunning)
        {
            return;
        }

        // A boost lasts speedUpTime seconds; a frame that crosses its end splits deltaTime, e.g.
        // 0.25 used of 0.3 with a 0.1 frame gives 0.05 up then 0.05 down, unless the car reached
        // the top.
        if (crtSpeedUpTime < speedUpTime)
        {
            if (crtSpeedUpTime + Time.deltaTime > speedUpTime)
            {
                CarMoveUp(speedUpTime - crtSpeedUpTime);
                // CarMoveUp may have just finished the game at the top, in which case no fall is
                // applied.
                if (isRunning) CarMoveDown(crtSpeedUpTime + Time.deltaTime - speedUpTime);
            }
            else {
                CarMoveUp(Time.deltaTime);
            }

            // On the crossing frame this reaches or passes speedUpTime, so the next frame takes
            // the falling branch.
            crtSpeedUpTime += Time.deltaTime;
        }
        else // 自动向下移动
        {
            if (isRunning)
            {
                CarMoveDown(Time.deltaTime);
            }
        }
    }

    // 车向上移动
    void CarMoveUp(float deltaTime)
    {
        float deltaValue = speedUp * deltaTime;
        Vector2 rtPos = rtCar.anchoredPosition;
        // Example: at y 380 with speedUp 300 and a 0.05-second frame, the step of 15 is cut to 8.
        // The car lands exactly on 388 and the game ends.
        if (rtPos.y + deltaValue > carEndY)
        {
            deltaValue = carEndY - rtPos.y;
            isRunning = false;
        }

        rtPos.y += deltaValue;
        rtCar.anchoredPosition = rtPos;

        if (!isRunning)
        {
            Debug.Log("【FlyBoxUI】 追上了!");
            transform.GetComponent<Box>().SetRunning(false);
            transform.GetComponent<NOS>().SetRunning(false);
            // CarMoveUp runs only while isRunning is true, so this schedules ShowReceiveUI once
            // per run.
            timer.Once(ShowReceiveUI, 0.5f);
        }
    }

    //车向下移动
    void CarMoveDown(float deltaTime)
    {
        float deltaValue = deltaTime * speedDown;
        Vector2 rtPos = rtCar.anchoredPosition;
        rtPos.y -= deltaValue;
        if (rtPos.y <= carStartY)
        {
            rtPos.y = carStartY;
        }
        rtCar.anchoredPosition = rtPos;
    }

    //点击加速
    void OnClickedSpeedUp()
    {
        Debug.Log("【FlyBoxUI】 OnClickedSpeedUp");
        // NOS restarts on every tap, even after the game has ended. Only the car boost is skipped
        // then.
        transform.GetComponent<NOS>().RestartNOS();
        if (!isRunning) return;
        speedUp = normalSpeedUp;
        speedUpTime = normalSpeedUpTime;
        speedDown = normalSpeedDown;

        // A tap during a boost restarts the full boost time rather than adding to it.
        crtSpeedUpTime = 0;
    }

    // 关闭自己
    void CloseSelf()
    {
        GameCtrl.GetInstance().CloseFlyBoxUI();
    }

    // 弹出领取宝箱界面
    void ShowReceiveUI()
    {
        Debug.Log("【FlyBoxUI】 ShowReceiveUI");
        RequestUtils.Request("game/flybox/success", null, (JSONObject res) => {
            Debug.Log(TAG + res);
            ReceiveUI_New.UIParams uiParams = new ReceiveUI_New.UIParams();
            uiParams.receiveNum = res["gold"].ToInt();
            uiParams.showTimes = true;
            uiParams.crtTimes = res["times"].ToInt();
            uiParams.adRate = res["rate"].ToInt();
            uiParams.pos = "flybox";
            uiParams.uiType = "flybox_receive";
            // Sends mode 1 for an ad claim and 0 otherwise. The completion screen shows the rate
            // from the first response for ad claims and 1 for others.
            uiParams.receiveListener = (bool isAdReceive) => {
                //req
                JSONObject data = new JSONObject();
                data.AddField("mode", isAdReceive ? 1 : 0);
                RequestUtils.Request("game/flybox/reward", data, (JSONObject res1) => {
                    GameCtrl.GetInstance().CloseReceiveUI();

                    JSONObject reward = new JSONObject();
                    reward.AddField("gold", res1["gold"].ToInt());
                    JSONObject uiData = new JSONObject();
                    uiData.AddField("reward", reward);
                    uiData.AddField("rate", isAdReceive ? res["rate"].ToInt() : 1);

                    GameCtrl.GetInstance().OpenReceiveCompleteUI(uiData);

                    // The flybox UI closes itself 2.5 seconds after the completion screen opens.
                    timer.Once(CloseSelf, 2.5f);
                }, (int errorCode, string err) => {
                    Debug.Log("【FlyBoxUI】 DoReceive 领取失败：" + err);
                    GameCtrl.GetInstance().OpenToastUI("领取失败：" + err, "");
                });
            };
            //弹出宝箱界面
            Debug.Log("【FlyBoxUI】 弹出领取界面，需弹出信息流和插屏");
            MySentManager.GetInstance().ShowInsterAd("");
            GameCtrl.GetInstance().OpenReceiveUI_New(uiParams, true);
        }, (int errorCode, string err) => {
                Debug.Log("【FlyBoxUI】 DoReceive 领取失败：" + err);
                MySentManager.GetInstance().HideFlowAd("");
                GameCtrl.GetInstance().OpenToastUI("出错了，请稍后再试", "");
        });
    }
}
