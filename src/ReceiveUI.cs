/*
 * Shows a reward-claim popup built from a server JSON object, then claims the reward through a
 * request whose endpoint depends on whether a video was watched. Init parses the reward, fills the
 * icon and amount, and picks one of three button layouts by the ad reward_type. Each layout stores
 * a timed reveal in _enableHandler, which OnEnable runs, so Init has to come before the object is
 * enabled. OnDisable cancels pending Invokes, drops the button listeners, stops the background
 * tween and clears the parameters, so every showing needs a fresh Init. A successful claim closes
 * the popup, opens the completion view and emits a refresh event.
 */
using Games;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System;

public class ReceiveUI : MonoBehaviour
{
    public enum ReceiveType
    {
        Sunlight,
        Drip,
        Fruit,
        Coin,
        Barrel
    }

    /// <summary>
    /// Values parsed by Init; maxTimes and crtTimes are never set or read in this class, and
    /// textTimes is hidden in every layout.
    /// </summary>
    public class UIParams
    {
        public int adRewardType = 0;
        public ReceiveType receiveType;
        public long receiveNum = 0;
        public int maxTimes = 0;
        public int crtTimes = 0;
        public int adRate;
        public string pos;
        public string uiType;
    }

    public Image imgBgLight = null;

    public GameObject objReceiveInfo = null;
    public Image imgReceiveIcon = null;
    public Text textReceiveNum = null;

    public Text textInfoReceive = null;
    public Text textTimes = null;

    public Button btnReceiveAd =null;

    public Image singleRate = null;

    public GameObject multiRate = null;
    public Image imgRate = null;

    public Button btnReceiveFree = null;

    public Button btnClose = null;

    public Sprite[] spRates = null;

    public Sprite spIconSunlight = null;
    public Sprite spIconDrip = null;
    public Sprite spIconFruit = null;
    public Sprite spIconCoin = null;
    public Sprite spIconBarrel = null;

    /// <summary>
    /// Deferred reveal set by one of the SetBtns methods and run by OnEnable; it is null before
    /// Init and again after OnDisable.
    /// </summary>
    private Action _enableHandler = null;
    private UIParams _uiParams = null;

