/*
 * Fills a help panel from a JSON object's "title" and "info" string fields, skipping either text
 * component if it is unassigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class HelpInfoPanel : MonoBehaviour
{
    public Text titleText;
    public Text infoText;
    public Text clickText;

    /// <summary>
    /// 设置内容数据
    /// </summary>
    public void SetData(JSONObject data)
    {
        if (titleText != null)
        {
            titleText.text = data["title"].str;
        }
        if (infoText != null)
        {
            infoText.text = data["info"].str;
        }
    }
}
