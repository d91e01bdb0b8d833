/*
 * Places a character into a room from a scene marker: Awake finds the room, settles which career
 * and squad a player spawn should use, and strips the marker's renderers, then Start or Update
 * calls SpawnCharacter once spawning is allowed. Spawncharacter reuses the career's squad leader
 * or builds a new character from the stat card, puts it in a squad, applies the inspector loadout,
 * creates the combatant at the floor-snapped marker position and hands it to an entrance or the
 * room. For player spawns the rest of the squad is spawned around the leader, and both spawn paths
 * finish in EndCreation, which switches the marker off. Static helpers give held, thrown and
 * armour items to an existing combatant, and SpawnChatter_Action plays a spawn line after an
 * optional delay.
 */
using UnityEngine;
using static PriteVan;
using System.Collections.Generic;
using Cutscene;

/// <summary>
/// One serialized patrol route; Spawncharacter turns a randomly picked path into orders for the
/// spawned character.
/// </summary>
[System.Serializable]
public class PatrolPath
{
    [HideInInspector]
    public string name = "Patrol Path";

    public List<Room_Point> AllPathPoints = new List<Room_Point>();

    [Tooltip("If TRUE, the exact path used to get from the first to the last Point will be duplicated and reversed, allowing the Squad to return the way they came.")]
    public bool GenerateReturnPath = true;
    public bool LoopPath = true;
}
[System.Serializable]
public class PatrolParameters
{
    /// <summary>
    /// AddRange copies the path references into the new object's own list, so later changes to the
    /// caller's list do not alter these parameters.
    /// </summary>
    public static PatrolParameters CreateParamsWithPath(List<PatrolPath> inPatrolPaths, bool inFollowLeader, bool inNeverWander)
	{
        PatrolParameters newParams = new PatrolParameters();
        newParams.myPatrolPaths.AddRange(inPatrolPaths);
        newParams.FollowLeader = inFollowLeader;
        newParams.NeverWander = inNeverWander;

        return newParams;
	}
    public bool FollowLeader = true;
    public bool NeverWander = false;

    public List<PatrolPath> myPatrolPaths = new List<PatrolPath>();
}

/// <summary>
/// Inspector-configured spawner for a single character, optionally a player leader who then brings
/// the career squad along.
/// </summary>
public class Char_DataAssigner : DataAssigner
{
    /// <summary>
    /// How a player spawn is set up: ByCard builds from myType and applies the inspector loadout,
    /// BySave takes the career's squad leader, and ByStage lets a stage whose game mode resets
    /// squads build a fresh story squad.
    /// </summary>
    public enum PlayerLoadType
    {
        ByCard, ByStage, BySave, NONE
	}

    [Space(10)]
    [Header("\t\tCHARACTER ASSIGNMENT")]
    [Header("    DETAILS")]
    public string AssignSerialNumber;
    public StatCard_Character myType;
    public Controller_Base.ControllerType myControlType = Controller_Base.ControllerType.NPC;
    public string DisplayedName;
    public StatCard_Thrown itemThrown;
    public bool WipeDefaultHeld = false;
    public StatCard_Collectible myKeycard;

    [Space(10)]
    [Header("    ITEM ASSIGNMENT")]
    public StatCard_Weapon[] itemsHeld = new StatCard_Weapon[2];
    public StatCard_Weapon[] itemsBack = new StatCard_Weapon[2];
    public StatCard_Armor[] itemsWorn = new StatCard_Armor[0];
    public UniformWearable[] Uniform = new UniformWearable[0];

    /// <summary>
    /// These five lists are applied by ApplyTraits to newly built characters, and to career
    /// characters only when ApplyTraitsToExistingCharacters is set.
    /// </summary>
    public List<TraitList> AddTraits = new List<TraitList>();
    public List<BehaviorList> AddBehaviors = new List<BehaviorList>();
    public List<TraitList> RemoveTraits = new List<TraitList>();
    public List<BehaviorList> RemoveBehaviors = new List<BehaviorList>();
    public List<SkillsList> RemoveSkills = new List<SkillsList>();
    [Space(10)]
    [Header("    TRAITS & BEHAVIORS")]
    public bool ApplyTraitsToExistingCharacters;

    public List<string> AddModules = new List<string>();

    [Space(10)]
    [Header("    COMBAT")]

    public Char_DataAssigner[] addToSquad = new Char_DataAssigner[0];
    protected Squad_Main forceJoinSquad = null;
    public bool PermanentSquadmate = false;

