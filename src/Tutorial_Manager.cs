/*
 * Runs one tutorial lesson, picked by MyLesson, inside its room. Update does nothing until the
 * main camera is in this room. On the first such frame it takes quest flags and optionally weapons
 * from the player, makes the player unbreakable, and sets up that lesson's actors. Later frames
 * move missionProgress forward as goals are met, turning off linked toggles and unlocking
 * linkedDoor when the lesson ends. Hit callbacks, a block event and AI modules do part of the
 * work, so the victim, toggle, node and animation indexes used below must exist in the scene
 * setup.
 */
using System.Collections.Generic;
using UnityEngine;

public class Tutorial_Manager : MonoBehaviour
    {
    public enum TutorialLessons_Gameplay
        {
        Use,
        Attack,
        PickUpDrop,
        Takedown,
        Throw,
        Block,
        Dodge,
        Sprint,
        PistolWhip,
        AimHeadshot,
        Grenades,
        DualSwap,
        Sheriff,
        }

    public Char_DataAssigner linkedTeacher;
    public List<Char_DataAssigner> linkedVictim;

    [Space(10)] public List<Path_Node> linkedNodes = new List<Path_Node>();
    public List<Toggleable_Main> linkedToggles = new List<Toggleable_Main>();
    [Space(10)] public List<AnimationClip> Animations = new List<AnimationClip>();
    [Space(10)] public bool WipePlayerWeapons = true;
    public bool PlayerInvincible = true;
    public List<GameObject> DisableOnComplete = new List<GameObject>();
    public Target_Object linkedEmpty;
    public Event_Area linkedArea;
    public Person_Repository linkedDoor;
    public GameObject GoodEffect;
    public TutorialLessons_Gameplay MyLesson;
    /// <summary>
    /// -1 means the lesson has not been set up yet; after setup each lesson uses it as its own step
    /// counter.
    /// </summary>
    int missionProgress = -1;
    Room_Main myRoom;
    /// <summary>
    /// Counts the player's successful blocks in the Block lesson; five finish it.
    /// </summary>
    int counter;
    float blocks;

    private void Start()
        {
        myRoom = GetComponentInParent<Room_Main>();
        switch (MyLesson)
            {

            case TutorialLessons_Gameplay.Attack:
                // Toggles 2, 1 and 0 are each set off and then on, so each passes through both
                // states before the lesson starts.
                linkedToggles[2].SetState(PriteVan.BoolOps.False);
                linkedToggles[2].SetState(PriteVan.BoolOps.True);
                linkedToggles[1].SetState(PriteVan.BoolOps.False);
                linkedToggles[1].SetState(PriteVan.BoolOps.True);
                linkedToggles[0].SetState(PriteVan.BoolOps.False);
                linkedToggles[0].SetState(PriteVan.BoolOps.True);
                break;
            }
        }

    void Update()
        {
        if (myRoom != Cam_Main.currentRoom)
            {
            return;
            }

        if (missionProgress == -1)
            {
            missionProgress = 0;
            // Quest flags are cleared from every held or stowed item, skipping empty slots, before
            // the optional weapon wipe.
            foreach (Item_Held Iheld in Controller_Base.PlayerOne.ReturnAllHeldAndStowedItems())
                {
                if (Iheld)
                    {
                    Iheld.QuestObject_Remove();
                    }
                }
            if (WipePlayerWeapons) { Controller_Base.PlayerOne.DespawnAllItems(); }
            Controller_Base.PlayerOne.MakeUnbreakable();
            switch (MyLesson)
                {
                default:
                    break;
                case TutorialLessons_Gameplay.Use:
                    // Use has no tracked goal, so the component switches itself off right after
                    // setup.
                    this.enabled = false;
                    break;

                case TutorialLessons_Gameplay.Attack:
                    // Every victim is stunned with 1 health. Victims 1 and 2 then take the
                    // heavy-attack hit check and 3 and 4 the charge-attack check, while victim 0
                    // keeps its own, so this lesson needs at least five victims.
                    for (int i = 0; i < linkedVictim.Count; i++)
                        {
                        linkedVictim[i].ReturnMyCreatedChar().SetStateLite(StateList.Stun);
                        linkedVictim[i].ReturnMyCreatedChar().myData.myHealth = 1;
                        }
                    linkedVictim[1].ReturnMyCreatedChar().myAction_HitValid = CharacterAction_HeavyAttack;
                    linkedVictim[2].ReturnMyCreatedChar().myAction_HitValid = CharacterAction_HeavyAttack;
                    linkedVictim[3].ReturnMyCreatedChar().myAction_HitValid = CharacterAction_ChargeAttack;
                    linkedVictim[4].ReturnMyCreatedChar().myAction_HitValid = CharacterAction_ChargeAttack;
                    break;

                case TutorialLessons_Gameplay.Takedown:
                    // The first three victims, with null entries skipped, are dizzied for 999999,
                    // stunned, and given a hit check that always returns false; victim 3 is only
                    // spawned once these die.
                    for (int i = 0; i < 3; i++)
                        {
                        if (linkedVictim[i])
                            {
                            Buffs_Manager.AddBuff(linkedVictim[i].ReturnMyCreatedChar(), Buffs_Manager.BuffEffects.Dizzied, 999999);
                            linkedVictim[i].ReturnMyCreatedChar().SetStateLite(StateList.Stun);
                            linkedVictim[i].ReturnMyCreatedChar().myAction_HitValid = CharacterAction_FAIL;
                            }
                        }
                    break;

                case TutorialLessons_Gameplay.Block:
                    // The player's block event drives the counter, while the teacher and victim 0
                    // are made unbreakable and set to attack each other. The teacher's AI also
                    // runs T_BlockAlways.
                    Controller_Base.PlayerOne.myAction_Block += CharacterAction_Block;

                    linkedTeacher.ReturnMyCreatedChar().MakeUnbreakable();
                    linkedVictim[0].ReturnMyCreatedChar().MakeUnbreakable();

                    AI_Manager.SetKillTarget(linkedTeacher.ReturnMyCreatedChar().myController, linkedVictim[0].ReturnMyCreatedChar());
                    AI_Manager.SetKillTarget(linkedVictim[0].ReturnMyCreatedChar().myController, linkedTeacher.ReturnMyCreatedChar());
                    Controller_NPC.AttemptAddModule(linkedTeacher.ReturnMyCreatedChar().myController, new AI_Modules.Modules(T_BlockAlways));
                    break;

                case TutorialLessons_Gameplay.AimHeadshot:
                    // The teacher is sent to node 0, locked in place there, and aimed at
                    // linkedEmpty by T_Headshot. This component then turns off because the module
                    // drives the rest of the lesson.
                    Orders_Manager.IssueOrder(
                            inChar: linkedTeacher.ReturnMyCreatedChar(),
                            removeExistingOrders: true,
                            inType: Orders_Manager.OrderTypes.Move,
                            inContext: Orders_Manager.OrderContext.None,
                            inUrgency: Orders_Manager.OrderUrgency.Combat,
                            inSource: Orders_Manager.OrderSource.Player,
                            inPoint: linkedNodes[0].Position,
                            inFacing: linkedNodes[0].ReturnForward(),
                            inObj: null,
                            inRoom: myRoom);
                    linkedTeacher.ReturnMyCreatedChar().pathLock = Pathfind_Main.PathLock.MoveLocked;

                    AI_Manager.SetKillTarget(linkedTeacher.ReturnMyCreatedChar().myController, linkedEmpty);
                    Controller_NPC.AttemptAddModule(linkedTeacher.ReturnMyCreatedChar().myController, new AI_Modules.Modules(T_Headshot));
                    this.enabled = false;
                    break;

                case TutorialLessons_Gameplay.PistolWhip:
                    linkedVictim[0].ReturnMyCreatedChar().myAction_HitValid = CharacterAction_PistolWhip;
                    break;

                case TutorialLessons_Gameplay.DualSwap:
                    Controller_Base.PlayerOne.GiveTrait(TraitList.NoDrop);
                    break;

                case TutorialLessons_Gameplay.Sheriff:
                    linkedVictim[0].ReturnMyCreatedChar().myData.myHealth = 0.1f;
                    break;

                case TutorialLessons_Gameplay.PickUpDrop:
                    break;
                case TutorialLessons_Gameplay.Throw:
                    break;

                case TutorialLessons_Gameplay.Dodge:
                    break;

                case TutorialLessons_Gameplay.Sprint:
                    break;

                case TutorialLessons_Gameplay.Grenades:
                    break;

                }
            }
        else
            {
            switch (MyLesson)
                {
                default:
                    break;

                case TutorialLessons_Gameplay.Attack:
                    // Stages go 0, then 1 when victim 0 dies, 2 when victims 1 and 2 die, and 3
                    // when victims 3 and 4 die. Each stage turns off its own toggle, and the break
                    // after each change allows at most one stage per frame.
                    if (missionProgress == 0 &&
                    linkedVictim[0].ReturnMyCreatedChar().AmDead())
                        {
                        linkedToggles[0].SetState(false);
                        missionProgress = 1;
                        break;
                        }

                    if (missionProgress == 1 &&
                    linkedVictim[1].ReturnMyCreatedChar().AmDead() &&
                    linkedVictim[2].ReturnMyCreatedChar().AmDead())
                        {
                        linkedToggles[1].SetState(false);
                        missionProgress = 2;
                        break;
                        }

                    if (missionProgress == 2 &&
                    linkedVictim[3].ReturnMyCreatedChar().AmDead() &&
                    linkedVictim[4].ReturnMyCreatedChar().AmDead())
                        {
                        // The last stage unlocks the door and ends the lesson.
                        linkedDoor.LockMe(PriteVan.BoolOps.False, false, false);
                        linkedToggles[2].SetState(false);
                        missionProgress = 3;
                        this.enabled = false;
                        break;
                        }
                    break;

                case TutorialLessons_Gameplay.Takedown:
                    if (missionProgress == 0 &&
                    linkedVictim[0].ReturnMyCreatedChar().AmDead() &&
                    linkedVictim[1].ReturnMyCreatedChar().AmDead() &&
                    linkedVictim[2].ReturnMyCreatedChar().AmDead())
                        {
                        // With the first three victims dead, victim 3 spawns distracted, at 0.1
                        // health, with a hit check that always returns false.
                        linkedVictim[3].SpawnCharacter("Tutorial");
                        Buffs_Manager.AddBuff(linkedVictim[3].ReturnMyCreatedChar(), Buffs_Manager.BuffEffects.Distracted, 999999);
                        linkedVictim[3].ReturnMyCreatedChar().myData.myHealth = 0.1f;
                        linkedVictim[3].ReturnMyCreatedChar().myAction_HitValid = CharacterAction_FAIL;
                        missionProgress = 1;
                        break;
                        }

                    if (missionProgress == 1)
                        {
                        // While victim 3 is in combat alert it is held in the emote from
                        // Animations[0], stunned and frozen, and the break skips the death check
                        // for that frame.
                        if (linkedVictim[3].ReturnMyCreatedChar().myController.myAlertStatus == AI_Wakeup.AlertStatus.Combat)
                            {
                            linkedVictim[3].ReturnMyCreatedChar().PlayAsEmote(Animations[0]);
                            linkedVictim[3].ReturnMyCreatedChar().SetStateLite(StateList.Stun);
                            linkedVictim[3].ReturnMyCreatedChar().SetFrozen(true);
                            linkedVictim[3].ReturnMyCreatedChar().noRagdollInCombat = true;
                            break;
                            }
                        if (linkedVictim[3].ReturnMyCreatedChar().AmDead())
                            {
                            linkedDoor.LockMe(PriteVan.BoolOps.False, false, false);
                            linkedToggles[0].SetState(false);
                            missionProgress = 2;
                            this.enabled = false;
                            }
                        break;
                        }

                    break;

                case TutorialLessons_Gameplay.Block:
                    // Unsubscribing from the block event stops further blocks from counting once
                    // the lesson is over; victim 0 is then removed by gibbing and the door
                    // unlocks.
                    if (counter >= 5)
                        {
                        Controller_Base.PlayerOne.myAction_Block -= CharacterAction_Block;
                        linkedVictim[0].ReturnMyCreatedChar().DespawnAllItems();
                        linkedVictim[0].ReturnMyCreatedChar().GibMe();
                        Audio_Manager.PlaySound("event:/Menu Sounds/SkillUnlockAlt", 1f);
                        linkedDoor.LockMe(PriteVan.BoolOps.False, false, false);
                        linkedToggles[1].SetState(false);
                        this.enabled = false;
                        }
                    break;

                case TutorialLessons_Gameplay.AimHeadshot:
                    break;

                case TutorialLessons_Gameplay.PistolWhip:
                    if (linkedVictim[0].ReturnMyCreatedChar().AmDead())
                        {
                        linkedDoor.LockMe(PriteVan.BoolOps.False, false, false);
                        linkedToggles[0].SetState(false);
                        this.enabled = false;
                        }
                    break;
                case TutorialLessons_Gameplay.DualSwap:
                    // The loop checks serial numbers "dual1" up to "dual(2 + missionProgress)"
                    // across both used weapons and both stow slots. At step 0 it checks dual1 and
                    // dual2 and needs both; at step 1 it needs three of dual1 to dual3.
                    int dualSwap = 0;
                    for (int i = 1; i <= 2 + missionProgress; i++)
                        {
                        if (
                        Controller_Base.PlayerOne.ReturnUsedWeapon(0).LinkedHeld.HasSerialNumber("dual" + i) ||
                        Controller_Base.PlayerOne.ReturnUsedWeapon(1).LinkedHeld.HasSerialNumber("dual" + i) ||
                        (Controller_Base.PlayerOne.AmStowItem(0) && Controller_Base.PlayerOne.ReturnStowed_Item(0).HasSerialNumber("dual" + i)) ||
                        (Controller_Base.PlayerOne.AmStowItem(1) && Controller_Base.PlayerOne.ReturnStowed_Item(1).HasSerialNumber("dual" + i)))
                            {
                            dualSwap++;
                            }
                        }
                    if (dualSwap >= missionProgress + 2)
                        {
                        missionProgress++;
                        // After the step increases, the toggle at the old step index turns off,
                        // and reaching 2 opens the door.
                        linkedToggles[missionProgress - 1].SetState(false);
                        if (missionProgress == 2)
                            {
                            this.enabled = false;
                            linkedDoor.LockMe(PriteVan.BoolOps.False, false, false);
                            }
                        }
                    break;
                case TutorialLessons_Gameplay.Sheriff:
                    // Step 0 waits for victim 0 to be emoting once the scaled timer from its birth
                    // frame reaches 30. It then plays the gulp animation, shows the line and stuns
                    // it.
                    if (missionProgress == 0)
                        {
                        if (linkedVictim[0].ReturnMyCreatedChar().myState == StateList.Emote &&
                            PriteVan.ScaledTimerFrameReached(linkedVictim[0].ReturnMyCreatedChar().myFrame_Born, 30))
                            {
                            linkedVictim[0].ReturnMyCreatedChar().PlayAsEmote(Animations[0]);
                            linkedVictim[0].ReturnMyCreatedChar().SpeakLine("<i>*GULP*</i>", 999);
                            linkedVictim[0].ReturnMyCreatedChar().SetStateLite(StateList.Stun);
                            missionProgress = 1;
                            }
                        }
                    else if (missionProgress == 1)
                        {
                        // Once the timer from victim 0's death frame reaches 60, the teacher
                        // spawns hunting the player with +10 ranged accuracy and +10 all damage,
                        // and the player loses unbreakable.
                        if (linkedVictim[0].ReturnMyCreatedChar().myState == StateList.Dead &&
                            PriteVan.ScaledTimerFrameReached(linkedVictim[0].ReturnMyCreatedChar().myFrame_Died, 60))
                            {
                            linkedTeacher.SpawnCharacter("Tutorial");
                            AI_Manager.SetKillTarget(linkedTeacher.ReturnMyCreatedChar().myController, Controller_Base.PlayerOne);

                            Bonus_Manager.GiveBonus(linkedTeacher.ReturnMyCreatedChar().myData, BonusType.RangedAccuracy, 10, false, this);
                            Bonus_Manager.GiveBonus(linkedTeacher.ReturnMyCreatedChar().myData, BonusType.AllDamage, 10, false, this);
                            Controller_Base.PlayerOne.EndUnbreakable();
                            missionProgress = 2;
                            }
                        }
                    else if (missionProgress == 2)
                        {
                        if (Controller_Base.PlayerOne.AmDead())
                            {
                            // When the player dies, the teacher emotes toward the body, is
                            // stunned, and flees through linkedDoor. The completion announcement
                            // gets EndTutorial as its callback.
                            linkedTeacher.ReturnMyCreatedChar().Emote_Combat(Controller_Base.PlayerOne.Position);
                            linkedTeacher.ReturnMyCreatedChar().SetStateLite(StateList.Stun);
                            linkedTeacher.ReturnMyCreatedChar().FleeToDoor(new List<Person_Repository> { linkedDoor });

                            UI_Announcement.NewAnnouncement(UI_Announcement.AnnouncementTypes.Standard, new List<string> { "TUTORIAL COMPLETE", "" }, null, 0, null, EndTutorial);

                            this.enabled = false;
                            }
                        }
                    break;
                }
            }
        }

    static void EndTutorial()
        {
        // Quits through the same static event the pause menu's quit button uses.
        UI_ButtonEvents.StaticEvent_Game_Pause_Quit();
        }

    /// <summary>
    /// Hit check for the takedown victims; it returns false for every hit.
    /// </summary>
    bool CharacterAction_FAIL(Target_Object inDude, HitData inHit)
        {
        return false;
        }

    /// <summary>
    /// Called for each player block: it raises counter, spawns GoodEffect 3 units above the player
    /// under the room's debris, and plays a chime.
    /// </summary>
    bool CharacterAction_Block(Target_Object inDude, HitData inHit)
        {
        counter++;
        Instantiate(GoodEffect, Controller_Base.PlayerOne.Position + Vector3.up * 3, GoodEffect.transform.rotation, myRoom.allDebris);
        Audio_Manager.PlaySound("event:/MechanicalFoley/Door Rings/ElevatorDing", 1f);
        return true;
        }

    /// <summary>
    /// Only a heavy hit whose source is not doing a PowerAttack counts. Hitting victim 1 kills
    /// victim 2, and hitting any other victim kills victim 1, so one valid hit clears the pair.
    /// </summary>
    bool CharacterAction_HeavyAttack(Target_Object inDude, HitData inHit)
        {
        if (inHit.amHeavy && inHit.mySource)
            {
            if (inHit.mySource.myMeleeAction != MeleeAction.PowerAttack)
                {
                linkedVictim[linkedVictim[1].ReturnMyCreatedChar() == inDude ? 2 : 1].ReturnMyCreatedChar().KillMe();
                return true;
                }
            }
        return false;
        }

    bool CharacterAction_ChargeAttack(Target_Object inDude, HitData inHit)
        {
        // Only a hit whose source is doing a PowerAttack counts.
        if (inHit.mySource && inHit.mySource.myMeleeAction == MeleeAction.PowerAttack)
            {
            // Same pairing for victims 3 and 4.
            linkedVictim[linkedVictim[3].ReturnMyCreatedChar() == inDude ? 4 : 3].ReturnMyCreatedChar().KillMe();
            return true;
            }
        return false;
        }

    private bool CharacterAction_PistolWhip(Target_Object inDude, HitData inHit)
        {
        // Every hit first refills the victim's tac bar to 100, so the failure branch can knock off
        // 1 without draining it.
        inDude.myType_Combatant.myData.myTacbarMax = 100;
        inDude.MyTacBar = 100;

        // Only a melee hit from a pistol counts; anything else is made harmless and the
        // victim hops up.
        if (inHit.myDamageSource != DamageSource.Melee || inHit.myWeaponStats == null || inHit.myWeaponStats.WeaponCategory != WeaponCategories.Pistol)
            {
            inHit.myRangeMod = 5;
            inHit.myDamage = 0.1f;
            inHit.noDamage = true;

            inDude.myType_Combatant.TacDodgeMovement(Vector3.up, 1);
            Combat_Manager.HitTacBar(inDude.myType_Combatant, false, 1);
            return false;
            }
        else
            {
            // A pistol melee hit gets base damage 30 and range mod -1, and the check returns true.
            inHit.myRangeMod = -1;
            inHit.myDamageBase = 30;
            return true;
            }
        }

    static void FindSetKillTarget(Controller_NPC C)
        {
        // Chooses a random occupant of the Enemy faction in the controller's room as its kill
        // target.
        AI_Manager.SetKillTarget(C, PriteVan.RandomElement(C.myOwner.myRoom.myOccupantsByFaction[Factions.Enemy]));
        }

    static void DespawnDude(Combatant_Base inDude)
        {
        // Items are despawned before the kill.
        inDude.DespawnAllItems();
        inDude.KillMe();
        }

    public void T_BlockAlways(Controller_NPC C)
        {
        // Within a box of size 6 around its target the teacher blocks, passing true when it is not
        // already blocking; farther away it drops the block. It always aims and faces the target.
        if (PriteVan.CheckInBox(C.myCombatant, C.myKillTarget, 6))
            {
            Combat_Manager.EngageBlock(C.myCombatant, !C.myOwner.AmBlocking());
            }
        else
            {
            Combat_Manager.EndBlock(C.myCombatant);
            }

        C.myOwner.aim_Intended = C.myKillTarget.Position;

        C.myOwner.myAnimator.SetFaceTarget();

        // At 300 - 40 = 260 on the scaled timer from the teacher's birth, the victim turns on the
        // player, toggle 0 turns off, and the teacher is removed.
        if (PriteVan.ScaledTimerFrameReached(C.myOwner.myFrame_Born, 300 - 40))
            {
            AI_Manager.SetKillTarget(C.myKillTarget.myController, Controller_Base.PlayerOne);
            linkedToggles[0].SetState(false);
            DespawnDude(C.myCombatant);
            }
        }

    void Action_Blocked()
        {
        blocks++;
        linkedToggles[1].SetState(true);
        }


    public void T_Headshot(Controller_NPC C)
        {
        // The teacher aims with headshot flags only when it is nearly still (move speed under
        // 0.4), has ammo, and is not reloading.
        if (C.myOwner.myAnimator.moveSpeed < 0.4f &&
        C.myCombatant.ReturnUsedRanged().HaveAmmo.Invoke() &&
        !C.myCombatant.AmReloading())
            {
            Combat_Manager.EngageAim(C.myOwner.myType_Character);
            C.canHeadshot = true;
            C.targetInSights = true;
            C.engageSeenTarget = true;
            }

        if (PriteVan.ScaledTimerFrameReached(C.myOwner.myFrame_Born, 120))
            {
            // From 120 on the birth timer it fires whenever recoil is at most 0.01 and the held
            // weapon's animator is snapping.
            if (C.myCombatant.MyRecoil <= 0.01f &&
    C.myCombatant.ReturnUsedWeapon(0).LinkedHeld.myAnimator.AmSnapping())
                {
                Combat_Manager.EngageAttack(C.myCombatant);
                }
            // At 600 the player's controller targets linkedEmpty, toggles flip, and the door
            // locks. The teacher's gun becomes a quest item and is dropped before the teacher is
            // removed.
            if (PriteVan.ScaledTimerFrameReached(C.myOwner.myFrame_Born, 600))
                {
                AI_Manager.SetKillTarget(Controller_Base.PlayerOne.myController, C.myKillTarget);
                linkedToggles[0].SetState(false);
                linkedToggles[1].SetState(true);
                linkedDoor.LockMe(PriteVan.BoolOps.True, false, false);
                C.myCombatant.ReturnUsedWeapon(0).LinkedHeld.QuestObject_Assign();
                C.myCombatant.DropAllHeld();
                DespawnDude(C.myCombatant);
                }
            }
        }
    }
