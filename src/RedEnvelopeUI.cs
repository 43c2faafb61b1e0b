/*
 * Drives a red-envelope popup with a closed (intact) panel and an opened (disassembled) panel, and
 * exposes the last awakened instance through a static accessor. Init resets to the closed panel
 * and configures it by GameMain's redPacketData.type, adding a pulsing hand pointer for type 1.
 * DoOpenRE later swaps to the opened panel, and SetRedEnvelope fills the amounts from a JSON
 * object.
 */
using UnityEngine;
using UnityEngine.UI;

public class RedEnvelopeUI : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so GetInstance returns null until an instance has awakened.
    /// </summary>
    private static RedEnvelopeUI instance;

    public GameObject intactUI;
    public GameObject disassembledUI;
    public GameObject playerImage;

    public Text rewardCoinNumText;
    public Text hadCoinNumText;
    public Button continueBtn;
    public Button withdrawalsNowBtn;
    public Button openREBtn;
    public Button closeREBtn;

    public static RedEnvelopeUI GetInstance()
    {
        return instance;
    }

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        continueBtn.onClick.AddListener(() => { OnClickContinueBtn(); });
        withdrawalsNowBtn.onClick.AddListener(() => { OnClickWithdrawalsNowBtn(); });
        openREBtn.onClick.AddListener(() => {  OnClickOpenREBtn(); });
        closeREBtn.onClick.AddListener(() => { OnClickCloseREBtn(); });
    }

    private void OnClickContinueBtn()
    {
        transform.gameObject.SetActive(false);
    }

    private void OnClickWithdrawalsNowBtn()
    {
        transform.gameObject.SetActive(false);
        GameCtrl.GetInstance().OpenMyInfoUI();
    }

    /// <summary>
    /// Only forwards to GameMain; the panel swap itself is done in DoOpenRE.
    /// </summary>
    private void OnClickOpenREBtn()
    {
        GameMain.GetInstance().OpenRedEnvelope();
    }
    /// <summary>
    /// Stops the hand tween before hiding the hand, so the repeating scale does not keep running on
    /// an inactive object.
    /// </summary>
    public void DoOpenRE()
    {
        LeanTween.cancel(GameMain.GetInstance().hand);
        GameMain.GetInstance().hand.SetActive(false);
        CloseIntactUI();
        OpenDisassembledUI();
    }

    private void OnClickCloseREBtn()
    {
        transform.gameObject.SetActive(false);
    }

    /// <summary>
    /// For example, an amount of 12.5 is shown with two decimals as "12.50" followed by the unit
    /// text. The reward is shown as "x" plus reward.diamond.
    /// </summary>
    public void SetRedEnvelope(JSONObject jo)
    {
        Debug.Log("--------------------- SetRedEnvelope  jo "+ jo);
        hadCoinNumText.text = float.Parse(jo["my"]["amount"].ToString()).ToString("F2") + "(元)"; 
        rewardCoinNumText.text = "x" + jo["reward"]["diamond"].ToString();
    }

    /// <summary>
    /// CloseDisassembledUI runs first and also hides the hand, so only type 1 turns the hand back
    /// on. Type 0 and unknown types only reset the panels.
    /// </summary>
    public void Init()
    {
        OpenIntactUI();
        CloseDisassembledUI();
        switch (GameMain.GetInstance().redPacketData.type)
        {
            case 0://无
                Debug.Log(" 无红包" + GameMain.GetInstance().redPacketData.type);
                break;
            case 1://新手
                Debug.Log(" 新手红包" + GameMain.GetInstance().redPacketData.type);
                //红包提示手型
                GameObject _hand = GameMain.GetInstance().hand;
                Vector2 _size = _hand.GetComponent<RectTransform>().sizeDelta;
                _hand.SetActive(true);
                // The hand is reparented under this popup, placed on the open button, then shifted
                // right and down by its own width and height.
                _hand.transform.parent = transform;
                _hand.transform.position = openREBtn.transform.position;
                _hand.transform.localPosition += new Vector3(_size.x, -_size.y);
                playerImage.SetActive(false);
                // setRepeat(-1) loops the pulse until DoOpenRE or CloseDisassembledUI cancels it.
                LeanTween.scale(GameMain.GetInstance().hand, Vector3.one * 1.3f, 0.5f).
                           setRepeat(-1).setOnComplete(() =>
                           {
                           });
                closeREBtn.gameObject.SetActive(false);//新手红包不能关闭
                break;
            case 2://广告

                Debug.Log(" 广告红包" + GameMain.GetInstance().redPacketData.type);
                playerImage.SetActive(true);
                closeREBtn.gameObject.SetActive(true);
                break;
            default:
                break;
        }
    }

    private void OpenIntactUI()
    {
        Debug.Log("---------OpenIntactUI");
        intactUI.SetActive(true);
    }

    private void CloseIntactUI()
    {
        Debug.Log("---------CloseIntactUI");
        intactUI.SetActive(false);
    }

    /// <summary>
    /// Type 1 offers the withdraw button, which hides the popup and opens the account info view.
    /// Other types offer continue, which only hides the popup.
    /// </summary>
    private void OpenDisassembledUI()
    {
        Debug.Log("---------OpenDisassembledUI");
        if (GameMain.GetInstance().redPacketData.type == 1)//新手红包
        {
            withdrawalsNowBtn.gameObject.SetActive(true);
            continueBtn.gameObject.SetActive(false);
        }
        else 
        {
            withdrawalsNowBtn.gameObject.SetActive(false);
            continueBtn.gameObject.SetActive(true);
        }
        disassembledUI.SetActive(true);
    }

    private void CloseDisassembledUI()
    {
        Debug.Log("---------CloseDisassembledUI");
        disassembledUI.SetActive(false);
        LeanTween.cancel(GameMain.GetInstance().hand);
        GameMain.GetInstance().hand.SetActive(false);
    }
    void Update()
    {

    }
}