    /// <summary>
    /// Expects jo to hold reward, ad.reward_type, rate and pos, and missing or unsupported reward
    /// data throws from the helpers below. Example: reward {"pay_sign": ..., "gold": 50} gives
    /// rewardName "gold", type Coin and receiveNum 50, shown as "x 50".
    /// </summary>
    public void Init(JSONObject jo,string uiType)
    {
        Debug.Log("ReceiveUI------------------Init");
        string rewardName = GetRewardName(jo["reward"]);
        _uiParams = new UIParams
        {
            adRewardType = jo["ad"]["reward_type"].ToInt(),
            receiveType = GetRewardType(rewardName),
            receiveNum = jo["reward"][rewardName].ToInt(),
            adRate = jo["rate"].ToInt(),
            pos = jo["pos"].str,
            uiType = uiType
        };

        imgReceiveIcon.sprite = GetSpriteRewardIcon(_uiParams.receiveType);
        imgReceiveIcon.SetNativeSize();

        textInfoReceive.text = "恭喜获得" + GetRewardStr(_uiParams.receiveType);
        
        // Water amounts are formatted through Constant.WaterNumFormat, while other types print the
        // raw number.
        if (_uiParams.receiveType == ReceiveType.Drip)
        {
            textReceiveNum.text = "x " + Constant.WaterNumFormat(_uiParams.receiveNum);
        }
        else
        {
            textReceiveNum.text = "x " + _uiParams.receiveNum;
        }

        // The info row is rebuilt at once so its width fits the new icon and amount text in this
        // frame rather than at the next layout pass.
        LayoutRebuilder.ForceRebuildLayoutImmediate(objReceiveInfo.GetComponent<RectTransform>());
        objReceiveInfo.GetComponent<ContentSizeFitter>().SetLayoutHorizontal();

        // 1 is a single-rate ad claim, 2 a multiplied ad claim with a free alternative, and 3 an
        // immediate claim. Any other value throws, leaving the buttons unconfigured.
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

    /// <summary>
    /// Ad-only layout: the badge shows the first rate sprite, the free button stays hidden, and the
    /// close button appears 3 seconds after enabling, so until then the only action is watching a
    /// video.
    /// </summary>
    private void SetBtnsAdReceive()
    {
        multiRate.gameObject.SetActive(true);

        imgRate.sprite = GetSpriteRate(1);
        imgRate.SetNativeSize();

        singleRate.gameObject.SetActive(false);

        btnReceiveFree.gameObject.SetActive(false);

        btnClose.gameObject.SetActive(false);
        _enableHandler = () => { Invoke("ShowCloseBtn", 3f); };

        textTimes.gameObject.SetActive(false);

        btnReceiveAd.onClick.AddListener(OnClickedAdSingleReceive);
    }

    /// <summary>
    /// Multiplied layout: the badge shows the server rate, e.g. rate 2 uses spRates[1]. The free
    /// and close buttons both appear 3 seconds after enabling, while the ad button is usable
    /// immediately.
    /// </summary>
    private void SetBtnsRateReceive()
    {
        multiRate.gameObject.SetActive(true);

        imgRate.sprite = GetSpriteRate(_uiParams.adRate);
        imgRate.SetNativeSize();

        singleRate.gameObject.SetActive(false);

        btnReceiveFree.gameObject.SetActive(false);

        btnClose.gameObject.SetActive(false);
        _enableHandler = () =>
        {
            Invoke("ShowReceiveFreeBtn", 3f);
            Invoke("ShowCloseBtn", 3f);
        };

        textTimes.gameObject.SetActive(false);

        btnReceiveAd.onClick.AddListener(OnClickedAdMultiReceive);
        btnReceiveFree.onClick.AddListener(OnClickedFreeReceive);
    }

    /// <summary>
    /// Direct layout: the ad button itself becomes the free claim, but it stays non-interactable
    /// for 1.5 seconds after enabling, which is also when the close button appears.
    /// </summary>
    private void SetBtnsDirectReceive()
    {
        multiRate.gameObject.SetActive(false);
        singleRate.gameObject.SetActive(true);

        btnReceiveFree.gameObject.SetActive(false);

        btnClose.gameObject.SetActive(false);
        btnReceiveAd.interactable = false;
        _enableHandler = () =>
        {
            Invoke("EnableReceiveAdBtn", 1.5f);
            Invoke("ShowCloseBtn", 1.5f);
        };

        textTimes.gameObject.SetActive(false);

        btnReceiveAd.onClick.AddListener(OnClickedFreeReceive);
    }

    private void ShowCloseBtn()
    {
        btnClose.gameObject.SetActive(true);
    }

    private void ShowReceiveFreeBtn()
    {
        btnReceiveFree.gameObject.SetActive(true);
    }

    private void EnableReceiveAdBtn()
    {
        btnReceiveAd.interactable = true;
    }

    /// <summary>
    /// Runs the layout's timed reveal. The close listener is added here and removed in OnDisable,
    /// so it is registered once per showing.
    /// </summary>
    private void OnEnable()
    {
        Debug.Log("ReceiveUI------------------OnEnable");

        _enableHandler?.Invoke();

        btnClose.onClick.AddListener(OnClickedClose);

        // Resetting the rotation first makes each showing start the spin from zero, and
        // setLoopClamp restarts the 180-degree, 10-second rotation after each pass.
        imgBgLight.transform.rotation = Quaternion.identity;
        LeanTween.rotateZ(imgBgLight.gameObject, 180, 10f).setLoopClamp();
    }

    private void OnDisable()
    {
        Debug.Log("ReceiveUI------------------OnDisable");
        // Cancels reveals still pending, so a popup hidden before its delay ends does not show its
        // buttons later.
        CancelInvoke();
        _uiParams = null;
        _enableHandler = null;

        btnClose.onClick.RemoveAllListeners();
        btnReceiveAd.onClick.RemoveAllListeners();
        btnReceiveFree.onClick.RemoveAllListeners();

        LeanTween.cancel(imgBgLight.gameObject);
    }

    private string GetRewardStr(ReceiveType receiveType)
    {
        switch (receiveType)
        {
            case ReceiveType.Sunlight:
                return "阳光";
            case ReceiveType.Fruit:
                return "柚子";
            case ReceiveType.Drip:
                return "水滴";
            case ReceiveType.Coin:
                return "金币";
            case ReceiveType.Barrel:
                return "果篮";
            default:
                throw new Exception("Unsupported receive type.");
        }
    }

    private Sprite GetSpriteRewardIcon(ReceiveType receiveType)
    {
        switch (receiveType)
        {
            case ReceiveType.Sunlight:
                return spIconSunlight;
            case ReceiveType.Fruit:
                return spIconFruit;
            case ReceiveType.Drip:
                return spIconDrip;
            case ReceiveType.Coin:
                return spIconCoin;
            case ReceiveType.Barrel:
                return spIconBarrel;
            default:
                throw new Exception("Unsupported receive type.");
        }
    }

    /// <summary>
    /// Maps a 1-based rate to spRates: rate 1 gives spRates[0], and 0, negatives or values past the
    /// array length throw.
    /// </summary>
    private Sprite GetSpriteRate(int adRate)
    {
        if (adRate < 1 || adRate > spRates.Length)
        {
            throw new Exception("Unsupported ad rate.");
        }

        return spRates[adRate - 1];
    }

    private void OnClickedClose()
    {
        GameCtrl.GetInstance().CloseReceiveUI();
    }

    /// <summary>
    /// Plays a video first, and only on success claims through the multiplied endpoint. On failure
    /// it shows the error as a toast and leaves the popup open.
    /// </summary>
    private void OnClickedAdMultiReceive()
    {
        Debug.Log("看广告翻倍领取: " + _uiParams);

        var jo = new JSONObject();
        jo.AddField("pos", _uiParams.pos);
        jo.AddField("ui_type", _uiParams.uiType);

        MySentManager.GetInstance().ADVideo(jo, () =>
        {
            DoReceive(true);
        }, (string err) =>
        {
            GameCtrl.GetInstance().OpenToastUI(err, "");
        });
    }

    /// <summary>
    /// Same video flow as the multiplied claim, but success claims through the plain reward
    /// endpoint.
    /// </summary>
    private void OnClickedAdSingleReceive()
    {
        Debug.Log("看广告单倍领取: " + _uiParams);

        var jo = new JSONObject();
        jo.AddField("pos", _uiParams.pos);
        jo.AddField("ui_type", _uiParams.uiType);

        MySentManager.GetInstance().ADVideo(jo, () =>
        {
            DoReceive(false);
        }, (string err) =>
        {
            GameCtrl.GetInstance().OpenToastUI(err, "");
        });
    }

    private void OnClickedFreeReceive()
    {
        Debug.Log("直接领取: " + _uiParams);

        DoReceive(false);
    }

    /// <summary>
    /// Sends pos to "rewardad" when isRateReceive is true, otherwise to "reward". A failure shows a
    /// toast and keeps the popup open.
    /// </summary>
    private void DoReceive(bool isRateReceive)
    {
        Debug.Log("DoReceive:" + (isRateReceive ? "翻倍领取" : "直接领取"));

        JSONObject jo = new JSONObject();
        jo.AddField("pos", _uiParams.pos);

        // The success callback reads this local copy rather than _uiParams, which OnDisable sets
        // to null if the popup is hidden before the response returns.
        string posId = _uiParams.pos;

        RequestUtils.Request(isRateReceive ? "rewardad" : "reward", jo, (JSONObject res) =>
        {
            Debug.Log("DoReceive 领取成功");
            // On success, the response and pos go to GameCtrl.CheckAddListenerInsterAD, then this
            // popup is closed, the completion view opens with the response, and the refresh event
            // is emitted, in that order.
            GameCtrl.CheckAddListenerInsterAD(res, posId);
            GameCtrl.GetInstance().CloseReceiveUI();
            GameCtrl.GetInstance().OpenReceiveCompleteUI(res);
            EventBus.GetInstance().Emit(EventDef.REFRESH_ALL_UI, null);
        }, (int errorCode, string err) =>
        {
            Debug.Log("DoReceive 领取失败：" + err);
            GameCtrl.GetInstance().OpenToastUI("领取失败：" + err, "");
        });
    }

    /// <summary>
    /// Returns the first key that is not pay_sign. Null, JSON null, no keys, or only pay_sign all
    /// throw, and with several reward keys only the first is shown.
    /// </summary>
    private string GetRewardName(JSONObject rewardJson)
    {
        if (rewardJson == null || rewardJson.IsNull) throw new Exception("reward info error.");
        if (rewardJson.keys.Count <= 0) throw new Exception("reward info error.");

        var arr = rewardJson.keys.Where(s => !s.Equals("pay_sign")).ToList();
        if (arr.Count <= 0) throw new Exception("reward info error.");

        return arr[0];
    }

    /// <summary>
    /// Maps the server reward key to a display type. Unknown keys throw, so a new reward kind needs
    /// a case here, in GetRewardStr and in GetSpriteRewardIcon.
    /// </summary>
    private ReceiveType GetRewardType(string rewardName)
    {
        switch (rewardName)
        {
            case "sun":
                return ReceiveType.Sunlight;
            case "water":
                return ReceiveType.Drip;
            case "fruit":
                return ReceiveType.Fruit;
            case "gold":
                return ReceiveType.Coin;
            case "bag":
                return ReceiveType.Barrel;
            default:
                throw new Exception("Unsupported reward type.");
        }
    }
}
