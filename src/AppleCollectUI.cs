/*
 * Dialog shown after collecting a fruit, offering to sell it for coins or store it in a basket.
 * Init takes a UIParams, fills the labels and, by adRewardType, wires the reward buttons. It also
 * stores an _enableHandler that OnEnable runs to reveal the close button, and sometimes the plain
 * reward button, after showNomalDTime seconds, so Init must run before the object is enabled. A
 * chosen reward goes through DoReceive, which posts to the sell or basket endpoint according to
 * the selected toggle, then calls _closeHandler and closes the dialog.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AppleCollectUI : MonoBehaviour
{
    public Text appleNumText;
    public Text sellInfo;
    public Text caskInfo;
    public Button rewardBtn;
    public Button nomalRewardBtn;
    public Button closeBtn;
    public MyToggleGroup toggleGroup;
    public MyToggle sellToggle;
    public MyToggle caskToggle;
    public Image imgRate;
    public Image playerImage;
    public Sprite[] spRates;

    /// <summary>
    /// The close kinds passed to _closeHandler. This class sends only sellSuccess and
    /// saveCaskSuccess.
    /// </summary>
    public enum AppleCollectUICloseType
    {
        def=0,
        sellSuccess,
        sellfail,
        saveCaskSuccess,
        saveCaskfail,
        close,
    }

    private const float showNomalDTime = 1.5f;
    private Action _enableHandler = null;
    public class UIParams
    {
        public float fruitPrice;
        public int caskNum;
        public String pos;
        /// <summary>
        /// Called on success with the close kind, the server object (data.game for a sale, data for
        /// a basket) and the request payload that was sent.
        /// </summary>
        public Action<AppleCollectUICloseType, JSONObject,JSONObject> _closeHandler;

        public int adRate;//广告倍数
        public int adRewardType = REWARD_TYPE_RATE;//奖励策略 无广告，广告直接领取，广告翻倍
        public String uiType = "Apple";
    }

    /// <summary>
    /// Replaced by Init. GetParamsInstance creates an instance only when none exists yet.
    /// </summary>
    private static UIParams _uiParams;


    public static UIParams GetParamsInstance()
    {
        if (null == _uiParams)
        {
            _uiParams = new UIParams();
        }
        return _uiParams;
    }
    void Start()
    {
        sellToggle.btn.onClick.AddListener(OnClickSellToggle);
        caskToggle.btn.onClick.AddListener(OnClickCaskToggle);
    }

    /// <summary>
    /// With no baskets, the sell toggle is forced on, because storing is not possible.
    /// </summary>
    private void InitToggle()
    {
        if (_uiParams.caskNum == 0)
        {
            sellToggle.IsOn = true;
        }
    }

    private void OnEnable()
    {
        _enableHandler?.Invoke();
        // Added on each enable and removed in OnDisable, so the close button holds one listener
        // per showing.
        closeBtn.onClick.AddListener(OnClickedClose);
    }

    private void OnDisable()
    {
        // Cancelling pending Invoke calls and dropping the handler keeps a reveal from firing
        // after the dialog is hidden. The listeners Init added are removed here, so each showing
        // needs a fresh Init.
        CancelInvoke();
        _enableHandler = null;
        rewardBtn.onClick.RemoveAllListeners();
        nomalRewardBtn.onClick.RemoveAllListeners();
        closeBtn.onClick.RemoveAllListeners();
    }

    private void OnClickedClose()
    {
        GameCtrl.GetInstance().CloseAppleCollectUI();
    }

    private void ShowCloseBtn()
    {
        closeBtn.gameObject.SetActive(true);
    }

    private void ShowNomalRewardBtn()
    {
        nomalRewardBtn.gameObject.SetActive(true);
    }

    public void Init(UIParams param)
    {
        Debug.Log("--------------------AppleCollectUI-Init"+ param.ToString());
        _uiParams = param;
        appleNumText.text = "x " + 1;
        sellInfo.text = "当前价格：" + param.fruitPrice + "金币";
        caskInfo.text = "果篮剩余：" + param.caskNum + "个";
        InitToggle();
        //显示rewardBtn位置不对，先刷新一下y  x看起来正常
        LayoutRebuilder.ForceRebuildLayoutImmediate(rewardBtn.GetComponent<RectTransform>());
        rewardBtn.GetComponent<ContentSizeFitter>().SetLayoutHorizontal();
        switch (_uiParams.adRewardType) {
            case REWARD_TYPE_AD:
                SetBtnsAdReceive();
                break;
            case REWARD_TYPE_RATE:
                SetBtnsRateReceive();
                break;
            case REWARD_TYPE_FREE:
                SetBtnsDirectReceive();
                break;
        }
    }

    /// <summary>
    /// Maps a rate to its sprite at index rate minus one, so rate 2 uses spRates[1]. A rate below 1
    /// or past the end of the array throws.
    /// </summary>
    private Sprite GetSpriteRate(int adRate) {
        if (adRate < 1 || adRate > spRates.Length)
        {
            throw new Exception("Unsupported ad rate.");
        }
        return spRates[adRate - 1];
    }

    /// <summary>
    /// Single reward behind an ad. The rate image shows rate 1, and only the close button appears
    /// after the delay.
    /// </summary>
    private void SetBtnsAdReceive()
    {
        playerImage.gameObject.SetActive(true);
        imgRate.sprite = GetSpriteRate(1);
        imgRate.SetNativeSize();
        nomalRewardBtn.gameObject.SetActive(false);
        closeBtn.gameObject.SetActive(false);
        _enableHandler = delegate
        {
            Invoke("ShowCloseBtn", showNomalDTime);
        };
        rewardBtn.onClick.AddListener(OnClickedAdSingleReward);
    }

    /// <summary>
    /// The reward button watches an ad for the rated reward. After the delay, a plain reward button
    /// and the close button appear.
    /// </summary>
    private void SetBtnsRateReceive()
    {
        Debug.Log("---------------------SetBtnsRateReceive");
        playerImage.gameObject.SetActive(true);
        imgRate.sprite = GetSpriteRate( _uiParams.adRate);
        imgRate.SetNativeSize();
        nomalRewardBtn.gameObject.SetActive(false);
        closeBtn.gameObject.SetActive(false);
        _enableHandler = delegate
        {
            Invoke("ShowNomalRewardBtn", showNomalDTime);
            Invoke("ShowCloseBtn", showNomalDTime);
        };
        rewardBtn.onClick.AddListener(OnClickedAdMultiReward);
        nomalRewardBtn.onClick.AddListener(OnClickedFreeReward);
    }

    /// <summary>
    /// No ad is involved: the player image is hidden and the reward button claims directly.
    /// </summary>
    private void SetBtnsDirectReceive()
    {
        playerImage.gameObject.SetActive(false);
        nomalRewardBtn.gameObject.SetActive(false);
        closeBtn.gameObject.SetActive(false);
        _enableHandler = delegate
        {

            Invoke("ShowCloseBtn", showNomalDTime);
        };
        rewardBtn.onClick.AddListener(OnClickedFreeReward);
    }


    public void OnClickRewardBtn()
    {
        MyToggle toggle = toggleGroup.GetIsOnToggle();
        if (toggle == sellToggle)
        {
            PostSell(true);
        }
        else if (toggle == caskToggle)
        {
            PostCask(true);
        }
    }


    private void OnClickNomalRewardBtn()
    {
        MyToggle toggle = toggleGroup.GetIsOnToggle();
        if (toggle == sellToggle)
        {
            PostSell(false);
        }
        else if (toggle == caskToggle)
        {
            PostCask(false);
        }
    }



    private void OnClickSellToggle()
    {
        if (!sellToggle.IsOn) ChangeToggle();
    }

    private void OnClickCaskToggle()
    {
        if (!caskToggle.IsOn) ChangeToggle();
    }

    /// <summary>
    /// Only the cask toggle is flipped here, and only when a basket exists. With no basket, a toast
    /// explains why nothing changes.
    /// </summary>
    private void ChangeToggle()
    {
        if (_uiParams.caskNum == 0)
        {
            MySentManager.GetInstance().ShowToastMsg("提示: 无可用果篮，不进行勾选。");
        }
        else
        {
            caskToggle.IsOn = !caskToggle.IsOn;
        }
    }

    private void OnClickedAdMultiReward() {
        Debug.Log("看广告翻倍领取");
        JSONObject d =new JSONObject();
        d.AddField("pos", _uiParams.pos);
        d.AddField("ui_type", _uiParams.uiType);
        // After the ad, DoReceive(true) sends is_ad true. If the ad fails, the error is only shown
        // as a toast.
        MySentManager.GetInstance().ADVideo(d,delegate
        {
                DoReceive(true);
        }, delegate (string err)
        {
            GameCtrl.GetInstance().OpenToastUI(err);
        });
    }

    private void OnClickedAdSingleReward() {
        Debug.Log("看广告单倍领取");
        JSONObject d = new JSONObject();
        d.AddField("pos", _uiParams.pos);
        d.AddField("ui_type", _uiParams.uiType);
        // After this ad, DoReceive is called with false, so is_ad false is sent.
        MySentManager.GetInstance().ADVideo(d, delegate
        {
            DoReceive(false);
        }, delegate (string err)
        {
            GameCtrl.GetInstance().OpenToastUI(err);
        });
    }

    private void OnClickedFreeReward() {
        Debug.Log("直接领取");
        DoReceive(false);
    }

    /// <summary>
    /// The selected toggle picks the endpoint. With neither toggle on, nothing is sent.
    /// </summary>
    private void DoReceive(bool isAD) {
        Debug.Log("---------------------DoReceive");
        MyToggle toggle = toggleGroup.GetIsOnToggle();
        if (toggle == sellToggle)
        {
            PostSell(isAD);
        }
        else if (toggle == caskToggle)
        {
            PostCask(isAD);
        }

    }

    /// <summary>
    /// Matched against adRewardType in Init. Any other value wires no reward listener.
    /// </summary>
    private const int REWARD_TYPE_RATE = 2;
    private const int REWARD_TYPE_AD = 1;
    private const int REWARD_TYPE_FREE = 3;

    /// <summary>
    /// Posts the position and is_ad. On code 0 the handler receives data.game and the dialog
    /// closes. A non-zero code shows msg as a toast if present and leaves the dialog open, and so
    /// does a network error.
    /// </summary>
    public void PostSell(bool isAD)
    {
        Debug.Log("---------------------PostSell");
        JSONObject data = new JSONObject();
        data.AddField("pos", _uiParams.pos);
        data.AddField("is_ad", isAD);
        MySentManager.GetInstance().PostRequest("game/fruit/gainsell", data,jo =>
        {
            if (jo["code"].ToInt() == 0) {
                Debug.Log("---------------------FRUIT_GAINSELL- jo " + jo);
                _uiParams._closeHandler(AppleCollectUICloseType.sellSuccess, jo["data"]["game"],data);
                GameCtrl.GetInstance().CloseAppleCollectUI();
            }
            else if (jo.HasField("msg"))
            {
                GameCtrl.GetInstance().OpenToastUI(jo["msg"].str, "操作失败");
            }
        }
        ,error=>
        {
            GameCtrl.GetInstance().OpenToastUI(error, "操作失败");
         });

    }
    /// <summary>
    /// Same flow as PostSell against the basket endpoint, except that the handler receives the
    /// whole data object.
    /// </summary>
    public void PostCask(bool isAD)
    {
        JSONObject data = new JSONObject();
        data.AddField("pos", _uiParams.pos);
        data.AddField("is_ad", isAD);
        MySentManager.GetInstance().PostRequest("game/fruit/gain", data, jo =>
        {
            if (jo["code"].ToInt() == 0)
            {
                Debug.Log("---------------------FRUIT_GAIN- jo " + jo);
                _uiParams._closeHandler(AppleCollectUICloseType.saveCaskSuccess, jo["data"],data);
                GameCtrl.GetInstance().CloseAppleCollectUI();
            }
            else
            {
                if (jo.HasField("msg"))
                {
                    GameCtrl.GetInstance().OpenToastUI(jo["msg"].str, "操作失败");
                }
            }
        }
       , error => {
            GameCtrl.GetInstance().OpenToastUI(error, "操作失败");
       });
    }

}
