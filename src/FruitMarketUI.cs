/*
 * Drives the fruit market window. Init stores the server's parameters in a static field shared by
 * every instance, fills the coin, fruit and price texts, and rebuilds the hourly price rows
 * through RefreshPriceUI, which passes each row to a PriceItem. Selling and unlocking future
 * prices both go through server requests. A successful unlock feeds its response back into Init. A
 * successful sale animates the coin count and then asks GameCtrl to reopen the window and refresh
 * all UI. The handlers read the parameters from the last Init, so Init must run before any button
 * is used.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FruitMarketUI : MonoBehaviour
{
    public Text coinNumText;
    public Text appleNumText;
    public Text priceNumText;
    public Text priceNumInfoText;
    public Text priceTitleText;
    public Text max_avg_priceText;

    public Transform pricelArray;
    public PriceItem pricelItemPrf;

    public Button sellAllBtn;
    public Button closeBtn;

    public Sprite leftBtnHS;
    public Sprite leftBtnLS;

    public Sprite rightBtnHS;
    public Sprite rightBtnLS;

    public Sprite showPriceBtnHS;
    public Sprite showPriceBtnLS;

    Color priceItemBg1Color = Constant.HexToColor("fffadf");
    Color priceItemBg2Color = Constant.HexToColor("fff4c0");

    private const string max_avg_priceStr = "近7天最高单价：<color=#fc4522>{n}金币</color>";
    private const string priceNumStr = "{num}金币";
    private const string priceNumInfoStr = "出售可获得{num}金币";

    //存储每组数据中第一个item的序号，初始为序号为0
    int priceIndex;

    [HideInInspector]
    public int nowHour;

    /// <summary>
    /// 实例化参数
    /// </summary>
    private static FruitMarketUIParams _params;

    void Start()
    {
        sellAllBtn.onClick.AddListener(() => OnClickSellAllBtn());
        closeBtn.onClick.AddListener(() => OnClickCloseBtn());
    }

    /// <summary>
    /// The sell-all preview is fruit_price times fruit_count. For example, 2.5 coins times 40 fruit
    /// shows 100. The parameters are stored first because RefreshPriceUI and every click handler
    /// read the stored copy, not the argument.
    /// </summary>
    public void Init(FruitMarketUIParams m_params)
    {
        _params = m_params;
        //===
        //货币数量
        coinNumText.text = m_params.gold.ToString();
        //出售果篮里的果子
        appleNumText.text = Constant.ConvertToKMG(m_params.fruit_count, 2) + "个";
        //当前价格text
        priceNumText.text = priceNumStr.Replace("{num}", m_params.fruit_price.ToString());
        //一键出售到货币数量
        priceNumInfoText.text = priceNumInfoStr.Replace("{num}", (m_params.fruit_price * m_params.fruit_count).ToString());

        //历史最高价格数量
        priceTitleText.text = "柚子历史售价";
        max_avg_priceText.text = max_avg_priceStr.Replace("{n}", m_params.max_avg_price.ToString());

        RefreshPriceUI();
    }

    private void CheckShowPriceBtn()
    {
        int priceHideNum = 0;
        for (int i = 0; i < _params.price_items.Length; i++)
        {
            Debug.Log(Constant.IsNumber(_params.price_items[i].price) + "");
            if (!Constant.IsNumber(_params.price_items[i].price))
            {
                priceHideNum++;
            }
        }
        Debug.Log(" priceHideNum  " + priceHideNum);
    }

    //初始化第一组数据(4个)的第一个item序号
    private void InitDefaultPriceIndex()
    {
        for (int i = 0; i < _params.price_items.Length; i++)
        {
            if (_params.price_items[i].time == nowHour)
            {
                priceIndex = i;
            }
        }
        Debug.Log("--------------------InitDefaultPriceIndex1 " + priceIndex);
        CheckPriceIndex();
        Debug.Log("--------------------InitDefaultPriceIndex2 " + priceIndex);
    }

    //每点一次左/右测按钮，切换一组数据
    private void AddPriceIndex()
    {
        priceIndex += 4;
        CheckPriceIndex();
    }

    //每点一次左/右测按钮，切换一组数据
    private void SubPriceIndex()
    {
        priceIndex -= 4;
        CheckPriceIndex();
    }

    private void CheckPriceIndex()
    {
        //检查限制专卖店知识，如果下一次显示没有达到4个，去掉序号，显示4个
        if (priceIndex >= (_params.price_items.Length - pricelArray.childCount))
        {
            priceIndex = (_params.price_items.Length - pricelArray.childCount);
        }
        if (priceIndex <= 0)
        {
            priceIndex = 0;
        }
    }

    private void SetPriceItemUI(PriceItem pIUI, PriceDataItem pDataI)
    {
        PriceItem.Params itemParams = new PriceItem.Params();
        itemParams.itemMode = PriceItem.ItemMode.Price;
        itemParams.priceDataItem = pDataI;
        itemParams.ts = _params.ts;
        pIUI.Init(itemParams);
    }

    /// <summary>
    /// Turns the JSON node back into text so JsonUtility can map it onto FruitMarketUIParams, then
    /// reapplies everything through Init.
    /// </summary>
    private void RefreshUIData(JSONObject jo)
    {
        Init(JsonUtility.FromJson<FruitMarketUIParams>(jo.ToString()));
    }

    /// <summary>
    /// Sells the whole basket at the stored price. With zero fruit it only shows a toast and sends
    /// no request.
    /// </summary>
    private void OnClickSellAllBtn()
    {
        if (_params.fruit_count == 0)
        {
            GameCtrl.GetInstance().OpenToastUI("暂无柚子出售", "");
            return;
        }

        JSONObject data = new JSONObject();
        data.AddField("fruit_price", _params.fruit_price);
        // Only a response with code 0 changes the UI, and any other code is just logged. A failed
        // request shows the error in a toast and reopens the market window.
        MySentManager.GetInstance().PostRequest("game/market/sell",
        data,
        (jo) =>
        {
            Debug.Log(jo);
            if (jo["code"].ToInt() == 0)
            {
                GameCtrl.GetInstance().OpenToastUI("果篮剩余：" + jo["data"]["game"]["beg_count"].ToString(), "已按当前市价自动售卖");

                // The coin animation runs from the balance in the global game data (total minus
                // used gold) to the balance in the response. For example, 500 before and 620 after
                // animates a gain of 120.
                decimal preNum = GameMain.GetInstance().GetGameData().root.total_gold - GameMain.GetInstance().GetGameData().root.used_gold;
                decimal targetNum = jo["data"]["game"]["total_gold"].ToDecimal() - jo["data"]["game"]["used_gold"].ToDecimal();
                decimal addNum = targetNum - preNum;
                Debug.Log("-----------------OnClickSellAllBtn targetNum " + targetNum);
                GameMain.GetInstance().NumTextJumpAnimation(coinNumText, preNum, addNum, () =>
                {
                    // The window is reopened, and all UI is refreshed from the response, only
                    // after the count animation has finished.
                    GameCtrl.GetInstance().OpenFruitMarketUI();
                    GameMain.GetInstance().RefreshAllUI(jo["data"]["game"], 0);
                });
                appleNumText.text = "0";
            }
        },
        (error) =>
        {
            GameCtrl.GetInstance().OpenToastUI(error, "交易失败");
            GameCtrl.GetInstance().OpenFruitMarketUI();
        });
    }

    //看广告，显示未来时间价格
    public void OnClickShowPriceBtn()
    {
        JSONObject data = new JSONObject();
        MySentManager.GetInstance().ADVideo(data, () =>
            {
                MySentManager.GetInstance().PostRequest("game/market/futureprice",
                data,
                (jo) =>
                {
                    Debug.Log(jo);
                    if (jo["code"].ToInt() == 0)
                    {
                        GameCtrl.GetInstance().OpenToastUI("价格已显示", "操作成功");
                        // The data node goes back through Init, which rebuilds every text and the
                        // whole row list from it.
                        RefreshUIData(jo["data"]);
                    }
                },
                (error) =>
                {
                    GameCtrl.GetInstance().OpenToastUI(error, "操作失败");
                    GameCtrl.GetInstance().OpenFruitMarketUI();
                });
            },
            (error) =>
            {
            });
    }

    private void OnClickCloseBtn()
    {
        GameCtrl.GetInstance().CloseFruitMarketUI();
    }

    /// <summary>
    /// 刷新
    /// 忽略null价格
    /// </summary>
    public void RefreshPriceUI()
    {
        // 总item数量
        int itemNum = 0;
        // One row is needed for each item whose price is numeric, plus one shared button row when
        // any price is not numeric. For example, 8 numeric and 4 non-numeric prices give 9 rows.
        int priceHideNum = 0;
        for (int i = 0; i < _params.price_items.Length; i++)
        {
            if (Constant.IsNumber(_params.price_items[i].price))
            {
                itemNum++;
            }
            else
            {
                priceHideNum++;
            }
        }
        if (priceHideNum > 0)
        {
            itemNum++;
        }
        //需要实例化的item数量
        int subItemNum = itemNum - pricelArray.childCount;
        Debug.Log(" subItemNum " + subItemNum);
        // Children are added or removed until the container holds exactly that many rows. The loop
        // below indexes by childCount, so that count has to drop at once; DestroyImmediate removes
        // the child immediately, while Destroy would leave it in place until the frame ends.
        if (subItemNum > 0)
        {
            for (int i = 0; i < subItemNum; i++)
            {
                Instantiate(pricelItemPrf, pricelArray.transform);
            }
        }
        else
        {
            for (int i = 0; i < -subItemNum; i++)
            {
                DestroyImmediate(pricelArray.GetChild(0).gameObject);
            }
        }

        string firstItemName = null;
        Debug.Log(" itemNum " + itemNum);
        Debug.Log(" pricelArray.childCount " + pricelArray.childCount);
        // Rows are filled in reverse: data item i goes to child childCount - i - 1, which leaves
        // child 0 free for the button. In the 8-numeric, 4-non-numeric example, items 0 to 7 land
        // on children 8 down to 1.
        for (int i = 0; i < _params.price_items.Length; i++)
        {
            Debug.Log(i);
            PriceDataItem sub_item = _params.price_items[i];
            //表示该数据是价格类型
            if (Constant.IsNumber(sub_item.price))
            {
                var pIUI = pricelArray.GetChild(pricelArray.childCount - i - 1).GetComponent<PriceItem>();

                PriceItem.Params itemParams = new PriceItem.Params();
                itemParams.itemMode = PriceItem.ItemMode.Price;
                itemParams.priceDataItem = sub_item;
                itemParams.ts = _params.ts;
                pIUI.Init(itemParams);
            }
            else
            {
                // Hours with non-numeric prices are joined into one label with " /" between them.
                // For example, hours 20 and 21 give 20时 /21时.
                if (firstItemName != null)
                {
                    firstItemName += " /";
                }
                firstItemName += sub_item.time + "时";
                Debug.Log("  firstItemName " + firstItemName);
            }
        }
        // Child 0 becomes the button row, and it shows the joined hours where a price would go.
        if (priceHideNum > 0)
        {
            PriceItem.Params btnParams = new PriceItem.Params();
            btnParams.itemMode = PriceItem.ItemMode.ShowBtn;
            btnParams.timeName = firstItemName;
            pricelArray.GetChild(0).GetComponent<PriceItem>().Init(btnParams);
        }
    }

    #region JSON数据类型
    /// <summary>
    /// The price field stays a string so that values which are not numbers can be told apart from
    /// real prices; RefreshPriceUI counts any non-numeric value as hidden.
    /// </summary>
    [Serializable]
    public class PriceDataItem
    {
        public string price;
        public int time;//24小时制
    }

    /// <summary>
    /// JsonUtility maps the market JSON onto these fields by name. PriceItem converts ts to a date
    /// to find the current hour.
    /// </summary>
    [Serializable]
    public class FruitMarketUIParams
    {
        public long gold;
        public int fruit_count;
        public float fruit_price;
        public PriceDataItem[] price_items;
        public int max_avg_price;
        public string price_title = "最近12小时柚子价格";
        public long ts;
    }
    #endregion
}
