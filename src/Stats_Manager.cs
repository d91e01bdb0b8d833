/*
 * Turns a character's integer attributes into derived combat values, and splits earned XP across
 * XP types by weight. The four main attributes feed six sub attributes through CalculateSub. Each
 * attribute action finds its parent attribute through AttributesByAction and is scored by a
 * delegate in AttributeActions_FinalCalculator. PackageAttributeActionStats runs every delegate
 * into one dictionary, which the ReturnAttributeActionCalc overloads read back. All of this sits
 * in static dictionaries, so DefineAttributesByAction, DefineAttributeActionCalculations and
 * DefineSubAttributeCalculations must run before any packaging or sub attribute call. The Have*
 * overloads answer membership questions for three kinds of holder, and the XP helpers fill XP
 * dictionaries and divide an XP total.
 */
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;

/// <summary>
/// The lookup tables and calculator dictionaries are static, so every caller shares one set of
/// definitions, and rerunning a Define* method changes them for all callers at once.
/// </summary>
[Serializable]
public class Stats_Manager
{
	/// <summary>
	/// Each stat kind gets overloads for a live Target_Object, a Char_Data and a
	/// StatCard_Character, so callers can ask the same question of any of them; this one hands the
	/// check to the target's own HaveBehavior.
	/// </summary>
	public static bool HaveBehavior(Target_Object inTarget, BehaviorList inStat)
	{
		return inTarget.HaveBehavior(inStat);
	}

	public static bool HaveBehavior(Char_Data inChar, BehaviorList inStat)
	{
		// Membership test on the character's myBehaviors collection; unlike HaveSpecialTrait there
		// is no null check, so myBehaviors must be set before calling.
		return inChar.myBehaviors.Contains(inStat);
	}

	public static bool HaveBehavior(StatCard_Character inTarget, BehaviorList inStat)
	{
		// Linear scan of the card's Behaviors array that stops at the first match; an empty array
		// falls through to false.
		for (int i = 0; i < inTarget.Behaviors.Length; i++)
		{
			if (inTarget.Behaviors[i] == inStat) { return true; }
		}
		return false;
	}

	/// <summary>
	/// Same three-way split as the behavior checks, applied to traits.
	/// </summary>
	public static bool HaveTrait(Target_Object inTarget, TraitList inStat)
	{
		return inTarget.HaveTrait(inStat);
	}

	public static bool HaveTrait(Char_Data inChar, TraitList inStat)
	{
		return inChar.myTraits.Contains(inStat);
	}

	public static bool HaveTrait(StatCard_Character inTarget, TraitList inStat)
	{
		// Same linear scan as the behavior card check, over the Traits array; an empty array gives
		// false.
		for (int i = 0; i < inTarget.Traits.Length; i++)
		{
			if (inTarget.Traits[i] == inStat) { return true; }
		}
		return false;
	}

	/// <summary>
	/// Skills have only Target_Object and Char_Data overloads, with no card version.
	/// </summary>
	public static bool HaveSkill(Target_Object inTarget, SkillsList inStat)
	{
		return inTarget.HaveSkill(inStat);
	}

	public static bool HaveSkill(Char_Data inChar, SkillsList inSkill)
	{
		return inChar.mySkills.Contains(inSkill);
	}

	/// <summary>
	/// Special traits use the SkillsList enum, the same one as skills, so one enum value is checked
	/// against a different collection depending on which method is called.
	/// </summary>
	public static bool HaveSpecialTrait(Target_Object inTarget, SkillsList inStat)
	{
		return inTarget.HaveSpecialTrait(inStat);
	}

	public static bool HaveSpecialTrait(Char_Data inChar, SkillsList inStat)
	{
		// This check tolerates a null mySpecialTraits and answers false, where the other Char_Data
		// checks read their collection directly.
		return inChar.mySpecialTraits != null && inChar.mySpecialTraits.Contains(inStat);
	}

    /// <summary>
    /// A little lookup table for attribute descriptions, so you don't have to write them out in full.
    /// </summary>
    public static Dictionary<AttributeList, string> AttributeDescriptions = new Dictionary<AttributeList, string>
    {
        { AttributeList.Strength,   "Your ability to inflict damage. Increasing this also boosts your Force, Lethality, and Critical." },
        { AttributeList.Endurance, "Your ability to withstand punishment. Increasing this also boosts your Force, Athletics, and Strive." },
        { AttributeList.Dexterity, "Your ability to move and dodge. Increasing this also boosts your Lethality, Athletics, and Senses." },
        { AttributeList.Tactics,    "Your ability to envision strategy. Increasing this also boosts your Critical, Strive, and Senses." },
        { AttributeList.Force,   "Your brutishness. Combines Strength and Endurance." },
        { AttributeList.Lethality, "Your fine motor control. Combines Strength and Dexterity." },
        { AttributeList.Critical, "Your eye for weakness. Combines Strength and Tactics." },
        { AttributeList.Athletics, "Your performance stamina. Combines Endurance and Dexterity." },
        { AttributeList.Strive,      "Your motivation. Combines Endurance and Tactics." },
        { AttributeList.Senses,     "Your awareness. Combines Dexterity and Tactics." },
    };

