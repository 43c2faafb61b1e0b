/*
 * Shows the weeding window for three grass patches. Init hides the red dot, fills the tip, starts
 * each GrassItem countdown and enables the weeding button only when grassNum is above zero. A
 * weeding click takes the first patch whose countdown is over, runs the ADVideo flow and, when it
 * succeeds, sends game/grass/clear for that patch's pos. The static SendDoCutGrass refreshes all
 * UI, plays the effect at pos and closes this window on success, or shows a toast on failure.
 */
using UnityEngine;
using UnityEngine.UI;

public class WeedingUI : MonoBehaviour
{
    public UnityEngine.UI.Button btnClose;
    public UnityEngine.UI.Button btnWeeding;
    public UnityEngine.UI.Text textTips;
    public GameObject objGrass1;
    public GameObject objGrass2;
    public GameObject objGrass3;
    public Sprite btnWhiteBGS;
    public Sprite btnGreyBGS;

    /// <summary>
    /// Filled with string Replace, not string.Format, so the two tokens are separate keys: grassNum
    /// 2 and consumption 30 give 2 in front and 30 inside the colour tag.
    /// </summary>
    private static readonly string TIPS_FORMAT = "{0:N}处杂草待清除，每小时共消耗阳光:<color=#FFF461>{0:D}</color> ";

    private GameObject[] _grassItems;

    public void Init(GrassItem.GrassInfo grassInfo1, GrassItem.GrassInfo grassInfo2, GrassItem.GrassInfo grassInfo3, int consumption, int grassNum)
    {
        GameMain.GetInstance().HideRedDotCutGrass();
        textTips.GetComponent<Text>().text = TIPS_FORMAT.Replace("{0:D}", "" + consumption).Replace("{0:N}", "" + grassNum);
        objGrass1.GetComponent<GrassItem>().Init(grassInfo1);
        objGrass2.GetComponent<GrassItem>().Init(grassInfo2);
        objGrass3.GetComponent<GrassItem>().Init(grassInfo3);
        if (grassNum > 0) {
            btnWeeding.GetComponent<Image>().sprite = btnWhiteBGS;
            btnWeeding.interactable = true;
        } else {
            btnWeeding.GetComponent<Image>().sprite = btnGreyBGS;
            btnWeeding.interactable = false;
        }
    }

    private void OnEnable()
    {
        // The array exists only while the window is enabled; GetCanCutGrassItem scans it in order
        // 1, 2, 3.
        _grassItems = new GameObject[] { objGrass1, objGrass2, objGrass3};
        btnClose.onClick.AddListener(OnClickedClose);
        btnWeeding.onClick.AddListener(OnClickedWeeding);
    }

    private void OnDisable()
    {
        _grassItems = null;
        btnClose.onClick.RemoveAllListeners();
        btnWeeding.onClick.RemoveAllListeners();
    }

    private void OnClickedClose()
    {
        GameCtrl.GetInstance().CloseWeedingUI();
    }

    private GameObject GetCanCutGrassItem()
    {
        foreach (GameObject i in _grassItems) {
            GrassItem.GrassInfo grassInfo = i.GetComponent<GrassItem>().GetGrassInfo();
            // Patches without a GrassInfo are skipped; one whose countdown reached zero is ready.
            if (grassInfo != null && grassInfo.coutdown <= 0) {
                return i;
            }
        }
        return null;
    }

    private void OnClickedWeeding()
    {
        Debug.Log("---------- OnClickedWeedin");
        var CanCutGrassItem = GetCanCutGrassItem();
        // If no patch is ready the click does nothing, even with the button enabled.
        if (CanCutGrassItem != null) {
            var reqBody = new JSONObject();
            reqBody.AddField("pos", "");

            MySentManager.GetInstance().ADVideo(reqBody, () => {
                Debug.Log("---------- OnClickedWeedingADVideo");
                DoCutGrass(CanCutGrassItem);
            }, err => {
                GameCtrl.GetInstance().OpenToastUI("除草失败：" + err, "");
            });
        }
    }

    private void DoCutGrass(GameObject grassItem)
    {
        SendDoCutGrass(grassItem.GetComponent<GrassItem>().GetGrassInfo().pos);
    }

    public static void SendDoCutGrass(string pos)
    {
        var reqBody = new JSONObject();
        reqBody.AddField("pos", pos);
        RequestUtils.Request("game/grass/clear", reqBody,
        res =>
        {
            Debug.Log("除草成功");
            EventBus.GetInstance().Emit(EventDef.REFRESH_ALL_UI, null);
            // 播放除草特效
            EffectsManager.GetInstance().PlayCutGrassEffect(pos, null);
            GameCtrl.GetInstance().CloseWeedingUI();
        },
        (errorCode, err) =>
        {
            Debug.Log("除草失败：" + err);
            GameCtrl.GetInstance().OpenToastUI("除草失败：" + err, "");
        });
    }
}
