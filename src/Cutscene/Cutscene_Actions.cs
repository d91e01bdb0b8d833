/*
 * Carries out the one-shot actions a cutscene step names on its actors, and rebuilds the player
 * squad in the middle of a cutscene. PerformAction runs two switches: the first handles the
 * actions that need no actors and returns early on an empty actor list for every other action, and
 * the second loops over the actors and applies the effect to each character.
 * WipePlayerSquadAndStartOver records where the current roster stands, despawns members who are
 * not in the new card list, assigns the new squad, then places and re-controls each new member at
 * the old spots in card order and returns the rebuilt actor list.
 */
using Cutscene;
using System;
using System.Collections.Generic;
using UnityEngine;
namespace Cutscene {
    public class Cutscene_Actions {
        /// <summary>
        /// Shared loop variable for every case; after a call it still holds the last actor handled.
        /// </summary>
        static Combatant_Base dude;

        public static void PerformAction(Step.StepActionTypes inAction, List<Combatant_Base> inActors, Cutscene_Instance inCutscene) {
            switch (inAction) {
                case Step.StepActionTypes.None://nothing
                    break;
                case Step.StepActionTypes.CamShake:
                    Cam_Main.CamShake(100);
                    break;
                // None and CamShake also reach the second switch, but no case matches them there.
                default:
                    if (inActors.Count == 0)
                        return;// nothin' else to do
                    break;
            }
            switch (inAction) {
                case Step.StepActionTypes.RagdollActor:
                    for (int i = 0; i < inActors.Count; i++) {
                        dude = inActors[i];
                        dude.ApplyRagdoll();
                    }
                    break;
                case Step.StepActionTypes.DieActor:
                    for (int i = 0; i < inActors.Count; i++) {
                        dude = inActors[i];
                        dude.GiveDeathFlag(DeathFlags.GodKilled);
                        dude.KillMe();

                        dude.ApplyRagdoll();
                    }
                    break;
                case Step.StepActionTypes.RemoveActor:
                    for (int i = 0; i < inActors.Count; i++) {
                        dude = inActors[i];
                        dude.RemoveFromGame();
                    }
                    break;
                case Step.StepActionTypes.ResetAiModules:
                    for (int i = 0; i < inActors.Count; i++) {
                        dude = inActors[i];
                        if (dude.myController.AmType_NPC())
                            dude.myController.myType_NPC.SetDefaultModules();
                    }
                    break;
                case Step.StepActionTypes.TeleportToMark:
                    for (int i = 0; i < inActors.Count; i++) {
                        dude = inActors[i];
                        if (dude) {
                            // Actors without combat orders are left where they are; the first one
                            // gives the mark.
                            if (dude.myOrders[Orders_Manager.OrderUrgency.Combat].Count > 0) {
                                if (i > 0) {//keeping the first in place is a soft check for main characters
                                    // Every actor after the first is first moved 1000 units up
                                    // with its collider off, which clears its old spot before the
                                    // spawn location is looked up.
                                    dude.myCollider.enabled = false;
                                    dude.myTransform.position += Vector3.up * 1000;
                                }

                                // The target is the waypoint of the actor's first combat order,
                                // and the facing comes from the same order.
                                Vector3 dePos = Spawn_Manager.ReturnSpawnLocation(dude.myOrders[Orders_Manager.OrderUrgency.Combat][0].orderWaypoint.myPoint, 0, 15, 0, i > 0, false); 

                                dude.TeleportTo(dePos, dude.myOrders[Orders_Manager.OrderUrgency.Combat][0].myFacing, inCutscene.myRoom);
                                // This restores the collider switched off above; the first actor's
                                // collider was never disabled.
                                dude.myCollider.enabled = true;
                            }
                        }
                    }
                    break;
                case Step.StepActionTypes.SprintToMark:
                    for (int i = 0; i < inActors.Count; i++) {
                        dude = inActors[i];
                        dude.ApplySprint();
                        dude.ForceOrQueueSprint(false);
                        // An actor with a waypoint also gets an immediate push toward its first
                        // waypoint at full speed: a waypoint 3 units east with a max speed of 6
                        // gives a velocity of (6, 0, 0).
                        if (dude.myWaypoints.Count > 0) {
                            dude.ApplySuddenVelocityToCharacter(((dude.myWaypoints[0].myPoint - dude.myTransform.position).normalized * dude.ReturnMaxSpeed_WithBonuses()));
                        }
                    }
                    break;
                case Step.StepActionTypes.WalkToMark:
                    for (int i = 0; i < inActors.Count; i++) {
                        dude = inActors[i];
                        dude.CancelSprint(true);
                        Pathfind_Main.WalkMode(dude);
                        // Only the first combat order is switched to always walk.
                        if (dude.myOrders_Combat.Count > 0) {
                            dude.myOrders_Combat[0].myWalkOrder = Orders_Manager.UnitOrder.WalkOrder.ALWAYS;
                        }
                    }
                    break;
                case Step.StepActionTypes.NoSprint:
                    for (int i = 0; i < inActors.Count; i++) {
                        dude = inActors[i];
                        dude.CancelSprint(true);
                    }
                    break;
                case Step.StepActionTypes.DestroyWeapons:
                    for (int i = 0; i < inActors.Count; i++) {
                        dude = inActors[i];
                        dude.DespawnAllItems();
                    }
                    break;
                case Step.StepActionTypes.RezActor:
                    for (int i = 0; i < inActors.Count; i++) {//rez / reasses all characters present
                        dude = inActors[i];
                        dude.RegenerateMe(999);
                    }
                    break;
                case Step.StepActionTypes.EndEmotes:
                    for (int i = 0; i < inActors.Count; i++) {
                        dude = inActors[i];
                        dude.AttemptEndEmote();
                    }
                    break;
                case Step.StepActionTypes.FacePlayer:
                    // Without a PlayerOne nothing turns; otherwise each facing goal is the vector
                    // from that actor to the player.
                    if (Controller_Base.PlayerOne) {
                        for (int i = 0; i < inActors.Count; i++) {
                            inActors[i].myAnimator.SetFacingGoal(Controller_Base.PlayerOne.Position - inActors[i].Position);
                        }
                    }
                    break;


            }
        }

