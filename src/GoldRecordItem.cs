/*
 * Fills one coin history row: time, a name kept to ten characters, and the signed count coloured
 * by direction.
 */
using UnityEngine;
using UnityEngine.UI;

public class GoldRecordItem : MonoBehaviour
{
    public UnityEngine.UI.Text textCoinTime;
    public UnityEngine.UI.Text textCoinName;
    public UnityEngine.UI.Text textCoinNum;
    public Color colorNormalText;
    public Color colorRedText;

    public void Init(JSONObject itemData)
    {
        textCoinTime.text = Constant.Unix2Str(itemData["time"].i, "MM/dd HH:mm:ss");
        var name = itemData["name"].str;
        // A 12-character name becomes its first 9 plus ..., while one of exactly 10 stays whole.
        if (name.Length > 10) {
            name = name.Substring(0, 9) + "...";
        }
        textCoinName.text = name;
        // Zero counts as income and shows +0.
        var isGetIn = itemData["count"].i >= 0;
        textCoinNum.text = (isGetIn ? "+" : "-") + System.Math.Abs(itemData["count"].i);
        textCoinNum.color = isGetIn? colorNormalText : colorRedText;
    }
}
