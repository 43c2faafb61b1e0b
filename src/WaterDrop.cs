/*
 * A clickable water drop whose amount is persisted in PlayerPrefs and raised by AddWater up to a
 * capacity set by Init. During tutorial step 2, a click sends the whole amount straight to the
 * water hole and advances the tutorial. Otherwise it posts the amount and opens a collect dialog
 * from the server reply; on a successful claim it empties the drop and animates the claimed amount
 * to the water hole before refreshing the UI. AddWater hides the drop while its amount stays below
 * 1000.
 */
using UnityEngine;
using UnityEngine.UI;


public class WaterDrop : MonoBehaviour
{
    //水滴图标
    public Image icon;
    //水滴容量
    public float waterDropMassNumMAX;
    //UI数量
    float waterDropMassNum;

    /// <summary>
    /// Every read goes to PlayerPrefs and the field only caches the last value; the key includes
    /// the sibling index, so moving the object among its siblings makes it read a different stored
    /// amount.
    /// </summary>
    public float WaterDropMassNum
    {
        get
        {
            waterDropMassNum = PlayerPrefs.GetFloat("waterDropMassNum" + transform.GetSiblingIndex());
            return waterDropMassNum;
        }
        set
        {
            PlayerPrefs.SetFloat("waterDropMassNum" + transform.GetSiblingIndex(), value);
            waterDropMassNum = value;
        }
    }

    public Text numText;

    // Start is called before the first frame update
    void Start()
    {
        base.gameObject.GetComponent<Button>().onClick.AddListener(() =>
        {
            OnClickWaterDrop();
        });
    }
    void OnClickWaterDrop()
    {
        if (HelpUI.StepNum == HelpUI.HelpState.HelpStep2)
        { 
            HelpUI.GetInstance().CloseALL();  
            HelpUI.GetInstance().OpenShieldBg(); 

            transform.gameObject.SetActive(false); 
            // Positions and amount are read before Clear zeroes the stored value.
            Vector3 pos = transform.position;
            Vector3 endPos = GameMain.GetInstance().waterHole.transform.position;
            decimal value = (decimal)WaterDropMassNum;

            Clear(); 
            EffectsManager.GetInstance().DropJumpToHole(transform.localScale, pos, endPos, value,()=> {
              
                HelpUI.GetInstance().CloseShieldBg();
                HelpUI.GetInstance().CheckHelp(HelpUI.HelpState.HelpStep3);        
            });
        }
        else
        {
            // When a full bubble is showing, this also cancels every tween on the water launcher,
            // including its production timers.
            GameMain.GetInstance().waterLauncher.CloseWaterBubbleTips();
            var sendData = new JSONObject();
            sendData.AddField("pos", "water_collect_info");
            sendData.AddField("count", WaterDropMassNum);

            MySentManager.GetInstance().PostRequest("game/water/collect/info", sendData,
            (JSONObject jo) =>
            {
                if (jo["code"].ToInt() == 0)
                {
                    CollectUI.UIParams uiParams = new CollectUI.UIParams();
                    uiParams.adRewardType = jo["data"]["ad"]["reward_type"].ToInt();
                    uiParams.collectType = CollectUI.CollectType.Drip;
                    uiParams.collectNum = jo["data"]["count"].ToInt();
                    uiParams.maxTimes = jo["data"]["total_times"].ToInt();
                    uiParams.crtTimes = jo["data"]["used_times"].ToInt();
                    uiParams.adRate = jo["data"]["rate"].ToInt();
                    uiParams.pos = "water_collect_info";
                    uiParams.uiType = "Drip1";


                    Vector3 pos = transform.position;
                    Vector3 endPos = GameMain.GetInstance().waterHole.transform.position;

                    uiParams._closeHandler = (CollectUI.DoReceiveType rt, JSONObject treeJo, JSONObject postData) =>
                    {
                        if (rt == CollectUI.DoReceiveType.success)
                        {
                            gameObject.SetActive(false);
                            decimal value;
                            if (postData["is_ad"].b)
                            {
                                // With an ad, the claimed count is multiplied by the rate, e.g. 3
                                // × 2 = 6.
                                value = postData["count"].ToDecimal() * uiParams.adRate;
                            }
                            else
                            {
                                value = postData["count"].ToDecimal();
                            }

                            // Emptied before the animation, so the stored amount is already zero
                            // while the claim flies to the hole.
                            Clear();
                            EffectsManager.GetInstance().DropJumpToHole(transform.localScale, pos, endPos, value,
                                () =>
                                {
                                    GameMain.GetInstance().RefreshAllUI(treeJo);
                                    GameCtrl.CheckShowInsterAD(treeJo, "water_collect");
                                }
                            );
                        }
                    };
                    GameCtrl.GetInstance().OpenCollectUI(uiParams);
                }
                else
                {
                    GameMain.GetInstance().RefreshAllUI(null);
                }
            }, (string error) =>
            {
                Debug.LogError(error);
                GameMain.GetInstance().RefreshAllUI(null);
            });
        }
    }

