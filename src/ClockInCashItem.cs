/*
 * Draws one selectable clock-in cash card: Init stores the info and click handler, writes the day
 * count and floored money, and chooses the disabled or normal look. MaybeSelect highlights the
 * card whose id matches and resets the rest; the button passes the stored info to the handler.
 * OnDisable clears both references, so the card ignores clicks and selection until Init runs
 * again.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClockInCashItem : MonoBehaviour, ICashItem
{
    public UnityEngine.UI.Image imgBgDisabled;
    public UnityEngine.UI.Image imgBgSelected;
    public UnityEngine.UI.Image imgBgNormal;
    public UnityEngine.UI.Text textMoney;
    public UnityEngine.UI.Text textTitle;
    public UnityEngine.UI.Button btnCash;
    public Color colorDisabledMoney;
    public Color colorSelectedMoney;
    public Color colorNormalMoney;

    private CashItemInfo _cashItemInfo;
    private IOnClickCashItem _clickHandler;

    public void Init(CashItemInfo info, IOnClickCashItem clickHandler)
    {
        _cashItemInfo = info;
        _clickHandler = clickHandler;
        textTitle.text = "连续打卡" + info.clockIndays + "天";
        textMoney.text = Constant.ToFixedFloor(info.money, 2) + "元";

        if (info.disabled) {
            ToDisabled();
        } else {
            ToNormal();
        }
    }

    public CashItemInfo GetData()
    {
        return _cashItemInfo;
    }

    /// <summary>
    /// A different id sets the normal look even if the card was drawn disabled.
    /// </summary>
    public void MaybeSelect(int id)
    {
        if (_cashItemInfo == null) {
            return;
        }
        if (_cashItemInfo.id == id) {
            ToSelected();
        } else {
            ToNormal();
        }
    }

    public void UnSelect()
    {
        ToNormal();
    }

    private void OnEnable()
    {
        // The lambda reads the fields at click time, so Init may run before or after this listener
        // is added.
        btnCash.onClick.AddListener(() => {
            _clickHandler?.OnClickClockInCashItem(_cashItemInfo);
        });
    }

    private void OnDisable()
    {
        btnCash.onClick.RemoveAllListeners();
        _cashItemInfo = null;
        _clickHandler = null;
    }

    /// <summary>
    /// Each look method activates exactly one of the three backgrounds and sets the money colour to
    /// match.
    /// </summary>
    private void ToSelected()
    {
        textMoney.color = colorSelectedMoney;
        imgBgDisabled.gameObject.SetActive(false);
        imgBgSelected.gameObject.SetActive(true);
        imgBgNormal.gameObject.SetActive(false);
    }

    private void ToNormal()
    {
        textMoney.color = colorNormalMoney;
        imgBgDisabled.gameObject.SetActive(false);
        imgBgSelected.gameObject.SetActive(false);
        imgBgNormal.gameObject.SetActive(true);
    }

    private void ToDisabled()
    {
        textMoney.color = colorDisabledMoney;
        imgBgDisabled.gameObject.SetActive(true);
        imgBgSelected.gameObject.SetActive(false);
        imgBgNormal.gameObject.SetActive(false);
    }
}
