using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Check-in withdrawal tiers: one ClockInCashItem row per tier of the cash data's "pay" list, and
/// the selected one. A tier needing more check-in days than the player has is disabled.
/// </summary>
public class PadCashHigh : MonoBehaviour, IOnClickCashItem
{
    public ClockInCashItem prefabCashItem;

    private readonly List<ClockInCashItem> _items = new List<ClockInCashItem>();
    private CashItemInfo _selectedInfo;

    private void OnEnable()
    {
        EventBus.GetInstance().AddListener(EventDef.RENDER_CASH_PAD, OnRenderCashPad);
    }

    private void OnDisable()
    {
        EventBus.GetInstance().RemoveListener(EventDef.RENDER_CASH_PAD, OnRenderCashPad);
    }

    public CashItemInfo GetSelectedCashItemInfo()
    {
        return _selectedInfo;
    }

    /// <summary>
    /// A disabled tier cannot be chosen; the selection stays where it was.
    /// </summary>
    public void OnClickClockInCashItem(CashItemInfo info)
    {
        if (info == null || info.disabled) {
            return;
        }
        Select(info);
    }

    protected virtual JSONObject GetTiers(JSONObject cashData)
    {
        return cashData["pay"]["items"];
    }

    protected virtual bool IsDisabled(JSONObject cashData, CashItemInfo info)
    {
        return cashData["pay"]["clock_count"].i < info.clockIndays;
    }

    protected virtual void InitItem(ClockInCashItem item, CashItemInfo info)
    {
        item.Init(info, this);
    }

    /// <summary>
    /// The rows are built anew each time. The selected tier stays when the new data still offers
    /// it open, else the first open tier is selected; with none open the first tier is, so that
    /// the server's refusal shows on withdrawal.
    /// </summary>
    private void OnRenderCashPad(object param)
    {
        JSONObject cashData = (JSONObject)param;
        foreach (ClockInCashItem item in _items) {
            Destroy(item.gameObject);
        }
        _items.Clear();

        CashItemInfo selected = null, first = null;
        foreach (JSONObject tier in GetTiers(cashData).list) {
            // {"id":1,"title":"新人提现","cash_mode":"open","clock_count":0,"money":"4.00"}
            CashItemInfo info = new CashItemInfo {
                id = (int)tier["id"].i,
                cashMode = tier["cash_mode"].str,
                money = tier["money"].ToFloat(),
                clockIndays = (int)tier["clock_count"].i,
                cashDesc = tier["title"].str
            };
            info.disabled = IsDisabled(cashData, info);
            ClockInCashItem item = Instantiate(prefabCashItem, transform);
            InitItem(item, info);
            _items.Add(item);
            first = first ?? info;
            if (!info.disabled && (selected == null || (_selectedInfo != null && info.id == _selectedInfo.id))) {
                selected = info;
            }
        }
        Select(selected ?? first);
    }

    /// <summary>
    /// Disabled rows are left alone, since MaybeSelect would turn them normal.
    /// </summary>
    private void Select(CashItemInfo info)
    {
        _selectedInfo = info;
        foreach (ClockInCashItem item in _items) {
            if (info != null && !item.GetData().disabled) {
                item.MaybeSelect(info.id);
            }
        }
    }
}
