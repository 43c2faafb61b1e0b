/*
 * On enable, wires the close button to GameCtrl and shows the Data/userAgreement text resource
 * with its {gamename} placeholder filled; OnDisable removes the button listeners.
 */
using UnityEngine;
using UnityEngine.UI;


public class UserAgreementUI : MonoBehaviour
{
    public Button closeBtns;
    public RectTransform content;
    public Text infoText;

    private void OnEnable()
    {
        closeBtns.onClick.AddListener(() => {
            GameCtrl.GetInstance().CloseUserAgreementUI();
        });
        var userAgreement = Resources.Load<TextAsset>("Data/userAgreement").text;
        infoText.text = userAgreement.Replace("{gamename}", "柚子熟了");
    }

    private void OnDisable()
    {
        closeBtns.onClick.RemoveAllListeners();
    }
}
