/*
 * Routes a task's run action by its config fields. Jump reads action_type, action and pos. "game"
 * actions are handled in-game, "app_one_time" ad authorization is checked locally, and
 * "app"/"special" opens the special-task dialog after checks. Everything else goes to
 * MySentManager.TaskJump. Several branches end by emitting an event that makes other components
 * reload.
 */
using UnityEngine;

public class TaskJumpController {
    private static TaskJumpController _instance;

    private TaskJumpController() {
    }

    public static TaskJumpController GetInstance() {
        if (_instance == null) {
            _instance = new TaskJumpController();
        }
        return _instance;
    }

    public void Jump(JSONObject taskInfo) {
        Debug.Log("jump to task:" + taskInfo.str);
        string actionType = taskInfo["config"]["action_type"].str;
        string action = taskInfo["config"]["action"].str;
        string pos = taskInfo["pos"].str;
        // Unknown actions under "game" or "app_one_time" fall into empty defaults and do nothing.
        switch(actionType) {
            case "game": 
                RunGameAction(taskInfo, action); 
                break;
            case "app_one_time":
                RunAppOneTimeAction(taskInfo, action);
                break;
            // Any "app" action other than "special" behaves like the default branch.
            case "app": {
                if (action == "special") {
                    RunSpecialTask(taskInfo, actionType, action, pos);
                    break;
                } else {
                    MySentManager.GetInstance().TaskJump(actionType, action, pos);
                }
                break;
            }
            default: 
                MySentManager.GetInstance().TaskJump(actionType, action, pos);
                break;
        }
    }

    private void RunGameAction(JSONObject taskInfo, string action) {
        switch (action) {
            case "fruit": {
                GameCtrl.GetInstance().OpenHomeUI();
                break;
            }
            case "watch_ad": {
                ToWatchAd(taskInfo);
                break;
            }
            default: {
                break;
            }
        }
    }

    private void RunAppOneTimeAction(JSONObject taskInfo, string action) {
        switch (action) {
            case "ad_authorize": {
                ToGetAdAuthorize(taskInfo);
                break;
            }
            default: {
                break;
            }
        }
    }

    private void ToWatchAd(JSONObject taskInfo) {
        JSONObject callParam = new JSONObject();
        callParam.AddField("pos", taskInfo["pos"].str);
        callParam.AddField("ui_type", "taskRun");
        // The refresh event is emitted from the video callback, not right after the call returns.
        MySentManager.GetInstance().ADVideo(callParam, () => {
            EventBus.GetInstance().Emit(EventDef.REFRESH_ALL_UI, null);
        }, null);
    }

    private void ToGetAdAuthorize(JSONObject taskInfo) {
        // If the config already shows approval, there is nothing to do; if permission is missing,
        // log and stop. Otherwise mark the "adset" condition for this pos and have TaskDataManager
        // reload through REFRESH_TASK_DATA.
        if (MySentManager.GetInstance().GetConfig()["is_approve"].i == 1) {
            return;
        }
        if (!MySentManager.GetInstance().IsAdPermission()) {
            Debug.Log("ToGetAdAuthorize" + taskInfo.str);
            return;
        } 
        RequestUtils.UpdateTaskCondition("adset", taskInfo["pos"].str);
        EventBus.GetInstance().Emit(EventDef.REFRESH_TASK_DATA, null);
    }

    private void RunSpecialTask(JSONObject taskInfo, string actionType, string action, string pos) {
        // Relies on JSONObject's implicit bool conversion for the presence check.
        if (!taskInfo) {
            return;
        }
        // A non-empty "tips" blocks the task with a toast. A missing app permission then triggers
        // a request for this pos instead of opening the dialog. TaskSpecialUI repeats these checks
        // on its run button.
        if (taskInfo["tips"].str != "") {
            GameCtrl.GetInstance().OpenToastUI(taskInfo["tips"].str);
            return;
        }
        if (!MySentManager.GetInstance().IsActiveAppAdPermission()) {
            MySentManager.GetInstance().RequestActivePersmission(taskInfo["pos"].str);
            return;
        }
        GameCtrl.GetInstance().OpenTaskSpecialUI(taskInfo);
    }
}
