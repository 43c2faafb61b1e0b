/*
 * Lists the invite history by requesting pages 1, 2, 3 and so on in a chain until a page comes
 * back empty or fails, writing rows into scroll view children that are reused between openings.
 * OnEnable starts a new load; _itemCount counts rows filled in the current load, and _loadId lets
 * late answers from an earlier load be ignored.
 */
using UnityEngine;
using UnityEngine.UI;

public class InviteRecordUI : MonoBehaviour
{
    public Button btnClose;
    public Text textGold;
    public ScrollRect svRecord;
    public GameObject prefabRecordItem;
    public Sprite spTagLevel1;
    public Sprite spTagLevel2;

    private int _itemCount;
    /// <summary>
    /// Counts the openings; pages answered for an earlier opening are dropped.
    /// </summary>
    private int _loadId;
    private static readonly string _strGoldFmt = "好友总贡献：{n}金币";

    private void OnEnable()
    {
        _itemCount = 0;
        _loadId++;
        LoadInviteRecord(1);
    }

    private void Start()
    {
        btnClose.onClick.AddListener(() =>
        {
            GameCtrl.GetInstance().CloseInviteRecordUI();
        });
    }

    private void LoadInviteRecord(int page)
    {
        Debug.Log("LoadInviteRecord, page: " + page);
        JSONObject data = new JSONObject();
        data.AddField("page", page);
        int loadId = _loadId;
        RequestUtils.Request("user/invite/history", data, res => {
            if (loadId != _loadId) return;
            if (res != null && !res.IsNull)
            {
                textGold.text = _strGoldFmt.Replace("{n}", "" + res["gold"].i);
                JSONObject items = res["items"];
                RenderInviteRecordItems(items, page);
                if (items != null && !items.IsNull && items.Count > 0)
                {
                    // Each non-empty page triggers the next one; the chain ends only through an
                    // empty, null or failed page, which leads to RenderEnd.
                    LoadInviteRecord(page + 1);
                }
            }
            else
            {
                RenderInviteRecordItems(null, page);
            }
        }, (errCode, err) =>
        {
            if (loadId != _loadId) return;
            RenderInviteRecordItems(null, page);
        });
    }

    private void RenderInviteRecordItems(JSONObject items, int page)
    {
        Debug.Log("RenderInviteRecordItems, page: " + page);
        if (items == null || items.IsNull || items.Count == 0)
        {
            RenderEnd();
            return;
        }
        int newCount = _itemCount + items.Count;
        int itemCount = svRecord.content.transform.childCount;
        // Children are only added here: with 12 children left from before, a first page of 10 adds
        // none and a second page of 5 adds 3.
        if (newCount > itemCount)
        {
            int _num = newCount - itemCount;
            for (int i = 0; i < _num; i++)
            {
                Instantiate(prefabRecordItem, svRecord.content.transform);
            }
        }
        Transform child;
        JSONObject item;
        for (int i = 0; i < items.Count; i++)
        {
            child = svRecord.content.transform.GetChild(_itemCount + i);
            item = items[i];
            child.GetComponent<InviteRecordItem>().Init(item["time"].i, item["name"].str, GetTagSprite((int)item["category"].i), (int)item["count"].i);
        }
        _itemCount += items.Count;
    }

    private void RenderEnd()
    {
        Transform content = svRecord.content.transform;
        while (content.childCount > _itemCount)
        {
            // DestroyImmediate is needed because Destroy is deferred to the end of the frame, so
            // childCount would not drop and the loop would not end; leftovers beyond the filled
            // rows, e.g. 4 of 12 when only 8 arrived, are removed.
            DestroyImmediate(content.GetChild(content.childCount - 1).gameObject);
        }
    }

    private Sprite GetTagSprite(int cat)
    {
        switch(cat)
        {
            case 1: return spTagLevel1;
            case 2: return spTagLevel2;
            default: return null;
        }
    }
}
