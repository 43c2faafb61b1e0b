/*
 * Invite help popup that keeps an avatar URL and invite link, set by Init and replaced by any
 * invite-data event received while enabled, and passes them to the share view when the invite
 * button is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class InviteHelpUI : MonoBehaviour
{
    public Button btnClose;
    public Button btnInvite;
    public ScrollRect svInfos;

    private string _avatarUrl;
    private string _inviteUrl;

    public void Init(string avatarUrl, string inviteUrl)
    {
        _avatarUrl = avatarUrl;
        _inviteUrl = inviteUrl;
    }

    private void OnEnable()
    {
        EventBus.GetInstance().AddListener(EventDef.LOAD_INVITE_DATA_SUCCESS, OnLoadInviteDataSuccess);
    }

    private void OnDisable()
    {
        EventBus.GetInstance().RemoveListener(EventDef.LOAD_INVITE_DATA_SUCCESS, OnLoadInviteDataSuccess);
    }

    private void OnLoadInviteDataSuccess(object data)
    {
        JSONObject jsonData = (JSONObject)data;
        _avatarUrl = jsonData["avatar"].str;
        _inviteUrl = jsonData["invite_url"].str;
    }

    private void Start()
    {
        btnClose.onClick.AddListener(OnClickClose);
        btnInvite.onClick.AddListener(OnClickInvite);
    }

    private void OnClickClose()
    {
        GameCtrl.GetInstance().CloseInviteHelpUI();
    }

    private void OnClickInvite()
    {
        // A user who is not logged in gets the login flow instead; a null or empty invite link
        // makes the click do nothing.
        if (!MySentManager.GetInstance().IsLogin()) {
            MySentManager.GetInstance().LoginWX();
            return;
        }
        if ((_inviteUrl == null) || (_inviteUrl ==""))
        {
            return;
        }
        GameCtrl.GetInstance().OpenShareUI(_avatarUrl, _inviteUrl);
    }
}