    /// <summary>
    /// Stays null until a spawn succeeds; Update keeps retrying while it is null.
    /// </summary>
    protected Combatant_Base myCreatedChar = null;
    public Combatant_Base ReturnMyCreatedChar()
	{
        return myCreatedChar;
	}

    [HideInInspector]
    public bool haveSpawnedDude = false;


    public bool amInvincible = false;
    public bool amEssential = false;

    public bool FixedInPlace = false;
    public bool canPlayerSquad = false;

	public PlayerLoadType myPlayerLoad;

	[Space(10)]
	[Header("    SPAWN LOCATION")]
	public Person_Repository SpawnToEntranceOrVehicle;
    /// <summary>
    /// Set when this spawner created or replaced the career's squad, so the ByCard loadout is still
    /// applied and the load type is not switched to BySave.
    /// </summary>
    bool justCreatedCareer = false;

	private void Awake()
	{
        Init_StaticObject();

        // FindRoom is expected to fill myRoom; a spawner outside any room removes itself before
        // anything else runs.
        FindRoom();
        if (myRoom == null)
        {
            Debug.LogWarning("<color=red>SPAWNER ERROR! </color> Unit " + myType.name + " not assigned to a room!");
            enabled = false;
            Destroy(gameObject);
            return;
        }

        // A player marker with no stat card falls back to ByStage so the player still spawns; any
        // other marker without a card is destroyed.
        if (myType == null && myPlayerLoad == PlayerLoadType.ByCard)
        {
            if(myControlType == Controller_Base.ControllerType.Player)
            {
                Debug.LogWarning("Missing Stat Card on Player Start Position in room " + GetComponentInParent<Room_Main>() + ". Swapping LoadType to ByStage!");
                myPlayerLoad = PlayerLoadType.ByStage;
			}
            else
			{
                Debug.Log("Missing Stat Card on Start Position in room " + GetComponentInParent<Room_Main>());
                Destroy(gameObject);
                return;
            }
        }
        if(myControlType == Controller_Base.ControllerType.Player)
		{
            // BySave first tries the last played career for the current game mode; if none loads
            // the spawn falls back to ByStage, and a loaded career with no squad gets the story
            // squad rebuilt and saved.
            if (myPlayerLoad == PlayerLoadType.BySave)
            {
                if(Game_Manager.currentCareer == null)
                {
                    Game_Manager.SelectCareer(Saves_Manager.Load_Career(Game_Manager.currentGameMode, Saves_Manager.Load_PlayerLog(Game_Manager.currentGameMode).lastPlayedCareer, true));
                }
                if(Game_Manager.currentCareer == null)
				{
                    myPlayerLoad = PlayerLoadType.ByStage;
				}
                else if (Game_Manager.currentCareer.mySquad == null
                    || Game_Manager.currentCareer.mySquad.myRoster.Count == 0)
                {
                    Career_Data.SetStoryModeSquadForNewStage();
                    Game_Manager.SaveCareer();
                }
            }
            // With still no career, a temporary one is made: a squad-resetting game mode gets a
            // new story squad with loadouts, otherwise the career is seeded with one character
            // from the Arena card in Arena mode or from myType.
            if (Game_Manager.currentCareer == null)
            {
                Debug.Log("<color=red>No Career,</color><color=#FF9999> starting new temporary one, with starter cash.</color>\n");
                if(myPlayerLoad == PlayerLoadType.ByStage && Stage_Manager.currentStage && Game_Manager.IsGameModeFeature(Game_Manager.ModeFeatures.SquadResetOnNewStage, Stage_Manager.currentStage.ReturnGameMode()))
				{
                    Game_Manager.NewCareer();
                    Career_Data.SetStoryModeSquadForNewStage(true);
                    Game_Manager.currentCareer.ApplyLoadoutsToSquad(true);
				}
                else
                {
                    Game_Manager.NewCareer(Char_Data.CreateCharacter(Stage_Manager.currentStage && Stage_Manager.currentStage.ReturnGameMode() == GameModes.Arena 
                        ? StatCard_Base.ReturnCardByName<StatCard_Character>("Arena")
                        : myType));
				}

                justCreatedCareer = true;

                // The cheat setup is wrapped so that a failure there is only logged and does not
                // stop the spawner's Awake.
                try
                {
                    Career_Data.CheatCareerForTesting(Game_Manager.currentCareer);
                }
                catch (System.Exception e)
                {
                    Debug.LogError("Cheat Failed: " + e);
                }
            }
        }

        // The marker's visible parts are removed at runtime while the GameObject and its settings
        // stay.
        foreach(Renderer myRenderer in GetComponentsInChildren<Renderer>())
		{
            Destroy(myRenderer);
		}

    }
    /// <summary>
    /// A player spawner is allowed in any room; other characters need the camera's current room or
    /// ForceSpawnOutsideFocusRoom, and in every case the component must be enabled.
    /// </summary>
    protected override bool CanSpawnOnSceneStart()
    {
        return ( myControlType == Controller_Base.ControllerType.Player ||
                 ( Cam_Main.gameCam && myRoom == Cam_Main.currentRoom) 
                || ForceSpawnOutsideFocusRoom )
            && enabled;
	}
    private void Start()
    {
        StartMe("Start()");
    }
    public override void StartMe(string inDebug)
    {
        // When spawning is not allowed the object is deactivated, so neither Update nor a later
        // spawn runs until StartMe is called again.
        if(!CanSpawnOnSceneStart())
		{
            gameObject.SetActive(false);
            return;
		}
        if (SpawnEnabled)
        {
            gameObject.SetActive(true);
            SpawnCharacter(inDebug);
        }
    }
    /// <summary>
    /// Retries every frame while spawning is enabled and no character exists, for example after a
    /// failed spawn or when SpawnEnabled is switched on later; EndCreation disables the component,
    /// which stops this.
    /// </summary>
    private void Update()
    {
        if (SpawnEnabled && myCreatedChar == null)
            SpawnCharacter("Update");
    }
    /// <summary>
    /// Any exception during spawning is logged and a half-built combatant is destroyed, leaving
    /// myCreatedChar unset so Update tries again.
    /// </summary>
    public override void SpawnCharacter(string inDebug)
    {
        try
        {
            Spawncharacter();
        }
        catch (System.Exception e)
        {
            Debug.LogError("<color=red>ERROR: Failed to Spawn Unit: </color>" + (myCreatedChar ? myCreatedChar.name : myType.name) + "\n" + e);
            if(myCreatedChar)
			{
                Destroy(myCreatedChar.gameObject);
			}
		}
    }
    private void Spawncharacter()
    {

        myType = myType.OrOverride();
        Char_Data myChar = null;
        // A DEFAULT control type is replaced by the stat card's default before any player check.
        myControlType = myControlType == Controller_Base.ControllerType.DEFAULT ? myType.DefaultControl : myControlType;
        if (myControlType == Controller_Base.ControllerType.Player && Game_Manager.currentCareer != null)
        {
            // A stage using a local squad resets the career squad to a single character built from
            // myType and marks the spawn as a fresh ByCard one, so the inspector loadout is
            // applied below.
            if (Stage_Manager.currentManager.UseLocalSquad)
            {
                Game_Manager.currentCareer.InitPlayerSquad(false);
                var squadList = new List<Char_Data>();
                squadList.Add(Char_Data.CreateCharacter(myType));
                Career_Data.ApplySquad(squadList);

                myPlayerLoad = PlayerLoadType.ByCard;
                justCreatedCareer = true;
            }
            else if (Game_Manager.currentCareer.mySquad == null
                || Game_Manager.currentCareer.mySquad.myRoster.Count == 0)
            {
                Debug.LogWarning("<color=red>WARNING!</color> " + (Game_Manager.currentCareer.mySquad == null
                    ? "<color=orange>NO PLAYER SQUAD!"
                    : "<color=white>PLAYER SQUAD EMPTY!") + "</color> Career will create a new player squad (this may be because we completed a Story Mission that clears squad)");

                // When no story squad is set up the career gets a new player squad instead, and a
                // transition door returned by Spawn_Manager replaces the configured entrance.
                if (Career_Data.SetStoryModeSquadForNewStage(true))
                {
                    Game_Manager.SaveCareer();
                }
                else
                {
                    Game_Manager.currentCareer.InitPlayerSquad(true);
                }
                SpawnToEntranceOrVehicle = Spawn_Manager.ReturnTransitionDoor(true) ?? SpawnToEntranceOrVehicle;
            }
            if (Game_Manager.currentCareer.mySquad.myRoster.Count > 0)
            {
                // If the squad leader already has a combatant there is nothing to spawn, so the
                // marker is simply closed.
                if (Game_Manager.currentCareer.mySquad.squadLeader != null
                    && Game_Manager.currentCareer.mySquad.squadLeader.ReturnMyCombatant() != null)
                {
                    EndCreation();
                    return;
                }
                // The saved leader is reused instead of building a character; unless this spawner
                // just created the career, switching to BySave keeps the inspector loadout from
                // overwriting saved gear.
                myChar = Game_Manager.currentCareer.mySquad.squadLeader;
                if (!justCreatedCareer)
                    myPlayerLoad = PlayerLoadType.BySave;
            }
        }
        if (myChar == null)
        {
            myChar = Char_Data.CreateCharacter(myType);

            ApplyTraits(myChar);

            if(WipeDefaultHeld == false)
			{
                // Passes 0 when the character starts out of the Unaware state or has NeverStow,
                // otherwise 1.
                Wave_Generator.AssignAllDefaultWeapons(myChar, 
                    (alertStatus != AI_Wakeup.AlertStatus.Unaware || Stats_Manager.HaveBehavior(myChar, BehaviorList.NeverStow)) ? 0 : 1);
            }

        }
		else if (ApplyTraitsToExistingCharacters)
		{
            ApplyTraits(myChar);
		}

        // A forced squad from another spawner's addToSquad wins; otherwise the room's squad for
        // the configured faction is used, or for the card's default faction when the faction is
        // Any.
        if (myChar.mySquad == null)
        {
            if (forceJoinSquad != null)
            {
                forceJoinSquad.AddMember(myChar);
            }
            else
            {
                if (myFaction == Factions.Any)
                    myRoom.ReturnSquadInRoomByTeam(myType.DefaultFaction, canPlayerSquad).AddMember(myChar);
                else
                    myRoom.ReturnSquadInRoomByTeam(myFaction, canPlayerSquad).AddMember(myChar);
            }
        }

        // Or-assignment keeps a lock the character already had even when PermanentSquadmate is
        // false.
        myChar.lockedIntoSquad |= PermanentSquadmate;

        // The loadout applies to every non-player, but to a player only on a freshly created
        // ByCard career, so a saved or reused player keeps their own equipment.
        if ( myControlType != Controller_Base.ControllerType.Player || (justCreatedCareer && myPlayerLoad == PlayerLoadType.ByCard)) 
		{
            for (int i = 0; i < itemsHeld.Length; i++)
            {
                if (itemsHeld[i] != null)
                {
                    myChar.HoldItem(0, i, Catalog_Weapons.GenerateHeld(itemsHeld[i]));
                    // Explicitly held weapons get NeverStow unless the character is locked into
                    // the squad.
                    if(!myChar.lockedIntoSquad)
						myChar.myBehaviors.Add(BehaviorList.NeverStow);
                }
            }
            for (int i = 0; i < itemsBack.Length; i++)
            {
                if (itemsBack[i] != null)
                {
                    myChar.HoldItem(1, i, Catalog_Weapons.GenerateHeld(itemsBack[i]));
                }
            }
            if (itemThrown != null)
            {
                myChar.HoldThrowable(Catalog_Weapons.GenerateWeapon_Thrown(itemThrown));
            }
            for (int i = 0; i < itemsWorn.Length; i++)
            {
                if (itemsWorn[i] != null)
                {
                    myChar.EquipArmor(Catalog_Armor.GenerateArmor(itemsWorn[i]));
                }
            }
            for(int i = 0; i < Uniform.Length; i++)
			{
                if(Uniform[i] != null)
				{
                    myChar.EquipArmor(Uniform[i].GenerateUniform());
				}
			}

            for (int i = 0; i < addToSquad.Length; i++)
            {
                if (addToSquad[i])
                {
                    if(addToSquad[i].myCreatedChar != null)
                    {
                        myChar.mySquad.AddMember(addToSquad[i].myCreatedChar.myData);
					}
					else
					{
                        addToSquad[i].forceJoinSquad = myChar.mySquad;
                    }
                }
            }
        }



        // Snapping runs before CreateCombatant so the combatant is created at the floor position.
        SnapToFloor();

        myCreatedChar = Combatant_Base.CreateCombatant(myChar, myRoom, myControlType, transform.position, transform.rotation);
		// A serial number the combatant already has is kept; the inspector value only fills an
		// empty one.
		if (!myCreatedChar.HasSerialNumber())
		{
			myCreatedChar.SetSerialNumber(AssignSerialNumber);
		}
        myCreatedChar.myPersonalInterface.SetDisplayName(DisplayedName);
        myCreatedChar.actNormalWhileOffCamera = true;

        // An entrance or vehicle that is inactive is dropped, and the character is then placed
        // into the room instead on this spawn.
        if (SpawnToEntranceOrVehicle)
        {
            if(SpawnToEntranceOrVehicle.isActiveAndEnabled)
                SpawnToEntranceOrVehicle.GiveCharacterToMe(myCreatedChar);
			else
			{
				SpawnToEntranceOrVehicle = null;
				myRoom.GiveToRoom(myCreatedChar);
			}

        }
        else myRoom.GiveToRoom(myCreatedChar);

        if (myControlType == Controller_Base.ControllerType.Player)
        {
            // Squadmates spawn 0.2 units above the leader's marker; with a spawn entrance they use
            // that entrance when it takes several occupants, otherwise the entrance the leader
            // ended up in.
            GeneratePlayerSquad(myCreatedChar, transform.position + Vector3.up * 0.2f, true, Controller_Base.ControllerType.Bot, SpawnToEntranceOrVehicle ? (SpawnToEntranceOrVehicle.AcceptMultipleOccupants() ? SpawnToEntranceOrVehicle : myCreatedChar.currentEntrance) : null);
            // Post-initialisation runs only when the spawned squad is the career's own squad.
            if(Game_Manager.currentCareer != null && myCreatedChar.myData.mySquad == Game_Manager.currentCareer.mySquad)
			{
                Game_Manager.currentCareer.PostInitCareerSquad();
			}
			if (SpawnToEntranceOrVehicle)
			{
                Cam_Main.gameCam.SnapCameraAreasOnEnterRoom();
			}

        }


        myCreatedChar.wanderingDisabled = myPatrolParameters.NeverWander || FixedInPlace;

        // Match is turned into Unaware before it is applied, and only a Combat status makes the
        // character start looking for a target.
        if(alertStatus == AI_Wakeup.AlertStatus.Match) 
            alertStatus = AI_Wakeup.AlertStatus.Unaware; 
        Controller_Base.SetAlertStatus(myCreatedChar.myController, alertStatus);
            if (alertStatus == AI_Wakeup.AlertStatus.Combat)
            {
                Controller_Base.SeekTarget(myCreatedChar.myController);
            }

        if (myKeycard != null)
        {
            myCreatedChar.HoldCollectible(Item_Collectible.GenerateCollectible(myKeycard, myCreatedChar.myTransform.position, Quaternion.identity, myCreatedChar.myRoom));
        }
        if (amInvincible)
        {
            myCreatedChar.MakeInvincible();
        }
        myCreatedChar.amEssential |= amEssential;

        if (FixedInPlace)
        {
            myCreatedChar.SetFrozen(true);
            myCreatedChar.noRagdollInCombat = true;
        }

        CheckForEventLink(myCreatedChar);

        if (spawnChatter != null)
        {
            if (spawnChatter.myAnim != null || spawnChatter.myChatter.Length > 0)
            {
                spawnChatter.FormatChatter(ChatterTypes.NONE);
                SpawnChatter_Action.LinkCharToSpawnChatter(myCreatedChar, spawnChatter);
            }
        }
        if (AddModules.Count > 0)
            Controller_NPC.AssignModulesToController(myCreatedChar.myController, AddModules, PriteVan.BoolOps.True);

        if (myPatrolParameters.myPatrolPaths.Count > 0)
        {
            // One path is picked at random per character; for example an Unaware guard gets
            // Idle-urgency orders while any other alert status gives Combat urgency.
            var interpretPriority = alertStatus == AI_Wakeup.AlertStatus.Unaware ? Orders_Manager.OrderUrgency.Idle : Orders_Manager.OrderUrgency.Combat;
            myCreatedChar.ClearAndGiveOrders(Orders_Manager.InterpretOrdersFromPatrolPath(myCreatedChar, myPatrolParameters.myPatrolPaths.RandomElement(), interpretPriority, true), interpretPriority);
            Orders_Manager.CementOrders(myCreatedChar, interpretPriority);
        }
        EndCreation();
    }
    protected override void EndCreation()
    {
        base.EndCreation();
    }
    /// <summary>
    /// Looks up to 2 units below the marker and places it exactly on the hit point, with no height
    /// offset.
    /// </summary>
    public virtual void SnapToFloor()
	{
        Vector3 adjust;
        Char_DataAssigner.SnapToFloor(transform, 0, 2, out adjust);
	}
    /// <summary>
    /// Shared static hit buffer for every raycast made by the static SnapToFloor.
    /// </summary>
    static RaycastHit actualFloorPosition;
    public static bool SnapToFloor(Transform inObj, float heightAdjust, float checkDownDistance, out Vector3 outFloor)
    {
        // The ray starts 0.5 above the object and is 0.5 longer than checkDownDistance, so with 2
        // it runs 2.5 units and reaches 2 below the pivot; only Terrain and TerrainObstacle layers
        // count. On a miss the object is not moved and outFloor is its current position.
        if (Physics.Raycast(inObj.position + Vector3.up * 0.5f, Vector3.down, out actualFloorPosition, checkDownDistance + 0.5f, (1 << LayerMask.NameToLayer("Terrain")) | (1 << LayerMask.NameToLayer("TerrainObstacle"))))
        {
            outFloor = actualFloorPosition.point;
            inObj.position = outFloor + Vector3.up * heightAdjust;
            return true;
        }
        outFloor = inObj.transform.position;
        return false;
    }
    /// <summary>
    /// Additions run first, then the skills, traits and behaviours in the removal lists are
    /// removed.
    /// </summary>
    private void ApplyTraits(Char_Data inData)
	{
        foreach(TraitList inTrait in AddTraits)
		{
            inData.myTraits.Add(inTrait);
            Debug.LogError("<color=white> ADDING TRAIT TO " + myType.name + "</color>");
        }
        foreach(BehaviorList inBehavior in AddBehaviors)
		{
            inData.myBehaviors.Add(inBehavior);
        }
        foreach(SkillsList inSkill in RemoveSkills)
		{
            inData.mySkills.Remove(inSkill);

        }
        foreach(TraitList inTrait in RemoveTraits)
		{
            inData.myTraits.Remove(inTrait);
        }
        foreach (BehaviorList inBehav in RemoveBehaviors)
        {
            inData.myBehaviors.Remove(inBehav);

        }
    }