    /// <summary>
    /// A little lookup table for attribute action descriptions, so you don't have to write them out in full.
    /// </summary>
    public static Dictionary<AttributeAction, string[]> ActionDescriptions = new Dictionary<AttributeAction, string[]>
    {
        { AttributeAction.AimWalkSpeed, new string[] { "Aiming Walk Speed", "Reduces penalty to walk speed while aiming." } },
        { AttributeAction.BlockPower, new string[] { "Block Power", "Damage reduction when blocking." } },
        { AttributeAction.BluntStun, new string[] { "Blunt Stun", "Increase the Dizzy potential of your blunt weapons." } },
        { AttributeAction.EncumbranceCap, new string[] { "Encumbrance Cap", "How much gear you can wear before becoming weighed down." } },
        { AttributeAction.H2HCritDamage, new string[] { "CQC Crit Damage", "Bonus damage to criticals dealt with weapons and fists." } },
        { AttributeAction.H2HSpeed, new string[] { "CQC Speed", "The speed of your melee and unarmed attacks." } },
        { AttributeAction.Intimidation, new string[] { "Intimidation", "Chance of spooking enemies after a Takedown or a brutal kill." } },
        { AttributeAction.KnockdownPower, new string[] { "Knockdown Power", "How likely your attacks are to knock an enemy on their back." } },
        { AttributeAction.KnockdownRecovery, new string[] { "Knockdown Recovery", "Time you spend on your back before getting back up." } },
        { AttributeAction.MeleeArmorPierce, new string[] { "Melee Armor Piercing", "How much armor your held weapons ignore during a Heavy swing." } },
        { AttributeAction.MeleeDamage, new string[] { "Melee Damage", "How effectively you deal damage with melee weapons." } },
        { AttributeAction.MoveSpeed, new string[] { "Move Speed", "Your all around swiftness of foot." } },
        { AttributeAction.RangedAccuracy, new string[] { "Ranged Accuracy", "Diminish the human error in a firearm's ability to shoot in a straight line." } },
        { AttributeAction.RangedCritDamage, new string[] { "Ranged Crit Damage", "Bonus damage to criticals dealt with firearms and throwables." } },
        { AttributeAction.RecoilRecovery, new string[] { "Recoil Recovery", "How quickly you stabilize a firearm after discharge." } },
        { AttributeAction.ReduceRecoil, new string[] { "Recoil Reduction", "Your resistance to your firearm's natural kick." } },
        { AttributeAction.ReloadSpeed, new string[] { "Reload Speed", "Time taken to replace a firearm's magazine, shells, or rounds." } },
        { AttributeAction.ResistDizzy, new string[] { "Resist Dizzy", "Resilience against being put into a Dizzy state." } },
        { AttributeAction.ResistKnockdown, new string[] { "Resist Knockdown", "How well you stay on your feet against an attack that would knock you down." } },
        { AttributeAction.ResistShove, new string[] { "Resist Shove", "Resists the enemy's Shove Power when knocking you back." } },
        { AttributeAction.ShovePower, new string[] { "Shove Power", "How far you'll knock enemies around. Works against their Resist Shove." } },
        { AttributeAction.SlashStun, new string[] { "Slash Stun", "Slightly increase the Dizzy potential of your slashing weapons." } },
        { AttributeAction.SprintSpeed, new string[] { "Sprint Speed", "Your movement speed in a full sprint." } },
        { AttributeAction.TacBarDamage, new string[] { "Tac-Bar: Damage", "How easily you pierce the Tac-Bar of opponents." } },
        { AttributeAction.TacBarRegen, new string[] { "Tac-Bar: Regen", "Amount of Tac-Bar regeneration when performing Takedowns, defeating opponents, and so on." } },
        { AttributeAction.TacBarSize, new string[] { "Tac-Bar: Size", "Your raw potential to dodge bullets." } },
        { AttributeAction.ThrowDistance, new string[] { "Throw Distance", "For when you need that thing in your hand to go from over here to over there." } },
        { AttributeAction.TraumaRecovery, new string[] { "Trauma Recovery", "How rapidly your Corpus repairs itself after taking damage." } },
        { AttributeAction.UnarmedArmorPierce, new string[] { "Unarmed Armor Piercing", "How much armor your mighty fists ignore with a Heavy swing." } },
        { AttributeAction.UnarmedDamage, new string[] { "Unarmed Damage", "The raw power behind your fists." } },
        { AttributeAction.UnarmedStun, new string[] { "Unarmed Stun", "Increase the Dizzy potential of your hands and feet." } },
        { AttributeAction.WeaponBigPenalty, new string[] { "Weapon Speed: Big", "Reduce the natural penalty of larger melee weapons." } },
        { AttributeAction.WeaponSize, new string[] { "Weapon Size", "Maximum size of weapons you can wield with one hand." } },
        { AttributeAction.WeaponSmallBonus, new string[] { "Weapon Speed: Small", "How much extra speed you can pull out of smaller melee weapons." } },
    };

