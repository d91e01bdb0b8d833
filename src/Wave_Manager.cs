/*
 * Queues enemy waves into per-faction or mission groups called tandems and, each frame, decides
 * when a tandem spawns its next squad, advances to its next wave or ends. Waves enter through
 * GiveWave or GiveWaves, which turn spawn data into WaveContainer objects and enable the
 * component. Update then asks CheckReadyToSpawn and GenerateNextSquadInTandem to feed squads into
 * coroutines that place units one at a time at entrances, unseen nodes or room points. Kills
 * reported through CharacterKilled drive wave advancement and mission counters, and units that
 * fail to spawn are retried later. A single static instance, set in Awake, is shared by all of the
 * static methods.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static UI_Announcement;

public class Wave_Manager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake; most static methods use it without a null check, and only
	/// NeverendingWaveActive, DelayTimerSpawn, AdvanceTimerSpawn and CountMissionWavesRemaining
	/// return early when it is missing.
	/// </summary>
	public static Wave_Manager currentManager;

    /// <summary>
    /// Chooses the tandem a new wave joins: NewTandem and MissionWaves always create one (the
    /// latter marking it as a mission tandem), while AddToMatchingFaction reuses a tandem whose
    /// front squad has the same faction.
    /// </summary>
    public enum TandemTypes
    {
        NewTandem,
        AddToMatchingFaction,
        MissionWaves

    }

    /// <summary>
    /// Raised by CharacterKilled and lowered by CharacterRegenerated, for mission waves only.
    /// </summary>
    [HideInInspector] public int totalMissionWaveDeaths;
    [HideInInspector] public int missionWavesComplete;
    /// <summary>
    /// When set, Update does nothing, CheckReadyToSpawn refuses, NoWavesActive reports true and
    /// ReturnFactionWaveExists reports false.
    /// </summary>
    public bool SpawningPaused;
    /// <summary>
    /// True while a SpawnUnits_Coroutine runs and for half a second after; GenerateFailedCharacters
    /// will not retry while it is set.
    /// </summary>
    [HideInInspector] private bool spawnLock;

    void Awake( )
    {
		currentManager = this;

		// Starts disabled so Update costs nothing until GiveWave or GiveWaves adds a tandem and
		// turns the component back on.
		enabled = false;
    }

    // Start is called before the first frame update
    void Start( )
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (Game_Manager.ReturnPaused() || SpawningPaused)
            return;

        for (int i = 0; i < TandemsToSpawn.Count; i++)
        {
            // A tandem is processed if it has no waves, or if its front wave is not paused and
            // either has no source room or its source room is the room the camera is in.
            if (TandemsToSpawn[i].myWaves.Count == 0 || (!TandemsToSpawn[i].myWaves[0].PausedWave && (!TandemsToSpawn[i].myWaves[0].sourceRoom || TandemsToSpawn[i].myWaves[0].sourceRoom == Cam_Main.currentRoom)))
            {
                // CheckAndAdvanceTandem runs first for every eligible tandem; a squad spawns only
                // if the tandem did not just finish, no event conditions are pending and
                // CheckReadyToSpawn agrees.
                if (!CheckAndAdvanceTandem(TandemsToSpawn[i], false) && Event_Manager.currentManager.allConditionsToCheck.Count == 0 && CheckReadyToSpawn(TandemsToSpawn[i]))
                {
                    GenerateNextSquadInTandem(TandemsToSpawn[i]);
                }
                // The index check guards against the list having shrunk during the step above;
                // failed units are retried on a 2% chance per processed frame, so retries are
                // spread out rather than repeated every frame.
                if (i < TandemsToSpawn.Count && TandemsToSpawn[i].failedSpawnCharacters.Count > 0 && PriteVan.RandomChance(0.02f))
                {
                    GenerateFailedCharacters(TandemsToSpawn[i]);
                }
            }
        }

        // Finished tandems are removed only after the loop, so indices stay valid while iterating.
        while (tandemsToRemove.Count > 0)
        {
            TandemsToSpawn.Remove(tandemsToRemove[0]);
            tandemsToRemove.RemoveAt(0);
        }
    }

    public List<Wave_Tandem> TandemsToSpawn = new List<Wave_Tandem>();
    /// <summary>
    /// Holds tandems that EndTandemIfEmpty queued for deferred removal; drained at the end of
    /// Update.
    /// </summary>
    List<Wave_Tandem> tandemsToRemove = new List<Wave_Tandem>();

    /// <summary>
    /// Returns true only when a wave was advanced and that left the tandem with no waves, so Update
    /// knows not to spawn from it this frame.
    /// </summary>
    public static bool CheckAndAdvanceTandem(Wave_Tandem inTandem, bool RemoveTandemImmediatelyOnSuccess)
    {
        if (inTandem.myWaves.Count > 0 && CheckReadyAdvanceWave(inTandem))
        {
            currentManager.AdvanceWave(inTandem);
            return EndTandemIfEmpty(inTandem, RemoveTandemImmediatelyOnSuccess);
        }
        return false;
    }

    /// <summary>
    /// Update passes false so TandemsToSpawn is not changed while it indexes it; CharacterKilled
    /// passes true to remove at once.
    /// </summary>
    public static bool EndTandemIfEmpty(Wave_Tandem inTandem, bool RemoveTandemImmediatelyOnSuccess)
    {
        if (inTandem.myWaves.Count == 0)
        {
            if (RemoveTandemImmediatelyOnSuccess)
            {
                currentManager.TandemsToSpawn.Remove(inTandem);
            }
            else
            {
                currentManager.tandemsToRemove.Add(inTandem);
            }
            inTandem.TandemComplete();

            // A queued tandem is still in TandemsToSpawn here, but ReturnMissionKillsRemaining
            // skips tandems with no waves, so it adds nothing to the total.
            if (inTandem.amMissionTandem && currentManager.ReturnMissionKillsRemaining() == 0)
            {
                Event_Manager.CheckCondition(ConditionTypes.WavesRemaining);
                // CountMissionWavesRemaining sums wave counts, so emptied tandems count as zero
                // and the kill counter hides once no mission tandem holds a wave.
                if (CountMissionWavesRemaining() == 0)
                {
                    UI_Game.SetKillCounterOn(false);
                }

                if (inTandem.currentSourceRoom)
                {
                    inTandem.currentSourceRoom.ReleaseBattleRoom();
                }
            }
            return true;
        }
        return false;
    }

    public static WaveContainer GiveWave(WaveSpawn inWave, Factions inFaction, List<Person_Repository> inEntrances, TandemTypes inRules, Room_Main inRoom, AI_Wakeup.AlertStatus inAlert)
    {
        return GiveWave(ConvertWaveToContainer(inWave, inFaction, inEntrances, inRules, inRoom, inAlert), inRules);
    }

    public static WaveContainer GiveWave(WaveContainer inWave, TandemTypes inRules)
    {
        FindNewOrRelevantTandem(inWave.myFaction, inRules).GiveWave(inWave);
        // FindNewOrRelevantTandem always leaves at least one tandem in the list, so this turns the
        // component on.
        currentManager.enabled = currentManager.enabled || currentManager.TandemsToSpawn.Count > 0;
        return inWave;
    }

    /// <summary>
    /// Converts every wave first, then adds them all to one tandem chosen by the faction and rules
    /// given; returns that tandem so the caller can pass it to BeginWaves.
    /// </summary>
    public static Wave_Tandem GiveWaves(WaveSpawn[] inWaves, Factions inFaction, List<Person_Repository> inEntrances, TandemTypes inRules, Room_Main inRoom, AI_Wakeup.AlertStatus inAlert)
    {
        List<WaveContainer> newWaves = new List<WaveContainer>();
        for (int i = 0; i < inWaves.Length; i++)
        {
            newWaves.Add(ConvertWaveToContainer(inWaves[i], inFaction, inEntrances, inRules, inRoom, inAlert));
        }
        Wave_Tandem newTandem = FindNewOrRelevantTandem(inFaction, inRules);
        newTandem.GiveWaves(newWaves);
        currentManager.enabled = currentManager.enabled || currentManager.TandemsToSpawn.Count > 0;
        return newTandem;
    }

    private static WaveContainer ConvertWaveToContainer(WaveSpawn inWave, Factions inFaction, List<Person_Repository> inEntrances, TandemTypes inRules, Room_Main inRoom, AI_Wakeup.AlertStatus inAlert)
    {
        WaveContainer newWave = new WaveContainer();
        newWave.alertStatus = inAlert;
        newWave.GenerateWaveSquads(inWave, inFaction, inRoom);
        newWave.targetEntrances = inEntrances;
        newWave.SetMaxUnits(inWave.MaxUnitCount);
        // The mission flag is copied to each wave so CharacterKilled can count mission deaths per
        // unit.
        newWave.amMissionWave = inRules == TandemTypes.MissionWaves;
        newWave.RecountTotalUnits();
        return newWave;
    }

    /// <summary>
    /// A tandem matches only if its front wave still has unspawned squads and the first of them has
    /// the requested faction; otherwise a new tandem is made and registered.
    /// </summary>
    private static Wave_Tandem FindNewOrRelevantTandem(Factions inFaction, TandemTypes inRules)
    {
        if (inRules == TandemTypes.AddToMatchingFaction)
        {
            for (int i = 0; i < currentManager.TandemsToSpawn.Count; i++)
            {
                if (inRules == TandemTypes.AddToMatchingFaction &&
                    currentManager.TandemsToSpawn[i].myWaves.Count > 0 &&
                    currentManager.TandemsToSpawn[i].myWaves[0].remainingSquads.Count > 0 &&
                    currentManager.TandemsToSpawn[i].myWaves[0].remainingSquads[0].squadFaction == inFaction)
                {
                    return currentManager.TandemsToSpawn[i];
                }
            }
        }

        Wave_Tandem newTandem = new Wave_Tandem();
        newTandem.myName = "Tandem_" + inFaction + "_" + PriteVan.randNum(0, 99999);
        currentManager.TandemsToSpawn.Add(newTandem);
        newTandem.amMissionTandem = inRules == TandemTypes.MissionWaves;
        return newTandem;
    }

    /// <summary>
    /// Resolves Any by looking, in order, at the first unit type, the first custom squad's first
    /// unit, then the first boss, falling back to Enemy; other factions are returned unchanged.
    /// </summary>
    public static Factions ConvertAnyToFactionForWave(Factions inFaction, WaveSpawn inWave)
    {
        if (inFaction == Factions.Any)
        {
            if (inWave.UnitTypes.Count > 0 && inWave.UnitTypes[0] != null && inWave.UnitTypes[0].Type != null)
            {
                inFaction = inWave.UnitTypes[0].Type.DefaultFaction;
            }
            else if (inWave.CustomSquads.Count > 0 && inWave.CustomSquads[0] != null && inWave.CustomSquads[0].UnitSpawn.Count > 0 && inWave.CustomSquads[0].UnitSpawn[0] != null)
            {
                inFaction = inWave.CustomSquads[0].UnitSpawn[0].Type.DefaultFaction;
            }
            else if (inWave.Bosses.Count > 0 && inWave.Bosses[0] != null)
            {
                inFaction = inWave.Bosses[0].Type.DefaultFaction;
            }
            else
            {
                inFaction = Factions.Enemy;
            }
        }
        return inFaction;
    }

    /// <summary>
    /// Starts the tandem's front wave; for mission waves it may lock the source room, shows the
    /// opening text using its first two entries and turns on the kill counter.
    /// </summary>
    public static void BeginWaves(Wave_Tandem inTandem)
    {
        if (inTandem.myWaves == null || inTandem.myWaves.Count == 0)
            return;

        inTandem.WaveStart();

        if (inTandem.myWaves[0].amMissionWave)
        {
            if (inTandem.myWaves[0].sourceRoom && Game_Manager.IsGameModeFeature(Game_Manager.ModeFeatures.WaveLockdown))
            {
                inTandem.myWaves[0].sourceRoom.LockDownBattleRoom(inTandem.myWaves[0]);
            }

            if (inTandem.myWaves[0].HaveWaveText_Start())
            {
                NewAnnouncement(AnnouncementTypes.Wave, new List<string> { inTandem.myWaves[0].MissionWaveText_Start[0], inTandem.myWaves[0].MissionWaveText_Start[1] });
            }

            UI_Game.SetKillCounterOn(true);
            UI_Game.UpdateKillsCounter();
        }

        Event_Manager.CheckCondition(ConditionTypes.WaveCount);
    }

    /// <summary>
    /// Sums remaining kills over mission tandems that still hold waves; zero means every mission
    /// wave is cleared or emptied.
    /// </summary>
    public int ReturnMissionKillsRemaining()
    {
        int total = 0;
        for (int i = 0; i < TandemsToSpawn.Count; i++)
        {
            if (TandemsToSpawn[i].amMissionTandem && TandemsToSpawn[i].myWaves.Count > 0)
            {
                total += TandemsToSpawn[i].ReturnKillsRemaining();
            }
        }
        return total;
    }

    /// <summary>
    /// Expects a non-empty myWaves, as CheckAndAdvanceTandem checks. Mission tandems also wait 60
    /// scaled frames after their last squad kill before the front wave can advance.
    /// </summary>
    public static bool CheckReadyAdvanceWave(Wave_Tandem inTandem)
    {
        {
            if ((!inTandem.amMissionTandem || PriteVan.ScaledTimerFrameReached(inTandem.myFrame_LastSquadKilled, 60f)) && inTandem.myWaves[0].SquadsEmptyOrComplete())
            {
                // A neverending wave advances even with squads still active; any other wave waits
                // until no squads are active.
                return inTandem.activeSquads.Count == 0 || inTandem.myWaves[0].NeverendingWave;
            }
        }
        return false;
    }

    public void AdvanceWave(Wave_Tandem inTandem)
    {
        // The WaveComplete condition and the mission counter fire only when no mission kills
        // remain in any tandem, not just this one.
        if (ReturnMissionKillsRemaining() == 0)
        {
            if (inTandem.amMissionTandem)
            {
                missionWavesComplete++;
            }
            Event_Manager.CheckCondition(ConditionTypes.WaveComplete, inTandem.amMissionTandem);
        }

        if (inTandem.myWaves[0].HaveWaveText_End())
        {
            NewAnnouncement(AnnouncementTypes.Wave, new List<string> { inTandem.myWaves[0].MissionWaveText_End[0], inTandem.myWaves[0].MissionWaveText_End[1] });
        }

        // Afterwards CheckAndAdvanceTandem tests whether the tandem has run out of waves.
        inTandem.WaveComplete();
    }

    /// <summary>
    /// True only when a tandem's front wave is neverending and it still has active squads.
    /// </summary>
    public static bool NeverendingWaveActive()
    {
        if (!currentManager)
            return false;
        for(int i = 0; i < currentManager.TandemsToSpawn.Count; i++)
        {
            if (currentManager.TandemsToSpawn[i].myWaves.Count > 0 && currentManager.TandemsToSpawn[i].myWaves[0].NeverendingWave && currentManager.TandemsToSpawn[i].activeSquads.Count > 0)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Pushes every tandem's last-spawn mark into the future; for 2 seconds it becomes now plus
    /// 120, which also holds back the minimum-squad refill in CheckReadyToSpawn until then.
    /// </summary>
    public static void DelayTimerSpawn(float inSeconds)
    {
        if (!currentManager)
            return;

        for (int i = 0; i < currentManager.TandemsToSpawn.Count; i++)
        {
            currentManager.TandemsToSpawn[i].myFrame_LastSpawn = Game_Manager.timeInSceneScaled + (inSeconds * 60);
        }
    }

    /// <summary>
    /// Pulls each last-spawn mark earlier, so timed spawns come sooner; 1.5 seconds subtracts 90.
    /// </summary>
    public static void AdvanceTimerSpawn(float inSeconds)
    {
        if (!currentManager)
            return;

        for (int i = 0; i < currentManager.TandemsToSpawn.Count; i++)
        {
            currentManager.TandemsToSpawn[i].myFrame_LastSpawn -= (inSeconds * 60);
        }
    }

    public static void CancelWaves(Wave_Tandem inTandem)
    {
        // The loop ends only when CancelWave takes the front wave out of myWaves.
        while (inTandem.myWaves.Count > 0)
        {
            inTandem.myWaves[0].CancelWave();
        }
        inTandem.activeSquads.Clear();

        currentManager.TandemsToSpawn.Remove(inTandem);
    }

    public static void CancelAllWaves()
    {
        // CancelWaves removes the tandem it is given, so index 0 moves on to the next tandem each
        // pass.
        while (currentManager.TandemsToSpawn.Count > 0)
        {
            CancelWaves(currentManager.TandemsToSpawn[0]);
        }
    }

    public static void BeginMissionWaves()
    {
        // Copies the mission tandems first so BeginWaves can run over a fixed list.
        List<Wave_Tandem> missionTandems = currentManager.TandemsToSpawn.FindAll(o => o.amMissionTandem);

        for (int i = 0; i < missionTandems.Count; i++)
        {
            BeginWaves(missionTandems[i]);
        }
    }

    public static int CountMissionWavesRemaining()
    {
        if (!currentManager)
            return 0;
        int i = 0;
        for (int j = 0; j < currentManager.TandemsToSpawn.Count; j++)
        {
            if (currentManager.TandemsToSpawn[j].amMissionTandem)
            {
                Debug.Log("<color=orange>Found Mission Tandem with Waves</color>: " + currentManager.TandemsToSpawn[j].myWaves.Count + " out of total tandems " + currentManager.TandemsToSpawn.Count + ". Waves Complete on Tandem: " + currentManager.TandemsToSpawn[j].wavesComplete);
                i += currentManager.TandemsToSpawn[j].myWaves.Count;
            }
        }
        if (i == 0)
        {
            Debug.Log("<color=red>No Mission Tandems Found! out of </color>" + currentManager.TandemsToSpawn.Count);
        }
        else
        {
            Debug.Log("<color=#00FF00>TOTAL TANDEM WAVES: </color>" + i);
        }
        return i;
    }

    public static bool NoWavesActive()
    {
        // Only the first tandem's waves are checked, not every tandem's.
        return (currentManager.SpawningPaused || currentManager.TandemsToSpawn.Count == 0 || currentManager.TandemsToSpawn[0].myWaves.Count == 0);
    }

    public static bool ReturnFactionWaveExists(Factions inFaction, bool onlyCheckCurrentRoom)
    {
        if (currentManager.SpawningPaused)
            return false;

        foreach (Wave_Tandem aTandem in currentManager.TandemsToSpawn)
        {
            // A wave counts only while it still has squads left to spawn, not while spawned units
            // are merely alive.
            if (aTandem.myWaves.Count > 0 && aTandem.myWaves[0].myFaction == inFaction
                && aTandem.myWaves[0].remainingSquads.Count > 0
                && (!onlyCheckCurrentRoom || aTandem.myWaves[0].sourceRoom == Cam_Main.currentRoom))
            {
                return true;
            }
        }
        return false;
    }

    public static void CharacterKilled(Combatant_Base inChar)
    {
        // The unit is recorded as killed before the tandem is checked, so the advance test sees
        // the updated counts.
        inChar.myWave.KillUnit(inChar);

        if (inChar.myWave.amMissionWave)
        {
            currentManager.totalMissionWaveDeaths++;
            UI_Game.UpdateKillsCounter();
        }
        // Passes true so a finished tandem leaves TandemsToSpawn at once.
        CheckAndAdvanceTandem(inChar.myWave.myTandem, true);
        Arena_Manager.WaveEnemyKilled(inChar, inChar.myWave);
    }

    /// <summary>
    /// Reverses the mission death count for a regenerated unit; a wave already advanced is not
    /// undone.
    /// </summary>
    public static void CharacterRegenerated(Combatant_Base inChar)
    {
        inChar.myWave.RegenUnit(inChar);

        if (inChar.myWave.amMissionWave)
        {
            currentManager.totalMissionWaveDeaths--;
            UI_Game.UpdateKillsCounter();
        }
    }

    /// <summary>
    /// Also refreshes spawnedUnitsStillAlive as a side effect before deciding.
    /// </summary>
    public bool CheckReadyToSpawn(Wave_Tandem inTandem)
    {
        if (SpawningPaused || inTandem.myWaves.Count == 0)
            return false;

        inTandem.spawnedUnitsStillAlive = inTandem.ReturnUnitCount();

        // Spawns if the tandem is below Arena_Manager.minimumWaveSquads and its last-spawn mark is
        // past, or no spawned units are alive, or the max allows it and the timer from
        // ReturnTimeToBeat times SpawnFrequencyMult has run out.
        return ((inTandem.activeSquads.Count < Arena_Manager.minimumWaveSquads && inTandem.myFrame_LastSpawn < Game_Manager.timeInSceneScaled) ||
            inTandem.spawnedUnitsStillAlive == 0 ||
            (inTandem.CanSpawnWithoutBreachingMax() &&
            PriteVan.ScaledTimerFrameReached(inTandem.myFrame_LastSpawn, ReturnTimeToBeat(inTandem) * inTandem.myWaves[0].SpawnFrequencyMult)));
    }

    /// <summary>
    /// The interval grows with the next squad's size: 4 members give 420, and 420 to the 0.6 is
    /// about 37.5, so about 97.5; 2 members give 210, about 84.7. An empty wave uses 420 as well.
    /// </summary>
    float ReturnTimeToBeat(Wave_Tandem inTandem)
    {
        inTandem.CalculateAndReturnUrgency();
        int aMult = 420;
        if (inTandem.myWaves.Count > 0 && inTandem.myWaves[0].remainingSquads.Count > 0)
            aMult = (inTandem.myWaves[0].remainingSquads[0].myRoster.Count * 105);
        return 60 + Mathf.Pow(aMult, 0.6f);
    }

    public static void GenerateNextSquadInTandem(Wave_Tandem inTandem)
    {
        if (inTandem.myWaves.Count == 0 || inTandem.myWaves[0].remainingSquads.Count == 0)
            return;

        // Record spawn frame and ready Squad
        Squad_Main nextSquad = inTandem.myWaves[0].ReturnNextSquadAndRemove();
        // The last-spawn mark is set once the coroutine has started, not when all units are
        // placed.
        float aUrgency = inTandem.CalculateAndReturnUrgency();

        SpawnSquad(nextSquad, aUrgency, false, inTandem);
        inTandem.myFrame_LastSpawn = Game_Manager.timeInSceneScaled;
    }

    #region Spawn Squad Directly

    public static void SpawnSquad(Squad_Main inSquad, float inSpawnUrgency, bool skipSafeguard, Wave_Tandem inTandem)
    {
        currentManager.StartCoroutine(currentManager.SpawnSquad_Coroutine(inSquad, inSpawnUrgency, skipSafeguard, inTandem));
    }

	/// <summary>
	/// Patrol parameters and a roster copy are taken up front, since the front wave and roster may
	/// change during the yields; orders are given only after every unit has been placed.
	/// </summary>
	public IEnumerator SpawnSquad_Coroutine(Squad_Main inSquad, float inSpawnUrgency, bool skipSafeguard, Wave_Tandem inTandem)
	{
		PatrolParameters myPatrols = inTandem.myWaves[0].wavePatrolParameters;
		List<Char_Data> unitsInSquad = new List<Char_Data>(inSquad.myRoster);
		yield return currentManager.StartCoroutine(currentManager.SpawnUnits_Coroutine(inSquad.myRoster, inSpawnUrgency, skipSafeguard, inTandem));
        Orders_Manager.GivePatrolOrdersToSquad(unitsInSquad, myPatrols, inTandem.alertStatus == AI_Wakeup.AlertStatus.Asleep ? Orders_Manager.OrderUrgency.Idle : Orders_Manager.OrderUrgency.Combat);
        
        Arena_Manager.WaveSquadSpawned(inSquad, inTandem);
	}

    #endregion

    #region Spawn Units Directly

    public static void SpawnUnits(HashSet<Char_Data> inUnits, float inSpawnUrgency, bool skipSafeguard, Wave_Tandem inTandem)
    {
		currentManager.StartCoroutine(currentManager.SpawnUnits_Coroutine(inUnits, inSpawnUrgency, skipSafeguard, inTandem));
    }

	public IEnumerator SpawnUnits_Coroutine(HashSet<Char_Data> inUnits, float inSpawnUrgency, bool skipSafeguard, Wave_Tandem inTandem)
	{
		// Hold Spawn Manager Lock
		spawnLock = true;

		{
			// Spawns are placed relative to the node nearest player one, or the node of the
			// player's last entrance when none is found.
			Path_Node sourceNode = Controller_Base.PlayerOne.AssignClosestNode(true);

			if (!sourceNode && Controller_Base.PlayerOne.lastEntrance)
			{
				sourceNode = Controller_Base.PlayerOne.lastEntrance.myClosestNode;
			}

			Path_Node TeamNode = null;

			Room_Point roomSpawnPoint;
			Person_Repository aRepo = null;
			List<Char_Data> spawnUnits = new List<Char_Data>(inUnits);
			// One unit per pass, 0.1 seconds apart; the loop stops if the tandem loses its waves
			// between passes.
			for (int i = 0; i < spawnUnits.Count; i++)
			{
				roomSpawnPoint = null;
				aRepo = null;
				Room_Main spawnNearRoom = null;

				// Abort early if wave becomes invalid, or character cannot spawn at all
				if (inTandem == null || inTandem.myWaves == null || inTandem.myWaves.Count == 0)
					break;

				// Ambush needs an awake wave, a player and a spawn-in animation; only units with
				// NinjaSpawn that can attack the player spawn next to them, and a failed ambush
				// falls through to normal placement.
				if (inTandem.myWaves[0].alertStatus != AI_Wakeup.AlertStatus.Asleep && Controller_Base.PlayerOne && spawnUnits[i].myCard.AnimationSet.OrOverride().SpawnIn.OrOverride())
				{
					// Ambush Spawns!
					if (inTandem.myWaves[0].targetEntrances == null || inTandem.myWaves[0].targetEntrances.Count == 0)
					{
						// Ninja Spawn!
						if (Stats_Manager.HaveTrait(spawnUnits[i], TraitList.NinjaSpawn) && Combat_Manager.FactionIsAttackable(Controller_Base.PlayerOne.myData, spawnUnits[i]))
						{
							// Target and Spawn From Player One
							if (Spawn_Manager.SpawnCharacter_Ambush(spawnUnits[i], Controller_Base.PlayerOne, ReturnValidController(spawnUnits[i].myCard)))
							{
								CheckCharacterAfterSpawn(inTandem.myWaves[0], spawnUnits[i]);
								yield return new WaitForSeconds(0.1f);
								continue;
							}
						}
					}
				}

				// De-reference spawn entrances based on inTandem faction and nearest similar repository
				if (inTandem.myWaves[0].targetEntrances != null && inTandem.myWaves[0].targetEntrances.Count > 0)
				{
					// If picking among the target entrances throws, the source room's entrances
					// are tried, and if that throws too no entrance is used.
					try
					{
						aRepo = inTandem.myWaves[0].targetEntrances.FindAll(o => o && o.EntranceCanReceiveCharacter(spawnUnits[i])).RandomElement();
					}
					catch
					{
						try
						{
							aRepo = inTandem.myWaves[0].sourceRoom.myEntrances.FindAll(o => o && o.EntranceCanReceiveCharacter(spawnUnits[i])).RandomElement();
						}
						catch
						{
							aRepo = null;
						}
					}
				}
				else if (TeamNode)
				{
					roomSpawnPoint = Spawn_Manager.ReturnUnseenNode(TeamNode);
				}
				else if (sourceNode)
				{
					// At urgency 50 or more there is a coin flip for a connected entrance; at 65
					// or more in a room larger than 30 an unseen node is tried; otherwise a
					// connected entrance is used. At urgency 70 in a size 40 room, a lost flip
					// gives an unseen node if one exists.
					if (inSpawnUrgency >= 50 && PriteVan.RandomChance(0.5f))
					{
						aRepo = Spawn_Manager.ReturnConnectedEntrance(sourceNode, skipSafeguard, spawnUnits[i]);
					}

					if (!aRepo && inSpawnUrgency >= 65 && sourceNode.myRoom.myRoomSize > 30)
					{
						roomSpawnPoint = Spawn_Manager.ReturnUnseenNode(sourceNode);
					}

					if (!aRepo && !roomSpawnPoint)
					{
						aRepo = Spawn_Manager.ReturnConnectedEntrance(sourceNode, skipSafeguard, spawnUnits[i]);
					}
				}

				// Check if no spawn location has been established and force a spawn someplace
				if (!aRepo && !roomSpawnPoint)
				{
					// Falls back to the wave's source room, then the room of the source node, then
					// the player's room, and tries a random entrance, then a random node, then a
					// random spawn point.
					spawnNearRoom = (inTandem.myWaves[0].sourceRoom ? inTandem.myWaves[0].sourceRoom : ((sourceNode ? sourceNode.myRoom : Controller_Base.PlayerOne.myRoom)));
					if (spawnNearRoom.myEntrances.Count > 0)
					{
						aRepo = spawnNearRoom.myEntrances.RandomElement();
					}

					if (!aRepo && spawnNearRoom.myNodes.Count > 0)
					{
						roomSpawnPoint = spawnNearRoom.myNodes.RandomElement();
					}

					if (!roomSpawnPoint && !aRepo && spawnNearRoom.mySpawnPoints.Length > 0)
					{
						roomSpawnPoint = spawnNearRoom.mySpawnPoints.RandomElement();
					}
				}

				// Spawn and give orders to target one way or another
				if (aRepo)
				{
					Spawn_Manager.SpawnCharacterToEntrance(spawnUnits[i], aRepo, ReturnValidController(spawnUnits[i].myCard));
				}
				else if (roomSpawnPoint)
				{
					// Room points get a random facing; the last branch lets SpawnCharacterInRoom
					// pick its own position.
					Spawn_Manager.SpawnCharacterInRoom(spawnUnits[i], roomSpawnPoint.myRoom, ReturnValidController(spawnUnits[i].myCard), true, roomSpawnPoint.myPosition, PriteVan.randFacingVect());
				}
				else if (spawnNearRoom)
				{
					Spawn_Manager.SpawnCharacterInRoom(spawnUnits[i], spawnNearRoom, ReturnValidController(spawnUnits[i].myCard));
				}


				// Do a final check to be sure character is valid, may still be invalid if something goes wrong and no spawn is available
				CheckCharacterAfterSpawn(inTandem.myWaves[0], spawnUnits[i]);
				yield return new WaitForSeconds(0.1f);
			}

		}
		// Be free spawner!
		yield return new WaitForSeconds(0.5f);
		spawnLock = false;

		yield return true;
	}

	public static Controller_Base.ControllerType ReturnValidController(StatCard_Character inType)
	{
		// Keeps the control type within 3 to 6; a default of 1 becomes 3 and 8 becomes 6.
		return (Controller_Base.ControllerType)Mathf.Clamp((int)inType.DefaultControl, 3, 6);
	}

	#endregion

	#region CHARACTER SPAWNING AND WAKE UP STUFFS

	/// <summary>
	/// Places up to totalSquads squads from the wave straight into the camera's room, all in the
	/// same frame, rather than through the timed coroutines.
	/// </summary>
	public static void EstablishSquads(WaveContainer inWave, int totalSquads)
	{
		totalSquads = Mathf.Min(totalSquads, inWave.remainingSquads.Count);

		List<Room_Point> aRoomSpawns = new List<Room_Point>(Cam_Main.currentRoom.mySpawnPoints);
		List<Spawn_Point> aRoomGuardSpawns = new List<Spawn_Point>(Cam_Main.currentRoom.GuardPoints);

		bool neverWander = true;

		PatrolPath aPath = new PatrolPath();

		// This path holds one null entry and is shared by the patrol parameters of every guarding
		// squad.
		aPath.AllPathPoints.Add(null);

		while (totalSquads > 0)
		{
			totalSquads--;

			Squad_Main nextSquad = inWave.ReturnNextSquadAndRemove();

			// Once false it stays false for later squads; the test runs after the decrement, so
			// with 3 squads and enough guard points only the first guards, and with 2 or fewer
			// none do.
			neverWander &= (totalSquads > 1 && aRoomGuardSpawns.Count > 0 && aRoomGuardSpawns.Count >= nextSquad.myRoster.Count);

			{
				Room_Point aSpawnPoint = null;

				foreach (Char_Data aChar in nextSquad.myRoster)
				{
					// Collapse the stow pile for the listed squad member
					if (inWave.alertStatus == AI_Wakeup.AlertStatus.Asleep && !Stats_Manager.HaveBehavior(aChar, BehaviorList.NeverStow))
					{
						// Sleeping waves swap held and stowed items on each member unless the
						// member has NeverStow.
						aChar.SwapHeldAndStowed();
					}

					// Decide what spot to try to place the squad at
					if (neverWander)
					{
						// Guarding squads give each member its own guard point, removed so no two
						// members share it; wandering squads pick one room point for the first
						// member and reuse it for the rest.
						aSpawnPoint = aRoomGuardSpawns.RandomElement();
						aRoomGuardSpawns.Remove(aSpawnPoint as Spawn_Point);
					}
					else if (aRoomSpawns.Count > 0 && aSpawnPoint == null)
					{
						aSpawnPoint = aRoomSpawns.RandomElement();
						aRoomSpawns.Remove(aSpawnPoint);
					}

					// Try to spawn to arranged spawn point
					if (aSpawnPoint)
					{
						Spawn_Manager.SpawnCharacterInRoom(aChar, Cam_Main.currentRoom, Controller_Base.ControllerType.NPC, false, aSpawnPoint.myPosition, aSpawnPoint.ReturnForward());
					}
					// Else force spawn in room per established spawn point
					else if (Cam_Main.currentRoom.mySpawnPoints.Length > 0)
					{
						// Without an arranged point, a position is sought around a random room
						// spawn point with random facing.
						Spawn_Manager.SpawnCharacterInRoom(aChar, Cam_Main.currentRoom, Controller_Base.ControllerType.NPC, true,
							Spawn_Manager.ReturnSpawnLocation(Cam_Main.currentRoom.mySpawnPoints.RandomElement().myPosition, 8, 10, true, true), PriteVan.randFacingVect());
					}

					// Do a final check to be sure character is valid
					// In this case, not valid means spawning somewhere invalid
					if (CheckCharacterAfterSpawn(inWave, aChar))
					{
						// Force stay at position if wait command stubbornly set
						if (neverWander)
						{
							// Guards are pinned to their point with wandering off and a move order
							// there, then the point is cleared so the next member picks a fresh
							// one.
							aChar.ReturnMyCombatant().wanderingDisabled = true;
							Orders_Manager.IssueOrder(aChar.ReturnMyCombatant(), true, Orders_Manager.OrderTypes.Move, Orders_Manager.OrderContext.None,
								Orders_Manager.OrderUrgency.Idle, Orders_Manager.OrderSource.None, aSpawnPoint.Position, aSpawnPoint.ReturnForward(), null, aSpawnPoint.myRoom, true, true);
							aSpawnPoint = null;
						}
					}
				}

				// Force final loiter point for squad
				if (aSpawnPoint)
				{
					List<PatrolPath> followPath;

					if (!neverWander)
					{
						followPath = Cam_Main.currentRoom.PatrolPaths;
					}
					else
					{
						followPath = new List<PatrolPath>();
						followPath.Add(aPath);
					}

					PatrolParameters patrols = PatrolParameters.CreateParamsWithPath(followPath, !neverWander, neverWander);
					patrols.NeverWander = neverWander;
					Orders_Manager.GivePatrolOrdersToSquad(nextSquad, patrols, inWave.alertStatus == AI_Wakeup.AlertStatus.Asleep ? Orders_Manager.OrderUrgency.Idle : Orders_Manager.OrderUrgency.Combat);
				}
			}
		}
	}

	/// <summary>
	/// Returns false and queues the unit for retry when no combatant exists after spawning;
	/// otherwise applies the wave's alert and tracking settings.
	/// </summary>
	public static bool CheckCharacterAfterSpawn(WaveContainer inWave, Char_Data inData)
	{
		// Check if character is dead or something when spawn finalized
		if (!inData.ReturnMyCombatant())
		{
			inWave.myTandem.failedSpawnCharacters.Add(inData);
			Debug.Log("<color=red>Wave_Manager - Unit " + inData.myName + " failed to spawn!</color>");
			return false;
		}

		// Wake Sleeping Squads
		if (inWave.alertStatus != AI_Wakeup.AlertStatus.Asleep)
		{
			inData.mySquad.WakeUp();
		}

		// Seek Player if Asked To
		if (inWave.alertStatus == AI_Wakeup.AlertStatus.Combat)
		{
			Controller_Base.SeekTarget(inData.ReturnMyCombatant().myController);
		}

		// Set controller awareness from wave alert state
		Controller_Base.SetAlertStatus(inData.ReturnMyCombatant().myController, inWave.alertStatus);
		// These flags are only ever turned on here, never cleared.
		inData.ReturnMyCombatant().myController.alwaysAware |= inWave.HeatseekTargets;
		inData.ReturnMyCombatant().myController.alwaysApproachUnseen |= inWave.HeatseekTargets;

		// Link newly spawned character to ChatterBox (if applicable)
		if (inWave.spawnChatter != null)
		{
			SpawnChatter_Action.LinkCharToSpawnChatter(inData.ReturnMyCombatant(), inWave.spawnChatter);
			// Cleared after use, so only the first unit that spawns successfully is linked to the
			// chatter.
			inWave.spawnChatter = null;
		}

		Arena_Manager.WaveEnemySpawned(inData.ReturnMyCombatant(), inWave);

		// Do all final checks for tracking enemy on spawn
		inWave.FinalizeUnitCreated(inData.ReturnMyCombatant());
		return true;

	}

	/// <summary>
	/// Skipped while a spawn coroutine holds the lock; the set drops duplicate entries and the list
	/// is emptied first so fresh failures can be collected.
	/// </summary>
	public static void GenerateFailedCharacters(Wave_Tandem inTandem)
	{
		if (currentManager.spawnLock)
			return;

		Debug.Log("Failed Spawn Re-Attempt..." + inTandem.failedSpawnCharacters.Count);

		HashSet<Char_Data> retryList = new HashSet<Char_Data>(inTandem.failedSpawnCharacters);
		inTandem.failedSpawnCharacters.Clear();

		// Passes true for skipSafeguard, which SpawnUnits_Coroutine hands to
		// ReturnConnectedEntrance.
		SpawnUnits(retryList, inTandem.CalculateAndReturnUrgency(), true, inTandem);

		// Check that the spawn went through OK
		if (inTandem.failedSpawnCharacters.Count > 0)
		{
			Debug.LogWarning("<color=red>WARNING!!</color> Retry-Spawner failed to spawn <color=white>" + (retryList.Count - inTandem.failedSpawnCharacters.Count) + " of " + retryList.Count + " units</color> just now. Might be Soldats without somewhere to spawn? ");
		}
	}

	#endregion
}