    /// <summary>
    /// Spawns every squad member other than the leader that has no combatant yet, trying the forced
    /// entrance, then a point near inPos in the leader's room, then a random entrance of that room.
    /// Iterating a HashSet copy skips duplicate roster entries and is unaffected by roster changes
    /// made while members spawn.
    /// </summary>
    public static void GeneratePlayerSquad(Combatant_Base inSquadLeader, Vector3 inPos, bool inNeverWander, Controller_Base.ControllerType inController, Person_Repository forceEntrance)
    {
        Debug.Log("<color=#88CCFF>" + inSquadLeader.name + " spawning his squad (total members: " + inSquadLeader.myData.mySquad.myRoster.Count + ")</color>\n");
        foreach (Char_Data myMember in new HashSet<Char_Data>(inSquadLeader.myData.mySquad.myRoster))
        {
            if (myMember == inSquadLeader.myData || myMember.ReturnMyCombatant())
                continue;
            Combatant_Base newMember = null;
            try
            {
                if (forceEntrance)
                {
                    newMember = Spawn_Manager.SpawnCharacterToEntrance(myMember, forceEntrance, inController);
                }
            }
            catch
            {
                // A failure at the forced entrance is only logged so the point and random-entrance
                // fallbacks still get a chance.
                Debug.LogError("<color=red>ERROR!</color> Could not spawn " + myMember.myName + " to " + inSquadLeader.name + "'s squad from Char_DataAssigner!");
            }
            if(!newMember)
            {
                newMember = Spawn_Manager.SpawnCharacterToPoint(myMember, inPos, inSquadLeader.myRoom, inController, 2);
            }
            if(!newMember)
            {
                Debug.LogWarning("Tried to spawn Squadmate, but couldn't find spot! Picking random door.");
                newMember = Spawn_Manager.SpawnCharacterToEntrance(myMember, inSquadLeader.myRoom.myEntrances.RandomElement(), inController);
            }
            // NPC-controlled members follow the leader, keep running while outside the camera room
            // and take the given wander setting; bots are additionally made player bots.
            if (newMember && newMember.myController.AmType_NPC())
            {
                newMember.wanderingDisabled = inNeverWander;
                Squad_Main.FollowLeader(newMember);
                newMember.myController.myType_NPC.runControlsInOtherRooms = true;
                if (newMember.myController.AmType_Bot())
                    newMember.myController.myType_Bot.MakePlayerBot();
            }
        }
        UI_Game.ApplySquadmates();
    }

