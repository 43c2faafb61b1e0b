/*
 * Manages the game's UI windows and keeps a static, string-keyed store of callbacks. Init must run
 * after GameMain's main canvas exists. It looks up each window under that canvas by name, caches
 * it, and registers the pop-up overlays in a list that HasOpenSomeUI scans. Most public methods
 * are Open/Close pairs that switch a window on or off, some first passing data to the window's own
 * component or showing or hiding a flow ad. The home, task and my-info pages sit side by side in
 * one group that LeanTween slides sideways, and currentMenuStatus and isMenuMove keep tab switches
 * from overlapping. Handlers and eventDictionary let other code store success and failure
 * callbacks under a key and fire them later.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Awake and Init both write the static instance, so GetInstance returns whichever GameCtrl last
/// woke or ran Init.
/// </summary>
public class GameCtrl : MonoBehaviour
{
    #region 私有变量

    /// <summary>
    /// Stored as an int in currentMenuStatus; HOME is 0, so a new controller starts on the home
    /// page, and each value's ordinal is the number of page widths MenuMove shifts the group left.
    /// </summary>
    private enum MenuStatus
    {
        HOME,
        TASK,
        MYINFO,
    }

    /// <summary>
    /// Parent of the three pages; MenuMove tweens this group's local x rather than the pages
    /// themselves.
    /// </summary>
    private GameObject mainUIGroup;

    private GameObject gameMenuUI;

    private GameObject myInfoUI;

    private GameObject taskUI;

    private GameObject cashRecordUI;

    private GameObject goldRecordUI;

    /// <summary>
    /// Although public, this and the other window fields that Init looks up are reassigned there
    /// from the canvas by name, so values set before Init are replaced.
    /// </summary>
    public GameObject loadingUI;

    public GameObject taskSpecialUI;

    public GameObject taskSpecialInCompleteUI;

    public GameObject settingUI;

    public GameObject userAgreementUI;

    public GameObject privacyPolicyUI;

    public GameObject accountCancellationUI;

    public GameObject protectionGuidelinesUI;

    public GameObject wXLoadingUI;

    public GameObject luckyTurntableUI;

    public GameObject turntableCompleteUI;

    public GameObject turntableRecordUI;

    public GameObject turntableHelpUI;

    public GameObject turntableResetUI;

    public GameObject inviteUI;

    public GameObject inviteRecordUI;

    public GameObject inviteHelpUI;

    public GameObject shareUI;

    public GameObject flyBoxUI;

    public GameObject caskUI;

    public GameObject accelerateSunUI;

    public GameObject fruitMarketUI;

    /// <summary>
    /// 多余的UI窗口
    /// </summary>
    private List<GameObject> someUIList = new List<GameObject>();

    public GameObject collectUI;

    public GameObject appleCollectUI;

    public GameObject weedingUI;

    public GameObject howToPlayUI;

    public GameObject receiveUI;

    public GameObject receiveCompleteUI;

    public GameObject toastUIPrf;

    /// <summary>
    /// Found in Init like the overlays but not added to someUIList, so HasOpenSomeUI ignores it;
    /// the same holds for guideMask and the three menu pages.
    /// </summary>
    public HelpUI helpUI;

    public GameObject guideMask;

    private GameObject homeBtn;

    private GameObject taskBtn;

    private GameObject myInfoBtn;

    /// <summary>
    /// H sprites mark the selected tab and L sprites an unselected one; each page's Open and Close
    /// swap them and call SetNativeSize, so the button resizes to the new sprite.
    /// </summary>
    public Sprite homeBtnImgH;

    public Sprite taskBtnImgH;

    public Sprite myInfoBtnImgH;


    public Sprite homeBtnImgL;

    public Sprite taskBtnImgL;

    public Sprite myInfoBtnImgL;

    /// <summary>
    /// Reward icons that GetRewardSprite returns for the matching file names.
    /// </summary>
    public Sprite spIconCoin;

    public Sprite spIconDrip;

    public Sprite spIconSunlight;

    public Sprite spIconTelephoneCharge5;

    public Sprite spIconTelephoneCharge100;

    /// <summary>
    /// 当前菜单栏的状态
    /// </summary>
    private int currentMenuStatus;

    /// <summary>
    /// Width of one page; Init replaces this default with GameMenu's RectTransform width, and
    /// MenuMove offsets the group by multiples of it.
    /// </summary>
    private float screenWidth = 1080f;

    /// <summary>
    /// Duration in seconds of each page slide.
    /// </summary>
    private float moveTime = 0.3f;

    /// <summary>
    /// 是否正在移动菜单
    /// </summary>
    private bool isMenuMove;

    private static GameCtrl instance = null;

    /// <summary>
    /// 弹出的警告窗
    /// </summary>
    private GameObject lastToastUI;
    #endregion

    #region 公有方法

    /// <summary>
    /// Plain wrappers over the cached page fields; Init fills TaskUI and MyInfoUI through these
    /// setters.
    /// </summary>
    public GameObject GameMenuUI
    {
        set
        {
            gameMenuUI = value;
        }
        get
        {
            return gameMenuUI;
        }
    }

    public GameObject MyInfoUI
    {
        set
        {
            myInfoUI = value;
        }
        get
        {
            return myInfoUI;
        }
    }

    public GameObject TaskUI
    {
        set
        {
            taskUI = value;
        }
        get
        {
            return taskUI;
        }
    }

    /// <summary>
    /// Returns null until some GameCtrl has run Awake or Init.
    /// </summary>
    public static GameCtrl GetInstance()
    {
        return instance;
    }

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Every Find path must exist under the main canvas: Transform.Find returns null for a missing
    /// name, and reading .gameObject then throws and stops the rest of Init. Calling Init twice
    /// appends each overlay to someUIList a second time, which leaves HasOpenSomeUI's answer
    /// unchanged.
    /// </summary>
    public void Init()
    {

        instance = this;

        // MainUIGroup holds GameMenu, TaskUI and WithdrawUI; WithdrawUI is the page this class
        // calls MyInfoUI.
        mainUIGroup = GameMain.GetInstance().mainCanvas.transform.Find("MainUIGroup").gameObject;
        gameMenuUI = mainUIGroup.transform.Find("GameMenu").gameObject;
        this.TaskUI = mainUIGroup.transform.Find("TaskUI").gameObject;
        this.MyInfoUI = mainUIGroup.transform.Find("WithdrawUI").gameObject;
        cashRecordUI = GameMain.GetInstance().mainCanvas.transform.Find("CashRecordUI").gameObject;
        // Each window added to someUIList counts towards HasOpenSomeUI.
        someUIList.Add(cashRecordUI);
        goldRecordUI = GameMain.GetInstance().mainCanvas.transform.Find("GoldRecordUI").gameObject;
        someUIList.Add(goldRecordUI);

        taskSpecialUI = GameMain.GetInstance().mainCanvas.transform.Find("TaskSpecialUI").gameObject;
        someUIList.Add(taskSpecialUI);

        taskSpecialInCompleteUI = GameMain.GetInstance().mainCanvas.transform.Find("TaskSpecialInCompleteUI").gameObject;
        someUIList.Add(taskSpecialInCompleteUI);

        loadingUI = GameMain.GetInstance().mainCanvas.transform.Find("LoadingUI").gameObject;
        someUIList.Add(loadingUI);
        settingUI = GameMain.GetInstance().mainCanvas.transform.Find("SettingUI").gameObject;
        someUIList.Add(settingUI);
        userAgreementUI = GameMain.GetInstance().mainCanvas.transform.Find("UserAgreementUI").gameObject;
        someUIList.Add(userAgreementUI);

        privacyPolicyUI = GameMain.GetInstance().mainCanvas.transform.Find("PrivacyPolicyUI").gameObject;
        someUIList.Add(privacyPolicyUI);

        accountCancellationUI = GameMain.GetInstance().mainCanvas.transform.Find("AccountCancellationUI").gameObject;
        someUIList.Add(accountCancellationUI);

        protectionGuidelinesUI = GameMain.GetInstance().mainCanvas.transform.Find("ProtectionGuidelinesUI").gameObject;
        someUIList.Add(protectionGuidelinesUI);

        wXLoadingUI = GameMain.GetInstance().mainCanvas.transform.Find("WXLoadingUI").gameObject;
        someUIList.Add(wXLoadingUI);

        luckyTurntableUI = GameMain.GetInstance().mainCanvas.transform.Find("LuckyTurntableUI").gameObject;
        someUIList.Add(luckyTurntableUI);
        turntableCompleteUI = GameMain.GetInstance().mainCanvas.transform.Find("TurntableCompleteUI").gameObject;
        someUIList.Add(turntableCompleteUI);
        turntableRecordUI = GameMain.GetInstance().mainCanvas.transform.Find("TurntableRecordUI").gameObject;
        someUIList.Add(turntableRecordUI);

        turntableHelpUI = GameMain.GetInstance().mainCanvas.transform.Find("TurntableHelpUI").gameObject;
        someUIList.Add(turntableHelpUI);

        turntableResetUI = GameMain.GetInstance().mainCanvas.transform.Find("TurntableResetUI").gameObject;
        someUIList.Add(turntableResetUI);

        inviteUI = GameMain.GetInstance().mainCanvas.transform.Find("InviteUI").gameObject;
        someUIList.Add(inviteUI);

        inviteRecordUI = GameMain.GetInstance().mainCanvas.transform.Find("InviteRecordUI").gameObject;
        someUIList.Add(inviteRecordUI);

        inviteHelpUI = GameMain.GetInstance().mainCanvas.transform.Find("InviteHelpUI").gameObject;
        someUIList.Add(inviteHelpUI);

        shareUI = GameMain.GetInstance().mainCanvas.transform.Find("ShareUI").gameObject;
        someUIList.Add(shareUI);

        flyBoxUI = GameMain.GetInstance().mainCanvas.transform.Find("FlyBoxUI").gameObject;
        someUIList.Add(flyBoxUI);

        caskUI = GameMain.GetInstance().mainCanvas.transform.Find("CaskUI").gameObject;
        someUIList.Add(caskUI);

        accelerateSunUI = GameMain.GetInstance().mainCanvas.transform.Find("AccelerateSunUI").gameObject;
        someUIList.Add(accelerateSunUI);

        fruitMarketUI = GameMain.GetInstance().mainCanvas.transform.Find("FruitMarketUI").gameObject;
        someUIList.Add(fruitMarketUI);

        collectUI = GameMain.GetInstance().mainCanvas.transform.Find("CollectUI").gameObject;
        someUIList.Add(collectUI);

        appleCollectUI = GameMain.GetInstance().mainCanvas.transform.Find("AppleCollectUI").gameObject;
        someUIList.Add(appleCollectUI);

        weedingUI = GameMain.GetInstance().mainCanvas.transform.Find("WeedingUI").gameObject;
        someUIList.Add(weedingUI);

        howToPlayUI = GameMain.GetInstance().mainCanvas.transform.Find("HowToPlayUI").gameObject;
        someUIList.Add(howToPlayUI);

        receiveUI = GameMain.GetInstance().mainCanvas.transform.Find("ReceiveUI").gameObject;
        someUIList.Add(receiveUI);
        receiveCompleteUI = GameMain.GetInstance().mainCanvas.transform.Find("ReceiveCompleteUI").gameObject;
        someUIList.Add(receiveCompleteUI);

        // HelpUI is kept as its component, not its GameObject.
        helpUI = GameMain.GetInstance().mainCanvas.transform.Find("HelpUI").GetComponent<HelpUI>();

        guideMask = GameMain.GetInstance().mainCanvas.transform.Find("GuideMask").gameObject;
        // A path with a slash searches nested children; the tab buttons live under lowBar.
        homeBtn = GameMain.GetInstance().mainCanvas.transform.Find("lowBar/homeButton").gameObject;
        taskBtn = GameMain.GetInstance().mainCanvas.transform.Find("lowBar/taskButton").gameObject;
        myInfoBtn = GameMain.GetInstance().mainCanvas.transform.Find("lowBar/myButton").gameObject;

        // Measured after the pages are found, so slides use the real layout width. For example, a
        // 1080-wide menu puts the task page at -1080 and my info at -2160.
        screenWidth = gameMenuUI.GetComponent<RectTransform>().sizeDelta.x;

    }

    /// <summary>
    /// Returns true at the first registered overlay whose activeSelf is set, and false when none is
    /// set or the list is empty, as before Init. activeSelf reads the object's own flag, so a
    /// window switched on under an inactive parent still counts.
    /// </summary>
    public bool HasOpenSomeUI()
    {
        foreach (var _ui in someUIList)
        {
            if (_ui.activeSelf)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Matches the file name exactly and case-sensitively. Any other name, including null, reaches
    /// default and throws, so callers may pass only the five listed names.
    /// </summary>
    public Sprite GetRewardSprite(string iconName)
    {
        switch (iconName)
        {
            case "gold.png":
                return spIconCoin;
            case "water.png":
                return spIconDrip;
            case "sun.png":
                return spIconSunlight;
            case "telephone_charge5.png":
                return spIconTelephoneCharge5;
            case "telephone_charge100.png":
                return spIconTelephoneCharge100;
            default:
                throw new System.Exception("Unsupported reward icon.");
        }
    }


    /// <summary>
    /// Waits a delay drawn from Random.Range(0.1f, 1.5f), then reads show_instl and asks
    /// MySentManager for an interstitial at pos only when it is true. The field is read when the
    /// delay ends, so changes made to data before then are seen. A missing field only logs, and a
    /// false one does nothing.
    /// </summary>
    public static void CheckShowInsterAD(JSONObject data, string pos, float dTime = 0f)
    {
        dTime = UnityEngine.Random.Range(0.1f, 1.5f);
        LeanTween.delayedCall(dTime, () =>
        {
            if (data.HasField("show_instl"))
            {
                if (data["show_instl"].b)
                {
                    MySentManager.GetInstance().ShowInsterAd(pos);
                }
            }
            else
            {
                Debug.Log("----------------CheckShowInsterAD--no show_instl ");
            }
        });
    }

    /// <summary>
    /// Shows nothing now. When show_instl is true, it adds an event-bus handler that shows the
    /// interstitial for pos whenever PLAY_INSTER_AD is raised. A false flag adds nothing, and a
    /// missing one only logs.
    /// </summary>
    public static void CheckAddListenerInsterAD(JSONObject data, string pos)
    {
        if (data.HasField("show_instl"))
        {
            if (data["show_instl"].b)
            {
                EventBus.GetInstance().AddListener(EventDef.PLAY_INSTER_AD, res =>
                {
                    MySentManager.GetInstance().ShowInsterAd(pos);

                });
            }
        }
        else
        {
            Debug.Log("---------------CheckAddListenerInsterAD---no show_instl ");
        }
    }

    /// <summary>
    /// Gives the world position that rewards fly to. The only case sets the same value as the
    /// default, so every icon name currently yields the coinImage position under GameMain's
    /// numInfo.
    /// </summary>
    public Vector3 GetRewardTargetP(string iconName)
    {
        var targetP = GameMain.GetInstance().numInfo.transform.Find("coinImage").position;
        switch (iconName)
        {
            case "gold.png":
                targetP = GameMain.GetInstance().numInfo.transform.Find("coinImage").position;
                break;
        }

        return targetP;
    }

    public void OpenLuckyTurntableUI()
    {
        luckyTurntableUI.gameObject.SetActive(true);

    }
    public void CloseLuckyTurntableUI()
    {

        luckyTurntableUI.gameObject.SetActive(false);
    }

    /// <summary>
    /// Init runs before activation, so the window is filled before it appears; the flow ad shown
    /// here is hidden again by CloseTurntableCompleteUI.
    /// </summary>
    public void OpenTurntableCompleteUI(JSONObject rewardInfo, JSONObject plateItem)
    {
        turntableCompleteUI.GetComponent<TurntableCompleteUI>().Init(rewardInfo, plateItem);
        turntableCompleteUI.gameObject.SetActive(true);

        MySentManager.GetInstance().ShowFlowAd("");
    }

    public void CloseTurntableCompleteUI()
    {

        turntableCompleteUI.gameObject.SetActive(false);
        MySentManager.GetInstance().HideFlowAd("");//隐藏
    }


    public void OpenTurntableRecordUI()
    {
        turntableRecordUI.gameObject.SetActive(true);
    }

    public void CloseTurntableRecordUI()
    {
        turntableRecordUI.gameObject.SetActive(false);

    }

    public void OpenTurntableHelpUI()
    {
        turntableHelpUI.gameObject.SetActive(true);
    }

    public void CloseTurntableHelp()
    {
        turntableHelpUI.gameObject.SetActive(false);
    }


    /// <summary>
    /// canReset is handed to TurntableResetUI's Init before the window shows.
    /// </summary>
    public void OpenTurntableResetUI(bool canReset)
    {
        turntableResetUI.GetComponent<TurntableResetUI>().Init(canReset);
        turntableResetUI.gameObject.SetActive(true);
    }

    public void CloseTurntableResetUI()
    {
        turntableResetUI.gameObject.SetActive(false);

    }

    public void OpenInviteUI()
    {
        inviteUI.SetActive(true);
    }

    public void CloseInviteUI()
    {
        inviteUI.SetActive(false);
    }

    public void OpenInviteRecordUI()
    {

        inviteRecordUI.SetActive(true);
    }

    public void CloseInviteRecordUI()
    {
        inviteRecordUI.SetActive(false);
    }

    public void OpenInviteHelpUI(string avatarUrl, string inviteUrl)
    {
        inviteHelpUI.GetComponent<InviteHelpUI>().Init(avatarUrl, inviteUrl);
        inviteHelpUI.SetActive(true);
    }

    public void CloseInviteHelpUI()
    {
        inviteHelpUI.SetActive(false);
    }

    public void OpenShareUI(string avatarUrl, string inviteUrl)
    {
        shareUI.GetComponent<ShareUI>().Init(avatarUrl, inviteUrl);
        shareUI.SetActive(true);
    }

    public void CloseShareUI()
    {
        shareUI.SetActive(false);
    }

    public void OpenFlyBoxUI()
    {
        flyBoxUI.SetActive(true);
    }

    public void CloseFlyBoxUI()
    {
        flyBoxUI.SetActive(false);
    }

    public void OpenSettingUI()
    {
        settingUI.gameObject.SetActive(true);

    }
    public void CloseSettingUI()
    {
        settingUI.gameObject.SetActive(false);

    }

    public void OpenUserAgreementUI()
    {
        userAgreementUI.gameObject.SetActive(true);
    }

    public void CloseUserAgreementUI()
    {
        userAgreementUI.gameObject.SetActive(false);

    }

    public void OpenPrivacyPolicyUI()
    {
        privacyPolicyUI.gameObject.SetActive(true);
    }
    public void ClosePrivacyPolicyUI()
    {
        privacyPolicyUI.gameObject.SetActive(false);

    }

    public void OpenAccountCancellationUI()
    {
        accountCancellationUI.gameObject.SetActive(true);

    }


    public void CloseAccountCancellationUI()
    {
        accountCancellationUI.gameObject.SetActive(false);

    }

    public void OpenProtectionGuidelinesUI()
    {
        // Records in PlayerPrefs that the guidelines were shown; the key is set on opening, even
        // if the window is closed at once, and persists across sessions.
        PlayerPrefs.SetInt("showdProtocol", 1);
        protectionGuidelinesUI.gameObject.SetActive(true);
    }

    public void CloseProtectionGuidelinesUI()
    {
        protectionGuidelinesUI.gameObject.SetActive(false);
    }

    public void OpenWXLoadingUI()
    {
        wXLoadingUI.SetActive(true);
    }

    public void CloseWXLoadingUI()
    {
        wXLoadingUI.SetActive(false);
    }

    /// <summary>
    /// Returns without showing anything while GameMain's isApprove is set.
    /// </summary>
    public void OpenTaskSpecialUI(JSONObject taskInfo)
    {
        if (GameMain.GetInstance().isApprove)
        {
            return;
        }

        taskSpecialUI.GetComponent<TaskSpecialUI>().Init(taskInfo);
        taskSpecialUI.SetActive(true);
    }

    public void CloseTaskSpecialUI()
    {
        taskSpecialUI.SetActive(false);
    }

    /// <summary>
    /// coinNum and cCallback go straight to TaskSpecialInCompleteUI's Init; this class never calls
    /// the callback itself.
    /// </summary>
    public void OpenTaskSpecialInCompleteUI(int coinNum, Action cCallback)
    {
        UnityEngine.Debug.Log("------------------OpenTaskSpecialInCompleteUI");
        taskSpecialInCompleteUI.GetComponent<TaskSpecialInCompleteUI>().Init(coinNum, cCallback);
        taskSpecialInCompleteUI.SetActive(true);
    }

    public void CloseTaskSpecialInCompleteUI()
    {
        taskSpecialInCompleteUI.SetActive(false);
    }

    public void OpenLoadingUI()
    {
        loadingUI.SetActive(true);
    }

    public void CloseLoadingUI()
    {
        loadingUI.SetActive(false);
    }

    /// <summary>
    /// Takes the first Slider found depth-first under the loading window. GetComponentInChildren
    /// skips inactive objects, so call this while the window is open; otherwise sd is null and the
    /// assignment throws.
    /// </summary>
    public void SetLoadingProgress(float p)
    {
        var sd = loadingUI.transform.GetComponentInChildren<Slider>();
        sd.value = p;
    }

    /// <summary>
    /// Closes whichever page currentMenuStatus names and resets its tab sprite, leaving
    /// currentMenuStatus itself unchanged.
    /// </summary>
    private void CloseCurrentMenu()
    {
        switch (currentMenuStatus)
        {
            case (int)MenuStatus.HOME:
                CloseHomeUI();
                break;

            case (int)MenuStatus.TASK:
                CloseTaskUI();
                break;

            case (int)MenuStatus.MYINFO:
                CloseMyInfoUI();
                break;
        }
    }

    /// <summary>
    /// isMenuMove is set before a slide starts and cleared only when the tween completes, so page
    /// Open calls in between return early.
    /// </summary>
    private void StartShowMenuMove()
    {
        isMenuMove = true;
    }

    private void StopShowMenuMove()
    {
        isMenuMove = false;
    }

    /// <summary>
    /// All three pages are switched on first, so both the outgoing and the incoming page are
    /// visible during the slide. After 0.05 s the target is chosen from currentMenuStatus as it is
    /// at that moment, and the group eases there over moveTime. On completion the other two pages
    /// are closed, which also resets their tab sprites, and the move flag is cleared.
    /// </summary>
    private void MenuMove()
    {
        gameMenuUI.gameObject.SetActive(true);
        this.TaskUI.gameObject.SetActive(true);
        this.MyInfoUI.gameObject.SetActive(true);
        LeanTween.delayedCall(0.05f, () =>
        {
            switch (currentMenuStatus)
            {
                case (int)MenuStatus.HOME:
                    LeanTween.moveLocalX(mainUIGroup, 0f, moveTime).setOnComplete(() =>
                    {
                        CloseTaskUI();
                        CloseMyInfoUI();
                        StopShowMenuMove();
                    }).setEaseInOutSine();

                    break;

                case (int)MenuStatus.TASK:
                    LeanTween.moveLocalX(mainUIGroup, -screenWidth, moveTime).setOnComplete(() =>
                    {
                        CloseHomeUI();
                        CloseMyInfoUI();
                        StopShowMenuMove();
                    }).setEaseInOutSine();

                    break;

                case (int)MenuStatus.MYINFO:
                    LeanTween.moveLocalX(mainUIGroup, -screenWidth * 2, moveTime).setOnComplete(() =>
                    {
                        CloseHomeUI();
                        CloseTaskUI();
                        StopShowMenuMove();
                    }).setEaseInOutSine();

                    break;
            }
        });

    }

    /// <summary>
    /// Ignored when the task page is already current or a slide is running. The previous page is
    /// not closed here; MenuMove's completion closes it.
    /// </summary>
    public void OpenTaskUI()
    {
        if (currentMenuStatus == (int)MenuStatus.TASK)
        {
            return;
        }

        if (isMenuMove)
        {
            return;
        }

        StartShowMenuMove();
        this.TaskUI.SetActive(true);
        currentMenuStatus = (int)MenuStatus.TASK;

        taskBtn.GetComponent<Image>().sprite = taskBtnImgH;
        taskBtn.GetComponent<Image>().SetNativeSize();

        MenuMove();
    }

    public void CloseTaskUI()
    {
        this.TaskUI.SetActive(false);

        taskBtn.GetComponent<Image>().sprite = taskBtnImgL;
        taskBtn.GetComponent<Image>().SetNativeSize();
    }

    /// <summary>
    /// Same guards as OpenTaskUI; GameMain then reloads tree data before the group slides back to
    /// offset 0.
    /// </summary>
    public void OpenHomeUI()
    {

        if (currentMenuStatus == (int)MenuStatus.HOME)
        {
            return;
        }

        if (isMenuMove)
        {
            return;
        }

        GameMain.GetInstance().LoadTreeData();


        StartShowMenuMove();

        gameMenuUI.SetActive(true);
        currentMenuStatus = (int)MenuStatus.HOME;

        homeBtn.GetComponent<Image>().sprite = homeBtnImgH;
        homeBtn.GetComponent<Image>().SetNativeSize();

        MenuMove();

    }

    /// <summary>
    /// Close methods only hide the page and reset its tab; they neither change currentMenuStatus
    /// nor move the group.
    /// </summary>
    public void CloseHomeUI()
    {
        gameMenuUI.SetActive(false);

        homeBtn.GetComponent<Image>().sprite = homeBtnImgL;
        homeBtn.GetComponent<Image>().SetNativeSize();
    }

    /// <summary>
    /// Also blocked while isApprove is set; the page shown is WithdrawUI.
    /// </summary>
    public void OpenMyInfoUI()
    {
        if (currentMenuStatus == (int)MenuStatus.MYINFO)
        {
            return;
        }

        if (isMenuMove)
        {
            return;
        }

        if (GameMain.GetInstance().isApprove)
        {
            return;
        }

        StartShowMenuMove();
        this.MyInfoUI.SetActive(true);
        currentMenuStatus = (int)MenuStatus.MYINFO;

        myInfoBtn.GetComponent<Image>().sprite = myInfoBtnImgH;
        myInfoBtn.GetComponent<Image>().SetNativeSize();

        MenuMove();
    }

    public void CloseMyInfoUI()
    {
        this.MyInfoUI.SetActive(false);

        myInfoBtn.GetComponent<Image>().sprite = myInfoBtnImgL;
        myInfoBtn.GetComponent<Image>().SetNativeSize();
    }

    public void OpenCashRecordUI()
    {
        cashRecordUI.gameObject.SetActive(true);
    }

    public void CloseCashRecordUI()
    {
        cashRecordUI.SetActive(false);
    }

    public void OpenGoldRecordUI()
    {

        goldRecordUI.gameObject.SetActive(true);
    }

    public void CloseGoldRecordUI()
    {
        goldRecordUI.SetActive(false);
    }

    public void OpenCaskUI()
    {
        caskUI.SetActive(true);

    }

    public void CloseCaskUI()
    {
        caskUI.SetActive(false);
    }

    /// <summary>
    /// Activation waits for RefreshData's callback, so the window appears only when that callback
    /// runs and stays hidden if it never does.
    /// </summary>
    public void OpenAccelerateSunUI()
    {
        GetInstance().accelerateSunUI.GetComponent<AccelerateSunUI>().RefreshData(() =>
        {
            accelerateSunUI.SetActive(true);
        }
        );
    }

    public void CloseAccelerateSunUI()
    {
        UnityEngine.Debug.Log("-----------------CloseAccelerateSunUI");
        accelerateSunUI.SetActive(false);
    }

    /// <summary>
    /// Posts an empty JSON body to game/market/info. On success, the response's data field is
    /// turned back into text and parsed by JsonUtility into FruitMarketUIParams, then passed to
    /// Init before the window is switched on. The error handler is empty, so a failed request
    /// leaves the window closed with no message.
    /// </summary>
    public void OpenFruitMarketUI()
    {
        JSONObject p = new JSONObject();
        MySentManager.GetInstance().PostRequest("game/market/info", p, jo =>
        {
            jo = jo["data"];

            fruitMarketUI.GetComponent<FruitMarketUI>().Init(JsonUtility.FromJson<FruitMarketUI.FruitMarketUIParams>(jo.ToString()));
            fruitMarketUI.SetActive(true);
        }, error =>
        {

        });

    }

    public void CloseFruitMarketUI()
    {
        fruitMarketUI.SetActive(false);
    }


    /// <summary>
    /// Logs the collect count, fills the window, then shows a flow ad that CloseCollectUI hides.
    /// </summary>
    public void OpenCollectUI(CollectUI.UIParams _p)
    {
        UnityEngine.Debug.Log("--------------OpenCollectUI collectNum " + _p.collectNum);

        collectUI.GetComponent<CollectUI>().Init(_p);
        collectUI.SetActive(true);
        MySentManager.GetInstance().ShowFlowAd("");
    }

    public void CloseCollectUI()
    {
        collectUI.SetActive(false);
        MySentManager.GetInstance().HideFlowAd("");//隐藏
    }

    public void OpenAppleCollectUI(AppleCollectUI.UIParams _p)
    {
        UnityEngine.Debug.Log("--------------OpenAppleCollectUI collectNum ");

        appleCollectUI.GetComponent<AppleCollectUI>().Init(_p);
        appleCollectUI.SetActive(true);
        MySentManager.GetInstance().ShowFlowAd("");
    }

    public void CloseAppleCollectUI()
    {
        appleCollectUI.SetActive(false);
        MySentManager.GetInstance().HideFlowAd("");//隐藏
    }

    /// <summary>
    /// ReceiveUI and ReceiveUI_New share one GameObject. This enables the older component and
    /// disables the newer one before Init, so only one of them drives the window, and it always
    /// shows a flow ad.
    /// </summary>
    public void OpenReceiveUI(JSONObject jo, string uiType)
    {
        receiveUI.GetComponent<ReceiveUI>().enabled = true;
        receiveUI.GetComponent<ReceiveUI_New>().enabled = false;
        receiveUI.GetComponent<ReceiveUI>().Init(jo, uiType);
        receiveUI.SetActive(true);
        MySentManager.GetInstance().ShowFlowAd("");
    }

    /// <summary>
    /// Mirror of OpenReceiveUI for the newer component; showFlowAd lets callers skip the ad, but
    /// CloseReceiveUI hides the flow ad either way.
    /// </summary>
    public void OpenReceiveUI_New(ReceiveUI_New.UIParams uiParams, bool showFlowAd = true)
    {
        receiveUI.GetComponent<ReceiveUI>().enabled = false;
        receiveUI.GetComponent<ReceiveUI_New>().enabled = true;
        receiveUI.GetComponent<ReceiveUI_New>().Init(uiParams);
        receiveUI.SetActive(true);
        if (showFlowAd)
        {
            MySentManager.GetInstance().ShowFlowAd("");
        }
    }

    public void CloseReceiveUI()
    {
        receiveUI.SetActive(false);
        MySentManager.GetInstance().HideFlowAd("");//隐藏
    }

    public void OpenReceiveCompleteUI(JSONObject jo)
    {
        receiveCompleteUI.GetComponent<ReceiveCompleteUI>().Init(jo);
        receiveCompleteUI.SetActive(true);
    }

    public void CloseReceiveCompleteUI()
    {
        receiveCompleteUI.SetActive(false);
    }

    public void OpenWeedingUI()
    {
        UnityEngine.Debug.Log("----------------------------OpenWeedingUI  ");
        weedingUI.SetActive(true);
    }

    public void CloseWeedingUI()
    {
        weedingUI.SetActive(false);
    }

    public void OpenHowToPlayUI()
    {
        howToPlayUI.SetActive(true);
    }

    public void CloseHowToPlayUI()
    {
        howToPlayUI.SetActive(false);
    }

    /// <summary>
    /// Only one toast is tracked. A previous one that is still alive is destroyed at once before a
    /// new prefab instance is created under the main canvas. Unity's overloaded equality makes a
    /// destroyed toast compare equal to null, so one that already closed itself is not destroyed
    /// again.
    /// </summary>
    public void OpenToastUI(string msg, string title = "")
    {
        if (lastToastUI != null)
        {
            GameObject.DestroyImmediate(lastToastUI);
        }
        lastToastUI = UnityEngine.Object.Instantiate(toastUIPrf, GameMain.GetInstance().mainCanvas.transform);
        lastToastUI.GetComponent<ToastUI>().Init(msg, title);
    }

    /// <summary>
    /// Toasts destroy themselves through this; obj is the instance that was passed in, which may
    /// already differ from lastToastUI.
    /// </summary>
    public void CloseToastUI(GameObject obj)
    {
        // Destroy takes effect later in the frame, unlike the DestroyImmediate used in
        // OpenToastUI.
        Destroy(obj);
    }
    #endregion

    /// <summary>
    /// Static, so it is shared by all callers and kept for the application's lifetime; each key
    /// maps to one entry.
    /// </summary>
    public static Dictionary<string, Handlers> eventDictionary = new Dictionary<string, Handlers>();

    #region 嵌套的类
    /// <summary>
    /// One entry in eventDictionary: the caller's success and failure callbacks, plus optional data
    /// and its type string.
    /// </summary>
    public class Handlers
    {
        string key;

        public JSONObject data;
        public string type;

        public Action<string> successCallback;
        public Action<string> failCallback;

        /// <summary>
        /// Calls only the success callback; a null callback is skipped.
        /// </summary>
        public void Invoke(string data)
        {
            successCallback?.Invoke(data);
        }

        /// <summary>
        /// Calls only the failure callback, skipping a null one; InvokeKey and InvokeKeyAndRemove
        /// call Invoke, never this.
        /// </summary>
        public void ErrorInvoke(string error)
        {
            failCallback?.Invoke(error);
        }

        /// <summary>
        /// One-shot dispatch; a missing key does nothing. The entry is removed only after the
        /// callback returns, so it stays if the callback throws. A callback that re-adds the same
        /// key throws, because the old entry is still present.
        /// </summary>
        public static void InvokeKeyAndRemove(string key, string data = null)
        {
            Handlers h;
            if (eventDictionary.TryGetValue(key, out h))
            {
                h.Invoke(data);
                eventDictionary.Remove(key);
            }
        }


        /// <summary>
        /// Fires the success callback but keeps the entry, so the key can fire again until
        /// RemoveListener or InvokeKeyAndRemove drops it.
        /// </summary>
        public static void InvokeKey(string key, string data = null)
        {
            Handlers h;
            if (eventDictionary.TryGetValue(key, out h))
            {
                h.Invoke(data);
            }
        }

        /// <summary>
        /// A key that is not present is ignored.
        /// </summary>
        public static void RemoveListener(string key)
        {
            eventDictionary.Remove(key);
        }

        /// <summary>
        /// Builds the entry, copying data and, when present, its type string, then adds it with
        /// Dictionary.Add. A key already present throws ArgumentException and a null key throws
        /// ArgumentNullException, and in both cases the dictionary is left unchanged.
        /// </summary>
        public static void AddStaticListener(string tempKey, Action<string> successCb, Action<string> failCb, JSONObject data = null)
        {
            Handlers h = new Handlers();
            if (data != null)
            {
                h.data = data;
                if (data.HasField("type"))
                {
                    h.type = data["type"].str;
                }
            }

            h.key = tempKey;
            h.successCallback = successCb;
            h.failCallback = failCb;

            eventDictionary.Add(tempKey, h);


        }

    }
    #endregion
}
