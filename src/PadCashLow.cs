/// <summary>
/// Coin withdrawal tiers, from the cash data's own list, in the rows of the check-in tiers
/// titled with the tier's name. None is disabled: ContentCashLow checks the coins on withdrawal.
/// </summary>
public class PadCashLow : PadCashHigh
{
    protected override JSONObject GetTiers(JSONObject cashData)
    {
        return cashData["items"];
    }

    protected override bool IsDisabled(JSONObject cashData, CashItemInfo info)
    {
        return false;
    }

    protected override void InitItem(ClockInCashItem item, CashItemInfo info)
    {
        base.InitItem(item, info);
        item.textTitle.text = info.cashDesc;
    }
}