    /// <summary>
    /// The item is created above the character at a height equal to its vertical world scale; for a
    /// real character the slot is cleared in the data first, while a menu dummy's item is parented
    /// beside it. The item is then collected into the given slot and hand.
    /// </summary>
    public static Item_Held GiveItemToCharacter(Item_Data_Held inItemData, Combatant_Base inChar, int inSlot, int inHand)
    {
        Item_Held newItem = Item_Held.CreateHeld(inItemData,
            inChar.myTransform.position + Vector3.up *
            inChar.myTransform.lossyScale.y, inChar.myTransform.rotation, null, inChar.amMenuDummy);

        if (!inChar.amMenuDummy)
            inChar.myData.RemoveItem(inSlot, inHand);
		else
		{
            newItem.myTransform.SetParent(inChar.transform.parent);
		}
        newItem.amPickupable = true;
        inChar.CollectHeld(newItem, inSlot, inHand);
        return newItem;
    }
    /// <summary>
    /// A real character drops its current throwable first; the new item is only collected when the
    /// character has a myType_Character, and is returned in either case.
    /// </summary>
    public static Item_Ranged GiveThrownToCharacter(Item_Data_RangedWeapon inItemData, Combatant_Base inChar)
    {
        Item_Ranged newItem = Item_Held.CreateHeld(inItemData, inChar.myTransform.position + Vector3.up
            * inChar.myTransform.lossyScale.y, inChar.myTransform.rotation, inChar.myRoom, inChar.amMenuDummy) as Item_Ranged;

        if (!inChar.amMenuDummy)
            inChar.DropThrowable();
        if(inChar.myType_Character)
		{
            newItem.amPickupable = true;
            inChar.myType_Character.CollectThrowable(newItem);
		}

        return newItem;
    }
    /// <summary>
    /// Each slot is copied before items are given, because GiveItemToCharacter clears the slot in
    /// the character's data while the loop still needs the original entries.
    /// </summary>
    static List<Item_Data_Held> shieldSwapSafetyList;
    public static void GiveAllHeld(Combatant_Base inChar)
    {
        Item_Data inData;
        // Slot 1 is handled before slot 0, each with hands 0 and 1; weapons with the MissionOnly
        // trait are skipped.
        for (int iSlot = 1; iSlot >= 0; iSlot--)
        {
            shieldSwapSafetyList = new List<Item_Data_Held>(inChar.myData.itemSlots[iSlot]);
            for (int iHand = 0; iHand < 2; iHand++)
            {
                inData = shieldSwapSafetyList[iHand];
                if (inData != null && inData.AmType_Weapon())
                {
                    if (((Item_Data_Held)inData).myItemTraits == null || (!((Item_Data_Held)inData).myItemTraits.Contains(ItemTraits.MissionOnly)))
                        GiveItemToCharacter((Item_Data_Held)inData, inChar, iSlot, iHand);
                }
            }
        }
        if (inChar.myData.itemThrown != null && inChar.myData.itemThrown.myCard)
        {
            GiveThrownToCharacter(inChar.myData.itemThrown, inChar);
        }
        if (inChar.myData.itemKey != null && inChar.myData.itemKey.myCard)
        {
            inChar.HoldCollectible(Item_Collectible.GenerateCollectible(inChar.myData.itemKey, inChar.myTransform.position, Quaternion.identity, inChar.myRoom));
        }

        AnimationQueueTicket.RedeemAllAnimationQueueTickets(inChar);
    }
    /// <summary>
    /// Null armour data gives null; the data is recorded without recalculation and the armour takes
    /// the character's scale, so callers equipping several pieces can recalculate once.
    /// </summary>
    public static Item_Armor GiveArmorToCharacter(Item_Data_Armor inArmorData, Combatant_Base inChar, bool applyArmorCalculation)
    {
        if (inArmorData == null)
            return null;

        Item_Armor newArmor = Item_Armor.CreateArmor(inArmorData, inChar.amMenuDummy);
        inChar.WearArmor(newArmor);
        inChar.myData.EquipArmor_DoNotRecalculateValues(inArmorData);

        newArmor.myTransform.localScale = inChar.myTransform.localScale;

        if(applyArmorCalculation)
		{
            inChar.myData.RecalculateArmorValues();
		}

        return newArmor;
    }
    public static void GiveAllArmor(Combatant_Base inChar)
    {
        // Passes false, so these pieces are equipped without an armour recalculation.
        foreach (Catalog_Armor.ArmorSlots inArmor in inChar.myData.armorSlots.Keys)
        {
            GiveArmorToCharacter(inChar.myData.armorSlots[inArmor], inChar, false);
        }

    }
    #region DIALOGUE LINKS
    /// <summary>
    /// Set through LinkToEventArea; after a spawn CheckForEventLink hands the new combatant to that
    /// speech area.
    /// </summary>
    Event_Speech myLinkedSpeechArea = null;
    public void LinkToEventArea(Event_Speech inArea)
    {
        myLinkedSpeechArea = inArea;
    }
    public void CheckForEventLink(Combatant_Base inChar)
    {
        if (myLinkedSpeechArea)
        {
            myLinkedSpeechArea.linkedCharacter = inChar;
        }
    }
    #endregion

}
/// <summary>
/// Plays a SpawnChatter line and emote on a character, either at once or after a delay kept by a
/// component added to the character.
/// </summary>
public class SpawnChatter_Action : MonoBehaviour
{
    protected Combatant_Base myChar;
    protected SpawnChatter linkedChatter;
	private float frameComplete;
	public static void LinkCharToSpawnChatter(Combatant_Base inChar, SpawnChatter inChatter)
	{
        // A delay of zero or less plays at once without an emote fade and adds no component.
        if(inChatter.secondDelay <= 0)
		{
            CompleteChatter(inChar, inChatter, false);
            return;
		}
        SpawnChatter_Action newAction = inChar.gameObject.AddComponent<SpawnChatter_Action>();
        newAction.linkedChatter = inChatter;
        newAction.myChar = inChar;
	}

