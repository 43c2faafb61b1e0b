using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows what a claim brought: the reward's icon and its amount times the rate. Closing it plays
/// the interstitial ad that the claim queued on PLAY_INSTER_AD, once.
/// </summary>
public class ReceiveCompleteUI : MonoBehaviour
{
    public Image imgReceiveIcon;
    public Text textReceiveNum;
    public Button btnClose;

    public Sprite spIconSunlight;
    public Sprite spIconDrip;
    public Sprite spIconFruit;
    public Sprite spIconCoin;
    public Sprite spIconBarrel;

    /// <summary>
    /// jo["reward"] holds one reward key beside an optional "pay_sign"; jo["rate"] multiplies its
    /// amount.
    /// </summary>
    public void Init(JSONObject jo)
    {
        string rewardName = jo["reward"].keys.First(s => !s.Equals("pay_sign"));
        long num = (long)jo["reward"][rewardName].ToInt() * jo["rate"].ToInt();

        imgReceiveIcon.sprite = GetSpriteRewardIcon(rewardName);
        imgReceiveIcon.SetNativeSize();
        textReceiveNum.text = "x " + (rewardName == "water" ? Constant.WaterNumFormat(num) : num.ToString());
    }

    private void OnEnable()
    {
        btnClose.onClick.AddListener(OnClickedClose);
    }

    private void OnDisable()
    {
        btnClose.onClick.RemoveAllListeners();
    }

    private void OnClickedClose()
    {
        GameCtrl.GetInstance().CloseReceiveCompleteUI();
        EventBus.GetInstance().EmitOnce(EventDef.PLAY_INSTER_AD);
    }

    private Sprite GetSpriteRewardIcon(string rewardName)
    {
        switch (rewardName)
        {
            case "sun":
                return spIconSunlight;
            case "water":
                return spIconDrip;
            case "fruit":
                return spIconFruit;
            case "gold":
                return spIconCoin;
            case "bag":
                return spIconBarrel;
            default:
                throw new Exception("Unsupported reward type.");
        }
    }
}
