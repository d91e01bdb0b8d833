/*
 * Resolves one incoming hit on a character or automaton, from raw damage to gameplay reaction.
 * HitCombatant and HitAutomaton are the entry points. CheckHit rejects hits that are invalid,
 * dodged, in cover or bladelocked, sets base values, tries a block or tactical dodge, reduces
 * damage for armor and applies invincibility; ApplyHit then turns the damage into health loss, a
 * reaction and queued skill effects. Data flows through a mutable HitData and a HitResult that can
 * gather several hits, keeping the first hit, the strongest reaction and severity, and running
 * damage totals. ResolveHitReaction reads a combatant's accumulated result to play death, stun,
 * wince, knockback, gore, camera and experience effects, ending in PostHitReaction.
 */
using System.Collections.Generic;
using UnityEngine;
using FMOD.Studio;
using FMODUnity;

/// <summary>
/// Every method and field here is static, so the class keeps no per-instance state. Shared state is
/// limited to the slot lists, the armor multiplier, the two damage floors and one sound instance.
/// </summary>
public class Combat_CharacterHit
{
    /// <summary>
    /// Floor applied by SetGrazeAndMinDamage to plain Hit-severity damage on non-player targets;
    /// for example, 0.4 damage becomes 1.
    /// </summary>
    protected static float DamageMinOnHit = 1f;
    /// <summary>
    /// Floor applied by CheckUpgradeToCrit right after the crit multiplier, so a crit never starts
    /// below 1.5 before bonuses, scaling and health handling.
    /// </summary>
    protected static float DamageMinOnCrit = 1.5f;
    /// <summary>
    /// One FMOD instance, shared by every caller, that CheckAndPlayWeakSpotHitSound passes by ref
    /// to Audio_Manager.PlaySound_ReplacePrevious.
    /// </summary>
    private static EventInstance WeakHitSound;
    #region Classes

    /// <summary>
    /// Accumulator for one or more hits on the same target. CheckHit and ApplyHit add into it, and
    /// ResolveHitReaction and PostHitReaction read it. HitCombatant reuses the instance stored on
    /// the target's hit applicator, so totals and flags can span several hits until that stored
    /// result is replaced.
    /// </summary>
    public class HitResult
    {
        /// <summary>
        /// Reaction priority follows the HitReaction declaration order, because RegisterReaction
        /// only ever raises this value; only Calculate_Invincible and a few ResolveHitReaction
        /// steps write it directly.
        /// </summary>
        public HitReaction myReaction = HitReaction.None;

        /// <summary>
        /// Sum of myDamage for each applied hit, taken after the crit, graze, minimum and bonus
        /// steps but before ReturnDamageAfterScalingFactors and the stunlock reduction.
        /// </summary>
        public float totalDamage;
        /// <summary>
        /// Sum of base plus bonus damage, recorded in Calculate_DefaultValues before any
        /// difficulty, armor or block change; later sizes the ragdoll launch and the attacker's
        /// camera shake.
        /// </summary>
        public float totalDamage_Unaltered;
        /// <summary>
        /// Largest myTacDamage among tactical-dodge hits in this result, later passed to
        /// Combat_Manager.HitTacBar by ResolveHitReaction.
        /// </summary>
        public float highestTacDamage;

        /// <summary>
        /// Set by OR-ing in each ApplyDamageToTarget result, so once true it stays true for the
        /// rest of the result.
        /// </summary>
        public bool lostCorpus;
        /// <summary>
        /// Highest HitSeverity by declaration order, so Stopped, Blocked and Ally outrank Crit;
        /// ResolveHitReaction and Calculate_Invincible also overwrite it directly.
        /// </summary>
        public HitSeverity myFinalSeverity;

        /// <summary>
        /// Skills triggered while ApplyHit runs; ResolveHitReaction checks each one with Contains
        /// to run its effect.
        /// </summary>
        public List<SkillsList> SkillEffects = new List<SkillsList>();
        public List<HitEffects> HitEffects = new List<HitEffects>();
        /// <summary>
        /// Filled in ResolveHitReaction's death branch. HeadDestroyed or BodyDestroyed here drives
        /// part destruction gore and also sets the partDestroyed flag of later WeaponReactions.
        /// </summary>
        public List<DeathFlags> DeathFlags = new List<DeathFlags>();

        /// <summary>
        /// Last non-null source seen by Calculate_DefaultValues. A sourceless hit keeps the earlier
        /// value.
        /// </summary>
        public Target_Object myAttacker;
        /// <summary>
        /// Hit whose location, direction, part, type and source drive most result effects. It is
        /// replaced only when empty, or when the stored hit had no source and a sourced hit
        /// arrives.
        /// </summary>
        public HitData myFirstHit;

        /// <summary>
        /// Written by Check_Blocked only when a block passes its gate and is not rejected as an
        /// unblockable dash attack.
        /// </summary>
        public BlockGrade myBlockGrade;

        public List<WeaponReaction> allWeaponReactions = new List<WeaponReaction>();

        /// <summary>
        /// Keeps the higher of the two values by enum order. For example, a Wince registered after
        /// a Stun stays Stun, and Death beats every other reaction.
        /// </summary>
        public void RegisterReaction(HitReaction inReaction)
        {
            if (myReaction < inReaction)
                myReaction = inReaction;
        }
        /// <summary>
        /// Same max rule over HitSeverity order, so a Blocked hit registered after a Crit leaves
        /// the result at Blocked.
        /// </summary>
        public void RegisterHighestSeverity(HitSeverity inSeverity)
        {
            if (myFinalSeverity < inSeverity)
                myFinalSeverity = inSeverity;
        }
    }
    /// <summary>
    /// Snapshot of one hit's weapon, attacker, base damage, point, direction and outcome. Both
    /// ApplyHit overloads build it and hand it to ResolveWeaponReaction for sounds, impact effects
    /// and melee swing bounce.
    /// </summary>
    public struct WeaponReaction
    {
        public Weapon_Stats myWeapon;
        public Target_Object myUser;
        /// <summary>
        /// Filled from myDamageBase, so it carries the weapon's base damage rather than the armor-
        /// or block-reduced value.
        /// </summary>
        public float myDamage;
        public DamageType myDamageType;
        public DamageSource mySource;
        public Vector3 myHitPoint;
        public Vector3 myHitDir;
        public bool lostCorpus;
        /// <summary>
        /// True when the result's death flags already hold HeadDestroyed or BodyDestroyed for the
        /// first hit's region; a slashing hit with this set gets no swing bounce.
        /// </summary>
        public bool partDestroyed;
        public HitSeverity mySeverity;
        public bool amHeavy;

        public WeaponReaction(Weapon_Stats inWeapon, Target_Object inUser, float inDamage, DamageType inDamageType, DamageSource inSource,
            Vector3 inHitPoint, Vector3 inHitDir, bool inLostCorpus, bool inPartDestroyed, HitSeverity inSeverity, bool inHeavy)
        {
            myWeapon = inWeapon;
            myUser = inUser;
            myDamage = inDamage;
            myDamageType = inDamageType;
            mySource = inSource;
            myHitPoint = inHitPoint;
            myHitDir = inHitDir;
            lostCorpus = inLostCorpus;
            partDestroyed = inPartDestroyed;
            mySeverity = inSeverity;
            amHeavy = inHeavy;
        }
    }
    #endregion
    #region Global Data
    /// <summary>
    /// Order matters: HitResult.RegisterReaction keeps the later member, so Death outranks Stun,
    /// Wince, TacDodge and None.
    /// </summary>
    public enum HitReaction
    {
        None,
        TacDodge,
        Wince,
        Stun,
        Death
    }
    /// <summary>
    /// ResolveHitReaction reads Armor_Deflected directly; any effect in the list also suppresses
    /// the plain bullet-bounce particles on a Stopped ranged hit.
    /// </summary>
    public enum HitEffects
    {
        Armor_Deflected,
        Block_Deflected,
        Block_Reflected
    }
    /// <summary>
    /// Order is compared numerically. Severities above Miss become Stopped when armor removes all
    /// damage, the combatant ApplyHit treats Miss or lower as a full dodge, and
    /// RegisterHighestSeverity keeps the later member.
    /// </summary>
    public enum HitSeverity
    {
        Miss,
        Graze,
        Hit,
        Crit,
        Stopped,
        Blocked,
        Ally
    }
    /// <summary>
    /// Set on the HitResult by Check_Blocked. Perfect also makes ResolveHitReaction report the
    /// final severity as Blocked when the first hit had a combatant source.
    /// </summary>
    public enum BlockGrade
    {
        None,
        Basic,
        ComboBreak,
        Perfect
    }


    /// <summary>
    /// Slots searched for the Deflecty armor trait when a zero-damage physical hit is a headshot;
    /// BodySlots is searched for every other zero-damage hit.
    /// </summary>
    public static List<Catalog_Armor.ArmorSlots> HeadSlots = new List<Catalog_Armor.ArmorSlots> { Catalog_Armor.ArmorSlots.Mouth, Catalog_Armor.ArmorSlots.Face, Catalog_Armor.ArmorSlots.Hat, Catalog_Armor.ArmorSlots.FullHead, Catalog_Armor.ArmorSlots.Ear, Catalog_Armor.ArmorSlots.Hair };
    public static List<Catalog_Armor.ArmorSlots> BodySlots = new List<Catalog_Armor.ArmorSlots> { Catalog_Armor.ArmorSlots.Belt, Catalog_Armor.ArmorSlots.Back, Catalog_Armor.ArmorSlots.Outfit, Catalog_Armor.ArmorSlots.Armor, Catalog_Armor.ArmorSlots.Shoulders };
    public static List<Catalog_Armor.ArmorSlots> FootSlots = new List<Catalog_Armor.ArmorSlots> { Catalog_Armor.ArmorSlots.Boots };
    public static List<Catalog_Armor.ArmorSlots> HandSlots = new List<Catalog_Armor.ArmorSlots> { Catalog_Armor.ArmorSlots.Gloves };
    /// <summary>
    /// Multiplies the armor value inside ReturnDamageAfterArmor before the 0.9 power curve; 1
    /// leaves armor as computed.
    /// </summary>
    public static float GlobalArmorMult = 1f;
    #endregion
    #region Utility
    /// <summary>
    /// Stores the struck part on the hit before delegating, so later checks that read myHitPart see
    /// this part. It returns whatever the part's HitMe returns.
    /// </summary>
    public static bool HitPart(PartLogger inPart, HitData inHit)
    {
        inHit.myHitPart = inPart;
        return inPart.HitMe(inHit);
    }

