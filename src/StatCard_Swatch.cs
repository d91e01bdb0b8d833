/*
 * Defines a buyable color swatch: StatCard_Swatch holds the token cost, menu icon, optional menu
 * color and the lists of single glow colors and paired tint colors, and SwatchData wraps one card
 * and answers shop and menu queries from it. Init must run before the other overrides, since each
 * of them reads myCard.
 */
using UnityEngine;

#region Setup

public class StatCard_Swatch : StatCard_Base
{
    [Space(20)]
    public bool CanBuy;
    public int TokenCost = 1;
    public Sprite MenuIcon;
    public Color MenuColor = new Color(0, 0, 0, 0);


    [Header("  GLOW COLORS")]
    [Space(10)]
    public ColorSolo[] Colors = new ColorSolo[] { };

    [Header("  TINT COLORS")]
    [Space(10)]
    public ColorPair[] ColorPairs = new ColorPair[] { };
}

[System.Serializable]
public class SwatchData : DataObject
{
    public StatCard_Swatch myCard;
    public override bool AmType_ColorSwatch() { return true; }
    
    public override bool CanAfford(Char_Data inBuyer)
    {
        return inBuyer.myTokens >= ReturnCost();
    }

    public override int ReturnCost()
    {
        return myCard.TokenCost;
    }

    public override Sprite ReturnMenuIcon()
    {
        return myCard.MenuIcon;
    }

    public override Color ReturnMenuIconColor()
    {
        // An override color counts only when its alpha is above 0.1, so the default fully
        // transparent MenuColor falls through to the swatch lists.
        if (myCard.MenuColor.a > 0.1f)
            return myCard.MenuColor;

        // The first entry of the longer list is used; with equal counts, for example 2 solos and 2
        // pairs, the first pair's Color1 wins.
        if (myCard.Colors.Length > myCard.ColorPairs.Length)
            return myCard.Colors[0].Color1;
        else
            return myCard.ColorPairs[0].Color1;
    }

    public override string ReturnMenuIconName()
    {
        // For example, 3 solo colors and 2 pairs on a swatch named Neon give "[5] Neon".
        return "[" + (myCard.Colors.Length + myCard.ColorPairs.Length) + "] " + myName;
    }

    protected override void Init(StatCard_Base inCard)
    {
        base.Init(inCard);

        // The as cast leaves myCard null when the card passed in is not a swatch card.
        myCard = inCard as StatCard_Swatch;
    }
}

[System.Serializable]
public struct ColorSolo
{
    public string Name;
    public Color Color1;

    public ColorSolo(string inName, Color inColor1)
    {
        Name = inName;
        Color1 = inColor1;
    }
}

[System.Serializable]
public struct ColorPair
{
    public string Name;
    public Color Color1;
    public Color Color2;

    public ColorPair(string inName, Color inColor1, Color inColor2)
    {
        Name = inName;
        Color1 = inColor1;
        Color2 = inColor2;
    }
}
#endregion
