/*
 * Wires the settings panel's buttons in Start: close hides the panel, three buttons open GameCtrl
 * views, and the version label is filled from GameMain. InitApproveUI shows the contact block and
 * hides the account cancellation and sign-out buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingUI : MonoBehaviour
{
    public GameObject contactWay;
    public Button closeBtns;
    public Button userAgreementBtn;
    public Button privacyPolicyBtn;
    public Button accountCancellationBtn;
    public Button aboutBtn;
    public Button signoutBtn;
    public Text versionText;
    // Start is called before the first frame update
    void Start()
    {
        closeBtns.onClick.AddListener(()=> {
            transform.gameObject.SetActive(false);
        });
        userAgreementBtn.onClick.AddListener(() => {
            GameCtrl.GetInstance().OpenUserAgreementUI();
        });
        privacyPolicyBtn.onClick.AddListener(() => {
            GameCtrl.GetInstance().OpenPrivacyPolicyUI();
        });
        accountCancellationBtn.onClick.AddListener(() => {
            GameCtrl.GetInstance().OpenAccountCancellationUI();
        });
        aboutBtn.onClick.AddListener(() => {
            AboutGame();
        });
        signoutBtn.onClick.AddListener(() => {
            Signout();
        });
        // The version is read once, when Start runs.
        versionText.text = GameMain.GetInstance().Version;
    }

    //过审用
    public void InitApproveUI() 
    {
        contactWay.gameObject.SetActive(true);
        accountCancellationBtn.gameObject.SetActive(false);
        signoutBtn.gameObject.SetActive(false);
    }

    private void AboutGame()
    {
        Debug.Log("-----------AboutGames");
    }

    /// <summary>
    /// Logged-in users are logged out with no callbacks; guests only get a toast.
    /// </summary>
    private void Signout()
    {
        Debug.Log("-----------Signout");
        if (MySentManager.GetInstance().IsLogin())
        {
            MySentManager.GetInstance().LogOut(null,null) ;
        }
        else 
        {
            GameCtrl.GetInstance().OpenToastUI("游客，不能退出登录。", "");

        }
    }
}
