/*
 * Shows a water pool and drains it on a repeating timer, by immature apples and by grass, each
 * times its own speed. Parameters live in a static shared with GetParamsInstance callers; Init
 * replaces them, displays the pool and starts the drain. Each display update also starts or stops
 * apple growth and picks one of three pool sprites.
 */
using UnityEngine;
using UnityEngine.UI;

public class WaterHole : MonoBehaviour
{
    public class WaterHoleParams
    {
        public decimal water_pool;
        public float water_consume_interval;
        public float fruit_water_consume_speed;
        public float grass_water_consume_speed;
    }

    public Text numText;//滴管数量
    public WaterHoleTips waterHoleTips;
    public Text infoText;//每秒消耗水的数量

    public Sprite[] WaterHoleSArray;


    private static WaterHoleParams _params = null;

    public static WaterHoleParams GetParamsInstance()
    {
        if (_params == null)
        {
            _params = new WaterHoleParams();
        }
        return _params;
    } 

    public void Init(WaterHoleParams m_params)
    {
        if (HelpUI.StepNum < HelpUI.HelpState.HelpStep10)
        {
            return;
        } 

        _params = m_params;

        // Removes an earlier drain timer before a new one is scheduled.
        LeanTween.cancel(this.gameObject);
         
        SetData(_params.water_pool); 

        //消耗水
        CheckConsumeWater();
    }

    private void CheckConsumeWater()
    { 
        if (_params.water_pool >= GetConsumeWater())
        {
            // The first tick waits a full interval; there is no server-time offset here.
            LeanTween.delayedCall(this.gameObject, _params.water_consume_interval, () =>
            {
                decimal consume_num = GetConsumeWater();
                // A tick drains only when the pool covers the whole amount; otherwise the pool is
                // left as it is and the timer is cancelled, so pool 4 with consumption 5 stops
                // with 4 left.
                if (_params.water_pool >= consume_num && _params.water_pool > 0)
                {
                    _params.water_pool -= consume_num;
                    EffectsManager.GetInstance().PlaySubWaterTextEffect(this.transform, (float)consume_num);
                }
                else
                {
                    LeanTween.cancel(this.gameObject);
                }
                SetData(_params.water_pool);

            }).setRepeat(-1);
        }
    }

    public decimal GetConsumeWater()
    {
        return (decimal)(GameMain.GetInstance().GetImmatureAppleNum() * _params.fruit_water_consume_speed
           + GameMain.GetInstance().GetGrassCount() * _params.grass_water_consume_speed);
    }

    //显示水池提示
    public void OpenTips()
    {
        // Cancelling first restarts the 3-second hide timer on repeated calls.
        waterHoleTips.gameObject.LeanCancel();
        waterHoleTips.gameObject.SetActive(true);
        waterHoleTips.gameObject.LeanDelayedCall(3f, () =>
        {
            waterHoleTips.gameObject.SetActive(false);
        }); 
    }

    public void SetData(decimal _num)
    {
        numText.text = Constant.WaterNumFormat(_num);

        // Apples grow only while the shown amount covers at least one tick's consumption.
        if (GetConsumeWater() > _num)
        {
            GameMain.GetInstance().StopGrowAllApples();
        }
        else
        {
            GameMain.GetInstance().StartGrowAllApples();
        }

        if (GameMain.GetInstance().HasWaterForApplesGrow())
        {
            // Uses sprite index 2 when HasWaterForApplesGrow is true, otherwise 0 for an empty
            // pool and 1 for a partly filled one.
            this.gameObject.GetComponent<Image>().sprite = WaterHoleSArray[2];
        }
        else
        {
            if (_num <= 0)
            {
                this.gameObject.GetComponent<Image>().sprite = WaterHoleSArray[0];
            }
            else
            {
                this.gameObject.GetComponent<Image>().sprite = WaterHoleSArray[1];
            }
        }
    }

    //显示没有水的提示
    public void ShowNoWaterTips()
    {

    }
     
    /// <summary>
    ///  获取水池剩余使用时间（秒数）
    /// </summary>
    public decimal GetWaterRemainingUseTime()
    {  
        decimal consume_num = GetConsumeWater();

        if (consume_num != 0)
        {
            // Pool × interval / per-tick consumption, e.g. 50 × 10 / 5 = 100 seconds; 0 when
            // nothing consumes.
            return _params.water_pool * ((decimal)_params.water_consume_interval / consume_num);
        }

         
        return 0;
    }
    public void RefreshUI(JSONObject jo)
    {
         
    }
}
