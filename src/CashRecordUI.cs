/*
 * Shows the cash withdrawal history in a scroll list, one request per page. Each enable resets the
 * row count, bumps the load id and starts at page 1; every non-empty page renders its rows and
 * asks for the next, until an empty page or an error calls RenderEnd. Row objects stay under the
 * scroll content between openings and are reused, with extras trimmed at the end. Subclasses
 * change the route, row setup and close action.
 */
using UnityEngine;
using UnityEngine.UI;

public class CashRecordUI : MonoBehaviour
{
    public Button btnClose;
    public UnityEngine.UI.Text textNoRecord;
    public UnityEngine.UI.ScrollRect svRecordList;
    public GameObject prefabRecordItem;

    /// <summary>
    /// Number of rows filled in the current opening; rows at index _itemCount and above are stale
    /// until reused or trimmed.
    /// </summary>
    private int _itemCount = 0;
    /// <summary>
    /// Counts the openings; pages answered for an earlier opening are dropped.
    /// </summary>
    private int _loadId = 0;

    private void Start()
    {
        btnClose.onClick.AddListener(() => {
            Close();
        });
    }

    /// <summary>
    /// The window's own close, route and row type; GoldRecordUI pages the coin history the same way.
    /// </summary>
    protected virtual void Close()
    {
        GameCtrl.GetInstance().CloseCashRecordUI();
    }

    protected virtual string Route
    {
        get { return "pay/history"; }
    }

    protected virtual void InitRow(Transform row, JSONObject itemData)
    {
        row.GetComponent<CashRecordItem>().Init(itemData);
    }

    private void OnEnable()
    {
        svRecordList.gameObject.SetActive(true);
        textNoRecord.gameObject.SetActive(false);
        _itemCount = 0;
        _loadId++;
        LoadCashRecord(1);
    }

    private void LoadCashRecord(int page)
    {
        Debug.Log("LoadCashRecord, page: " + page);
        var reqBody = new JSONObject();
        reqBody.AddField("page", page);
        int loadId = _loadId;
        RequestUtils.Request(Route, reqBody,
        (JSONObject res) => {
            if (loadId != _loadId) return;
            if (res != null && !res.IsNull) {
                RenderCashRecordItems(res, page);
                if (res.Count > 0) {
                    LoadCashRecord(page+1);  // 请求下一页数据
                }
            } else {
                RenderCashRecordItems(null, page);
            }
        },
        (int errCode, string err) => {
            if (loadId != _loadId) return;
            RenderCashRecordItems(null, page);
        });
    }

    private void RenderCashRecordItems(JSONObject items, int page)
    {
        Debug.Log("RenderCashRecordItems, page: " + page);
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
            InitRow(svRecordList.content.transform.GetChild(_itemCount+i), items[i]);
        }
        _itemCount += items.Count;

        svRecordList.content.GetComponent<ContentSizeFitter>().SetLayoutVertical();
    }

    private void RenderEnd()
    {
        // 删除
        var t = svRecordList.content.transform;
        // DestroyImmediate is required here because Destroy would only remove the child at frame
        // end, leaving childCount unchanged and this loop never ending. In the example above, rows
        // 10 to 14 go.
        while (t.childCount > _itemCount) {
            GameObject.DestroyImmediate(t.GetChild(t.childCount - 1).gameObject);
        }

        if (_itemCount == 0) {
            svRecordList.gameObject.SetActive(false);
            textNoRecord.gameObject.SetActive(true);
        }
    }
}
