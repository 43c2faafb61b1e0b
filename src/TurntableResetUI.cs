using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tells whether the lucky wheel can still be reset today.
/// </summary>
public class TurntableResetUI : MonoBehaviour
{
    public Button btnClose;
    public GameObject objCanReset;
    public GameObject objCanNotReset;

    public void Init(bool canReset)
    {
        objCanReset.SetActive(canReset);
        objCanNotReset.SetActive(!canReset);
    }

    private void Start()
    {
        btnClose.onClick.AddListener(() =>
        {
            GameCtrl.GetInstance().CloseTurntableResetUI();
        });
    }
}
