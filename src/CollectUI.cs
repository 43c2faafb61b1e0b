/*
 * Shows a reward-collect popup. Init sets the title, icon and amount from the collect type. It
 * then picks one of three button layouts by adRewardType, and each layout stores an _enableHandler
 * that OnEnable runs to reveal buttons 1.5 seconds later. That handler only takes effect if Init
 * runs before the object is enabled. Clicks either go through ADVideo first or call DoReceive
 * directly. DoReceive posts to a type-specific URL and, on success, reports to _closeHandler and
 * calls CloseCollectUI. OnDisable cancels pending invokes and clears the params, handler and
 * button listeners, so each opening needs a fresh Init.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/** 收取奖励界面 包括 阳光 水滴 和 果实
*/
public class CollectUI : MonoBehaviour
{
    /// <summary>
    /// Each value is mapped by the switch helpers below to a title, icon, request pos, URL and
    /// display name. Fruit and Drip share the water collect endpoint and pos.
    /// </summary>
    [Serializable]
    public enum CollectType
    {
        MultiSunlight,
        SingleSunlight,
        Drip,
        Fruit,
    }

    /// <summary>
    /// The shown code passes only close, from the close button, and success, after a completed
    /// request, to _closeHandler.
    /// </summary>
    [Serializable]
    public enum DoReceiveType
    {
        def,  
        success,
        fail,
        close,
    }

    public Image imgTitle;
    public GameObject objCollectInfo;
    public Image imgCollectIcon;
    public Text textCollectNum;
    public Text textTimes;

    public Button btnRewardAd;

    public Image singleRate;
    public GameObject multiRate;
    public Image imgRate;
    public Button btnRewardFree;
    public Button btnClose;

    /// <summary>
    /// GetSpriteRate reads this as rate minus one, so element 0 is the x1 image.
    /// </summary>
    public Sprite[] spRates;

    public Sprite spTextMultiSunlight;
    public Sprite spTextSingleSunlight;
    public Sprite spTextDrip;
    public Sprite spTextFruit;

    public Sprite spIconSunlight;
    public Sprite spIconFruit;
    public Sprite spIconDrip;

    /// <summary>
    /// adRewardType picks the layout in Init. maxTimes of -1 selects the congratulation text
    /// instead of a remaining count. pos and uiType are sent with ad requests, while DoReceive
    /// builds its own pos from collectType.
    /// </summary>
    public class UIParams
    {
        public int adRewardType;
        public CollectType collectType;
        public long collectNum;
        public int maxTimes;
        public int crtTimes;
        public int adRate;
        public string pos;
        public string uiType;
        public Action<DoReceiveType, JSONObject, JSONObject> _closeHandler;
    }

    /// <summary>
    /// Set by the layout method Init picks, run by OnEnable and cleared by OnDisable.
    /// </summary>
    Action _enableHandler;

    UIParams _uiParams;

    public void Init(UIParams param)
    {
        Debug.Log("----------------------------- collectUI--Init");
        if (param == null) {
            new Exception("params error.");
        }
        // The click handlers read this reference later. OnDisable sets it to null.
        _uiParams = param;
        imgTitle.sprite = GetSpriteTitle(_uiParams.collectType);
        imgTitle.SetNativeSize();

        imgCollectIcon.sprite = GetSpriteRewardIcon(_uiParams.collectType);
        imgCollectIcon.SetNativeSize();

        if (_uiParams.collectType == CollectType.Drip)
        {
            // Only drip amounts go through Constant.WaterNumFormat; the other types show the raw
            // number.
            textCollectNum.text = "x " + Constant.WaterNumFormat(_uiParams.collectNum);
        }
        else
        {
            textCollectNum.text = "x " + _uiParams.collectNum.ToString();
        }
     
        // Rebuilds the layout immediately so the ContentSizeFitter sizes the row to the new sprite
        // and text in this same frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(objCollectInfo.GetComponent<RectTransform>());
        objCollectInfo.GetComponent<ContentSizeFitter>().SetLayoutHorizontal();

        // 1 shows the ad button at rate x1, 2 shows it at adRate with a delayed free button, and 3
        // shows a direct claim. Any other value throws after the title and amount are already set.
        switch (_uiParams.adRewardType)
        {
            case 1:
                SetBtnsAdReceive();
                break;
            case 2:
                SetBtnsRateReceive();
                break;
            case 3:
                SetBtnsDirectReceive();
                break;
            default:
                throw new Exception("ad reward_type error.");
        }
    }

