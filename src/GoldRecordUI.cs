using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Coin history that fetches page after page until a page comes back empty, failed or null.
/// </summary>
public class GoldRecordUI : MonoBehaviour
{
    public Button btnClose;
    public UnityEngine.UI.Text textNoRecord;
    public UnityEngine.UI.ScrollRect svRecordList;
    public GameObject prefabRecordItem;

    private int _itemCount = 0;

    private void Start()
    {
        btnClose.onClick.AddListener(() => {
            GameCtrl.GetInstance().CloseGoldRecordUI();
        });
    }

    private void OnEnable()
    {
        svRecordList.gameObject.SetActive(true);
        textNoRecord.gameObject.SetActive(false);
        // Rows from earlier openings stay as children and are reused.
        _itemCount = 0;
        LoadGoldRecord(1);
    }

    private void LoadGoldRecord(int page)
    {
        Debug.Log("LoadGoldRecord, page: " + page);
        var reqBody = new JSONObject();
        reqBody.AddField("page", page);
        RequestUtils.Request("gold/history", reqBody,
        (JSONObject res) => {
            if (res != null && !res.IsNull) {
                RenderGoldRecordItems(res, page);
                if (res.Count > 0) {
                    LoadGoldRecord(page+1);  // 请求下一页数据
                }
            } else {
                RenderGoldRecordItems(null, page);
            }
        },
        (int errCode, string err) => {
            RenderGoldRecordItems(null, page);
        });
    }

    private void RenderGoldRecordItems(JSONObject items, int page)
    {
        Debug.Log("RenderGoldRecordItems, page: " + page);
        if (items == null || items.IsNull || items.Count == 0) {
            RenderEnd();
            return;
        }
        // 补全
        var neededCount = _itemCount + items.Count;
        var currentCount = svRecordList.content.transform.childCount;
        if (neededCount > currentCount) {
            var count = neededCount - currentCount;
            for (var i = 0; i < count; i++) {
                Instantiate(prefabRecordItem, svRecordList.content.transform);
            }
        }
        // 赋值
        for (var i = 0; i < items.Count; i++) {
            svRecordList.content.transform.GetChild(_itemCount+i).GetComponent<GoldRecordItem>().Init(items[i]);
        }
        _itemCount += items.Count;

        svRecordList.content.GetComponent<ContentSizeFitter>().SetLayoutVertical();
    }

    private void RenderEnd()
    {
        // 删除
        var t = svRecordList.content.transform;
        while (t.childCount > _itemCount) {
            GameObject.DestroyImmediate(t.GetChild(t.childCount - 1).gameObject);
        }

        // An empty first page shows the no-record text in place of the list.
        if (_itemCount == 0) {
            svRecordList.gameObject.SetActive(false);
            textNoRecord.gameObject.SetActive(true);
        }
    }
}
