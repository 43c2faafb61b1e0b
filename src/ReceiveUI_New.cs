/*
 * Shows a reward-claim popup from a caller-built UIParams and reports the user's choice through
 * receiveListener, without sending any claim request itself. Init fills the icon, amount and
 * optional daily-count text, then picks one of three button layouts by adRewardType. Every layout
 * leaves its claim buttons non-interactable and stores a 2-second enable in _enableHandler, which
 * OnEnable runs. Init therefore has to be called before the object is enabled, and again before
 * each showing, because OnDisable clears the parameters, the handler and the listeners.
 */
using Games;
using UnityEngine;
using UnityEngine.UI;
using System;

public class ReceiveUI_New: MonoBehaviour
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
    /// Caller-filled settings. The defaults give the multiplied layout (2) at rate 1 for coins.
    /// </summary>
    public class UIParams
    {
        public int adRewardType = 2;
        public ReceiveType receiveType = ReceiveType.Coin;
        public long receiveNum = 0;
        public bool showTimes = false;
        public int maxTimes = 0;
        public int crtTimes = 0;
        public int adRate = 1;
        public string pos;
        public string uiType;
        /// <summary>
        /// Receives true after a successful video, whether single or multiplied, and false for a
        /// free claim. If it is null, a claim does nothing.
        /// </summary>
        public Action<bool> receiveListener;
    }

    public Image imgBgLight = null;

    public GameObject objReceiveInfo = null;
    public Image imgReceiveIcon = null;
    public Text textReceiveNum = null;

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

    private Action _enableHandler = null;
    private UIParams _uiParams = null;

    public void Init(UIParams uiParams)
    {
        _uiParams = uiParams;

        imgReceiveIcon.sprite = GetSpriteRewardIcon(_uiParams.receiveType);
        imgReceiveIcon.SetNativeSize();
        
        if (_uiParams.receiveType == ReceiveType.Drip)
        {
            textReceiveNum.text = "x " + Constant.WaterNumFormat(_uiParams.receiveNum);
        }
        else
        {
            textReceiveNum.text = "x " + _uiParams.receiveNum;
        }

        // The close button starts hidden in every layout.
        btnClose.gameObject.SetActive(false);
        textTimes.gameObject.SetActive(_uiParams.showTimes);
        // With maxTimes 5 and crtTimes 2 this shows "今日 2/5". With maxTimes 0 it shows crtTimes as
        // a remaining count instead.
        textTimes.text = _uiParams.maxTimes > 0
            ? "今日 " + _uiParams.crtTimes + "/" + _uiParams.maxTimes
            : "今日剩余 " + _uiParams.crtTimes + " 次";

        LayoutRebuilder.ForceRebuildLayoutImmediate(objReceiveInfo.GetComponent<RectTransform>());
        objReceiveInfo.GetComponent<ContentSizeFitter>().SetLayoutHorizontal();

        // Uses the same codes as the JSON-driven popup: 1 single ad, 2 multiplied ad plus free, 3
        // direct. Other values throw.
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

    private void SetBtnsAdReceive()
    {
        multiRate.gameObject.SetActive(true);

        imgRate.sprite = GetSpriteRate(1);
        imgRate.SetNativeSize();

        singleRate.gameObject.SetActive(false);

        btnReceiveFree.gameObject.SetActive(false);

        btnReceiveAd.onClick.AddListener(OnClickedAdSingleReceive);
        btnReceiveAd.interactable = false;
        _enableHandler = () => { Invoke("EnableReceiveBtns", 2f); };
    }

    /// <summary>
    /// The free button is visible at once here, but it and the ad button both stay disabled until
    /// EnableReceiveBtns runs 2 seconds after enabling.
    /// </summary>
    private void SetBtnsRateReceive()
    {
        multiRate.gameObject.SetActive(true);

        imgRate.sprite = GetSpriteRate(_uiParams.adRate);
        imgRate.SetNativeSize();

        singleRate.gameObject.SetActive(false);

        btnReceiveFree.gameObject.SetActive(true);

        btnReceiveAd.onClick.AddListener(OnClickedAdMultiReceive);
        btnReceiveFree.onClick.AddListener(OnClickedFreeReceive);
        btnReceiveAd.interactable = false;
        btnReceiveFree.interactable = false;
        _enableHandler = () => { Invoke("EnableReceiveBtns", 2f); };
    }

    /// <summary>
    /// The direct layout reuses the ad button as the free claim, so the listener receives false.
    /// </summary>
    private void SetBtnsDirectReceive()
    {
        multiRate.gameObject.SetActive(false);
        singleRate.gameObject.SetActive(true);

        btnReceiveFree.gameObject.SetActive(false);

        btnReceiveAd.onClick.AddListener(OnClickedFreeReceive);
        btnReceiveAd.interactable = false;
        _enableHandler = () => { Invoke("EnableReceiveBtns", 2f); };
    }

    /// <summary>
    /// Enables both buttons in every layout. In layouts where the free button is hidden, it still
    /// cannot be clicked.
    /// </summary>
    private void EnableReceiveBtns()
    {
        btnReceiveAd.interactable = true;
        btnReceiveFree.interactable = true;
    }

    /// <summary>
    /// Starts the 2-second button delay and restarts the background spin from zero rotation.
    /// </summary>
    private void OnEnable()
    {
        _enableHandler?.Invoke();

        imgBgLight.transform.rotation = Quaternion.identity;
        LeanTween.rotateZ(imgBgLight.gameObject, 180, 10f).setLoopClamp();
    }

    /// <summary>
    /// Pending enables are cancelled, and the claim buttons' listeners are cleared so the next Init
    /// does not stack handlers.
    /// </summary>
    private void OnDisable()
    {
        CancelInvoke();
        _uiParams = null;
        _enableHandler = null;

        btnReceiveAd.onClick.RemoveAllListeners();
        btnReceiveFree.onClick.RemoveAllListeners();

        LeanTween.cancel(imgBgLight.gameObject);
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
    /// Indexes spRates from 1, so rate 1 gives spRates[0]; out-of-range rates throw.
    /// </summary>
    private Sprite GetSpriteRate(int adRate)
    {
        if (adRate < 1 || adRate > spRates.Length)
        {
            throw new Exception("Unsupported ad rate.");
        }

        return spRates[adRate - 1];
    }
    
    /// <summary>
    /// On video success the listener gets true. On failure an error toast appears and the listener
    /// is not called.
    /// </summary>
    private void OnClickedAdMultiReceive()
    {
        Debug.Log("看广告翻倍领取: " + _uiParams);

        var jo = new JSONObject();
        jo.AddField("pos", _uiParams.pos);
        jo.AddField("ui_type", _uiParams.uiType);

        MySentManager.GetInstance().ADVideo(jo, () =>
        {
            _uiParams.receiveListener?.Invoke(true);
        }, (string err) =>
        {
            GameCtrl.GetInstance().OpenToastUI(err, "");
        });
    }

    /// <summary>
    /// Identical to the multiplied handler, so the listener can tell ad claims from free ones but
    /// not single from multiplied.
    /// </summary>
    private void OnClickedAdSingleReceive()
    {
        Debug.Log("看广告单倍领取: " + _uiParams);

        var jo = new JSONObject();
        jo.AddField("pos", _uiParams.pos);
        jo.AddField("ui_type", _uiParams.uiType);

        MySentManager.GetInstance().ADVideo(jo, () =>
        {
            _uiParams.receiveListener?.Invoke(true);
        }, (string err) =>
        {
            GameCtrl.GetInstance().OpenToastUI(err, "");
        });
    }

    private void OnClickedFreeReceive()
    {
        Debug.Log("直接领取: " + _uiParams);

        _uiParams.receiveListener?.Invoke(false);
    }
}
