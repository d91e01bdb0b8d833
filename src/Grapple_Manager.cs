/*
 * Runs melee grabs from the attempt to the end of the hold. AttemptGrapple puts a free-handed
 * character in Base state into a melee wind-up. ConnectGrapple turns a hit into a
 * GrappleEncounter, or tries an execution when the pair fails the size check. While the hold
 * lasts, MashGrapple drains the masher's progress in the encounter that both fighters share
 * through grappleCurrent. When that progress runs out, MashSuccess plays a strike loop or ends the
 * hold with an execution, and EndGrapple unlinks both fighters.
 */
using System.Collections.Generic;
using UnityEngine;

public class Grapple_Manager
{
    public enum MashType { Any, Attack, Dodge }

    public static void AttemptGrapple(Combatant_Base inChar, bool amHeavy)
    {
        // Only a character in Base state with unrestrained hands can start a grab; in any other
        // case nothing changes.
        if (inChar.myState != StateList.Base || !inChar.ReturnHandsUnrestrained())
        { return;}

        inChar.myAnimator.SetLayerAnimationFade("Grapple_Attempt", 0, 0.05f);
        Combat_Manager.DecideMeleeTarget(inChar, true);
        inChar.SetState(StateList.Melee);
        inChar.myType_Character.CancelReload();

        // Records whether this was a heavy grab. Only a token 0.01 XP is granted here, while a
        // hold that connects grants 1.
        inChar.inMeleeHeavy = amHeavy;
        Combat_Manager.JustAttacked(inChar, true);
        inChar.myAnimator.SetFacingGoal(inChar.aim_Final - inChar.transform.position);
        Combat_Manager.CheckForAttackFlashVsPlayer(inChar, Color.red);
        Stage_Manager.BroadcastXP(inChar, DamageSource.Unarmed, 0.01f);
    }

    public static bool GrappleTargetValid(Target_Object inTarget)
    { return inTarget && inTarget.myType_Combatant && inTarget.ReturnCanSynched() && !inTarget.AmDead() && !inTarget.amRagdoll;}

    /// <summary>
    /// Returns true whenever the contact was handled, even when no grapple starts (counter-charge
    /// or attacker dodging). It returns false only when the size check fails and no execution
    /// happens either.
    /// </summary>
    public static bool ConnectGrapple(Combatant_Base inChar, Combatant_Base inTarget, StatCard_Animation inCard, bool canCounterCharge = true)
    {
        // The hit timer is applied before any early exit, so the target is marked as hit even when
        // a counter-charge or dodge cancels the grab.
        inTarget.ApplyHitTimer();

        if (canCounterCharge && Combat_Manager.AttemptCounterCharging(inChar, inTarget))
        { return true;}

        if (inChar.myState == StateList.Dodge)
        { return true;}

        // The card falls back in order: the given card's override, then the attacker's
        // animation-set grapple override, then the card named "G2_Default".
        inCard = inCard.OrOverride() ?? inChar.myAnimSet.Override_Grapple ?? StatCard_Animation.ReturnCardByName("G2_Default");

        if (inChar.ReturnSynchPartnerSizeCheck(inTarget) == false)
        {
            if (Combat_Manager.CheckForExecution(inChar, inTarget, skipDistanceCheck: false, skipSightCheck: true, countTargetAsDizzy: true)) 
            {return true;}
            return false;
        }

        // The constructor links itself to both combatants through grappleCurrent, so the local
        // variable is not needed to keep the encounter reachable.
        GrappleEncounter formerEnc = new GrappleEncounter(inChar, inTarget, inCard);

        Stage_Manager.BroadcastXP(inChar, DamageSource.Unarmed, 1);
        return true;
    }