    /// <summary>
    /// A little lookup table to know which action derives from what attribute.
    /// </summary>
    public static Dictionary<AttributeList, AttributeAction[]> ActionsByAttribute = new Dictionary<AttributeList, AttributeAction[]>
    {
        { AttributeList.Strength, new AttributeAction[] { AttributeAction.ShovePower, AttributeAction.WeaponSize, AttributeAction.Intimidation } },
        { AttributeList.Endurance, new AttributeAction[] { AttributeAction.ResistDizzy, AttributeAction.ResistShove, AttributeAction.EncumbranceCap } },
        { AttributeList.Dexterity, new AttributeAction[] { AttributeAction.MoveSpeed, AttributeAction.TacBarSize, AttributeAction.KnockdownRecovery, AttributeAction.WeaponSmallBonus } },
        { AttributeList.Tactics, new AttributeAction[] { AttributeAction.TacBarRegen, AttributeAction.TacBarDamage } },
        { AttributeList.Force, new AttributeAction[] { AttributeAction.ReduceRecoil, AttributeAction.UnarmedDamage, AttributeAction.BluntStun, AttributeAction.WeaponBigPenalty, AttributeAction.UnarmedArmorPierce } },
        { AttributeList.Lethality, new AttributeAction[] { AttributeAction.MeleeDamage, AttributeAction.ThrowDistance, AttributeAction.MeleeArmorPierce } },
        { AttributeList.Critical, new AttributeAction[] { AttributeAction.UnarmedStun, AttributeAction.H2HCritDamage, AttributeAction.SlashStun } },
        { AttributeList.Athletics, new AttributeAction[] { AttributeAction.SprintSpeed, AttributeAction.BlockPower, AttributeAction.ResistKnockdown, AttributeAction.H2HSpeed } },
        { AttributeList.Strive, new AttributeAction[] { AttributeAction.TraumaRecovery, AttributeAction.KnockdownPower, AttributeAction.RecoilRecovery } },
        { AttributeList.Senses, new AttributeAction[] { AttributeAction.RangedCritDamage, AttributeAction.AimWalkSpeed, AttributeAction.ReloadSpeed, AttributeAction.RangedAccuracy } }
    };

    /// <summary>
    /// Defines which attributes certain bonus types affect. This saves you having to identify them.
    /// </summary>
    public static Dictionary<AttributeList, BonusType> StatBonusesByAttribute = new Dictionary<AttributeList, BonusType>
    {
        { AttributeList.Strength, BonusType.Stat_Strength },
        { AttributeList.Dexterity, BonusType.Stat_Dexterity },
        { AttributeList.Endurance, BonusType.Stat_Endurance },
        { AttributeList.Tactics, BonusType.Stat_Tactics },
        { AttributeList.Force, BonusType.Stat_Force },
        { AttributeList.Lethality, BonusType.Stat_Lethality },
        { AttributeList.Critical, BonusType.Stat_Critical },
        { AttributeList.Athletics, BonusType.Stat_Athletics },
        { AttributeList.Strive, BonusType.Stat_Strive },
        { AttributeList.Senses, BonusType.Stat_Senses },
    };

    /// <summary>
    /// A little lookup table to know which attribute is parent to an action.
    /// </summary>
    public static Dictionary<AttributeAction, AttributeList> AttributesByAction = new Dictionary<AttributeAction, AttributeList>();

    /// <summary>
    /// These are the only inputs of the sub attribute calculators; each of the six sub attributes
    /// combines one pair of them.
    /// </summary>
    public static AttributeList[] MainAttributes = new AttributeList[] { AttributeList.Strength, AttributeList.Endurance, AttributeList.Dexterity, AttributeList.Tactics };
    /// <summary>
    /// CalculateAllSubAttributes walks this array in order, but each sub attribute calculator reads
    /// only main attributes, so the order here does not change the results.
    /// </summary>
    public static AttributeList[] SubAttributes = new AttributeList[] { AttributeList.Force, AttributeList.Lethality, AttributeList.Critical, AttributeList.Athletics, AttributeList.Strive, AttributeList.Senses };

    /// <summary>
    /// Used to automate the creation of the Attributes By Action dictionary. Must be run after the ActionsByAttribute dictionary is populated.
    /// </summary>
    public static void DefineAttributesByAction()
    {
        // Clearing first lets the method be run again without Add throwing on keys left over from
        // an earlier run.
        AttributesByAction.Clear();

        // Inverts ActionsByAttribute. As the table stands, each of the 34 AttributeAction members
        // is listed under exactly one attribute, so every action ends up with exactly one parent.
        foreach (AttributeList attrib in ActionsByAttribute.Keys)
        {
            for (int i = 0; i < ActionsByAttribute[attrib].Length; i++)
            {
                // If an action were listed under two attributes, the first attribute reached while
                // enumerating the keys would keep it and later ones would be ignored.
                if (!AttributesByAction.ContainsKey(ActionsByAttribute[attrib][i]))
                {
                    AttributesByAction.Add(ActionsByAttribute[attrib][i], attrib);
                }
            }
        }
    }

    /// <summary>
    /// Default exponent for ReturnAttribExp. Being below 1 it flattens growth: 10 becomes about 7.9
    /// and 40 becomes about 27.7.
    /// </summary>
    static float AttributeExponent = 0.9f;
    /// <summary>
    /// Reference divisor that many action formulas compare an attribute against. For example,
    /// Intimidation at attribute 20 is 20 / 40 = 0.5.
    /// </summary>
    static float AttribMaxTypical = 40f;

    /// <summary>
    /// Each calculator receives the whole attribute dictionary and picks out its own parent
    /// attribute, so the dictionary must hold sub attributes as well as main ones.
    /// </summary>
    delegate float ActionDelegate(Dictionary<AttributeList, int> inAttribs);
    /// <summary>
    /// Null until DefineAttributeActionCalculations runs; PackageAttributeActionStats enumerates
    /// its keys and throws NullReferenceException before then.
    /// </summary>
    static Dictionary<AttributeAction, ActionDelegate> AttributeActions_FinalCalculator;

