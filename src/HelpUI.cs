/*
 * Runs the first-play tutorial as a sequence of HelpState steps stored in PlayerPrefs, so the
 * current step survives restarts. CheckHelp is the single entry point: it records the step, picks
 * the scene object to point at, hides or restores HUD buttons, then shows the step's info panel,
 * pointing hand and guide mask. Steps advance through taps on the info background (steps 1 and 9),
 * the target's own button (step 7), delayed calls and effect callbacks (steps 5 and 8), and a
 * server request (step 10). Init must run before GetInstance returns this object or the hand is
 * set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HelpUI : MonoBehaviour
{
    public enum HelpState
    {

        HelpStep1,
        HelpStep2, //转向,点击水坑,
        HelpStep3, //点击 太阳卷，
        HelpStep4, //加速太阳
        HelpStep5, //等待果子收集太阳，
        HelpStep6, //给苹果浇水
        HelpStep7, //点击领取苹果
        HelpStep8, //点击苹果小号领取金币，
        HelpStep9, //介绍种子树，
        HelpStep10,
        HelpOver
    }
    List<string> helpStrList = new List<string>();

    private static HelpUI instance;
    public GameObject hand;
    static HelpState stepNum;
    /// <summary>
    /// The getter reads PlayerPrefs on every access, so the static field only mirrors the stored
    /// value; the setter writes through immediately.
    /// </summary>
    public static HelpState StepNum
    {
        get
        {
            stepNum = (HelpState)PlayerPrefs.GetInt("helpStepNum", 0);
            return stepNum;
        }
        set
        {
            PlayerPrefs.SetInt("helpStepNum", (int)value);
            stepNum = value;
        }
    }
    [HideInInspector]
    public TextAsset treeGuideData1;

    public GameObject helpInfoGroup;

    public HelpInfoPanel[] helpInfoPanelArray;

    HelpInfoPanel lastOpenHelpInfoPanel;

    public Button helpInfoGroupBgBtn;
    public GameObject shieldBg;

    /// <summary>
    /// Returns null until Init has been called on an instance.
    /// </summary>
    public static HelpUI GetInstance()
    {
        return instance;
    }
    const string TITLE_TEXT_COLOR = "FD9927";
    const string TITLE_FUNT_SIZE = "40";
    const string INFO_FONT_SIZE = "31";
    public void Init()
    {
        instance = this;
        hand = GameMain.GetInstance().hand;
        helpInfoGroupBgBtn.onClick.AddListener(OnClickHelpInfoPanelBg);
    }
    /// <summary>
    /// Panel i gets entry i of help_info, so the array must hold at least as many entries as there
    /// are panels.
    /// </summary>
    public void SetHelpData(JSONObject jo)
    {
        for (int i = 0; i < helpInfoPanelArray.Length; i++)
        {
            helpInfoPanelArray[i].SetData(jo["help_info"][i]);
        }
    }
    void OnClickHelpInfoPanelBg()
    {
        Debug.Log("------------------  OnClickHelpInfoPanelBg ");
        // Only steps 1 and 9 advance on a background tap: step 1 goes to 2, which forwards to 3,
        // and step 9 goes to 10, which reports completion.
        if (StepNum == HelpState.HelpStep1 || StepNum == HelpState.HelpStep9)
        {
            StepNum = StepNum + 1;
            CheckHelp(StepNum);
           
        }

    }



    public void OpenShieldBg()
    {
        shieldBg.SetActive(true);
    }
    public void CloseShieldBg()
    {
        shieldBg.SetActive(false);
    }
    /// <summary>
    /// Stops the looping scale tween before hiding the hand, and also hides the guide mask.
    /// </summary>
    public void CloseHand()
    {
        LeanTween.cancel(hand);
        hand.SetActive(false);
        GameCtrl.GetInstance().guideMask.SetActive(false);
    }
    public void CloseHelpInfoGroup()
    {
        helpInfoGroup.SetActive(false);
    }
    public void CloseGuideMask()
    {
        GameCtrl.GetInstance().guideMask.SetActive(false);
    }
    public void CloseALL()
    {
        CloseHand();
        CloseHelpInfoGroup();
        CloseGuideMask();
    }
    private void OpenHelpInfoPanel(int id)
    {
        // Hides the panel opened last, so switching steps replaces the previous panel.
        if (lastOpenHelpInfoPanel != null)
        {
            lastOpenHelpInfoPanel.gameObject.SetActive(false);
        }

        helpInfoPanelArray[id].gameObject.SetActive(true);
        lastOpenHelpInfoPanel = helpInfoPanelArray[id];

    }


    public void CheckHelp(HelpState stap, GameObject m_target1 = null, GameObject m_target2 = null)
    {
        Debug.Log("------------------CheckHelp stap " + stap);
        GameObject target1 = m_target1;
        // The step is saved before anything is shown, so a restart resumes at this step.
        StepNum = stap;
        // Steps 2, 3, 4, 6 and 7 ignore any passed target and use a fixed scene object; other
        // steps keep m_target1.
        switch (StepNum)
        {
            case HelpState.HelpStep2:
                target1 = GameMain.GetInstance().waterDrop[0].gameObject;
                break;
            case HelpState.HelpStep3:
                target1 = GameMain.GetInstance().sunHeap[0].gameObject;
                break;
            case HelpState.HelpStep4:
                target1 = GameMain.GetInstance().accelerateSunBtn.gameObject;
                break;
            case HelpState.HelpStep6:
                target1 = GameMain.GetInstance().appleArray[4].gameObject;
                break;
            case HelpState.HelpStep7:
                target1 = GameCtrl.GetInstance().appleCollectUI.GetComponent<AppleCollectUI>().nomalRewardBtn.gameObject;
                break;
            default:
                break;
        }

        switch (StepNum)
        {
            // Steps 1 to 7 hide the counters and side buttons. From step 8 on, the cut-grass
            // button and counters come back, and the turntable returns only when isApprove is
            // false; the other three buttons are not re-shown here.
            default:
                {
                    GameMain.GetInstance().numInfo.SetActive(false);
                    GameMain.GetInstance().cutGrassBtn.gameObject.SetActive(false); 
                    GameMain.GetInstance().turntableBtn.gameObject.SetActive(false); 
                    GameMain.GetInstance().limitedRewardBtn.gameObject.SetActive(false); 
                    GameMain.GetInstance().highTaskBtn.gameObject.SetActive(false); 
                    GameMain.GetInstance().highRewardBtn.gameObject.SetActive(false); 
                }
                break;
            case HelpState.HelpStep8:
            case HelpState.HelpStep9:
            case HelpState.HelpStep10:
            case HelpState.HelpOver:
                {
                    
                    GameMain.GetInstance().cutGrassBtn.gameObject.SetActive(true);   
                    if (!GameMain.GetInstance().isApprove)
                    {
                        GameMain.GetInstance().turntableBtn.gameObject.SetActive(true);
                    }
                    GameMain.GetInstance().numInfo.SetActive(true);
                }
                break;
        }
        switch (StepNum)
        {
            case HelpState.HelpStep1:
                {
                   
                    helpInfoGroup.SetActive(true);
                    OpenHelpInfoPanel(0);
                    helpInfoGroupBgBtn.gameObject.SetActive(true);
                    GameMain.GetInstance().waterHole.numText.text = "";
                }
                break;
            case HelpState.HelpStep2:
                {
                   
                    // Step 2 shows nothing of its own and goes straight on to step 3, which looks
                    // up its own target.
                    StepNum = StepNum + 1;
                    CheckHelp(StepNum);
                }
                break;
            case HelpState.HelpStep3:
                {
                    
                    helpInfoGroup.SetActive(true);
                    OpenHelpInfoPanel(2);
                    helpInfoGroupBgBtn.gameObject.SetActive(false);
                    // Switches the water hole to the second sprite of its array before pointing at
                    // the sun heap.
                    GameMain.GetInstance().waterHole.GetComponent<Image>().sprite = GameMain.GetInstance().waterHole.WaterHoleSArray[1];
                    hand.SetActive(true);
                    // The hand is placed at a local offset of half the width right and half the
                    // height down from the target's pivot, converted to world space, then pulses
                    // to 1.2 times its scale every 1.7 seconds without end.
                    float t1W = target1.GetComponent<RectTransform>().sizeDelta.x;
                    float t1H = target1.GetComponent<RectTransform>().sizeDelta.y;
                    Vector3 v1 = target1.transform.TransformPoint(Vector3.right * t1W * .5f + Vector3.down * t1H * .5f);
                    hand.transform.position = v1;
                    LeanTween.scale(hand, Vector3.one * 1.2f, 1.7f).setRepeat(-1);
                    GameCtrl.GetInstance().guideMask.SetActive(true);
                    // The guide mask gets the step number and the target image to highlight.
                    GameCtrl.GetInstance().guideMask.GetComponent<Guide>().ShowHelp(3, target1.GetComponent<Image>());

                }
                break;
            case HelpState.HelpStep4:
                {
                    
                    helpInfoGroup.SetActive(true);
                    OpenHelpInfoPanel(3);
                    helpInfoGroupBgBtn.gameObject.SetActive(false);
                    hand.SetActive(true);
                    float t1W = target1.GetComponent<RectTransform>().sizeDelta.x;
                    float t1H = target1.GetComponent<RectTransform>().sizeDelta.y;
                    // The offset is half the width to the left, and the hand is mirrored with x
                    // scale -1; the tween scales from the mirrored scale, so the flip is kept.
                    Vector3 v1 = target1.transform.TransformPoint(Vector3.right * t1W * -.5f + Vector3.down * t1H * .5f);
                    hand.transform.position = v1;
                    hand.transform.localScale = new Vector3(-1, 1, 1);
                    LeanTween.scale(hand, hand.transform.localScale * 1.2f, 1.7f).setRepeat(-1);
                    GameCtrl.GetInstance().guideMask.SetActive(true);
                    GameCtrl.GetInstance().guideMask.GetComponent<Guide>().ShowHelp(4, target1.GetComponent<Image>());
                }
                break;
            case HelpState.HelpStep5:
                {
                    // The shield blocks input while every apple is stepped through GrowChangeState
                    // four times, at 0, 1, 2 and 3 seconds; at 4.5 seconds the shield closes and
                    // step 6 starts.
                    OpenShieldBg();
                    var s = 1f;
                    var num = 4;
                    for (int i = 0; i < GameMain.GetInstance().appleArray.Length; i++)
                    {
                        // ii copies i so each delayed lambda keeps its own apple index rather than
                        // the loop variable's final value.
                        int ii = i;
                        for (int j = 0; j < num; j++)
                        {
                            LeanTween.delayedCall(s * j, () => { GameMain.GetInstance().appleArray[ii].GrowChangeState(); });
                        }
                    }
                    LeanTween.delayedCall(s * num + 0.5f, () => {
                        GetInstance().CloseShieldBg();
                        GetInstance().CheckHelp(HelpState.HelpStep6);
                    });
                }
                break;
            case HelpState.HelpStep6:
                {
                    helpInfoGroup.SetActive(true);
                    OpenHelpInfoPanel(4);
                    helpInfoGroupBgBtn.gameObject.SetActive(false);
                    hand.SetActive(true);
                    float t1W = target1.GetComponent<RectTransform>().sizeDelta.x;
                    float t1H = target1.GetComponent<RectTransform>().sizeDelta.y;
                    Vector3 v1 = target1.transform.TransformPoint(Vector3.right * t1W * .5f + Vector3.down * t1H * .5f);
                    hand.transform.position = v1;
                    // Reset because step 4 left the hand mirrored.
                    hand.transform.localScale = Vector3.one;
                    LeanTween.scale(hand, hand.transform.localScale * 1.2f, 1.7f).setRepeat(-1);
                    GameCtrl.GetInstance().guideMask.SetActive(true);
                    GameCtrl.GetInstance().guideMask.GetComponent<Guide>().ShowHelp(6, target1.GetComponent<Image>());
                }
                break;
            case HelpState.HelpStep7:
                {
                    helpInfoGroup.SetActive(true);
                    OpenHelpInfoPanel(5);
                    OpenShieldBg();
                    GameCtrl.GetInstance().appleCollectUI.SetActive(true);
                    // Claiming the reward closes the collect view and moves to step 8.
                    GameCtrl.GetInstance().appleCollectUI.GetComponent<AppleCollectUI>().nomalRewardBtn.onClick.AddListener(() =>
                    {
                        GameCtrl.GetInstance().CloseAppleCollectUI();
                        CheckHelp(HelpState.HelpStep8);
                    });
                    helpInfoGroupBgBtn.gameObject.SetActive(false);
                    // Sizes are read now; the hand and mask appear after a one-second delay, with
                    // the hand lower, at 0.8 of the height.
                    float t1W = target1.GetComponent<RectTransform>().sizeDelta.x;
                    float t1H = target1.GetComponent<RectTransform>().sizeDelta.y;
                    LeanTween.delayedCall(1, () => {
                        CloseShieldBg();
                        hand.SetActive(true);
                        Vector3 v1 = target1.transform.TransformPoint(Vector3.right * t1W * .5f + Vector3.down * t1H * .8f);
                        hand.transform.position = v1;
                        hand.transform.localScale = Vector3.one;
                        LeanTween.scale(hand, hand.transform.localScale * 1.2f, 1.7f).setRepeat(-1);
                        GameCtrl.GetInstance().guideMask.GetComponent<Guide>().ShowHelp(7, target1.GetComponent<Image>());
                        GameCtrl.GetInstance().guideMask.SetActive(true);
                    });

                }
                break;
            case HelpState.HelpStep8:
                {
                    GameCtrl.GetInstance().appleCollectUI.SetActive(false);
                    OpenShieldBg();
                    // The tutorial reward is a fixed 100 gold; lastNumL, total minus used gold, is
                    // the balance the coin text counts up from.
                    float price = 100;
                    Apple tempApple = GameMain.GetInstance().appleArray[4];
                    tempApple.gameObject.SetActive(false);
                    long lastNumL = GameMain.GetInstance().GetGameData().root.total_gold - GameMain.GetInstance().GetGameData().root.used_gold;
                    // Chained callbacks: the flying coin lands, the counter animates and the text
                    // effect plays, and only after that does step 9 start.
                    EffectsManager.GetInstance().PlayFlyAppleOrCoin(tempApple.transform.position, true, () => {
                        GameMain.GetInstance().NumTextJumpAnimation(GameMain.GetInstance().CoinText, lastNumL, (decimal)price, null);
                        EffectsManager.GetInstance().PlayAddCoinTextEffect(tempApple.transform, price, () => {
                            CloseShieldBg();
                            CheckHelp(HelpState.HelpStep9);
                        });
                    });
                    
                }
                break;
            case HelpState.HelpStep9:
                {
                    helpInfoGroup.SetActive(true);
                    OpenHelpInfoPanel(6);
                    helpInfoGroupBgBtn.gameObject.SetActive(true);

                }
                break;
            case HelpState.HelpStep10:
                {
                    Debug.Log("------------------------HelpOver ");
                    // On success the tutorial finishes and the UI refreshes from the reply; on
                    // failure it returns to step 9, where a background tap sends the request
                    // again.
                    MySentManager.GetInstance().PostRequest("game/tutorial/finish", new JSONObject(), (jo) => {
                        Debug.Log("------------------------HelpOver TUTORIAL_FINISH jo "+jo);
                        CheckHelp(HelpState.HelpOver);
                        Debug.Log("---------------------TUTORIAL_FINISH---jo" + jo);
                        GameMain.GetInstance().RefreshAllUI(jo);
                    }, (err) => {
                        Debug.LogError("-------------------TUTORIAL_FINISH err " + err);
                        CheckHelp(HelpState.HelpStep9);
                    });
                }
                break;
            case HelpState.HelpOver:
                {
                    CloseALL();
                }
                break;
        }


    }

}