        public static List<Target_Object> WipePlayerSquadAndStartOver(List<Target_Object> inCurrentActors, List<StatCard_Character> inPlayerSquadCards, Room_Main inRoom) {

            // Works on a copy, so the caller's list is not changed; null entries stay null and
            // every other card is replaced by its OrOverride result.
            List<StatCard_Character> NewPlayerSquadCards = new List<StatCard_Character>(inPlayerSquadCards);
            for (int i = 0; i < NewPlayerSquadCards.Count; i++) {
                if (NewPlayerSquadCards[i] != null)
                    NewPlayerSquadCards[i] = NewPlayerSquadCards[i].OrOverride();
            }

            List<Vector3> prevPositions = new List<Vector3>();
            List<Quaternion> prevRots = new List<Quaternion>();

            // Old positions and rotations are stored by roster index before any despawn, so new
            // member i later takes old member i's spot.
            foreach (Char_Data ch in Game_Manager.currentCareer.mySquad.myRoster) {
                prevPositions.Add(ch.ReturnMyCombatant().myTransform.position);
                prevRots.Add(ch.ReturnMyCombatant().myTransform.rotation);
                // Members whose card is still in the new list keep their combatant, but every
                // member's controller is retired.
                if (!NewPlayerSquadCards.Contains(ch.myCard)) {
                    ch.ReturnMyCombatant().DespawnAllItems();
                    ch.ReturnMyCombatant().DeSpawn();
                }
                ch.ReturnMyCombatant().RetireController();
            }

            Game_Manager.currentCareer.SetStorySquadFromCards(NewPlayerSquadCards);

            //regather the actors now that the squad has been assigned

            List<Char_Data> squadData = new List<Char_Data>(Game_Manager.currentCareer.mySquad.myRoster);
            // Orders the new roster by card position; a card missing from the list has IndexOf -1
            // and sorts first. With cards [B, A], a roster of A, B becomes B, A.
            squadData.Sort((a, b) => {
                return NewPlayerSquadCards.IndexOf(a.myCard).CompareTo(NewPlayerSquadCards.IndexOf(b.myCard));
            });

            List<Target_Object> allInCutscene_New = new List<Target_Object>();
            for (int i = 0; i < squadData.Count; i++) {
                allInCutscene_New.Add(squadData[i].ReturnMyCombatant());
            }




            for (int i = 0; i < allInCutscene_New.Count; i++) {
                // When the new squad is larger, the extra members use a spawn location near the
                // first old position and take the first old rotation. With 2 old and 3 new
                // members, the third uses ReturnSpawnLocation(prevPositions[0]).
                Vector3 prev0 = i < prevPositions.Count ? prevPositions[i] : Spawn_Manager.ReturnSpawnLocation(prevPositions[0]);
                Quaternion prevR0 = i < prevRots.Count ? prevRots[i] : prevRots[0];
                // A kept combatant is moved, and its waypoints cleared, only if it is not already
                // at the spot, then gets its reserved controller. A missing one is created at that
                // spot with a DEFAULT controller.
                if (allInCutscene_New[i]) {
                    if (allInCutscene_New[i].myTransform.position != prev0) {
                        allInCutscene_New[i].myTransform.position = prev0;
                        allInCutscene_New[i].myTransform.rotation = prevR0;
                        Pathfind_Main.ClearWaypoints(allInCutscene_New[i]);
                        Debug.Log(allInCutscene_New[i].name + " : " + allInCutscene_New[i].myWaypoints.Count + " / " + allInCutscene_New[i].myType_Combatant.myPathfindPurpose);
                    }
                    allInCutscene_New[i].myType_Combatant.AssignController(squadData[i].ClaimAndFormatReservedController(), true);
                }
                else {
                    allInCutscene_New[i] = Combatant_Base.CreateCombatant(squadData[i], inRoom, Controller_Base.ControllerType.DEFAULT, prev0, prevR0, false);
                }
                // The facing goal is set to the current forward so the character holds the
                // rotation it was just given.
                allInCutscene_New[i].myAnimator.SetFacingGoal(allInCutscene_New[i].myTransform.forward);

            }

            // Runs only after every squad member has a combatant, and gets the list in the same
            // sorted order.
            Game_Manager.currentCareer.PostInitCareerSquad(squadData);


            return allInCutscene_New;
        }
    }
}
