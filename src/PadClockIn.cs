using UnityEngine;

/// <summary>
/// The player's consecutive check-in days on the check-in withdrawal page.
/// </summary>
public class PadClockIn : MonoBehaviour
{
    public UnityEngine.UI.Text textClockInDays;

    private void OnEnable()
    {
        EventBus.GetInstance().AddListener(EventDef.RENDER_CLOCK_IN_INFO, OnRenderClockInInfo);
    }

    private void OnDisable()
    {
        EventBus.GetInstance().RemoveListener(EventDef.RENDER_CLOCK_IN_INFO, OnRenderClockInInfo);
    }

    /// <summary>
    /// param is the cash data's "pay" node; its clock_count is the player's days.
    /// </summary>
    private void OnRenderClockInInfo(object param)
    {
        textClockInDays.text = "连续打卡" + ((JSONObject)param)["clock_count"].i + "天";
    }
}
