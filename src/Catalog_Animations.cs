/*
 * Maps animation clips from stat cards onto a fixed set of override slots (OverrideStates) and
 * queues the resulting slot-to-clip maps for a combatant through AnimationQueueTicket. The builder
 * methods read a card or a combatant's animation set, clear and refill the one shared
 * overrideList, and return that same instance. The Apply methods queue either one clip or a whole
 * map, then redeem the combatant's tickets at once or leave them for later.
 * DefineDefaultAnimations loads an empty override controller once and records one default entry
 * per slot. All fields are static, including scratch fields every builder reuses, so a returned
 * map stays as returned only until the next call that clears overrideList.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Catalog_Animations
{
    /// <summary>
    /// Keys for every animation slot a combatant can override; each builder below maps card clips
    /// onto a subset of these, and DefineDefaultAnimations gives each value exactly one default
    /// entry.
    /// </summary>
    public enum OverrideStates
    {
        WalkForward,
        WalkBack,
        WalkLeft,
        WalkRight,
        RunForward,
        RunBack,
        RunLeft,
        RunRight,
        Sprint,
        H2H_Light1,
        H2H_Light2,
        H2H_Light3,
        H2H_Heavy1,
        H2H_Heavy2,
        H2H_Heavy3,
        H2H_Finisher1,
        H2H_Finisher2,
        H2H_Finisher3,
        H2H_Finisher4,
        H2H_Stance,
        H2H_Block,
        Special,
        PistolWhip,
        Throw,
        Grenade,
        DashAttack1,
        DashAttack2,
        DashAttackSpecial,
        H2H_Finisher,
        Draw,
        H2H_ChargeUp,
        H2H_ChargeUpLight,
        H2H_ChargeUpHeavy,
        WimpyBlock,
        DodgeForward,
        DodgeBack,
        DodgeLeft,
        DodgeRight,
        DodgeForwardCancel,
        DodgeBackCancel,
        DodgeLeftCancel,
        DodgeRightCancel,
        Leap,
        Falling,
        Tacdodge,
        Swap,
        Idle,
        StandFront,
        StandBack,
        Stun,
        Dead,
        Pickup, 
        Interact,
        Entering,
        Synch,
        CounterPrep,
        CounterAttack,
        CounterStun,
        GrappleAttempt,
        GrappleLoopAgg,
        GrappleLoopDef,
        GrappleStrike,
        GrappleEscape,
        Emote_0,
        Emote_1,
        TerrainNav,
        Cover,
        SnapF,
        SnapB,
        SnapL,
        SnapR
    }
    /// <summary>
    /// Filled by DefineDefaultAnimations with one entry per OverrideStates value, read from
    /// Default_AOC; it stays null until that method completes.
    /// </summary>
    public static Dictionary<OverrideStates, AnimationClip> DefaultAnimatorClips;
    public static AnimatorOverrideController Default_AOC;

    private static Dictionary<OverrideStates, AnimationClip> StaticAnimList;
    /// <summary>
    /// Scratch fields shared by every builder; each method overwrites them before reading, so they
    /// carry nothing meaningful between calls.
    /// </summary>
    private static AnimationClip thisClip;
    private static AnimationPairBasic clipPair;
    private static StatCard_Animation thisAnimCard;

    /// <summary>
    /// Entry point for setting up the catalog; it must run before DefaultAnimatorClips or
    /// Default_AOC is read, as both start out null.
    /// </summary>
    public static void DefineAllAnimations()
    {
        DefineDefaultAnimations();
    }
    
    /// <summary>
    /// Builds a slot map with the given builder (for example ReturnAnimation_Dodge) and queues it
    /// as one ticket. A null card queues nothing. When autoApply is false this path does not call
    /// AutoQueueTicketRedeemer.SetPending, unlike ApplyAnimationFromClip, so the ticket waits for
    /// some other redeem call.
    /// </summary>
    public static void ApplyAnimationsFromCard(Combatant_Base inChar, StatCard_Animation inCard, ReturnAnimationDelegateSolo inDelegate, bool autoApply)
    {
        if (inCard == null) { return; }
        // The delegate returns the shared overrideList, so the map handed to InsertNew is the same
        // instance the next builder call will clear.
        AnimationQueueTicket.InsertNew(inChar, inDelegate(inCard));
        if (autoApply) { AnimationQueueTicket.RedeemAllAnimationQueueTickets(inChar); }
    }
    /// <summary>
    /// Takes the card's default clip from ReturnAnimClip() and queues it for the one slot inState;
    /// a null card is skipped with nothing queued.
    /// </summary>
    public static void ApplyAnimationFromCard(Combatant_Base inChar, StatCard_Animation inCard, OverrideStates inState, bool autoApply)
    {
        if (inCard == null) { return; }
        ApplyAnimationFromClip(inChar, inCard.ReturnAnimClip(), inState, autoApply);
    }
    /// <summary>
    /// Same as the overload above, but passes ignoreUpdatePhase through to the redeem step when
    /// autoApply is true.
    /// </summary>
    public static void ApplyAnimationFromCard(Combatant_Base inChar, StatCard_Animation inCard, OverrideStates inState, bool autoApply, bool ignoreUpdatePhase)
    {
        if (inCard == null) { return; }
        ApplyAnimationFromClip(inChar, inCard.ReturnAnimClip(), inState, autoApply, ignoreUpdatePhase);
    }

    /// <summary>
    /// Reads the clip straight from the card's myClips indexer at slot, with no range check, so
    /// slot must exist on the card.
    /// </summary>
    public static void ApplyAnimationFromCard(Combatant_Base inChar, StatCard_Animation inCard, int slot, OverrideStates inState, bool autoApply)
    {
        if(inCard == null) { return; }
        ApplyAnimationFromClip(inChar, inCard.myClips[slot], inState, autoApply);
    }
    /// <summary>
    /// Picks pair number pair from the card, then the clip at slot inside it. The pair lookup is
    /// dereferenced without a null check, so pair must name an existing pair on the card.
    /// </summary>
    public static void ApplyAnimationFromCard_Pair(Combatant_Base inChar, StatCard_Animation inCard, int slot, int pair, OverrideStates inState, bool autoApply)
    {
        if (inCard == null) { return; }
        ApplyAnimationFromClip(inChar, inCard.ReturnAnimPair(pair).ReturnClipBySlot(slot), inState, autoApply);
    }
    /// <summary>
    /// Shorthand for the five-argument overload with ignoreUpdatePhase set to false.
    /// </summary>
    public static void ApplyAnimationFromClip(Combatant_Base inChar, AnimationClip inClip, OverrideStates inState, bool autoApply)
    {
        ApplyAnimationFromClip(inChar, inClip, inState, autoApply, false);
        
    }
    /// <summary>
    /// Queues a single slot change. With autoApply the combatant's tickets are redeemed at once,
    /// honouring ignoreUpdatePhase. Otherwise the combatant is marked pending with
    /// AutoQueueTicketRedeemer so the ticket is redeemed later. The clip is not checked for null
    /// here.
    /// </summary>
    public static void ApplyAnimationFromClip(Combatant_Base inChar, AnimationClip inClip, OverrideStates inState, bool autoApply, bool ignoreUpdatePhase)
    {
        AnimationQueueTicket.InsertNew(inChar, inClip, inState);
        if (autoApply)
        {
            AnimationQueueTicket.RedeemAllAnimationQueueTickets(inChar, ignoreUpdatePhase);
        }
        else
        {
            AutoQueueTicketRedeemer.SetPending(inChar);
        }
    }
    /// <summary>
    /// Queues a map holding every OverrideStates value with a null clip, 71 entries in all, as one
    /// ticket. Nothing is redeemed or marked pending here. It reuses overrideList, so any map an
    /// earlier builder returned is emptied and refilled by this call.
    /// </summary>
    public static void ClearAllAnimationChanges(Combatant_Base inChar)
    {
        overrideList.Clear();
        foreach (OverrideStates state in Enum.GetValues(typeof(Catalog_Animations.OverrideStates)))
        {
            overrideList.Add(state, null);
        }
        AnimationQueueTicket.InsertNew(inChar, overrideList);
    }
    /// <summary>
    /// The single dictionary that every builder and ClearAllAnimationChanges clears and refills.
    /// Because each of them clears it first, Add never sees a duplicate key within one call.
    /// Callers that keep a returned map must finish with it before the next such call.
    /// </summary>
    static Dictionary<OverrideStates, AnimationClip> overrideList = new Dictionary<OverrideStates, AnimationClip>();
    /// <summary>
    /// Builds the combatant's baseline overrides from its myAnimSet, which must be non-null. Each
    /// card in the set is optional, and each clip is added only when Unity's implicit bool says it
    /// exists. The map is then queued as one ticket without redeeming, and the shared overrideList
    /// is returned. Example: a set with only an IdleAnimation whose clip exists yields a one-entry
    /// map {Idle}.
    /// </summary>
    public static Dictionary<OverrideStates, AnimationClip> ApplyAnimationSet_Default(Combatant_Base inChar)
    {
        StatCard_AnimSet inSet = inChar.myAnimSet;
        overrideList.Clear();

        //Base Movement Stuff
        if (inSet.IdleAnimation != null) 
        {
            thisAnimCard = inSet.IdleAnimation;
            thisClip = thisAnimCard.ReturnAnimClip();
            if (thisClip) { overrideList.Add(Catalog_Animations.OverrideStates.Idle, thisClip); }
        }
        if (inSet.WalkAnimation != null)
        {
            thisAnimCard = inSet.WalkAnimation;
            // Walk cards are read by slot in the order forward 0, back 1, left 2, right 3; the run
            // and snap-dodge cards below use the same order.
            thisClip = thisAnimCard.ReturnAnimClip(0);
            if (thisClip) { overrideList.Add(Catalog_Animations.OverrideStates.WalkForward, thisClip); }
            thisClip = thisAnimCard.ReturnAnimClip(1);
            if (thisClip) { overrideList.Add(Catalog_Animations.OverrideStates.WalkBack, thisClip); }
            thisClip = thisAnimCard.ReturnAnimClip(2);
            if (thisClip) { overrideList.Add(Catalog_Animations.OverrideStates.WalkLeft, thisClip); }
            thisClip = thisAnimCard.ReturnAnimClip(3);
            if (thisClip) { overrideList.Add(Catalog_Animations.OverrideStates.WalkRight, thisClip); }
        }
        if (inSet.RunAnimation != null)
        {
            // A group is picked from RunAnimation before reading its clips, so two calls for the
            // same combatant can queue different run clips. The returned group is used without a
            // null check.
            thisAnimCard = inSet.RunAnimation.ReturnRandomGroup(true);
            thisClip = thisAnimCard.ReturnAnimClip(0);
            if (thisClip) { overrideList.Add(Catalog_Animations.OverrideStates.RunForward, thisClip); }
            thisClip = thisAnimCard.ReturnAnimClip(1);
            if (thisClip) { overrideList.Add(Catalog_Animations.OverrideStates.RunBack, thisClip); }
            thisClip = thisAnimCard.ReturnAnimClip(2);
            if (thisClip) { overrideList.Add(Catalog_Animations.OverrideStates.RunLeft, thisClip); }
            thisClip = thisAnimCard.ReturnAnimClip(3);
            if (thisClip) { overrideList.Add(Catalog_Animations.OverrideStates.RunRight, thisClip); }
        }
        if (inSet.DashAnimation != null)
        {
            thisAnimCard = inSet.DashAnimation;
            thisClip = thisAnimCard.ReturnAnimClip(0);
            if (thisClip) { overrideList.Add(Catalog_Animations.OverrideStates.Sprint, thisClip); }
        }
        // Slot 0 of the stand-up card becomes StandFront and slot 1 becomes StandBack, matching
        // ReturnAnimation_Stand.
        if (inSet.StandUp != null)
        {
            thisAnimCard = inSet.StandUp;
            thisClip = thisAnimCard.ReturnAnimClip(0);
            if (thisClip) { overrideList.Add(Catalog_Animations.OverrideStates.StandFront, thisClip); }
            thisClip = thisAnimCard.ReturnAnimClip(1);
            if (thisClip) { overrideList.Add(Catalog_Animations.OverrideStates.StandBack, thisClip); }
        }

        // Synch Animation Overrides
        if (inSet.Override_Grapple != null)
        {
            thisAnimCard = inSet.Override_Grapple;
            thisClip = thisAnimCard.ReturnAnimClip(0);
            if (thisClip) { overrideList.Add(Catalog_Animations.OverrideStates.GrappleAttempt, thisClip); }
        }

        // Action Animation Overrides
        if (inSet.Override_DashAttack != null)
        {
            thisAnimCard = inSet.Override_DashAttack;
            // Pair 0 of the card supplies two slots: Leader goes to DashAttack1 and Target goes to
            // DashAttack2. The pair is dereferenced without a null check, so the card must hold at
            // least one pair. FallLand below uses the same layout for Leap and Falling.
            clipPair = thisAnimCard.ReturnAnimPair(0);
            thisClip = clipPair.Leader;
            if (thisClip) { overrideList.Add(Catalog_Animations.OverrideStates.DashAttack1, thisClip); }
            thisClip = clipPair.Target;
            if (thisClip) { overrideList.Add(Catalog_Animations.OverrideStates.DashAttack2, thisClip); }
        }
        if (inSet.Override_DashSpecial != null)
        {
            thisAnimCard = inSet.Override_DashSpecial;
            thisClip = thisAnimCard.ReturnAnimClip(0);
            overrideList.Add(Catalog_Animations.OverrideStates.DashAttackSpecial, thisClip);
        }
        if (inSet.FallLand != null)
        {
            thisAnimCard = inSet.FallLand;
            clipPair = thisAnimCard.ReturnAnimPair(0);
            thisClip = clipPair.Leader;
            if (thisClip) { overrideList.Add(Catalog_Animations.OverrideStates.Leap, thisClip); }
            thisClip = clipPair.Target;
            if (thisClip) { overrideList.Add(Catalog_Animations.OverrideStates.Falling, thisClip); }
        }
        if (inSet.Override_SnapDodge != null)
        {
            thisAnimCard = inSet.Override_SnapDodge;
            thisClip = thisAnimCard.ReturnAnimClip(0);
            if (thisClip) { overrideList.Add(Catalog_Animations.OverrideStates.SnapF, thisClip); }
            thisClip = thisAnimCard.ReturnAnimClip(1);
            if (thisClip) { overrideList.Add(Catalog_Animations.OverrideStates.SnapB, thisClip); }
            thisClip = thisAnimCard.ReturnAnimClip(2);
            if (thisClip) { overrideList.Add(Catalog_Animations.OverrideStates.SnapL, thisClip); }
            thisClip = thisAnimCard.ReturnAnimClip(3);
            if (thisClip) { overrideList.Add(Catalog_Animations.OverrideStates.SnapR, thisClip); }
        }
        // The ticket and the return value are the same dictionary instance, overrideList.
        AnimationQueueTicket.InsertNew(inChar, overrideList);
        return overrideList;
    }
    
    /// <summary>
    /// Maps card slots 0 to 3 onto the four dodge directions (forward, back, left, right), skipping
    /// any slot whose clip is missing. inCard must be non-null, because it is dereferenced
    /// directly. Suited to being passed as a ReturnAnimationDelegateSolo.
    /// </summary>
    public static Dictionary<OverrideStates, AnimationClip> ReturnAnimation_Dodge(StatCard_Animation inCard)
    {
        overrideList.Clear();
        thisClip = inCard.ReturnAnimClip(0);
        if (thisClip) { overrideList.Add(Catalog_Animations.OverrideStates.DodgeForward, thisClip); }
        thisClip = inCard.ReturnAnimClip(1);
        if (thisClip) { overrideList.Add(Catalog_Animations.OverrideStates.DodgeBack, thisClip); }
        thisClip = inCard.ReturnAnimClip(2);
        if (thisClip) { overrideList.Add(Catalog_Animations.OverrideStates.DodgeLeft, thisClip); }
        thisClip = inCard.ReturnAnimClip(3);
        if (thisClip) { overrideList.Add(Catalog_Animations.OverrideStates.DodgeRight, thisClip); }
        return overrideList;
    }
    /// <summary>
    /// Same layout as ReturnAnimation_Dodge, but the four clips go to the cancel variants of each
    /// direction.
    /// </summary>
    public static Dictionary<OverrideStates, AnimationClip> ReturnAnimation_DodgeCancel(StatCard_Animation inCard)
    {
        overrideList.Clear();
        thisClip = inCard.ReturnAnimClip(0);
        if (thisClip) { overrideList.Add(Catalog_Animations.OverrideStates.DodgeForwardCancel, thisClip); }
        thisClip = inCard.ReturnAnimClip(1);
        if (thisClip) { overrideList.Add(Catalog_Animations.OverrideStates.DodgeBackCancel, thisClip); }
        thisClip = inCard.ReturnAnimClip(2);
        if (thisClip) { overrideList.Add(Catalog_Animations.OverrideStates.DodgeLeftCancel, thisClip); }
        thisClip = inCard.ReturnAnimClip(3);
        if (thisClip) { overrideList.Add(Catalog_Animations.OverrideStates.DodgeRightCancel, thisClip); }
        return overrideList;
    }
    /// <summary>
    /// Pairs 0, 1 and 2 fill combo steps 1 to 3, with Leader going to the light slot and Target to
    /// the heavy slot. Card slots 0 to 3 then fill stance, block, counter-prep and wimpy block. If
    /// any of the three pairs is missing the method returns null, and overrideList keeps the
    /// entries already added. Example: a card with only pair 0 returns null and leaves Light1 and
    /// Heavy1 in overrideList.
    /// </summary>
    public static Dictionary<OverrideStates, AnimationClip> ReturnAnimations_H2H(StatCard_Animation inCard)
    {
        overrideList.Clear();
        clipPair = inCard.ReturnAnimPair(0);
        if (clipPair == null) { return null; }
        thisClip = clipPair.Leader;
        if (thisClip) { overrideList.Add(Catalog_Animations.OverrideStates.H2H_Light1, thisClip); }
        thisClip = clipPair.Target;
        if (thisClip) { overrideList.Add(Catalog_Animations.OverrideStates.H2H_Heavy1, thisClip); }

        clipPair = inCard.ReturnAnimPair(1);
        if (clipPair == null) { return null; }
        thisClip = clipPair.Leader;
        if (thisClip) { overrideList.Add(Catalog_Animations.OverrideStates.H2H_Light2, thisClip); }
        thisClip = clipPair.Target;
        if (thisClip) { overrideList.Add(Catalog_Animations.OverrideStates.H2H_Heavy2, thisClip); }

        clipPair = inCard.ReturnAnimPair(2);
        if (clipPair == null) { return null; }
        thisClip = clipPair.Leader;
        if (thisClip) { overrideList.Add(Catalog_Animations.OverrideStates.H2H_Light3, thisClip); }
        thisClip = clipPair.Target;
        if (thisClip) { overrideList.Add(Catalog_Animations.OverrideStates.H2H_Heavy3, thisClip); }

        // These four single slots are read only after all three pairs are present, so an early
        // null return skips them as well.
        thisClip = inCard.ReturnAnimClip(0);
        if (thisClip) { overrideList.Add(Catalog_Animations.OverrideStates.H2H_Stance, thisClip); }
        thisClip = inCard.ReturnAnimClip(1);
        if (thisClip) { overrideList.Add(Catalog_Animations.OverrideStates.H2H_Block, thisClip); }
        thisClip = inCard.ReturnAnimClip(2);
        if (thisClip) { overrideList.Add(Catalog_Animations.OverrideStates.CounterPrep, thisClip); }
        thisClip = inCard.ReturnAnimClip(3);
        if (thisClip) { overrideList.Add(Catalog_Animations.OverrideStates.WimpyBlock, thisClip); }
        return overrideList;
    }
    /// <summary>
    /// Slot 0 becomes the charge idle, and pair 0 supplies the light (Leader) and heavy (Target)
    /// release clips. If the card has no pair 0 the method returns null, with H2H_ChargeUp possibly
    /// already left in overrideList.
    /// </summary>
    public static Dictionary<OverrideStates, AnimationClip> ReturnAnimations_ChargeUp(StatCard_Animation inCard)
    {
        overrideList.Clear();
        thisClip = inCard.ReturnAnimClip(0);
        if (thisClip) { overrideList.Add(Catalog_Animations.OverrideStates.H2H_ChargeUp, thisClip); }

        clipPair = inCard.ReturnAnimPair(0);
        if (clipPair == null) { return null; }
        thisClip = clipPair.Leader;
        if (thisClip) { overrideList.Add(Catalog_Animations.OverrideStates.H2H_ChargeUpLight, thisClip); }
        thisClip = clipPair.Target;
        if (thisClip) { overrideList.Add(Catalog_Animations.OverrideStates.H2H_ChargeUpHeavy, thisClip); }
        return overrideList;
    }
    /// <summary>
    /// Reads myClips indices 0 and 1 directly rather than through ReturnAnimClip, so the card must
    /// hold at least two entries in myClips or the indexer is out of range.
    /// </summary>
    public static Dictionary<OverrideStates, AnimationClip> ReturnAnimation_Stand(StatCard_Animation inCard)
    {
        overrideList.Clear();
        thisClip = inCard.myClips[0];
        if (thisClip) { overrideList.Add(Catalog_Animations.OverrideStates.StandFront, thisClip); }
        thisClip = inCard.myClips[1];
        if (thisClip) { overrideList.Add(Catalog_Animations.OverrideStates.StandBack, thisClip); }
        return overrideList;
    }
    public static void DefineDefaultAnimations()
    {
        // Load yields null if the asset is missing or of another type, and the indexer
        // calls that follow then throw.
        Default_AOC = Resources.Load<AnimatorOverrideController>("AnimOverride/EmptyAOCs/AOC_Empty");
        // Built in a local dictionary and published only at the end, so an exception partway
        // through leaves DefaultAnimatorClips at its previous value (null on a first run) rather
        // than half-filled.
        Dictionary<OverrideStates, AnimationClip> temp = new Dictionary<OverrideStates, AnimationClip>();
        // Each default is read from the empty controller through its string indexer, keyed by clip
        // name, and every Add uses a distinct OverrideStates key, so none of them throws for a
        // duplicate.
        temp.Add(OverrideStates.RunForward, Default_AOC["move_generic_run_forward"]);
        temp.Add(OverrideStates.RunBack, Default_AOC["move_generic_run_back"]);
        temp.Add(OverrideStates.RunRight, Default_AOC["move_generic_run_right"]);
        temp.Add(OverrideStates.RunLeft, Default_AOC["move_generic_run_left"]);
        temp.Add(OverrideStates.WalkForward, Default_AOC["move_generic_walk_forward"]);
        temp.Add(OverrideStates.WalkBack, Default_AOC["move_generic_run_back"]);
        temp.Add(OverrideStates.WalkLeft, Default_AOC["move_generic_walk_left"]);
        temp.Add(OverrideStates.WalkRight, Default_AOC["move_generic_walk_right"]);
        temp.Add(OverrideStates.Sprint, Default_AOC["move_generic_sprint_forward"]);
        temp.Add(OverrideStates.H2H_Light1, Default_AOC["combat_grunt_unarmed_combo_1_a"]);
        temp.Add(OverrideStates.H2H_Light2, Default_AOC["combat_grunt_unarmed_combo_1_b"]);
        temp.Add(OverrideStates.H2H_Light3, Default_AOC["combat_grunt_unarmed_combo_1_c"]);
        temp.Add(OverrideStates.H2H_Heavy1, Default_AOC["combat_grunt_unarmed_combo_2_a"]);
        temp.Add(OverrideStates.H2H_Heavy2, Default_AOC["combat_grunt_unarmed_combo_2_b"]);
        temp.Add(OverrideStates.H2H_Heavy3, Default_AOC["combat_grunt_unarmed_combo_2_c"]);
        temp.Add(OverrideStates.H2H_Finisher1, Default_AOC["combat_grunt_unarmed_finisher_1"]);
        temp.Add(OverrideStates.H2H_Finisher2, Default_AOC["combat_grunt_unarmed_finisher_2"]);
        temp.Add(OverrideStates.H2H_Finisher3, Default_AOC["combat_skilled_unarmed_finisher_1"]);
        temp.Add(OverrideStates.H2H_Finisher4, Default_AOC["combat_skilled_unarmed_finisher_2"]);
        temp.Add(OverrideStates.H2H_Stance, Default_AOC["idle_grunt_unarmed_stand_1"]);
        temp.Add(OverrideStates.H2H_Block, Default_AOC["defense_grunt_unarmed_block_1"]);
        temp.Add(OverrideStates.Special, Default_AOC["combat_grunt_unarmed_special_1"]);
        temp.Add(OverrideStates.PistolWhip, Default_AOC["combat_generic_firearm_pistolstrike_1"]);
        temp.Add(OverrideStates.Throw, Default_AOC["combat_generic_throw_right_1"]);
        temp.Add(OverrideStates.Grenade, Default_AOC["combat_generic_throw_right_quick_1"]);
        temp.Add(OverrideStates.DashAttack1, Default_AOC["combat_special_unarmed_dash_1a_improved"]);
        temp.Add(OverrideStates.DashAttack2, Default_AOC["combat_special_unarmed_dash_1b_imrpoved_One_foot"]);
        temp.Add(OverrideStates.DashAttackSpecial, Default_AOC["synch_generic_grapple_grab_IntoExecution"]);
        temp.Add(OverrideStates.Draw, Default_AOC["extra_grunt_weaponchange_1"]);
        temp.Add(OverrideStates.H2H_ChargeUp, Default_AOC["combat_powerhit_2handed_chargeidle"]);
        temp.Add(OverrideStates.H2H_ChargeUpLight, Default_AOC["combat_powerhit_2handed attack1"]);
        temp.Add(OverrideStates.H2H_ChargeUpHeavy, Default_AOC["combat_powerhit_2handed attack2"]);
        temp.Add(OverrideStates.H2H_Finisher, Default_AOC["combat_skilled_melee_finisher_2"]);

        temp.Add(OverrideStates.WimpyBlock, Default_AOC["combat_baby_block_1"]);
        temp.Add(OverrideStates.DodgeForward, Default_AOC["dodge_skilled_jump_forward_1"]);
        temp.Add(OverrideStates.DodgeBack, Default_AOC["dodge_skilled_jump_back_1"]);
        temp.Add(OverrideStates.DodgeLeft, Default_AOC["dodge_skilled_jump_left_1"]);
        temp.Add(OverrideStates.DodgeRight, Default_AOC["dodge_skilled_jump_right_1"]);
        temp.Add(OverrideStates.DodgeForwardCancel, Default_AOC["dodge_grunt_jump_forward_1"]);
        temp.Add(OverrideStates.DodgeBackCancel, Default_AOC["dodge_grunt_jump_back_1"]);
        temp.Add(OverrideStates.DodgeLeftCancel, Default_AOC["dodge_grunt_jump_left_1"]);
        temp.Add(OverrideStates.DodgeRightCancel, Default_AOC["dodge_grunt_jump_right_1"]);
        temp.Add(OverrideStates.Leap, Default_AOC["Hank_Powerleap_ActualJump"]);
        temp.Add(OverrideStates.Falling, Default_AOC["Anim_Falling"]);
        temp.Add(OverrideStates.Tacdodge, Default_AOC["dodge_skilled_tac_idle_1"]);
        temp.Add(OverrideStates.Swap, Default_AOC["extra_grunt_swap_TEMP"]);
        temp.Add(OverrideStates.Idle, Default_AOC["idle_generic_calm_stand_1"]);
        temp.Add(OverrideStates.Stun, Default_AOC["stun_generic_body_front_1"]);
        temp.Add(OverrideStates.Dead, Default_AOC["death_generic_body_front_1"]);
        temp.Add(OverrideStates.StandFront, Default_AOC["extra_grunt_stand_forward_1"]);
        temp.Add(OverrideStates.StandBack, Default_AOC["extra_grunt_stand_back_1"]);
        temp.Add(OverrideStates.Pickup, Default_AOC["extra_grunt_pickup_right_1"]);
        temp.Add(OverrideStates.Interact, Default_AOC["Idle_Tablelean_1"]);
        temp.Add(OverrideStates.Entering, Default_AOC["Anim_Wallleap2ladder_begin"]);
        temp.Add(OverrideStates.Synch, Default_AOC["emote_hi5_a"]);
        temp.Add(OverrideStates.CounterPrep, Default_AOC["defense_boxing_parry_1"]);
        temp.Add(OverrideStates.CounterAttack, Default_AOC["xxxxx"]);
        temp.Add(OverrideStates.CounterStun, Default_AOC["xxxxx"]);
        temp.Add(OverrideStates.GrappleAttempt, Default_AOC["synch_generic_grapple_grab_a"]);
        temp.Add(OverrideStates.GrappleLoopAgg, Default_AOC["Grapple_Idle_Agg_1"]);
        temp.Add(OverrideStates.GrappleLoopDef, Default_AOC["Grapple_Idle_Def_1"]);
        temp.Add(OverrideStates.GrappleStrike, Default_AOC["Grapple_Std_Agg_Atk_1"]);
        temp.Add(OverrideStates.GrappleEscape, Default_AOC["synch_generic_grapple_shove_a"]);
        temp.Add(OverrideStates.Emote_0, Default_AOC["CombatEmote_01_headScratch"]);
        temp.Add(OverrideStates.Emote_1, Default_AOC["CombatEmote_02_lookAround"]);
        temp.Add(OverrideStates.TerrainNav, Default_AOC["extra_grunt_stand_fall_1"]);
        temp.Add(Catalog_Animations.OverrideStates.Cover, Default_AOC["idle_generic_cover_1"]);
        temp.Add(Catalog_Animations.OverrideStates.SnapF, Default_AOC["Dodge_Snap_Forward"]);
        temp.Add(Catalog_Animations.OverrideStates.SnapB, Default_AOC["Dodge_Snap_Back"]);
        temp.Add(Catalog_Animations.OverrideStates.SnapL, Default_AOC["Dodge_Snap_Left"]);
        temp.Add(Catalog_Animations.OverrideStates.SnapR, Default_AOC["Dodge_Snap_Right"]);
        // Assigned in one step once all 71 entries are in place.
        DefaultAnimatorClips = temp;
    }
    /// <summary>
    /// Signature shared by the ReturnAnimation builders, so ApplyAnimationsFromCard can take any of
    /// them. Implementations here return the shared overrideList, or null when a required pair is
    /// missing.
    /// </summary>
    public delegate Dictionary<OverrideStates, AnimationClip> ReturnAnimationDelegateSolo(StatCard_Animation inCard);
}
