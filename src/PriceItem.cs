/*
 * Draws one row of the market price list. Init picks one of two modes: a price with its hour, or a
 * button that unlocks hidden prices and shows their hours. The button always calls
 * OnClickShowPriceBtn on the market window that GameCtrl holds.
 */
using UnityEngine;
using UnityEngine.UI;


public class PriceItem : MonoBehaviour
{
    public Button showPriceBtn;
    public Text pricelText;
    public Text timeText;

    Color textColor = Constant.HexToColor("064c59");
    Color textRedColor = Constant.HexToColor("ff4343");

    private Params uiParams;

    void Start()
    {
        showPriceBtn.onClick.AddListener(() => GameCtrl.GetInstance().fruitMarketUI.GetComponent<FruitMarketUI>().OnClickShowPriceBtn());
    }

    public void Init(Params _param)
    {
        uiParams = _param;
        switch (_param.itemMode)
        {
            case ItemMode.Price:
                InitPriceItem();
                break;
            case ItemMode.ShowBtn:
                InitShowBtnItem();
                break;
        }
    }

    private void InitPriceItem()
    {
        showPriceBtn.gameObject.SetActive(false);
        pricelText.gameObject.SetActive(true);
        timeText.gameObject.SetActive(true);
        // The row whose hour matches the hour of timestamp ts is labelled as current and drawn
        // red. Every other row shows its hour number in the normal colour.
        if (Constant.TimeStampToDateTime(uiParams.ts.ToString()).Hour == uiParams.priceDataItem.time)
        {
            timeText.text = "当前";
            pricelText.color = textRedColor;
            timeText.color = textRedColor;
        }
        else
        {
            timeText.text = uiParams.priceDataItem.time.ToString() + "时";
            pricelText.color = textColor;
            timeText.color = textColor;
        }
        pricelText.text = uiParams.priceDataItem.price;
    }

    private void InitShowBtnItem()
    {
        // The price text is hidden, and the time text shows the joined hour label that
        // FruitMarketUI builds.
        showPriceBtn.gameObject.SetActive(true);
        pricelText.gameObject.SetActive(false);
        timeText.gameObject.SetActive(true);
        timeText.text = uiParams.timeName;
    }

    public class Params
    {
        public FruitMarketUI.PriceDataItem priceDataItem;
        public string timeName;
        public ItemMode itemMode;
        public long ts;
    }

    public enum ItemMode
    {
        Price,
        ShowBtn
    }

}
