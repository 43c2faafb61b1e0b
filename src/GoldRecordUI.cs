using UnityEngine;

/// <summary>
/// Coin history: paged from gold/history like the withdrawal history, with GoldRecordItem rows.
/// </summary>
public class GoldRecordUI : CashRecordUI
{
    protected override void Close()
    {
        GameCtrl.GetInstance().CloseGoldRecordUI();
    }

    protected override string Route
    {
        get { return "gold/history"; }
    }

    protected override void InitRow(Transform row, JSONObject itemData)
    {
        row.GetComponent<GoldRecordItem>().Init(itemData);
    }
}