    /// <summary>
    /// Progress falls by inValue × 0.75 here and by a further timeScale × 0.75 in TickDown. At
    /// timeScale 1 one full press removes 0.5625, so the starting value of 6 takes 11 presses.
    /// </summary>
    public static bool MashGrapple(Combatant_Base inChar, MashType inType, float inValue)
    {
        inValue *= 0.75f;

        if (inChar.grappleCurrent == null)
        { return false;}

        // Attack mashes count only for a grappler treated as attacker, Dodge mashes only for one
        // who is not, and Any always passes.
        if ( (inType == MashType.Attack && !inChar.grappleCurrent.CountAsAttacker(inChar)) || 
            (inType == MashType.Dodge && inChar.grappleCurrent.CountAsAttacker(inChar)))
        { return false;}


        bool weInControl = Anim_EventHandler.ReturnCurrentStateTagIs(inChar, "grapple");
        if (weInControl || (inChar == inChar.grappleCurrent.myGrapplers[1]))
        {
            if (!inChar.grappleCurrent.TickDownAction_ReturnComplete(inChar, (weInControl ? 1 : 0.1f) * inValue))
            {return false;}
        }

        if (!weInControl)
        {return false;}

        if (inChar.amPlayer)
        {Cam_Main.CamShake(12, true);}
        inChar.grappleCurrent.AttemptZoom();
        inChar.grappleCurrent.MashSuccess(inChar);
        return true;
    }
}

/// <summary>
/// Holds the state of one hold between exactly two combatants: slot 0 is the aggressor and slot 1
/// the defender. Both of them reference it through grappleCurrent until EndGrapple clears those
/// links.
/// </summary>
public class GrappleEncounter
{
    private StatCard_Animation myAnimCard;
    public List<Combatant_Base> myGrapplers = new List<Combatant_Base>();
    /// <summary>
    /// Stores the mash amount each grappler still needs. It is set to 6 by CalculateGrapplerValues
    /// and completes at 0 or below.
    /// </summary>
    public Dictionary<Combatant_Base, float> track_ActionProgress = new Dictionary<Combatant_Base, float>();
    private bool[] canAttack = new bool[2];
    private Popup.Popup_Grapple myGrapplePopup;
    /// <summary>
    /// Copied from the card. When true, CountAsAttacker treats both grapplers as attackers.
    /// </summary>
    public bool DefenderIsAttacker;

    private bool zoomFocus;

    public GrappleEncounter(Combatant_Base inAggressor, Combatant_Base inDefender, StatCard_Animation inCard)
    {
        myGrapplers.Add(inAggressor);
        myGrapplers.Add(inDefender);
        inAggressor.grappleCurrent = inDefender.grappleCurrent = this;
        inAggressor.Synch_Grapple(inDefender);
        inAggressor.HardStop();
        inDefender.HardStop();

        myAnimCard = inCard.OrOverride();

        DefenderIsAttacker = inCard.ArbitraryBools[0];

        // Adding with -1 creates each dictionary key; CalculateGrapplerValues then overwrites it
        // with the real start value.
        for (int index = 0; index < myGrapplers.Count; index++)
        {
            track_ActionProgress.Add(myGrapplers[index], -1);
            CalculateGrapplerValues(myGrapplers[index]);
        }

        for (int index = 0; index < myGrapplers.Count; index++)
        {
            // The loop index picks each fighter's side of the animation pair: 0 for the aggressor,
            // 1 for the defender.
            Catalog_Animations.ApplyAnimationFromCard_Pair(myGrapplers[index], myAnimCard, index, 0, Catalog_Animations.OverrideStates.GrappleLoopAgg, true);
            myGrapplers[index].SetState(StateList.Grapple); 
        }

        // If both fighters are players, the defender's popup replaces the aggressor's, because
        // only one popup reference is kept.
        if (inAggressor.amPlayer)
        {myGrapplePopup = Popup.Popup_Grapple.CreatePopup(inAggressor, Vector3.up * 2, inAggressor.myRoom, 0.75f, Vector3.up * 2, 1);}

        if (inDefender.amPlayer)
        {myGrapplePopup = Popup.Popup_Grapple.CreatePopup(inDefender, Vector3.up * 2, inDefender.myRoom, 0.75f, Vector3.up * 2, DefenderIsAttacker ? 1 : 0);}

        zoomFocus = inDefender.amPlayer ? inDefender.myAnimator.ReturnCentralPoint() : (inAggressor.amPlayer ? inAggressor.myAnimator.ReturnCentralPoint() :  null);
        AttemptZoom();
    }

    public void AttemptZoom()
    {
        if (zoomFocus)
        {
            Cam_Main.CamZoom(0.75f, 3f);
        }
    }

    public void CalculateGrapplerValues(Combatant_Base inChar)
    {
        track_ActionProgress[inChar] = 6;
    }

