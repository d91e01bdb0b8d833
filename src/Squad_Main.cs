/*
 * Keeps groups of characters per faction in a static registry: InitSquads fills allSquadsByFaction
 * with one empty set per built-in and custom faction, CreateSquad registers new squads and
 * SquadEliminated unregisters them. A squad owns its roster, leader, inventory and optional wave
 * or randomizer links. AddMember and RemoveMember keep each character's mySquad, team, wave and UI
 * entry in step with the roster and re-elect the leader. One squad at a time is the player squad;
 * entering or leaving that role swaps the damage-modifier and kill-handler delegates exposed as
 * public fields. Chatter and order pacing read per-squad timestamps, which RefreshSquadForNewStage
 * resets.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
[SerializeField]
public class Squad_Main
{
	/// <summary>
	/// MakePlayerSquad replaces this, and ClearAllSquads re-registers it after wiping the registry.
	/// </summary>
	public static Squad_Main playerSquad;
	/// <summary>
	/// Set only by MakePlayerSquad and cleared by RemovePlayerSquad; while true, CheckUsurpLeader
	/// never changes the leader and RemoveMember hands off the leaving member's controller.
	/// </summary>
	protected bool amPlayerSquad;
    public Factions squadFaction;
	public string squadName;
	/// <summary>
	/// A HashSet, so adding a character twice keeps one entry, and iteration order is not join
	/// order.
	/// </summary>
	public HashSet<Char_Data> myRoster = new HashSet<Char_Data>();
	public Char_Data squadLeader; //Leader of the group. If squadmates need to organize, they will follow this guy.
	public Inventory_Main squadInventory  = new Inventory_Main();
	public bool squadTemporary = true; //A temp squad is removed once it has no members left, and its members are removed on scene transitions; a permanent squad stays.
	public WaveContainer myWave; //If this squad is part of a wave, this is assigned here.
    public Spawn_Randomizer myRandomizer; //Same with randomizer.
	
	public bool squadLinkedToUI;
	public Career_Data linkedCareer; //If this is assigned, all new members will have their career linked to this one.

	/// <summary>
	/// Defaults only; MakePlayerSquad overwrites these three from mode values, and
	/// SetSquadDifficulty recomputes them.
	/// </summary>
	public float squadDifficulty = 0.6f;
	public float squadDefense = 1f;
	public float attackSpeedMult = 1f;
	
	public bool squadFighting;
	public float lastChatterFrame = 0;
	public float lastSpeakFrame = 0;
	/// <summary>
	/// CheckSquadNeedsOrders waits until timeInSceneScaled reaches lastOrder + 400, so starting at
	/// -300 allows the first order once scene time reaches 100.
	/// </summary>
	public float lastOrder = -300f;
	/// <summary>
	/// -1 means no shared group speed; GiveOrders_GroupMove sets it, and it is reset when the
	/// leader leaves.
	/// </summary>
	public float squadSpeed = -1f;
	public float speakDelayMult = 1f; //Scales the delay before a squadmate may speak again.

    //Squad Orders
    public bool orders_GroupMove; //Will a squad stick together, or will they spread out and find their own path?

	/// <summary>
	/// Has no initializer because a field initializer cannot refer to an instance method, so
	/// RemovePlayerSquad or MakePlayerSquad must assign it before a kill is reported.
	/// </summary>
	public SquadKillMethod SquadKilledTarget;

	/// <summary>
	/// Other methods index this directly, so a faction that InitSquads did not add throws
	/// KeyNotFoundException there.
	/// </summary>
	public static Dictionary<Factions, HashSet<Squad_Main>> allSquadsByFaction = new Dictionary<Factions, HashSet<Squad_Main>>();
	/// <summary>
	/// Dictionary.Add throws on a key already present, so this must run on an empty dictionary;
	/// ClearAllSquads clears it first.
	/// </summary>
	public static void InitSquads()
	{
        foreach(Factions team in PriteVan.ReturnEnumArray<Factions>())
		{
			allSquadsByFaction.Add(team, new HashSet<Squad_Main>());
		}
        // Custom faction values come from game assets and get their own empty set only when
        // ReturnAllCustomEnums reports any.
        if(Storage_GameAssets.ReturnAllCustomEnums(out List<Factions> customEnums))
        {
            foreach (Factions team in customEnums)
            {
                allSquadsByFaction.Add(team, new HashSet<Squad_Main>());
            }
        }
	}

	/// <summary>
	/// Drops every registered squad; the player squad, if any, is the only one put back, under its
	/// current faction.
	/// </summary>
	public static void ClearAllSquads()
	{
		allSquadsByFaction.Clear();
		InitSquads();
		if(playerSquad != null)
		{
			RegisterSquadInScene(playerSquad);
		}
	}

	public static void RegisterSquadInScene(Squad_Main inSquad)
	{
		allSquadsByFaction[inSquad.squadFaction].Add(inSquad);
	}

	public static Squad_Main CreateSquad(Factions inTeam)
	{
		// Name is faction, whole seconds of Time.time and the faction's current squad count: for
		// faction F at Time.time 12.7 with 3 squads registered it is F_12_3.
		return CreateSquad(inTeam, inTeam.ToString() + "_" + Mathf.FloorToInt(Time.time).ToString() + "_" + allSquadsByFaction[inTeam].Count.ToString());
	}

	public static Squad_Main CreateSquad(Factions inTeam, string inSquadName)
	{
		Squad_Main newSquad = new Squad_Main
		{
			squadFaction = inTeam,
			squadName = inSquadName
		};
		// Serves as default setup: marks the squad temporary and assigns SquadKill_Default and the
		// default damage delegates.
		newSquad.RemovePlayerSquad();
		RegisterSquadInScene(newSquad);
		return newSquad;
	}

	public static void MakePlayerSquad(Squad_Main inSquad, GameModes inMode)
	{
		// Passing the current player squad again skips the demotion, so the call only refreshes
		// its values.
		if(playerSquad != null && playerSquad != inSquad)
		{
			playerSquad.RemovePlayerSquad();
		}
		playerSquad = inSquad;
		playerSquad.amPlayerSquad = true;
		// Permanent, so it stays registered when its roster empties and GameTransitionClearup
		// keeps its members.
		playerSquad.squadTemporary = false;
		// Mode values are read as [difficulty, defense, attack speed]; the array for the mode
		// needs at least three entries. Modes without values (Arena, Playground) keep the squad's own.
		if (Game_Manager.ModeVal_SquadValues.ContainsKey(inMode))
		{
			playerSquad.squadDifficulty = Game_Manager.ModeVal_SquadValues[inMode][0];
			playerSquad.squadDefense = Game_Manager.ModeVal_SquadValues[inMode][1];
			playerSquad.attackSpeedMult = Game_Manager.ModeVal_SquadValues[inMode][2];
		}
		// ApproveSpeak multiplies its delay by this, giving the player squad a window six times
		// GlobalChatterTimeMax.
		playerSquad.speakDelayMult = 3f;
		playerSquad.SquadKilledTarget = playerSquad.SquadKill_Player;
		// Installs the player damage and kill rules after the mode values, then resets the pacing
		// timers.
		playerSquad.SetSquadValues_Player();
		playerSquad.RefreshSquadForNewStage();
	}

	public static bool AmPlayerSquad(Squad_Main inSquad)
	{
		return inSquad != null && inSquad.amPlayerSquad == true;
	}

	public void RemovePlayerSquad()
	{
		// Resets role, kill handler and damage delegates; squadDifficulty, squadDefense,
		// attackSpeedMult and speakDelayMult keep their values.
		squadTemporary = true;
		amPlayerSquad = false;
		SquadKilledTarget = SquadKill_Default;
		SetSquadValues_Default();
	}

	public static void MakeBossSquad(Squad_Main inSquad)
	{
		// Boss squads reduce standard damage only for victims locked into their squad; explosion
		// damage is left as is.
		inSquad.SetSquadValues_Boss();
	}

    public static void MakePlayerAllySquad(Squad_Main inSquad)
    {
        // Gives the player squad's damage rules without amPlayerSquad, so temporary status, leader
        // election and the kill handler are unchanged.
        inSquad.SetSquadValues_Player();
    }

    public void RefreshSquadForNewStage()
	{
		// With lastOrder at -300, an order is due once scene time reaches 100; chatter and speak
		// timers start from zero.
		lastOrder = -300f;
		squadFighting = false;
		lastChatterFrame = 0;
		lastSpeakFrame = 0;
	}

	/// <summary>
	/// Indexed by SetSquadDifficulty with difficulty 0 to 3; any other value throws
	/// IndexOutOfRangeException.
	/// </summary>
	static readonly float[] AttackSpeedByDifficulty = {0.5f, 1f, 1.3f, 1.5f};

	public static bool ReturnFactionStillAlive(Factions inFaction, bool onlyCheckCurrentRoom)
	{
		// Only squads still registered count, so eliminated squads never keep a faction alive.
		if(allSquadsByFaction[inFaction] == null || allSquadsByFaction[inFaction].Count == 0)
		{
			return false;
		}
		foreach(Squad_Main mySquad in allSquadsByFaction[inFaction])
		{
			foreach(Char_Data myData in mySquad.myRoster)
			{
				// Unity's implicit bool on the combatant skips members with no live object; dead
				// combatants do not count.
				if(myData.ReturnMyCombatant() && myData.ReturnMyCombatant().myState != StateList.Dead)
				{
					// With onlyCheckCurrentRoom set, a living member must also be in
					// Cam_Main.currentRoom.
					if(onlyCheckCurrentRoom == false || myData.ReturnMyCombatant().myRoom == Cam_Main.currentRoom)
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	public void AddMember(Char_Data inChar)
	{
		// Leaving the old squad first may eliminate it if it was temporary and now empty, and
		// re-elects its leader.
		if(inChar.mySquad != null)
		{
			inChar.mySquad.RemoveMember(inChar);
		}
		myRoster.Add(inChar);
		inChar.mySquad = this;
		inChar.myTeam = squadFaction;
		inChar.debug_SquadName = squadName;
        if(inChar.ReturnMyCombatant())
        {
            inChar.ReturnMyCombatant().ChangeFaction(squadFaction);

            // Moves the combatant's wave membership to this squad's wave; characters without a
            // combatant skip faction and wave changes.
            if (inChar.ReturnMyCombatant().myWave != null)
            {
                inChar.ReturnMyCombatant().myWave.RemoveUnit(inChar.ReturnMyCombatant(), out _);
            }

            if (myWave != null)
            {
                myWave.AddUnit(inChar.ReturnMyCombatant());
            }
        }
		CheckUsurpLeader(inChar);
		// Player characters are not added to the sprite-less squadmate UI.
		if(squadLinkedToUI == true && inChar.ReturnAmPlayerCharacter() == false)
		{
			UI_Game.AddSpritelessSquadmate(inChar);
		}
		// Assigned only when linkedCareer is set, so a member keeps its own career otherwise.
		if(linkedCareer != null)
		{
			// The member's career becomes the linked career itself.
			inChar.myCareer = linkedCareer;
		}
	}

	public void AddMembers(Char_Data[] inChars)
	{
		for(int i = 0; i < inChars.Length; i++)
		{
			AddMember(inChars[i]);
		}
	}

	public void AddMembers(List<Char_Data> inChars)
	{
        for (int i = 0; i < inChars.Count; i++)
		{
			AddMember(inChars[i]);
		}
	}

	public void AttemptAddMember(Char_Data inChar)
	{
		// The cap comes from Orders_Manager based on the current leader, which may be null; at or
		// above it the character is silently not added.
		if(myRoster.Count < Orders_Manager.ReturnMaxSquadCount(squadLeader))
		{
			AddMember(inChar);
		}
	}

	public void RemoveMember(Char_Data inChar)
	{
		RemoveMember(inChar, false);
	}


	public void RemoveMember(Char_Data inChar, bool isFullSquadWipe)
	{
		// In the player squad, a normal removal hands the member's controller to a squadmate while
		// the member is still in the roster; full wipes skip this.
		if(amPlayerSquad == true && isFullSquadWipe == false && inChar.ReturnMyCombatant() && inChar.ReturnMyCombatant().myController != null)
		{
			inChar.ReturnMyCombatant().myController.SwapControllersWithSquadmate(true);
		}
		myRoster.Remove(inChar);
		inChar.mySquad = null;
		// The suffix accumulates, one per removal.
		inChar.debug_SquadName += " [REMOVED]";

		// An emptied temporary squad unregisters itself; a permanent one stays registered with no
		// members.
		if(myRoster.Count == 0 && squadTemporary == true)
		{
			SquadEliminated();
		}
		// Re-election runs after the removal, so the leaver cannot be chosen again; an empty
		// roster leaves the leader null.
		if(squadLeader == inChar)
		{
			squadLeader = null;
			squadSpeed = -1f;
			FindBestLeader();
		}
		if(squadLinkedToUI == true)
		{
			UI_Game.RemoveSquadmate(inChar.ReturnMyCombatant());
		}
	}

	public void RemoveAllMembers()
	{
		Debug.Log("<color=#AAAAFF>RemovingAllSquadMembers (" + squadName + ")</color>");
		// Iterates a copy because RemoveMember changes the set, and changing a HashSet during
		// foreach throws InvalidOperationException.
		foreach(Char_Data myChar in new List<Char_Data>(myRoster))
		{
			RemoveMember(myChar, true);
		}
	}

	public void SquadEliminated()
	{
		// Unregistering stops ReturnFactionStillAlive and CreateSquad's naming count from seeing
		// this squad.
		allSquadsByFaction[squadFaction].Remove(this);
		if(myWave != null)
		{
			myWave.myTandem.RemoveSquad(this);
		}
        if (myRandomizer != null)
        {
            myRandomizer.RemoveSquad(this);
        }
	}

	public void BroadcastDeath(Char_Data inChar)
	{
		// Members locked into the squad stay in the roster after death and still count in
		// myRoster.Count.
		if(inChar.lockedIntoSquad == false)
		{
			RemoveMember(inChar);
			inChar.mySquad = null;
		}

		// Raised on every death with the faction as an int, whether or not the faction has
		// survivors.
		Parameters_ConditionCheck inParam = new Parameters_ConditionCheck();
		inParam.Enum = (int)squadFaction;
		Event_Manager.CheckCondition(ConditionTypes.FactionDead, inParam);

		if(myRoster.Count > 0)
		{
			// Picks one random remaining member; it speaks only if alive, in combat alert and
			// currently targeting this victim's killer.
			Combatant_Base randomDude = PriteVan.RandomElement(myRoster).ReturnMyCombatant();
			if(randomDude && randomDude.AmDead() == false && AI_Wakeup.ReturnInCombatAlertState(randomDude.myController) == true && randomDude.myController.myKillTarget == inChar.ReturnMyCombatant().myKiller)
			{
				randomDude.SpeakChatter(ChatterTypes.FriendDied, 0.1f);
			}
		}
	}

	public void BroadcastRez(Char_Data inChar)
	{
		// Only squads shown in the UI update the revived member's action icon.
		if(squadLinkedToUI == true)
		{
			SubClass.SquadmateUI.ChangeActionIcon(inChar.ReturnMyCombatant(), SubClass.SquadmateUI.ActionIconTypes.Ready);
		}
	}

	public void GameTransitionClearup(Char_Data inChar)
	{
		// Permanent squads keep their members across transitions.
		if(squadTemporary == true)
		{
			RemoveMember(inChar);
		}
	}

	public void FindBestLeader()
	{
		// Each member is tested against the leader chosen so far; equal levels keep the earlier
		// one, so ties depend on HashSet order.
		foreach(Char_Data myChar in myRoster)
		{
			CheckUsurpLeader(myChar);
		}
	}

	public bool CheckUsurpLeader(Char_Data inChar)
	{
		// Returns false for the current leader and for any character in the player squad, whose
		// leader is never changed here.
		if(inChar == squadLeader || amPlayerSquad == true)
		{
			return false;
		}
		// A player-controlled combatant takes the lead regardless of level.
		if(inChar.ReturnMyCombatant() && inChar.ReturnMyCombatant().amPlayer == true)
		{
			MakeLeader(inChar);
		}
		else if(squadLeader == null || inChar.myLevel > squadLeader.myLevel)
		{
			MakeLeader(inChar);
		}
		// True when inChar leads after the check.
		return inChar == squadLeader;
	}

	public void MakeLeader(Char_Data inChar)
	{
		squadLeader = inChar;
		if(inChar.ReturnMyCombatant())
		{
			// Leadership modules are applied only when the new leader has a combatant.
			Controller_NPC.AttemptApplyModuleSet(inChar.ReturnMyCombatant().myController, Controller_NPC.SetLeadershipModules);
		}
	}

    public static bool ReturnAmLeader(Char_Data inData)
    {
        // Squadless characters are never leaders.
        return inData.mySquad != null && inData == inData.mySquad.squadLeader;
    }

    public void CheckSquadNeedsOrders()
	{
		// Squads of one or none never get orders, and orders are at least 400 scaled time units
		// apart: after an order at 1000, the next can come at 1400.
		if(myRoster.Count <= 1 || Game_Manager.timeInSceneScaled < lastOrder + 400f)
		{
			return;
		}
		GiveSquadOrders();
	}

	public void GiveSquadOrders()
	{
		// Stamping the time is the only effect, which restarts the 400-unit wait.
		lastOrder = Game_Manager.timeInSceneScaled;
	}

	public void GiveOrders_GroupMove(Combatant_Base inFollow)
	{
        // Squads not set to move as a group ignore this.
        if(orders_GroupMove == false)
        {
            return;
        }
		// Copies the first Idle order of the followed combatant, so it must have at least one.
		Orders_Manager.UnitOrder gotoOrder = inFollow.myOrders[Orders_Manager.OrderUrgency.Idle][0];
		// Starts at walk speed and drops to the slowest max speed among members that accepted the
		// group-move module.
		squadSpeed = Pathfind_Main.WalkSpeed;
		foreach(Char_Data myChar in myRoster)
		{
			if(myChar.ReturnMyCombatant())
			{
				if(Controller_NPC.AttemptAddModule(myChar.ReturnMyCombatant().myController, AI_Modules.M_Squadmate_GroupMove))
				{
					// Members for which AttemptAddModule returns false do not limit squadSpeed.
					squadSpeed = Mathf.Min(squadSpeed, myChar.ReturnMyCombatant().ReturnMaxSpeed_WithBonuses());
				}
				// The followed character and dead members get no order.
				if(myChar != inFollow.myData && myChar.ReturnMyCombatant() && myChar.ReturnMyCombatant().myState != StateList.Dead)
				{
					Vector3 targetSpot;
					// A member within 5 units keeps its side: its spot lies 2 units from the
					// waypoint along the direction from the followed unit to it; farther members
					// are placed around the waypoint with the second argument growing with roster
					// size up to 5.
					if(PriteVan.CheckInRange(inFollow, myChar.ReturnMyCombatant(), 5f) == true)
					{
						targetSpot = Spawn_Manager.ReturnSpawnLocation(gotoOrder.orderWaypoint.myPoint + (myChar.ReturnMyCombatant().myTransform.position - inFollow.myTransform.position).normalized * 2f, 0, 2, 0.1f, false, false);
					}
					else
					{
						targetSpot = Spawn_Manager.ReturnSpawnLocation(gotoOrder.orderWaypoint.myPoint, Mathf.Min(myRoster.Count, 5f), 2, 0.1f, false, false);
					}
					
					// The spot's offset from the waypoint is passed as the order's direction
					// vector.
					Orders_Manager.IssueOrder(myChar.ReturnMyCombatant(), true, gotoOrder.myType, gotoOrder.myContext, Orders_Manager.OrderUrgency.Idle, Orders_Manager.OrderSource.None, targetSpot, targetSpot - gotoOrder.orderWaypoint.myPoint, gotoOrder.targetObj, gotoOrder.targetRoom, false, true);
				}
			}
		}
	}

	public static void FollowLeader(Combatant_Base inChar)
	{
		// inChar must belong to a squad; it returns when there is no leader, the leader has no
		// combatant, or inChar leads.
		if(inChar.myData.mySquad.squadLeader == null || inChar.myData.mySquad.squadLeader.ReturnMyCombatant() == null || ReturnAmLeader(inChar.myData) == true)
		{
			return;
		}
		// Combat-urgency Follow order aimed at the leader's combatant, its position and its room.
		Orders_Manager.IssueOrder(inChar, true, Orders_Manager.OrderTypes.Target, Orders_Manager.OrderContext.Follow, Orders_Manager.OrderUrgency.Combat, Orders_Manager.OrderSource.None, inChar.myData.mySquad.squadLeader.ReturnMyCombatant().myTransform.position, Vector3.zero, inChar.myData.mySquad.squadLeader.ReturnMyCombatant(), inChar.myData.mySquad.squadLeader.ReturnMyCombatant().myRoom, true, true);
	}

	public void WakeUp(Vector3 inLastWakeupSource)
	{
		// The wake-up source position is unused; this acts exactly like WakeUp().
		WakeUp();
	}

	public void WakeUp()
	{
		squadFighting = true;
	}

	public void Sleep()
	{
		squadFighting = false;
	}

	public void SetSquadDifficulty(int inDifficulty, float inTier, float inProgress)
	{
		// With RankMod 1, difficulty 1, tier 2 and progress 10: 1 - 0.25 - 0.08 - 0.25 = 0.42,
		// then clamped to 0..1.
		squadDifficulty = 1f / Game_Manager.RankMod;
		squadDifficulty -= (inDifficulty)/4f;
		squadDifficulty -= (inTier)/25f;
		squadDifficulty -= (inProgress)/40;
		squadDifficulty = Mathf.Clamp01(squadDifficulty);

		squadDefense = 1f;
		// The same difficulty picks attack speed: index 1 gives 1f.
		attackSpeedMult = AttackSpeedByDifficulty[inDifficulty];
	}

	/// <summary>
	/// Shared buffer: both overloads clear and return this same list, so a result is overwritten by
	/// the next call and must be copied to keep.
	/// </summary>
	List<Combatant_Base> allDudes = new List<Combatant_Base>();
	public List<Combatant_Base> ReturnSquadmateSprites(Combatant_Base ignoreCharacter, bool ignorePlayers = false)
	{
		allDudes.Clear();
		foreach(Char_Data thisDude in myRoster)
		{
			Combatant_Base convertDude = thisDude.ReturnMyCombatant();
			if(convertDude != null)
			{
				if(ignorePlayers == false || convertDude.amPlayer == false)
				{
					// Skips the ignored character by instance ID; a null ignoreCharacter skips no
					// one.
					if(ignoreCharacter == null || convertDude.GetInstanceID() != ignoreCharacter.GetInstanceID())
					{
						allDudes.Add(convertDude);
					}
				}
			}
		}
		return allDudes;
	}

	public List<Combatant_Base> ReturnSquadmateSprites()
	{
		allDudes.Clear();
		foreach(Char_Data thisDude in myRoster)
		{
			if(thisDude.ReturnMyCombatant())
			{
				allDudes.Add(thisDude.ReturnMyCombatant());
			}
		}
		return allDudes;
	}
	
	public static bool ApproveChatter(Combatant_Base inDude)
	{
		// Squadless characters are always approved; others wait GlobalChatterTimeMax after the
		// squad's last chatter.
		return inDude.myData.mySquad == null || PriteVan.ScaledTimerFrameReached(inDude.myData.mySquad.lastChatterFrame, Target_Object.GlobalChatterTimeMax);
	}

	public static bool ApproveSpeak(Combatant_Base inDude)
	{
		// Speaking waits twice the chatter window times speakDelayMult, so 1 gives 2x and the
		// player squad's 3 gives 6x.
		return inDude.myData.mySquad == null || PriteVan.ScaledTimerFrameReached(inDude.myData.mySquad.lastSpeakFrame, Target_Object.GlobalChatterTimeMax * 2f *  inDude.myData.mySquad.speakDelayMult);
	}

    public delegate bool DamageModCheck(Combatant_Base inTarget);
    /// <summary>
    /// Gate read by DamageMod_Standard_PlayerSquad; the default passes every victim, the boss one
    /// only victims locked into their squad.
    /// </summary>
    public DamageModCheck DamageModApplies = DamageMod_Applies;
    private static bool DamageMod_Applies(Combatant_Base inTarget)
    {
        return true;
    }
    private static bool DamageMod_Applies_Boss(Combatant_Base inTarget)
    {
        return inTarget.myData.lockedIntoSquad;
    }

    public delegate float DamageMod_Explosions(float inDmg, Target_Object inAttacker, Target_Object inTarget);
    public DamageMod_Explosions myDamageCheck_Explosions = DamageMod_Explosions_Default;

    private static float DamageMod_Explosions_Default(float inDmg, Target_Object inAttacker, Target_Object inVictim)
    {
        return inDmg;
    }

    private float DamageMod_Explosions_PlayerSquad(float inDmg, Target_Object inAttacker, Target_Object inVictim)
    {
        // A null attacker counts as another faction. Same faction: self-hit on a player 0.3, else
        // 0.1. Other faction: player victim 0.5, else 0.2; for example, 10 explosion damage to an
        // enemy-hit player becomes 5.
        return inDmg * ((inAttacker != null && inAttacker.myFaction == squadFaction) ? (inVictim.amPlayer ? (inVictim == inAttacker ? 0.3f : 0.1f) : 0.1f) : (inVictim.amPlayer ? 0.5f : 0.2f));
    }

    public delegate float DamageMod_Standard(float inDmg, Combatant_Base inTarget, DamageType inType, DamageSource inSource, bool onlyReduce);
    public DamageMod_Standard myDamageCheck_Standard = DamageMod_Standard_Default;
    private static float DamageMod_Standard_Default(float inDmg, Combatant_Base inVictim, DamageType inType, DamageSource inSource, bool onlyReduce)
    {
        return inDmg;
    }

    private static readonly float AvgDamage = 2f;
    private static readonly float AvgDamage_Lerp = 0.6f;
    private float DamageMod_Standard_PlayerSquad(float inDmg, Combatant_Base inVictim, DamageType inType, DamageSource inSource, bool onlyReduce)
    {
        // Zero or negative damage always returns 0.
        if(inDmg <= 0)
        {
            return 0f;
        }
        if(DamageModApplies(inVictim) == false)
        {
            return inDmg;
        }
        // Only these four sources are changed; any other source passes through unchanged.
        if(inSource == DamageSource.Melee || inSource == DamageSource.Unarmed || inSource == DamageSource.Ranged || inSource == DamageSource.Hazard)
        {
            // Pulls damage 60% toward 2: 10 becomes 5.2. Damage at or below 2 is kept when
            // onlyReduce is set; otherwise 1 rises to 1.6.
            if(inDmg > AvgDamage || onlyReduce == false)
            {
                return Mathf.Lerp(inDmg, AvgDamage, AvgDamage_Lerp);
            }
        }
        return inDmg;
    }

    private void SetSquadValues_Default()
    {
        DamageModApplies = DamageMod_Applies;
        myDamageCheck_Explosions = DamageMod_Explosions_Default;
        myDamageCheck_Standard = DamageMod_Standard_Default;
    }
    /// <summary>
    /// Player and ally squads: every victim qualifies, and both damage kinds use the player
    /// formulas.
    /// </summary>
    private void SetSquadValues_Player()
    {
        DamageModApplies = DamageMod_Applies;
        myDamageCheck_Explosions = DamageMod_Explosions_PlayerSquad;
        myDamageCheck_Standard = DamageMod_Standard_PlayerSquad;
    }
    private void SetSquadValues_Boss()
    {
        // Bosses reuse the player standard formula, but only against victims locked into their
        // squad.
        DamageModApplies = DamageMod_Applies_Boss;
        myDamageCheck_Explosions = DamageMod_Explosions_Default;
        myDamageCheck_Standard = DamageMod_Standard_PlayerSquad;
    }

    public delegate void SquadKillMethod(Combatant_Base inKiller, Target_Object inVictim);
    public void SquadKill_Default(Combatant_Base inKiller, Target_Object inVictim)
    {
        
    }
    public void SquadKill_Player(Combatant_Base inKiller, Target_Object inVictim)
    {
        // Victims that are not attackable are ignored; only kills by the player raise the stage's
        // totalKills.
        if (Combat_Manager.FactionIsAttackable(inKiller, inVictim) == false)
        {
            return;
        }
        if(inKiller.amPlayer == true)
        {
            Checkpoint_Start.stageProgress_Current.totalKills++;
        }
        // SquadKill_Default has an empty body.
        SquadKill_Default(inKiller, inVictim);
    }

    public void PrepareForSceneTransition()
    {
        foreach(Char_Data myChar in myRoster)
        {
            myChar.PrepareForSceneTransition();
        }
    }
}