    /// <summary>
    /// On the final calculation, the architect takes any stats inside myAttributes that pertam to their attributes
    /// and also counts ominous purchase attribute boosts and any under-the-hood bonuses.
    /// The result might be a little odd, but provided our design is sound, it'll only be odd while the character is becoming exceptional
    /// and will become competent later down the road.
    /// For example, tampering with your movement speed while being under 8 Dex will have diminishing returns and may even be counter-intuitive.
    /// 
    /// Do note, however, that exponentiating attributes allows for the weakness of the character to decline rapidly while never completely
    /// removing the value of that attribute. This also means that status ailments WILL affect those those weak in a certain attribute 
    /// far more than they will the proficient.
    /// </summary>
    public static void DefineAttributeActionCalculations()
    {
        // Each lambda looks up its parent through AttributesByAction when it is invoked, not when
        // it is built, so DefineAttributesByAction only has to run before the first packaging
        // call. Most entries pass the parent value through ReturnAttribExp (x^0.9). MoveSpeed uses
        // 0.65: Dexterity 16 gives 16^0.65 ≈ 6.06, times 0.2 is 1.21, plus 6 is about 7.21.
        // ResistDizzy divides by 40 before exponentiating, so 40 gives exactly 1 and 20 gives
        // 0.5^0.9 ≈ 0.54. ReduceRecoil and RecoilRecovery divide a constant by the exponentiated
        // value, so they fall as it rises: ReduceRecoil is 5.75 at 1 and about 0.93 at 40.
        Dictionary<AttributeAction, ActionDelegate> actions = new Dictionary<AttributeAction, ActionDelegate>
        {
            { AttributeAction.WeaponSize, (inAttribs) => 
                 1.7f + inAttribs[AttributesByAction[AttributeAction.WeaponSize]] / 15f
            },

            { AttributeAction.Intimidation, (inAttribs) =>
                 inAttribs[AttributesByAction[AttributeAction.Intimidation]] / AttribMaxTypical
            },

            { AttributeAction.ShovePower, (inAttribs) =>
                 ReturnAttribExp(inAttribs[AttributesByAction[AttributeAction.ShovePower]]) * 1.25f
            },

            { AttributeAction.MoveSpeed, (inAttribs) =>
                 6f + ReturnAttribExp(inAttribs[AttributesByAction[AttributeAction.MoveSpeed]], 0.65f) * 0.2f
            },

            { AttributeAction.TacBarSize, (inAttribs) =>
                 ReturnAttribExp(inAttribs[AttributesByAction[AttributeAction.TacBarSize]])
            },

            { AttributeAction.KnockdownRecovery, (inAttribs) =>
                 180 - ReturnAttribExp(inAttribs[AttributesByAction[AttributeAction.KnockdownRecovery]]) * 3
            },

            { AttributeAction.WeaponSmallBonus, (inAttribs) =>
                 0.2f + ReturnAttribExp(inAttribs[AttributesByAction[AttributeAction.WeaponSmallBonus]]) / AttribMaxTypical * 2
            },

            { AttributeAction.ResistDizzy, (inAttribs) =>
                ReturnAttribExp(inAttribs[AttributesByAction[AttributeAction.ResistDizzy]] / AttribMaxTypical)
            },

            { AttributeAction.ResistShove, (inAttribs) =>
                 Mathf.Max(0, 1 - ReturnAttribExp(inAttribs[AttributesByAction[AttributeAction.ResistShove]]) / AttribMaxTypical)
            },

            { AttributeAction.EncumbranceCap, (inAttribs) =>
                 0.2f + ReturnAttribExp(inAttribs[AttributesByAction[AttributeAction.EncumbranceCap]])
            },

            { AttributeAction.TacBarRegen, (inAttribs) =>
                 1 + ReturnAttribExp(inAttribs[AttributesByAction[AttributeAction.TacBarRegen]]) / 75f
            },

            { AttributeAction.TacBarDamage, (inAttribs) =>
                 0.75f + ReturnAttribExp(inAttribs[AttributesByAction[AttributeAction.TacBarDamage]]) / AttribMaxTypical * 2
            },

            { AttributeAction.ReduceRecoil, (inAttribs) =>
                 0.75f + 5f / ReturnAttribExp(inAttribs[AttributesByAction[AttributeAction.ReduceRecoil]])
            },

            { AttributeAction.UnarmedDamage, (inAttribs) =>
                 ReturnAttribExp(inAttribs[AttributesByAction[AttributeAction.UnarmedDamage]]) * 0.2f
            },

            { AttributeAction.BluntStun, (inAttribs) =>
                ReturnAttribExp(inAttribs[AttributesByAction[AttributeAction.BluntStun]]) / AttribMaxTypical * 0.5f
            },

            { AttributeAction.WeaponBigPenalty, (inAttribs) =>
                ReturnAttribExp(inAttribs[AttributesByAction[AttributeAction.WeaponBigPenalty]]) / AttribMaxTypical / 2
            },

            { AttributeAction.UnarmedArmorPierce, (inAttribs) =>
                Mathf.Lerp(0.3f, 0.75f, ReturnAttribExp(inAttribs[AttributesByAction[AttributeAction.UnarmedArmorPierce]]) / AttribMaxTypical / 1.5f)
            },

            { AttributeAction.MeleeDamage, (inAttribs) =>
                ReturnAttribExp(inAttribs[AttributesByAction[AttributeAction.MeleeDamage]]) * 0.25f
            },

            { AttributeAction.ThrowDistance, (inAttribs) =>
                ReturnAttribExp(inAttribs[AttributesByAction[AttributeAction.ThrowDistance]]) + 15
            },

            { AttributeAction.MeleeArmorPierce, (inAttribs) =>
                Mathf.Lerp(0.3f, 0.75f, ReturnAttribExp(inAttribs[AttributesByAction[AttributeAction.MeleeArmorPierce]]) / AttribMaxTypical / 1.5f)
            },

            { AttributeAction.UnarmedStun, (inAttribs) =>
                ReturnAttribExp(inAttribs[AttributesByAction[AttributeAction.UnarmedStun]]) / AttribMaxTypical * 0.5f
            },

            { AttributeAction.H2HCritDamage, (inAttribs) =>
                1 + ReturnAttribExp(inAttribs[AttributesByAction[AttributeAction.H2HCritDamage]]) / AttribMaxTypical
            },

            { AttributeAction.SlashStun, (inAttribs) =>
                ReturnAttribExp(inAttribs[AttributesByAction[AttributeAction.SlashStun]]) / AttribMaxTypical * 0.125f
            },

            { AttributeAction.SprintSpeed, (inAttribs) =>
                1.25f + ReturnAttribExp(inAttribs[AttributesByAction[AttributeAction.SprintSpeed]]) * 0.01f
            },

            { AttributeAction.BlockPower, (inAttribs) =>
                Mathf.Lerp(1, 0.5f, 1 - ReturnAttribExp(inAttribs[AttributesByAction[AttributeAction.BlockPower]]) / AttribMaxTypical )
            },

            { AttributeAction.ResistKnockdown, (inAttribs) =>
                Mathf.Max(0, 1 - ReturnAttribExp(inAttribs[AttributesByAction[AttributeAction.ResistKnockdown]]) / AttribMaxTypical )
            },

            { AttributeAction.H2HSpeed, (inAttribs) =>
                1.2f + ReturnAttribExp(inAttribs[AttributesByAction[AttributeAction.H2HSpeed]]) * 0.015f
            },

            { AttributeAction.TraumaRecovery, (inAttribs) =>
                0.8f + ReturnAttribExp(inAttribs[AttributesByAction[AttributeAction.TraumaRecovery]]) / 30
            },

            { AttributeAction.KnockdownPower, (inAttribs) =>
                ReturnAttribExp(inAttribs[AttributesByAction[AttributeAction.KnockdownPower]]) / AttribMaxTypical
            },

            { AttributeAction.RecoilRecovery, (inAttribs) =>
                0.75f + 10f / ReturnAttribExp(inAttribs[AttributesByAction[AttributeAction.RecoilRecovery]])
            },

            { AttributeAction.RangedCritDamage, (inAttribs) =>
                1 + ReturnAttribExp(inAttribs[AttributesByAction[AttributeAction.RangedCritDamage]]) / AttribMaxTypical * 0.5f
            },

            { AttributeAction.AimWalkSpeed, (inAttribs) =>
                0.2f + ReturnAttribExp(inAttribs[AttributesByAction[AttributeAction.AimWalkSpeed]]) / AttribMaxTypical * 0.5f
            },

            { AttributeAction.ReloadSpeed, (inAttribs) =>
                0.125f + ReturnAttribExp(inAttribs[AttributesByAction[AttributeAction.ReloadSpeed]]) / AttribMaxTypical * 0.35f
            },

            { AttributeAction.RangedAccuracy, (inAttribs) =>
                1f - ReturnAttribExp(inAttribs[AttributesByAction[AttributeAction.RangedAccuracy]], 0.75f) / 16f
            }
        };

        // Once this is assigned, packaging yields one value per key. Several entries bound their
        // output. ResistShove and ResistKnockdown are floored at 0, which they reach once
        // attribute^0.9 reaches 40, first at attribute 61. BlockPower and both ArmorPierce entries
        // go through Mathf.Lerp, which clamps t to 0..1. BlockPower therefore stays within 0.5..1
        // (about 0.85 at 40), and armor pierce within 0.3..0.75 (about 0.51 at 40). RangedAccuracy
        // is 0.5 at 16, since 16^0.75 = 8.
        AttributeActions_FinalCalculator = actions;
    }