    private void Start()
    {
        if (linkedChatter == null)
        {
            Destroy(this);
            return;
        }
        // The delay in seconds is multiplied by 60 to reach the scaled scene clock's units, so
        // secondDelay 1.5 sets the deadline 90 units ahead.
        frameComplete = Game_Manager.timeInSceneScaled + linkedChatter.secondDelay * 60;
    }
    private void Update()
    {
        // While the character is outside the camera's room and no cutscene plays in that room, the
        // deadline moves forward by each frame's scaled time, so the countdown pauses.
        if (Cam_Main.currentRoom && myChar.myRoom != Cam_Main.currentRoom)
        {
            if (!Cutscene_Instance.currentCutscene || Cutscene_Instance.currentCutscene.myRoom != Cam_Main.currentRoom)
            {
                frameComplete += Game_Manager.timeScaled;
                return;
            }
        }
        if (ScaledTimerFrameReached(frameComplete))
        {
            CompleteMe();
        }
    }
    void CompleteMe()
    {
        // Only a delayed chatter fades its emote in.
        CompleteChatter(myChar, linkedChatter, linkedChatter.secondDelay > 0);
        Destroy(this);
    }

	private static void CompleteChatter(Combatant_Base inDude, SpawnChatter inChatter, bool fadeInAnim)
    {
        string loadedChatter = inChatter.ReturnChatter(inDude);
        // Nothing is spoken by a dead character, for empty text, or during combat unless
        // playInCombat is set; the emote below still plays in those cases.
        if (!inDude.AmDead() && loadedChatter != null && loadedChatter.Length > 0)
        {
            if(inChatter.playInCombat || !AI_Wakeup.ReturnInCombatAlertState(inDude.myController))
			{
                if(inChatter.amNarrative)
                    UI_Narration.NarrateLine(inDude, loadedChatter, loadedChatter.Substring(loadedChatter.Length - 1, 1) == "!" ? VoiceTypes.Angry : VoiceTypes.Dialogue);
                else
                    inDude.SpeakLine(loadedChatter);
            }
		}
        if(inChatter.myAnim)
		{
            inDude.PlayAsEmote(inChatter.myAnim, fadeInAnim);
		}
    }