    void SetBtnsAdReceive()
    {
        multiRate.gameObject.SetActive(true);
        // This path pays out through DoReceive(false), so it shows the x1 image.
        imgRate.sprite = GetSpriteRate(1);
        imgRate.SetNativeSize();
        singleRate.gameObject.SetActive(false);

        btnRewardFree.gameObject.SetActive(false);
        btnClose.gameObject.SetActive(false);
        _enableHandler = () =>
        {
            Invoke("ShowCloseBtn", 1.5f);
        };

        textTimes.gameObject.SetActive(false);

        // Listeners are added on every Init and removed only in OnDisable.
        btnRewardAd.onClick.AddListener(OnClickedAdSingleReward);
    }

    void SetBtnsRateReceive()
    {
        multiRate.gameObject.SetActive(true);
        imgRate.sprite = GetSpriteRate(_uiParams.adRate);
        imgRate.SetNativeSize();
        singleRate.gameObject.SetActive(false);

        btnRewardFree.gameObject.SetActive(false);
        btnClose.gameObject.SetActive(false);
        _enableHandler = () =>
        {
            Invoke("ShowReceiveFreeBtn", 1.5f);
            Invoke("ShowCloseBtn", 1.5f);
        };

        // Example: maxTimes 5 and crtTimes 2 show a remaining count of 3. A value of -1 names the
        // reward instead.
        if (_uiParams.maxTimes == -1)
        {
            textTimes.gameObject.SetActive(true);
            textTimes.text = "恭喜获得" + GetCollectStr(_uiParams.collectType);
        }
        else
        {
            textTimes.gameObject.SetActive(true);
            textTimes.text = "今日剩余" + (_uiParams.maxTimes - _uiParams.crtTimes).ToString() + "次";
        }
     
        btnRewardAd.onClick.AddListener(OnClickedAdMultiReward);
        btnRewardFree.onClick.AddListener(OnClickedFreeReward);
    }

    void SetBtnsDirectReceive()
    {
        multiRate.gameObject.SetActive(false);
        singleRate.gameObject.SetActive(true);
        btnRewardFree.gameObject.SetActive(false);
        btnClose.gameObject.SetActive(false);
        // In this layout the ad button claims the reward for free. It stays non-interactable until
        // EnableRewardAdBtn runs 1.5 seconds after enabling.
        btnRewardAd.interactable = false;
        _enableHandler = () =>
        {
            Invoke("EnableRewardAdBtn", 1.5f);
            Invoke("ShowCloseBtn", 1.5f);
        };
        textTimes.gameObject.SetActive(false);
        btnRewardAd.onClick.AddListener(OnClickedFreeReward);
    }

    void ShowCloseBtn()
    {
        btnClose.gameObject.SetActive(true);
    }

    void ShowReceiveFreeBtn()
    {
        btnRewardFree.gameObject.SetActive(true);
    }

    void EnableRewardAdBtn()
    {
        btnRewardAd.interactable = true;
    }

    void OnEnable()
    {
        _enableHandler?.Invoke();

        // This is added on every enable and removed in OnDisable, so a disable/enable cycle leaves
        // exactly one listener.
        btnClose.onClick.AddListener(this.OnClickedClose);
    }

    void OnDisable()
    {
        // Stops any pending 1.5-second reveal so it cannot fire after the popup has been hidden.
        CancelInvoke();
        _enableHandler = null;
        _uiParams = null;
        btnClose.onClick.RemoveAllListeners();
        btnRewardAd.onClick.RemoveAllListeners();
        btnRewardFree.onClick.RemoveAllListeners();
    }

    #region 动画

    Sprite GetSpriteRewardIcon(CollectType receiveType)
    {
        switch (receiveType)
        {
            case CollectType.MultiSunlight:
                return spIconSunlight;
            case CollectType.SingleSunlight:
                return spIconSunlight;
            case CollectType.Fruit:
                return spIconFruit;
            case CollectType.Drip:
                return spIconDrip;
        }
        throw new Exception("Unsupported receive type.");
    }

    Sprite GetSpriteTitle(CollectType receiveType)
    {
        switch (receiveType)
        {
            case CollectType.MultiSunlight:
                return spTextMultiSunlight;
            case CollectType.SingleSunlight:
                return spTextSingleSunlight;
            case CollectType.Fruit:
                return spTextFruit;
            case CollectType.Drip:
                return spTextDrip;
        }
        throw new Exception("Unsupported receive type.");
    }