    /// <summary>
    /// Every member currently has a description, a parent in ActionsByAttribute and a calculator. A
    /// new member left without a calculator is missing from packaged results, and a calculator
    /// whose action has no parent throws KeyNotFoundException when invoked.
    /// </summary>
    public enum AttributeAction
    {
        WeaponSize,
        Intimidation,
        ShovePower,
        ResistDizzy,
        ResistShove,
        EncumbranceCap,
        MoveSpeed,
        TacBarSize,
        KnockdownRecovery,
        WeaponSmallBonus,
        TacBarRegen,
        TacBarDamage,
        ReduceRecoil,
        UnarmedDamage,
        BluntStun,
        WeaponBigPenalty,
        UnarmedArmorPierce,
        MeleeDamage,
        ThrowDistance,
        MeleeArmorPierce,
        UnarmedStun,
        H2HCritDamage,
        SlashStun,
        SprintSpeed,
        BlockPower,
        ResistKnockdown,
        H2HSpeed,
        TraumaRecovery,
        KnockdownPower,
        RecoilRecovery,
        RangedCritDamage,
        AimWalkSpeed,
        ReloadSpeed,
        RangedAccuracy
    }

    /// <summary>
    /// Applies the shared 0.9 exponent. With a positive exponent, 0 maps to 0 and 1 maps to 1, and
    /// a negative input with this fractional exponent gives NaN.
    /// </summary>
    static float ReturnAttribExp(float inAttribute)
    {
        return ReturnAttribExp(inAttribute, AttributeExponent);
    }