    /// <summary>
    /// Each automaton hit gets a fresh HitResult, so nothing accumulates across hits. The automaton
    /// CheckHit also applies the hit itself. Any exception is logged and the method returns false.
    /// </summary>
    public static bool HitAutomaton(Automaton_Base inTarget, HitData inHit)
    {
        try
        {
            inHit.myHitResult = new HitResult();

            return CheckHit(inTarget, inHit, inHit.myHitResult);
        }
        catch(System.Exception e)
        {
            Debug.LogError("<color=red>ERROR!</color> Combat_CharacterHit.HitAutomaton() FAILED!\n" + e);
            return false;
        }
    }
    /// <summary>
    /// Runs the combatant checks and applies damage only when they pass. The result is stored on
    /// both the target's applicator and the hit before ApplyHit runs, so code reading either during
    /// application sees the current result. Exceptions in either stage are logged and yield false.
    /// </summary>
    public static bool HitCombatant(Combatant_Base inTarget, HitData inHit)
    {
        //target combatant's record of previous result of last hit on their model parts
        HitResult tempResult = !inTarget.myHitApplicator || inTarget.myHitApplicator.myHitResult == null ? new HitResult() : inTarget.myHitApplicator.myHitResult;
        //resolve checks and reactions
        try
        {
            // A true here also covers a tactical-dodge Miss. In that case ApplyHit records its tac
            // damage and returns false.
            if(CheckHit(inTarget, inHit, tempResult))
            {
                // Must run before the next statement, which dereferences myHitApplicator.
                HitApplicator.AssignHitApplicator(inTarget); //check that target combatant has hit applicator component attached and give one if not
                //assign new result to local variable everyone can see
                inHit.myHitResult = inTarget.myHitApplicator.myHitResult = tempResult;
                //resolve result reactions
                try
                {
                    return ApplyHit(inTarget, inHit, tempResult);
                }
                catch (System.Exception e)
                {
                    Debug.LogError("<color=red>ERROR!</color> Combat_CharacterHit.ApplyHit() FAILED!\n" + e);
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("<color=red>ERROR!</color> Combat_CharacterHit.HitCombatant() FAILED!\n" + e);
        }
        return false;
    }
    #endregion

    #region preHit Reactions
    /// <summary>
    /// Automaton path, with no cover, targetable, block, bladelock or tactical-dodge checks. An
    /// active dodge rejects the hit only after Calculate_DefaultValues has already added the
    /// unaltered damage to the result. Unlike the combatant overload, this one ends by applying the
    /// hit itself and returns ApplyHit's result.
    /// </summary>
    public static bool CheckHit(Automaton_Base inTarget, HitData inHit, HitResult inResult)
    {
        if (Check_AttackInvalid(inTarget, inHit, inResult))
            return false;

        Calculate_DefaultValues(inTarget, inHit, inResult);

        if (inTarget.InActiveDodge())
            return false;

        Calculate_ArmorReduction(inTarget, inHit);
        // Armor absorbed all damage, so any severity above Miss becomes Stopped; this includes
        // Blocked and Ally, which are numerically higher.
        if (inHit.myDamage <= 0f)
        {
            inResult.RegisterReaction(HitReaction.None);
            if (inHit.myHitSeverity > HitSeverity.Miss)
                inHit.myHitSeverity = HitSeverity.Stopped;
        }

        Calculate_Invincible(inTarget, inHit, inResult);

        return ApplyHit(inTarget, inHit, inResult);
    }
    /// <summary>
    /// Combatant path. It returns true when the hit should be applied, with damage and severity
    /// prepared, and false when the hit is ignored entirely. Validity, cover and targetability come
    /// before the default values, so a rejected hit adds nothing to the result. Blocking is tried
    /// before dodge, bladelock and tactical dodge, and a successful block skips all three.
    /// </summary>
    public static bool CheckHit(Combatant_Base inTarget, HitData inHit, HitResult inResult)
    {
        //character doesn't take hit at all if any of these conditions happen
        if (Check_AttackInvalid(inTarget, inHit, inResult))
            return false;

        //character doesn't take hit if applicable condition happens
        if (inHit.myDamageSource == DamageSource.Ranged & Combat_Manager.ReturnCoverProtectingMe(inTarget, inHit.myDir))
            return false;
        if (!inTarget.AmTargetable())
            return false;
                
        Calculate_DefaultValues(inTarget, inHit, inResult);
        // A successful block returns true and skips the dodge, bladelock and tactical checks; the
        // block-reduced damage still goes through armor reduction below.
        if (!Check_Blocked(inTarget, inHit, inResult))
        {
            // Set when a PrecisionShooter ranged hit lands as a Graze during a dodge, so that hit
            // skips bladelock and tactical dodge.
            bool grazedInDodge = false;
            //if hit while dodging
            if (inTarget.AmDodgeInvincible())
            {
                //explosion, hazard and terrain damage without range falls through to the usual checks
                if ((inHit.myDamageSource != DamageSource.Explosion && inHit.myDamageSource != DamageSource.Hazard && inHit.myDamageSource != DamageSource.Terrain) || inHit.myRangeMod > -1)
                {
                    // Avoiding a hit while dodging broadcasts XP from ReturnSkewedAcroXP of 15
                    // plus half the damage; for example, 10 damage feeds 20 into it. Explosion,
                    // hazard and terrain hits with a range modifier of -1 or less never enter this
                    // block.
                    Stage_Manager.BroadcastXP(inTarget, DamageSource.Terrain, Stats_Manager.ReturnSkewedAcroXP(15 + inHit.myDamage * 0.5f, inTarget));
                    // Only ranged hits from a source with PrecisionShooter still connect, reduced
                    // to a Graze; every other hit caught by this dodge is ignored.
                    if (inHit.myDamageSource == DamageSource.Ranged && inHit.mySource && Stats_Manager.HaveSkill(inHit.mySource, SkillsList.PrecisionShooter))
                    {
                        inHit.myHitSeverity = HitSeverity.Graze;
                        grazedInDodge = true;
                    }
                    else
                        return false;
                }
            }
            if (!grazedInDodge)
            {
                //check bladelocks between mele/unarmed
                if (Check_BladeLock(inHit.mySource, inTarget, inHit))
                    return false;
                //check if tacbar reaction is valid when not blocking successfully
                if (Check_TacBarHit(inTarget, inHit, inResult))
                    return true; //skip the rest of function is somehow hit condition is true; avoid critical strikes on dodge if so
            }
        }
        //modify damage with armor values
        Calculate_ArmorReduction(inTarget, inHit);

        // Zero damage after armor. Because of precedence, the block is skipped only when the
        // target is in an execute and synched with this attacker, so such a hit keeps its
        // severity.
        if (inHit.myDamage <= 0f)
        {
            if (!inTarget.AmInExecute || inTarget.synchPartner != inHit.mySource)
            {
                inResult.RegisterReaction(HitReaction.None);
                if (inHit.myHitSeverity > HitSeverity.Miss)
                    inHit.myHitSeverity = HitSeverity.Stopped;
                // Ricochet check. A physical, deflectable hit looks for the Deflecty trait on any
                // equipped slot in the head or body list, and adds Armor_Deflected when it finds
                // one; ResolveHitReaction turns that into a shield sound and flash.
                if (Wounds_System.IsPhysicalDamage(inHit.myDamageType) && !inHit.noDeflect && inHit.myHitSeverity != HitSeverity.Blocked)
                {
                    //if target is wearing anything in head/body slots;  might cause ricochet effects
                    List<Catalog_Armor.ArmorSlots> myTargetList = inHit.amHeadshot ? HeadSlots : BodySlots;
                    bool tempCheck = false;
                    // Stops at the first matching slot; ContainsKey skips slots the target has not
                    // equipped.
                    for (int i = 0; i < myTargetList.Count; ++i)
                    {
                        if(inTarget.myArmorSlots.ContainsKey(myTargetList[i]) && inTarget.myArmorSlots[myTargetList[i]].myData.myArmorTraits.Contains(ArmorTraits.Deflecty))
                        {
                            tempCheck = true;
                            break;
                        }
                    }
                    if (tempCheck)
                        inResult.HitEffects.Add(HitEffects.Armor_Deflected);
                }
            }
        }
        //check for invincibility status
        Calculate_Invincible(inTarget, inHit, inResult);
        // True even when all damage was removed, so ApplyHit still runs for zero-damage hits and
        // can set timers, reactions and sounds.
        return true;
    }
    /// <summary>
    /// Returns true when the hit must be ignored. The only valid path is a tangible part and
    /// target, acceptance by the target's hook, an attackable or ally-harming hit, and a sync frame
    /// other than the current scaled time.
    /// </summary>
    public static bool Check_AttackInvalid(Target_Object inTarget, HitData inHit, HitResult inResult)
    {
        //intangible targets can't be hit
        if (inHit.myHitPart.Vitality != PartLogger.PartVitality.Intangible && !inTarget.ReturnAmIntangible())
        {
            //target must accept the hit
            if (inTarget.myAction_HitValid(inTarget, inHit))
            {
                //only attack can be made by... attackers
                //nothing is hurt by accident/everything can be hurt on accident
                if (Combat_Manager.TargetCanBeHitByAttacker(inHit.myFaction, inTarget, true) || AmHarmfulToAllies(inHit))
                    return inTarget.frame_Synch == Game_Manager.timeInSceneScaled;  //also check if this hit data on target hasn't been already resolved yet
                
            }
        }
        return true;
    }
    /// <summary>
    /// True when a hit may hurt allies: it is flagged hurtTeammates, is an explosion, or comes from
    /// a weapon with Trait_TooHeftyToWield. Otherwise, only a melee or unarmed hit from an attacker
    /// currently in the Stun state counts. A sourceless melee hit and every other source return
    /// false.
    /// </summary>
    static bool AmHarmfulToAllies(HitData inHit)
    {
        //accidental harm of ally under certain conditions
        if (!inHit.hurtTeammates && inHit.myDamageSource != DamageSource.Explosion && (inHit.myWeaponStats == null || !inHit.myWeaponStats.Trait_TooHeftyToWield))
        {
            if (inHit.myDamageSource == DamageSource.Melee || inHit.myDamageSource == DamageSource.Unarmed)
            {
                //hitting targets, not swinging at the air
                if (inHit.mySource)
                    return inHit.mySource.myState == StateList.Stun;
            }
            return false;
        }
        return true;
    }
    /// <summary>
    /// Resets the per-hit working values from the raw hit. It must run before the block, armor and
    /// invincibility steps, which all read the myDamage, myNormal and myHitSeverity set here.
    /// Severity is reset to Hit on every call, so any earlier severity on a reused HitData is
    /// discarded.
    /// </summary>
    public static void Calculate_DefaultValues(Target_Object inTarget, HitData inHit, HitResult inResult)
    {
        // Base plus bonus is added to the unaltered total before the difficulty divide below, so
        // totalDamage_Unaltered ignores RankMod.
        inHit.myDamage = inHit.myDamageBase + inHit.myDamageBonus;
        inResult.totalDamage_Unaltered += inHit.myDamage;
        // The normal is approximated from the part's origin to the hit point, with its vertical
        // part replaced by the reverse of the hit direction's vertical part, then normalized.
        inHit.myNormal = inHit.myHitLocation - inHit.myHitPart.transform.position;
        inHit.myNormal.y = -inHit.myDir.y;
        inHit.myNormal.Normalize();
        inHit.myHitSeverity = HitSeverity.Hit;
        //player damage scaled by difficulty rank
        if (inHit.mySource && inHit.mySource.amPlayer)
            inHit.myDamage /= Game_Manager.RankMod;
        //first hit var assigned here
        inResult.myAttacker = inHit.mySource ? inHit.mySource : inResult.myAttacker;
        // && binds tighter than ||, so the first hit is replaced when there is none yet, or when
        // the stored one had no source and this one does.
        if (inResult.myFirstHit == null || !inResult.myFirstHit.mySource && inHit.mySource)
            inResult.myFirstHit = inHit;
        //is this a headshot
        inHit.amHeadshot = inHit.myHitPart.PartType == ModelParts.Head;
        //no harm inflicted to character if factions can't attack each other
        if (!Combat_Manager.FactionIsAttackable(inHit.myFaction, inTarget.myFaction) && !AmHarmfulToAllies(inHit))
        {
            // Unattackable factions with no ally-harm exception get zero damage and skip the
            // damage diversion; CheckHit then marks the hit Stopped.
            inHit.myDamage = 0f;
            return;
        }

        //damage diversions
        inHit.myDamage = inTarget.ReturnDamageAfterAveraging(inHit.myDamageType, inHit.myDamageSource, inHit.myDamage, inHit.myHitSeverity == HitSeverity.Blocked);
    }
    /// <summary>
    /// Overwrites myDamage with the armor-reduced value. It may return 0, which CheckHit treats as
    /// a Stopped hit.
    /// </summary>
    public static void Calculate_ArmorReduction(Target_Object inTarget, HitData inHit)
    {
        inHit.myDamage = ReturnDamageAfterArmor(inHit.myDamage, inHit.myArmorPiercing, inTarget, inHit.myHitPart, inHit.myDamageSource, inHit.amHeavy, inHit.mySource);
    }
    /// <summary>
    /// Runs last in CheckHit, so it can override severity set by block, dodge and armor.
    /// Invincibility sets the reaction directly rather than through RegisterReaction, so it also
    /// clears a higher reaction already stored in a shared result. The ally step runs afterwards
    /// and can turn a Stopped hit into Ally, which outranks Stopped; it does not zero damage.
    /// </summary>
    public static void Calculate_Invincible(Target_Object inTarget, HitData inHit, HitResult inResult)
    {
        //invincibility check
        if (inHit.myHitSeverity != HitSeverity.Ally && !inHit.ignoreInvincible)
        {
            // Invincible by part, by the target's own state (told whether the attacker is its
            // synch partner), or by stagger: staggered, or staggerable with trauma above health,
            // combined with the InvincibleStagger trait.
            if (inHit.myHitPart.Vitality == PartLogger.PartVitality.Invincible || inTarget.ReturnAmInvincible(inTarget.synchPartner && inTarget.synchPartner == inHit.mySource) ||
                ((inTarget.amStaggered || (inTarget.am_Staggerable && inTarget.myTrauma > inTarget.MyHealth)) && inTarget.HaveTrait(TraitList.InvincibleStagger)))
            {
                inHit.myDamage = 0f;
                inResult.myReaction = HitReaction.None;
                inResult.myFinalSeverity = inHit.myHitSeverity = HitSeverity.Stopped;
            }
        }
        //attacking ally with friendly fire off
        if (Combat_Manager.AmPlayerAttackingAlly(inHit.myFaction, inTarget) && !AmHarmfulToAllies(inHit))
        {
            inResult.RegisterReaction(HitReaction.Wince);
            inHit.myHitSeverity = HitSeverity.Ally;
        }
    }

    #endregion
    #region Block Check/React
    /// <summary>
    /// Returns true when the target blocks, after setting severity and scaling myDamage; false
    /// means no block, and no state has changed if the gate below failed. The gate needs blocking
    /// or auto-block, a blockable attacker, damage type and source, no riposte skill, and either
    /// stun-block, perfect timing or a blockable facing angle. Failing that, a combo-breaker block
    /// aimed at the attacker on the first hit attempt of its animation also passes.
    /// </summary>
    public static bool Check_Blocked(Combatant_Base inTarget, HitData inHit, HitResult inResult)
    {
        //is target blocking?
        if ((inTarget.AmBlocking() || inTarget.myController.AutoBlock()) && Combat_Manager.AttackerCanBeBlocked(inHit.mySource, inTarget, inHit) && Combat_Manager.ReturnDamageTypeBlockable(inHit.myDamageType, (inHit.myDamageSource == DamageSource.Melee || inHit.myDamageSource == DamageSource.Unarmed), inTarget.ReturnUsedWeapon(HandItems.LeftHand).WeaponCategory == WeaponCategories.Shield) && Combat_Manager.ReturnDamageSourceBlockable(inTarget, inHit.myDamageSource) && !Catalog_Skills.ReturnSkillApplies_Riposte(inHit.mySource, inHit.myDamageType, inHit.myDamageSource) && ((inTarget.myState == StateList.Stun && (inTarget.myStunAction == StunAction.Block || Combat_Manager.ReturnIsPerfectBlockTiming(inTarget))) || Combat_Manager.ReturnAngleBlockable_Facing(inTarget, inHit.myDir)))
        {
            //general hit conditions met; enact block
        }
        else
        {
            //non-melee can't combo break to block
            if (Combat_Manager.ReturnIsComboBreakerTiming_ForBlock(inTarget, inHit.mySource) && Combat_Manager.ReturnAngleBlockable_Aim(inTarget, inHit.myDir) && inHit.mySource.meleeHitAttemptsThisAnimation == 0) //but must be an initial hit
            {
                //combo breaker block reaction
            }
            else
                return false;
        }

        // Stamped as soon as the gate passes, even when a dash attack is rejected a few lines
        // below.
        inTarget.myFrame_LastStrikeOrWasStruck = Game_Manager.timeInSceneScaled;

        // Ranged and other sources always stay Basic; only melee and unarmed hits can reach
        // ComboBreak, which is checked first, or Perfect.
        BlockGrade myGrade = BlockGrade.Basic;

        if (inHit.myDamageSource == DamageSource.Unarmed || inHit.myDamageSource == DamageSource.Melee)
        {
            //Combo Breaker timing? will block out melee
            if (Combat_Manager.ReturnIsComboBreakerTiming_ForBlock(inTarget, inHit.mySource))
                myGrade = BlockGrade.ComboBreak;
            //Perfect Timing?
            else if (Combat_Manager.ReturnIsPerfectBlockTiming(inTarget))
                myGrade = BlockGrade.Perfect;
        }

        //can't block with dash attacks unless perfect block timing
        if (myGrade != BlockGrade.Perfect && inHit.amDashAttack && !inTarget.HaveSkill(SkillsList.CounterCharging))
            return false;
        
        //established block status w/r damage taken reduced to 0
        inHit.myHitSeverity = HitSeverity.Blocked;
        // Blocked hits leave no blood unless the AI guard check below undoes the block.
        inHit.noBleed = true;

        //blocking weapon position
        int blockHand = inTarget.ReturnBlockingHand();
        //block weapon region middleground
        inHit.myHitLocation = inTarget.AmHoldItem(blockHand) ? (inTarget.ReturnUsedWeapon(blockHand).Return_MeleeEnd().position + inTarget.ReturnUsedWeapon(blockHand).Return_MeleeGrip().position) / 2 : inTarget.myAnimator_Character.myHands[blockHand].position;

        //momentum nudge
        if (myGrade != BlockGrade.Perfect || (inHit.mySource && inTarget.MyScale <= inHit.mySource.MyScale * 1.2f))
        {
            // Pushback applies to the blocker unless the block is Perfect and there is no attacker
            // or the target is over 1.2 times the attacker's scale. The push is dir × damage × 3 ×
            // (0.5 melee/unarmed, 0.1 otherwise) / scale³; for example, 10 melee damage gives 15
            // on a scale-1 target and 1.875 at scale 2.
            inTarget.myType_Combatant.MeleeSnapPointReset();
            inTarget.AddVelocity(inHit.myDir * inHit.myDamage * 3 * (inHit.myDamageSource == DamageSource.Unarmed || inHit.myDamageSource == DamageSource.Melee ? 0.5f : 0.1f) / Mathf.Pow(inTarget.MyScale, 3));
            inTarget.myType_Combatant.penaltyAccel = 3f;
        }
        //invert momentum
        else if (inHit.mySource.myType_Combatant)
        {
            //PARRY
            if (inHit.myDamageSource == DamageSource.Unarmed || inHit.myDamageSource == DamageSource.Melee)
            {
                inHit.mySource.myType_Combatant.MeleeSnapPointReset();
                // Parry: a large, perfect melee blocker instead pushes the attacker back along the
                // reversed hit direction at a fixed 4.
                inHit.mySource.myType_Combatant.AddVelocity(-inHit.myDir * 4);
                inHit.mySource.myType_Combatant.penaltyAccel = 3f;
            }
        }
        if (inTarget.amPlayer)
            Cam_Main.CamShake(inHit.myDamage);
        // Recoil, camera shake and the XP below use damage from before the block multiplier, which
        // is applied only at the end of the method.
        inTarget.ApplyRecoil(inHit.myDamage * 12, true);

        // Block XP is a tenth of the incoming damage, credited to Melee when a hand item blocked
        // and to Unarmed otherwise.
        Stage_Manager.BroadcastXP(inTarget, inTarget.AmHoldItem(blockHand) ? DamageSource.Melee : DamageSource.Unarmed, inHit.myDamage * 0.1f);

        //final damage amount calc
        float damageMod = 1;

        // The blocking weapon's MeleeDefense plus 4 divides damage, with the divisor never below
        // 1; MeleeDefense 6 gives 0.1, which BlockPower then scales. Later, ranged non-counter
        // blocks take ×0.2, and AdvancedBlock or AdvancedGuard gives ×0.75 when the hit direction
        // is within about 12.8 degrees of straight against the blocker's aim (dot ≤ -0.975).
        damageMod /= Mathf.Max(1, inTarget.ReturnUsedWeapon(blockHand).MeleeDefense + 4);
        damageMod *= Stats_Manager.ReturnAttributeActionCalc(inTarget, Stats_Manager.AttributeAction.BlockPower);
        //Perfect/combo break
        if ((myGrade == BlockGrade.Perfect || myGrade == BlockGrade.ComboBreak) && inHit.mySource)
        {
            // Perfect and combo-break blocks against an attacker take no damage and instead
            // resolve a counter whose returned severity replaces Blocked.
            damageMod = 0;

            //counter strike
            if (myGrade == BlockGrade.ComboBreak)
                inHit.myHitSeverity = Combat_Manager.BreakCombo(inTarget, inHit.mySource, inHit.myHitLocation, false);
            else
                inHit.myHitSeverity = Combat_Manager.EnactPerfectBlock(inTarget, inHit.mySource, inHit.myDamageSource, inHit.amDashAttack);

            if (inHit.myHitSeverity != HitSeverity.Miss)
                Combat_Manager.EngageBlock(inTarget, false);
            // A Stopped counter is shown as a Blocked ricochet. Attackers no more than 0.2 scale
            // larger than the blocker are stunned and play the block-broken animation.
            if (inHit.myHitSeverity == HitSeverity.Stopped)
            {
                inHit.myHitSeverity = HitSeverity.Blocked;
                UnityEngine.Object.Instantiate(Resources.Load("Effects/Particles_RicochetBlock"), inHit.myHitLocation + inHit.myNormal * 0.15f, Quaternion.LookRotation(inHit.myNormal));
                if (inHit.mySource.MyScale <= inTarget.MyScale + 0.2f)
                {
                    inHit.mySource.SetStateLite(StateList.Stun);
                    Combat_Manager.PlayBlockBrokenAnim(inHit.mySource.myType_Combatant, inHit.myWeaponStats.LinkedHeld && inHit.myWeaponStats.LinkedHeld.heldHand == HandItems.LeftHand);
                }
            }
            //reset block click frame
            if (myGrade == BlockGrade.ComboBreak)
            {
                Combat_Manager.EngageBlock(inTarget, false);
                // Moves the last block click to 100 scaled-time units before now, so later timing
                // checks against it see an old click.
                inTarget.myFrame_BlockClick = Game_Manager.timeInSceneScaled - 100f;
            }
        }
        
        else
        {
            //ShieldBash block
            if (inHit.myDamageSource != DamageSource.Unarmed && inTarget.ReturnUsedWeapon(HandItems.LeftHand).WeaponCategory == WeaponCategories.Shield)
                inTarget.ReturnUsedWeapon(HandItems.LeftHand).LinkedHeld.CheckBreakOnSurface(inHit.myNormal, inTarget.buff_InfAmmo);
            //full damage if blocked with non-physical damage, only shields can block from ranged
            if (inHit.myDamageSource == DamageSource.Ranged)
                damageMod *= 0.2f;
        }

        //two-handing enchancement
        if (inTarget.AmHoldItem(blockHand) && Stats_Manager.HaveSkill(inTarget, SkillsList.AdvancedBlock) || !inTarget.AmHoldItem(blockHand) && Stats_Manager.HaveSkill(inTarget, SkillsList.AdvancedGuard))
        {
            //0.75 dmg mod when attacker aims weapon at blocker
            if (Vector3.Dot(inHit.myDir, (inTarget.aim_Intended - inTarget.myTransform.position).normalized) <= -0.975f)
                damageMod *= 0.75f;
        }

        
        //block deflect animation on basic blocks or without block skills
        if (myGrade == BlockGrade.Basic || !inTarget.can_BlockWithSkill)
        {
            //play block animation
            if (inTarget.ReturnUsedWeapon(HandItems.LeftHand).WeaponCategory != WeaponCategories.Shield && !Combat_Manager.CheckBlockBreak(inTarget, inHit.mySource, inHit.myDamageSource))
            {
                // The deflect animation plays only for non-shield blocks, and only when
                // CheckBlockBreak reports no break.
                inTarget.myAnimator.SetLayerAnimationFade("BlockDeflect", 1, 0);
            }
        }
        
        //block break heavy melee check
        if (myGrade == BlockGrade.Basic && inHit.amHeavy && inTarget.AmBlocking() && inTarget.myState != StateList.Stun && inHit.myDamageSource == DamageSource.Melee && inHit.mySource && inTarget.ReturnUsedWeapon(HandItems.LeftHand).WeaponCategory != WeaponCategories.Shield && Stats_Manager.HaveSkill(inHit.mySource, SkillsList.BlockBreaker) && inHit.mySource.ReturnSynchPartnerSizeCheck(inTarget))
        {
            // Index chosen from whether the left hand holds an item; the weapon in that hand must
            // be smaller than the attacker's weapon size after mods plus 1.
            int blockHand2 = inTarget.AmHoldItem(HandItems.LeftHand) ? 1 : 0;
            //target must have smaller block weapon
            if (inHit.myWeaponStats != null && inHit.myWeaponStats.SizeAfterMods > inTarget.ReturnUsedWeapon(blockHand2).SizeAfterMods - 1f)
            {
                // Drains the blocker's tac bar with the damage from before the block multiplier.
                // If that empties the bar the block breaks, and critical-hit timing from a
                // character attacker also disarms that hand.
                Combat_Manager.HitTacBar(inTarget, inHit.myRangeMod, true, inHit.myDamage);
                if (inTarget.myData.myTacbar <= 0f)
                {
                    Combat_Manager.BreakBlock(inTarget);
                    if (inHit.mySource.myType_Character && Combat_Manager.ReturnIsCriticalHitTiming(inHit.mySource.myType_Combatant))
                        inTarget.DisarmMe(blockHand2, inHit.myDir, true, inHit.mySource);
                }
            }
                
        }

        //kinetic buff
        if (inTarget.AmBlocking() && inTarget.myState != StateList.Stun && inHit.myDamageSource == DamageSource.Unarmed && Stats_Manager.HaveSkill(inTarget, SkillsList.Reciprocate))
            Buffs_Manager.AddBuff(inTarget, Buffs_Manager.BuffEffects.Kinetic, 600);
        //bullet deflection pickup
        if (!inHit.noDeflect && Combat_Manager.ReturnBulletBlockable(inTarget, inHit.myDamageSource) && Stats_Manager.HaveSkill(inTarget, SkillsList.DeflectBullets) && inTarget.ReturnUsedWeapon(HandItems.LeftHand).WeaponCategory != WeaponCategories.Shield)
        {
            // ReflectBullets adds Block_Reflected alongside Block_Deflected, never on its own.
            inResult.HitEffects.Add(HitEffects.Block_Deflected);
            if (Stats_Manager.HaveSkill(inTarget, SkillsList.ReflectBullets))
                inResult.HitEffects.Add(HitEffects.Block_Reflected);
        }
        //check gaurd activity condition
        if (inHit.myHitSeverity != HitSeverity.Miss && inHit.myDamageSource == DamageSource.Melee && !AI_Manager.CanBlockMelee(inTarget))
        {
            // When the AI cannot block melee, the block is undone: Hit severity, a Wince, bleeding
            // and full damage. The method still returns true, so CheckHit skips dodge, bladelock
            // and tac checks.
            inHit.myHitSeverity = HitSeverity.Hit;
            inResult.myReaction = HitReaction.Wince;
            inHit.noBleed = false;
            damageMod = 1f;
        }
        //block sounds if someone blocks something successfully
        if (inHit.myHitSeverity != HitSeverity.Miss)
        {
            // Counters that returned Miss skip the surface hit and the block sound.
            if (inHit.myWeaponStats != null)
                inHit.myWeaponStats.HitSurface(inHit.myHitLocation, inHit.myNormal + Vector3.up * 1.01f, null, inTarget.myRoom, false, true, false);
            //block sound if bigger and stronger shield/weapon blocked
            if((inHit.myHitSeverity == HitSeverity.Blocked || !inTarget.AmHoldItem(HandItems.RightHand)) && inHit.myWeaponStats != null && inHit.myWeaponStats.WeaponCategory != WeaponCategories.Unarmed && (inTarget.ReturnBlockingWeapon().Size - inHit.myWeaponStats.Size <= 4))
                Weapon_Stats.PlaySound(inTarget.ReturnBlockingWeapon(), WeaponSounds.Block);
        }

        //impactpow effect generation
        Wounds_System.ImpactPows powIndex = inHit.myHitSeverity == HitSeverity.Hit ? Wounds_System.ImpactPows.BlockBad : (myGrade == BlockGrade.Perfect ? Wounds_System.ImpactPows.BlockPerfect : Wounds_System.ImpactPows.Block);
        // Impact effect: BlockBad for an undone block (Hit), BlockPerfect for Perfect, and Block
        // for everything else, including ComboBreak.
        Wounds_System.CreateEffect(Wounds_System.Default_ImpactPows[powIndex], inHit.myHitLocation, -inHit.myDir, inTarget.myRoom);
        Combat_Manager.BlockConnects(inTarget);
        //damage after averaging
        inHit.myDamage *= damageMod;
        // Stored after myDamage has been multiplied by damageMod, the only point where the block
        // reduction takes effect; the target's block hook then sees the final values.
        inResult.myBlockGrade = myGrade;
        inTarget.myAction_Block(inTarget, inHit);
        return true;
    }
    #endregion
    #region Bladelock Check/React
    /// <summary>
    /// Mutual melee clash. Both sides must be swinging at each other in the Melee state with
    /// right-hand weapons that allow it; neither may be dead or a player mid-finisher; size and
    /// grapple checks must pass; and the target's level must be at least the attacker's, or the
    /// target has Hero. The hit then becomes a bladelock grapple instead of damage, and the true
    /// return makes CheckHit ignore it.
    /// </summary>
    public static bool Check_BladeLock(Target_Object inAttacker, Combatant_Base inTarget, HitData inHit)
    {
        if (inTarget.inMeleeSwing && inAttacker && inAttacker.inMeleeSwing && inAttacker.myType_Combatant && inTarget.myState == StateList.Melee && inAttacker.myState == StateList.Melee && !(inAttacker.amPlayer && inAttacker.myType_Combatant.myMeleeAction == MeleeAction.Finisher) && !(inTarget.amPlayer && inTarget.myType_Combatant.myMeleeAction == MeleeAction.Finisher) && !inTarget.AmDead() && !inAttacker.AmDead() && inTarget.AmMeleeOrUnarmed && inAttacker.AmMeleeOrUnarmed && inAttacker.myMeleeTarget == inTarget && inTarget.myMeleeTarget == inAttacker && !inAttacker.ReturnUsedWeapon(HandItems.RightHand).HaveTrait(WeaponTraits.NoBladeLock) && !inTarget.ReturnUsedWeapon(HandItems.RightHand).HaveTrait(WeaponTraits.NoBladeLock) && inAttacker.ReturnSynchPartnerSizeCheck(inTarget) && inTarget.AmHoldItem(HandItems.RightHand) && inAttacker.AmHoldItem(HandItems.RightHand) && !inTarget.HaveTrait(TraitList.NoMelee) && !inAttacker.HaveTrait(TraitList.NoMelee) && (inTarget.MyLevel >= inAttacker.MyLevel || Stats_Manager.HaveTrait(inTarget, TraitList.Hero)) && Grapple_Manager.GrappleTargetValid(inTarget))
        {
            //positive results
            inHit.myHitSeverity = HitSeverity.Blocked;
            Weapon_Stats.PlaySound(inAttacker.ReturnBlockingWeapon(), WeaponSounds.Block);
            Weapon_Stats.PlaySound(inTarget.ReturnBlockingWeapon(), WeaponSounds.Block);
            UnityEngine.Object.Instantiate(Resources.Load("Effects/Particles_RicochetBlock"), inHit.myHitLocation + inHit.myNormal * 0.15f, Quaternion.LookRotation(inHit.myNormal));
            // The grapple starts with the attacker as the initiating combatant and an animation
            // card looked up by name.
            Grapple_Manager.ConnectGrapple(inAttacker.myType_Combatant, inTarget, StatCard_Animation.ReturnCardByName("G2_SwordLock"));
            //immediately make bladelocked combatant intangible to melee
            if (!inTarget.ReturnAmIntangible())
                inTarget.MakeIntangible(1f / 60f);
            //check if continue swinging is optimal
            inTarget.CheckForBladelockEffect();
            return true;
        }
        return false;
    }
    #endregion      
    #region TacBar Hit Check/React
    /// <summary>
    /// Tactical dodge roll for hits that were not blocked. The gate needs a range modifier other
    /// than -1, tac sub-skill above 0, an alerted controller, no active tac denial window, and
    /// sub-skill 3 or more when ragdolled or the tac bar is empty. Melee and unarmed hits get in
    /// only under combo-breaker dodge timing. Returns true only for a full Miss, which ends
    /// CheckHit; a Graze continues into armor reduction.
    /// </summary>
    public static bool Check_TacBarHit(Combatant_Base inTarget, HitData inHit, HitResult inResult)
    {
        //tacbar hit conditions
        if (inHit.myRangeMod != -1 && inTarget.subSkill_TacBar > 0 && inTarget.myController.myAlertStatus > 0 && !(inTarget.amRagdoll && inTarget.subSkill_TacBar < 3) && !PriteVan.ScaledTimerFrameNotReached(inTarget.myFrame_DenyTacBarUntil) && !(inTarget.myData.myTacbar == 0 && inTarget.subSkill_TacBar < 3) && !((inHit.myDamageSource == DamageSource.Unarmed || inHit.myDamageSource == DamageSource.Melee) && !Combat_Manager.ReturnIsComboBreakerTiming_ForDodge(inTarget, inHit.mySource, inHit.myDamageSource)))
        {
            // intro tacbar check
            int tempCheck = Combat_Manager.CalculateTacLevelAfterPenetration(inTarget, inHit);

            //Combo Breaker timing?
            if (inHit.myDamageSource == DamageSource.Unarmed || inHit.myDamageSource == DamageSource.Melee)
            {
                // A combo breaker overrides the penetration level with 2, which the switch maps to
                // Miss.
                if (Combat_Manager.ReturnIsComboBreakerTiming_ForDodge(inTarget, inHit.mySource, inHit.myDamageSource))
                {
                    tempCheck = 2;
                    Combat_Manager.BreakCombo(inTarget, inHit.mySource, inHit.myHitLocation, true);
                }
            }
            //assign TacBar severity respectively
            switch (tempCheck)
            {
                // Level 0 is a clean Hit, 1 is a Graze, and 2 or any other value is a Miss.
                case 0:
                    inHit.myHitSeverity = HitSeverity.Hit;
                    break;
                case 1:
                    inHit.myHitSeverity = HitSeverity.Graze;
                    break;
                default:
                    inHit.myHitSeverity = HitSeverity.Miss;
                    break;
            }
            //hazard hit conditions
            if (inHit.myHitSeverity == HitSeverity.Graze && (inHit.myDamageSource == DamageSource.Hazard || inHit.myDamageSource == DamageSource.Terrain))
                inHit.myHitSeverity = HitSeverity.Hit; //upgrade glancing blows back to hit from hazard damage to avoid ambiguity instagibs
            else if (inHit.myHitSeverity == HitSeverity.Miss || inHit.myHitSeverity == HitSeverity.Graze)
            {
                //register reaction and calc related dodge data
                inResult.RegisterReaction(HitReaction.TacDodge);
                // Tac damage starts at 3. Multi-shot ranged weapons add 25% per extra shot (5
                // shots give 3 × 2 = 6), then the attacker's tacDamageMult applies, plus a flat
                // 0.5 for Highground shooters more than 2 units above the target.
                inHit.myTacDamage = 3;
                //stack-ups when repeatedly shot
                if (inHit.myWeaponStats != null && inHit.myWeaponStats.AmRanged)
                    inHit.myTacDamage *= 1 + (inHit.myWeaponStats.Shots - 1) * 0.25f;
                if (inHit.mySource && inHit.mySource.myType_Combatant)
                    inHit.myTacDamage *= inHit.mySource.myType_Combatant.tacDamageMult;
                if (inHit.myDamageSource == DamageSource.Ranged && inHit.mySource && inHit.mySource.Position.y > inTarget.Position.y + 2f && Stats_Manager.HaveSkill(inHit.mySource, SkillsList.Highground))
                    inHit.myTacDamage += 0.5f;
                //final tacbar damage
                inHit.myTacDamage = Combat_Manager.CalculateTacDamage(inTarget, inHit.myRangeMod, true, inHit.myTacDamage);
                // noDamage zeroes tac damage after CalculateTacDamage, so such hits still dodge
                // but drain nothing.
                if (inHit.noDamage)
                    inHit.myTacDamage = 0f;
                // Attackers that cannot sweet-spot get a range modifier of at least 1, which
                // blocks ranged crits in CheckUpgradeToCrit, since those need 0 or less.
                if (inHit.mySource && inHit.mySource.myType_Combatant && !inHit.mySource.myType_Combatant.can_SweetSpot)
                    inHit.myRangeMod = Mathf.Max(1, inHit.myRangeMod);
                //awarding experience
                Stage_Manager.BroadcastXP(inTarget, DamageSource.Terrain, Stats_Manager.ReturnSkewedAcroXP(1 + inHit.myDamage * 0.05f, inTarget));
                //timers refreshed
                inTarget.SetLastAttacker(inHit.mySource, 1);
                // Only Miss returns true; a Graze returns false, so armor and application continue
                // for it.
                if (inHit.myHitSeverity == HitSeverity.Miss)
                    return true;
            }
        }
        return false;
    }
    #endregion
    #region Apply Hit - Automaton
    /// <summary>
    /// Automaton application, called from CheckHit. The crit, graze and minimum floors apply first,
    /// then bonuses, then scaling into a separate appliedDamage that only Health_Manager sees,
    /// while the totals use myDamage. The corpus threshold is always ignored. Death is registered
    /// whenever damage lands on a dead target, gore uses the first hit, and KillMe runs only if it
    /// has not run yet.
    /// </summary>
    public static bool ApplyHit(Automaton_Base inTarget, HitData inHit, HitResult inResult)
    {
        CheckUpgradeToCrit(inHit);
        SetGrazeAndMinDamage(inTarget, inHit);
        ApplyBonusDamage(inTarget, inHit);

        //returned damage modified by a couple different factors
        float appliedDamage = ReturnDamageAfterScalingFactors(inTarget, inHit);
                
        //apply
        bool tempCheck = ApplyDamageToTarget(inTarget, appliedDamage, inHit, inResult.myAttacker, true);
        // A true from ApplyDamageToTarget counts as corpus loss and re-enables bleeding for this
        // hit.
        inResult.lostCorpus |= tempCheck;
        inHit.noBleed &= !tempCheck;

        if (inHit.myDamage != 0f && Health_Manager.ReturnCharacterDead(inTarget))
            inResult.RegisterReaction(HitReaction.Death);

        //assigning totals to result
        inResult.totalDamage += inHit.myDamage;
        inResult.RegisterHighestSeverity(inHit.myHitSeverity);

        //weapon reaction is queued up
        ResolveWeaponReaction(inTarget, inHit.myHitPart, new WeaponReaction(inHit.myWeaponStats, inHit.mySource, inHit.myDamageBase, inHit.myDamageType,
                inHit.myDamageSource,
                inHit.myHitLocation, inHit.myDir, tempCheck, inResult.DeathFlags.Contains((inResult.myFirstHit.amHeadshot ? DeathFlags.HeadDestroyed : DeathFlags.BodyDestroyed)),
                inHit.myHitSeverity, inHit.amHeavy));
        //weak hit sound check
        CheckAndPlayWeakSpotHitSound(inHit);
        
        // HaveRunKillMe keeps KillMe from running again on a target it has already killed.
        if (inResult.myReaction == HitReaction.Death && !inTarget.HaveRunKillMe)
            inTarget.KillMe(inResult.myAttacker, inHit.myWeaponStats);
        //place generic blood on character/environment... or deal blunt trauma
        if (!inResult.myFirstHit.noBleed && inResult.totalDamage > 0f)
        {
            // Gore uses the first hit's data but the whole result's damage, and runs only when the
            // first hit allows bleeding.
            Wounds_System.ApplyGore(inTarget, inResult.totalDamage, inResult.myFirstHit.myHitLocation, inResult.myFirstHit.myDir, inResult.myFirstHit.myNormal, inResult.myFirstHit.myDamageType, 
                inResult.myFirstHit.myDamageSource, inResult.myFirstHit.myHitPart, inResult.lostCorpus, inResult.lostCorpus, inResult.myFinalSeverity == HitSeverity.Crit);
            if (Wounds_System.ReturnBloodShouldSpray(inResult.myFinalSeverity, inResult.myFirstHit.myDamageType))
                Wounds_System.BloodPuffOnHit(inTarget, inResult.totalDamage, inResult.myFirstHit.myHitLocation, inResult.myFirstHit.myNormal, inResult.myFirstHit.myHitPart.myTransform);
			// Optional per-part effect, spawned under the room's debris container.
			if (inResult.myFirstHit.myHitPart.HitEffect)
				Object.Instantiate(inResult.myFirstHit.myHitPart.HitEffect, inResult.myFirstHit.myHitLocation, Quaternion.LookRotation(inResult.myFirstHit.myNormal), inTarget.myRoom.allDebris);
		}

        PostHitReaction(inTarget, inResult);

        // Always true once reached, even when no damage landed.
        return true;
    }
    #endregion
    #region Apply Hit - Combatant
    /// <summary>
    /// Combatant application, called by HitCombatant after CheckHit succeeds. It uses the same
    /// damage pipeline as the automaton overload plus a melee stunlock reduction, decides Death,
    /// Stun or Wince, and queues skill effects such as ShotgunBlastoff, PerfectSights, Ablation,
    /// PunchEnerv, Revelator and BluntKnockback for ResolveHitReaction. The return comes from
    /// ReturnHitStopsHere, except that a tactical Miss returns false early after recording its tac
    /// damage.
    /// </summary>
    public static bool ApplyHit(Combatant_Base inTarget, HitData inHit, HitResult inResult)
    {
        //tactical dodge reaction
        if (inResult.myReaction == HitReaction.TacDodge)
        {
            inResult.highestTacDamage = Mathf.Max(inResult.highestTacDamage, inHit.myTacDamage);
            if (inHit.myHitSeverity <= HitSeverity.Miss)
                return false;
        }

        CheckUpgradeToCrit(inHit);
        SetGrazeAndMinDamage(inTarget, inHit);
        ApplyBonusDamage(inTarget, inHit);

        //extra damage on lethal hits for ranged
        bool ignoreThresh = inHit.myDamageSource == DamageSource.Thrown || inHit.myDamageSource == DamageSource.Explosion || inHit.myDamageSource == DamageSource.Hazard || (inHit.mySource && inHit.myDamageSource == DamageSource.Ranged && (inHit.myDamage > inTarget.MyHealth && Stats_Manager.HaveSkill(inHit.mySource, SkillsList.GreatShot) || Stats_Manager.HaveSkill(inHit.mySource, SkillsList.ZeroTolerance)))
            || (inHit.mySource && inHit.myDamageSource == DamageSource.Melee && inHit.myDamage > inTarget.MyHealth && Stats_Manager.HaveSkill(inHit.mySource, SkillsList.MinorLeague)) || inTarget.MyHealth <= 1;

        //returned damage modified by a couple different factors
        float appliedDamage = ReturnDamageAfterScalingFactors(inTarget, inHit);
        //apply stun lock taken down damage amount
        appliedDamage = Mathf.Lerp(appliedDamage, appliedDamage / 5f, inTarget.timesHitMelee_Stunlock / 10f);
        
        // ignoreThresh is true for thrown, explosion and hazard damage, for ranged hits with
        // ZeroTolerance or lethal GreatShot hits, for lethal melee with MinorLeague, and for
        // targets at 1 health or less. Stunlock uses Lerp with hits/10 clamped to 1: 10 damage
        // after 5 stunlock hits becomes 6, and 10 or more hits leave a fifth.
        bool tempCheck = ApplyDamageToTarget(inTarget, appliedDamage, inHit, inResult.myAttacker, ignoreThresh);

        //sever corpus check from result and hit result
        inResult.lostCorpus |= tempCheck;
        // Once any hit in this result has lost the corpus, every later hit bleeds.
        inHit.noBleed &= !inResult.lostCorpus;

        //noBleed trait is disabled for parts like mouth wounds that barely bleed
        inHit.noBleed |= inTarget.NegateGoreHit(inResult.myFirstHit.myHitPart.PartType);

        //target condemned or not? stunned if so, winces if shoutout from weapon
        if (inHit.myDamage > 0f)
        {
            // Death needs damage on a dead target plus ragdoll, corpus loss, an earlier KillMe, a
            // Weak part, or a PriteVan.randNum(0, 40) value below the damage. Otherwise, unless
            // already TacDodge: by precedence, a Stun damage type always stuns. Other hits stun
            // when not Blocked, not already Wince, the target is not dead, and they are not a
            // Graze, unless the attacker can graze-kill or an unsynched target's trauma has
            // reached the threshold. Failing that, an unblocked hit without corpus loss on a
            // target that is not blocking winces.
            if (Health_Manager.ReturnCharacterDead(inTarget) && (inTarget.amRagdoll || inResult.lostCorpus || inTarget.HaveRunKillMe || inHit.myHitPart.Vitality == PartLogger.PartVitality.Weak || PriteVan.randNum(0, 40) < inHit.myDamage))
                inResult.RegisterReaction(HitReaction.Death);
            //stun reaction check on combatants
            else if (inResult.myReaction != HitReaction.TacDodge)
            {
                //stun general conditions
                //melee and ranged hits connect, but aren't blockable or weapon hits; decapitation glazes don't stun
                if (inHit.myDamageType == DamageType.Stun || (inHit.myHitSeverity != HitSeverity.Blocked && inResult.myReaction != HitReaction.Wince && (!(inHit.myHitSeverity == HitSeverity.Graze) || (inHit.mySource && inHit.mySource.myType_Combatant && inHit.mySource.myType_Combatant.can_GrazeKill) || (!inTarget.amSynched && Health_Manager.CheckTraumaAtThresh(inTarget)))) && !Health_Manager.ReturnCharacterDead(inTarget))
                    inResult.RegisterReaction(HitReaction.Stun);
                //wince reaction rolled if knockdown not registered
                //not when guarding with gun or weapon; only occurs if attacker is enabled to knock down due to conditions met
                else if (inHit.myHitSeverity != HitSeverity.Blocked && !tempCheck && !inTarget.AmBlocking())
                    inResult.RegisterReaction(HitReaction.Wince);
            }
        }

        //shotgun can be used to blast someone off... or trick someone into dying against conventional wisdom
        if (tempCheck && inHit.myDamageSource == DamageSource.Ranged && inHit.mySource && inHit.myWeaponStats.WeaponCategory == WeaponCategories.Shotgun && Stats_Manager.HaveSkill(inHit.mySource, SkillsList.ShotgunBlastoff) && PriteVan.CheckInRange(inHit.myHitLocation, inHit.mySource.myTransform.position, 7f))
            inResult.SkillEffects.Add(SkillsList.ShotgunBlastoff);

        //strong weakspot shots apply offensive cover
        if (inHit.myDamageSource == DamageSource.Ranged && inHit.mySource && inHit.mySource.myType_Combatant && inHit.mySource.myType_Combatant.can_RecoverRecoilOnHit)
            inResult.SkillEffects.Add(SkillsList.PerfectSights);

        //h2h reactions (force)
        if (inHit.myDamageSource == DamageSource.Unarmed && inHit.mySource && !inTarget.AmBlocking())
        {
            //ablation check
            if (Stats_Manager.HaveSkill(inHit.mySource, SkillsList.Ablation))
                inResult.SkillEffects.Add(SkillsList.Ablation);
            //punchener
            if (Stats_Manager.HaveSkill(inHit.mySource, SkillsList.PunchEnerv))
                inResult.SkillEffects.Add(SkillsList.PunchEnerv);
        }

        //covered but punched in face
        if (inTarget.myCoverPoint && inHit.myDamageSource == DamageSource.Unarmed && inHit.mySource && !inTarget.amRagdoll && Stats_Manager.HaveSkill(inHit.mySource, SkillsList.Revelator))
            inResult.SkillEffects.Add(SkillsList.Revelator);

        //weapon hit status reaction
        if (inHit.mySource != null && inHit.myWeaponStats != null && inHit.myWeaponStats.AmThrown && inHit.myWeaponStats.HaveTrait(WeaponTraits.DisarmHit) && Stats_Manager.HaveSkill(inHit.mySource, SkillsList.MadarangDisarm))
        {
            // Chance is 0.75 × clamp01(attacker level / target level), via Lerp(tempMod, 0, 0.25);
            // for example, level 3 against level 6 gives 0.5, then 0.375.
            float tempMod = Mathf.Clamp01((float)inHit.mySource.MyLevel / inTarget.MyLevel);
            if (PriteVan.RandomChance(Mathf.Lerp(tempMod, 0, 0.25f)))
                inResult.SkillEffects.Add(SkillsList.DisarmingShot);
        }

        //smack chance actually reaches a target
        if (inHit.myDamageSource == DamageSource.Melee)
        {
            //only killer knockback for now
            if ((inHit.myWeaponStats != null && inHit.myWeaponStats.Trait_AmHuge) || (inHit.myDamageType == DamageType.Blunt && inHit.amHeavy && inHit.mySource && Stats_Manager.HaveSkill(inHit.mySource, SkillsList.BluntKnockback)))
                inResult.SkillEffects.Add(SkillsList.BluntKnockback);
        }
        

        //total damage dealt for the hit that was rolled
        inResult.totalDamage += inHit.myDamage;

        //highest severity assignment
        inResult.RegisterHighestSeverity(inHit.myHitSeverity);

        //reaction queued up for the last weapon that scored a hit
        ResolveWeaponReaction(inTarget, inHit.myHitPart, new WeaponReaction(inHit.myWeaponStats, inHit.mySource, inHit.myDamageBase, inHit.myDamageType,
            inHit.myDamageSource,
            inHit.myHitLocation, inHit.myDir, tempCheck, inResult.DeathFlags.Contains((inResult.myFirstHit.amHeadshot ? DeathFlags.HeadDestroyed : DeathFlags.BodyDestroyed)),
            inHit.myHitSeverity, inHit.amHeavy));

        //hit stops NOW if these conditions met
        return ReturnHitStopsHere(inTarget, inHit, inResult);
    }
    /// <summary>
    /// Returns false only for tactical dodges, Grazes, or a ranged hit that passes all these: a
    /// range modifier above -1, corpus lost or target already killed, gore allowed on the part, not
    /// a target over scale 1.5 without Mushy, no source or an Unobstructed one, and a passed chance
    /// roll. Thrown-category weapons also return false after corpus loss or a kill when their
    /// source has Throwmaster. Every other hit returns true.
    /// </summary>
    private static bool ReturnHitStopsHere(Combatant_Base inTarget, HitData inHit, HitResult inResult)
    {
        // The chance is armorPiercing / 15, further divided by 3 unless the type is Piercing: 30
        // AP gives 2 for Piercing and about 0.67 otherwise.
        if (inResult.myReaction != HitReaction.TacDodge && inHit.myHitSeverity != HitSeverity.Graze && 
            //only ranged can kill in the aggregate here
            (inHit.myRangeMod <= -1 || inHit.myDamageSource != DamageSource.Ranged || (!inResult.lostCorpus && !inTarget.HaveRunKillMe) || //target must be condemned
            //certain targets not allowing it; melee can aggregate
            inTarget.NegateGoreHit(inHit.myHitPart.PartType) || inTarget.MyScale > 1.5f && !Stats_Manager.HaveTrait(inTarget, TraitList.Mushy) ||
            //non-standard skills and casual difficulty no-death override
            (!PriteVan.RandomChance(inHit.myArmorPiercing / 15 / (inHit.myDamageType == DamageType.Piercing ? 1 : 3))  || (inHit.mySource != null && !Stats_Manager.HaveSkill(inHit.mySource, SkillsList.Unobstructed)))))
        {
            //conditions for normal hit exception that thrown hits can end without applying to heads and bodies use
            if (inHit.myDamageSource == DamageSource.Thrown && inHit.myWeaponStats != null && inHit.myWeaponStats.WeaponCategory == WeaponCategories.Thrown)
            {
                //say hit stops HERE if no corpus lost regardless of hit location
                if (!inResult.lostCorpus && !inTarget.HaveRunKillMe)
                    return true;
                //no voilent death if target is capable of doing so and we don't
                else if (inHit.mySource == null || !inHit.mySource.HaveSpecialTrait(SkillsList.Throwmaster))
                    return true;
            }
            else
                return true;
        }
        //waving damage can proc what happens on hit
        return false;
    }
    #endregion
    #region Apply Hit Results
    /// <summary>
    /// Plays out a combatant's accumulated result. Death, stun or wince setup comes first; then
    /// shared steps run: deflection effects, knockback, skill effects, tantrum, gore, ragdoll death
    /// forces, camera, chatter, XP and timers, ending in PostHitReaction. Early returns skip
    /// everything after them, including PostHitReaction. Most effects take location, direction,
    /// part and type from myFirstHit and size from totalDamage.
    /// </summary>
    public static void ResolveHitReaction(Combatant_Base inTarget, HitResult inResult)
    {
        //re-assing timers on combatant
        inTarget.SetLastAttacker(inResult.myAttacker, 0);

        // Set only by the ragdoll-death path and read near the end, after gore, to apply ragdoll
        // forces.
        bool deathAnimWillPlay = false;
        //chosen flag override
        if (inResult.myReaction == HitReaction.None)
        {
            // A None result returns early only when the first hit's faction cannot attack the
            // target.
            if (!Combat_Manager.FactionIsAttackable(inResult.myFirstHit.myFaction, inTarget.myFaction))
                return;
        }
        //tac dodge wins out
        else if (inResult.myReaction == HitReaction.TacDodge)
        {
            inTarget.TacDodgeMovement(inResult.myFirstHit.myDir);
            //increase Tac Bar amt
            bool checkRangeMod = inResult.myFirstHit.myDamageSource == DamageSource.Ranged && inResult.myFirstHit.myRangeMod <= 0 && inResult.myAttacker && inResult.myAttacker.HaveSkill(SkillsList.PrecisionShooter);
            // HitTacBar gets true when a PrecisionShooter attacker's ranged first hit had a range
            // modifier of 0 or less, plus the largest tac damage recorded across the result.
            Combat_Manager.HitTacBar(inTarget, checkRangeMod, inResult.highestTacDamage);

            Game_Manager.SlowMo_SinglePlayerOnly(0.7f, 0.7f, inTarget);

            // A pure dodge stops here. A Graze that still dealt damage falls through to the shared
            // effects below.
            if (inResult.totalDamage == 0)
            {
                // Pin-down lerps velocity toward zero by 2500 / mass² / scale, clamped to 1 by
                // Lerp, so a mass-50, scale-1 body stops dead while a mass-100 body keeps three
                // quarters.
                if (!inTarget.myRigidbody.isKinematic && inResult.myAttacker && inResult.myAttacker.can_PinDown && inResult.myFirstHit.myDamageSource == DamageSource.Ranged && !inTarget.ReturnAmInvincible())
                {
                    inTarget.ApplySuddenVelocityToCharacter(Vector3.Lerp(inTarget.myRigidbody.velocity, Vector3.zero, 2500f / Mathf.Pow(inTarget.myRigidbody.mass, 2f) / inTarget.myData.myScale));
                    inTarget.penaltyAccel = 15f;
                }
                return;
            }
        }
        //enact death anim if dead
        else if (inResult.myReaction == HitReaction.Death)
        {
            // Headshot or Bodyshot is recorded for every death reaction, even on a target that was
            // already killed.
            inResult.DeathFlags.Add(inResult.myFirstHit.amHeadshot ? DeathFlags.Headshot : DeathFlags.Bodyshot);
            // Damage-type deaths run only before KillMe. When Disintegrate_Nexus,
            // Disintegrate_Clockwork or DeRes applies, the final severity drops from Crit to Hit,
            // so the crit conditions below do not fire. The else belongs only to the DeRes test,
            // so Negative and Prime deaths still reach ApplyDeathByDamageType.
            if (!inTarget.HaveRunKillMe)
            {
                //unique death anim by damage
                if (inResult.myFirstHit.myDamageType == DamageType.Negative && inTarget.ReturnCanBeGibbed() && Wounds_System.Disintegrate_Nexus(inTarget))
                    inResult.myFinalSeverity = HitSeverity.Hit;
                if (inResult.myFirstHit.myDamageType == DamageType.Prime && inTarget.ReturnCanBeGibbed() && Wounds_System.Disintegrate_Clockwork(inTarget, PriteVan.ReturnVectorNoY(inResult.myFirstHit.myDir)))
                    inResult.myFinalSeverity = HitSeverity.Hit;
                if (inResult.myFirstHit.myDamageType == DamageType.DeRes && inTarget.ReturnCanBeGibbed())
                {
                    Wounds_System.DeResToDeath(inTarget);
                    inResult.myFinalSeverity = HitSeverity.Hit;
                }
                else if (!inTarget.NegateGoreHit(inResult.myFirstHit.myHitPart.PartType))
                    Wounds_System.ApplyDeathByDamageType(inResult.myFirstHit.myDamageType, inTarget);
            }
            //assign death flags; ragdoll death if we have ragdoll or there are no death animations named for this model
            if (inTarget.amRagdoll && inTarget.myState == StateList.Dead)
                inTarget.StopVoice(false);
            else if (inTarget.amRagdoll || !inTarget.HaveDeathAnims(inResult.myFirstHit.amHeadshot) || (!Stats_Manager.HaveTrait(inTarget, TraitList.Mushy) && (inResult.myFinalSeverity == HitSeverity.Crit || inResult.myFirstHit.myDamageType == DamageType.Blunt || inResult.totalDamage >= 20f || inTarget.HaveRunKillMe || inTarget.HasDeathFlag(DeathFlags.Burned) || inTarget.HasDeathFlag(DeathFlags.Nega)) && !inTarget.ReplaceDeathAnimation))
            {
                // Ragdoll death is chosen for ragdolls and for models without matching death
                // animations. On non-Mushy targets that do not replace their death animation, it
                // is also chosen for crits, blunt hits, 20+ total damage, an earlier KillMe, or
                // Burned or Nega flags. doBloodyCrash marks explosions and heavy GoreyKill weapon
                // hits, which gib from 5 damage, against 10 for crit or hazard hits and 40
                // otherwise.
                bool doBloodyCrash = inResult.myFirstHit.myDamageSource == DamageSource.Explosion || (inResult.myFirstHit.amHeavy && inResult.myFirstHit.myWeaponStats != null && inResult.myFirstHit.myWeaponStats.HaveTrait(WeaponTraits.GoreyKill));
                //gibbing parameters
                if (inTarget.ReturnCanBeGibbed() && !inTarget.NegateGoreHit(inResult.myFirstHit.myHitPart.PartType) && (((inResult.totalDamage >= 5 && doBloodyCrash) || (inResult.totalDamage >= 10 && (inResult.myFinalSeverity == HitSeverity.Crit || inResult.myFirstHit.myDamageSource == DamageSource.Hazard)) || inResult.totalDamage >= 40f)))
                {
                    // The threshold alone grants MajorDamage. Part destruction also needs a bloody
                    // crash, or a gibbing damage type that passes a Lerp(0, (1 slashing, 0.5
                    // otherwise) / scale, total/20) chance with no rope-linked weapon; 10 slashing
                    // damage on scale 1 gives 0.5.
                    inResult.DeathFlags.Add(DeathFlags.MajorDamage);
                    if ((doBloodyCrash) ||
                        //spawned gib damage types
                        (Wounds_System.IsGibbingDamageType(inResult.myFirstHit.myDamageType) && PriteVan.RandomChance(Mathf.Lerp(0, (inResult.myFirstHit.myDamageType == DamageType.Slashing ? 1f : 0.5f) / inTarget.myData.myScale, inResult.totalDamage / 20f))
                        && (inResult.myFirstHit.myWeaponStats == null || inResult.myFirstHit.myWeaponStats.LinkedHeld == null || inResult.myFirstHit.myWeaponStats.LinkedHeld.myRope == null)))
                    {
                        if (inResult.myFirstHit.amHeadshot)
                            inResult.DeathFlags.Add(DeathFlags.HeadDestroyed);
                        else
                        {
                            inResult.DeathFlags.Add(DeathFlags.BodyDestroyed);
                            // Damage per squared scale decides obliteration: at least 15 with the
                            // Explosive type, or at least 10 for non-blunt crits and 25 otherwise,
                            // followed by a 0.5 chance, or 0.75 from 35 up. For example, 30
                            // non-crit damage at scale 1 reaches 25 and gets the 0.5 roll.
                            float tempCheck = inResult.totalDamage / (inTarget.MyScale * inTarget.MyScale);
                            if ((tempCheck >= 15f && inResult.myFirstHit.myDamageType == DamageType.Explosive) || tempCheck >= (inResult.myFinalSeverity == HitSeverity.Crit && inResult.myFirstHit.myDamageType != DamageType.Blunt ? 10f : 25f))
                            {
                                if (PriteVan.RandomChance(tempCheck >= 35f ? 0.75f : 0.5f))
                                    inResult.DeathFlags.Add(DeathFlags.Obliterated);
                            }
                        }
                        if (inResult.myAttacker)
                            inResult.myAttacker.AttemptScareAttackers(1f, inTarget);
                    }
                }

                //armor blown off on major damage
                if (inResult.DeathFlags.Contains(DeathFlags.MajorDamage))
                {
                    //armor is blown off by a hit
                    if (inResult.myFirstHit.amHeadshot || (inResult.myFirstHit.myWeaponStats != null && !inResult.myFirstHit.myWeaponStats.AmRanged))
                    {
                        // Blow-off force is (dir × 0.7 + up) × (8 + total/2); 20 damage gives a
                        // factor of 18, and the hat gets three quarters of it.
                        Vector3 tempForce = (inResult.myFirstHit.myDir * 0.7f + Vector3.up) * (8 + inResult.totalDamage / 2);
                        if (PriteVan.RandomChance(0.75f))
                            inTarget.TurnArmorToDebris(Catalog_Armor.ArmorSlots.Face, tempForce);
                        if (PriteVan.RandomChance(0.5f))
                            inTarget.TurnArmorToDebris(Catalog_Armor.ArmorSlots.Mouth, tempForce);
                        if (PriteVan.RandomChance(0.5f))
                            inTarget.TurnArmorToDebris(Catalog_Armor.ArmorSlots.Hat, tempForce * 0.75f);
                    }
                }
                
                //flag recieved
                inTarget.GiveDeathFlags(inResult.DeathFlags);
                // KillMe source is CritDamage only when the final severity is still Crit after any
                // disintegration downgrade. A flag added to DeathFlags after GiveDeathFlags is
                // still read by the part-destruction step below.
                if (!inTarget.HaveRunKillMe)
                    inTarget.KillMe(inResult.myAttacker, inResult.myFinalSeverity == HitSeverity.Crit ? KillSource.CritDamage : KillSource.Damage);
                //guarantee gore status on character death
                if (inResult.lostCorpus && Wounds_System.IsGibbingDamageType(inResult.myFirstHit.myDamageType) && Stats_Manager.HaveTrait(inTarget, TraitList.AlwaysGoreDeath) && inTarget.myState == StateList.Dead)
                    inResult.DeathFlags.Add(inResult.myFirstHit.amHeadshot ? DeathFlags.HeadDestroyed : DeathFlags.BodyDestroyed);

                //lethal hit ends in ragdoll death forces
                deathAnimWillPlay = true;
            }
            else if (inResult.lostCorpus)
                inTarget.CondemnMe(inResult.myAttacker, KillSource.Damage, inResult.myFirstHit.amHeadshot);
            // Voice stops for every death reaction, after whichever death path ran.
            inTarget.StopVoice(true);
        }
        //the below reactions can't be performed by characters already under controlled state
        else if (inResult.myReaction == HitReaction.Stun)
        {
            // Stun handling is skipped while synched with a partner.
            if (!inTarget.amSynched || !inTarget.synchPartner)
            {
                // Launches into ragdoll on corpus loss, a knockdown hit, or a 6th-plus stunlocked
                // hit from an equal or bigger attacker on an idle-stunned target, and only with a
                // sourced first hit on a target that is not ragdolled or teleporting. If
                // ragdolling fails the target is re-stunned instead; either way, launched stays
                // true and the dizzy and wince roll below is skipped.
                bool launched = false;
                //launch target if hit by blast damage
                if (inResult.lostCorpus || (inResult.myAttacker && !inResult.myFirstHit.noKill && inResult.myAttacker.MyScale >= inTarget.MyScale &&
                    inTarget.myState == StateList.Stun && inTarget.myStunAction == StunAction.NONE && inTarget.timesHitMelee_Stunlock >= 6) || inResult.myFirstHit.knockdownHit)
                {
                    //ragdoll hit from melee/unarmed with shovel power
                    if (!inTarget.amRagdoll && !inTarget.AmTeleporting && inResult.myFirstHit.mySource)
                    {
                        launched = true;
                        if (inResult.myAttacker.amPlayer && inResult.lostCorpus)
                            Game_Manager.SlowMo_SinglePlayerOnly(0.4f, 0.8f, 0.9f, inTarget, inResult.myAttacker);
                        
                        if (!inTarget.amRagdoll && inTarget.AttemptRagdoll())
                        {
                            //ragdoll momentum
                            float tempMagitude = inResult.myFirstHit.myDamageSource == DamageSource.Melee || inResult.myFirstHit.myDamageSource == DamageSource.Unarmed ? Stats_Manager.ReturnAttributeActionCalc(inResult.myFirstHit.mySource, Stats_Manager.AttributeAction.ShovePower) : inResult.totalDamage_Unaltered * 2;
                            //evasion skills
                            tempMagitude *= Stats_Manager.ReturnAttributeActionCalc(inTarget, Stats_Manager.AttributeAction.ResistShove);
                            //doubled when knockdown
                            if (inResult.myFirstHit.amHeavy && inTarget.timesHitMelee_Stunlock >= 6)
                                tempMagitude *= 2f;
                            // Magnitude is ShovePower for melee or unarmed, otherwise twice the
                            // unaltered damage, times ResistShove, and doubled for heavy stunlock
                            // knockdowns. The force adds 10, so even zero still pushes, along the
                            // hit direction tilted up by half.
                            inTarget.myAnimator_Character.ApplyRagdollForce(inResult.myFirstHit.myDir + Vector3.up / 2, tempMagitude + 10, inResult.myFirstHit.myHitPart);
                            inTarget.myAnimator_Character.ApplyRagdollSpin(tempMagitude + 10, inResult.myFirstHit.myHitPart);
                            //stun stars
                            Effect_RagdollStars.ApplyRagdollStars(inTarget, true);
                            // Resetting the counter also removes the stunlock damage reduction in
                            // ApplyHit.
                            inTarget.timesHitMelee_Stunlock = 0;
                        }
                        else if (inTarget.myState != StateList.Dead)
                            //stun lock if vulnerable to it for idling for one frame
                            inTarget.ApplyStun(inResult.myFirstHit.amHeadshot ? ModelParts.Head : ModelParts.Body, true, StunAction.NONE);
                        //attacker being horrible by clobbering target on ragdoll facilitate bad sportsmanship emote behavior
                        if (inResult.myAttacker.myMeleeTarget == inTarget && inResult.myAttacker.myType_Combatant)
                        {
                            // An attacker that was meleeing this target drops its combo lock and
                            // target claim, and may queue a celebrate one-shot.
                            Combat_Manager.ClearMeleeComboLock(inResult.myAttacker.myType_Combatant);
                            AI_TargetClaimer.UnclaimMyTarget(inResult.myAttacker.myController);
                            if (inResult.myAttacker.myController.DoBehavior_CombatEmotes())
                                Controller_NPC.AttemptAddOneShot(inResult.myAttacker.myController, new AI_OneShots.OneShots(AI_OneShots.OS_Celebrate));
                        }
                    }
                }

                if (!launched)
                {
                    float tempStunMod;
                    //force lands hit
                    if (inResult.myFirstHit.myDamageType == DamageType.Force)
                    {
                        // Force hits never reached health, since ApplyDamageToTarget skips them,
                        // and become knockback here: (total × 6)^0.9, scaled by 1 + trauma/health,
                        // with 1 − 1/total as the other factor. For example, 10 damage at no
                        // trauma gives about 39.8 and 0.9.
                        float newForce = Mathf.Pow(inResult.totalDamage * 6, 0.9f);
                        float newForce_AD = 1f - 1f / inResult.totalDamage;
                        float newForce_DH = 1f + inTarget.myTrauma / inTarget.MyHealth;
                        inTarget.ApplyKnockbackHit(newForce_AD * newForce_DH, newForce * newForce_DH, 1f - 1f / inResult.totalDamage, inResult.myFirstHit.myDir + Vector3.up * 0.5f, inResult.myFirstHit.myHitPart, Vector3.up * 0.5f);
                    }
                    // Stun modifier: 0 by default, -999 for WeakHands attackers, and on heavy hits
                    // the attacker's UnarmedStun or BluntStun attribute, the latter at a quarter
                    // for non-blunt types.
                    tempStunMod = 0;
                    if (inResult.myAttacker && Stats_Manager.HaveTrait(inResult.myAttacker, TraitList.WeakHands))
                        tempStunMod = -999;
                    else if (inResult.myFirstHit.amHeavy)
                    {
                        if (inResult.myFirstHit.myDamageSource == DamageSource.Unarmed)
                            tempStunMod = Stats_Manager.ReturnAttributeActionCalc(inResult.myAttacker, Stats_Manager.AttributeAction.UnarmedStun);
                        else
                            tempStunMod = Stats_Manager.ReturnAttributeActionCalc(inResult.myAttacker, Stats_Manager.AttributeAction.BluntStun) * ((inResult.myAttacker && inResult.myFirstHit.myDamageType == DamageType.Blunt) ? 1 : 0.25f);
                    }
                    //can be dizzied check
                    bool ignoreThresh = inResult.lostCorpus || (inResult.myFirstHit.myHitPart.IgnoreNoPain && (inResult.myFirstHit.myDamageSource == DamageSource.Melee || inResult.myFirstHit.myDamageSource == DamageSource.Unarmed));
                    //priming hit
                    if (inResult.myFirstHit.myDamageType == DamageType.Shock)
                        tempStunMod *= 2.5f;
                    //stun hit
                    else if (inResult.myFirstHit.myDamageType == DamageType.Stun)
                    {
                        // Stun damage bypasses the dizzy threshold and modifier and applies its
                        // own stun from total damage.
                        ignoreThresh = true;
                        tempStunMod = 0;
                        Combat_Manager.ApplyDamageType_Stun(inTarget, inResult.totalDamage, 1f);
                    }
                    //stunlocking fists skill synergy enhancement
                    if (inResult.myFirstHit.myDamageSource == DamageSource.Unarmed && inResult.myFinalSeverity == HitSeverity.Crit && Stats_Manager.HaveSkill(inResult.myAttacker, SkillsList.StunningFist) && inResult.myAttacker.myType_Combatant.currentCombo.TotalHits > 10)
                        tempStunMod = Mathf.Lerp(tempStunMod, 3f, (float)inResult.myAttacker.myType_Combatant.currentCombo.TotalHits / 100);
                    //melee, unarmed and operative pistol hits may dizzy the character
                    bool canDizzy = !inResult.myFirstHit.noStun && !inTarget.ReturnAmInvincible() && (inTarget.myState != StateList.Stun || !inTarget.ReturnAmUnbreakable()) && !inTarget.AmTeleporting && (!inResult.myAttacker || inResult.myAttacker.MyScale >= inTarget.MyScale * 0.8f)
                        && (ignoreThresh || (!inTarget.amSynched && !Game_Manager.Check_PlayerNoStunLock(inTarget) && (!inResult.myAttacker || !Stats_Manager.HaveTrait(inResult.myAttacker, TraitList.WeakHands))
                            && (inResult.myFirstHit.myDamageSource == DamageSource.Unarmed || inResult.myFirstHit.myDamageSource == DamageSource.Melee
                                || (inResult.myFirstHit.myDamageSource == DamageSource.Ranged && inResult.myFirstHit.myWeaponStats != null && inResult.myFirstHit.myWeaponStats.WeaponCategory == WeaponCategories.Pistol && inResult.myAttacker && inResult.myAttacker.HaveSpecialTrait(SkillsList.Operative)))));
                    // canDizzy needs the hit to allow stun, a vulnerable, non-teleporting target
                    // that is not already unbreakably stunned, and an attacker at least 0.8 of its
                    // scale. It also needs either ignoreThresh, or an unsynched, stun-lockable
                    // target hit by melee, unarmed or an Operative's pistol without WeakHands.
                    // Before this, StunningFist pulls the modifier toward 3 by combo hits/100 (1
                    // at 40 hits becomes 1.8). A failed or disallowed dizzy falls back to Wince.
                    if (canDizzy && inTarget.AttemptDizzyChance(tempStunMod, inResult.myFirstHit.myHitPart.PartType, ignoreThresh, inResult.myFinalSeverity == HitSeverity.Crit))
                    {
                        if (inResult.myFirstHit.mySource)
                            AI_TargetClaimer.ComboTarget(inResult.myFirstHit.mySource, inTarget);
                    }
                    //hit wince otherwise if not hold blocking
                    else
                        inResult.myReaction = HitReaction.Wince;
                }
            }
        }
        //damage-type-specific or global reaction win out if not rescended after display success chance roll
        if (inResult.myReaction == HitReaction.Wince && !inTarget.InUninterruptableAnimation() && !inTarget.amBlocking_Active)
        {
            // The pain animation is skipped for NoPain or Unphased traits, but the rest of the
            // wince step still runs; an active wince fades in over 0.25 instead of snapping.
            if (!Stats_Manager.HaveTrait(inTarget, TraitList.NoPain) && !Stats_Manager.HaveTrait(inTarget, TraitList.Unphased))
                inTarget.myAnimator.SetLayerAnimationFade("Wince" + PriteVan.randNum(1, 4), 1, Anim_EventHandler.ReturnCurrentStateTagIs(inTarget, "wince", 1) ? 0.25f : 0f);
            // A zero-damage friendly-fire wince only plays a light sound for ranged weapons and
            // returns, skipping knockback, gore, XP and PostHitReaction.
            if (inResult.myFirstHit.myDamage <= 0f && Combat_Manager.AmPlayerAttackingAlly(inResult.myFirstHit.myFaction, inTarget))
            {
                if (inResult.myFirstHit.myWeaponStats != null && inResult.myFirstHit.myWeaponStats.AmRanged)
                    Weapon_Stats.PlaySound(inResult.myFirstHit.myWeaponStats, WeaponSounds.HitLight);
                return;
            }
        }
        //character jarring anims enabled
        if (inTarget.myState == StateList.Emote)
            inTarget.SetState(StateList.Base);
        // Stopped results show deflection: a shield sound and flash when armor deflected, or plain
        // bullet-bounce particles for ranged hits with no hit effects at all.
        if (inResult.myFinalSeverity == HitSeverity.Stopped)
        {
            if (inResult.HitEffects.Contains(HitEffects.Armor_Deflected))
            {
                Audio_Manager.PlaySound(Audio_Manager.HitSounds.Block_Shield, inResult.myFirstHit.myHitLocation, 1.25f);
                Object.Instantiate(Resources.Load("Effects/BulletBounce_Flash"), inResult.myFirstHit.myHitLocation - inResult.myFirstHit.myDir * inTarget.MyScale / 3, Quaternion.LookRotation(inResult.myFirstHit.myNormal));
            }
            //bullet bounce particles
            else if (inResult.myFirstHit.myDamageSource == DamageSource.Ranged && inResult.HitEffects.Count == 0)
                Object.Instantiate(Resources.Load("Effects/Particle_BulletBounceOff"), inResult.myFirstHit.myHitLocation - inResult.myFirstHit.myDir * inTarget.MyScale / 3, Quaternion.LookRotation(inResult.myFirstHit.myNormal));
            //chance provided to knock off helmet off killing blow
            if (inResult.myFirstHit.amHeadshot && inResult.myFirstHit.amHeavy && inResult.myFirstHit.myDamageSource == DamageSource.Melee)
            {
                // A stopped heavy melee headshot knocks off only the first armor piece with
                // MeleeRemove, then ragdolls the target with a fixed head push.
                foreach (Item_Armor i in inTarget.myArmorSlots.Values)
                {
                    if (i.myData.myArmorTraits.Contains(ArmorTraits.MeleeRemove))
                    {
                        inTarget.TurnArmorToDebris(i.mySlot, (inResult.myFirstHit.myDir * 0.7f + Vector3.up) * (8 + inResult.totalDamage / 2));
                        inTarget.myData.RemoveArmor(i.mySlot);
                        inTarget.ApplyRagdoll();
                        inTarget.myAnimator.ApplyRagdollForce(inResult.myFirstHit.myDir, 35.5f, inTarget.ReturnPartByType(ModelParts.Head));
                        break;
                    }
                }
            }
        }
        //hit knockback if not invincible already or is automaton with enough power to resist hit
        if (inResult.myFinalSeverity != HitSeverity.Stopped && inTarget.myData.myScale <= 1.2f)
        {
            //pin-down
            if (inResult.myAttacker && inResult.myAttacker.can_PinDown && inResult.myFirstHit.myDamageSource == DamageSource.Ranged)
            {
                // Same pin-down as the tac dodge branch, for ranged hits that were not Stopped on
                // targets of scale 1.2 or less.
                if (!inTarget.myRigidbody.isKinematic && !inTarget.ReturnAmInvincible())
                {
                    inTarget.ApplySuddenVelocityToCharacter(Vector3.Lerp(inTarget.myRigidbody.velocity, Vector3.zero, 2500f / Mathf.Pow(inTarget.myRigidbody.mass, 2f) / inTarget.MyScale));
                    inTarget.penaltyAccel = 15f;
                }
            }
            else if (inResult.myFirstHit.myHitSeverity != HitSeverity.Graze || !Stats_Manager.HaveSkill(inTarget, SkillsList.Unphased))
            {
                // Recoil of 8 per damage point, skipped with Unwavering and for Grazes on targets
                // with the Unphased skill.
                if (!Stats_Manager.HaveSkill(inTarget, SkillsList.Unwavering))
                    inTarget.ApplyRecoil(inResult.totalDamage * 8, true);
            }
        }
        //applies knockback if all conditions are met
        if (inResult.lostCorpus && inResult.SkillEffects.Contains(SkillsList.ShotgunBlastoff) && !inTarget.amRagdoll && inTarget.AttemptRagdoll())
        {
            // Blastoff force falls with squared scale: 50 at scale 1, about 22 at scale 1.5.
            inTarget.myAnimator_Character.ApplyRagdollForce(inResult.myFirstHit.myDir + Vector3.up * 0.75f, 50f / (inTarget.myData.myScale * inTarget.myData.myScale), inResult.myFirstHit.myHitPart);
            inResult.myAttacker.AttemptScareAttackers(2f, inTarget);
        }
        //reduce recoil since landed hit fully in critical
        if (inResult.SkillEffects.Contains(SkillsList.PerfectSights))
            inResult.myAttacker.ReduceRecoil(10f / inResult.myFirstHit.myWeaponStats.Shots);
        //tacbar jab
        if (inResult.SkillEffects.Contains(SkillsList.Ablation))
            Combat_Manager.HitTacBar(inTarget, inResult.myFirstHit.myRangeMod, false, inResult.totalDamage);
        //tacbar refresh denied
        if (inResult.SkillEffects.Contains(SkillsList.PunchEnerv))
            inTarget.myFrame_DenyTacBarUntil = Game_Manager.timeInSceneScaled + 120;
        //ragdoll fly effect
        if (inResult.SkillEffects.Contains(SkillsList.Revelator))
        {
            // Revelator ragdolls a target that is in cover, pushing it along the hit and strongly
            // downward.
            inTarget.ApplyRagdoll();
            inTarget.myAnimator_Character.ApplyRagdollForce(inResult.myFirstHit.myDir - Vector3.up * 2f, 20f, inResult.myFirstHit.myHitPart);

        }
        // Blunt knockback applies only to non-ragdoll, unsynched targets hit by a melee attacker:
        // light (0.1) forward and down by default, full (1) forward and up for huge weapons.
        if (!inTarget.amRagdoll && !inTarget.amSynched && inResult.SkillEffects.Contains(SkillsList.BluntKnockback) && inResult.myAttacker.AmMelee)
        {
            float defMod = 0.1f;
            Vector3 knockbackDir = inResult.myAttacker.myTransform.forward + Vector3.down;
            //two-handed hit knockback
            if (inResult.myFirstHit.myWeaponStats != null && inResult.myFirstHit.myWeaponStats.Trait_AmHuge)
            {
                defMod = 1f;
                knockbackDir = inResult.myAttacker.myTransform.forward + Vector3.up;
            }
            Combat_Manager.CalculateAndApplyKnockback(inResult.myAttacker, inTarget, knockbackDir, 1.5f, 0f, defMod, Vector3.down * 5);
        }
        //disarming shot
        if (inResult.SkillEffects.Contains(SkillsList.DisarmingShot))
        {
            inTarget.DisarmMe(inResult.myFirstHit.myDir * 2f + Vector3.up, true, inResult.myAttacker);
        }
        //tantrum after repeated melee hits
        if ((inResult.myFirstHit.myDamageSource == DamageSource.Melee || inResult.myFirstHit.myDamageSource == DamageSource.Unarmed) && inResult.myFinalSeverity != HitSeverity.Blocked && inTarget.timesHitMelee_BeforeAngry >= 5 && inTarget.am_Tantrum)
        {
            // Tantrum after 5 or more melee or unarmed hits, when the target is in a melee-allowed
            // state or an idle stun, its aim point sits below position.y + scale, and it is not
            // Distracted. The counter resets and an angry stun plays, facing the attacker unless
            // the animation's first arbitrary flag is set.
            if ((Combat_Manager.ReturnInMeleeAllowableState(inTarget) || (inTarget.myState == StateList.Stun && inTarget.myStunAction == StunAction.NONE)) && inTarget.ReturnAimPoint_Base().position.y < inTarget.myTransform.position.y + inTarget.MyScale)
            {
                if (!Buffs_Manager.HasBuff(inTarget, Buffs_Manager.BuffEffects.Distracted))
                {
                    inTarget.timesHitMelee_BeforeAngry = 0;
                    inTarget.PlayVoice(VoiceTypes.Angry, 999f);
                    inTarget.SpeakChatter(ChatterTypes.Chasing, 999f);
                    inTarget.ApplyStun(inTarget.myAnimSet.Special_Angry, StunAction.Angry);
                    if (!inTarget.myAnimSet.Special_Angry.ArbitraryBools[0])
                    {
                        Combat_Manager.DangerAttackFlash(inTarget);
                        inTarget.myAnimator.SetFacingGoal(inResult.myAttacker.myTransform.position - inTarget.myTransform.position);
                    }
                    else
                        inTarget.myAnimator.SetFacingGoal(inResult.myAttacker.myTransform.forward);
                }
            }
        }

        //successfully applied crit mechanics judgement - crit hits gain tac at under .1 timescale if tac is below max
        if (inResult.myFinalSeverity == HitSeverity.Crit)
        {
            // Melee or unarmed crits give a combatant attacker 0.3 tac.
            if ((inResult.myFirstHit.myDamageSource == DamageSource.Unarmed || inResult.myFirstHit.myDamageSource == DamageSource.Melee) && inResult.myAttacker && inResult.myAttacker.myType_Combatant)
                Combat_Manager.RegenTac(inResult.myAttacker.myType_Combatant, 0.3f);
        }

        // Grazes never bleed from this point on, even if the hit allowed it.
        inResult.myFirstHit.noBleed |= inResult.myFinalSeverity == HitSeverity.Graze;

        bool placedBlood = false;
        //part destruction effect on death and our wounded part
        if (inResult.DeathFlags.Contains(DeathFlags.HeadDestroyed))
        {
            // Undoes any arm rewind from ApplyMeleeSwingBounce on the attacker's hand holding a
            // non-ranged, non-blunt weapon.
            if (inResult.myAttacker && inResult.myAttacker.myType_Character && inResult.myFirstHit.myWeaponStats != null && !inResult.myFirstHit.myWeaponStats.AmRanged && inResult.myFirstHit.myDamageType != DamageType.Blunt)
                inResult.myAttacker.myType_Character.myAnimator_Character.UndoRewindIKArm(inResult.myFirstHit.myWeaponStats.LinkedHeld.heldHand);
            //blood spray
            Wounds_System.BloodyDestructionSpray(inTarget, inResult.myFirstHit.myHitLocation, 8f, inResult.myFirstHit.myDir, inResult.totalDamage, inResult.myFirstHit.myDamageType, inResult.lostCorpus);
            //slash damage may sever head
            if (inResult.myFirstHit.myDamageType == DamageType.Slashing && PriteVan.RandomChance(0.2f))
                Wounds_System.Decapitate(inTarget, inResult.myFirstHit.myDir, inResult.totalDamage);
            else
                Wounds_System.DestroyHead(inTarget, inResult.myFirstHit.myDir, inResult.totalDamage, inResult.myFirstHit.myDamageType);
            // Marks that destruction gore replaced the generic blood below; BodyDestroyed sets it
            // the same way.
            placedBlood = true;
        }
        if (inResult.DeathFlags.Contains(DeathFlags.BodyDestroyed))
        {
            if (inResult.myAttacker && inResult.myAttacker.myType_Character && inResult.myFirstHit.myWeaponStats != null && !inResult.myFirstHit.myWeaponStats.AmRanged && inResult.myFirstHit.myDamageType != DamageType.Blunt)
                inResult.myAttacker.myType_Character.myAnimator_Character.UndoRewindIKArm(inResult.myFirstHit.myWeaponStats.LinkedHeld.heldHand);
            //blood spray
            Wounds_System.BloodyDestructionSpray(inTarget, inResult.myFirstHit.myHitLocation, 8f, inResult.myFirstHit.myDir, inResult.totalDamage, inResult.myFirstHit.myDamageType, inResult.lostCorpus);
            //hyper damages may sever in half
            if (inResult.DeathFlags.Contains(DeathFlags.Obliterated))
                Wounds_System.SplitBody(inTarget, inResult.myFirstHit.myDir, inResult.totalDamage);
            else
                Wounds_System.DestroyBody(inTarget, inResult.myFirstHit.myDir, inResult.totalDamage);
            placedBlood = true;
        }
        //generic blood decal/wound if no massive gore effect and bleeding allowed and did positive HP damage
        if (!placedBlood && !inResult.myFirstHit.noBleed && inResult.totalDamage > 0f)
        {
            //If character hasn't casxsually exploded or blown up, and bleed is not negated, bleed
            if (inResult.myFinalSeverity != HitSeverity.Blocked)
                Wounds_System.ApplyGore(inTarget, inResult.totalDamage, inResult.myFirstHit.myHitLocation, inResult.myFirstHit.myDir, inResult.myFirstHit.myNormal, inResult.myFirstHit.myDamageType, 
                    inResult.myFirstHit.myDamageSource, inResult.myFirstHit.myHitPart, inResult.lostCorpus, inResult.DeathFlags.Contains(DeathFlags.MajorDamage), inResult.myFinalSeverity == HitSeverity.Crit);
            //spray outwards if blood flies outwards
            if (Wounds_System.ReturnBloodShouldSpray(inResult.myFinalSeverity, inResult.myFirstHit.myDamageType))
                Wounds_System.BloodPuffOnHit(inTarget, inResult.totalDamage, inResult.myFirstHit.myHitLocation, inResult.myFirstHit.myNormal, inResult.myFirstHit.myHitPart.myTransform);
            //everyone gets blood FX
			if (inResult.myFirstHit.myHitPart.HitEffect)
				Object.Instantiate(inResult.myFirstHit.myHitPart.HitEffect, inResult.myFirstHit.myHitLocation, Quaternion.LookRotation(inResult.myFirstHit.myNormal), inTarget.myRoom.allDebris);
		}
        //weak hit sound check
        CheckAndPlayWeakSpotHitSound(inResult.myFirstHit);

        //Ordered death gibbing?
        if (deathAnimWillPlay)
        {
            deathAnimWillPlay = true;
            // Ragdoll death forces run after gore. The main push is (20 + total × randNum(200,
            // 300)/100)^0.75 over squared scale (10 damage and a 250 draw give 45^0.75 ≈ 17.4),
            // the upward push is capped at 10, and the spin is total × randNum(50, 200)/200 with a
            // 50% sign flip.
            if (inTarget.myAnimator_Character)
            {
                // Terrain deaths get no extra ragdoll force.
                if (inResult.myFirstHit.myDamageSource != DamageSource.Terrain)
                {
                    float tempForce = Mathf.Pow(20f + inResult.totalDamage * PriteVan.randNum(200, 300) / 100f, 0.75f);
                    tempForce /= inTarget.myData.myScale * inTarget.myData.myScale;
                    inTarget.myAnimator_Character.ApplyRagdollForce(inResult.myFirstHit.myDir, tempForce, inResult.myFirstHit.myHitPart);
                    inTarget.myAnimator_Character.ApplyRagdollForce(Vector3.up, Mathf.Min(10, inResult.totalDamage + 3), inResult.myFirstHit.myHitPart);
                    tempForce = inResult.totalDamage * PriteVan.randNum(50, 200) / 200;
                    if (PriteVan.RandomChance(0.5f))
                        tempForce *= -1f;
                    inTarget.myAnimator_Character.ApplyRagdollSpin(tempForce, inResult.myFirstHit.myHitPart);

                    // Crits and blunt kills add a force of 10 sideways and up, or straight along
                    // the hit for non-crit unarmed kills, and five times the spin.
                    if (inResult.myFinalSeverity == HitSeverity.Crit || inResult.myFirstHit.myDamageType == DamageType.Blunt)
                    {
                        Vector3 tempDir = Vector3.Cross(inResult.myFirstHit.myDir, Vector3.up) * 2f + Vector3.up * 2f;
                        if (inResult.myFinalSeverity != HitSeverity.Crit && inResult.myFirstHit.myDamageSource == DamageSource.Unarmed)
                            tempDir = inResult.myFirstHit.myDir;
                        else if (PriteVan.RandomChance(0.5f))
                            tempDir *= -1f;
                        inTarget.myAnimator_Character.ApplyRagdollForce(tempDir, 10f, inResult.myFirstHit.myHitPart);
                        inTarget.myAnimator_Character.ApplyRagdollSpin(tempForce * 5,
                            inResult.myFirstHit.myHitPart);
                    }
                }
            }
        }
        //player feedback
        if (inTarget.amPlayer && inTarget.myState != StateList.Dead)
            Cam_Main.CamShake(inResult.lostCorpus ? 30 : (inResult.myFinalSeverity == HitSeverity.Graze ? 8 : 15));
        else if (inResult.myAttacker && inResult.myAttacker.amPlayer && (inResult.myFirstHit.myDamageSource == DamageSource.Melee || inResult.myFirstHit.myDamageSource == DamageSource.Unarmed))
            Cam_Main.CamShake(((inResult.lostCorpus ? 1.5f : 1)) * Mathf.Max(8, inResult.totalDamage_Unaltered * (inResult.myFirstHit.myDamageType == DamageType.Blunt ? 1f : 0.6f)));
        //chatter if not a spectacular death
        if (!inTarget.HaveRunKillMe)
            inTarget.SpeakChatter(ChatterTypes.Wounded, 0.1f);
        //experience
        Stage_Manager.BroadcastXP(inTarget, DamageSource.Unarmed, inResult.totalDamage * 0.05f + (inResult.lostCorpus ? 10 : 0));
        //timers
        inTarget.myFrame_TacbarHit = Game_Manager.timeInSceneScaled;
        // The tac-bar hit frame updates on every resolved hit, while the damage frame updates only
        // when damage landed; the XP above is 5% of damage plus 10 on corpus loss.
        if (inResult.totalDamage > 0f)
            inTarget.myFrame_TookDamage = Game_Manager.timeInSceneScaled;
        //combo break even combo if breaking succeeded
        if (inResult.myBlockGrade == BlockGrade.Perfect && inResult.myFirstHit.mySource && inResult.myFirstHit.mySource.myType_Combatant)
            inResult.myFinalSeverity = Combat_CharacterHit.HitSeverity.Blocked;
        //pos hit reaction
        PostHitReaction(inTarget, inResult);
    }
    /// <summary>
    /// Weapon feedback is skipped entirely unless the target is in the camera's current room, which
    /// also skips melee swing bounce.
    /// </summary>
    public static void ResolveWeaponReaction(Target_Object inTarget, PartLogger inPart, WeaponReaction inReaction)
    {
        if (inTarget.myRoom != Cam_Main.currentRoom)
            return;
        //Weapon Feedback
        Wounds_System.PlaySounds_WeaponHit(inTarget, inPart, inReaction.myWeapon, inReaction.myDamage, inReaction.myHitPoint, inReaction.myDamageType,
                                                inReaction.mySource, inReaction.mySeverity, inReaction.lostCorpus, inReaction.amHeavy);
        Wounds_System.GenerateImpactPow(inReaction.myWeapon, inReaction.myHitPoint, inReaction.myHitDir, inReaction.myDamage, inReaction.myDamageType,
                inReaction.mySource, inReaction.lostCorpus, inReaction.mySeverity, inTarget.myRoom);

        DetermineMeleeSwingBounce(inTarget, inReaction);
    }
    /// <summary>
    /// Shared tail of both application paths: attacker rewards (flagged as a kill only when the
    /// corpus was lost and the target is dead), a slow-motion death check for unsynched corpus
    /// loss, the hit timer, and a flash at 1.5 for weak parts plus a damage tick.
    /// </summary>
    private static void PostHitReaction(Target_Object inTarget, HitResult inResult)
    {
        //attacker hit rewards
        if (inResult.myAttacker)
            inResult.myAttacker.SuccessfulHit(inTarget, inResult.lostCorpus && Health_Manager.ReturnCharacterDead(inTarget), inResult.myFirstHit.myDamageSource, inResult.totalDamage, inResult.myFinalSeverity);

        //judge death sleep completion
        if (inResult.lostCorpus && inTarget.AmDead() && !inTarget.amSynched)
            inTarget.CheckForSlowMoDeath(inResult.myAttacker, inResult.myFirstHit.myDir);

        //activity + timers
        inTarget.ApplyHitTimer();
        inTarget.FlashAfterHit(inResult.myAttacker, inResult.myFirstHit.myHitPart.AmWeak ? 1.5f : 1f, inResult.myFinalSeverity);
        inTarget.myPersonalInterface.DamageTick(inResult.totalDamage, inResult.myAttacker, inResult.myFirstHit.myHitPart.AmWeak);
    }
    #endregion
    #region Utility
    /// <summary>
    /// Only Hit severity from a combatant with a weapon lacking NoCrit, excluding terrain, can
    /// upgrade. The range modifier must be 0 or less for ranged hits and 1 or less otherwise, and
    /// Combat_Manager.ReturnCriticalHit must agree. Damage is then multiplied by RangedCritDamage
    /// or H2HCritDamage, or by 1.1 for other sources, and floored at DamageMinOnCrit.
    /// </summary>
    private static void CheckUpgradeToCrit(HitData inHit)
    {
        if (inHit.mySource && inHit.mySource.myType_Combatant && inHit.myHitSeverity == HitSeverity.Hit && inHit.myWeaponStats != null && !inHit.myWeaponStats.HaveTrait(WeaponTraits.NoCrit) && inHit.myDamageSource != DamageSource.Terrain)
        {
            if (inHit.myRangeMod <= (inHit.myDamageSource == DamageSource.Ranged ? 0 : 1) && Combat_Manager.ReturnCriticalHit(inHit.mySource.myType_Combatant, inHit.myDamageSource))
            {
                inHit.myHitSeverity = HitSeverity.Crit;
                if (inHit.mySource && inHit.myDamageSource == DamageSource.Ranged)
                    inHit.myDamage *= Stats_Manager.ReturnAttributeActionCalc(inHit.mySource, Stats_Manager.AttributeAction.RangedCritDamage);
                else if (inHit.mySource && (inHit.myDamageSource == DamageSource.Unarmed || inHit.myDamageSource == DamageSource.Melee || inHit.myDamageSource == DamageSource.Thrown))
                    inHit.myDamage *= Stats_Manager.ReturnAttributeActionCalc(inHit.mySource, Stats_Manager.AttributeAction.H2HCritDamage);
                //static crit damage if no source
                else
                    inHit.myDamage *= 1.1f;
                if (inHit.myDamage < DamageMinOnCrit)
                    inHit.myDamage = DamageMinOnCrit;
            }
        }
    }
    /// <summary>
    /// Grazes keep a quarter of their damage with no floor (8 becomes 2). Only Hit severity on
    /// non-player targets is raised to DamageMinOnHit; Crit was already floored by
    /// CheckUpgradeToCrit, which runs first.
    /// </summary>
    private static void SetGrazeAndMinDamage(Target_Object inTarget, HitData inHit)
    {
        if (inHit.myHitSeverity == HitSeverity.Graze)
        {
            inHit.myDamage *= 0.25f;
            return;
        }
        else if (!inTarget.amPlayer && inHit.myHitSeverity == HitSeverity.Hit && inHit.myDamage < DamageMinOnHit)
            inHit.myDamage = DamageMinOnHit;
    }
    /// <summary>
    /// Target-side damage modifiers by type and source, applied after crit and graze, so they scale
    /// the adjusted value.
    /// </summary>
    private static void ApplyBonusDamage(Target_Object inTarget, HitData inHit)
    {
        //passive damage bonus
        inHit.myDamage = inTarget.ReturnDamageAfterBonuses(inHit.myDamageType, inHit.myDamageSource, inHit.myDamage);
    }
    /// <summary>
    /// Computes the damage handed to health; callers keep myDamage for totals. Ballistic damage
    /// scales by Lerp(MyArmor_RangedMod, 1, armorPiercing/100), so a 0.5 mod with 40 AP gives 0.7.
    /// With a weapon, melee scales by (1 + scale)/2, which is 0.8 at scale 0.6 and 1.5 at scale 2,
    /// and Negative damage scales by scale.
    /// </summary>
    private static float ReturnDamageAfterScalingFactors(Target_Object inTarget, HitData inHit)
    {
        float tempDamage = inHit.myDamage;
        //if damage is ranged, modified by lerping range damage taken by armor penetration
        if (inHit.myDamageType == DamageType.Ballistic)
            tempDamage *= Mathf.Lerp(inTarget.MyArmor_RangedMod, 1f, inHit.myArmorPiercing / 100);
        //halved if melee damage is against small target or smaller by scale
        if ((inHit.myWeaponStats != null))
        {
            if (inHit.myDamageSource == DamageSource.Melee)
                tempDamage *= (1 + inTarget.MyScale) / 2;
            //negative damage funneled by character scale
            if (inHit.myDamageType == DamageType.Negative)
                tempDamage *= inTarget.MyScale;
        }
        return tempDamage;
    }
    /// <summary>
    /// Returns Health_Manager.ApplyDamage's result, which both ApplyHit overloads treat as corpus
    /// loss. Dead targets and zero, noDamage or Force hits return false without touching health;
    /// only non-positive damage becomes Stopped, and attackable-faction hits still refresh the hit
    /// timer. The protective flag passed on is set by noKill, a synch life lock, a non-player hit
    /// on a player-only target, any Graze except a ranged one from a graze-kill attacker, or
    /// Blocked or Stopped severity.
    /// </summary>
    private static bool ApplyDamageToTarget(Target_Object inTarget, float inAppliedDamage, HitData inHit, Target_Object inAttacker, bool ignoreThresh)
    {
        //skip hit if target has already been killed
        if (Health_Manager.ReturnCharacterDead(inTarget))
            return false;
        //register zero damage or disallowed damage cases
        if (inAppliedDamage <= 0f || inHit.noDamage || inHit.myDamageType == DamageType.Force)
        {
            if (inAppliedDamage <= 0f)
                inHit.myHitSeverity = HitSeverity.Stopped;

            if (inAttacker && Combat_Manager.FactionIsAttackable(inAttacker, inTarget))
                inTarget.ApplyHitTimer(inHit.myDamageSource);
            return false;
        }
        //apply final damage
        //ignore thresh player, no kills already, no corpus lossage, no kills option, no lose on grazes and physical lethal damage?
        return Health_Manager.ApplyDamage(inTarget, inAppliedDamage, inHit.myHitPart.AmWeak, ignoreThresh, inHit.noKill ||
            inTarget.synchLifeLock ||
            (inTarget.CanOnlyLoseCorpusToPlayer() && (inHit.mySource == null || !inHit.mySource.amPlayer)) ||
            (inHit.myHitSeverity == HitSeverity.Graze && (inHit.mySource == null || !inHit.mySource.can_GrazeKill || inHit.myDamageSource != DamageSource.Ranged)) || 
            inHit.myHitSeverity == HitSeverity.Blocked || inHit.myHitSeverity == HitSeverity.Stopped, 
        inHit.myDamageType, inHit.myDamageSource, inAttacker, inHit.ignoreInvincible);
    }
    /// <summary>
    /// Plays only for positive damage from a player on a weak part flagged PlayWeakSpotHit; the
    /// static instance is passed by ref, so every such sound goes through the same slot.
    /// </summary>
    public static void CheckAndPlayWeakSpotHitSound(HitData inHit)
    {
        //weak hit sound check
        if (inHit.myHitPart.PlayWeakSpotHit && inHit.myHitPart.AmWeak && inHit.myDamage > 0 && inHit.mySource && inHit.mySource.amPlayer)
            Audio_Manager.PlaySound_ReplacePrevious(ref WeakHitSound, "event:/Menu Sounds/SweetSpot", inHit.myHitLocation, 2.5f);
    }
    /// <summary>
    /// Swing bounce needs a combatant user under 1.5 times the target's scale and unsynched. The
    /// hit must be melee or unarmed, landed (not Miss or Graze), not Piercing, and not a slashing
    /// hit that destroyed a part; the user must also be alive or the target not ragdolled.
    /// Finishers and ragdoll targets bounce at half strength.
    /// </summary>
    public static void DetermineMeleeSwingBounce(Target_Object inTarget, WeaponReaction inReaction)
    {
        //camera bounce causes recoil in melee swings
        if (inReaction.myUser && inReaction.myUser.myType_Combatant && inTarget && inReaction.myUser.MyScale < inTarget.MyScale * 1.5f && !inReaction.myUser.amSynched && inReaction.mySeverity != HitSeverity.Miss && inReaction.mySeverity != HitSeverity.Graze 
            && (inReaction.mySeverity == HitSeverity.Blocked || inReaction.myDamageType != DamageType.Piercing)
            && (inReaction.mySource == DamageSource.Melee || inReaction.mySource == DamageSource.Unarmed) && (!inReaction.myUser.HaveRunKillMe || (inTarget && !inTarget.amRagdoll)) && inReaction.myDamageType != DamageType.Piercing && (inReaction.myDamageType != DamageType.Slashing || !inReaction.partDestroyed))
        {
            ApplyMeleeSwingBounce(inReaction.myUser.myType_Combatant, inReaction.myWeapon, inReaction.myUser.myType_Combatant.inMeleeFinisher || inTarget.amRagdoll ? 0.5f : 1f);
        }
    }
    public static void ApplyMeleeSwingBounce(Combatant_Base inAttacker, Weapon_Stats inWeapon, float bounceMult)
    {
        // Hands after LeftHand in HandItems order, and weapons with Trait_NoImpactBounce, never
        // bounce.
        if (inWeapon.LinkedHeld.heldHand > HandItems.LeftHand || inWeapon.Trait_NoImpactBounce)
            return;
        inAttacker.myAnimator_Character.RewindIKArm(inWeapon.LinkedHeld.heldHand, bounceMult);
        // Sets the last-strike frame 10 scaled-time units ahead of now, alongside a fixed recoil
        // of 50.
        inAttacker.myFrame_LastStrikeOrWasStruck = Game_Manager.timeInSceneScaled + 10f;
        inAttacker.ApplyRecoil(50f);
    }
    #endregion
    /// <summary>
    /// Return Damage After Armor
    /// </summary>
    /// <param name="inDamage"> damage on a standard attack</param>
    /// <param name="inPiercing"> piercing damage of source/weapon</param>
    public static float ReturnDamageAfterArmor(float inDamage, float inPiercing, Target_Object inTarget, PartLogger hitPart, DamageSource inSource, bool amHeavy, Target_Object inAttacker)
    {
        // Head hits use head armor and every other part uses body armor. The ArmorDefense bonus,
        // the attacker's heavy melee or unarmed pierce attribute, the part's multiplier and, for
        // ragdolls, the part's ragdoll multiplier then scale it before the formula overload runs.
        float inArmorProtection = (int)hitPart.PartType == (int)ModelParts.Head ? inTarget.MyArmor_Head : inTarget.MyArmor_Body;
        //armor synchronization skill
        inArmorProtection = inTarget.Bonus_ReturnValueWithBonus(BonusType.ArmorDefense, inArmorProtection);
        //physical skills bypass protection under heavy attack
        if (amHeavy)
        {
            if (inSource == DamageSource.Melee)
                inArmorProtection *= Stats_Manager.ReturnAttributeActionCalc(inAttacker, Stats_Manager.AttributeAction.MeleeArmorPierce);
            else if (inSource == DamageSource.Unarmed)
                inArmorProtection *= Stats_Manager.ReturnAttributeActionCalc(inAttacker, Stats_Manager.AttributeAction.UnarmedArmorPierce);
        }
        inArmorProtection *= hitPart.armorMultiplier;
        if (inTarget.amRagdoll)
            inArmorProtection *= hitPart.armorMultiplier_InRagdoll;
        return ReturnDamageAfterArmor(inDamage, inPiercing, inArmorProtection, inTarget.MyToughness);
    }

    /// <summary>
    /// At 100+ armor, a hit with no positive piercing, or whose armor minus piercing exceeds 5×
    /// damage, is fully stopped (armor 120 with piercing 10 stops anything under 22 damage).
    /// Toughness is subtracted next, floored at 1. Negative armor is clamped to 0, leaving a
    /// divisor of 1. Otherwise, armor minus positive piercing, or armor × (1 + |piercing|/10), goes
    /// through ^0.9, /2.66, +1 and a floor of 1: 10 damage, toughness 2 and armor 20 give 8 / 6.57
    /// ≈ 1.22.
    /// </summary>
    public static float ReturnDamageAfterArmor(float inDamage, float inPiercing, float inArmorProtection, float inToughness)
    {
        //negative armor protection clamped to 0
        if (inArmorProtection < 0f)
            inArmorProtection = 0f;
        else
        {
            //Damage completely negated if piercing isn't being used and damage is too small
            if (inArmorProtection >= 100f && (inPiercing <= 0f || inArmorProtection - inPiercing > inDamage * 5f))
                return 0f;
        }
        //deduce character toughness value from generic damage, toughness can't reduce by more than 1, down to one point
        if (inToughness > 0 && inDamage > 1f)
            inDamage = Mathf.Max(1, inDamage - inToughness);

        //base damage mod effected by armor protection, piercing is subtraction only if piercing is positive; can double in negative mode
        float baseMod = inPiercing >= 0f ? Mathf.Max(0, inArmorProtection - inPiercing) : inArmorProtection * (1f + -inPiercing / 10);

        // Scales armor after piercing. Afterwards, armor of 50 or more also zeroes any result
        // under 2, so 1.22 survives at armor 20 but not at armor 50.
        baseMod *= GlobalArmorMult;

        //polynomialize the value effect
        baseMod = Mathf.Pow(baseMod, 0.9f);

        //scale down base value
        baseMod /= 2.66f; 

        //armor effect given floor above 0
        baseMod = Mathf.Max(1, baseMod + 1);
        
        //divide damage by armor effect
        float tempDamage = inDamage / baseMod;

        //small damage is completely negated by heavy armor
        if (inArmorProtection >= 50f && tempDamage < 2f)
            return 0f;
        //final damage
        return tempDamage;
    }
}
