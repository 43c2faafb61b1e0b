/*
 * Shows the invited-friends panel: two tab buttons with level-one and level-two friend counts,
 * today's gold from both levels, and a fixed set of FrendsInfo rows filled from the selected
 * level's list. Start wires the history button, the TabHead callback and each row's invite
 * callback. Init stores the data that every handler reads, and each handler shows zero counts or
 * empty rows when that data is null or a JSON null.
 */
using UnityEngine;
using UnityEngine.UI;

public class DetailsPad : MonoBehaviour
{
    public Button btnHistory;
    public Text textGold;
    public GameObject objTabHead;
    public Button btnLevel1;
    public Button btnLevel2;
    public Text textTabGold;
    public Image imgTabTipsBottom;
    public GameObject objFrendsInfoPad;
    public Sprite spTabTipsL1;
    public Sprite spTabTipsL2;
    [HideInInspector]public System.Action inviteListener;

    private FrendsInfo[] _frendsInfos;
    private JSONObject _data;

    private void Start()
    {
        btnHistory.onClick.AddListener(OnClickedHistory);
        objTabHead.GetComponent<TabHead>().changeListener = OnChangeTab;

        // Rows are collected once, and their count caps how many list entries can appear.
        _frendsInfos = objFrendsInfoPad.GetComponentsInChildren<FrendsInfo>();
        foreach(FrendsInfo frendsInfo in _frendsInfos)
        {
            frendsInfo.inviteListener = OnClickedInvite;
        }
    }

    public void Init(JSONObject data)
    {
        _data = data;
        // Covers both a missing object and a JSON null; either way both counts and the gold total
        // show as 0.
        bool hasInviteInfo = (_data != null && !_data.IsNull);
        btnLevel1.GetComponent<FrendsLevelButton>().SetNum(hasInviteInfo ? ((int)data["total_follower"].i) : 0);
        btnLevel2.GetComponent<FrendsLevelButton>().SetNum(hasInviteInfo ? ((int)data["total_disciple"].i) : 0);
        // Today's total is the sum of both levels, e.g. 30 follower gold plus 12 disciple gold
        // shows 42.
        long _gold = hasInviteInfo ? (_data["today_follower_gold"].i + _data["today_disciple_gold"].i) : 0;
        textGold.text = string.Format("{0:D}金币", _gold);
        Debug.Log("DetailPad Init, crtTabIdx: " + _crtTabIdx);
        // -1 means no tab has been drawn yet, so nothing is redrawn; once a tab has been shown,
        // new data refreshes that tab in place.
        if(_crtTabIdx != -1){
            OnChangeTab(_crtTabIdx);
        }
    }

    private void OnClickedHistory()
    {
        // Without data the record view opens anyway; with data it opens only when at least one
        // friend of either level exists, otherwise a toast is shown.
        if (_data == null || _data.IsNull)
        {
            GameCtrl.GetInstance().OpenInviteRecordUI();
            return;
        }

        if (_data["total_follower"].i + _data["total_disciple"].i <= 0)
        {
            GameCtrl.GetInstance().OpenToastUI("还未拥有好友，快去邀请吧~", "");
        }
        else
        {
            GameCtrl.GetInstance().OpenInviteRecordUI();
        }
    }

    private int _crtTabIdx = -1;

    /// <summary>
    /// Returns false only when ShowLevel2Info refuses the level-two tab; indices other than 0 and 1
    /// draw nothing and return true.
    /// </summary>
    private bool OnChangeTab(int idx)
    {
        switch(idx)
        {
            case 0:
                return ShowLevel1Info(idx);
            case 1:
                return ShowLevel2Info(idx);
        }
        return true;
    }

    private void OnClickedInvite()
    {
        inviteListener?.Invoke();
    }

    private bool ShowLevel1Info(int tabIdx)
    {
        if (_data == null || _data.IsNull)
        {
            textTabGold.text = string.Format("{0:D}金币", 0);
            foreach (FrendsInfo frendsInfo in _frendsInfos)
            {
                SetFrendsInfo(frendsInfo, FrendsInfo.Mode.Level1, false);
            }
        }
        else
        {
            textTabGold.text = string.Format("{0:D}金币", _data["today_follower_gold"].i);
            var items = _data["followers"].list;
            // Row i shows entry i: with 3 rows and 5 followers only the first 3 appear, with 1
            // follower rows 1 and 2 are shown empty.
            for (int i = 0; i < _frendsInfos.Length; i++)
            {
                FrendsInfo frendsInfo = _frendsInfos[i];
                if (i < items.Count)
                {
                    JSONObject item = items[i];
                    SetFrendsInfo(frendsInfo, FrendsInfo.Mode.Level1, true, item["avatar"].str, item["name"].str, (int)item["gold"].i);
                }
                else
                {
                    SetFrendsInfo(frendsInfo, FrendsInfo.Mode.Level1, false);
                }

            }
        }
        imgTabTipsBottom.sprite = spTabTipsL1;
        imgTabTipsBottom.SetNativeSize();
        _crtTabIdx = tabIdx;
        return true;
    }

    private bool ShowLevel2Info(int tabIdx)
    {
        if (_data == null || _data.IsNull)
        {
            textTabGold.text = string.Format("{0:D}金币", 0);
            foreach (FrendsInfo frendsInfo in _frendsInfos)
            {
                SetFrendsInfo(frendsInfo, FrendsInfo.Mode.Level2, false);
            }
            _crtTabIdx = tabIdx;
            return true;
        }

        // With data but no level-two friends the tab is refused: a toast appears, the rows and
        // _crtTabIdx keep their previous state, and false is returned.
        if (_data["total_disciple"].i <= 0)
        {
            GameCtrl.GetInstance().OpenToastUI("暂无二级好友", "");
            return false;
        }
        textTabGold.text = string.Format("{0:D}金币", _data["today_disciple_gold"].i);
        var items = _data["disciples"].list;
        for (int i = 0; i < _frendsInfos.Length; i++)
        {
            FrendsInfo frendsInfo = _frendsInfos[i];
            if (i < items.Count)
            {
                JSONObject item = items[i];
                SetFrendsInfo(frendsInfo, FrendsInfo.Mode.Level2, true, item["avatar"].str, item["name"].str, (int)item["gold"].i);
            }
            else
            {
                SetFrendsInfo(frendsInfo, FrendsInfo.Mode.Level2, false);
            }

        }
        imgTabTipsBottom.sprite = spTabTipsL2;
        imgTabTipsBottom.SetNativeSize();
        _crtTabIdx = tabIdx;
        return true;
    }


    private void SetFrendsInfo(FrendsInfo frendsInfo, FrendsInfo.Mode mode, bool hasInfo, string avatarUrl = "", string name = "", int gold = 0) {
        // The mode is set first because SetNone picks which placeholder to show from it.
        frendsInfo.SetMode(mode);
        if (!hasInfo)
        {
            frendsInfo.SetNone();
            return;
        }
        frendsInfo.SetUserInfo(avatarUrl, name, gold);
    }
}
