/*
 * Lazily created singleton that caches the task list returned by the "task/list" request. Its
 * constructor subscribes to the refresh and login events, so nothing reloads until GetInstance is
 * first called. After a load it broadcasts the coin count and then the data, and later coin
 * updates are written back into the cache.
 */
using System;

public class TaskDataManager {
    private static TaskDataManager _instance;

    private JSONObject _taskData;

    private TaskDataManager() {
        EventBus.GetInstance().AddListener(EventDef.REFRESH_TASK_DATA, OnRefreshTaskData);
        EventBus.GetInstance().AddListener(EventDef.WX_LOGIN_SUCCESS, OnRefreshTaskData);
        EventBus.GetInstance().AddListener(EventDef.UPDATE_USER_COIN, OnUpdateUserCoin);
    }

    public static TaskDataManager GetInstance() {
        if (_instance == null) {
            _instance = new TaskDataManager();
        }
        return _instance;
    }

    public JSONObject GetTaskData() {
        return _taskData;
    }

    private void OnRefreshTaskData(object param) {
        RequestUtils.Request("task/list", null, (JSONObject res) => {
            _taskData = res;
            if (_taskData != null && !_taskData.IsNull) {
                // This emit loops back into OnUpdateUserCoin, which writes the same gold value
                // into the cache.
                EventBus.GetInstance().Emit(EventDef.UPDATE_USER_COIN, _taskData["gold"].i);
            }
            // Emitted even when the response is null, so listeners receive it either way.
            EventBus.GetInstance().Emit(EventDef.LOAD_TASK_DATA_SUCCESS, _taskData);
        }, (int errorCode, string err) => {
            UnityEngine.Debug.Log("加载任务数据失败：" + err);
            // On failure the cache is cleared and no load event is emitted.
            _taskData = null;
        });
    }

    private void OnUpdateUserCoin(object param) {
        if (_taskData != null && !_taskData.IsNull) {
            _taskData.SetField("gold", Convert.ToInt32(param));
        }
    }
}
