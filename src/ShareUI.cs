using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Invite poster: the QR code of the player's invite link and the player's avatar.
/// </summary>
public class ShareUI : MonoBehaviour
{
    private static readonly int QRCODE_SIZE = 256;

    public Button btnClose;
    public Image imgQrcode;
    public Image imgAvatar;

    public void Init(string avatarUrl, string inviteUrl)
    {
        imgQrcode.sprite = QrcodeUtils.MakeQrcodeSprite(inviteUrl, QRCODE_SIZE, QRCODE_SIZE);
        // The avatar loads asynchronously and stays as it was when loading fails.
        MySentManager.GetInstance().LoadImageByURL(avatarUrl, (Sprite s) => {
            if (s != null && imgAvatar != null)
            {
                imgAvatar.sprite = s;
            }
        });
    }

    private void Start()
    {
        btnClose.onClick.AddListener(() =>
        {
            GameCtrl.GetInstance().CloseShareUI();
        });
    }
}
