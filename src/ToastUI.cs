/*
 * Shows a title and message toast that fades out by itself. Init sizes each text through SetText
 * and rebuilds the toast layout; OnEnable schedules DoClose three seconds later, which fades the
 * CanvasGroup from 1 to 0 over 0.4 seconds and then hands the toast to GameCtrl to close.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToastUI : MonoBehaviour
{
    public int titleMaxWidth;
    public int contentMaxWidth;
    public UnityEngine.UI.Text textTitle;
    public UnityEngine.UI.Text textContent;
    public GameObject toast;

    public void Init(string msg, string title="")
    {
        SetText(ref textTitle, title, ref titleMaxWidth);
        SetText(ref textContent, msg, ref contentMaxWidth);
        LayoutRebuilder.ForceRebuildLayoutImmediate(toast.GetComponent<RectTransform>());
    }

    private void OnEnable()
    {
        Invoke("DoClose", 3f);
    }

    private void SetText(ref UnityEngine.UI.Text textCtrl, string textStr, ref int maxWidth)
    {
        if (textStr != "") {
            // Size is reset and the fitter set to preferred width so preferredWidth measures the
            // new string alone; text wider than maxWidth is then pinned to that width by the steps
            // below.
            textCtrl.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 0);
            textCtrl.GetComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
            textCtrl.text = textStr;
            if (textCtrl.preferredWidth > maxWidth) {
                textCtrl.GetComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
                textCtrl.GetComponent<RectTransform>().sizeDelta = new Vector2(maxWidth, 0);
            }
            textCtrl.gameObject.SetActive(true);
        } else {
            textCtrl.gameObject.SetActive(false);
        }
        LayoutRebuilder.ForceRebuildLayoutImmediate(textCtrl.rectTransform);
    }

    private void DoClose()
    {
        LeanTween.value(toast, val => {
            toast.GetComponent<CanvasGroup>().alpha = val;
        }, 1f, 0f, 0.4f)
        .setEaseOutQuart()
        .setOnComplete(() => {
            GameCtrl.GetInstance().CloseToastUI(toast);
        });
    }
}
