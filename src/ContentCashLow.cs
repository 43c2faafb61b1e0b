/*
 * Drives the cash page built from a flat record with desc, gold and exchange_rate fields. Enabling
 * renders the data cached in CashDataManager or emits REFRESH_CASH_DATA and waits for
 * LOAD_CASH_DATA_SUCCESS. Refresh broadcasts the coin count, the money value GetAmount derives
 * from it, the rate and the pad data, then relayouts after 0.1 seconds. A click needs a login,
 * cached data and enough money for the PadCashLow selection before pay/start is posted.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ContentCashLow : MonoBehaviour
{
    public GameObject objUserInfoPad;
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
        OnReLayoutSV(null);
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

        textCashDesc.text = jo["desc"].str.Replace("\\n", "\n");
        EventBus.GetInstance().Emit(EventDef.RENDER_USER_COIN, jo["gold"].i);
        EventBus.GetInstance().Emit(EventDef.RENDER_USER_MONEY, GetAmount(jo));
        EventBus.GetInstance().Emit(EventDef.RENDER_MONEY_EXCHANGE_RATE, jo["exchange_rate"].i);
        EventBus.GetInstance().Emit(EventDef.RENDER_CASH_PAD, jo);

        OnReLayoutSV(null);
    }

    private void OnReLayoutSV(object param)
    {
        Debug.Log("WithdrawUI: OnReLayoutSV");
        LeanTween.delayedCall(0.1f, () => {
            LayoutRebuilder.ForceRebuildLayoutImmediate(transform.GetComponent<RectTransform>());
            transform.GetComponent<ContentSizeFitter>().SetLayoutVertical();
        });
    }

    private float GetAmount(JSONObject cashData)
    {
        // The cast makes the division floating point: gold 25000 at rate 10000 gives 2.5 instead
        // of 2. A rate of 0 falls back to 10000, so the same gold still gives 2.5.
        return (float)cashData["gold"].i / (cashData["exchange_rate"].i == 0 ? 10000 : cashData["exchange_rate"].i);
    }

    private void OnClickedCash()
    {
        if (!MySentManager.GetInstance().IsLogin()) {
            Debug.Log("OnClickedCash: 需要先登录.");
            MySentManager.GetInstance().LoginWX();
            return;
        }
        var cashItemInfo = objCashPad.GetComponent<PadCashLow>().GetSelectedCashItemInfo();
        var cashData = CashDataManager.GetInstance().GetCashData();
        // Without cached data there is no amount to check, so the click is dropped.
        if (cashData == null) return;
        // Example: 2.5 available against a 4.00 item shows the not-enough-coins toast and sends
        // nothing.
        if (GetAmount(cashData) < cashItemInfo.money) {
            GameCtrl.GetInstance().OpenToastUI("金币不足", "");
            return;
        }
        DoCash(cashItemInfo);
    }

    private void DoCash(CashItemInfo info)
    {
        Debug.Log("DoCash: " + info.ToString());
        var reqBody = new JSONObject();
        reqBody.AddField("id", info.id);
        // Unlike the pay/start call in ContentCashHigh, this reply carries its own code and msg: 0
        // shows msg and refreshes all UI, 20513 starts LoginWX, any other code shows msg, and a
        // null reply shows a server error toast.
        MySentManager.GetInstance().PostRequest("pay/start", reqBody, res => {
            if (res != null && !res.IsNull) {
                var code = res["code"].i;
                if (code == 0) {  // 请求成功
                    Debug.Log("提现成功");
                    GameCtrl.GetInstance().OpenToastUI(res["msg"].str, "");
                    EventBus.GetInstance().Emit(EventDef.REFRESH_ALL_UI, null);
                } else if (code == 20513) {  // 需要登录
                    MySentManager.GetInstance().LoginWX();
                } else {
                    Debug.Log("提现失败：" + res["msg"].str);
                    GameCtrl.GetInstance().OpenToastUI(res["msg"].str, "");
                }
            } else {
                Debug.Log("提现失败：服务器错误");
                GameCtrl.GetInstance().OpenToastUI("服务器错误", "");
            }
        }, err => {
            // A request failure shows the raw error string.
            Debug.Log("提现失败：" + err);
            GameCtrl.GetInstance().OpenToastUI(err, "");
        });
    }
}
