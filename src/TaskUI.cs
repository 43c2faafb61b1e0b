/*
 * Task screen controller. On enable it shows cached task data or asks TaskDataManager to load it.
 * It then fills the coin and water bars, the sign-in pad and a list of TaskItem rows. The list is
 * resized to the visible task count before each row is initialised. As IOnClickTaskItemBtn, it
 * receives the rows' button clicks.
 */
using UnityEngine;

public class TaskUI : MonoBehaviour, IOnClickTaskItemBtn {
    public GameObject objCoinInfo;
    public GameObject objDripInfo;
    public GameObject objSignInPad;
    public GameObject objTaskPad;
    public GameObject objTaskList;
    public GameObject approveText;
    /// <summary>
    /// Nothing in this class assigns this field, so ad-authorize and special tasks stay hidden from
    /// the list.
    /// </summary>
    private bool _isHideAdAuthorizeItem = true;

    public GameObject prefabTaskItem;
    public int iTaskPadLongTop;
    public int iTaskPadShortTop;

    private void OnEnable() {
        // Subscribes before the refresh is emitted, so the load result is not missed.
        EventBus.GetInstance().AddListener(EventDef.LOAD_TASK_DATA_SUCCESS, OnLoadTaskDataSuccess);
        JSONObject taskData = TaskDataManager.GetInstance().GetTaskData();
        if (taskData == null) {
            EventBus.GetInstance().Emit(EventDef.REFRESH_TASK_DATA, null);
            return;
        }
        OnLoadTaskDataSuccess(taskData);
    }

    private void OnDisable() {
        EventBus.GetInstance().RemoveListener(EventDef.LOAD_TASK_DATA_SUCCESS, OnLoadTaskDataSuccess);
    }

    private void OnLoadTaskDataSuccess(object param) {
        JSONObject taskData = (JSONObject)param;
        objCoinInfo.GetComponent<BarIconAndNum>().SetText(taskData["gold"].i + "");
        objDripInfo.GetComponent<BarIconAndNum>().SetText(Constant.WaterNumFormat(taskData["water"].ToDecimal()));
        objSignInPad.GetComponent<PadSignIn>().Init(taskData["sign_list"], taskData["sign_finish"].b);
        JSONObject taskListData = taskData["task_list"];
        CreateTaskListItemUI(taskListData);
        InitTaskListItemsUI(taskListData);
    }

    private void CreateTaskListItemUI(JSONObject taskListData) {
        // Example: 6 tasks with one ad-authorize and one special task give 4 rows. With 6 existing
        // children, diff is -2 and the first two children are destroyed.
        int diff = GetTaskItemCount(taskListData) - objTaskList.transform.childCount;
        if (diff > 0) {
            for (int i = 0; i < diff; i++) {
                Object.Instantiate(prefabTaskItem, objTaskList.transform);
            }
        } else {
            for (int i = 0; i< -diff; i++) {
                // DestroyImmediate removes the child at once, so GetChild(0) advances and the
                // following GetComponentsInChildren no longer finds it.
                Object.DestroyImmediate(objTaskList.transform.GetChild(0).gameObject);
            }
        }
    }

    private void InitTaskListItemsUI(JSONObject taskListData) {
        TaskItem[] itemUIs = objTaskList.transform.GetComponentsInChildren<TaskItem>();
        int itemUIIdx = 0;
        // Hidden tasks are skipped without advancing itemUIIdx, so rows stay packed in data order.
        // This depends on the row count set by CreateTaskListItemUI.
        for (int i = 0; i < taskListData.Count; i++) {
            JSONObject itemData = taskListData[i];
            if (_isHideAdAuthorizeItem) {
                if (!IsAdAuthorizeTask(itemData["config"]) && !IsSpecialTask(itemData["config"])) {
                    itemUIs[itemUIIdx++].Init(itemData, this);
                }
            } else {
                itemUIs[itemUIIdx++].Init(itemData, this);
            }
        }
    }

    private int GetTaskItemCount(JSONObject taskListData) {
        int count = taskListData.Count;
        if (_isHideAdAuthorizeItem) {
            for (int i = 0; i < taskListData.Count; i++) {
                JSONObject conf = taskListData[i]["config"];
                if (IsAdAuthorizeTask(conf) || IsSpecialTask(conf)) {
                    count--;
                }
            }
        }
        return count;
    }

    private bool IsAdAuthorizeTask(JSONObject itemConf) {
        string actionType = itemConf["action_type"].str;
        string action = itemConf["action"].str;
        return actionType == "app_one_time" && action == "ad_authorize";
    }

    private bool IsSpecialTask(JSONObject itemConf) {
        string actionType = itemConf["action_type"].str;
        string action = itemConf["action"].str;
        return actionType == "app" && action == "special";
    }

    public void ToRun(JSONObject taskInfo) {
        TaskJumpController.GetInstance().Jump(taskInfo);
    }

    public void ToReceive(JSONObject taskInfo) {
        RequestUtils.GetRewardType(taskInfo["pos"].str, (conf) => {
            // The "tastReward" string is passed to the receive screen as is.
            GameCtrl.GetInstance().OpenReceiveUI(conf, "tastReward");
        });
    }
}
