/*
 * Shows a closable bubble: SetInfo writes the title, a line break and then the message into one
 * text, and either the close button or CloseBubbleTips destroys the whole object.
 */
using UnityEngine;
using UnityEngine.UI;

public class BubbleTips : MonoBehaviour
{
    public Text infoText;
    public Button closeBtn;

    const string bubbleStr = "{title}\n{msg}";

    void Start()
    {
        closeBtn.onClick.AddListener(() => Destroy(gameObject));
    }

    public void SetInfo(string title,string msg)
    {
        infoText.text = bubbleStr.Replace("{title}", title).Replace("{msg}", msg);
    }

    public void CloseBubbleTips()
    {
        Destroy(gameObject);
    }
}
