/*
 * Static helpers that turn PostRequest results into a success or failure callback with an error
 * code.
 */
using System;
using UnityEngine;

public class RequestUtils
{
    private RequestUtils()
    {
    }

    /// <summary>
    /// A null or JSON-null response fails with -1. A non-zero code fails with that code and msg,
    /// and a transport error fails with -1. Success receives the data field, and either callback
    /// may be omitted.
    /// </summary>
    public static void Request(String uri, JSONObject d = null, Action<JSONObject> cbSuccess = null, Action<Int32, String> cbFail = null)
    {
        MySentManager.GetInstance().PostRequest(uri, d,
            res =>
            {
                if (null == res || res.IsNull)
                {
                    cbFail?.Invoke(-1, "服务器错误");
                    return;
                }

                if (res["code"].i != 0)
                {
                    cbFail?.Invoke((int)res["code"].i, res["msg"].str);
                    return;
                }

                cbSuccess?.Invoke(res["data"]);
            },
            err =>
            {
                cbFail?.Invoke(-1, err);
            });
    }

    public static void UpdateTaskCondition(String type,string pos)
    {
        var d = new JSONObject();
        d.AddField("type", type);
        d.AddField("pos", pos);
        // No callbacks are passed, so the result is ignored.
        Request("condition/update", d);
    }

    public static void GetRewardType(String pos, Action<JSONObject> cbSuccess)
    {
        var d = new JSONObject();
        d.AddField("pos", pos);
        Request("reward/ad", d,
            cbSuccess,
            (errorCode, err) =>
            {
                GameCtrl.GetInstance().OpenToastUI("请求奖励配置失败: " + err);
            });
    }
}
