using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lucky-wheel result: the icon of the plate item that was won and the amount awarded.
/// </summary>
public class TurntableCompleteUI : MonoBehaviour
{
    public Button btnClose;
    public Image imgReward;
    public Text textRewardNum;

    /// <summary>
    /// plateItem["icon"] is the server's icon file name (see GameCtrl.GetRewardSprite);
    /// rewardInfo["num"] is the amount awarded.
    /// </summary>
    public void Init(JSONObject rewardInfo, JSONObject plateItem)
    {
        imgReward.sprite = GameCtrl.GetInstance().GetRewardSprite(plateItem["icon"].str);
        imgReward.SetNativeSize();
        textRewardNum.text = "x " + rewardInfo["num"].i;
    }

    private void Start()
    {
        btnClose.onClick.AddListener(() =>
        {
            GameCtrl.GetInstance().CloseTurntableCompleteUI();
        });
    }
}
