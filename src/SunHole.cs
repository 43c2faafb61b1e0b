/*
 * Shows a sun pool amount and drains it on a timer in proportion to the grass count. Init stores
 * the parameters in a static shared by every instance, displays the pool and schedules draining.
 * Each tick subtracts grass count times grass_sun_consume_speed, clamps the pool at zero,
 * refreshes the game's sun display and plays a floating text effect. When the pool is empty or
 * nothing is consumed, the repeating timer is cancelled.
 */
using UnityEngine;
using UnityEngine.UI;

public class SunHole : MonoBehaviour
{
    public class Params
    {
        public decimal sun_pool;
        public float sun_consume_interval;
        public float grass_sun_consume_speed;
        public long consume_sun_time;
        public long ts_server;
    }

    public Text numText;//阳光池数量

    /// <summary>
    /// Static, so every SunHole and every caller of GetParamsInstance share one object, which Init
    /// replaces and ConsumeSun mutates.
    /// </summary>
    private static Params _params = null;
    public static Params GetParamsInstance()
    {
        if (_params == null)
        {
            _params = new Params();
        }
        return _params;
    } 

    public void Init(Params m_params)
    {
        // Before tutorial step 10 nothing is stored or scheduled.
        if (HelpUI.StepNum < HelpUI.HelpState.HelpStep10)
        {
            return;
        }  
        _params = m_params; 
      
        // Clears the timers from an earlier Init so two drains never run at once.
        LeanTween.cancel(this.gameObject);

        SetData(_params.sun_pool);
  
        // 消耗阳光
        CheckConsumeSun();

    }
    //检测阳光消耗
    private void CheckConsumeSun()
    {  
        if (_params.sun_pool >= GetConsumeSun())
        {
            // The first tick is shortened by the time already elapsed since the last consumption:
            // interval 60 and ts_server − consume_sun_time = 20 give a first call after 40, then
            // one every 60.
            float nextTime = _params.sun_consume_interval - (_params.ts_server - _params.consume_sun_time);
            LeanTween.delayedCall(this.gameObject, nextTime, () =>
            {
                ConsumeSun();
                LeanTween.delayedCall(this.gameObject, _params.sun_consume_interval, () =>
                {
                    ConsumeSun();
                }).setRepeat(-1);
            });
        }
    }
    /// <summary>
    /// 阳光消耗
    /// </summary>
    private void ConsumeSun()
    {
        decimal consume_num = GetConsumeSun();

        if (consume_num>0 && _params.sun_pool>0)
        {
            _params.sun_pool -= consume_num;
            if (_params.sun_pool < 0)
            {
                // Shrinks the reported amount by the overshoot: pool 3 and consumption 5 leave −2,
                // so 3 is reported and the pool is set to 0.
                consume_num += _params.sun_pool;
                _params.sun_pool = 0;
            }
            GameMain.GetInstance().RefreshAllSunNum(_params.sun_pool);
            
            EffectsManager.GetInstance().PlaySubSunshineTextEffect(GameMain.GetInstance().cutGrassBtn.transform, (float)consume_num);
        }
        else
        {
            LeanTween.cancel(this.gameObject); 
        }
        SetData(_params.sun_pool);
    }
    /// <summary>
    /// 获得消耗阳光值
    /// </summary>
    public decimal GetConsumeSun()
    { 
        return (decimal)(GameMain.GetInstance().GetGrassCount() * _params.grass_sun_consume_speed);
    }
    /// <summary>
    /// 设置阳光池数量
    /// </summary>
    public void SetData(decimal _num)
    {
        this.numText.text = _num.ToString();
    }

    /// <summary>
    ///  获取阳光池剩余使用时间（秒数）
    /// </summary>
    public decimal GetSunRemainingUseTime()
    {
        decimal consume_num = GetConsumeSun();

        if (consume_num != 0)
        {
            // Seconds left = pool × interval / per-tick consumption, e.g. 100 × 60 / 5 = 1200;
            // zero consumption returns 0.
            return _params.sun_pool * ((decimal)_params.sun_consume_interval / consume_num);
        }
          
        return 0;
    }
} 
