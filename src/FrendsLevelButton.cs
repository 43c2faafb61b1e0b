/*
 * Sets the friend count shown on a tab button and refits the label and its title container to the
 * new text width.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FrendsLevelButton : MonoBehaviour
{
    public Text textNum;
    public GameObject objTitle;

    public void SetNum(int num)
    {
        textNum.text = string.Format(" ({0:D}人)", num);
        StartCoroutine(RelayoutTitle());
    }

    private IEnumerator RelayoutTitle()
    {
        // Waits for the end of the frame so the new text is in place, then rebuilds the text
        // before the title that contains it.
        yield return new WaitForEndOfFrame();
        LayoutRebuilder.ForceRebuildLayoutImmediate(textNum.GetComponent<RectTransform>());
        textNum.GetComponent<ContentSizeFitter>().SetLayoutHorizontal();
        LayoutRebuilder.ForceRebuildLayoutImmediate(objTitle.GetComponent<RectTransform>());
        objTitle.GetComponent<ContentSizeFitter>().SetLayoutHorizontal();
    }

}
