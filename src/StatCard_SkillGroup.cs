/*
 * Editor helper that expands a skill group's Skills to include every prerequisite chain, leaving
 * out skills already supplied by borrowed groups.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class StatCard_SkillGroup : StatCard_Base
{
    public SkillsList[] Skills = new SkillsList[0];
    public StatCard_SkillGroup[] BorrowedGroups = new StatCard_SkillGroup[0];

    
    public void FillInPrereqsForEditor()
    {
        HashSet<StatCard_Skill> debugChecked = new HashSet<StatCard_Skill>();
        List<StatCard_SkillGroup> debugCheck = new List<StatCard_SkillGroup>();
        // A breadth-first walk over the borrowed groups and the groups they borrow in turn.
        // checkedGroups stops cycles and repeats, and every skill those groups list goes into
        // debugChecked.
        HashSet<StatCard_SkillGroup> checkedGroups = new HashSet<StatCard_SkillGroup>();
        debugCheck.AddRange(BorrowedGroups);
        while (debugCheck.Count > 0)
        {
            StatCard_SkillGroup currentGroup = debugCheck[0];
            debugCheck.RemoveAt(0);
            if (!checkedGroups.Add(currentGroup))
            {
                continue;
            }
            debugChecked.UnionWith(StatCard_Skill.ReturnCardsFromSkills(new List<SkillsList>(currentGroup.Skills)));
            if (currentGroup.BorrowedGroups.Length > 0)
            {
                debugCheck.AddRange(currentGroup.BorrowedGroups);
                // Newly queued groups that were already checked are dropped after the current one
                // is marked.
                debugCheck.RemoveAll(o => checkedGroups.Contains(o));
            }
        }

        List <StatCard_Skill> myCards = new List<StatCard_Skill>();
        HashSet<StatCard_Skill> skillsFull = new HashSet<StatCard_Skill>();
        myCards.AddRange(StatCard_Skill.ReturnCardsFromSkills(new List<SkillsList>(Skills)));
        Debug.Log("Creating prerequisite cards. Starting count: " + myCards.Count);
        // A worklist over this group's own skills. Each card's prerequisites are queued unless
        // they are null, already queued, already done or borrowed, and then the card moves to
        // skillsFull. For example, a non-core skill pulls in CoreSkills[Tier], which then pulls in
        // its own core prerequisites.
        while (myCards.Count > 0)
        {
            Debug.Log(myCards[0].name);
            foreach (StatCard_Skill preReqCard in myCards[0].ReturnPrerequisites())
            {
                if (preReqCard && !myCards.Contains(preReqCard) && !skillsFull.Contains(preReqCard) && !debugChecked.Contains(preReqCard))
                {
                    myCards.Add(preReqCard);
                }
            }
            skillsFull.Add(myCards[0]);
            myCards.RemoveAt(0);
        }

        List<SkillsList> actualSkillList = new List<SkillsList>();
        foreach(StatCard_Skill page in skillsFull)
        {
            actualSkillList.Add(page.Skill);
        }

        // Skills is overwritten, and its new order follows the enumeration of skillsFull, not the
        // original list.
        Skills = actualSkillList.ToArray();
    }
}
