/*
 * Static bridge between Animator clips and gameplay code. RunEvent takes an event name, lowercases
 * it and walks one long if/else chain in which the first matching branch wins, then calls into the
 * combatant, Combat_Manager, Buffs_Manager or Audio_Manager. Melee hit and swing names are decoded
 * by the ConvertStringTo helpers into a damage source, hand index and hit type. The
 * IsStatePlaying, ReturnActionFinished and tag helpers query a Target_Object's Animator by hashed
 * state path, transition name or tag. The enum-based overloads index dictionaries that
 * DefineEnumStrings fills, so it must run before any of them.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class Anim_EventHandler
{
    #region State Machine Dictionaries
    /// <summary>
    /// Maps each CoreStates value to its name, which IsStatePlaying prefixes with "Base Layer."
    /// before hashing; this stays null until DefineEnumStrings runs.
    /// </summary>
    public static Dictionary<CoreStates, string> EnumStrings_CoreStates;
    /// <summary>
    /// Value names double as Animator state names on layer 0, so renaming a member changes the
    /// hashed path it is checked against.
    /// </summary>
    public enum CoreStates {
        Base = 0,
        Pickup,
        Throw,
        Stand,
        Stun,
        Dead,
        Synch,
        Dodge,
        Dash,
        Crouch,
        Interact,
        Grapple_Loop,
        H2H_Counter,
        H2H_Combo,
        Emotes,
        Entering}
        ;
    public static Dictionary<ModStates, string> EnumStrings_ModStates;
    /// <summary>
    /// Value names are looked up on layer 1 under the "Mod Layer." path.
    /// </summary>
    public enum ModStates {
        None = 0,
        TacDodge1,
        TacDodge2,
        TacDodge3,
        Wince1,
        Wince2,
        Wince3,
        Wince4,
        SwapWeapons,
        Block,
        Emote}
        ;
    public static Dictionary<GrappleStates, string> EnumStrings_GrappleStates;
    /// <summary>
    /// Checked on layer 0 under the "H2H_Grapple." path, not under "Base Layer.".
    /// </summary>
    public enum GrappleStates {
        Grapple_Loop = 0}
        ;
    public static Dictionary<CoreTransitions, string> EnumStrings_CoreTransitions;
    /// <summary>
    /// Names are hashed bare and compared with the user-given name of the active transition on
    /// layer 0; ModTransitions uses layer 1.
    /// </summary>
    public enum CoreTransitions {
        DONE = 0,
        MELEE,
        GRAPPLE}
        ;
    public static Dictionary<ModTransitions, string> EnumStrings_ModTransitions;
    public enum ModTransitions {
        DONE = 0}
        ;
    public enum EmoteStates {
        Emote_Loop}
        ;
    #endregion
    /// <summary>
    /// True only when the Animator's "TransitionSafety" integer parameter is 0 and the Animator
    /// component is enabled.
    /// </summary>
    public static bool returnCanGoToBaseState(Combatant_Base inChar)
    {
		return (inChar.myAnimator.myAnim.GetInteger("TransitionSafety") == 0) && ((bool)inChar.myAnimator.myAnim.enabled);
    }

    #region METHODS: State Machine Methods (MOSTLY DEPRECATED)
    /// <summary>
    /// Rebuilds all five lookup tables from the enum names; calling it again replaces the old
    /// dictionaries. Every enum here has distinct values, so Add never sees a duplicate key.
    /// </summary>
    public static void DefineEnumStrings ()
    {
        EnumStrings_CoreStates = new Dictionary<CoreStates, string>();
        foreach (CoreStates item in Enum.GetValues (typeof (CoreStates)))
            EnumStrings_CoreStates.Add (item, item.ToString ());

        EnumStrings_ModStates = new Dictionary<ModStates, string> ();
        foreach (ModStates item in Enum.GetValues (typeof (ModStates)))
            EnumStrings_ModStates.Add (item, item.ToString ());

        EnumStrings_GrappleStates = new Dictionary<GrappleStates, string> ();
        foreach (GrappleStates item in Enum.GetValues (typeof (GrappleStates)))
            EnumStrings_GrappleStates.Add (item, item.ToString ());

        EnumStrings_CoreTransitions = new Dictionary<CoreTransitions, string> ();
        foreach (CoreTransitions item in Enum.GetValues (typeof (CoreTransitions)))
            EnumStrings_CoreTransitions.Add (item, item.ToString ());

        EnumStrings_ModTransitions = new Dictionary<ModTransitions, string> ();
        foreach (ModTransitions item in Enum.GetValues (typeof (ModTransitions)))
            EnumStrings_ModTransitions.Add (item, item.ToString ());
    }
    public static bool IsStatePlaying (Target_Object inChar, CoreStates inState)
    {
        // Example: CoreStates.Stun hashes "Base Layer.Stun" and compares it with the full path of
        // the current state on layer 0.
        return IsStatePlaying (inChar, Animator.StringToHash ("Base Layer." + EnumStrings_CoreStates[inState]), 0);
    }
    public static bool IsStatePlaying (Target_Object inChar, ModStates inState)
    {
        return IsStatePlaying (inChar, Animator.StringToHash ("Mod Layer." + EnumStrings_ModStates[inState]), 1);
    }
    public static bool IsStatePlaying (Target_Object inChar, GrappleStates inState)
    {
        return IsStatePlaying (inChar, Animator.StringToHash ("H2H_Grapple." + EnumStrings_GrappleStates[inState]), 0);
    }
    public static bool IsStatePlaying (Target_Object inChar, string inState)
    {
        // The caller must pass the full path, such as "Base Layer.Dead"; only layer 0 is checked.
        return IsStatePlaying (inChar, Animator.StringToHash (inState), 0);
    }
    public static bool IsStatePlaying (Target_Object inChar, int inHash, int inLayer)
    {
        // A missing or destroyed Animator converts to false through Unity's object bool, so the
        // check reports false instead of reading state info. Because it compares fullPathHash, the
        // hash must include the layer or sub-state prefix.
        return inChar.myAnimator.myAnim ? (inChar.myAnimator.myAnim.GetCurrentAnimatorStateInfo (inLayer).fullPathHash == inHash) : false;
    }

    public static bool NotInTransition (Target_Object inChar)
    {
        return NotInTransition (inChar, 0);
    }
    public static bool NotInTransition (Target_Object inChar, int inLayer)
    {
        // A missing Animator counts as not transitioning, so this returns true in that case.
        return !inChar.myAnimator.myAnim || !inChar.myAnimator.myAnim.IsInTransition (inLayer);
    }

    public static bool ReturnActionFinished (Target_Object inChar, CoreTransitions inTrans)
    {
        // The transition must carry this exact name in the controller, for example "MELEE", for
        // the hashes to match.
        return ReturnActionFinished (inChar, Animator.StringToHash (EnumStrings_CoreTransitions[inTrans]), 0);
    }
    public static bool ReturnActionFinished (Target_Object inChar, ModTransitions inTrans)
    {
        return ReturnActionFinished (inChar, Animator.StringToHash (EnumStrings_ModTransitions[inTrans]), 1);
    }
    static bool ReturnActionFinished (Target_Object inChar, int inHash, int inLayer)
    {
        // True only while the layer's active transition has the given user name hash.
        return inChar.myAnimator.myAnim.GetAnimatorTransitionInfo (inLayer).userNameHash == inHash;
    }

    public static bool ReturnCurrentStateTagIs (Target_Object inChar, string inTag)
    {
        return ReturnCurrentStateTagIs (inChar, inTag, 0);
    }
    public static bool ReturnCurrentStateTagIs (Target_Object inChar, string inTag, int inLayer)
    {
        // Checks the tag of the state currently playing on the layer, and returns false when there
        // is no Animator.
        return inChar.myAnimator.myAnim ? inChar.myAnimator.myAnim.GetCurrentAnimatorStateInfo (inLayer).IsTag (inTag) : false;
    }

    public static bool ReturnNextStateTagIs (Target_Object inChar, string inTag)
    {
        return ReturnNextStateTagIs (inChar, inTag, 0);
    }
    public static bool ReturnNextStateTagIs (Target_Object inChar, string inTag, int inLayer)
    {
        // Reads the state being blended into on the layer rather than the one currently playing.
        return inChar.myAnimator.myAnim ? inChar.myAnimator.myAnim.GetNextAnimatorStateInfo (inLayer).IsTag (inTag) : false;
    }

    public static bool ReturnCurrentOrNextStateTagIs (Target_Object inChar, string inTag)
    {
        return ReturnCurrentOrNextStateTagIs (inChar, inTag, 0);
    }
    public static bool ReturnCurrentOrNextStateTagIs (Target_Object inChar, string inTag, int inLayer)
    {
        // Covers both ends of a blend, so the result stays true while the Animator moves into or
        // out of a tagged state.
        return ReturnCurrentStateTagIs (inChar, inTag, inLayer) || ReturnNextStateTagIs(inChar, inTag, inLayer);
    }
    #endregion

    /// <summary>
    /// Order matters: exact names come first in each group, then prefix tests that use Substring(0,
    /// 2) or Substring(0, 3), then Contains tests, so a name that fits several branches runs only
    /// the earliest. Any name that reaches the prefix tests must be at least three characters long.
    /// A name that matches no branch is logged as an error.
    /// </summary>
    public static void RunEvent (Combatant_Base inChar, string inCat)
    {
        // Every comparison below is made against this lowercased name.
        inCat = inCat.ToLower ();
        #region Item Interaction Events
        // For grabbing pickups and giving to player
        if(inCat == "pickup")
        {
            // Unity's object bool skips the grab when there is no pickup target.
            if (inChar.myType_Character.myPickupTarget)
                inChar.myType_Character.BeginGrabProcess(inChar.myType_Character.myPickupTarget.ReturnPickupObject(), Combatant_Character.GrabList.Pickup);
        }
        // Makes hand contact immediately while a pickup grab is in progress
        else if(inCat == "pickupnow")
        {
            // Acts only while the current grab purpose is Pickup; any other grab ignores this
            // event.
            if (inChar.myType_Character.myGrabPurpose == Combatant_Character.GrabList.Pickup)
                inChar.myType_Character.HandContact();
        }
        else if(inCat == "summon_pickup")
        {
            // Sends the target's parent Item_Main back toward the hand point at index 1.
            if (inChar.myType_Character.myPickupTarget)
                Item_Effect_ReturnThrown.SetReturnEffect (inChar.myType_Character.myPickupTarget.GetComponentInParent <Item_Main> (), inChar, inChar.myAnimator.ReturnHandPoint (1), 0, 0, true);
        }
        else if(inCat == "kickup")
        {
            if (inChar.myType_Character.myPickupTarget)
            {
                // The bounce force scales with the character's scale; for example, MyScale 2 gives
                // 15 × 2 = 30.
                inChar.myType_Character.myPickupTarget.GetComponentInParent<Item_Main>().BounceUp(15 * inChar.MyScale);
                Audio_Manager.PlaySound(Audio_Manager.HitSounds.Blunt_Light, inChar.myType_Character.myPickupTarget.transform.position, 0.5f);
            }
        }
        // For grabbing pickups and giving to player
        else if(inCat == "pickupr")
        {
            if (inChar.myType_Character.myPickupTarget)
                inChar.myType_Character.BeginGrabProcess(inChar.myType_Character.myPickupTarget.ReturnPickupObject(), Combatant_Character.GrabList.Pickup, 0);
        }
        // For grabbing pickups and giving to player
        else if(inCat == "pickupl")
        {
            if (inChar.myType_Character.myPickupTarget)
                inChar.myType_Character.BeginGrabProcess(inChar.myType_Character.myPickupTarget.ReturnPickupObject (), Combatant_Character.GrabList.Pickup, 1);
        }

        // Makes an event for when the player swaps their weapon
        else if (inCat == "swap")
        {
            inChar.myType_Character.SwapHeldWithStowed ();
        }

        else if (inCat == "test")
        {
            // Logs real scene time, which makes it possible to check when a clip fires its events.
            Debug.Log ("Test: " + Game_Manager.timeInSceneReal);
        }
        #endregion

        #region (Do Something Events)
        else if(inCat == "use")
        {
        }
        // Immediately begins using interactive object
        else if(inCat == "usenow")
        {
            inChar.myType_Character.GrabInteractive_AnimEvent ();
        }
        #endregion

        #region Melee Events
        // Called on hit
        else if (inCat.Substring (0, 2) == "m0" || inCat.Substring(0,2) == "m1" || inCat.Substring(0, 2) == "u0" || inCat.Substring(0, 2) == "u1")
        {
            // Names starting with m0, m1, u0 or u1 are hits. For example, "m1l" decodes to melee,
            // hand 1, light hit, and "u0" pads to "u0_" for unarmed, hand 0, default hit. The
            // swing type is always Default here.
            ConvertStringTo_MeleeEvent (inChar, inCat, Combat_Manager.H2H_SwingTypes.Default);
        }

		// Starts swing
		else if (inCat.Substring (0, 3) == "swi")
        {
            // Example: "swing1" loses "swing" to become "1", which ConvertStringTo_Swing turns
            // into "m1", a melee swing with hand 1.
            ConvertStringTo_Swing(inChar, inCat.Replace("swing", ""), false);
        }

		// Starts Sweep
		else if (inCat.Substring (0, 3) == "swe")
        {
			// Names that start with "swe" but do not contain "sweep" do nothing.
			if (inCat.Contains ("sweep"))
			{
				// The last character is the index: "sweep2" starts sweep 2, and "sweep_end2" ends
				// it because the name contains "end".
				int sw = TextFormatter.ConvertStringToInt(inCat.Substring (inCat.Length - 1));

				if (inCat.Contains ("end"))
					inChar.H2H_SweepEnd (sw);
				else
					inChar.H2H_Sweep (sw);
            }
        }

		// Starts overhead slam
        else if (inCat.Substring (0, 3) == "sla")
        {
            // A bare "slam" passes -1; "slam1" passes 1, taken from the last character.
            int sw = inCat == "slam" ? -1 : TextFormatter.ConvertStringToInt(inCat.Substring (inCat.Length - 1));
            Combat_Manager.MeleeEvent_Slam (inChar, sw);
        }

		// Ends combo
		else if (inCat == "combo_end" || inCat == "end")
        {
            // Both "combo_end" and "end" finish the combo.
            Combat_Manager.MeleeEvent_ComboEnd (inChar);
        }

		// Advances character forward 1.5 meters
		else if (inCat == "advance")
        {
            
            Combat_Manager.MeleeEvent_Advance (inChar, 1.5f);
        }

        // Finds a melee target if needed and advances character forward 3 meters
        else if (inCat == "heatseek")
        {
            // A new target is searched for only when none is set: the closest foe within 10 units.
            if (!inChar.myMeleeTarget)
                inChar.myMeleeTarget = Combat_Manager.ReturnClosestTarget(inChar, inChar.myTransform.position, 10, Combat_Manager.TargetType.Foe);

            // The advance happens even when no target was found.
            Combat_Manager.MeleeEvent_Advance (inChar, 3);
        }

        else if (inCat == "grapple")
        {
            // "grapple" and "grapple_close" both lead to the same H2H_Grapple call.
            inChar.H2H_Grapple();
        }

        else if (inCat == "grapple_charge")
        {
            inChar.H2H_GrappleCharge();
        }
        else if (inCat == "charge_counter")
        {
            inChar.H2H_FalseCharge();
        }
        else if (inCat == "grapple_close")
        {
            inChar.H2H_Grapple();
        }

        // Bites target
        else if(inCat == "bite")
        {
            Combat_Manager.MeleeEvent_Bite (inChar);
        }

        // Special knock-away
        else if(inCat == "special")
        {
            // Whether the attacker has the BetterSpecialStrike skill is passed on as a flag.
            Combat_Manager.MeleeEvent_Special(inChar, Stats_Manager.HaveSkill(inChar, SkillsList.BetterSpecialStrike), 0);
        }

        else if(inCat == "whip")
        {
            Combat_Manager.MeleeEvent_Whip (inChar);
        }

        // Used in Long Slash
        else if(inCat == "charge1")
        {
            // "charge1" passes stage 1 and "charge2" passes stage 2.
            Combat_Manager.MeleeEvent_DashAttack (inChar, 1);
        }
        // Used in Long slash
        else if(inCat == "charge2")
        {
            Combat_Manager.MeleeEvent_DashAttack (inChar, 2);
        }

        // Used in Hound-Breaker
        else if(inCat == "stuntarget")
        {
            if (inChar.myMeleeTarget)
                inChar.myMeleeTarget.ApplyStunHit(Stats_Manager.ReturnAttributeActionCalc (inChar, Stats_Manager.AttributeAction.UnarmedStun) * 2, false, false);
        }
        #endregion

        #region Character Movement Events
        // Boosting forward
        else if(inCat == "boost")
        {
            // The velocity points along the character's forward axis, and its magnitude equals the
            // character's max speed with bonuses.
            inChar.ApplySuddenVelocityToCharacter (inChar.myTransform.forward * inChar.ReturnMaxSpeed_WithBonuses ());
        }
        // Dodging forward by applying momentum smoothly
        else if (inCat == "dodge_start")
        {
            inChar.DodgeEvent ();
        }
        else if(inCat == "dodge_end")
        {
            inChar.EndDodge ();
        }

        else if(inCat == "friction_off")
        {
            inChar.EnableFriction (false);
        }
        else if(inCat == "friction_on")
        {
            inChar.EnableFriction (true);
        }

        else if(inCat == "hardstop")
        {
            inChar.HardStop ();
        }
        #endregion

        #region Brutalize Events
        // Death and dead stuff
        else if(inCat.Contains("death"))
        {
            // Any name containing "death" lands here, but it calls DeathEvent only when the name
            // has no "%".
            if (inCat.IndexOf ("%") == -1)
            {
                inChar.DeathEvent ("");
            }
        }

        else if (inCat == "gib")
        {
            inChar.GibMe ();
        }

        else if(inCat == "rez")
        {
            inChar.HealIncapacitatedAlly ();
        }

        else if (inCat == "avoidme")
        {
            // Every target of any type within 4 units is considered; those that pass the
            // auto-dodge check are sent a dodge away from this character with a vector of length
            // 5.
            foreach (Combatant_Base item in Combat_Manager.ReturnAllTargetsInRange (inChar, 4.0f, Combat_Manager.TargetType.Any))
            {
                if (Hazard_DodgeAI.ReturnAutoDodgeAvoidance (item))
                    item.HandleDodge (PriteVan.RandomChance (0.7f), (item.myTransform.position - inChar.myTransform.position).normalized * 5f);
            }
        }

        else if(inCat == "execute")
        {
            Debug.LogWarning ("ERROR!!! Update this Execute event!");
            Combat_Manager.ExecuteTarget (inChar);
        }

        else if (inCat == "execute_nokill")
        {
            Debug.LogWarning ("ERROR!!! Update this Execute event!");
            // "execute_nokill" currently runs the same call as "execute".
            Combat_Manager.ExecuteTarget (inChar);
        }

        else if(inCat == "executestart")
        {
            Combat_Manager.MeleeEvent_Execute (inChar);
        }

        else if(inCat.Contains("remove"))
        {
            if (inCat == "remove_head")
            {
                // Armor pieces become debris before their data entries are removed.
                inChar.TurnArmorToDebris (Catalog_Armor.ArmorSlots.Hat);
                inChar.TurnArmorToDebris (Catalog_Armor.ArmorSlots.Face);
                inChar.TurnArmorToDebris (Catalog_Armor.ArmorSlots.Mouth);
                // The three removals skip recalculation, and armor values are recalculated once
                // afterward instead of once per slot.
                inChar.myData.RemoveArmor_DoNotRecalculateValues(Catalog_Armor.ArmorSlots.Hat);
                inChar.myData.RemoveArmor_DoNotRecalculateValues(Catalog_Armor.ArmorSlots.Face);
                inChar.myData.RemoveArmor_DoNotRecalculateValues(Catalog_Armor.ArmorSlots.Mouth);
                inChar.myData.RecalculateArmorValues ();
            }
            
            // Any name containing "remove" clears Distracted, whether or not it is "remove_head".
            Buffs_Manager.RemoveBuffInstantly (inChar, Buffs_Manager.BuffEffects.Distracted);
        }

        else if(inCat == "unrestrict")
        {
            // Despawns only the first armor piece with the NoHands trait, then leaves RunEvent.
            foreach (Item_Armor item in inChar.myArmorSlots.Values)
            {
                if (item.myData.myArmorTraits.Contains (ArmorTraits.NoHands))
                {
                    inChar.DespawnArmor (item.mySlot);
                    return;
                }
            }
        }

        else if(inCat.Substring(0, 3) == "voi")
        {
            // Example: "voice3" strips "voice" to leave 3, which goes to VoiceEvent.
            int v = TextFormatter.ConvertStringToInt (inCat.Replace ("voice", ""));
            inChar.VoiceEvent (v);
        }

        else if(inCat.Contains("buff"))
        {
            // Of the names containing "buff", only "buff_distracted" does anything.
            if (inCat == "buff_distracted")
            {
                // Adds Distracted with a value of 240 and plays a grunt with 999 as its second
                // argument.
                Buffs_Manager.AddBuff(inChar, Buffs_Manager.BuffEffects.Distracted, 240);
                inChar.PlayVoice (VoiceTypes.Grunt, 999);
            }
        }

        else if(inCat == "grapple_dead")
        {
            // Reached only by the exact name "grapple_dead", which ends the current hold as an
            // execution kill.
            Combat_Manager.BreakCurrentCorpus (inChar, KillSource.Execution, DeathFlags.Executed);
        }
        #endregion

        #region Gore Events
        // Show that target has been injured for gore application (bleed, infect)
        else if (inCat.Contains ("gore_"))
        {
            // Replace removes every "gore_", so "gore_do_bleed" becomes "do_bleed" and then goes
            // to GoreEvent_Do as "bleed", while "gore_bleed" goes to GoreEvent as "bleed".
            inCat = inCat.Replace("gore_", "");

            if (inCat.Contains ("do_"))
                inChar.GoreEvent_Do (inCat.Replace ("do_", ""));
            else
                inChar.GoreEvent (inCat);
        }
        #endregion

        #region NecroVoid Spawning Events (Probably Unused)
        // Ends invulFrames, resets layer, and begins invulFrames ticker
        else if (inCat == "spawn_end")
        {
            // "spawn_end" passes 0, while the fall and ragdoll variants pass 1.
            inChar.SpawningComplete (0);
        }
        else if (inCat == "spawn_end_fall")
        {
            inChar.SpawningComplete (1);
        }
        else if (inCat == "spawn_end_zedragdoll")
        {
            inChar.SpawningComplete (1);

            // The zed variant ragdolls only characters that have the Clumsy trait;
            // "spawn_end_ragdoll" always ragdolls.
            if (inChar.HaveTrait (TraitList.Clumsy))
                inChar.ApplyRagdoll (true);
        }
        else if (inCat == "spawn_end_ragdoll")
        {
            inChar.SpawningComplete (1);
            inChar.ApplyRagdoll (true);
        }

        else if (inCat == "enter_done")
        {
            inChar.EnterComplete ();
        }
        #endregion

        #region Utility Events
        else if (inCat == "cancel_snap")
        {
            inChar.CancelSnap ();
        }

        else if (inCat == "vo_grunt")
        {
            // Both voice-over events play at the character's own position.
            Audio_Manager.PlaySound(Audio_Manager.ComatVoiceSounds.Grunt, inChar.transform.position);
        }
        else if (inCat == "vo_hit")
        {
            Audio_Manager.PlaySound(Audio_Manager.ComatVoiceSounds.Pain, inChar.transform.position);
        }


        #endregion


        #region Tombsnap Synching Events
        // Used to force ragdoll on certain shoves
        else if (inCat == "ragdoll")
        {
            inChar.RagdollEvent ();
        }

        // Used during ZedSnowball
        else if (inCat == "ragdoll_stomp")
        {
            // Without a synch partner, the stomp does nothing.
            if (!inChar.synchPartner)
                return;

            // Adds 15 units of upward velocity to the partner's Body rigidbody, on top of its
            // current velocity.
            inChar.synchPartner.ReturnPartByType_REDUNDANT(ModelParts.Body).myRigidbody.velocity += Vector3.up * 15f;
        }

        // Freezes animations at start of Shove
        else if (inCat == "faceaim")
        {
            // Turns to face the intended aim point, drops both synch links, and stuns the
            // character unless it is already dead.
            inChar.myAnimator.SetFacingGoal (inChar.aim_Intended - inChar.myTransform.position);

            inChar.synchLeader = inChar.synchFollower = null;

            if (inChar.myState != StateList.Dead)
                inChar.SetStateLite (StateList.Stun);
        }

        // Throws partner during Tomb snapping
        else if (inCat == "Grab_R" || inCat == "Grab_L" || inCat == "Grab_Throw")
        {
            // Wrong event. Should be init in unique AnimController
        }

        else if (inCat.Contains("thr"))
        {
            // Within names containing "thr", a plain "throw" or the suffix r throws from the right
            // hand; l, h, c and s, or their spelled-out forms, pick the left hand, head, chest or
            // sky. "throwreset" is accepted but does nothing.
            if (inCat == "throw" || inCat == "throwr")
                inChar.myType_Character.ThrowEvent (Combatant_Character.ThrowFrom.HandR);
            else if (inCat == "throwl")
                inChar.myType_Character.ThrowEvent(Combatant_Character.ThrowFrom.HandL);
            else if (inCat == "throwh" || inCat == "throwhead")
                inChar.myType_Character.ThrowEvent(Combatant_Character.ThrowFrom.Head);
            else if (inCat == "throwc" || inCat == "throwchest")
                inChar.myType_Character.ThrowEvent(Combatant_Character.ThrowFrom.Chest);
            else if (inCat == "throws" || inCat == "throwsky")
                inChar.myType_Character.ThrowEvent(Combatant_Character.ThrowFrom.Sky);

            else if (inCat == "throwreset")
            {
            }

            else if (inCat == "throwpartner")
            {
                // Keeps the hip velocity's direction but sets its length to 0.05 × the partner's
                // ShovePower; for example, a ShovePower of 100 gives 5.
                if (inChar.synchPartner)
                    inChar.myAnimator_Character.lastVelocity_Hips = inChar.myAnimator_Character.lastVelocity_Hips.normalized * .05f * Stats_Manager.ReturnAttributeActionCalc(inChar.synchPartner, Stats_Manager.AttributeAction.ShovePower);

                // The synch animation is ended and dizziness applied only when ApplyRagdoll
                // reports that the ragdoll was applied.
                if (inChar.ApplyRagdoll ())
                {
                    // Cancels the Synch animation
                    inChar.EndSynchAnimationCleanly ();
                    inChar.MakeDizzy (true);
                }
                
                // The pain voice plays whether or not the ragdoll was applied.
                inChar.PlayVoice (VoiceTypes.Pain, .75f, true, false);
            }
        }

        #endregion

        #region Fx Events
        // Spawns the camera Flare
        else if (inCat == "fx_camera")
        {
            // Both the camera sound and the flare are placed at the hand at index 0; the flare
            // takes the character's rotation.
            Vector3 fxPos = inChar.myAnimator_Character.myHands[0].transform.position;
            Audio_Manager.PlaySound("/Ambience/CameraClickMotor", fxPos);

            // Resources.Load finds the prefab only if "Effects/Flare_Camera" exists under a
            // Resources folder.
            UnityEngine.Object.Instantiate (Resources.Load("Effects/Flare_Camera"), fxPos, inChar.transform.rotation);
        }
        #endregion

        #region Event_Extra

        // Used because for some reason Throw animation can be triggered by an interrupted ActionAnim
        // This allows the partner to clear their synchLifeLock on their end
        else if (inCat == "clearpartnersynchlock")
        {
            if (inChar.synchPartner)
            {
                // Both locks on the partner are cleared before its synch values are reset.
                inChar.synchPartner.synchLifeLock = inChar.synchPartner.synchAnimLock = false;

                inChar.synchPartner.ClearSynchValues ();
            }
        }
        #endregion

        #region Debug Event
        else
            Debug.LogError ("UH OH! " + inChar.name + " called unknown AnimEvent: " + inCat);
        #endregion
    }

    #region Melee Event Helpers
    /// <summary>
    /// Both string parsers share this buffer and overwrite it on every call, so it only holds the
    /// most recent parse.
    /// </summary>
    static string[] allCharacters;

	// Gotta make this one, for the combos: add2on swings
    // Can omit ints 
	public static int ConvertStringTo_MeleeEvent (Target_Object inAttacker, string inString, Combat_Manager.H2H_SwingTypes inSwing)
	{
		// Pads short input to three characters: "" becomes "m0" and then "m0_", "u" becomes "u0_",
		// and "m1" becomes "m1_". An underscore in third place leaves the hit type at Default.
		while (inString.Length < 3)
		{
			if (inString.Length == 0)
				inString = "m0";
			else if (inString.Length == 1)
				inString += "0";
			else
				inString += "_";
		}

		// Check all the markers (3rd char indicates nil or light hit)

		allCharacters = TextFormatter.ConvertStringToArray(inString);

		// Only a leading "u" means unarmed; any other first character counts as melee.
		DamageSource parseSource = allCharacters[0] == "u" ? DamageSource.Unarmed: DamageSource.Melee;

		int parseHand = TextFormatter.ConvertStringToInt(allCharacters[1]);

		// The third character selects the hit type: "n" for Nil, "l" for Light, and anything else
		// for Default.
		Combat_Manager.H2H_HitTypes parseHit = Combat_Manager.H2H_HitTypes.Default;
		if(allCharacters[2] == "n")
			parseHit = Combat_Manager.H2H_HitTypes.Nil;
		else if(allCharacters[2] == "l")
			parseHit = Combat_Manager.H2H_HitTypes.Light;

		Combat_Manager.MeleeEvent_H2H (inAttacker, parseHand, parseSource, parseHit, inSwing);
		// Returns the hand index so callers can use it after the hit is sent.
		return parseHand;
	}

	// inString is stripped of the "swing" at the front
	public static void ConvertStringTo_Swing (Target_Object inAttacker, string inString, bool ignoreHeavySweep = false)
	{
		// A single character is read as the hand and gets an "m" prefix ("1" becomes "m1"), while
		// an empty string becomes "m0". Two or more characters are used as they are.
		if(inString.Length == 1)
			inString = "m" + inString;

		if (inString.Length == 0)
			inString = "m0";

		allCharacters = TextFormatter.ConvertStringToArray (inString);
		DamageSource parseSource = allCharacters[0] == "u" ? DamageSource.Unarmed : DamageSource.Melee;

		int parseHand = TextFormatter.ConvertStringToInt(allCharacters[1]);

		Combat_Manager.MeleeEvent_Swing (inAttacker, parseHand, parseSource, ignoreHeavySweep);
	}

	// The "warm" at the front is stripped here
	public static void ConvertStringTo_Warmup (Target_Object inAttacker, string inString)
	{
		// Example: "warm1" gives hand 1, and a bare "warm" becomes "0", which gives hand 0.
		inString = inString.Replace ("warm", "");
		if (inString.Length == 0)
			inString = "0";
		int parseHand = TextFormatter.ConvertStringToInt(inString);

		Combat_Manager.MeleeEvent_Warmup (inAttacker, parseHand);
	}
	#endregion
}
