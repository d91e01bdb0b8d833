/*
 * Wraps a skin stat card as a DataObject, so menus can read its cost, icon and tint directly from
 * the card, and builds wrappers for every skin card found.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkinsData : DataObject
{
    public SkinsData(StatCard_Skin inCard)
    {
        Init(inCard);
        myCard = inCard;
    }
    public StatCard_Skin myCard;

    public override bool AmType_Skin() { return true; }

    // Immediate Detail Methods
    public override bool CanAfford(Char_Data inBuyer)
    {
        // The buyer can afford the skin when their tokens reach the card cost, and equality
        // counts: 50 tokens against a cost of 50 returns true.
        return (inBuyer.myTokens >= ReturnCost());
    }
    public override int ReturnCost()
    {
        return myCard.Cost;
    }
    public override Sprite ReturnMenuIcon()
    {
        return myCard.MenuIcon;
    }
    public override Color ReturnMenuIconColor()
    {
        return myCard.MenuColor;
    }

    // STATIC METHODS
    public static SkinsData[] ReturnAllSkins(bool buyableOnly)
    {
        StatCard_Skin[] myBoringSkins = StatCard_Skin.ReturnAllCardsByType<StatCard_Skin>();
        List<SkinsData> myResult = new List<SkinsData>();
        for (int i = 0; i < myBoringSkins.Length; i++)
        {
            // With buyableOnly set, cards whose CanBuy is false are skipped; otherwise every card
            // gets a wrapper.
            if (buyableOnly && !myBoringSkins[i].CanBuy) { continue; }
            myResult.Add(new SkinsData(myBoringSkins[i]));
        }
        return myResult.ToArray();
    }
}
