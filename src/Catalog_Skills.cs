/*
 * Builds static skill lookup tables and applies skill purchases to a character.
 * DefineAllSkillPrerequisites must run before anything reads allSkills, coreSkillsByGroup or
 * skillsByPrereq_Core. It wraps each Core-tree card in Skill_Data, maps every prerequisite card to
 * the cards that depend on it, and gathers core cards per group sorted by CoreRank.
 * ReturnHaveSkillPrereq and ReturnHaveSkillCostXP decide whether a character can take a card.
 * BuySkill then spends XP, records the card through AddSkill and queues attribute increases. The
 * corpus helpers turn core skill levels into a count of corpus blocks.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class Catalog_Skills
{
    /// <summary>
    /// Null until DefineAllSkillPrerequisites fills it; ConvertCardsToSkills searches it by card
    /// name.
    /// </summary>
    public static List<Skill_Data> allSkills;

    /// <summary>
    /// Keys are the groups from ReturnAllSkillGroups, so NONE is never a key; values hold separate
    /// Skill_Data copies of core cards only, sorted ascending by CoreRank.
    /// </summary>
    public static Dictionary<Catalog_Skills.SkillGroups, List<Skill_Data>> coreSkillsByGroup;
    /// <summary>
    /// Maps a card to the cards that require it, including the implied core-tier requirement; every
    /// card in allSkills gets a key, even with an empty list.
    /// </summary>
    public static Dictionary<StatCard_Skill, List<StatCard_Skill>> skillsByPrereq_Core;

    /// <summary>
    /// Array position matters: ReturnCoreSkillLevel reads index i as core level i + 1.
    /// </summary>
    public static SkillsList[] CoreSkillGroup_Acrobatic = new[] { SkillsList.Acrobatic1, SkillsList.Acrobatic2, SkillsList.Acrobatic3 };
    public static SkillsList[] CoreSkillGroup_Ranged = new[] { SkillsList.Ranged1, SkillsList.Ranged2, SkillsList.Ranged3 };
    public static SkillsList[] CoreSkillGroup_Melee = new[] { SkillsList.Melee1, SkillsList.Melee2, SkillsList.Melee3 };
    public static SkillsList[] CoreSkillGroup_Unarmed = new[] { SkillsList.Unarmed1, SkillsList.Unarmed2, SkillsList.Unarmed3 };

    /// <summary>
    /// NONE (-1) stands for no focus or weakness and is excluded from ReturnAllSkillGroups.
    /// </summary>
    public enum SkillGroups
    { 
        Unarmed,
        Melee,
        Ranged,
        Acrobatic,
        NONE = -1
    }
     
    public static List<SkillGroups> ReturnAllSkillGroups()
    {
        // Removes NONE from the enum values, so callers iterate real groups only.
        return new List<SkillGroups>(
            PriteVan.ReturnEnumArray<SkillGroups>()).FindAll(o => o != SkillGroups.NONE);
    }
    /// <summary>
    /// Any category not listed falls through to Ranged, and None is treated the same as Unarmed.
    /// </summary>
    public static SkillGroups ReturnSkillGroupByWeaponCategory(WeaponCategories inCat)
    {
        switch (inCat)
        {
            case WeaponCategories.Melee:
                return SkillGroups.Melee;
            case WeaponCategories.Thrown:
                return SkillGroups.Acrobatic;
            case WeaponCategories.Unarmed:
                return SkillGroups.Unarmed;
            case WeaponCategories.None:
                return SkillGroups.Unarmed;
            default:
                return SkillGroups.Ranged;
        }
    }

    public static void DefineAllSkillPrerequisites()
    {
        // All three tables are recreated here, so calling this again discards earlier contents.
        skillsByPrereq_Core = new Dictionary<StatCard_Skill, List<StatCard_Skill>> { };

        coreSkillsByGroup = new Dictionary<SkillGroups, List<Skill_Data>>();
        foreach (var cGroup in ReturnAllSkillGroups())
        {
            coreSkillsByGroup.Add(cGroup, new List<Skill_Data>());
        }

        allSkills = new List<Skill_Data>();
        foreach (var card in StatCard_Base.ReturnAllSkills(Catalog_Skills.SkillTreeTypes.Core))
        {
            allSkills.Add(new Skill_Data(card));
        }

        ///Fill in the prereq-dependent list
        List<StatCard_Skill> prereqs = new List<StatCard_Skill>();
        foreach (var skill in allSkills)
        {
            // Guarantees a key for every card even when nothing depends on it.
            if (!skillsByPrereq_Core.ContainsKey(skill.myCard))
            {
                skillsByPrereq_Core.Add(skill.myCard, new List<StatCard_Skill>());
            }

            // The list is reused across iterations, so it must be cleared before each card.
            prereqs.Clear();
            prereqs.AddRange(skill.myCard.PreReqSkills);
            // A non-core card implicitly needs the core skill at its own Tier index; a core card
            // at Tier t needs CoreSkills[t - 1], e.g. Tier 2 needs CoreSkills[1], and a Tier 0
            // core card needs nothing extra.
            if (!skill.myCard.ReturnAmCore())
            {
                prereqs.Add(skill.myCard.SkillTree.CoreSkills[skill.myCard.Tier]);
            }
            else
            {
                if (skill.myCard.Tier > 0)
                {
                    prereqs.Add(skill.myCard.SkillTree.CoreSkills[skill.myCard.Tier - 1]);
                }
            }

            for (int j = 0; j < prereqs.Count; j++)
            {
                // Null entries in PreReqSkills are skipped rather than used as keys.
                if (prereqs[j] == null)
                {
                    continue;
                }
                if (skillsByPrereq_Core.ContainsKey(prereqs[j]))
                {
                    skillsByPrereq_Core[prereqs[j]].Add(skill.myCard);
                }
                else
                {
                    // A prerequisite may not be one of allSkills, so its key is created on first
                    // use.
                    skillsByPrereq_Core.Add(prereqs[j], new List<StatCard_Skill>() { skill.myCard });
                }
            }

            ///We also want to fill in coreSkillsByGroup them here
            if (skill.myCard.ReturnAmCore())
            {
                // A fresh Skill_Data is made here, distinct from the instance stored in allSkills.
                coreSkillsByGroup[skill.myCard.SkillTree.Group].Add(new Skill_Data(skill.myCard));
            }
        }

        ///Sort them
        foreach (var group in coreSkillsByGroup.Keys)
        {
            // Sorts each group ascending by CoreRank.
            coreSkillsByGroup[group].Sort((a, b) => { return a.myCard.CoreRank.CompareTo(b.myCard.CoreRank); });
        }

    }

    /// <summary>
    /// Linear search over Origin-tree cards that returns the first card with the given skill, or
    /// null if none matches.
    /// </summary>
    public static StatCard_Skill ReturnOriginSkill(SkillsList inSpecial)
    {
        foreach(var card in StatCard_Base.ReturnAllSkills(Catalog_Skills.SkillTreeTypes.Origin))
        {
            if(card.Skill == inSpecial)
            {
                return card;
            }
        }
        return null;
    }

    /// <summary>
    /// Result order: owned gives Have before any other check, a failed focus or weakness check
    /// gives Invalid, core plus all listed prerequisites gives Ready, partial progress gives Next,
    /// and nothing gives Invalid.
    /// </summary>
    public static UI_Skills.SkillIcon.StepsOfOwnership ReturnHaveSkillPrereq(StatCard_Skill inCard, Char_Data inChar)
    {
        int skillReqsFulfilled = 0;

        ///Have
        if(inChar.mySkills.Contains(inCard.Skill) || inChar.mySpecialTraits.Contains(inCard.Skill))
        {
            return UI_Skills.SkillIcon.StepsOfOwnership.Have;
        }

        ///Focus and weakness checks
        if (!inCard.ReturnQualified_Focus(inChar) || !inCard.ReturnQualified_Weakness(inChar))
        {
            return UI_Skills.SkillIcon.StepsOfOwnership.Invalid;
        }

        ///Just prereqs
        foreach (var card in inCard.PreReqSkills)
        {
            // A null prerequisite counts as met; the others are matched by card name against
            // mySkillCards.
            if (card == null || inChar.mySkillCards.Contains(card.name))
            {
                skillReqsFulfilled++;
            }
        }

        // Core is satisfied when the tree has no core skills, when this card is the first core
        // skill, or when the character holds the implied core card: CoreSkills[Tier] for non-core
        // cards and CoreSkills[Tier - 1] for core cards.
        bool haveCore = inCard.SkillTree.CoreSkills.Count == 0 ||
                        inCard == inCard.SkillTree.CoreSkills[0] ||
                        inChar.mySkills_Cards.Contains(inCard.SkillTree.CoreSkills[inCard.Tier - (inCard.ReturnAmCore() ? 1 : 0)]);


        // Example: two prerequisites with one owned and haveCore false gives a count of 1, which
        // is not Ready, so the result is Next.
        if (haveCore && skillReqsFulfilled == inCard.PreReqSkills.Length)
        {
            return UI_Skills.SkillIcon.StepsOfOwnership.Ready;
        }
        else if (haveCore || skillReqsFulfilled > 0)
        {
            return UI_Skills.SkillIcon.StepsOfOwnership.Next;
        }
        else
        {
            return UI_Skills.SkillIcon.StepsOfOwnership.Invalid;
        }
    }
    /// <summary>
    /// Every XP type of the tree must hold at least the full XP_Cost; the cost is not split across
    /// types.
    /// </summary>
    public static bool ReturnHaveSkillCostXP (StatCard_Skill inCard, Char_Data inChar)
    {
        foreach (var xpType in inCard.SkillTree.XP_Type)
        {
            if (!inChar.HaveXP(xpType, inCard.XP_Cost))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Three parallel collections are updated together; BuySkill relies on mySkillCards to reject
    /// duplicates.
    /// </summary>
    public static void AddSkill(Char_Data inChar, StatCard_Skill inCard)
    {
        inChar.mySkillCards.Add(inCard.name);
        inChar.mySkills.Add(inCard.Skill);
        inChar.mySkills_Cards.Add(inCard);
    }
    public static bool BuySkill(Char_Data inChar, StatCard_Skill inCard, bool addPendingAttributeIncrease, bool spendXP, bool recalculateLevel, bool recalculateCorpus)
    {
        // An already owned card name returns false with nothing changed; XP is only checked when
        // spendXP is true.
        if ((spendXP && !ReturnHaveSkillCostXP(inCard, inChar)) || inChar.mySkillCards.Contains(inCard.name))
        {
            return false;
        }

        if (spendXP)
        {
            foreach (XP.Types xp in inCard.SkillTree.XP_Type)
            {
                // Each XP type of the tree is charged the full XP_Cost.
                inChar.myXP[xp].SpendXP(inCard.XP_Cost);
            }
        }

        AddSkill(inChar, inCard);

        // The level is recalculated once the skill is added.
        if (recalculateLevel)
        {
            inChar.CalculateLevel();
        }

        // Only trees with attributes queue an increase, and the weakness group gets none.
        if (addPendingAttributeIncrease && inCard.SkillTree.Attributes.Length > 0)
        {
            if (inCard.SkillTree.Group != inChar.Skill_Weakness)
            {
                // The pending list is created lazily if it is null.
                inChar.pendingAttributeIncrease = inChar.pendingAttributeIncrease ?? new List<AttributeIncrease>();


                // A focus-group skill grants 2 and any other skill grants 1.
                int increaseValue = inCard.SkillTree.Group == inChar.Skill_Focus ? 2 : 1;
                // With the Sturdy origin trait the increase is limited to Strength and Endurance.
                inChar.pendingAttributeIncrease.Add(Career_Data.HaveOriginTrait(SkillsList.Sturdy, inChar) ? 
                    new AttributeIncrease(new List<AttributeList> { AttributeList.Strength, AttributeList.Endurance }, inCard, increaseValue) :
                    new AttributeIncrease(inCard, increaseValue));
            }
        }

        // Only core cards affect corpus progression, so other cards skip the reset.
        if (recalculateCorpus && inCard.ReturnAmCore())
        {
            ///Update their corpus blocks to reflect the new core skill progression
            inChar.ResetCorpus_CampaignCharacter(true);
        }
        
        return true;
    }
    /// <summary>
    /// A missing attribute is added at 0 before the increase, so the first increase sets the value
    /// outright.
    /// </summary>
    public static void AddAttribute(Char_Data inChar, AttributeList inAttribute, int inIncrease)
    {
        if (!inChar.myAttributes.ContainsKey(inAttribute))
        {
            inChar.myAttributes.Add(inAttribute, 0);
        }

        inChar.myAttributes[inAttribute] += inIncrease;
    }
    public static void AddAttribute_Random(Char_Data inChar, StatCard_Skill inCard)
    {
        // Picks one of the tree's attributes at random and applies the amount from
        // AttributeIncrease.ReturnAttributeValueBySkill.
        AddAttribute(inChar, inCard.SkillTree.Attributes.RandomElement(), AttributeIncrease.ReturnAttributeValueBySkill(inCard));
    }
    /// <summary>
    /// Names not found in allSkills are logged and skipped, and duplicate skills collapse in the
    /// returned set.
    /// </summary>
    public static HashSet<SkillsList> ConvertCardsToSkills(List<string> inCards)
    {
        List<StatCard_Skill> cards = new List<StatCard_Skill>();
        foreach(string card in inCards)
        {
            Skill_Data sCard = allSkills.Find(o => o.myCardName == card);
            if(sCard != null)
            {
                cards.Add(sCard.myCard);
            }
            else
            {
                Debug.LogWarning("Tried to add skill " + card + ", skipping it!");
            }
        }

        HashSet<SkillsList> retVal = new HashSet<SkillsList>(); 
        foreach(StatCard_Skill card in cards)
        {
            retVal.Add(card.Skill);
        }

        return retVal;
    }
    public static List<string> ConvertSkillsToCardNames(List<StatCard_Skill> inSkills)
    {
        List<string> retVal = new List<string>();
        foreach(var skill in inSkills)
        {
            retVal.Add(skill.name);
        }

        return retVal;
    }
    public static List<StatCard_Skill> ConvertSkillsToCards(HashSet<SkillsList> inSkills)
    {
        // Starts from every skill card and keeps those whose Skill is in the set, so several cards
        // sharing one skill are all returned.
        List<StatCard_Skill> retVal = new List<StatCard_Skill>(StatCard_Base.ReturnAllCardsByType<StatCard_Skill>());
        retVal.RemoveAll(o => !inSkills.Contains(o.Skill));

        return retVal;
    }

    public static SkillsList[] ReturnCoreSkillsByGroup(SkillGroups inSkillGroup)
    {
        switch(inSkillGroup)
        {
            case SkillGroups.Acrobatic:
                return CoreSkillGroup_Acrobatic;
            case SkillGroups.Ranged:
                return CoreSkillGroup_Ranged;
            case SkillGroups.Melee:
                return CoreSkillGroup_Melee;
            case SkillGroups.Unarmed:
                return CoreSkillGroup_Unarmed;
            default:
                // NONE or an unknown group yields an empty array, which makes ReturnCoreSkillLevel
                // return 0.
                return new SkillsList[] { };
        }
    }
    public static Health_Manager.CorpusBlock[] ReturnCorpusBySkill(Char_Data inChar)
    {
        Health_Manager.CorpusBlock[] retVal;
        // The Replicate origin trait always gets exactly one block, whatever the skill levels.
        if(Career_Data.HaveOriginTrait(SkillsList.Replicate, inChar))
        {
            retVal = new Health_Manager.CorpusBlock[1];
        }
        else
        {
            retVal = new Health_Manager.CorpusBlock[Catalog_Skills.CalculateTotalCorpusBlocks(inChar)];
        }

        for (int i = 0; i < retVal.Length; i++)
        {
            // Every block is built from the card's first CorpusBlocks entry, or the default player
            // corpus when that entry is null.
            retVal[i] = Health_Manager.ReturnCorpus(inChar.myCard.CorpusBlocks[0] ?? Health_Manager.DefaultPlayerCorpus);
        }
        return retVal;
    }
    public static int CalculateTotalCorpusBlocks(Char_Data inChar)
    {
        List<SkillGroups> allGroups;
        // With a focus and no Hungry trait, only the focus group counts; Hungry counts every group
        // except the weakness; with no focus, all four groups count.
        if (inChar.Skill_Focus != SkillGroups.NONE)
        {
            allGroups = !Career_Data.HaveOriginTrait(SkillsList.Hungry, inChar) ?
                new List<SkillGroups> { inChar.Skill_Focus } :
                new List<SkillGroups> { SkillGroups.Acrobatic, SkillGroups.Melee, SkillGroups.Ranged, SkillGroups.Unarmed }.FindAll(o => o != inChar.Skill_Weakness);
        }
        else
        {
            allGroups = new List<SkillGroups> { SkillGroups.Acrobatic, SkillGroups.Melee, SkillGroups.Ranged, SkillGroups.Unarmed };
        }


        int val = 0;
        foreach(var groups in allGroups)
        {
            var skills = ReturnCoreSkillsByGroup(groups);
            // Hungry sums the group levels, otherwise the highest level wins; e.g. with no focus,
            // Melee 2 and Ranged 3 give 5 under Hungry and 3 otherwise, before the final +1.
            if (Career_Data.HaveOriginTrait(SkillsList.Hungry, inChar))
            {
                val += ReturnCoreSkillLevel(inChar, skills);
            }
            else
            {
                val = Mathf.Max(val, ReturnCoreSkillLevel(inChar, skills));
            }
        }

        ///Also update their scale
        if(Career_Data.HaveOriginTrait(SkillsList.Hungry, inChar))
        {
            // Scale grows 0.04 per summed level, e.g. 5 levels adds 0.2; this method therefore
            // changes the character as a side effect.
            inChar.myScale = inChar.myCard.Scale + (val * 0.04f);

            // The combatant may be absent, so its scale is reset only when one exists.
            if(inChar.ReturnMyCombatant())
            {
                inChar.ReturnMyCombatant().ResetScale();
            }
        }

        ///Account for the first CorpusBlock that all characters get
        ++val;
        return val;
    }
    public static int ReturnCoreSkillLevel(Char_Data inChar, SkillsList[] inList)
    {
        // Scans from the highest tier down and returns the first owned one, so owning only tier 3
        // still gives level 3.
        for (int i = inList.Length - 1; i >= 0; --i)
        {
            if (Stats_Manager.HaveSkill(inChar, inList[i]))
            {
                return i + 1;
            }
        }

        return 0;
    }
    public static bool ReturnSkillApplies_Riposte(Target_Object inChar, DamageType inDmgType, DamageSource inDmgSource)
    {
        // Applies only to slashing melee damage against a combatant with buff_IgnoreArmorEdged;
        // the Unity object checks fail on a missing target or combatant.
        return inChar && inDmgType == DamageType.Slashing && inDmgSource == DamageSource.Melee && inChar.myType_Combatant && inChar.myType_Combatant.buff_IgnoreArmorEdged;
    }

    public enum SkillTreeTypes
    {
        Core,
        Origin,
        Extension,
        Apotheosis
    }
    public enum Categories_Apoth
    {
        DO_THIS,
    }
}
