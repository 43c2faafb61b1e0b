/*
 * Panel that spends sunshine to ripen every fruit at once. RefreshData fetches counters from the
 * server into the shared AccelerateSunUIParams instance and hands it to Init, which writes the
 * labels, may start a countdown and picks one of four button looks. Clicking the button checks
 * sunshine, may play a video ad first, then posts the ripen request. On success the apples ripen
 * after a full-screen effect and the panel closes. When the countdown reaches zero, or the app
 * regains focus, RefreshData runs again, so the panel is rebuilt from server data rather than
 * patched locally.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AccelerateSunUI : MonoBehaviour
{
    public Text sunNumText;
    public Text subSunNumText;
    public Text btnInfoText;
    public Text bottomInfoBarText;
    public Sprite btnWhiteBGS;
    public Sprite btnGreyBGS;
    public Sprite noSunBtnS;
    public Sprite noTimesBtnS;
    public Sprite ripeNowBtnS;
    public Image ripeNowPalyerImage;
    public Image ripeNowBtnImage;
    public Button ripeNowBtn;
    public Button closeBtn;

    /// <summary>
    /// Button look chosen by Init. When several blocking conditions hold at once, no_times wins
    /// over show_timer, which wins over no_sun.
    /// </summary>
    private RipeNowBtnState RN_BTN_STATE;
    public class AccelerateSunUIParams
    {
        public float sun_pool;
        public float fruit_mature_sun_count;
        public float fruit_mature_used_times;
        public float fruit_mature_day_times;
        public float fruit_mature_day_free_times;
        public long fruit_accelerate_duration;
        public float fruit_mature_interval;
        public float fruit_mature_left_time;
        public float fruit_grow_time;
    }

    private enum RipeNowBtnState
    {
        has_sun=0,
        show_timer=1,
        no_sun=2,
        no_times=3
    }
    /// <summary>
    /// Shared by all instances. GetParamsInstance creates it on first use, and Init replaces it
    /// with whatever instance it is given.
    /// </summary>
    private static AccelerateSunUIParams _params;

    public static AccelerateSunUIParams GetParamsInstance()
    {
        if (null == _params)
        {
            _params = new AccelerateSunUIParams();
        }
        return _params;
    }

    private void Start()
    {
        ripeNowBtn.onClick.AddListener(OnClickRipeNowBtn);
        closeBtn.onClick.AddListener(OnClickCloseBtn);
    }

    /// <summary>
    /// Stops tweens on btnInfoText's object, which is the object the countdown runs on, so the
    /// hidden panel's label is not written any more.
    /// </summary>
    private void OnDisable()
    {
        LeanTween.cancel(btnInfoText.gameObject);
    }


    /// <summary>
    /// Re-fetching on focus lets the wait and the counters catch up with time spent outside the
    /// app.
    /// </summary>
    private void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            RefreshData();
        }
    }

    public void RefreshSunData(decimal num)
    {
        _params.sun_pool = (float)num;
        SetSunText(num);
    }

    private void SetSunText(decimal num)
    {
        sunNumText.text = "剩余阳光:" + num.ToString() ;
    }


    /// <summary>
    /// The fields are read from the response's data object. On success Init runs on the component
    /// held by GameCtrl and then onComplete is called. An error only logs and shows a toast, so
    /// onComplete is not called in that case.
    /// </summary>
    public void RefreshData(Action onComplete=null)
    {
        JSONObject data = new JSONObject();
        data.AddField("pos", "fruit_accelerate_info");
        MySentManager.GetInstance().PostRequest("game/fruit/accelerate/info", data, jo =>
        {
            Debug.Log("----------------OnClickAccelerateSunBtn jo " + jo);
            AccelerateSunUIParams _params = GetParamsInstance();
            jo = jo["data"];
            _params.sun_pool = jo["sun_count"].ToFloat();
            _params.fruit_mature_sun_count = jo["fruit_mature_sun_count"].ToFloat();
            _params.fruit_mature_used_times = jo["fruit_mature_used_times"].ToFloat();
            _params.fruit_mature_day_times = jo["fruit_mature_day_times"].ToFloat();
            _params.fruit_mature_left_time = jo["fruit_mature_left_time"].ToFloat();
            GameCtrl.GetInstance().accelerateSunUI.GetComponent<AccelerateSunUI>().Init(_params);
            if (onComplete != null)
            {
                onComplete();
            }
        }, error =>
        {
            Debug.LogError("error : game/fruit/accelerate/info");
            GameCtrl.GetInstance().OpenToastUI(error);
        });
    }

    public void Init(AccelerateSunUIParams m_params)
    {
        _params = m_params;
        LeanTween.cancel(btnInfoText.gameObject);
        SetSunText((decimal)m_params.sun_pool);
        // fruit_grow_time is divided by 3600 and rounded to two places, so 5400 shows as 1.5.
        bottomInfoBarText.text = "提示：每个柚子正常成熟时长"+ Math.Round(m_params.fruit_grow_time / 3600, 2) + "小时";
        // The float difference is truncated to an int: with 5 daily times and 2 used, freeTimes is
        // 3.
        int freeTimes = (int)(_params.fruit_mature_day_times - _params.fruit_mature_used_times);
        // With no times left the label says to come back tomorrow and no countdown starts.
        // Otherwise a running wait takes over the label for its countdown, and only when there is
        // no wait does the label show the remaining count.
        if (freeTimes == 0)
        {
            btnInfoText.text = "请明日再来";
        }
        else if (!CheckCountDownTimer(ripeNowBtn, btnInfoText, m_params.fruit_mature_left_time, m_params.fruit_mature_interval))
        {
            btnInfoText.text = "今日剩余" + freeTimes + "次";
        }

        // Each later check overrides the earlier one. With 0 times left, a 30 second wait and too
        // little sun, the state ends as no_times.
        if (freeTimes == 0 || m_params.fruit_mature_sun_count > m_params.sun_pool || m_params.fruit_mature_left_time > 0)
        {
            
            if (_params.fruit_mature_sun_count > m_params.sun_pool)
            {
                RN_BTN_STATE = RipeNowBtnState.no_sun;
            }
            if (m_params.fruit_mature_left_time > 0)
            {
                RN_BTN_STATE = RipeNowBtnState.show_timer;
            }
            if (freeTimes==0)
            {
                RN_BTN_STATE = RipeNowBtnState.no_times;
            }
        }
        else
        {
                RN_BTN_STATE = RipeNowBtnState.has_sun;
        }
        
        switch (RN_BTN_STATE)
        {
            case RipeNowBtnState.has_sun:
                SetHasSunBtn();
                break;
            case RipeNowBtnState.no_sun:
                SetNoSunBtn();
                break;
            case RipeNowBtnState.show_timer:
                SetShowTimerBtn();
                break;
            case RipeNowBtnState.no_times:
                SetNoTimesBtn();
                break;
        }
    }

    private void SetNoTimesBtn() {
        ShowBtnGrey(ripeNowBtn);
        ripeNowBtnImage.sprite = noTimesBtnS;
        ripeNowBtnImage.SetNativeSize();
        HidePlayerImage();
    }

    private void SetShowTimerBtn() {
        ShowBtnGrey(ripeNowBtn);
        ripeNowBtnImage.sprite = ripeNowBtnS;
        ripeNowBtnImage.SetNativeSize();
        HidePlayerImage();
    }

    private void SetNoSunBtn() {
        ShowBtnGrey(ripeNowBtn);
        ripeNowBtnImage.sprite = noSunBtnS;
        ripeNowBtnImage.SetNativeSize();
        HidePlayerImage();
    }

    /// <summary>
    /// Only this look makes the button clickable. The player image, which marks an ad-backed use,
    /// appears once the used times reach the free-time count, so 2 used of 2 free shows it.
    /// </summary>
    private void SetHasSunBtn() {
        ShowBtnWhite(ripeNowBtn);
        ripeNowBtnImage.sprite = ripeNowBtnS;
        ripeNowBtnImage.SetNativeSize();

        if (_params.fruit_mature_used_times < _params.fruit_mature_day_free_times)
        {
            HidePlayerImage();
        }
        else
        {
            ShowPlayerImage();
        }
    }

    private void ShowPlayerImage()
    {
        ripeNowPalyerImage.gameObject.SetActive(true);
    }

    private void HidePlayerImage()
    {
        ripeNowPalyerImage.gameObject.SetActive(false);
    }

    /// <summary>
    /// When a wait remains, starts a countdown on the label and returns true. Each tick writes the
    /// formatted time. At zero it cancels the label's tweens and re-fetches, which runs Init again
    /// with fresh data.
    /// </summary>
    private bool CheckCountDownTimer(Button btn, Text btnText, float countDowntime,float interval)
    {
        if (countDowntime > 0)
        {
            Constant.CountDownTimer(btnText.gameObject, countDowntime, s =>
            {
                btnText.text = Constant.AccCDFormatTime(s) + "后可使用";
                if (s == 0)
                {
                    LeanTween.cancel(btnText.gameObject);
                    RefreshData();
                }
            });
            return true;
        }
        return false;
    }

    /// <summary>
    /// Greying also disables ButtonClickInterval and hides the main screen's red dot. The dot is
    /// therefore shown only while ShowBtnWhite has made the button available.
    /// </summary>
    private void ShowBtnGrey(Button btn)
    {
        btn.GetComponent<ButtonClickInterval>().enabled = false;
        btn.interactable = false;
        btn.GetComponent<Image>().sprite = btnGreyBGS;
        btn.GetComponent<Image>().SetNativeSize();
        GameMain.GetInstance().HideRedDotAccelerateSun();
    }

    private void ShowBtnWhite(Button btn)
    {
        btn.GetComponent<ButtonClickInterval>().enabled = true;
        btn.interactable = true;
        btn.GetComponent<Image>().sprite = btnWhiteBGS;
        btn.GetComponent<Image>().SetNativeSize();
        GameMain.GetInstance().ShowRedDotAccelerateSun();
    }


    /// <summary>
    /// Sunshine is checked locally before any request. If the button's child named playImage is
    /// visible, the request goes through a video ad first; otherwise it is posted directly. Both
    /// paths send pos fruit_mature.
    /// </summary>
    private void OnClickRipeNowBtn()
    {
        if (_params.fruit_mature_sun_count > _params.sun_pool)
        {
            GameCtrl.GetInstance().OpenToastUI("阳光不足,无法加速.");
            return;
        }
        JSONObject data = new JSONObject();
        data.AddField("pos", "fruit_mature");
        if (ripeNowBtn.transform.Find("playImage").gameObject.activeSelf)
        {
           MySentManager.GetInstance().ADVideo(data, delegate
            {
                PostRipeNow(data);
            }, delegate (string error)
            {
                GameCtrl.GetInstance().OpenToastUI("视频观看失败，请重试。");
            });
        }
        else {
            PostRipeNow(data);
        }

    }

    /// <summary>
    /// On code 0, the full UI refresh with the response waits until the effect finishes. On a
    /// non-zero code or a network error, the UI is refreshed without data, and a non-empty msg is
    /// shown as a toast.
    /// </summary>
    private void PostRipeNow(JSONObject data)
    {
        MySentManager.GetInstance().PostRequest("game/fruit/accelerate", data, jo =>
        {
            if (jo["code"].ToInt() == 0)
            {

                RipeNowSuccess(delegate {
                    GameMain.GetInstance().RefreshAllUI(jo);
                });
            }
            else
            {
                //刷新ui
                GameMain.GetInstance().RefreshAllUI(null);
                if (jo.HasField("msg") && !Constant.IsNullStr(jo["msg"].str))
                {
                    Debug.Log("--------------------ACCELERATE_FRUIT--msg" + jo["msg"].str);
                    GameCtrl.GetInstance().OpenToastUI(jo["msg"].str);
                }
            }
        }, error =>
        {
            Debug.LogError("error : game/fruit/accelerate/info");
            GameCtrl.GetInstance().OpenToastUI(error);
            GameMain.GetInstance().RefreshAllUI(null);
        });
    }

    /// <summary>
    /// The used count is raised locally, without waiting for a re-fetch. The panel closes right
    /// after the effect starts. The apples captured here ripen, and onComplete runs, only when the
    /// effect's callback fires.
    /// </summary>
    private void RipeNowSuccess(Action onComplete)
    {
        _params.fruit_mature_used_times = _params.fruit_mature_used_times + 1;
        Apple[] apples = GameMain.GetInstance().appleArray;
        AudioCtrl.GetInstance().PlayWinAudio();
        EffectsManager.GetInstance().PlayFullSunshineEffect(delegate {
            foreach (Apple apple in apples)
            {
                apple.RipeNow();
            }
            if (onComplete != null)
            {
                onComplete();
            }
        });
        GameCtrl.GetInstance().CloseAccelerateSunUI();
    }
    private void OnClickCloseBtn()
    {
        GameCtrl.GetInstance().CloseAccelerateSunUI();
    }
}
