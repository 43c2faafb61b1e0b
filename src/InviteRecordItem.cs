/*
 * Fills one invite history row with its date, name, level tag and gold count, then resizes it.
 */
using UnityEngine;
using UnityEngine.UI;

public class InviteRecordItem : MonoBehaviour
{
    public Text textDate;
    public Text textName;
    public Text textGold;
    public Image imgLevel;
    public GameObject objInfo;

    public void Init(long unixTime, string name, Sprite spTag, int gold)
    {
        textDate.text = Constant.Unix2Str(unixTime, "MM月dd日");
        textName.text = name;
        textGold.text = string.Format("{0}", gold);
        imgLevel.sprite = spTag;
        imgLevel.SetNativeSize();
        // The name is rebuilt before its container, so the container's content size fitter
        // measures the new name width.
        LayoutRebuilder.ForceRebuildLayoutImmediate(textName.GetComponent<RectTransform>());
        LayoutRebuilder.ForceRebuildLayoutImmediate(objInfo.GetComponent<RectTransform>());
        objInfo.GetComponent<ContentSizeFitter>().SetLayoutHorizontal();
    }
}