    /// <summary>
    /// The explicit-exponent overload is used only by MoveSpeed (0.65) and RangedAccuracy (0.75).
    /// </summary>
    static float ReturnAttribExp(float inAttribute, float inExponent)
    {
        return Mathf.Pow(inAttribute, inExponent);
    }

    public int ReturnFinalAttribute(Char_Data inOwner, AttributeAction inAction)
    {
        int baseVal = 0;
        int finalVal = baseVal;

        return finalVal;
    }

    /// <summary>
    /// Inspects the current attribute actions of the target object.
    /// </summary>
    public static float ReturnAttributeActionCalc(Target_Object inChar, AttributeAction inAction)
    {
        // Reads values already stored on the target rather than computing them, so nothing here
        // runs the calculators.
        return ReturnAttributeActionCalc(inChar.MyActionValues, inAction);
    }

    /// <summary>
    /// Inspects the current attribute actions of the character.
    /// </summary>

    public static float ReturnAttributeActionCalc(Char_Data inChar, AttributeAction inAction)
    {
        return ReturnAttributeActionCalc(inChar.myAttributeActionValues, inAction);
    }

    public static float ReturnAttributeActionCalc(Dictionary<AttributeAction, float> inList, AttributeAction inAction)
    {
        // Plain indexer: an action missing from the dictionary throws KeyNotFoundException instead
        // of returning a default.
        return inList[inAction];
    }

    /// <summary>
    /// Initializes a dictionary of all attribute actions.
    /// </summary>
    public static Dictionary<AttributeAction, float> PackageAttributeActionStats(Char_Data inDude)
    {
        // Without bonuses, the character's own myAttributes dictionary is passed straight through,
        // with no floor at 1.
        if (!inDude.HaveBonuses) {return PackageAttributeActionStats(inDude.myAttributes);}

        // With bonuses, a separate dictionary is built, so the character's stored attributes are
        // not changed.
        Dictionary<AttributeList, int> fixedAttribs = new Dictionary<AttributeList, int>();
        foreach (AttributeList att in inDude.myAttributes.Keys)
        {
            // Floors each value at 1. ReturnAttribExp of a negative value is NaN, and ReduceRecoil
            // and RecoilRecovery divide by the exponentiated value, which would be 0 at 0. For
            // example, a bonused Strength of -3 is packaged as 1.
            int bonusedValue = Mathf.Max(1, inDude.ReturnAttribute(att, true));
            fixedAttribs.Add(att, bonusedValue);
        }
        return PackageAttributeActionStats(fixedAttribs);
    }

	public static Dictionary<AttributeAction, float> PackageAttributeActionStats(Dictionary<AttributeList, int> inAttributes)
    {
        Dictionary<AttributeAction, float> result = new Dictionary<AttributeAction, float>();
        // The output holds exactly one entry per calculator key. All delegates read the same input
        // dictionary, which must contain every parent attribute, sub attributes included, or the
        // indexer throws KeyNotFoundException.
        foreach (AttributeAction act in AttributeActions_FinalCalculator.Keys)
        {
            result.Add(act, AttributeActions_FinalCalculator[act].Invoke(inAttributes));
        }
        return result;
    }

    delegate int SubAttributeDelegate(Dictionary<AttributeList, int> inAttributes);
    /// <summary>
    /// Null until DefineSubAttributeCalculations runs. Only the six sub attributes have entries, so
    /// CalculateSubAttribute throws KeyNotFoundException if it is asked for a main attribute.
    /// </summary>
    static Dictionary<AttributeList, SubAttributeDelegate> subAttributeCalc;

    public static void DefineSubAttributeCalculations()
    {
        // Each entry pairs two main attributes. CalculateSub gives the same result whichever way
        // round its arguments come, so the order within a pair does not matter.
        Dictionary<AttributeList, SubAttributeDelegate> calculations = new Dictionary<AttributeList, SubAttributeDelegate>
        {
            { AttributeList.Force, (inAttributes) => CalculateSub(inAttributes[AttributeList.Strength], inAttributes[AttributeList.Endurance]) },
            { AttributeList.Lethality, (inAttributes) => CalculateSub(inAttributes[AttributeList.Strength], inAttributes[AttributeList.Dexterity])},
            { AttributeList.Critical, (inAttributes) => CalculateSub(inAttributes[AttributeList.Strength], inAttributes[AttributeList.Tactics])},
            { AttributeList.Athletics, (inAttributes) => CalculateSub(inAttributes[AttributeList.Endurance], inAttributes[AttributeList.Dexterity])},
            { AttributeList.Strive, (inAttributes) => CalculateSub(inAttributes[AttributeList.Endurance], inAttributes[AttributeList.Tactics])},
            { AttributeList.Senses, (inAttributes) => CalculateSub(inAttributes[AttributeList.Dexterity], inAttributes[AttributeList.Tactics])}
        };

        subAttributeCalc = calculations;
    }