    public void Init(float m_WaterDropMassNumMAX)
    { 
        waterDropMassNumMAX = m_WaterDropMassNumMAX;
    }

    /// <summary>
    /// 是否已满
    /// </summary>
    /// <returns></returns>
    public bool IsMax()
    {
        // Uses exact float equality; an amount above capacity also counts as full and logs an
        // error.
        if (WaterDropMassNum == waterDropMassNumMAX)
        {
            return true;
        }
        else if (WaterDropMassNum > waterDropMassNumMAX)
        {
            Debug.LogError("BigSunshine Error WaterDropMassNum  WaterDropMassNumMAX ");
            return true;
        }
        else
        {
            return false;
        }
    }
    /// <summary>
    /// 清空水数据
    /// </summary>
    public void Clear()
    {
        WaterDropMassNum = 0;
    }

    /// <summary>
    /// 增加水滴的数量
    /// </summary>
    public float AddWater(float m_waterDropMassNum, bool showEffect = true)
    {
        float value = WaterDropMassNum;//记录添加之前的数值

        // Clamped to 0..capacity; the difference from the earlier amount is what was actually
        // absorbed.
        WaterDropMassNum = Mathf.Clamp(WaterDropMassNum + m_waterDropMassNum, 0f, waterDropMassNumMAX);

        if (WaterDropMassNum == 0)
        {
            if (gameObject.activeSelf)
            {
                gameObject.SetActive(false);
            }
        }
        else
        {
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);

                // A drop that becomes visible starts with its icon at zero scale.
                icon.gameObject.LeanCancel(); 
                icon.gameObject.transform.localScale = Vector3.zero;      
            }
        }
        numText.text = Constant.WaterNumFormat((decimal)WaterDropMassNum);
        // Icon scale rises from 0.7 when empty to 1 when full: half full gives 0.85.
        Vector3 toScale = Vector3.one * Mathf.Lerp(70f/100f,1f, WaterDropMassNum / waterDropMassNumMAX);

        float addLocalNum = WaterDropMassNum - value;

        m_waterDropMassNum -= addLocalNum;

        if (addLocalNum > 0)
        {  
            icon.gameObject.LeanCancel();
            icon.transform.localScale = toScale;
        }
        // This final visibility overrides the earlier activation: at 500 the drop ends hidden,
        // while at 1000 or more it shows and plays the add effect when showEffect is true.
        if (WaterDropMassNum >= 1000)
        {
            if (showEffect)
            {
                EffectsManager.GetInstance().PlayAddWaterDropEffect(transform, addLocalNum);
            }
           
            transform.gameObject.SetActive(true);
        }
        else
        {
            transform.gameObject.SetActive(false);
        }
        // Returns the part that did not fit: with capacity 100 and amount 90, adding 25 stores
        // 100, absorbs 10 and returns 15.
        return m_waterDropMassNum;
    }
}
