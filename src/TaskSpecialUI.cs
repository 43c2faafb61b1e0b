/*
 * Dialog for a special task that shows today's remaining count and the reward. Its run button
 * repeats the tips and permission checks before handing off to MySentManager.TaskJump. While
 * enabled, it listens for native success or failure results. A success for the same pos reports
 * the condition to the server, triggers a task reload and closes the dialog. A "noclick" failure
 * asks the server for a coin amount and, if it is positive, shows it in a follow-up popup.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class TaskSpecialUI : MonoBehaviour {
    /// <summary>
    /// "{day}" is replaced with the task's cycle_count.
    /// </summary>
    private static readonly string TIMES_FORMAT = "今日剩余{day}次";

    public Text textTimes;
    public Text textReward;
    public Text textStep;
    public Button btnClose;
    public Button btnToRun;
    private JSONObject _taskInfo;

    /// <summary>
    /// The run handler reads _taskInfo only when clicked, so Init and OnEnable may run in either
    /// order. OnDisable clears _taskInfo, so after a re-enable the run button does nothing until
    /// Init runs again.
    /// </summary>
    public void Init(JSONObject taskInfo) 
    {
        _taskInfo = taskInfo;
        textTimes.text = TIMES_FORMAT.Replace("{day}", taskInfo["cycle_count"].i + "");
        JSONObject rewardJson = taskInfo["reward"];
        string key = GetRewardKey(rewardJson);
        string numValue;
        // Water amounts use Constant.WaterNumFormat; other rewards print as int.
        if (key == "water") {
            numValue = Constant.WaterNumFormat(rewardJson[key].ToInt());
        } else {
            numValue = rewardJson[key].ToInt() + "";
        }
        string showContent;
        // With "pay_sign" the text has two lines at default size. Without it, one line is wrapped
        // in size 46, so {"gold":100} gives "<size=46>金币：+100</size>".
        if (rewardJson.HasField("pay_sign")) {
            showContent = "连续打卡天数：+" + rewardJson["pay_sign"].ToString() + "\n";
            showContent = showContent + GetRewardName(key) + "：+" + numValue;
        } else {
            showContent = "<size=46>" + GetRewardName(key) + "：+" + numValue + "</size>";
        }
        textReward.text = showContent;

    }

    private void OnEnable() {
        // Listeners are added on each enable and all are removed in OnDisable, so show/hide cycles
        // do not stack handlers.
        btnClose.onClick.AddListener(() => {
            GameCtrl.GetInstance().CloseTaskSpecialUI();
        });
        btnToRun.onClick.AddListener(() => {
            // The same checks in the same order as TaskJumpController.RunSpecialTask.
            if (!_taskInfo) {
                return;
            }
            if (_taskInfo["tips"].str != "") {
                GameCtrl.GetInstance().OpenToastUI(_taskInfo["tips"].str);
                return;
            }
            if (!MySentManager.GetInstance().IsActiveAppAdPermission()) {
                MySentManager.GetInstance().RequestActivePersmission(_taskInfo["pos"].str);
                return;
            }
            string actionType = _taskInfo["config"]["action_type"].str;
            string action = _taskInfo["config"]["action"].str;
            string pos = _taskInfo["pos"].str;
            MySentManager.GetInstance().TaskJump(actionType, action, pos);
        });
        // Native results are handled only while the dialog is enabled.
        EventBus.GetInstance().AddListener(EventDef.NATIVE_TASK_SUCCESS, OnNativeTaskSuccess);
        EventBus.GetInstance().AddListener(EventDef.NATIVE_TASK_FAIL, OnNativeTaskFail);
    }

    private void OnDisable() {
        btnClose.onClick.RemoveAllListeners();
        btnToRun.onClick.RemoveAllListeners();
        EventBus.GetInstance().RemoveListener(EventDef.NATIVE_TASK_SUCCESS, OnNativeTaskSuccess);
        EventBus.GetInstance().RemoveListener(EventDef.NATIVE_TASK_FAIL, OnNativeTaskFail);
        _taskInfo = null;
    }

    private string GetRewardKey(JSONObject rewardJson) {
        if (rewardJson == null || rewardJson.IsNull) {
            throw new System.Exception("reward info error.");
        }
        if (rewardJson.keys.Count <= 0) {
            throw new System.Exception("reward info error.");
        }

        // The same rule as the reward lookups in TaskItem and PadSignIn: the first key that is not
        // "pay_sign".
        var keys = (from s in rewardJson.keys where !s.Equals("pay_sign") select s).ToList();
        if (keys.Count <= 0) {
            throw new System.Exception("reward info error.");
        }
        return keys[0];
    }

    /// <summary>
    /// Returns the display label for a reward key; unknown keys throw and abort Init.
    /// </summary>
    private string GetRewardName(string rewardName) {
        switch(rewardName) {
            case "sun": 
                return "阳光";
            case "water": 
                return "水滴";
            case "fruit":
                return "柚子";
            case "gold":
                return "金币";
            case "bag":
                return "果篮";
            default: 
                throw new System.Exception("Unsupported reward type.");
        }
    }
    
    private void OnNativeTaskFail(object param) {
        // Only the "noclick" failure is handled; other failure values are ignored.
        if (param.ToString().Equals("noclick")) {
            JSONObject jsonObject = new JSONObject();
            MySentManager.GetInstance().PostRequest("task/special/watchad", jsonObject, (JSONObject jo) => {
                Debug.Log("------------------OpenTaskSpecialInCompleteUI jo " + jo);
                // Needs code 0 and a positive gold amount; otherwise nothing is shown.
                if (jo["code"].ToInt() == 0) {
                    int coinNum = jo["data"]["gold"].ToInt();
                    if (coinNum > 0) {
                        // The popup runs this callback when it is disabled, so the UI refresh and
                        // the receive-complete screen with {"reward":{"gold":n},"rate":1} follow
                        // its closing.
                        GameCtrl.GetInstance().OpenTaskSpecialInCompleteUI(coinNum, ()=>{
                            Debug.Log("------------------OpenTaskSpecialInCompleteUI cancel " );
                            GameMain.GetInstance().RefreshAllUI(null);
                            JSONObject reward = new JSONObject();
                            JSONObject num = new JSONObject();
                            num.AddField("gold", coinNum);
                            reward.AddField("reward", num);
                            reward.AddField("rate", 1);
                            GameCtrl.GetInstance().OpenReceiveCompleteUI(reward);
                        });
                    }
                }
            }, (string error) => {
                GameCtrl.GetInstance().OpenToastUI(error, "");
            });
        }
    }

    private void OnNativeTaskSuccess(object param) {
        JSONObject taskInfo = (JSONObject)param;
        Debug.Log("TaskSpecialUI----------OnNativeTaskSuccess-----1");
        if (taskInfo == null || taskInfo.IsNull) {
            return;
        }
        Debug.Log("TaskSpecialUI----------OnNativeTaskSuccess------2, task_type: " + taskInfo["task_type"].str + ", pos: " + taskInfo["pos"].str);
        // Ignores results for other task types, or for any pos other than the one this dialog
        // shows.
        if (taskInfo["task_type"].str == "special" && taskInfo["pos"].str == _taskInfo["pos"].str) {
            Debug.Log("TaskSpecialUI----------CONDITION_UPDATE");
            JSONObject sendData = new JSONObject();
            sendData.AddField("type",taskInfo["task_type"].str);
            sendData.AddField("pos", taskInfo["pos"].str);
            // The request callbacks do not touch this component, so the reload event still fires
            // after the dialog has closed.
            RequestUtils.Request("condition/update", sendData, (JSONObject res) => {
                Debug.Log("TaskSpecialUI----------CONDITION_UPDATE------success");
                EventBus.GetInstance().Emit(EventDef.REFRESH_TASK_DATA, null);
            }, (int errCode, string msg) => {
                Debug.Log("TaskSpecialUI----------CONDITION_UPDATE------error" + errCode);
            });
            // Closes right away without waiting for condition/update to answer.
            GameCtrl.GetInstance().CloseTaskSpecialUI();
        }
    }
}