    /// <summary>
    /// Invokes the sub attribute calculation delegate based on the given sub attribute. Only works on sub attributes.
    /// </summary>
    public static int CalculateSubAttribute(Dictionary<AttributeList, int> inAttributes, AttributeList inAttribute)
    {
        return subAttributeCalc[inAttribute].Invoke(inAttributes);
    }

    /// <summary>
    /// Recalculates all sub attributes (no bonuses).
    /// </summary>
    public static void CalculateAllSubAttributes(Dictionary<AttributeList, int> inAttributes)
    {
        // Updates the caller's dictionary in place and reads only main attributes, so all four
        // must already be present.
        for (int i = 0; i < SubAttributes.Length; i++)
        {
            AttributeList sub = SubAttributes[i];
            if (!inAttributes.ContainsKey(sub))
            { inAttributes.Add(sub, 1); }
            // Sub attributes are replaced rather than added to, so calling this again after main
            // attributes change gives fresh values.
            inAttributes[sub] = CalculateSubAttribute(inAttributes, sub);
        }
    }

    /// <summary>
    /// Calculates sub attributes. We tried a few different things, but this is the smoothest.
    /// If one attribute is 40, and the other is 10, we will get 21.
    /// </summary>
    public static int CalculateSub(int val0, int val1)
    {
        // Sorting the pair into lower and upper makes the formula symmetric, and the float copies
        // let Pow work on the gap between them.
        float lower = Mathf.Min(val0, val1) * 1f;
        float upper = Mathf.Max(val0, val1) * 1f;
        float diff = upper - lower;
        // Equal inputs skip the formula, which would otherwise give lower + 0 - 1, one below both
        // inputs.
        if (lower == upper) { return val0; }

        // For unequal integers the gap is at least 1, and gap^0.75 lies between 1 and the gap, so
        // the floored result stays between the lower value and one below the upper. For example,
        // 12 and 8: gap 4, 4^0.75 ≈ 2.83, 8 + 2.83 - 1 = 9.83, floored to 9. The pair 9 and 8
        // gives 8.
        return Mathf.FloorToInt(lower + (Mathf.Pow(diff, 0.75f)) - 1);
    }

    /// <summary>
    /// Initializes and returns a dictionary of XP Values for every XP Type.
    /// </summary>
    public static Dictionary<XP.Types, XP> InitXPDictionary()
    {
        // Passing null makes the overload below create a new dictionary and fill it with every XP
        // type.
        return InitXPDictionary(null);
    }

    public static Dictionary<XP.Types, XP> InitXPDictionary(Dictionary<XP.Types, XP> inXP)
    {
        if (inXP == null) { inXP = new Dictionary<XP.Types, XP>(); }
        HashSet<XP.Types> existing = new HashSet<XP.Types>();
        // Which types already exist is read from each stored XP's myType, not from the dictionary
        // keys.
        foreach (XP xp in inXP.Values) { existing.Add(xp.myType); }

        // Adds a new XP for each enum value not yet present and leaves existing entries as they
        // are; the same dictionary object is returned.
        foreach (XP.Types t in Enum.GetValues(typeof(XP.Types)))
        {
            if (!existing.Contains(t))
            {
                inXP.Add(t, new XP(t));
            }
        }
        return inXP;
    }

    public static Dictionary<XP.Types, float> InitWaveXPDictionary(Dictionary<XP.Types, float> inXP)
    {
        if (inXP == null) { inXP = new Dictionary<XP.Types, float>(); }

        // Fills each missing XP type with a weight of 0 and keeps existing weights; a null input
        // yields a full dictionary of zeros.
        foreach (XP.Types t in Enum.GetValues(typeof(XP.Types)))
        {
            if (!inXP.ContainsKey(t))
            {
                inXP.Add(t, 0);
            }
        }
        return inXP;
    }


    public static float ReturnDifficultyBonus(GameDifficulty inDifficulty)
    {
        float diff = 0.15f;
        // The result rises by 0.15 per position of the difficulty in Stage_Manager's array: index
        // 0 gives 0.85, index 1 gives 1.0 and index 2 gives 1.15. A difficulty not in the array
        // has IndexOf -1, which gives 0.7.
        return 1 - diff + (diff * new List<GameDifficulty>(Stage_Manager.ReturnDifficultyArray()).IndexOf(inDifficulty));
    }

    public static float ReturnSkewedAcroXP(float inVal, Target_Object inEarner)
    {
        // inVal is scaled by a factor that depends only on the earner's acrobatic skill. Skill
        // 0 gives lerp(4, 1, 0.5) = 2.5, skill 3 gives 1.0, and higher skill tends towards 0.5.
        return inVal * Mathf.Lerp(4f / (1 + inEarner.coreSkill_Acrobatic), 1f, 0.5f);
    }

