/*
 * Shows the how-to-play text loaded from Resources and closes through GameCtrl.
 */
using UnityEngine;
using UnityEngine.UI;

public class HowToPlayUI : MonoBehaviour
{
    public Text textContent;
    public Button btnClose;
    public ScrollRect scrollView;

    private void OnEnable()
    {
        btnClose.onClick.AddListener(OnClickedBtnClose);

        // Each {space} marker becomes a non-breaking space, so the Text component does not wrap at
        // those spots.
        textContent.text = Resources.Load<TextAsset>("Data/howToPlay").text.Replace("{space}", "\u00A0");
    }

    private void OnDisable()
    {
        btnClose.onClick.RemoveListener(OnClickedBtnClose);
    }

    private void OnClickedBtnClose()
    {
        GameCtrl.GetInstance().CloseHowToPlayUI();
    }
}
