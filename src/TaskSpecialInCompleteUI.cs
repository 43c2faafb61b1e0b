/*
 * Popup showing a coin amount. Both buttons close it through GameCtrl, and the callback given to
 * Init runs in OnDisable, so it fires whenever the popup is hidden, whether by a button or
 * otherwise.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TaskSpecialInCompleteUI : MonoBehaviour {
    public Text rewardNumText;
    public Button closeBtn;
    public Button rewardBtn;
    private Action onCloseCallback;

    public void Init(int coinNum, Action _cCallback) {
        onCloseCallback = _cCallback;
        rewardNumText.text = "金币： +" + coinNum;
    }
    void Start() {
        rewardBtn.onClick.AddListener(() => {
            GameCtrl.GetInstance().CloseTaskSpecialInCompleteUI();
        });
        closeBtn.onClick.AddListener(() => {
            GameCtrl.GetInstance().CloseTaskSpecialInCompleteUI();
        });
    }

    private void OnDisable() {
        if (onCloseCallback != null) {
            onCloseCallback();
        }
    }
}
