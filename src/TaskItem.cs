/*
 * Displays one task row: title, progress bar and "count/total" text, reward icon and amount,
 * optional extra lines, and an action button. The button's look and handler depend on the task
 * status. Init reads everything from the task JSON and keeps that JSON with the click handler, and
 * button clicks hand the JSON back to the handler. OnDisable drops both references, so a click
 * after the row is hidden does nothing.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class TaskItem : MonoBehaviour {
    /// <summary>
    /// "{n}" is replaced with a number by plain string substitution; the size tags are Unity rich
    /// text.
    /// </summary>
    private static readonly string SAVE_TIMES_FORMAT = "今日剩余次数：<size=34>{n}</size> 次";
    private static readonly string ADD_TIMES_FORMAT = "| 打卡天数+<size=42>{n}</size>";

    public Text textTitle;
    public Text textNum;
    public Text textSaveTimes;
    public Text textAddTimes;
    public Text textProgress;
    public Slider barProgress;
    public Image imgIcon;
    public Button btnReceive;
    public Sprite spBgBtnReceive;
    public Sprite spBgBtnToRun;
    public Sprite spBgBtnReceived;
    public Sprite spBgBtnWatchAd;
    public Sprite spIconSunlight;
    public Sprite spIconFruit;
    public Sprite spIconDrip;
    public Sprite spIconCoin;
    public Sprite spIconBarrel;

    private JSONObject _itemData;
    private IOnClickTaskItemBtn _clickHandler;

    public void Init(JSONObject itemData, IOnClickTaskItemBtn clickHandler) {
        Debug.Log("---------------" + itemData);
        _itemData = itemData;
        _clickHandler = clickHandler;
        textTitle.text = itemData["name"].str;
        int count = (int)itemData["count"].i;
        int totalCount = (int)itemData["config"]["count"].i;
        // Guards against division by zero: count 3 of total 5 gives 0.6 and "3/5", and a total of
        // 0 leaves the bar empty.
        barProgress.value = totalCount > 0 ? (float)count / totalCount : 0;
        textProgress.text = count + "/" + totalCount;
        SetRewardInfo(itemData["reward"]);
        SetOtherInfo(itemData);
        // Clears the listener from a previous Init before a Show method adds a new one;
        // ShowReceived adds none, so a claimed row has no listener.
        btnReceive.onClick.RemoveAllListeners();
        // Status 0 shows the run button, 1 the claim button and 2 the disabled claimed button.
        switch((int)itemData["status"].i) {
            case 0:
                ShowToRun();
                break;
            case 1:
                ShowReceive();
                break;
            case 2:
                ShowReceived();
                break;
            default: 
                throw new System.Exception("Unsupported sign in status.");
        }
    }

    private void OnDisable() {
        _itemData = null;
        _clickHandler = null;
    }

    private void SetRewardInfo(JSONObject rewardJson) {
        if (rewardJson == null || rewardJson.IsNull) {
            throw new System.Exception("reward info error.");
        }
        if (rewardJson.keys.Count <= 0) {
            throw new System.Exception("reward info error.");
        }
        // "pay_sign" gets its own line and is excluded when picking the main reward key; for
        // example, pay_sign 2 replaces "{n}" with "2".
        if (rewardJson.HasField("pay_sign")) {
            textAddTimes.gameObject.SetActive(true);
            textAddTimes.text = ADD_TIMES_FORMAT.Replace("{n}", rewardJson["pay_sign"].i + "");
        } else {
            textAddTimes.gameObject.SetActive(false);
        }
        string rewardName = GetRewardName(rewardJson);
        imgIcon.sprite = GetRewardIcon(rewardName);
        imgIcon.SetNativeSize();
        if (rewardName == "water") {
            // Water amounts use Constant.WaterNumFormat on the raw value; others are cast to int,
            // so gold 50 gives "x50".
            textNum.text = "x" + Constant.WaterNumFormat(rewardJson[rewardName].i);
        } else {
            textNum.text = "x" + (int)rewardJson[rewardName].i;
        }
    }

    private string GetRewardName(JSONObject rewardJson) {
        List<string> keys = (from s in rewardJson.keys where !s.Equals("pay_sign") select s).ToList();
        if (keys.Count <= 0) {
            throw new System.Exception("reward info error.");
        }
        return keys[0];
    }

    private Sprite GetRewardIcon(string rewardName) {
        switch(rewardName) {
            case "sun": 
                return spIconSunlight;
            case "water": 
                return spIconDrip;
            case "fruit":
                return spIconFruit;
            case "gold":
                return spIconCoin;
            case "bag":
                return spIconBarrel;
            default: 
                throw new System.Exception("Unsupported reward type.");
        }
    }

    private void SetOtherInfo(JSONObject itemData) {
        // The remaining-times line appears only when show_cycle_count is exactly 1.
        if (itemData["show_cycle_count"].i == 1) {
            textSaveTimes.text = SAVE_TIMES_FORMAT.Replace("{n}", itemData["cycle_count"].i + "");
            textSaveTimes.gameObject.SetActive(true);
        } else {
            textSaveTimes.gameObject.SetActive(false);
        }
    }

    private void ShowToRun() {
        // Tasks whose action is "watch_ad" get the watch-ad sprite, but the click still goes
        // through ToRun either way.
        if (_itemData["config"]["action"].str == "watch_ad") {
            btnReceive.GetComponent<Image>().sprite = spBgBtnWatchAd;
        } else {
            btnReceive.GetComponent<Image>().sprite = spBgBtnToRun;
        }
        btnReceive.GetComponent<Image>().SetNativeSize();
        btnReceive.onClick.AddListener(OnClickedToRun);
        btnReceive.enabled = true;
    }

    private void ShowReceive() {
        btnReceive.GetComponent<Image>().sprite = spBgBtnReceive;
        btnReceive.GetComponent<Image>().SetNativeSize();
        btnReceive.onClick.AddListener(OnClickedReceive);
        btnReceive.enabled = true;
    }

    private void ShowReceived() {
        btnReceive.GetComponent<Image>().sprite = spBgBtnReceived;
        btnReceive.GetComponent<Image>().SetNativeSize();
        // Disabling the Button component blocks clicks without hiding the button.
        btnReceive.enabled = false;
    }

    private void OnClickedToRun() {
        // The null check covers clicks after OnDisable has cleared the handler.
        _clickHandler?.ToRun(_itemData);
    }

    private void OnClickedReceive() {
        _clickHandler?.ToReceive(_itemData);
    }
}
