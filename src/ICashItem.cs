/// <summary>
/// A withdrawal tier row as its pad uses it: read its tier, select the row with a tier id, or
/// clear the selection.
/// </summary>
public interface ICashItem
{
    CashItemInfo GetData();
    void MaybeSelect(int id);
    void UnSelect();
}
