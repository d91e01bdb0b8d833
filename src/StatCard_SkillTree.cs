/*
 * Holds a skill tree's data: its type and group, ordered core skills, category names, attributes,
 * XP types, hireling lines, and display colour and icons.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class StatCard_SkillTree : StatCard_Base
{
    public Catalog_Skills.SkillTreeTypes TreeType;
    public Catalog_Skills.SkillGroups Group;

    /// <summary>
    /// Order matters here, because skills index into this list by CoreRank and by Tier for both
    /// prerequisites and sorting.
    /// </summary>
    public List<StatCard_Skill> CoreSkills = new List<StatCard_Skill>(3);
    public string[] Categories = new string[3] {"", "", ""};
    public AttributeList[] Attributes = new AttributeList[2];
    public XP.Types[] XP_Type = new XP.Types[1];

    [Space(20)]
    public string[] HirelingTitles = new string[3] { "", "", "" };
    public string[] HirelingSay_Hello = new string[1] { "" };
    public string[] HirelingSay_Bye = new string[1] { "" };

    [Space(20)]
    public Color GroupColor = Color.white;
    public Sprite Icon;
    public Sprite IconPlain;
    public Sprite IconSimple;
}