    public bool TickDownAction_ReturnComplete(Combatant_Base inChar, float inAmount)
    {
        // Scaling by Time.timeScale makes the same press count for less while the game is slowed.
        inAmount *= Time.timeScale * 0.75f;
        track_ActionProgress[inChar] -= inAmount;
        // The keystroke sent to the popup tells it which side the partner stands on, judged by
        // their x positions.
        if (inChar.amPlayer && myGrapplePopup)
        {myGrapplePopup.ApplyKeystroke(0, (inChar.synchPartner.myTransform.position.x < inChar.myTransform.position.x));}

        return track_ActionProgress[inChar] <= 0;
    }

    public bool CountAsAttacker(Combatant_Base inChar)
    { return DefenderIsAttacker || inChar == myGrapplers[0];}

    /// <summary>
    /// Calls made during an animation transition are ignored, so the finished progress stays at or
    /// below zero until a later call lands.
    /// </summary>
    public void MashSuccess(Combatant_Base inChar)
    {
        if (!Anim_EventHandler.NotInTransition(inChar))
        { return;}
        inChar.myType_Character.ThrowLocation = inChar.synchPartner.myPosition;

        // The hold ends when the caller is the defender, when the card has no strike group 0, or
        // when the partner is alive and at its trauma threshold and also either has no unbroken
        // corpus above index 0 or the caller lacks GrappleKiller. Otherwise the aggressor strikes
        // again and stays in the hold.
        if (inChar != myGrapplers[0] || myAnimCard.myGroups.Length == 0 || !myAnimCard.myGroups[0] || 
            (!Health_Manager.ReturnCharacterDead(inChar.synchPartner) && Health_Manager.CheckTraumaAtThresh(inChar.synchPartner) && 
            (Health_Manager.ReturnActiveCorpusIndex(inChar.synchPartner.MyCorpusTrack) <= 0 || !Stats_Manager.HaveTrait(inChar, TraitList.GrappleKiller))))
        {
            // EndGrapple runs before the execution starts, so grappleCurrent is already null and
            // later mashes return false.
            EndGrapple();
            // The aggressor's execution set is group 1 and the defender's is group 2. When that
            // group is missing, a default synched execution with a Synch layer fade is used.
            int executeIndex = inChar == myGrapplers[0] ? 1 : 2;
            if (myAnimCard.myGroups.Length > executeIndex && myAnimCard.myGroups[executeIndex])
            {
                int randPair = myAnimCard.myGroups[executeIndex].ReturnAnimPairIndex();
                inChar.Synch_Execution(inChar.synchPartner, myAnimCard.myGroups[executeIndex].ReturnAnimPair(randPair).Leader, myAnimCard.myGroups[executeIndex].ReturnAnimPair(randPair).Target);
            }
            else
            {
                Combatant_Base formerPartner = inChar.synchPartner;
                inChar.Synch_Execution(formerPartner);
                inChar.myAnimator.SetLayerAnimationFade("Synch", 0, 0.02f, 0.25f);
                formerPartner.myAnimator.SetLayerAnimationFade("Synch", 0, 0.02f, 0.25f);
            }
        }
        else
        {
            int randAnim = PriteVan.randNum(myAnimCard.myGroups[0].myPairs.Length - 1);
            for (int index = 0; index < myGrapplers.Count; index++)
            {
                Catalog_Animations.ApplyAnimationFromCard_Pair(myGrapplers[index], myAnimCard.ReturnGroup(0), index, randAnim, Catalog_Animations.OverrideStates.GrappleStrike, true);
                myGrapplers[index].myAnimator.SetLayerAnimationFade("Grapple_Attack", 0, 0.1f);
            }
            // Only the striker's progress is reset to 6, so another full round of mashing is
            // needed before the next strike.
            CalculateGrapplerValues(inChar);
        }
    }

    /// <summary>
    /// Clears the links and camera zoom, and closes the popup. Combatant states and animations are
    /// left as they are.
    /// </summary>
    public void EndGrapple()
    {
        for (int index = 0; index < myGrapplers.Count; index++)
        {
            myGrapplers[index]?.CheckEndBladelockEffect();
            myGrapplers[index].grappleCurrent = null;
            if (myGrapplers[index].amPlayer)
            { Cam_Main.CancelZoom(); }
        }

        if (myGrapplePopup)
        { myGrapplePopup.EndPopup();}
    }
}
