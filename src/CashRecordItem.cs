/*
 * Fills one cash history row from a record's time, amount, desc and status fields. The amount is
 * floored to two decimals, all three texts share one colour picked by status, and each text's
 * ContentSizeFitter is applied right away so the row widths fit the new strings in this frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class CashRecordItem : MonoBehaviour
{
    public UnityEngine.UI.Text textRecordTime;
    public UnityEngine.UI.Text textRecordNum;
    public UnityEngine.UI.Text textRecordStatus;
    public Color colorNormalText;
    public Color colorRedText;

    public void Init(JSONObject itemData)
    {
        textRecordTime.text = Constant.Unix2Str(itemData["time"].i, "MM/dd HH:mm:ss");
        textRecordNum.text = $"{Constant.ToFixedFloor(itemData["amount"].f, 2)}元";
        textRecordStatus.text = itemData["desc"].str;
        var color = GetTextColor((int)itemData["status"].i);
        textRecordTime.color = color;
        textRecordNum.color = color;
        textRecordStatus.color = color;
        textRecordTime.GetComponent<ContentSizeFitter>().SetLayoutHorizontal();
        textRecordNum.GetComponent<ContentSizeFitter>().SetLayoutHorizontal();
        textRecordStatus.GetComponent<ContentSizeFitter>().SetLayoutHorizontal();
    }

    /// <summary>
    /// Statuses 1 to 3 use the normal colour; every other value, 4 to 8 or unknown, uses red.
    /// </summary>
    private Color GetTextColor(int status)
    {
        switch (status) {
            case 1:
            case 2:
            case 3:
                return colorNormalText;
            case 8:
            case 7:
            case 6:
            case 5:
            case 4:
                return colorRedText;
            default:
                return colorRedText;
        }
    }
}
