/*
 * A clickable falling sunshine carrying an amount set by SetData. While daily interceptions
 * remain, a pointing-hand hint appears partway through the fall. Clicking posts the amount to the
 * server; on success it opens a collect dialog whose close handler flies the reward to the
 * accelerate button and refreshes the UI. When the fall ends, ToBigSunshine moves the sunshine
 * onto the big sunshine returned by GetBigSunshineDefault and adds one to the heap, or fades it
 * out with a toast if none is returned.
 */
using UnityEngine; 

using UnityEngine.UI;

public class Sunshine : MonoBehaviour
{
    public Image hand;

    [HideInInspector]//阳光的数量
    public float value;
      
    // Start is called before the first frame update
    void Start()
    {
        this.transform.GetComponent<Button>().onClick.AddListener(OnClickSunshine);

        var root = GameMain.GetInstance().GetGameData().root;
        var config = GameMain.GetInstance().GetGameData().config;
        //当前甘露拦截 剩余次数不等于0 时才显示手指动画
        if (root.sun_gain_used_times < config.sun_gain_day_times)
        { 
           // The pulse keeps running while the hand is hidden; it is cancelled when the hint is
           // taken down.
           hand.gameObject.LeanScale(Vector3.one * 0.9f, 1f).setRepeat(-1);

            hand.gameObject.SetActive(false);

            // Timing follows the fall duration: with 2 seconds the hand appears at 0.6 s and fades
            // after 1.2 s more, at 1.8 s.
            float time = config.sun_fall_duration;
            float delayTime = time * 0.3f;
            float showTime = time * 0.6f;
            hand.gameObject.LeanDelayedCall(delayTime,()=>
            {
                hand.gameObject.SetActive(true);
                hand.gameObject.LeanDelayedCall(showTime, () =>
                {
                    hand.gameObject.LeanCancel();
                    Constant.FadeOut(hand.gameObject, 0.2f);
                });

            });
        }
        else
        {
            hand.gameObject.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        // Stops pending hand callbacks so they do not run after this object is destroyed.
        hand.gameObject.LeanCancel();     
    }

    void OnClickSunshine()
    {
        var root = GameMain.GetInstance().GetGameData().root;
        var config = GameMain.GetInstance().GetGameData().config;
        //当前甘露拦截 剩余次数不等于0 时才可拦截
        if (root.sun_gain_used_times < config.sun_gain_day_times)
        {
            Intercept();
        }
        else
        {
            GameCtrl.GetInstance().OpenToastUI("拦截已达上限，请明日再试。");
        }
    }

    private void Intercept()
    {
        JSONObject sendData = new JSONObject();

        sendData.AddField("pos", "sun_gain_info");
        // Sends the amount set by SetData.
        sendData.AddField("count", value);

        Debug.Log("----------------OnClickSunshine- data " + sendData);

        MySentManager.GetInstance().PostRequest("game/sun/gain/info", sendData,
        (JSONObject jo) =>
        {
            // Code 0 means the server accepted; any other code only refreshes the UI, without a
            // dialog.
            if (jo["code"].ToInt() == 0)
            {
                // Position and scale are captured when the response arrives, so the reward
                // animation starts from where the sunshine was at that moment.
                Vector3 pos = this.transform.position;
                Vector3 sca = this.transform.localScale;
                CollectUI.UIParams uiParams = new CollectUI.UIParams();
                uiParams.adRewardType = jo["data"]["ad"]["reward_type"].ToInt();
                uiParams.collectType = CollectUI.CollectType.SingleSunlight;
                uiParams.collectNum = jo["data"]["count"].ToInt();
                uiParams.maxTimes = jo["data"]["total_times"].ToInt();
                uiParams.crtTimes = jo["data"]["used_times"].ToInt();
                uiParams.adRate = jo["data"]["rate"].ToInt();
                uiParams.pos = "sun_gain";
                uiParams.uiType = "Sunshine1";

                uiParams._closeHandler = (CollectUI.DoReceiveType rt, JSONObject treeJo, JSONObject postData) =>
                {
                    Debug.Log("----------------OpenCollectUI- rt " + rt);
                    if (rt == CollectUI.DoReceiveType.success)
                    {
                        // This local hides the value field; with an ad it is count × rate, e.g. 5
                        // × 2 = 10, otherwise just the count.
                        float value;
                        if (postData["is_ad"].b)
                        {
                            value = postData["count"].ToInt() * uiParams.adRate;
                        }
                        else
                        {
                            value = postData["count"].ToInt();
                        }
                        EffectsManager.GetInstance().MoveToAccelerateSunBtn(sca, pos, value, () =>
                        {
                            GameMain.GetInstance().RefreshAllUI(treeJo);
                            GameCtrl.CheckShowInsterAD(treeJo, "sun_gain");
                        });
                    }
                };
                GameCtrl.GetInstance().OpenCollectUI(uiParams);
            }
            else
            {
                GameMain.GetInstance().RefreshAllUI(null);
            }

        },
        (string error) =>
        {
            Debug.LogError(error); 
            GameCtrl.GetInstance().OpenToastUI("拦截已达上限，请明日再试。");
            //拦截操作有次数限制，首页数据可能改变
            GameMain.GetInstance().RefreshAllUI(null); 
        });
    }
    public void SetData(float _value)
    {
        value = _value;
    }

    /// <summary>
    /// 结束生命周期并转化为大阳伞里的阳光
    /// </summary>
    public void ToBigSunshine()
    {
        BigSunshine bSun = GameMain.GetInstance().GetBigSunshineDefault(); 
        if (bSun != null)
        {
            float time = 0.8f;
            Constant.FadeOut(this.gameObject, time, () => { });
            this.transform.LeanMove(bSun.transform.position, time).setOnComplete(() =>
            {
                // Adds a fixed 1 to the heap, whatever value this sunshine carries.
                GameMain.GetInstance().AddSunHeap(1); 

                Destroy(this.gameObject);
            });
        }
        else
        {
            GameCtrl.GetInstance().OpenToastUI("请使用！", "阳光满了");
            Constant.FadeOut(this.gameObject, 1f, () => { 
                Destroy(this.gameObject);
            });
        }
    }
}
