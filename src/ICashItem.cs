/// <summary>
/// A withdrawal tier row (ClockInCashItem); its pad calls the row itself, nothing through this.
/// </summary>
public interface ICashItem
{
}
