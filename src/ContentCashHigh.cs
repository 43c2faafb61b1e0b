/*
 * Drives the cash page built from nested pay and my objects. Enabling subscribes to
 * LOAD_CASH_DATA_SUCCESS and either renders the data CashDataManager already holds or emits
 * REFRESH_CASH_DATA so that manager fetches it. Refresh writes the description and hands the
 * money, clock-in and pad data to the other pads as events, then schedules a relayout. The cash
 * button needs a login and a PadCashHigh selection before it posts pay/start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ContentCashHigh : MonoBehaviour
{
    public GameObject objUserInfoPad;
    public GameObject objClockInPad;
    public GameObject objCashPad;
    public GameObject objCashDescPad;
    public UnityEngine.UI.Button btnCash;
    public UnityEngine.UI.Text textCashDesc;

    private void OnEnable()
    {
        EventBus.GetInstance().AddListener(EventDef.LOAD_CASH_DATA_SUCCESS, OnLoadCashDataSuccess);

        var localCashData = CashDataManager.GetInstance().GetCashData();
        if (localCashData == null) {
            EventBus.GetInstance().Emit(EventDef.REFRESH_CASH_DATA, null);
        } else {
            OnLoadCashDataSuccess(localCashData);
        }

        btnCash.onClick.AddListener(OnClickedCash);
        // Lays the panel out once right away, before any data has rendered.
        LayoutRebuilder.ForceRebuildLayoutImmediate(transform.GetComponent<RectTransform>());
        transform.GetComponent<ContentSizeFitter>().SetLayoutVertical();
    }

    private void OnDisable()
    {
        EventBus.GetInstance().RemoveListener(EventDef.LOAD_CASH_DATA_SUCCESS, OnLoadCashDataSuccess);
        btnCash.onClick.RemoveAllListeners();
    }

    private void OnLoadCashDataSuccess(object param)
    {
        StartCoroutine(Refresh((JSONObject)param));
    }

    private IEnumerator Refresh(JSONObject jo)
    {
        yield return new WaitForEndOfFrame();
        // Literal \n sequences from the server become line breaks.
        textCashDesc.text = jo["pay"]["desc"].str.Replace("\\n", "\n");
        EventBus.GetInstance().Emit(EventDef.RENDER_USER_MONEY, jo["my"]["amount"].f);
        EventBus.GetInstance().Emit(EventDef.RENDER_CLOCK_IN_INFO, jo["pay"]);
        EventBus.GetInstance().Emit(EventDef.RENDER_CASH_PAD, jo);
        OnReLayoutSV(null);
    }

    private void OnReLayoutSV(object param)
    {
        Debug.Log("WithdrawUI: OnReLayoutSV");
        // Runs 0.1 seconds later, after the render events have been handled, and rebuilds the
        // description pad before the panel so the panel's fitter measures its final height.
        LeanTween.delayedCall(0.1f, () => {
            objCashDescPad.GetComponent<ContentSizeFitter>().SetLayoutVertical();
            LayoutRebuilder.ForceRebuildLayoutImmediate(transform.GetComponent<RectTransform>());
            transform.GetComponent<ContentSizeFitter>().SetLayoutVertical();
        });
    }

    private void OnClickedCash()
    {
        Debug.Log("OnClickedCash");
        if (!MySentManager.GetInstance().IsLogin()) {
            MySentManager.GetInstance().LoginWX();
            return;
        }
        var cashItemInfo = objCashPad.GetComponent<PadCashHigh>().GetSelectedCashItemInfo();
        // With no card selected the click does nothing.
        if (cashItemInfo == null) return;
        DoCash(cashItemInfo);
    }

    private void DoCash(CashItemInfo info)
    {
        Debug.Log("DoCash: " + info.ToString());
        var reqBody = new JSONObject();
        reqBody.AddField("id", info.id);
        RequestUtils.Request("pay/start", reqBody,
        (res) => {
            GameCtrl.GetInstance().OpenToastUI("提现成功", "");
            // REFRESH_ALL_UI is emitted only after a successful pay/start.
            EventBus.GetInstance().Emit(EventDef.REFRESH_ALL_UI, null);
        },
        (errorCode, err) =>
        {
            // Error 20513 starts LoginWX instead of showing the error text.
            if (errorCode == 20513) {  // 需要登录
                MySentManager.GetInstance().LoginWX();
                return;
            }
            Debug.Log("提现失败：" + err);
            GameCtrl.GetInstance().OpenToastUI(err, "");
        });
    }
}
