/// <summary>
/// Told when a check-in withdrawal tier is clicked.
/// </summary>
public interface IOnClickCashItem
{
    void OnClickClockInCashItem(CashItemInfo info);
}
