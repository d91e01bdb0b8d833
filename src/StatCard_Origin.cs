/*
 * Card for a character origin: unlock count, icon, color swatches, default armor and gear,
 * character type, skills, bonuses and starting warchest. Its two methods build rich-text
 * descriptions using <color> tags, one line per attribute or buff, with the final newline trimmed.
 */
using UnityEngine;
using System.Collections.Generic;

public class StatCard_Origin : StatCard_Base
{
    public bool amEnabled = true;
    [TextArea(2,10)]
    public string Notes;

    public int ImprintsTilUnlock;


    public Sprite Icon;

    [Space(10)]
    public List<ColorPair> Swatch_Pairs = new List<ColorPair>();
    public List<ColorSolo> Swatch_Solos = new List<ColorSolo>();

    [Space(5)]
    public StatCard_Armor[] DefaultArmor = new StatCard_Armor[0];
    public UniformWearable[] DefaultGear = new UniformWearable[0];

    public StatCard_Character CharacterType;
    [Header("\tORIGIN SKILLS"), Space(10)]
    public StatCard_Skill[] SpecialSkills = new StatCard_Skill[0];
    public Catalog_Skills.SkillGroups SkillFocus;
    public Catalog_Skills.SkillGroups SkillWeakness;

    [Header("\tORIGIN BONUSES"), Space(10)]
    public List<BonusStats> myBuffs = new List<BonusStats>();
    /// <summary>
    /// Each entry is shown as an offset from a base of 5.
    /// </summary>
    public int[] AttributeBonuses = new int[4];
    /// <summary>
    /// Prints 5 plus each bonus, red if below zero, green if above and white if zero, and adds a
    /// green "+imprints" when imprints are above zero. Example: bonuses {1,0,-1,2} with 2 imprints
    /// start with a "6" line followed by "+2". The array must have at least one entry, because the
    /// final Remove needs a newline to find.
    /// </summary>
    public string ReturnAttributeDescription(int inImprints)
    {
        string returnString = "";

        for (int i = 0; i < AttributeBonuses.Length; i++)
        {
            returnString += (AttributeBonuses[i] < 0 ? "<color=#FF8888>" : AttributeBonuses[i] > 0 ? "<color=#88FF88>" : "<color=#FFFFFF>") + (5 + AttributeBonuses[i]) + "</color>";

            if (inImprints > 0)
            {
                returnString += " <color=#00CC00>+" + inImprints + "</color>";
            }

            returnString += "\n";
        }

        returnString = returnString.Remove(returnString.LastIndexOf("\n"));

        return returnString;
    }
    /// <summary>
    /// Each buff gives a colored (+) or (-) marker with its description, then an indented line with
    /// its name and amount. An amount of 0 shows no number.
    /// </summary>
    public string ReturnBuffsDescription()
    {
        string returnString = "";

        for (int i = 0; i < myBuffs.Count; i++)
        {
            string amountString;
            if (myBuffs[i].Amount == 0)
                amountString = "";
            else
            {
                amountString = " ";
                // Percent amounts are scaled by 100, so 0.5 shows as 50%. The "+" is prepended
                // before the leading space, so 0.5 yields "+ 50%", while -3 yields " -3".
                amountString += myBuffs[i].amPercent ? (myBuffs[i].Amount * 100).ToString() + "%" : myBuffs[i].Amount.ToString();
                if (myBuffs[i].Amount >= 0)
                    amountString = "+" + amountString;
            }


            returnString += (myBuffs[i].markAsGood ? "<color=#BBFFBB>(+)" : "<color=#FFBBBB>(-)") + "</color> " + myBuffs[i].Description + " " + (myBuffs[i].markAsGood ? "<color=#00FF00>" : "<color=#FF0000>") + "\n       " + myBuffs[i].ReturnName(false) +  " " + amountString + "</color>";
            returnString += "\n";
        }

        // An empty buff list returns early, because the Remove below needs a newline to find.
        if (returnString == "")
            return "";

        returnString = returnString.Remove(returnString.LastIndexOf("\n"));
        return returnString;
    }
    [Header("\tORIGIN CHANGES"), Space(10)]
    public List<StatCard_Armor> WarchestStarterGear = new List<StatCard_Armor>();
    public List<StatCard_Weapon> WarchestStarterWeapons = new List<StatCard_Weapon>();

    public bool ForceBusRideOnFirstPlay = false;
    public bool ExpandNowhere = false;
}
