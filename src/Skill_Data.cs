/*
 * Wraps a skill stat card as data that can be bought from a menu. The constructor copies the skill
 * and tree type from the card, and the overrides read the icon, color, XP cost, tier label and
 * sort key from it.
 */
using UnityEngine;

public class Skill_Data : DataObject
{
	public SkillsList mySkill;
	public Catalog_Skills.SkillTreeTypes myType;
	
	/// <summary>
	/// Marked NonSerialized, so serializers that honor the attribute skip it.
	/// </summary>
	[System.NonSerialized]
	public StatCard_Skill myCard;

	public Skill_Data(StatCard_Skill inCard)
	{
		Init(inCard);
		mySkill = inCard.Skill;
		myCard = inCard;
		myType = inCard.SkillTree.TreeType;
	}
	
	public override Sprite ReturnMenuIcon()
	{
		return myCard.SkillTree.IconSimple;
	}

	public override Color ReturnMenuIconColor()
	{
		return myCard.SkillTree.GroupColor;
	}

	public override int ReturnCost() {
		return myCard.XP_Cost;
	}
	public override string ReturnCostString(bool amOwned) {
		return ReturnCost().ToString();
	}
	public override string ReturnBonusString() {
		// Tier is zero-based and is shown plus one, so Tier 0 reads "[T1]".
		return "<color=#AAAAAA>[T" + (myCard.Tier + 1) + "]</color>";
	}
	/// <summary>
	/// The buyer needs XP_Cost in every XP type of the tree; an empty type array means affordable.
	/// </summary>
	public override bool CanAfford(Char_Data inBuyer) {
		for(int i = 0; i < myCard.SkillTree.XP_Type.Length; i++)
		{
			if (!inBuyer.HaveXP(myCard.SkillTree.XP_Type[i], myCard.XP_Cost))
			{
				return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// Shown only when the prerequisite state is Next or Ready.
	/// </summary>
	public override bool IconValid(Char_Data inBuyer)
	{
		UI_Skills.SkillIcon.StepsOfOwnership state = Catalog_Skills.ReturnHaveSkillPrereq(myCard, inBuyer);
		return state == UI_Skills.SkillIcon.StepsOfOwnership.Next || state == UI_Skills.SkillIcon.StepsOfOwnership.Ready;
	}
	
	public override float ReturnSortOrder()
	{
		// E.g. group 2, tier 3, category 5 gives 203.05, so groups sort apart while tiers stay
		// under 100.
		return ((int)myCard.SkillTree.Group * 100) + myCard.Tier + (myCard.Category / 100f);
	}
	
	public override bool AmType_Skill()
	{
		return true;
	}
}