    /// <summary>
    /// Used to take the collective weighted value of all types of XP and convert them to raw values that are added directly to the player.
    /// </summary>
    public static Dictionary<XP.Types, int> ConvertWeightedXP(Dictionary<XP.Types, float> inWeightedXP, int totalXP, Char_Data inBuyer)
    {
        // Penalizes the player based on their weakness, halving the weight of XP of that type.
        if (inBuyer.Skill_Weakness == Catalog_Skills.SkillGroups.Acrobatic && inWeightedXP.ContainsKey(XP.Types.Acrobatic)) { inWeightedXP[XP.Types.Acrobatic] /= 2; }
        if (inBuyer.Skill_Weakness == Catalog_Skills.SkillGroups.Melee && inWeightedXP.ContainsKey(XP.Types.Melee)) { inWeightedXP[XP.Types.Melee] /= 2; }
        if (inBuyer.Skill_Weakness == Catalog_Skills.SkillGroups.Ranged && inWeightedXP.ContainsKey(XP.Types.Ranged)) { inWeightedXP[XP.Types.Ranged] /= 2; }
        // The NONE skill group is matched to the Unarmed XP type, here and in the focus checks
        // below.
        if (inBuyer.Skill_Weakness == Catalog_Skills.SkillGroups.NONE && inWeightedXP.ContainsKey(XP.Types.Unarmed)) { inWeightedXP[XP.Types.Unarmed] /= 2; }

        // Boosts the player based on their focus, weighting XP of that type 25% more.
        if (inBuyer.Skill_Focus == Catalog_Skills.SkillGroups.Acrobatic && inWeightedXP.ContainsKey(XP.Types.Acrobatic)) { inWeightedXP[XP.Types.Acrobatic] *= 1.25f; }
        // A type that is both weakness and focus is first halved and then raised, so a weight of 1
        // ends at 0.625.
        if (inBuyer.Skill_Focus == Catalog_Skills.SkillGroups.Melee && inWeightedXP.ContainsKey(XP.Types.Melee)) { inWeightedXP[XP.Types.Melee] *= 1.25f; }
        if (inBuyer.Skill_Focus == Catalog_Skills.SkillGroups.Ranged && inWeightedXP.ContainsKey(XP.Types.Ranged)) { inWeightedXP[XP.Types.Ranged] *= 1.25f; }
        if (inBuyer.Skill_Focus == Catalog_Skills.SkillGroups.NONE && inWeightedXP.ContainsKey(XP.Types.Unarmed)) { inWeightedXP[XP.Types.Unarmed] *= 1.25f; }

        // The weight changes above were written into the caller's dictionary, so the caller sees
        // the adjusted values afterwards, and the log below reports them.
        float totalWeight = 0;
        foreach (XP.Types t in inWeightedXP.Keys)
        { totalWeight += inWeightedXP[t]; }

        // With no weight at all, the four main types get random weights so the shares below have a
        // nonzero total; these keys are written into the caller's dictionary and added if absent.
        if (totalWeight == 0)
        {
            inWeightedXP[XP.Types.Unarmed] = PriteVan.randNum(100);
            inWeightedXP[XP.Types.Melee] = PriteVan.randNum(100);
            inWeightedXP[XP.Types.Ranged] = PriteVan.randNum(100);
            inWeightedXP[XP.Types.Acrobatic] = PriteVan.randNum(100);

            totalWeight = inWeightedXP[XP.Types.Unarmed] + inWeightedXP[XP.Types.Melee] + inWeightedXP[XP.Types.Ranged] + inWeightedXP[XP.Types.Acrobatic];
        }

        Dictionary<XP.Types, int> result = new Dictionary<XP.Types, int>();
        // xpPool keeps the original total for computing each share, while totalXP is reused as the
        // amount still left to hand out.
        int xpPool = totalXP;

        foreach (XP.Types t in inWeightedXP.Keys)
        {
            // Each share is floored. For example, 100 XP with weights Melee 3 and Ranged 1 gives
            // 75 and 25; three equal weights give 33 each with 1 left over.
            int amt = Mathf.FloorToInt(xpPool * (inWeightedXP[t] / totalWeight));
            // A type whose floored share is 0 is left out of the result, and its fraction ends up
            // in the remainder.
            if (amt > 0)
            {
                result.Add(t, amt);
                totalXP -= amt;
            }
            else if (amt < 0) // This shouldn't be possible since the weight value is never negative, but we'll test this instead of just ignoring it!
            {
                Debug.LogError("Negative XP for " + t + "!!! (" + amt + ")");
            }
        }

        // In the event that there's a remainder, we just give it to a random element on the list.
        if (totalXP > 0 && result.Keys.Count > 0)
        {
            // The whole remainder goes to one type chosen from those that already received XP; if
            // no type received any, the remainder is not given out.
            XP.Types randXP = PriteVan.RandomElement(new List<XP.Types>(result.Keys));
            result[randXP] += totalXP;
        }

        // Builds a log line such as " Melee[75] Ranged[25]" that lists each awarded type and its
        // amount.
        string details = "";
        foreach (XP.Types t in result.Keys)
        {
            details += " " + t.ToString() + "[" + result[t] + "]";
        }

        // The "Types in" count includes every weighted key, including any added by the random
        // fallback, so it can exceed "Types out" when some shares floored to zero.
        Debug.Log("Gained:" + details + " (Types in: " + inWeightedXP.Count + ", Types out: " + result.Count + ") // Total Weighted XP was " + totalWeight);
        return result;
    }
}
