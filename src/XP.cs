/*
 * Tracks experience of one type as two totals. AddXP raises both the spendable and the lifetime
 * total, while SpendXP lowers only the spendable one. Colors are looked up by the type's position
 * in the enum.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class XP
{
    public enum Types
    {
        Generic,
        Ranged,
        Melee,
        Unarmed,
        Acrobatic,
        Special,
        // Internal
        None
    }
    public Types myType;

    public int current; // "Can Spend"
    public int earned; // "Total Progress"

    /// <summary>
    /// Six colors match Generic through Special in order; None has no entry.
    /// </summary>
    public static UnityEngine.Color[] typeColor = new UnityEngine.Color[] { 
        Color.Lerp(Color.grey, Color.white, 0.7f),
        Color.Lerp(Color.blue, Color.white, 0.7f),
        Color.Lerp(Color.red, Color.white, 0.7f),
        Color.Lerp(Color.yellow, (Color.grey + Color.white) / 2f, 0.7f),
        Color.Lerp(Color.green, Color.white, 0.7f),
        Color.yellow,
    };

    public static Types[] ReturnTypesArray() { return (Types[])System.Enum.GetValues(typeof(Types)); }
    /// <summary>
    /// The color index is the type's position in the enum's values, so Melee, at position 2, picks
    /// the red tint.
    /// </summary>
    public static Color ReturnTypeColor(Types inType) { return typeColor[new List<Types>(ReturnTypesArray()).IndexOf(inType)]; }

    public XP(Types inType) : base()
    {
        current = 0;
        earned = 0;

        myType = inType;
    }

    public void AddXP(int inXP)
    {
        current += inXP;
        earned += inXP;
    }

    public void SpendXP(int inXP)
    {
        // Earned is left alone, so it keeps the lifetime total after spending.
        current -= inXP;
    }
}
