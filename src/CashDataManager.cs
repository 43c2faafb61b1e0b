/*
 * Caches the cash info JSON for the whole process. The first GetInstance call creates the single
 * instance, and only then does its constructor subscribe to the refresh, login-success and
 * coin-update events. A refresh posts pay/info, stores the reply, announces its gold value and
 * then LOAD_CASH_DATA_SUCCESS, which the cash panels wait for.
 */
using UnityEngine;

public class CashDataManager
{
    private static CashDataManager _instance;

    private JSONObject _cashData;

    private CashDataManager()
    {
        EventBus.GetInstance().AddListener(EventDef.REFRESH_CASH_DATA, OnRefreshCashData);
        EventBus.GetInstance().AddListener(EventDef.WX_LOGIN_SUCCESS, OnRefreshCashData);
        EventBus.GetInstance().AddListener(EventDef.UPDATE_USER_COIN, OnUpdateUserCoin);
    }

    public static CashDataManager GetInstance()
    {
        if (_instance == null) {
            _instance = new CashDataManager();
        }
        return _instance;
    }

    public JSONObject GetCashData()
    {
        return _cashData;
    }

    private void OnRefreshCashData(object param)
    {
        RequestUtils.Request("pay/info", null,
        (res) =>
        {
            _cashData = res;
            if (_cashData != null && !_cashData.IsNull) {
                EventBus.GetInstance().Emit(EventDef.UPDATE_USER_COIN, _cashData["gold"].i);
            }
            EventBus.GetInstance().Emit(EventDef.LOAD_CASH_DATA_SUCCESS, _cashData);

        },
        (errorCode, err) =>
        {
            Debug.Log("加载提现数据失败：" + err);
            // On failure the cache is cleared and no event fires, so a later panel enable sees
            // null and asks for a new load.
            _cashData = null;
        });
    }

    private void OnUpdateUserCoin(object param)
    {
        if (_cashData != null && !_cashData.IsNull) {
            _cashData.SetField("gold", System.Convert.ToInt32(param));
        }
    }
}