    /// <summary>
    /// Fruit maps to the same pos as Drip.
    /// </summary>
    string GetPosCollect(CollectType receiveType)
    {
        switch (receiveType)
        {
            case CollectType.MultiSunlight:
                return "sun_collect";
            case CollectType.SingleSunlight:
                return "sun_gain";
            case CollectType.Fruit:
                return "water_collect";
            case CollectType.Drip:
                return "water_collect";
        }
        throw new Exception("Unsupported receive type.");
    }

    string GetURLCollect(CollectType receiveType)
    {
        switch (receiveType)
        {
            case CollectType.MultiSunlight:
                return "game/sun/collect";
            case CollectType.SingleSunlight:
                return "game/sun/gain";
            case CollectType.Fruit:
                return "game/water/collect";
            case CollectType.Drip:
                return "game/water/collect";
        }
        throw new Exception("Unsupported receive type.");
    }

    string GetCollectStr(CollectType receiveType)
    {
        switch (receiveType)
        {
            case CollectType.MultiSunlight:
                return "阳光";
            case CollectType.SingleSunlight:
                return "阳光";
            case CollectType.Fruit:
                return "柚子";
            case CollectType.Drip:
                return "水滴";
        }
        throw new Exception("Unsupported receive type.");
    }

    /// <summary>
    /// The valid range is 1 to spRates.Length. For example, with four sprites an adRate of 3
    /// returns spRates[2], and 0 throws.
    /// </summary>
    Sprite GetSpriteRate(int adRate)
    {
        if (adRate < 1 || adRate > spRates.Length) {
            throw new Exception("Unsupported ad rate.");
        }
        return spRates[adRate - 1];
    }
    #endregion

    #region 点击的处理
    void OnClickedClose()
    {
        // Reports close with no response data before asking GameCtrl to close the popup.
        _uiParams._closeHandler(DoReceiveType.close, null, null);
        GameCtrl.GetInstance().CloseCollectUI();
    }

    void OnClickedAdMultiReward()
    {
        Debug.Log("看广告翻倍领取");
        JSONObject data = new JSONObject();
        data.AddField("pos", _uiParams.pos);
        data.AddField("ui_type", _uiParams.uiType);
        // The reward is requested only in the success callback. On error the message is toasted
        // and the popup stays open.
        MySentManager.GetInstance().ADVideo(data, () => {
            DoReceive(true);
        }, (string err) => {
            GameCtrl.GetInstance().OpenToastUI(err, "");
        });
    }

    void OnClickedAdSingleReward()
    {
        Debug.Log("看广告单倍领取");
        JSONObject data = new JSONObject();
        data.AddField("pos", _uiParams.pos);
        data.AddField("ui_type", _uiParams.uiType);
        MySentManager.GetInstance().ADVideo(data, () => {
            DoReceive(false);
        }, (string err) => {
            GameCtrl.GetInstance().OpenToastUI(err, "");
        });
    }

    void OnClickedFreeReward()
    {
        Debug.Log("直接领取");
        DoReceive(false);
    }

    #endregion

    #region 领取后的处理
    /// <summary>
    /// is_ad is true only on the multiplier path. The x1 ad path and the free claims both send
    /// false.
    /// </summary>
    void DoReceive(bool isRateReceive)
    {
        Debug.Log("DoReceive:" + (isRateReceive ? "翻倍领取":"直接领取"));
        JSONObject data = new JSONObject();
        data.AddField("pos", GetPosCollect(_uiParams.collectType));
        data.AddField("count", _uiParams.collectNum);
        data.AddField("is_ad", isRateReceive);
        Debug.Log("-----------DoReceive data " + data);
        // The params are captured locally so the success callback still reaches the handler even
        // if OnDisable has nulled _uiParams before the response arrives.
        UIParams uiParams = _uiParams;
        RequestUtils.Request(GetURLCollect(_uiParams.collectType), data, (JSONObject res) => {
            Debug.Log("DoReceive 领取成功 res " + res);
            uiParams._closeHandler(DoReceiveType.success, res, data);
            GameCtrl.GetInstance().CloseCollectUI();
        }, (int errorCode, string err) => {
            Debug.Log("DoReceive 领取失败：" + err);
            GameMain.GetInstance().RefreshAllUI(null, 0f);
        });
    }

    #endregion

}
