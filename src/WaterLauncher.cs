/*
 * Adds water to the drops on a server-aligned timer until the daily capacity is used up or
 * GetWaterdropDefault returns null. Each tick adds water_product_speed to the day count and passes
 * the same amount to the game's AddWaterDrop.
 */
using UnityEngine;

public class WaterLauncher : MonoBehaviour
{
    public class WaterLauncherParams
    { 
        //生成水能的总数量(单位：数量)
        public float water_day_capacity;

        //每次上限（单位：数量）
        public float water_drop_max;
        //每次容量（单位：数量）
        public float water_drop_capacity;

        //今日产出数量(单位：数量)
        public float water_day_count;
        //产出间隔(单位：秒)
        public float water_product_interval;
        //产出速度(单位：数量)
        public float water_product_speed;

        public long ts_server; 
        public long water_incr_time;
        public bool isFastLoad;
    }

    [HideInInspector]
    WaterLauncherParams _params;

    //水滴满了的提示
    BubbleTips waterBubbleTips;

    //记录上一次生成是否有普通的水滴
    WaterDrop lastTempWD;

    public void StartContinuaCreateWater(WaterLauncherParams m_Params)
    {
        if (HelpUI.StepNum < HelpUI.HelpState.HelpStep10)
        {
            return;
        }

        _params = m_Params;

        StopContinuaCreateWater();

        // The first tick waits the interval minus the time since water_incr_time, e.g. 60 − 15 =
        // 45, then ticks repeat every interval.
        float delayTime = _params.water_product_interval - (_params.ts_server - _params.water_incr_time);
        LeanTween.delayedCall(this.gameObject, delayTime, () =>
        {
            CreateWater();
            LeanTween.delayedCall(this.gameObject, _params.water_product_interval, () =>
            {
                CreateWater();
            }).setRepeat(-1);
        });
    }

    public void CloseWaterBubbleTips()
    {
        if (waterBubbleTips != null)
        {
            LeanTween.cancel(this.gameObject);
            waterBubbleTips.CloseBubbleTips();
        }
    }

    void CreateWater()
    {
        WaterDrop tempWD = GameMain.GetInstance().GetWaterdropDefault();
         
        lastTempWD = tempWD;
         
        if (tempWD == null)
        {
            // Once no drop is returned, production stops; within this class only
            // StartContinuaCreateWater schedules it again.
            this.StopContinuaCreateWater(); 
            return;
        } 

        //判断是否超出一天的
        if (_params.water_day_capacity - _params.water_day_count >= _params.water_product_speed && tempWD != null)
        {
            _params.water_day_count += _params.water_product_speed;

            //生成新的水滴
            GameMain.GetInstance().AddWaterDrop(_params.water_product_speed);
        }
    }

    public void StopContinuaCreateWater()
    {
        LeanTween.cancel(this.gameObject);
    }
}
