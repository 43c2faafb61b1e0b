/*
 * One friend row with three visual states: user info, an invite button or a placeholder. SetMode
 * must run before SetNone, which picks the empty state from the stored mode.
 */
using UnityEngine;
using UnityEngine.UI;

public class FrendsInfo : MonoBehaviour
{
    public enum Mode
    {
        Level1,
        Level2
    }

    public Button btnInvite;
    public GameObject objNone;
    public GameObject objUserInfo;
    public Image imgAvatar;
    public Text textName;
    public Text textNum;
    [HideInInspector] public System.Action inviteListener;

    private Mode _mode;

    private void Start()
    {
        btnInvite.onClick.AddListener(() => {
            inviteListener?.Invoke();
        });
    }

    public void SetMode(Mode mode)
    {
        _mode = mode;
    }

    public void SetNone()
    {
        objUserInfo.SetActive(false);
        // An empty level-one slot offers the invite button, while an empty level-two slot shows
        // the placeholder instead.
        if(_mode == Mode.Level1)
        {
            btnInvite.gameObject.SetActive(true);
            objNone.SetActive(false);
        }
        else if(_mode == Mode.Level2)
        {
            btnInvite.gameObject.SetActive(false);
            objNone.SetActive(true);
        }
    }

    public void SetUserInfo(string avatarUrl, string name, int gold)
    {
        btnInvite.gameObject.SetActive(false);
        objNone.SetActive(false);
        objUserInfo.SetActive(true);
        textName.text = name;
        textNum.text = string.Format("今日：{0:D}", gold);
        // The avatar arrives asynchronously; the null check skips the assignment if the image was
        // destroyed meanwhile, since Unity's null comparison is true for destroyed objects.
        MySentManager.GetInstance().LoadImageByURL(avatarUrl, (Sprite s) => {
            if(s != null && imgAvatar != null)
            {
                imgAvatar.sprite = s;
            }
        });
    }
}
