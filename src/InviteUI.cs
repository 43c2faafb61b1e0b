using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Invite page: loads the invite data each time it opens and hands it to its DetailsPad and to
/// the LOAD_INVITE_DATA_SUCCESS listeners. The pad's invite button opens the invite help.
/// </summary>
public class InviteUI : MonoBehaviour
{
    public Button btnClose;
    public GameObject objDetailsPad;

    private JSONObject _data;

    private void Start()
    {
        btnClose.onClick.AddListener(() =>
        {
            GameCtrl.GetInstance().CloseInviteUI();
        });
        objDetailsPad.GetComponent<DetailsPad>().inviteListener = OnClickedInvite;
    }

    private void OnEnable()
    {
        RequestUtils.Request("user/invite/info", null, res => {
            _data = res;
            objDetailsPad.GetComponent<DetailsPad>().Init(res);
            if (res != null && !res.IsNull)
            {
                EventBus.GetInstance().Emit(EventDef.LOAD_INVITE_DATA_SUCCESS, res);
            }
        }, (errCode, err) =>
        {
            // Without data the pad shows zero friends and gold.
            _data = null;
            objDetailsPad.GetComponent<DetailsPad>().Init(null);
        });
    }

    private void OnClickedInvite()
    {
        bool hasData = _data != null && !_data.IsNull;
        GameCtrl.GetInstance().OpenInviteHelpUI(hasData ? _data["avatar"].str : "", hasData ? _data["invite_url"].str : "");
    }
}
