/*
 * Defines one skill card and its place in a skill tree: its sort key, its prerequisite list, and
 * the focus and weakness checks against a character. Core skills are ranked by CoreRank and
 * chained in order, while non-core skills depend on the core skill at their Tier index.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class StatCard_Skill : StatCard_Base
{
    public string Instructions;
    public int Tier;
    public int Category;
    public StatCard_SkillTree SkillTree;
    public StatCard_Skill[] PreReqSkills = new StatCard_Skill[1];
    public int XP_Cost;
    public SkillsList Skill;

    public bool SkillUnavailable;

    public bool ProficientOnly;
    public int CoreRank = -1;
    public bool PrioritySkill = false;

    public float ReturnSortOrder()
    {
        // The key is Tier plus a tenth per Category, replaced by the core index for core skills,
        // then offset by a band for the tree name. A tier 2, category 3 skill in a Melee tree
        // sorts at 2 + 0.3 + 2000 = 2002.3.
        float result = Tier;
        result += Category * 0.1f;
        if (ReturnAmCore()) //override
        {
            result = SkillTree.CoreSkills.IndexOf(this);
        }
        if (SkillTree.name.Contains("Unarmed"))
        {
            result += 1000;
        }
        else if (SkillTree.name.Contains("Melee"))
        {
            result += 2000;
        }
        else if (SkillTree.name.Contains("Ranged"))
        {
            result += 3000;
        }
        else if (SkillTree.name.Contains("Acrobatic"))
        {
            result += 4000;
        }
        else
        {
            result += 5000;
        }
        return result;
    }

    public bool ReturnAmCore()
    {
        return (CoreRank > -1);
    }

    public List<StatCard_Skill> ReturnPrerequisites()
    {
        HashSet<StatCard_Skill> result = new HashSet<StatCard_Skill>();
        if (ReturnAmCore())
        {
            // A rank 0 core skill has no core prerequisite, and rank n requires CoreSkills[n-1]. A
            // non-core skill requires CoreSkills[Tier], so its Tier must be a valid index into
            // that list.
            if (CoreRank > 0)
            {
                result.Add(SkillTree.CoreSkills[(CoreRank - 1)]);
            }
        }
        else
        {
            result.Add(SkillTree.CoreSkills[Tier]);
        }
        foreach (StatCard_Skill n in PreReqSkills)
        {
            // The Unity object check skips empty or destroyed entries, such as the one empty slot
            // the default array starts with.
            if (n)
            {
                result.Add(n);
            }
        }
        return new List<StatCard_Skill>(result);
    }

    public bool ReturnQualified_Focus(Char_Data inDude)
    {
        return (!ProficientOnly || inDude.Skill_Focus == SkillTree.Group);
    }
    public bool ReturnQualified_Weakness(Char_Data inDude)
    {
        // A character whose weakness is this tree's group qualifies only for skills below the tier
        // of the tree's last core skill.
        return (inDude.Skill_Weakness != SkillTree.Group || Tier < SkillTree.CoreSkills[(SkillTree.CoreSkills.Count - 1)].Tier);
    }

    public static List<StatCard_Skill> ReturnCardsFromSkills(List<SkillsList> inSkills)
    {
        List<StatCard_Skill> result = new List<StatCard_Skill>(StatCard_Base.ReturnAllCardsByType<StatCard_Skill>());
        result.RemoveAll(o => !inSkills.Contains(o.Skill));
        return result;
    }
}
