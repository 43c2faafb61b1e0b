/*
 * Drops sunshine objects on a timer until the daily total is reached or GetBigSunshineDefault
 * returns null. Starting aligns the first drop to the server clock and doubles its amount; later
 * drops use sunGainBase. Each drop is added to the day count, spawned as a child, tweened down to
 * a random sun heap's height and then turned into big sunshine. When no big sunshine is returned,
 * a "full" bubble is shown and the timers stop.
 */
using System;
using UnityEngine;

public class SunLauncher : MonoBehaviour
{
    public class SunLauncherParams
    {
        //阳光自由落体持续时间
        public float sunFallDuration;
        //阳光每天发射总量
        public float sunFallDayMax;
        //阳光发生器每天已经发射量
        public float sunFallDayCount;

        public long ts_server;
        public long sun_incr_time;
        public float sun_second;//阳光生成间隔
        /// <summary>
        /// Amount of a regular drop; the first drop after starting gives twice this.
        /// </summary>
        public float sunGainBase = 1f;

        public bool isFastLoad;
    }

    public Sunshine sunshinePrf;

    [HideInInspector]
    SunLauncherParams _params;

    //阳光满了的提示
    BubbleTips sunBubbleTips;

    //记录上一次生成是否有普通的阳光
    BigSunshine lastTempBSun;

    public void StartContinuaCreateSunshine(SunLauncherParams m_Params)
    {
        if (HelpUI.StepNum < HelpUI.HelpState.HelpStep10)
        {
            return;
        }
        _params = m_Params;

        StopContinuaCreateSunshine();

        // The first drop waits sun_second minus the time since sun_incr_time, e.g. 30 − 10 = 20,
        // then drops repeat every sun_second.
        float delayTime = _params.sun_second - (_params.ts_server - _params.sun_incr_time);
        LeanTween.delayedCall(this.gameObject, delayTime, () =>
        {
            CreateSunshine(_params.sunGainBase * 2);
            LeanTween.delayedCall(this.gameObject, _params.sun_second, () =>
            {
                CreateSunshine(_params.sunGainBase);
            }).setRepeat(-1);
        });
    }

    public void StopContinuaCreateSunshine()
    {
        LeanTween.cancel(this.gameObject);
    }

    public void CloseSunBubbleTips()
    {
        if (sunBubbleTips != null)
        {
            // Cancels every tween on this object, including the production timers.
            LeanTween.cancel(this.gameObject);
            sunBubbleTips.CloseBubbleTips();
        }
    }

    public void CreateSunshine(float num)
    {
        BigSunshine tempBSun = GameMain.GetInstance().GetBigSunshineDefault();

        // The bubble appears only when the previous call found a big sunshine, or on fast load,
        // and this call finds none; the cached reference keeps it from being created twice.
        if (lastTempBSun != null || _params.isFastLoad)
        { 
            if (tempBSun == null)
            {
                Vector3 pos = GameMain.GetInstance().sunHeap[1].transform.localPosition + Vector3.up * 150f;
                if (sunBubbleTips == null)
                {
                    sunBubbleTips = EffectsManager.GetInstance().ShowBubbleTips(pos, "阳光已满", "请及时领取");
                }
            }
        }
        lastTempBSun = tempBSun;

        if (tempBSun == null)
        {
            this.StopContinuaCreateSunshine();
            return;
        }

        // The remaining daily allowance must cover this drop; a drop that exactly reaches the cap
        // still falls.
        if (_params.sunFallDayMax - _params.sunFallDayCount>=num)
        {
            _params.sunFallDayCount += num;

            Sunshine tempSunshine = Instantiate(sunshinePrf, this.transform);
            tempSunshine.SetData(num);

            int rNum = GameMain.GetInstance().sunHeap.Length;

            tempSunshine.gameObject.LeanMoveY(GameMain.GetInstance().sunHeap[UnityEngine.Random.Range(0, rNum)].transform.position.y+1f,
            _params.sunFallDuration).setOnComplete(() =>
            {
                tempSunshine.ToBigSunshine();
            });
        } 
    }

    void Start()
    {
    }
  
    // Update is called once per frame
    void Update()
    {
        
    }
}
