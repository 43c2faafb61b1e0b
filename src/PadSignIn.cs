/*
 * Fills a fixed set of daily sign-in slots from a JSON array and sets up the single sign-in
 * button. Init walks the pre-built child items of objSignInList and converts each entry's reward
 * and status into SignInItem values. It then either locks the button as already signed in or binds
 * it to the first entry still waiting. A click fetches that entry's reward configuration by its
 * "pos" and opens the receive screen.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PadSignIn : MonoBehaviour {
    public Button btnSignIn;
    public GameObject objSignInList;
    public Sprite spBgSignIn;
    public Sprite spBgSignedIn;

    public void Init(JSONObject signInData, bool signedIn) {
        // The loop runs over UI children, not data: a slot past the end of signInData is hidden,
        // and data entries beyond the child count are ignored.
        for (int i = 0; i < objSignInList.transform.childCount; i++) {
            Transform itemUI = objSignInList.transform.GetChild(i);
            if (i >= signInData.Count) {
                itemUI.gameObject.SetActive(false);
                continue;
            }
            JSONObject itemData = signInData[i];
            // The reward object holds one reward key plus an optional "pay_sign". For example,
            // {"pay_sign":1,"gold":50} yields rewardName "gold", type Coin and num 50.
            string rewardName = GetRewardName(itemData["reward"]);
            SignInItem.RewardType type = GetRewardType(rewardName);
            int num = (int)itemData["reward"][rewardName].i;
            SignInItem.Status status = GetStatus((int)itemData["status"].i);
            itemUI.GetComponent<SignInItem>().Init(
                itemData["name"].str,
                type,
                num,
                status);
        }

        if (signedIn) {
            ShowSignedInBtn();
        } else {
            // When not signed in, the data must contain an entry with status 1. Otherwise
            // FindWatingSignInInfo returns null and ShowSignInBtn throws.
            JSONObject signInInfo = FindWatingSignInInfo(signInData);
            ShowSignInBtn(signInInfo);
        } 
    }

    private void OnDisable() {
        // Drops the click closure that holds the captured sign-in entry.
        btnSignIn.onClick.RemoveAllListeners();
    }

    private void ShowSignedInBtn() {
        btnSignIn.GetComponent<Image>().sprite = spBgSignedIn;
        btnSignIn.GetComponent<Image>().SetNativeSize();
        // Disabling the Button component stops clicks but leaves the signed-in sprite visible.
        btnSignIn.enabled = false;
    }

    private void ShowSignInBtn(JSONObject signInInfo) {
        if (signInInfo == null || signInInfo.IsNull) {
            throw new Exception("sign in data error.");
        }
        btnSignIn.GetComponent<Image>().sprite = spBgSignIn;
        btnSignIn.GetComponent<Image>().SetNativeSize();
        btnSignIn.enabled = true;
        // Clears the previous closure first, so repeated Init calls leave exactly one listener.
        btnSignIn.onClick.RemoveAllListeners();
        btnSignIn.onClick.AddListener(() => {
            ToSignIn(signInInfo);
        });
    }

    private void ToSignIn(JSONObject signInInfo) {
        // The reward configuration arrives in a callback; the "signIn" string is passed through to
        // the receive screen.
        RequestUtils.GetRewardType(signInInfo["pos"].str, (conf) => {
            GameCtrl.GetInstance().OpenReceiveUI(conf, "signIn");
        });
    }

    private string GetRewardName(JSONObject rewardJson) {
        if (rewardJson == null || rewardJson.IsNull) {
            throw new System.Exception("reward info error.");
        }
        if (rewardJson.keys.Count <= 0) {
            throw new System.Exception("reward info error.");
        }

        // Picks the first key that is not "pay_sign", in the order the JSONObject lists its keys;
        // an object holding only "pay_sign" throws.
        var keys = (from s in rewardJson.keys where !s.Equals("pay_sign") select s).ToList();
        if (keys.Count <= 0) {
            throw new System.Exception("reward info error.");
        }
        return keys[0];
    }

    private SignInItem.RewardType GetRewardType(string rewardName) {
        switch(rewardName) {
            case "water": 
                return SignInItem.RewardType.Drip;
            case "sun": 
                return SignInItem.RewardType.Sunlight;
            case "gold": 
                return SignInItem.RewardType.Coin;
            case "fruit": 
                return SignInItem.RewardType.Fruit;
            case "bag": 
                return SignInItem.RewardType.Barrel;
            default: 
                throw new System.Exception("Unsupported reward type.");
        }
    }

    /// <summary>
    /// Codes 0, 1 and 2 map to CantSignIn, WatingSignIn and SignedIn; any other value throws and
    /// aborts the whole Init.
    /// </summary>
    private SignInItem.Status GetStatus(int status) {
        switch(status) {
            case 0:
                return SignInItem.Status.CantSignIn;
            case 1:
                return SignInItem.Status.WatingSignIn;
            case 2:
                return SignInItem.Status.SignedIn;
            default: 
                throw new System.Exception("Unsupported sign in status.");
        }
    }

    private JSONObject FindWatingSignInInfo(JSONObject signInData) {
        if (signInData == null || signInData.IsNull) {
            throw new System.Exception("sign in data error.");
        }
        for (int i = 0; i < signInData.Count; i++) {
            var signInInfo = signInData[i];
            // Compares the raw status code, so 1 here is the same entry GetStatus maps to
            // WatingSignIn.
            if (signInInfo["status"].i == 1) {
                return signInInfo;
            }
        }
        return null;
    }
}
