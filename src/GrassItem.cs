/*
 * Shows one grass patch's regrow countdown. Init stores the GrassInfo, cancels earlier timers and
 * runs UpdateStatus at once and every second; each tick prints the remaining time and decrements
 * coutdown on that shared object. At zero or below it switches to the normal look, stops ticking
 * and shows the cut-grass red dot; WeedingUI finds patches to clear by the same test.
 */
using UnityEngine;
using UnityEngine.UI;

public class GrassItem : MonoBehaviour
{
    public class GrassInfo {
        public string pos;
        public int coutdown;  // 秒
    }
    
    private static readonly string STRING_TEXT_NORMAL = "待清除";
    private static readonly Color32 COLOR_TEXT_COUNTDOWN = new Color32(0xFF, 0xF4, 0x61, 0xFF);
    private static readonly Color32 COLOR_TEXT_NORMAL = new Color32(0xFF, 0xFF, 0xFF, 0xFF);
    private static readonly Color32 COLOR_IMAGE_COUNTDOWN = new Color32(0xFF, 0xFF, 0xFF, 0x80);
    private static readonly Color32 COLOR_IMAGE_NORMAL = new Color32(0xFF, 0xFF, 0xFF, 0xFF);

    public UnityEngine.UI.Image imgGrass;
    public UnityEngine.UI.Text textStatus;

    private GrassInfo _grassInfo = default;

    public void Init(GrassInfo grassInfo)
    {
        _grassInfo = grassInfo;
        // Without this, a second Init would add another repeating call and the count would drop
        // twice a second.
        CancelInvoke();
        InvokeRepeating("UpdateStatus", 0, 1f);
    }

    public GrassInfo GetGrassInfo()
    {
        return _grassInfo;
    }

    private void OnDisable()
    {
        CancelInvoke();
        _grassInfo = null;
    }

    private void UpdateStatus()
    {
        if (_grassInfo == null) {
            return;
        }
        if (_grassInfo.coutdown <= 0) { // 可以清除了
            imgGrass.color = COLOR_IMAGE_NORMAL;
            textStatus.color = COLOR_TEXT_NORMAL;
            textStatus.text = STRING_TEXT_NORMAL;
            CancelInvoke();
            // 通知界面红点
            GameMain.GetInstance().ShowRedDotCutGrass();
            return;
        }
        imgGrass.color = COLOR_IMAGE_COUNTDOWN;
        textStatus.color = COLOR_TEXT_COUNTDOWN;
        // Shows the value before the decrement: 3661 prints 01:01:01 and leaves 3660.
        textStatus.text = Seconds2HHmmss(_grassInfo.coutdown--) + "后长出";
    }

    private string Seconds2HHmmss(int seconds)
    {
        // Hours do not wrap at a day: 90000 seconds gives 25:00:00.
        int hh = seconds / 3600;
        int seconds2 = seconds % 3600;
        int mm = seconds2 / 60;
        int ss = seconds2 % 60;
        return string.Format("{0:D2}:{1:D2}:{2:D2}", hh, mm, ss); 
    }
}
