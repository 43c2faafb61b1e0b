/*
 * Listeners are added on enable and removed on disable, so each text shows the payload of its
 * render event as it arrives while the pad is enabled, and a disabled pad misses events and keeps
 * its old text until the next event after it is enabled again.
 */
using UnityEngine;

/// <summary>
/// The player's coins, their cash value and the exchange rate on a withdrawal page, drawn from
/// the page's render events.
/// </summary>
public class PadUserInfo : MonoBehaviour
{
    public UnityEngine.UI.Text textCoin;
    public UnityEngine.UI.Text textMoney;
    public UnityEngine.UI.Text textExchangeRate;

    private void OnEnable()
    {
        EventBus.GetInstance().AddListener(EventDef.RENDER_USER_COIN, OnRenderUserCoin);
        EventBus.GetInstance().AddListener(EventDef.RENDER_USER_MONEY, OnRenderUserMoney);
        EventBus.GetInstance().AddListener(EventDef.RENDER_MONEY_EXCHANGE_RATE, OnRenderExchangeRate);
    }

    private void OnDisable()
    {
        EventBus.GetInstance().RemoveListener(EventDef.RENDER_USER_COIN, OnRenderUserCoin);
        EventBus.GetInstance().RemoveListener(EventDef.RENDER_USER_MONEY, OnRenderUserMoney);
        EventBus.GetInstance().RemoveListener(EventDef.RENDER_MONEY_EXCHANGE_RATE, OnRenderExchangeRate);
    }

    private void OnRenderUserCoin(object param)
    {
        // The payload must be a boxed long: a boxed int or any other type makes this unboxing cast
        // throw.
        textCoin.text = ((long)param).ToString();
    }

    private void OnRenderUserMoney(object param)
    {
        // The payload must be a boxed float, since a boxed double would make the unboxing cast
        // throw.
        textMoney.text = Constant.ToFixedFloor((float)param, 2) + "元";
    }

    private void OnRenderExchangeRate(object param)
    {
        textExchangeRate.text = ((long)param).ToString();
    }
}
