/*
 * Small dialog where both close buttons hide it. The cancellation button asks MySentManager to
 * remove the account only when a user is logged in; guests get a toast instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class AccountCancellationUI : MonoBehaviour
{
    public Button closeBtn;
    public Button closeBigBtn;
    public Button accountCancellationBtn;

    private void Start()
    {
        closeBtn.onClick.AddListener(() =>
        {
            transform.gameObject.SetActive(false);
        });
        closeBigBtn.onClick.AddListener(() =>
        {
            transform.gameObject.SetActive(false);
        });
        accountCancellationBtn.onClick.AddListener(() =>
        {
            AccountCancellation();
        });

    }

    private void AccountCancellation()
    {
        Debug.Log("-------------------AccountCancellation");
        if (MySentManager.GetInstance().IsLogin())
        {
            MySentManager.GetInstance().RemoveAccount();
        }
        else
        {
            GameCtrl.GetInstance().OpenToastUI("游客，不能注销账号");
        }
        
    }
}
