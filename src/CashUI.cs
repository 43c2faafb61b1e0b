/*
 * On Android only, shows the settings button when the config's is_setting value parses to nonzero
 * and wires it to open the settings UI; other platforms and a config that IsNull leave the button
 * as the scene set it. OnDisable drops the listener so each enable adds just one.
 */
using UnityEngine;
using UnityEngine.UI;

public class CashUI : MonoBehaviour
{
    public Button btnSettings;

    public GameObject objCashLow;
    public GameObject objCashHigh;

    private void OnEnable()
    {
        if (Application.platform == RuntimePlatform.Android) {
            var config = MySentManager.GetInstance().GetConfig();
            if (!config.IsNull) {
                var isSettingButton = int.Parse(config["is_setting"].ToString()) != 0;
                btnSettings.gameObject.SetActive(isSettingButton);
                if (isSettingButton) {
                    btnSettings.onClick.AddListener(() => {
                        GameCtrl.GetInstance().OpenSettingUI();
                    });
                }
            }
        }
    }

    private void OnDisable()
    {
        btnSettings.onClick.RemoveAllListeners();
    }
}
