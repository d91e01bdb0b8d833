/*
 * Turns a hidden template widget into clones that each show one label, one value, optional tint
 * colors and a tooltip. SetOriginalIcon must run first: it attaches a StatValue to the template,
 * wires its texts and images, and hides it. Every CreateStatIcon overload ends in the
 * string-and-tint version. That version clones the template under the same parent, fills the
 * texts, applies the tint and looks up the tooltip's title and body in TooltipsByStat.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StatValue : MonoBehaviour
{
    /// <summary>
    /// myText shows the stat's label and myValue its number or word; SetOriginalIcon wires them
    /// from the storage's Text[0] and Text[1].
    /// </summary>
    public Text myText;
    public Text myValue;
    /// <summary>
    /// myBG and myFrame keep the template's colors unless CreateStatIcon gets a tint other than
    /// black.
    /// </summary>
    public Image myBG;
    public Image myFrame;
    public UI_Tooltip myTooltip;

    /// <summary>
    /// Call this once on the template before any CreateStatIcon call. Clones copy this component
    /// along with its wired references, so the texts, images and tooltip are never looked up again
    /// per clone.
    /// </summary>
    public static StatValue SetOriginalIcon(UI_Ref_Storage inStatIcon)
    {
        // The reference slots are positional: Text[0] is the label, Text[1] the value, Images[0]
        // the background and Images[1] the frame, so the storage must hold at least two of each.
        StatValue original = inStatIcon.gameObject.AddComponent<StatValue>();
        original.myText = inStatIcon.Text[0];
        original.myValue = inStatIcon.Text[1];
        original.myBG = inStatIcon.Images[0];
        original.myFrame = inStatIcon.Images[1];
        original.myTooltip = inStatIcon.GetComponent<UI_Tooltip>();

        // The template stays inactive so it never shows itself; each clone turns itself on in
        // CreateStatIcon.
        original.gameObject.SetActive(false);

        return original;
    }

    /// <summary>
    /// Passing black selects the untinted path, because the final overload treats black as "no
    /// tint".
    /// </summary>
    public static StatValue CreateStatIcon(string inStat, float inValue, StatValue originalIcon, UI_Tooltip.StatValues inTooltip)
    {
        return CreateStatIcon(inStat, inValue, originalIcon, UnityEngine.Color.black, inTooltip);
    }

    public static StatValue CreateStatIcon(string inStat, string inValue, StatValue originalIcon, UI_Tooltip.StatValues inTooltip)
    {
        return CreateStatIcon(inStat, inValue, originalIcon, UnityEngine.Color.black, inTooltip);
    }

    /// <summary>
    /// The float is turned into text with the default ToString, so a value of 2.5 shows as "2.5"
    /// and no rounding is done here.
    /// </summary>
    public static StatValue CreateStatIcon(string inStat, float inValue, StatValue originalIcon, Color inTint, UI_Tooltip.StatValues inTooltip)
    {
        return CreateStatIcon(inStat, inValue.ToString(), originalIcon, inTint, inTooltip);
    }

    /// <summary>
    /// Clones the template, places it beside the template, fills in the texts, tints it when inTint
    /// is not black, and gives the tooltip its entry. The inTooltip key must be present in
    /// TooltipsByStat, or the dictionary indexer throws KeyNotFoundException.
    /// </summary>
    public static StatValue CreateStatIcon(string inStat, string inValue, StatValue originalIcon, UnityEngine.Color inTint, UI_Tooltip.StatValues inTooltip)
    {
        // Instantiate copies the whole template hierarchy. Unity points the copied StatValue's
        // references at the clone's own children, so the writes below change only the new icon.
        StatValue newIcon = GameObject.Instantiate(originalIcon.gameObject, originalIcon.transform.position, originalIcon.transform.rotation).GetComponent<StatValue>();
        // SetParent keeps the world position by default, which can change the local scale. For
        // that reason the template's localScale and position are applied again afterwards.
        newIcon.transform.SetParent(originalIcon.transform.parent);
        newIcon.transform.localScale = originalIcon.transform.localScale;
        // The template is inactive, so every clone starts inactive and has to be switched on.
        newIcon.gameObject.SetActive(true);
        newIcon.transform.position = originalIcon.transform.position;

        newIcon.myText.text = inStat;
        newIcon.myValue.text = inValue;
        // An empty value string hides the value text, leaving only the label, as for a stat with
        // nothing to show beside it.
        newIcon.myValue.enabled = inValue != "";
        // Black means "keep the template's colors"; any other color recolors the background, frame
        // and label.
        if (inTint != UnityEngine.Color.black)
        {
            // Blending 75% toward black darkens the tint. For a tint of (1, 0.75, 0.1) the
            // background becomes (0.25, 0.1875, 0.025), while the frame keeps the full tint.
            newIcon.myBG.color = UnityEngine.Color.Lerp(inTint, UnityEngine.Color.black, 0.75f);
            newIcon.myFrame.color = inTint;
            // Blending 75% toward white lightens the label. The same tint (1, 0.75, 0.1) gives a
            // label of (1, 0.9375, 0.775).
            newIcon.myText.color = UnityEngine.Color.Lerp(inTint, UnityEngine.Color.white, 0.75f);
        }

        // Each entry is a two-string array that goes to UI_Tooltip.Init, a title first and a body
        // text second.
        newIcon.myTooltip.Init(TooltipsByStat[inTooltip]);

        return newIcon;
    }

    /// <summary>
    /// A static lookup shared by all icons, keyed by the tooltip enum. Adding a new StatValues
    /// member needs an entry here before any icon uses it.
    /// </summary>
    private static Dictionary<UI_Tooltip.StatValues, string[]> TooltipsByStat = new Dictionary<UI_Tooltip.StatValues, string[]>()
    {
        { UI_Tooltip.StatValues.NONE, new string[] { "", "" } },
        { UI_Tooltip.StatValues.Accuracy, new string[] { "Accuracy", "The mechanical capacity for this firearm to shoot in a straight line." } },
        { UI_Tooltip.StatValues.Ammo, new string[] { "Ammo", "Bullet come out shooty end. More bullet put in reloady end." } },
        { UI_Tooltip.StatValues.Armor, new string[] { "Armor", "Level of protection this piece of equipment affords your vulnerable parts." } },
        { UI_Tooltip.StatValues.Bonus, new string[] { "Bonus", "A nifty bonus for equipping this item." } },
        { UI_Tooltip.StatValues.Damage, new string[] { "Damage", "Magnitude of wounds this weapon deals when it goes shooty-shooty, stabby-stabby, or punchy-punchy."} },
        { UI_Tooltip.StatValues.Defense, new string[] { "Defense", "Damage reduction value for blocking with this weapon." } },
        { UI_Tooltip.StatValues.Durability, new string[] { "Durability", "Melee weapons degrade with use. More durable weapons will stay with you for a good, long time before snapping." } },
        { UI_Tooltip.StatValues.Encumber, new string[] { "Encumbrance", "How heavy this gear is when you equip it. Encumbering yourself over capacity has consequences." } },
        { UI_Tooltip.StatValues.Heavy, new string[] { "Heaviness", "Some weapons will slow your movement when held or stowed." } },
        { UI_Tooltip.StatValues.Improvised, new string[] { "Improvised", "This isn't a <i>real</i> weapon, but it looks like it'd fit nicely in someone's head with a Takedown." } },
        { UI_Tooltip.StatValues.Loudness, new string[] { "Loudness", "The range at which this weapon will draw attention when used." } },
        { UI_Tooltip.StatValues.MeleeDamage, new string[] { "Damage (Melee)", "How punishing your firearm is when swung like a club or spear." } },
        { UI_Tooltip.StatValues.MeleePiercing, new string[] { "Piercing (Melee)", "The Armor Piercing value of your firearm when used like a melee weapon." } },
        { UI_Tooltip.StatValues.MeleeType, new string[] { "Damage Type", "What kind of damage will we be serving to our witless opponents today, hmm?" } },
        { UI_Tooltip.StatValues.Piercing, new string[] { "Armor Piercing", "How effective your weapon is at ignoring the armor of your opponent." } },
        { UI_Tooltip.StatValues.Range, new string[] { "Range", "The distance that an opponent must be standing away from you for your weapon to be most effective." } },
        { UI_Tooltip.StatValues.Recoil, new string[] { "Recoil Stability", "How capable your weapon is of dispersing or ignoring the kick of every shot you take. Higher values reduce recoil." } },
        { UI_Tooltip.StatValues.Recovery, new string[] { "Recovery", "How easy it is to recover from recoil after accumulating it." } },
        { UI_Tooltip.StatValues.RoF, new string[] { "Rate of Fire", "Rounds fired per minute. Good luck finding a magazine that big in this game." } },
        { UI_Tooltip.StatValues.Shuriken, new string[] { "Shurriken", "In the right hands, this weapon can heatseak toward targets, or even boomerang back from them." } },
        { UI_Tooltip.StatValues.Shots, new string[] { "Shots", "The number of projectiles this weapon will fire." } },

        { UI_Tooltip.StatValues.Spread, new string[] { "Shot Spread", "The arc in front of you that multiple projectiles will spread out. A larger number means a wider arc." } },
        { UI_Tooltip.StatValues.Heatseek, new string[] { "Heatseek", "How strongly this weapon's shots will turn toward targets." } },
        { UI_Tooltip.StatValues.Gravity, new string[] { "Gravity", "The pull of gravity on this weapon's projectiles." } },
        { UI_Tooltip.StatValues.Speed, new string[] { "Speed", "How quickly projectiles will fly from this weapon." } },
        { UI_Tooltip.StatValues.Accel, new string[] { "Accelerate", "How rapidly projectiles will speed up after being fired." } },
        { UI_Tooltip.StatValues.AoE, new string[] { "Area of Effect", "The effective range of this weapon's projectiles to affect multiple targets after impact." } },
        { UI_Tooltip.StatValues.Splosive, new string[] { "Explosion", "Additional damage dealt when the projectile explodes." } },
        { UI_Tooltip.StatValues.DoT, new string[] { "Damage over Time", "Additional damage that is slowly applied to the victim over a limited time." } },
        { UI_Tooltip.StatValues.Debuff, new string[] { "Debuff", "Special conditions applied to the target, such as additional damage, speed reduction, or lowered skill level." } },

    };
}
