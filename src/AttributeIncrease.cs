/*
 * Holds one pending attribute choice granted by a skill card: the attributes on offer, the amount
 * to add and the card's name. The value is fixed at construction. BuyAttribute then applies it to
 * the chosen attribute and trims the offer list down to that choice. It also moves the record from
 * the character's pending list to its bought list and refreshes the character's stats.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AttributeIncrease
{
    public List<AttributeList> Attributes;
    public int Value;
    public string Skill;

    public AttributeIncrease(StatCard_Skill inCard, int inValueMult)
    {
        // The copy matters because BuyAttribute later prunes Attributes, and pruning a copy leaves
        // the skill tree's own list intact.
        Init(new List<AttributeList>(inCard.SkillTree.Attributes), inCard, inValueMult);
    }

    public AttributeIncrease(List<AttributeList> inAttributes, StatCard_Skill inCard, int inValueMult)
    {
        Init(inAttributes, inCard, inValueMult);
    }

    private void Init(List<AttributeList> inAttributes, StatCard_Skill inCard, int inValueMult)
    {
        Attributes = inAttributes;
        Value = ReturnAttributeValueBySkill(inCard) * inValueMult;
        Skill = inCard.name;
    }

    public static void BuyAttribute(Char_Data inChar, AttributeIncrease inIncrease, AttributeList inAttribute)
    {
        Catalog_Skills.AddAttribute(inChar, inAttribute, inIncrease.Value);

        // Afterwards the stored record lists only the attribute that was bought.
        inIncrease.Attributes.RemoveAll(o => o != inAttribute);

        if (inChar.myAttributesBySkill == null)
            inChar.myAttributesBySkill = new List<AttributeIncrease>();
        inChar.myAttributesBySkill.Add(inIncrease);

        inChar.pendingAttributeIncrease.Remove(inIncrease);
        inChar.UpdateStatsFromAttributes(true);
    }

    public static int ReturnAttributeValueBySkill(StatCard_Skill inCard)
    {
        // For example, a core card at CoreRank 2 gives 3, and with inValueMult 2 Value becomes 6.
        if (inCard.ReturnAmCore())
            return inCard.CoreRank + 1;
        else
            return 1;
    }
}
