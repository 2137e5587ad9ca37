using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Draws one row of the sign-in list. Init sets the title, an "x"-prefixed count and the reward
/// icon, then picks the background, tick and text colour from the status. Each lookup throws on an
/// enum value it does not handle.
/// </summary>
public class SignInItem : MonoBehaviour
{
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

    public void Init(string title, RewardType type, int num, Status status)
    {
        this.textTitle.text = title;
        // The count text has no space: 5 shows as "x5".
        this.textNum.text = "x" + num;

        this.imgIcon.sprite = this.GetIcon(type);
        // Icons differ in size, so the image resizes to each sprite.
        this.imgIcon.SetNativeSize();

        this.imgBg.sprite = this.GetBackground(status);

        // Only signed-in rows show the tick; the other two states hide it.
        this.imgTick.gameObject.SetActive(status == Status.SignedIn);
        var textColor = this.GetTextColor(status);
        this.textTitle.color = textColor;
        // Title and count share one colour per status.
        this.textNum.color = textColor;
    }

    private Sprite GetIcon(RewardType type)
    {
        switch (type)
        {
            case RewardType.Fruit:
                return this.spIconFruit;
            case RewardType.Drip:
                return this.spIconDrip;
            case RewardType.Sunlight:
                return this.spIconSunlight;
            case RewardType.Coin:
                return this.spIconCoin;
            case RewardType.Barrel:
                return this.spIconBarrel;
            default:
                throw new Exception("Unsupported reward type.");
        }
    }

    private Sprite GetBackground(Status status)
    {
        switch (status)
        {
            case Status.SignedIn:
                return this.spBgSignedIn;
            case Status.WatingSignIn:
                return this.spBgWatingSignIn;
            case Status.CantSignIn:
                return this.spBgCantSignIn;
            default:
                throw new Exception("Unsupported sign in status.");
        }
    }
    
    private Color GetTextColor(Status status)
    {
        switch (status)
        {
            case Status.SignedIn:
                return this.colorTextSignedIn;
            case Status.WatingSignIn:
                return this.colorTextWatingSignIn;
            case Status.CantSignIn:
                return this.colorTextCantSignIn;
            default:
                throw new Exception("Unsupported sign in status.");
        }
    }

    /// <summary>
    /// This is separate from ReceiveUI.ReceiveType; PadSignIn maps server reward names onto it.
    /// </summary>
    public enum RewardType
    {
        Fruit,
        Drip,
        Sunlight,
        Coin,
        Barrel
    }

    /// <summary>
    /// The order does not follow the server integers: PadSignIn maps 0 to CantSignIn, 1 to
    /// WatingSignIn and 2 to SignedIn.
    /// </summary>
    public enum Status
    {
        SignedIn,
        WatingSignIn,
        CantSignIn
    }
}
