/*
 * Exposes a combatant's stats as properties that read through to its myData record, and answers
 * membership queries against its skill, behavior, trait and vocation collections. The add and
 * remove methods for traits and behaviors edit those collections and then rerun ApplyCombatStats,
 * so the cached combat flags are recomputed from the new set. ApplyTraitEffects turns selected
 * traits into attached components or starting wounds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;
using static Stats_Manager;
using static Anim_EventHandler;
using static Game_Manager;
using static UI_Manager;

public partial class Combatant_Base : Target_Object
{
    //STATS
    public StatCard_Character MyCard
    {
        get { return myData.myCard; }
    }

    public override float MaxSpeed
    {
        get { return speedMax; }
        set { speedMax = value; }
    }

    public override bool AmMelee { get; set; }

    public override bool AmUnarmed { get; set; }

    /// <summary>
    /// Ranged is defined as the complement of melee-or-unarmed, so it has no state of its own.
    /// </summary>
    public override bool AmRanged => !AmMeleeOrUnarmed;

    public override float MyScale
    {
        get { return myData.myScale; }
    }

    public override int MyLevel
    {
        get { return myData.myLevel; }
    }

    public override float MyTacBar
    {
        get { return myData.myTacbar; }
        set { myData.myTacbar = value; }
    }

    public override float MyHealth
    {
        // Health is computed from the data record on each read, not stored.
        get { return Health_Manager.GameHealthCalc(myData); }
    }

    public override Squad_Main MySquad
    {
        get { return myData.mySquad; }
    }

    public override Color MyBlood
    {
        get { return myData.myBlood; }
    }

    public override GameObject MyBloodSpurt
    {
        get { return myData.myCard.BloodSpurt; }
    }

    public override StatCard_Textures MyBloodSpray
    {
        get { return myBloodSpray; }
    }

    public override float MyToughness
    {
        get { return myData.myToughness; }
    }

    public override float MyArmor_Head
    {
        get { return myData.myProtection_Head; }
    }

    public override float MyArmor_Body
    {
        get { return myData.myProtection_Body; }
    }

    public override float MyArmor_RangedMod
    {
        get { return rangeDamageMod; }
    }

    public override float MyH2HReach
    {
        // Base hand-to-hand reach is 0.5, extended by h2hAttackRangeIncrease.
        get { return 0.5f + h2hAttackRangeIncrease; }
    }

    public override Health_Manager.CorpusBlock[] MyCorpusTrack
    {
        get { return myData.myCorpusTrack; }
    }

    public override Dictionary<Stats_Manager.AttributeAction, float> MyActionValues
    {
        get { return myData.myAttributeActionValues; }
    }

    public override StatCard_Chatter MyChatter
    {
        get { return myChatter; }
    }

    public override bool HaveSkill(SkillsList inStat)
	{
		return myData.mySkills.Contains(inStat);
	}

	public override bool HaveBehavior(BehaviorList inStat)
	{
		return myData.myBehaviors.Contains(inStat);
	}

	public override bool HaveTrait(TraitList inStat)
	{
		return myData.myTraits.Contains(inStat);
	}

	public override bool HaveVocation(VocationList inStat)
	{
		return myData.myVocations.Contains(inStat);
	}

	public override bool HaveAnyVocations(List<VocationList> inStats)
	{
		// An empty list yields false here and true in HaveAllVocations, since each loop returns
		// only on the first match or mismatch.
		for (int i = 0; i < inStats.Count; i++)
		{
			if (HaveVocation(inStats[i]))
			{
				return true;
			}
		}
		return false;
	}

	public override bool HaveAllVocations(List<VocationList> inStats)
	{
		for (int i = 0; i < inStats.Count; i++)
		{
			if (!HaveVocation(inStats[i]))
			{
				return false;
			}
		}
		return true;
	}

        public override bool HaveSpecialTrait(SkillsList inStat)
        {
            // A null special-trait collection counts as having none, rather than throwing.
            return myData.mySpecialTraits != null && myData.mySpecialTraits.Contains(inStat);
        }

    public void GiveTrait(TraitList inTrait)
    {
        myData.myTraits.Add(inTrait);
        // The rerun keeps mode and ability flags consistent with the new trait set; editing
        // myData.myTraits directly would skip it.
        ApplyCombatStats();
    }

    public void RemoveTrait(TraitList inTrait)
    {
        myData.myTraits.Remove(inTrait);
        ApplyCombatStats();
    }

    public void GiveBehavior(BehaviorList inBehavior)
    {
        myData.myBehaviors.Add(inBehavior);
        ApplyCombatStats();
    }

    public void RemoveBehavior(BehaviorList inBehavior)
    {
        myData.myBehaviors.Remove(inBehavior);
        ApplyCombatStats();
    }

    public bool AmSquadLeader()
    {
        // Leadership is matched against the data record, not the component.
        return MySquad.squadLeader == myData;
    }

    public void ApplyTraitEffects()
    {
        if (Stats_Manager.HaveTrait(this, TraitList.WalkPulse))
        {
            gameObject.AddComponent<SubClass.Trait_WalkPulse>().Init(this);
        }
        // Starting wounds are applied only on a 50% roll, with an amount from randNum(10, 50), as
        // ballistic damage; the Mushy trait is passed through.
        if (Stats_Manager.HaveTrait(this, TraitList.StartWounds) && PriteVan.RandomChance(0.5f))
        {
            Wounds_System.ApplyRandomStarterWounds(this, PriteVan.randNum(10, 50), DamageType.Ballistic, HaveTrait(TraitList.Mushy));
        }
    }
}
