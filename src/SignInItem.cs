/*
 * Renders one sign-in slot: a title, an "x"-prefixed reward amount, a reward icon, a status
 * background, a tick and a status text colour. Init is the only entry point. The private lookups
 * return the sprite or colour assigned in the inspector for each enum value.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SignInItem : MonoBehaviour {

    public enum RewardType {
        Fruit,
        Drip,
        Sunlight,
        Coin,
        Barrel
    }

    public enum Status {
        SignedIn,
        WatingSignIn,
        CantSignIn
    }

    public Image imgBg;
    public Image imgIcon;
    public Image imgTick;
    public Text textTitle;
    public Text textNum;
    public Color colorTextSignedIn;
    public Color colorTextWatingSignIn;
    public Color colorTextCantSignIn;

    public Sprite spBgSignedIn;
    public Sprite spBgWatingSignIn;
    public Sprite spBgCantSignIn;
    public Sprite spIconSunlight;
    public Sprite spIconFruit;
    public Sprite spIconDrip;
    public Sprite spIconCoin;
    public Sprite spIconBarrel;

    /// <summary>
    /// Expects type and status already converted by the caller, as PadSignIn does from JSON.
    /// </summary>
    public void Init(string title, RewardType type, int num, Status status) {
        textTitle.text = title;
        if (type == RewardType.Drip) {
            // Drip amounts go through Constant.WaterNumFormat; other types print the integer as
            // is, so num 50 gives "x50".
            textNum.text = "x" + Constant.WaterNumFormat(num);
        } else {
            textNum.text = "x" + num;
        }
        imgIcon.sprite = GetIcon(type);
        imgIcon.SetNativeSize();
        imgBg.sprite = GetBackground(status);
        // The tick shows only for SignedIn and is hidden in the other two states, so a reused slot
        // drops a stale tick.
        imgTick.gameObject.SetActive(status == Status.SignedIn);
        Color color = GetTextColor(status);
        // Only the amount text is recoloured; the title keeps its own colour.
        textNum.color = color;
    }

    private Sprite GetIcon(RewardType type) {
        switch(type) {
            case RewardType.Fruit:
                return spIconFruit;
            case RewardType.Drip:
                return spIconDrip;
            case RewardType.Sunlight:
                return spIconSunlight;
            case RewardType.Coin:
                return spIconCoin;
            case RewardType.Barrel:
                return spIconBarrel;
            // Reachable only with a cast integer outside the five declared values.
            default: 
                throw new System.Exception("Unsupported reward type.");
        }
    }

    private Sprite GetBackground(Status status) {
        switch(status) {
            case Status.SignedIn:
                return spBgSignedIn;
            case Status.WatingSignIn:
                return spBgWatingSignIn;
            case Status.CantSignIn:
                return spBgCantSignIn;
            default: 
                throw new System.Exception("Unsupported sign in status.");
        }
    }

    private Color GetTextColor(Status status) {
        switch(status) {
            case Status.SignedIn:
                return colorTextSignedIn;
            case Status.WatingSignIn:
                return colorTextWatingSignIn;
            case Status.CantSignIn:
                return colorTextCantSignIn;
            default: 
                throw new System.Exception("Unsupported sign in status.");
        }
    }
}