    [System.Serializable]
    public class SpawnChatter
    {
	    [TextArea(0, 2), Tooltip("This character (or the first character to run into the room in a Wave) will spit this line out.")]
	    public string myChatter;
	    [SerializeField]
	    public AnimationClip myAnim;


	    public float secondDelay;
        public bool amNarrative;

        public void FormatChatter(ChatterTypes inType)
        {
            speakChatterType = inType;
        }
        public bool playInCombat = true;
        ChatterTypes speakChatterType = ChatterTypes.NONE;
	    /// <summary>
	    /// Defaults to a narrative line with a one-second delay and empty text, so the speaker's
	    /// lines of the given chatter type are used.
	    /// </summary>
	    public SpawnChatter(ChatterTypes inType)
	    {
		    FormatChatter(inType);
		    myChatter = "";
		    secondDelay = 1;
            amNarrative = true;
            playInCombat = true;

        }
        /// <summary>
        /// Fixed text wins whenever it is non-empty or the type is NONE; otherwise a random line of
        /// that type from the speaker is used, falling back to the fixed text when the speaker has
        /// none.
        /// </summary>
        public string ReturnChatter(Combatant_Base inSpeaker)
        {
            if (speakChatterType == ChatterTypes.NONE || (myChatter != null && myChatter != ""))
                return myChatter;

            string[] castedAltLines = inSpeaker.ReturnChatter(speakChatterType);
            if (castedAltLines == null || castedAltLines.Length == 0)
                return myChatter;

            return castedAltLines.RandomElement();
        }

    }
}
