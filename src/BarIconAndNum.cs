/*
 * Icon-and-number widget whose setters cache their values, so Start reapplies them and values set
 * before Start are kept.
 */
using UnityEngine;
using UnityEngine.UI;

public class BarIconAndNum : MonoBehaviour
{
    public Image imgIcon;
    public Text textNum;
    public Sprite spIcon;


    public void SetIcon(Sprite icon)
    {
        
        spIcon = icon;
        imgIcon.sprite = spIcon;
        imgIcon.SetNativeSize();
    }

    private string _text="";
    public void SetText(string text)
    {
        _text = text;
        textNum.text = text;
    }

    void Start()
    {
        imgIcon.sprite = spIcon;
        imgIcon.SetNativeSize();
        textNum.text = _text;
    }

}
