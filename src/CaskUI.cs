/*
 * Basket summary panel. Init fills the basket count, fruit count, price and total sale value, then
 * picks a basket sprite by fruit count. The sell button opens the market before closing this
 * panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CaskUI : MonoBehaviour
{
    public Image caskImage;
    public Text caskNumText;
    public Text appleNumText;
    public Text coinText;
    public Button goSellBtn;
    public Button closeBtn;
    public Sprite[] caskImageSArray;
    private const string caskNumStr = "果篮剩余:{n}个";
    private const string appleNumStr = "柚子剩余:{n}个";
    private const string coinTextStr = "当前售价:{pricel}金币/个，出售可得{coin}金币";
    public class CaskUIParams
    {
        public float cask_count;
        public float fruit_count;
        public float fruit_price;
    }

    private static CaskUIParams _params;


    public static CaskUIParams GetParamsInstance()
    {
        if (null == _params)
        {
            _params = new CaskUIParams();
        }
        return _params;
    }

    public void Init(CaskUIParams m_params)
    {
        _params = m_params;
        caskNumText.text = caskNumStr.Replace("{n}",m_params.cask_count.ToString());
        appleNumText.text = appleNumStr.Replace("{n}", m_params.fruit_count.ToString());
        // The total is count times price, so 25 fruit at 3 gives 75.
        coinText.text = coinTextStr.Replace("{pricel}", m_params.fruit_price.ToString()).
            Replace("{coin}",(m_params.fruit_count * m_params.fruit_price).ToString());

        // 0 fruit uses sprite 0, 1 to 19 uses sprite 1, and 20 or more uses sprite 2. A negative
        // count matches no branch and keeps the previous sprite.
        if (m_params.fruit_count == 0)
        {
            caskImage.sprite = caskImageSArray[0];
        }
        else if (m_params.fruit_count > 0 && m_params.fruit_count < 20)
        {
            caskImage.sprite = caskImageSArray[1];
        }
        else if (m_params.fruit_count >= 20)
        {
            caskImage.sprite = caskImageSArray[2];
        }
        caskImage.SetNativeSize();
    }

    void Start()
    {
        goSellBtn.onClick.AddListener(()=> {
            GameCtrl.GetInstance().OpenFruitMarketUI();
            GameCtrl.GetInstance().CloseCaskUI();
        });
        closeBtn.onClick.AddListener(() => {
            GameCtrl.GetInstance().CloseCaskUI();
        });
    }
}
