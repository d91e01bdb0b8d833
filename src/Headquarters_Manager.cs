/*
 * Drives the headquarters scene of the arena career. On load it reads the career's world-change
 * records to unlock or hide base features, picks where the player squad appears, settles deaths
 * from the last stage, and places hirelings and recruits. A static currentManager, set in Awake,
 * lets the many static menu callbacks reach the scene's serialized spawn points, choppers and
 * NPCs. Start runs EnterHQ once, and the first LateUpdate finishes setup with EnterHQ_PostUpdate
 * and then disables the component. The remaining methods handle hiring and firing staff, the
 * doctor's revival and haircut menus, vendors, stage launch and the phone's progress hints, and
 * most of them charge the career through Market_Main before acting.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Headquarters_Manager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake. The static handlers below (SendHirelingToActivity, ResurrectHireling,
    /// LaunchLevel, NewArenaHint and others) read this scene's fields through it.
    /// </summary>
    public static Headquarters_Manager currentManager;
    [FMODUnity.EventRef]
    public string myMusic;

    public Person_Repository PlayerSpawn_Start;
    public Room_Point PlayerSpawn_EndMission;
    [Space(20)]
    public Person_Repository PlayerSpawn_NewGame;
    /// <summary>
    /// PlayerSpawn_NewGame, PlayerSpawn_Outside and PlayerSpawn_Outside_Van each take the whole
    /// core squad for the NewGame, BusStop and Van start locations. With more than one core
    /// character, the extras all go to this single repository.
    /// </summary>
    public Person_Repository PlayerSpawn_Outside;
    public Person_Repository PlayerSpawn_Outside_Van;
    /// <summary>
    /// Enabled and started by EnterHQ when the squad arrives at the helipad with an active chopper.
    /// </summary>
    public Cutscene.Cutscene_Instance Cutscene_HeliReturn;
    /// <summary>
    /// Spawn repositories for the Hub location. Core character i goes to entry i, capped at the
    /// last entry. Destroyed entries are pruned on each EnterHQ.
    /// </summary>
    public List<Person_Repository> PlayerSpawn_Inside;

    public List<Person_Repository> PlayerSpawn_Died = new List<Person_Repository>();
    /// <summary>
    /// The three StageEnd values come from the previous arena stage card; the others are forced by
    /// progress records. EnterHQ maps each value to the spawn repositories listed in this class.
    /// </summary>
    public enum StartLocation { Helipad = 0, BusStop = 1, SleeperBed = 2, Medbay = 3, Car_Doc = 4, Van = 5, Hub = 100, NewGame = 101}

    /// <summary>
    /// Paired by index with the RescuePilot, RescueChef and RescueFence records in EnterHQ. An
    /// entry is shown when its record is set, and the highest-index shown entry becomes
    /// currentChopper.
    /// </summary>
    public List<Headquarters_ArenaChopper> Helicopter;
    /// <summary>
    /// Respawn_SquadLived serves the Helipad location, Respawn_Sleeper serves SleeperBed and
    /// Respawn_Car_Doc serves Car_Doc. Each takes the whole core squad.
    /// </summary>
    public Person_Repository Respawn_SquadLived, Respawn_Sleeper, Respawn_Car_Doc;
    /// <summary>
    /// Respawn_PlayerDied feeds the Medbay location the same way PlayerSpawn_Inside feeds Hub.
    /// Respawn_HirelingDied is paired by index with chars_Stored after missing, disabled and
    /// inactive entries are pruned, so dropping one entry shifts every later pairing.
    /// </summary>
    public List<Person_Repository> Respawn_PlayerDied, Respawn_HirelingDied;

    /// <summary>
    /// Where ResurrectHireling recreates a revived hireling that has no combatant in the scene.
    /// </summary>
    public Person_Repository Respawn_HirelingRecover;

    /// <summary>
    /// Toggle_LightsOn and Toggle_MessCleaned are set from the LightsOn and CleanUp records on
    /// every EnterHQ. Either one may be left unassigned.
    /// </summary>
    public Toggleable_Main Toggle_LightsOn, Toggle_MessCleaned, Toggle_SleeperBed;
    /// <summary>
    /// Until LightsOn is recorded, EnterHQ clears each door's myLinkedEntrance for this scene.
    /// </summary>
    public List<Entrance_Base> Lock_LightsOnDoors;
    /// <summary>
    /// EnterHQ despawns these while RescueChef is recorded and HubComputers is not.
    /// </summary>
    public List<Entrance_Base> StreetNPCSpawners;

    /// <summary>
    /// Gathered from the whole scene on each EnterHQ. Before CleanUp is recorded, every one is
    /// switched off along with its buy interaction's object lists.
    /// </summary>
    private Headquarters_Upgradeable[] allUpgradeables;
    /// <summary>
    /// The first purpose (index 0) of each one gates access. Warchests open with FirstSleeper.
    /// Workbenches need BaseSecure and then RescueChef. Armor painters need BaseSecure and then
    /// RescuePilot.
    /// </summary>
    public List<Interactive_Main> allWarchests, allWorkbenches, allArmorPainters;
    public Room_Main[] SpawnableRooms = new Room_Main[0];
    [Space(20)]
    public List<Room_Point> SpawnablePoints_Hirelings = new List<Room_Point>();
    public List<Person_Repository> SpawnableVehicles_Hirelings = new List<Person_Repository>();
    /// <summary>
    /// The recruit lists are passed to SpawnHirelingIntoBase directly. Each point used, and each
    /// entry whose exact type is Vehicle_Base, is removed from these fields for as long as the
    /// component lives.
    /// </summary>
    public List<Room_Point> SpawnablePoints_Recruits = new List<Room_Point>();
    public List<Person_Repository> SpawnableVehicles_Recruits = new List<Person_Repository>();

    public Target_Object StageSelect_Bus;
    [Space(20)]
    public Interactive_Main BusStopSign;
    /// <summary>
    /// Opened by Event_LevelSelect when the camera's room name contains Gym.
    /// </summary>
    public StatCard_Stage_Arena SleeperStage;
    [Space(20)]
    public Char_DataAssigner PhoneNPC;
    /// <summary>
    /// Narrates the recruit pool reset in ResetRecruitPool.
    /// </summary>
    public Char_DataAssigner BossmanNPC;
    /// <summary>
    /// The phone interaction. EnterHQ sets its completion action to NewArenaHint.
    /// </summary>
    public Interactive_Main PhoneHelper;

    /// <summary>
    /// Reset on each EnterHQ. It stays null when no rescue record enables a chopper.
    /// </summary>
    Headquarters_ArenaChopper currentChopper;
    /// <summary>
    /// True between the MentionDoc and HubComputers records. While it is set, the phone only plays
    /// the empty-line message.
    /// </summary>
    bool phoneUnavailable;

    /// <summary>
    /// Checked by UpgradeUnlocked against progress records and the stage type.
    /// </summary>
    public enum ArenaStageUpgrades { WarchestAccess, SummonMinions }

    /// <summary>
    /// Awake runs before Start for objects loaded with the scene, so the static reference exists
    /// before EnterHQ and any later handler uses it.
    /// </summary>
    private void Awake()
    {
        currentManager = this;
    }

    private void Start()
    {
        // Without a career, no progress record can be read. The component disables itself, which
        // also keeps LateUpdate from ever running EnterHQ_PostUpdate.
        if (Game_Manager.currentCareer == null)
        {
            Debug.LogWarning("No Career! Maybe Data Assigner wasn't given a Player Controller?");
            enabled = false;
            return;
        }

        EnterHQ();
    }

    /// <summary>
    /// Runs once, after the first frame's updates. It applies the post-setup locks and then turns
    /// the component off.
    /// </summary>
    private void LateUpdate()
    {
        EnterHQ_PostUpdate();
        enabled = false;
    }

    public static void ReturnToHQ()
    {
        // Only the core characters are applied, without favorites, before the headquarters scene
        // is loaded with a side wipe.
        Career_Data.ApplySquad(new List<Char_Data>(Game_Manager.currentCareer.chars_Core));
        Game_Manager.GameTransitions.LoadScene("Arena_HQ", Transitions_Main.TransitionType.WipeSide);
    }

    /// <summary>
    /// Rebuilds the base from the career records in a fixed order: squad reset, feature unlocks,
    /// choppers, starter gear, spawn location, core squad placement, music, hireling deaths and
    /// level-ups, then hireling and recruit placement. Favorites are placed from the player's
    /// current repository, so the core squad must be placed first.
    /// </summary>
    public void EnterHQ()
    {
        Career_Data.RefreshSquad();
        // A new list is passed, so chars_Core itself is not handed to ApplySquad.
        Career_Data.ApplySquad(new List<Char_Data>(Game_Manager.currentCareer.chars_Core));
        phoneUnavailable = Career_Data.CheckWorldChangeRecord(Arena_Manager.ArenaProgress.MentionDoc) && !Career_Data.CheckWorldChangeRecord(Arena_Manager.ArenaProgress.HubComputers);
        // Unity's overloaded bool test drops destroyed or unassigned entries before they are
        // indexed below.
        PlayerSpawn_Inside.RemoveAll(o => !o);
        Respawn_PlayerDied.RemoveAll(o => !o);
        // Disabled hireling respawns are dropped as well. This compacts the list before its
        // indices are paired with chars_Stored.
        Respawn_HirelingDied.RemoveAll(o => !o || !o.isActiveAndEnabled);
        if (Toggle_LightsOn)
            Toggle_LightsOn.SetState(Career_Data.CheckWorldChangeRecord(Arena_Manager.ArenaProgress.LightsOn));
        if (Toggle_MessCleaned)
            Toggle_MessCleaned.SetState(Career_Data.CheckWorldChangeRecord(Arena_Manager.ArenaProgress.CleanUp));
        if (!Career_Data.CheckWorldChangeRecord(Arena_Manager.ArenaProgress.LightsOn.ToString()))
            for (int i = 0; i < Lock_LightsOnDoors.Count; ++i)
                Lock_LightsOnDoors[i].myLinkedEntrance = null;
        // Searched for each visit, so every upgradeable in the loaded scene is covered.
        allUpgradeables = FindObjectsOfType<Headquarters_Upgradeable>();
        for (int i = 0; i < allUpgradeables.Length; ++i)
        {
            if (!allUpgradeables[i])
                continue;
            // Before CleanUp nothing can be bought. The purpose is ended, the interaction and the
            // upgradeable are disabled, and every object in the enabled, disabled and locked lists
            // is hidden, so no upgrade state shows.
            if (!Career_Data.CheckWorldChangeRecord(Arena_Manager.ArenaProgress.CleanUp))
            {
                allUpgradeables[i].myBuyInteract.EndPurpose();
                allUpgradeables[i].myBuyInteract.enabled = false;
                allUpgradeables[i].enabled = false;
                for (int l = 0; l < allUpgradeables[i].myBuyInteract.EnabledObjects.Count; ++l)
                    if (allUpgradeables[i].myBuyInteract.EnabledObjects[l])
                        allUpgradeables[i].myBuyInteract.EnabledObjects[l].SetActive(false);
                for (int l = 0; l < allUpgradeables[i].myBuyInteract.DisabledObjects.Count; ++l)
                    if (allUpgradeables[i].myBuyInteract.DisabledObjects[l])
                        allUpgradeables[i].myBuyInteract.DisabledObjects[l].SetActive(false);
                for (int l = 0; l < allUpgradeables[i].myBuyInteract.LockedPurposeObjects.Count; ++l)
                    if (allUpgradeables[i].myBuyInteract.LockedPurposeObjects[l])
                        allUpgradeables[i].myBuyInteract.LockedPurposeObjects[l].SetActive(false);
            }
        }
        // Cleared first, so currentChopper stays null when no rescue record is set and the static
        // returningDudes list starts empty each visit.
        currentChopper = null;
        Headquarters_ArenaChopper.returningDudes.Clear();
        // Helicopter[i] is paired with the i-th record in this array.
        var helipadProgress = new string[] { Arena_Manager.ArenaProgress.RescuePilot.ToString(), Arena_Manager.ArenaProgress.RescueChef.ToString(), Arena_Manager.ArenaProgress.RescueFence.ToString() };
        // Later indices overwrite earlier ones. With RescuePilot and RescueChef both recorded,
        // Helicopter[0] and Helicopter[1] are activated and Helicopter[1] becomes currentChopper.
        for (int i = 0; i < Helicopter.Count; ++i)
        {
            if (Career_Data.CheckWorldChangeRecord(helipadProgress[i]))
            {
                Helicopter[i].gameObject.SetActive(true);
                currentChopper = Helicopter[i];
            }
        }
        // Every chopper except currentChopper is despawned unless it is already despawning,
        // including ones just activated above. In the example, only Helicopter[1] stays.
        for (int i = 0; i < Helicopter.Count; ++i)
        {
            if (!Helicopter[i].AmDespawning && Helicopter[i] != currentChopper)
                Helicopter[i].DeSpawn();
        }

        // Each warchest's first purpose stays locked until FirstSleeper is recorded.
        for (int i = 0; i < allWarchests.Count; ++i)
        {
            if (allWarchests[i])
                allWarchests[i].allPurposes[0].SetLockedStatus(!Career_Data.CheckWorldChangeRecord(Arena_Manager.ArenaProgress.FirstSleeper));
        }

        // One-time warchest fill. It runs only after SleeperPower and before the FillWarchest
        // record. That record is set before the items are added, so later visits skip this block.
        if (Career_Data.CheckWorldChangeRecord(Arena_Manager.ArenaProgress.SleeperPower) && !Career_Data.CheckWorldChangeRecord("FillWarchest"))
        {
            Market_Main.DefineItemListsByTier();
            List<Item_Data> finalStarterGear = new List<Item_Data>();
            var starterWeapons = StatCard_Base.ReturnCardByName<StatCard_Loadout>("Warchest_Weapons", "Arena");
            var starterGear = StatCard_Base.ReturnCardByName<StatCard_Loadout_Wardrobe>("Warchest_Outfits", "Arena");
            finalStarterGear.AddRange(starterWeapons.SpawnMyWeapons<Item_Data>());
            finalStarterGear.AddRange(starterGear.SpawnMyGear<Item_Data>());
            // Extra origin gear comes only from the first core character, chars_Core[0]. Null
            // entries in an origin's weapon or gear lists are skipped.
            for (int i = 0; i < Game_Manager.currentCareer.chars_Core[0].myOrigins.Count; ++i)
            {
                foreach (var weapon in Game_Manager.currentCareer.chars_Core[0].myOrigins[i].WarchestStarterWeapons)
                {
                    if (!weapon)
                        continue;
                    finalStarterGear.Add(weapon.GenerateMe());
                    Debug.Log(weapon.name);
                }
                foreach (var armor in Game_Manager.currentCareer.chars_Core[0].myOrigins[i].WarchestStarterGear)
                {
                    if (!armor)
                        continue;
                    finalStarterGear.Add(armor.GenerateMe());
                }
            }
            Career_Data.UpdateWorldChangeRecord("FillWarchest", PriteVan.BoolOps.True);
            // Each generated item is marked as starter gear before it is added to the warchest.
            for (int i = 0; i < finalStarterGear.Count; ++i)
            {
                finalStarterGear[i].SetAsStarterGear();
                Game_Manager.currentCareer.myWarchest.AddItem(finalStarterGear[i]);
            }
        }
        // Before BaseSecure, each workbench's purpose is ended outright. Afterwards its first
        // purpose stays locked until RescueChef. The armor painters below follow the same pattern
        // with RescuePilot.
        for (int i = 0; i < allWorkbenches.Count; ++i)
        {
            if (allWorkbenches[i])
            {
                if (!Career_Data.CheckWorldChangeRecord(Arena_Manager.ArenaProgress.BaseSecure))
                {
                    allWorkbenches[i].EndPurpose();
                }
                else
                {
                    allWorkbenches[i].allPurposes[0].SetLockedStatus(!Career_Data.CheckWorldChangeRecord(Arena_Manager.ArenaProgress.RescueChef));
                }
            }
        }
        for (int i = 0; i < allArmorPainters.Count; ++i)
        {
            if (allArmorPainters[i])
            {
                if (!Career_Data.CheckWorldChangeRecord(Arena_Manager.ArenaProgress.BaseSecure.ToString()))
                {
                    allArmorPainters[i].EndPurpose();
                }
                else
                {
                    allArmorPainters[i].allPurposes[0].SetLockedStatus(!Career_Data.CheckWorldChangeRecord(Arena_Manager.ArenaProgress.RescuePilot));
                }
            }
        }

        // Using the phone runs NewArenaHint. Once UsedPhone is recorded, the quest icon is cleared
        // on every entry.
        PhoneHelper.CompletionAction = NewArenaHint;
        if (Career_Data.CheckWorldChangeRecord(Arena_Manager.ArenaProgress.UsedPhone))
        {
            PhoneHelper.allPurposes[0].Icon = null;
            PhoneHelper.RemoveQuestIcon();
        }
        // Street NPCs are despawned in the window between RescueChef and HubComputers.
        if (Career_Data.CheckWorldChangeRecord(Arena_Manager.ArenaProgress.RescueChef) && !Career_Data.CheckWorldChangeRecord(Arena_Manager.ArenaProgress.HubComputers))
            for (int i = 0; i < StreetNPCSpawners.Count; ++i)
                StreetNPCSpawners[i].DeSpawn();
        // A fake death on the previous stage skips the casualty wounds and the hireling deaths
        // below.
        bool bossmanDeathIsFake = Stage_Manager.previousStage && (Stage_Manager.previousStage as StatCard_Stage_Arena).DeathIsFake;
        // Takes the first matching case. A missing NewGameIntro gives NewGame and a missing
        // LightsOn gives BusStop. No stage data or previous stage gives Hub. If the player
        // (chars_Core[0]) is among the casualties, the stage's StageEnd_Die is used. Otherwise
        // Victory picks StageEnd_Win and any other result picks StageEnd_Quit.
        StartLocation playerLocation =
            !Career_Data.CheckWorldChangeRecord(Arena_Manager.ArenaProgress.NewGameIntro) ? StartLocation.NewGame :
            !Career_Data.CheckWorldChangeRecord(Arena_Manager.ArenaProgress.LightsOn) ? StartLocation.BusStop :
            (Stage_Manager.lastStageData == null || !Stage_Manager.previousStage) ? StartLocation.Hub :
            Stage_Manager.lastStageData.StageCasualties.Contains(Game_Manager.currentCareer.chars_Core[0].myUniqueID) ? (Stage_Manager.previousStage as StatCard_Stage_Arena).StageEnd_Die :
            (Stage_Manager.lastStageData.completion == StageCompletion.Victory ? (Stage_Manager.previousStage as StatCard_Stage_Arena).StageEnd_Win : (Stage_Manager.previousStage as StatCard_Stage_Arena).StageEnd_Quit);
        // A rescued but ungreeted pilot overrides every choice above with the helipad.
        if (Career_Data.CheckWorldChangeRecord(Arena_Manager.ArenaProgress.RescuePilot) && !Career_Data.CheckWorldChangeRecord(Arena_Manager.ArenaProgress.GreetPilot))
            playerLocation = StartLocation.Helipad;
        // Core characters are placed in turn. Character i uses allowed repository i, capped at the
        // last one, so three core characters with two Hub spawns use indices 0, 1, 1.
        for (int i = 0; i < Game_Manager.currentCareer.chars_Core.Count; ++i)
        {
            List<Person_Repository> allowedRepositories = new List<Person_Repository>();
            if (playerLocation == StartLocation.NewGame)
                allowedRepositories.Add(PlayerSpawn_NewGame);
            else if (playerLocation == StartLocation.BusStop)
                allowedRepositories.Add(PlayerSpawn_Outside);
            else if (playerLocation == StartLocation.Van)
                allowedRepositories.Add(PlayerSpawn_Outside_Van);
            else if (playerLocation == StartLocation.Hub)
                allowedRepositories.AddRange(PlayerSpawn_Inside);
            else if (playerLocation == StartLocation.Medbay)
                allowedRepositories.AddRange(Respawn_PlayerDied);
            else if (playerLocation == StartLocation.Helipad)
                allowedRepositories.Add(Respawn_SquadLived);
            else if (playerLocation == StartLocation.SleeperBed)
                allowedRepositories.Add(Respawn_Sleeper);
            else if (playerLocation == StartLocation.Car_Doc)
                allowedRepositories.Add(Respawn_Car_Doc);

            // Characters are fully refreshed when arriving at the medbay or sleeper bed, or when
            // they died in the last stage.
            if (playerLocation == StartLocation.Medbay || playerLocation == StartLocation.SleeperBed
                || (Stage_Manager.lastStageData != null && Stage_Manager.lastStageData.StageCasualties.Contains(Game_Manager.currentCareer.chars_Core[i].myUniqueID)))
                Career_Data.RefreshCharacter(Game_Manager.currentCareer.chars_Core[i], true);
            // An existing combatant is reused. Otherwise a player-controlled one is created in the
            // chosen repository's room, at the origin, before being given to that repository
            // below.
            var activeCharacter = Game_Manager.currentCareer.chars_Core[i].ReturnMyCombatant();
            if (activeCharacter is null)
                activeCharacter = Combatant_Base.CreateCombatant(Game_Manager.currentCareer.chars_Core[i], allowedRepositories[Mathf.Min(i, allowedRepositories.Count - 1)].myRoom,
                    Controller_Base.ControllerType.Player, Vector3.zero, Quaternion.identity);
            var chosenCharacter = activeCharacter;
            // Any entrance the character is using is cancelled before the repository takes it.
            if (chosenCharacter.currentEntrance)
                chosenCharacter.currentEntrance.CancelUse(Controller_Base.PlayerOne, false);
            allowedRepositories[Mathf.Min(i, allowedRepositories.Count - 1)].GiveCharacterToMe(chosenCharacter);
            chosenCharacter.MakeUnbreakable();
            // Casualties of a real death get two rounds of random starter wounds, blunt then
            // slashing, each called with 20, on top of the refresh above.
            if (!bossmanDeathIsFake && Stage_Manager.lastStageData != null && Stage_Manager.lastStageData.StageCasualties.Contains(Game_Manager.currentCareer.chars_Core[i].myUniqueID))
            {
                Wounds_System.ApplyRandomStarterWounds(Game_Manager.currentCareer.chars_Core[i].ReturnMyCombatant(), 20, DamageType.Blunt, false);
                Wounds_System.ApplyRandomStarterWounds(Game_Manager.currentCareer.chars_Core[i].ReturnMyCombatant(), 20, DamageType.Slashing, false);
            }

            // With an active chopper at the helipad, each core character is queued as a returning
            // passenger, and the chopper arrival and return cutscene are started. This happens
            // once per core character.
            if (currentChopper && playerLocation == StartLocation.Helipad)
            {
                Headquarters_ArenaChopper.returningDudes.Add(Game_Manager.currentCareer.chars_Core[i]);
                currentChopper.BeginChopperArrive();
                Cutscene_HeliReturn.enabled = true;
                Cutscene_HeliReturn.BeginCutscene();
            }
        }
        // The default track depends on BaseSecure. It plays only on arrival at Hub, Medbay or
        // SleeperBed; any other arrival stops the music track.
        Stage_Manager.currentManager.defaultMusic = Career_Data.CheckWorldChangeRecord(Arena_Manager.ArenaProgress.BaseSecure) ? "event:/Music/Lanterex/HQ" : "event:/Music/Renlanex/Hidden";
        if (playerLocation == StartLocation.Hub || playerLocation == StartLocation.Medbay || playerLocation == StartLocation.SleeperBed)
            Music_Manager.PlayTrack(Stage_Manager.currentManager.defaultMusic, Music_Manager.TrackTypes.Music, 1);
        else
            Music_Manager.StopTrack(Music_Manager.TrackTypes.Music);
        // Clone space is Value_Med_Clone minus the non-null stored hirelings. Each condemned
        // character still on the hired list is killed, with the flag true while space remains.
        // With capacity 3 and one stored hireling, three condemned hirelings get true, true,
        // false. Condemned characters that are not hired are skipped.
        if (!bossmanDeathIsFake && Game_Manager.currentCareer.chars_Condemned.Count > 0)
        {
            int resSpacesLeft = Game_Manager.currentCareer.arenaStats.Value_Med_Clone;
            resSpacesLeft -= Game_Manager.currentCareer.chars_Stored.FindAll(o => o != null).Count;
            foreach (Char_Data recruit in Game_Manager.currentCareer.chars_Condemned)
            {
                if (Game_Manager.currentCareer.chars_Hired.Contains(recruit))
                {
                    Career_Data.Hireling_KillMe(recruit, resSpacesLeft > 0);
                    --resSpacesLeft;
                }
            }
        }
        // The list is cleared even when the death was fake, which spares those characters.
        Game_Manager.currentCareer.chars_Condemned.Clear();
        // The set removes duplicates across the hired, stored and dead lists, so each NPC is
        // checked for a level-up once.
        HashSet<Char_Data> allNPCs = new HashSet<Char_Data>();
        allNPCs.UnionWith(Game_Manager.currentCareer.chars_Hired);
        allNPCs.UnionWith(Game_Manager.currentCareer.chars_Stored);
        allNPCs.UnionWith(Game_Manager.currentCareer.chars_Died);
        int xpCap = Stage_Manager.ReturnNPC_XP_Cap();
        foreach (Char_Data recruit in allNPCs)
        {
            if (recruit != null)
                recruit.CheckHirelingLevelUp(XP.Types.Generic, xpCap, NPCsAtLevelCap.Contains(recruit));
        }
        // Emptied after the checks, so the level-cap marks apply only to this pass.
        NPCsAtLevelCap.Clear();
        // Stored hireling i is recreated at Respawn_HirelingDied[i] when that spawn is active.
        // Stored characters past the list's length are not placed here.
        for (int i = 0; i < Game_Manager.currentCareer.chars_Stored.Count; ++i)
            if (Game_Manager.currentCareer.chars_Stored[i] != null && Respawn_HirelingDied.Count > i && Respawn_HirelingDied.Count > i
                && Respawn_HirelingDied[i] != null && Respawn_HirelingDied[i].gameObject.activeSelf)
                RespawnHireling(Game_Manager.currentCareer.chars_Stored[i], Respawn_HirelingDied[i]);

        // Filtered copies, so placements below shrink these local lists and not the serialized
        // fields.
        List<Person_Repository> possibleHirelingVehicles = new List<Person_Repository>(SpawnableVehicles_Hirelings.FindAll(o => o && o.gameObject && o.gameObject.activeSelf));
        List<Room_Point> possibleHirelingPoints = new List<Room_Point>(SpawnablePoints_Hirelings.FindAll(o => o && o.gameObject && o.gameObject.activeSelf));
        // Favorites return with the squad only after a stage that ends at the helipad or the van.
        // Each one is put into the player's current repository, counted as a returning passenger
        // at the helipad, and then ordered off to an idle spot.
        if (Stage_Manager.lastStageData != null)
            if (playerLocation == StartLocation.Helipad || playerLocation == StartLocation.Van)
            {
                foreach (Char_Data recruit in Game_Manager.currentCareer.chars_Favorites)
                {
                    if (playerLocation == StartLocation.Helipad)
                        Headquarters_ArenaChopper.returningDudes.Add(recruit);
                    SpawnHirelingIntoBase(recruit, new List<Person_Repository> { Game_Manager.currentCareer.chars_Core[0].ReturnMyCombatant().currentRepository },
                        null, NPC_Area.InteractTypes.Hireling, NPC_Area.InteractEvents.NONE);
                    SendHirelingToActivity(recruit.ReturnMyCombatant(), possibleHirelingVehicles);
                }
            }

        // Hirelings and recruits populate the base only after RescuePilot. Hired characters that
        // already have a combatant, such as the favorites above, are skipped. Placement stops at
        // the first failure, once both filtered lists are empty.
        if (Career_Data.CheckWorldChangeRecord(Arena_Manager.ArenaProgress.RescuePilot))
        {
            for (int i = 0; i < Game_Manager.currentCareer.chars_Hired.Count; ++i)
            {
                if (!Game_Manager.currentCareer.chars_Hired[i].ReturnMyCombatant())
                    if (!SpawnHirelingIntoBase(Game_Manager.currentCareer.chars_Hired[i], possibleHirelingVehicles, possibleHirelingPoints,
                        NPC_Area.InteractTypes.Hireling, NPC_Area.InteractEvents.NONE))
                    {
                        Debug.LogWarning("<color=red>Failed to place Hireling into HQ - no vehicles or points remaining!</color>");
                        break;
                    }
            }
            // Recruits draw from the serialized recruit lists directly. Placement stops once both
            // lists are empty.
            for (int i = 0; i < Game_Manager.currentCareer.chars_ForSale.Count; ++i)
            {
                if (!SpawnHirelingIntoBase(Game_Manager.currentCareer.chars_ForSale[i], SpawnableVehicles_Recruits,
                    SpawnablePoints_Recruits, NPC_Area.InteractTypes.Recruit, NPC_Area.InteractEvents.Recruit))
                {
                    Debug.LogWarning("<color=red>Failed to place Recruit into Lobby - no vehicles or points remaining!</color>");
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Creates an NPC combatant for inDude at a random repository or point, and returns false only
    /// when both lists are null or empty. With both available, a repository is chosen 70% of the
    /// time; with only one available, that one is used. The caller's lists are modified.
    /// </summary>
    public static bool SpawnHirelingIntoBase(Char_Data inDude, List<Person_Repository> inOriginalRepositories, List<Room_Point> inOriginalPoints,
        NPC_Area.InteractTypes inType, NPC_Area.InteractEvents inUseEvent)
    {
        if ((inOriginalRepositories?.Count ?? 0) + (inOriginalPoints?.Count ?? 0) == 0)
            return false;

        Person_Repository chosenRepository = null;
        Room_Point chosenPoint = null;
        World_Object newHireling = null;
        if (inOriginalRepositories != null && inOriginalRepositories.Count > 0
            && (inOriginalPoints == null || inOriginalPoints.Count == 0 || PriteVan.RandomChance(0.7f)))
        {
            chosenRepository = PriteVan.RandomElement(inOriginalRepositories);
            newHireling = chosenRepository;
            // Exact type check, so subclasses of Vehicle_Base and other repositories stay in the
            // list and can be chosen again.
            if (chosenRepository.GetType() == typeof(Vehicle_Base))
                inOriginalRepositories.Remove(chosenRepository);
        }
        else if (inOriginalPoints != null && inOriginalPoints.Count > 0)
        {
            chosenPoint = PriteVan.RandomElement(inOriginalPoints);
            newHireling = chosenPoint;
            // A used point is always removed, so each point holds at most one character per list.
            inOriginalPoints.Remove(chosenPoint);
        }

        // Created 700 units above the target with a random facing. For a point, that position is
        // then replaced by a spawn location found near the point.
        Combatant_Base activeHireling = Combatant_Base.CreateCombatant(inDude, newHireling.myRoom,
            Controller_Base.ControllerType.NPC, newHireling.transform.position + Vector3.up * 700, PriteVan.randFacingRotation());
        // Base hirelings may wander. NPC_Area receives the interaction type (hireling or recruit)
        // and the use event chosen by the caller.
        activeHireling.wanderingDisabled = false;
        activeHireling.MakeUnbreakable();
        NPC_Area.AssignNewArea(activeHireling, inType, inUseEvent);
        if (chosenRepository)
            chosenRepository.GiveCharacterToMe(activeHireling);
        else if (chosenPoint)
            activeHireling.myTransform.position = Spawn_Manager.ReturnSpawnLocation(chosenPoint.transform.position, 1, 30, true, true);
        return true;
    }

    /// <summary>
    /// Recreates a hireling as an unbreakable NPC and hands it to inSpawn. Unlike
    /// SpawnHirelingIntoBase, it leaves wandering and the NPC area untouched.
    /// </summary>
    private static void RespawnHireling(Char_Data inDude, Person_Repository inSpawn)
    {
        Combatant_Base activeHireling = Combatant_Base.CreateCombatant(inDude, inSpawn.myRoom,
            Controller_Base.ControllerType.NPC, inSpawn.transform.position + Vector3.up * 700, PriteVan.randFacingRotation());
        activeHireling.MakeUnbreakable();
        inSpawn.GiveCharacterToMe(activeHireling);
    }

    /// <summary>
    /// Offers only active, unoccupied hireling vehicles, in a new list so the pick does not change
    /// the field.
    /// </summary>
    public void SendHirelingToActivity(Combatant_Base inDude)
    {
        SendHirelingToActivity(inDude, new List<Person_Repository>(SpawnableVehicles_Hirelings.FindAll(o => o && o.gameObject && o.gameObject.activeSelf && !o.HaveOccupants())));
    }
    /// <summary>
    /// Sends inDude toward an idle spot. With 75% chance it picks an unoccupied vehicle from
    /// possibleVehicles and removes it from that list, so repeated calls on one list spread
    /// characters out. Otherwise it picks a random hireling point, which is not removed and may be
    /// shared.
    /// </summary>
    public void SendHirelingToActivity(Combatant_Base inDude, List<Person_Repository> possibleVehicles)
    {
        Room_Point chosenPoint = null;
        Person_Repository chosenRep = null;
        // Occupancy may have changed since the list was built, so occupied vehicles are dropped
        // first.
        possibleVehicles.RemoveAll(o => o.HaveOccupants());
        if (PriteVan.RandomChance(0.75f) && possibleVehicles.Count > 0)
        {
            chosenRep = PriteVan.RandomElement(possibleVehicles);
            possibleVehicles.Remove(chosenRep);
        }
        else
            chosenPoint = PriteVan.RandomElement(currentManager.SpawnablePoints_Hirelings);
        // No order is issued when neither a vehicle nor a point was picked.
        if (!chosenRep && !chosenPoint)
            return;
        // The character starts leaving any vehicle it is in before receiving the new move order.
        if (inDude.currentVehicle)
            inDude.currentVehicle.Leave_Start(inDude);

        World_Object target = chosenRep ?? (World_Object)chosenPoint;
        // A vehicle target uses the Entrance context, passes the vehicle itself and faces along
        // the vehicle's forward direction. A point uses no context and the point's own forward
        // direction.
        Orders_Manager.IssueOrder(inDude, true, Orders_Manager.OrderTypes.Move, chosenRep ? Orders_Manager.OrderContext.Entrance : Orders_Manager.OrderContext.None,
            Orders_Manager.OrderUrgency.Idle, Orders_Manager.OrderSource.Player,
            target.Position, chosenRep ? chosenRep.myTransform.forward : chosenPoint.ReturnForward(), chosenRep, target.myRoom, false, false);
    }

    /// <summary>
    /// Called once from LateUpdate after EnterHQ. It passes the SleeperPower record to the sleeper
    /// bed respawn's LockMe and keeps the bus stop sign locked until CleanUp.
    /// </summary>
    public void EnterHQ_PostUpdate()
    {
        Respawn_Sleeper.LockMe(Career_Data.CheckWorldChangeRecord(Arena_Manager.ArenaProgress.SleeperPower) ? PriteVan.BoolOps.True : PriteVan.BoolOps.False, true, true);
        BusStopSign.allPurposes[0].SetLockedStatus(!Career_Data.CheckWorldChangeRecord(Arena_Manager.ArenaProgress.CleanUp));
    }

    /// <summary>
    /// Tops the for-sale pool up to Value_Hireling_Recruits with random hirelings. Their level lies
    /// between a floor and half the max hireling level. With a max of 20, avgLevel is 10 and the
    /// bounds are max(1, 5/2) = 2 and 10. With a max of 8, (4-5)/2 truncates to 0, so the floor is
    /// 1.
    /// </summary>
    public static void RefreshHirelingsForSale()
    {
        int avgLevel = Game_Manager.currentCareer.arenaStats.Value_Hireling_MaxLevel / 2;
        int[] hirelingeLevels = new int[] { Mathf.Max(1, (avgLevel - 5) / 2), avgLevel };
        while (Game_Manager.currentCareer.chars_ForSale.Count < Game_Manager.currentCareer.arenaStats.Value_Hireling_Recruits)
            Career_Data.Hireling_AddRecruitToPool(Squad_Hireling.RandomHireling(PriteVan.randNum(hirelingeLevels[0], hirelingeLevels[1])));
    }
    /// <summary>
    /// Empties the for-sale list from the front. A recruit with a combatant, when the foyer
    /// entrance is found by its serial, drops its move orders and repository, walks to that
    /// entrance flagged for removal afterwards, leaves its room and loses its recruit event.
    /// Recruits without a combatant are only removed from the list.
    /// </summary>
    public static void DismissHirelingsForSale()
    {
        Entrance_Base dismissHirelings = Event_Manager.ReturnObjectBySerialAndType<Entrance_Base>("arena_foyer");
        while (Game_Manager.currentCareer.chars_ForSale.Count > 0)
        {
            Combatant_Base recruit = Game_Manager.currentCareer.chars_ForSale[0].ReturnMyCombatant();
            if (dismissHirelings && recruit)
            {
                Orders_Manager.ClearMoveOrders(recruit, Orders_Manager.OrderUrgency.Idle, false);
                if (recruit.currentRepository)
                {
                    recruit.currentRepository.CancelUse(recruit, true);
                }
                Orders_Manager.IssueOrder(recruit, true, Orders_Manager.OrderTypes.Move, Orders_Manager.OrderContext.Entrance,
                    Orders_Manager.OrderUrgency.Idle, Orders_Manager.OrderSource.None, dismissHirelings.ReturnEnterPoint(), Vector3.zero, dismissHirelings, dismissHirelings.myRoom, true, false);
                recruit.removeAfterUseEntrance = true;
                recruit.myRoom.LeaveRoom(recruit);
                recruit.myPersonalInterface.myNPCArea.UseEvent = NPC_Area.InteractEvents.NONE;
            }
            // Always removes index 0, so the loop ends once the list is empty.
            Game_Manager.currentCareer.chars_ForSale.RemoveAt(0);
        }
    }
    /// <summary>
    /// Charges Cost_RefreshRecruitPool first and changes nothing if the purchase fails. The
    /// narration is chosen before dismissal because it depends on whether the pool was empty. The
    /// tutorial line plays once, and only before RescueChef. Returns true on success to the confirm
    /// button that calls it.
    /// </summary>
    public static bool ResetRecruitPool()
    {
        if (!Market_Main.AttemptPurchase(Game_Manager.currentCareer, Cost_RefreshRecruitPool()))
            return false;
        string narration = Game_Manager.currentCareer.chars_ForSale.Count == 0 ? "I'll send out some feelers and find us a good crew to recruit from. Come back in a bit." :
            "Alright you rabble, pack it up. You're history. We've got fresh recruits coming in, so clear out.";
        DismissHirelingsForSale();
        RefreshHirelingsForSale();
        UI_Narration.NarrateLine(currentManager.BossmanNPC.ReturnMyCreatedChar(), narration, VoiceTypes.Affirmative, true);
        if (!Career_Data.CheckWorldChangeRecord("Tutorial_FirstRecruitPool") && !Career_Data.CheckWorldChangeRecord(Arena_Manager.ArenaProgress.RescueChef))
        {
            UI_Narration.NarrateLine(currentManager.BossmanNPC.ReturnMyCreatedChar(), "These guys won't be very tough, but maybe later you'll find a way to squeeze more talent out of 'em.", VoiceTypes.Affirmative);
            Career_Data.UpdateWorldChangeRecord("Tutorial_FirstRecruitPool", PriteVan.BoolOps.True);
        }
        return true;
    }

    /// <summary>
    /// Flat price shared by the confirm dialog, the affordability check and ResetRecruitPool.
    /// </summary>
    public static int Cost_RefreshRecruitPool()
    {
        return 50;
    }

    /// <summary>
    /// With no free slot, shows ROSTER FULL with the max written twice, for example [4/4].
    /// Otherwise shows the cost in green when affordable and in red when not.
    /// </summary>
    private static void Format_PayToAddToRoster(Char_Data inDude, UI_CharSelect inSelectMenu, int inAmount)
    {
        int squadMax = Game_Manager.currentCareer.arenaStats.Value_Hireling_OwnMax;
        inSelectMenu.ExtraDetailsText.text = !SpaceToHire() ? "<color=#DD0000>ROSTER FULL</color> [" + squadMax + "/" + squadMax + "]" :
            ("<color=white>Cost:</color> <size=100>" + (Market_Main.CanAfford(Game_Manager.currentCareer, inAmount) ? "<color=#00DD00>" : "<color=#DD0000>")
            + TextFormatter.ConvertToDollars(inAmount) + "</color></size>");
    }
    /// <summary>
    /// Counts only chars_Hired against Value_Hireling_OwnMax.
    /// </summary>
    private static bool SpaceToHire()
    {
        int squadMax = Game_Manager.currentCareer.arenaStats.Value_Hireling_OwnMax;
        return Game_Manager.currentCareer.chars_Hired.Count < squadMax;
    }

    /// <summary>
    /// Selection filter for the hire screen: the hire cost must be affordable and a roster slot
    /// must be free.
    /// </summary>
    public static bool CanSelect_HireRecruit(Char_Data inDude)
    {
        return Market_Main.CanAfford(Game_Manager.currentCareer, Market_Main.ReturnHireCost(inDude, true)) && SpaceToHire();
    }
    private static void Format_HireRecruit(Char_Data inDude, UI_CharSelect inSelectMenu)
    {
        Format_PayToAddToRoster(inDude, inSelectMenu, Market_Main.ReturnHireCost(inDude, true));
    }
    /// <summary>
    /// Pays, hires and removes the character from the selector even when it has no combatant in the
    /// scene. With a combatant, it also voices, leaves its repository, heads to an idle spot, and
    /// switches its NPC area from recruit to hireling with no use event.
    /// </summary>
    private static void HireRecruit(Char_Data selectedChar)
    {
        if (!Market_Main.AttemptPurchase(Game_Manager.currentCareer, Market_Main.ReturnHireCost(selectedChar, true)))
            return;

        Career_Data.Hireling_HireRecruit(selectedChar);
        UI_ButtonEvents.MenuSound(Audio_Manager.ButtonSounds.BuySell);
        UI_CharSelect.RemoveSelectedCharacter();
        if (!selectedChar.ReturnMyCombatant())
            return;
        Audio_Manager.PlaySound(selectedChar.ReturnMyCombatant().ReturnVoiceSFX(VoiceTypes.Affirmative), 2);
        if (selectedChar.ReturnMyCombatant().currentRepository)
            selectedChar.ReturnMyCombatant().currentRepository.CancelUse(selectedChar.ReturnMyCombatant(), true);
        currentManager?.SendHirelingToActivity(selectedChar.ReturnMyCombatant());
        selectedChar.ReturnMyCombatant().myPersonalInterface.myNPCArea.Type = NPC_Area.InteractTypes.Hireling;
        selectedChar.ReturnMyCombatant().myPersonalInterface.myNPCArea.UseEvent = NPC_Area.InteractEvents.NONE;
        selectedChar.ReturnMyCombatant().DeselectObject();
    }

    /// <summary>
    /// The character is kept in fireTarget because FireRecruit, the confirm button's callback,
    /// takes no arguments.
    /// </summary>
    private static void FireRecruit_Confirm(Char_Data selectedChar)
    {
        fireTarget = selectedChar;
        List<string> menuLines = new List<string>();
        menuLines.Add("Fire " + selectedChar.myName + "?");
        menuLines.Add(selectedChar.ReturnFirstName() + " will be gone forever <color=#CCCCCC>(but they'll leave\nany gear you've given them in your Warchest)</color>.<i>\n\nAre you sure?</i>");
        List<UI_MenuButtons.ButtonInfo> menuButtons = new List<UI_MenuButtons.ButtonInfo>();
        menuButtons.Add(new UI_MenuButtons.ButtonInfo(UI_CharSelect.ReturnDeleteButtonText(selectedChar), FireRecruit, true));
        menuButtons.Add(new UI_MenuButtons.ButtonInfo("Cancel", null, true));
        UI_MenuButtons.NewMenu(menuLines, null, menuButtons);
    }
    private static Char_Data fireTarget;
    /// <summary>
    /// Clears fireTarget before acting. The character is fired and removed from the selector, and
    /// its registered equipped and worn items go to the warchest. A combatant, if one exists, is
    /// then voiced, taken out of its repository and destroyed.
    /// </summary>
    private static bool FireRecruit()
    {
        Char_Data selectedChar = fireTarget;
        fireTarget = null;
        Career_Data.Hireling_FireHireling(selectedChar);

        Audio_Manager.PlaySound("/Combat/Bloody/Dismember", 1);
        UI_CharSelect.RemoveSelectedCharacter();
        HashSet<Item_Data> equippedItems = selectedChar.ReturnAllEquippedAndWornItems(false, false);
        equippedItems.RemoveWhere(o => !o.amRegistered);
        Game_Manager.currentCareer.myWarchest.AddItems(equippedItems);
        if (!selectedChar.ReturnMyCombatant())
            return true;
        Audio_Manager.PlaySound(selectedChar.ReturnMyCombatant().ReturnVoiceSFX(VoiceTypes.Death), 2);
        if (selectedChar.ReturnMyCombatant().currentRepository)
            selectedChar.ReturnMyCombatant().currentRepository.CancelUse(selectedChar.ReturnMyCombatant(), true);

        Decay_Manager.DestroyMe_Character(selectedChar.ReturnMyCombatant());
        return true;
    }

    /// <summary>
    /// Selects the stage, starts loading its scene with a delayed transition, and restores the
    /// stage's current checkpoint. The squad is the core characters plus favorites, unless the
    /// stage's MaxPlayerSquadSize is 0. From a room named with Helipad, the first active chopper is
    /// loaded and launched; otherwise the transition is forced at once.
    /// </summary>
    public static void LaunchLevel(StatCard_Stage_Arena inStage, GameDifficulty inDifficulty)
    {
        Stage_Manager.StageSelectedFromMenu(inStage, inDifficulty);
        Game_Manager.GameTransitions.LoadScene(inStage.SceneName, Transitions_Main.TransitionType.WipeSide);
        Transitions_Main.DelayTransition(10 * 60);
        Arena_Manager.SetCurrentCheckpoint(Game_Manager.currentCareer.ReturnStageDataByCard(inStage).checkpoint_Current);
        List<Char_Data> playerSquad = new List<Char_Data>(Game_Manager.currentCareer.chars_Core);
        if (inStage.MaxPlayerSquadSize != 0)
            playerSquad.AddRange(Game_Manager.currentCareer.chars_Favorites);
        Career_Data.ApplySquad(playerSquad);
        if (ReturnMapType() == UI_MissionMap.MapTypes.Arena_Pilot)
        {
            Headquarters_ArenaChopper chosenChopper = currentManager.Helicopter.Find(o => o && o.gameObject.activeSelf);
            chosenChopper?.PopulateAndLaunch(playerSquad);
        }
        else
            Transitions_Main.ForceTransition();
    }

    /// <summary>
    /// Rooms whose name contains Helipad get the pilot map, and every other room gets the bus map.
    /// </summary>
    private static UI_MissionMap.MapTypes ReturnMapType()
    {
        return Cam_Main.currentRoom.name.Contains("Helipad") ? UI_MissionMap.MapTypes.Arena_Pilot : UI_MissionMap.MapTypes.Arena_Bus;
    }

    /// <summary>
    /// Ignored until the map is loaded and cutscenes are complete. In a room named with Gym it
    /// opens the sleeper stage menu instead of the mission map.
    /// </summary>
    public static void Event_LevelSelect()
    {
        if (!Game_Manager.MapLoadedReadyAndCutscenesComplete)
            return;
        if (Cam_Main.currentRoom.name.Contains("Gym"))
            UI_StageMenu.CreateStageMenu(currentManager.SleeperStage);
        else
            UI_MissionMap.CreateMissionMap(ReturnMapType());
    }
    /// <summary>
    /// Builds the staff menu text from whether recruits and hirelings exist. Summon is always
    /// offered. The hire and fire entries grey their text when their list is empty and receive
    /// haveRecruits or haveHirelings as their final argument.
    /// </summary>
    public static void Event_HireFireScreen()
    {
        Color hireColor = new Color(0.7f, 1f, 0.9f);
        Color recruitColor = new Color(0.7f, 0.8f, 1f);
        Color fireColor = new Color(1f, 0.9f, 0.8f);
        bool haveHirelings = Game_Manager.currentCareer.chars_Hired.Count > 0;
        bool haveRecruits = Game_Manager.currentCareer.chars_ForSale.Count > 0;
        string menuMessage = "Want to talk about <color=#" + ColorUtility.ToHtmlStringRGB(hireColor) + ">bringing in new Recruits</color> for hire?";
        menuMessage += "\n\n";
        menuMessage += haveRecruits ? "You've got a few able <color=#" + ColorUtility.ToHtmlStringRGB(recruitColor) + ">Recruits ready to hire</color>."
            : "We don't currently have any <color=#" + ColorUtility.ToHtmlStringRGB(recruitColor) + ">Recruits ready to hire</color> if you want to hire any.";
        menuMessage += "\n\n";
        menuMessage += haveHirelings ? "Or do you wanna <color=#" + ColorUtility.ToHtmlStringRGB(fireColor) + ">fire a Hireling</color>?"
            : "It doesn't look like you've got any <color=#" + ColorUtility.ToHtmlStringRGB(fireColor) + ">Hirelings</color>\nworking for you yet, boss.";
        bool canAfford = Market_Main.CanAfford(Game_Manager.currentCareer, Cost_RefreshRecruitPool());
        List<UI_MenuButtons.ListButtonInfo> menuList = new List<UI_MenuButtons.ListButtonInfo>();
        menuList.Add(new UI_MenuButtons.ListButtonInfo(new List<string> { "Summon New Recruits", null, null }, new List<Color>() { hireColor },
            Color.Lerp(hireColor, Color.black, 0.25f), default, Event_ClearRecruitPool));
        menuList.Add(new UI_MenuButtons.ListButtonInfo(new List<string> { "Hire from Recruit Pool", null, null }, new List<Color>() { haveRecruits ? recruitColor : Color.grey },
            Color.Lerp(recruitColor, Color.black, 0.25f), default, Event_OpenHireScreen, null, null, UI_MenuButtons.ButtonStyle.Medium, haveRecruits));
        menuList.Add(new UI_MenuButtons.ListButtonInfo(new List<string> { "Fire Your Hirelings", null, null }, new List<Color>() { haveHirelings ? fireColor : Color.grey },
            Color.Lerp(fireColor, Color.black, 0.25f), default, Event_OpenFireScreen, null, null, UI_MenuButtons.ButtonStyle.Medium, haveHirelings));
        UI_MenuButtons recuitsMenu = UI_MenuButtons.NewMenu(new List<string> { "Staff Management", menuMessage }, null, new List<UI_MenuButtons.ButtonInfo> { new UI_MenuButtons.ButtonInfo("Nevermind") });
        recuitsMenu.AddFeature_List(menuList, 1);
        recuitsMenu.Modify_WidthMin(450);
    }

    /// <summary>
    /// Confirmation for a pool reset. The button calls ResetRecruitPool and is enabled only when
    /// the cost is affordable, and the cost line turns green or red to match.
    /// </summary>
    public static void Event_ClearRecruitPool(object inTarget, bool inToggle)
    {
        UI_MenuButtons.CloseCurrentMenu();
        bool canAfford = Market_Main.CanAfford(Game_Manager.currentCareer, Cost_RefreshRecruitPool());
        List<UI_MenuButtons.ButtonInfo> menuButtons = new List<UI_MenuButtons.ButtonInfo>();
        menuButtons.Add(new UI_MenuButtons.ButtonInfo("Do it!", ResetRecruitPool, null, canAfford));
        List<string> menuLines = new List<string>();
        menuLines.Add("New Recruits");
        menuLines.Add(Game_Manager.currentCareer.chars_ForSale.Count > 0 ? "Dismiss recruit applicants and summon in new ones?" : "Send out the call for new recruits?");
        menuLines.Add("<color=white>Cost:</color> " + (canAfford ? "<color=#55FF55>" : "<color=#FF0000>") + TextFormatter.ConvertToDollars(Cost_RefreshRecruitPool()) + "</color>");
        UI_MenuButtons.NewMenu(menuLines, null, menuButtons).AddFeature_CloseButton();
    }

    /// <summary>
    /// Opens a selector over a copy of the for-sale list. It uses CanSelect_HireRecruit as the
    /// filter, HireRecruit on selection and Format_HireRecruit for the cost line.
    /// </summary>
    public static void Event_OpenHireScreen(object inTarget, bool inToggle)
    {
        UI_MenuButtons.CloseCurrentMenu();
        UI_CharSelect.CreateCharSelect(new List<Char_Data>(Game_Manager.currentCareer.chars_ForSale), 0, "HIRE", CanSelect_HireRecruit, HireRecruit, null,
            Format_HireRecruit);
    }

    /// <summary>
    /// Any hireling can be chosen. Choosing opens the fire confirmation rather than firing at once.
    /// </summary>
    public static void Event_OpenFireScreen(object inTarget, bool inToggle)
    {
        UI_MenuButtons.CloseCurrentMenu();
        UI_CharSelect.CreateCharSelect(new List<Char_Data>(Game_Manager.currentCareer.chars_Hired), 0, "FIRE", null, FireRecruit_Confirm, null, null);
    }

    /// <summary>
    /// The quartermaster and the black market differ only in the flag passed for store stock. Both
    /// open for every career character and buy with cash.
    /// </summary>
    public static void Event_Quartermaster(Char_Data inUser, Char_Data inSeller)
    {
        List<UI_PlayerMenu.MenuData> inData = new List<UI_PlayerMenu.MenuData>();
        inData.Add(new UI_PlayerMenu.MenuData(UI_PlayerMenu.MenuTypes.Sell, inSeller));
        inData.Add(new UI_PlayerMenu.MenuData("Buy", UI_PlayerMenu.MenuTypes.Buy, Market_Main.Currency.Cash, inSeller, Market_Main.ReturnStoreStock_WeaponsAndArmor(Game_Manager.currentCareer, false)));
        UI_PlayerMenu.CreateMenu(Career_Data.ReturnAllCharacters(), inData);
    }

    public static void Event_Blackmarket(Char_Data inUser, Char_Data inSeller)
    {
        List<UI_PlayerMenu.MenuData> inData = new List<UI_PlayerMenu.MenuData>();
        inData.Add(new UI_PlayerMenu.MenuData(UI_PlayerMenu.MenuTypes.Sell, inSeller));
        inData.Add(new UI_PlayerMenu.MenuData("Blackmarket", UI_PlayerMenu.MenuTypes.Buy, Market_Main.Currency.Cash, inSeller, Market_Main.ReturnStoreStock_WeaponsAndArmor(Game_Manager.currentCareer, true)));
        UI_PlayerMenu.CreateMenu(Career_Data.ReturnAllCharacters(), inData);
    }

    /// <summary>
    /// Fence stock and color swatches are priced in tokens and open for inUser only.
    /// </summary>
    public static void Event_Fence(Char_Data inUser, Char_Data inSeller)
    {
        List<UI_PlayerMenu.MenuData> inData = new List<UI_PlayerMenu.MenuData>();
        inData.Add(new UI_PlayerMenu.MenuData("Alphaware", UI_PlayerMenu.MenuTypes.Buy, Market_Main.Currency.Tokens, inSeller, Market_Main.ReturnStoreStock_Fence(Game_Manager.currentCareer)));
        inData.Add(new UI_PlayerMenu.MenuData("Colors", UI_PlayerMenu.MenuTypes.Swatches, Market_Main.Currency.Tokens, inSeller, Market_Main.ReturnStoreStock_ColorSwatches()));
        UI_PlayerMenu.CreateMenu(inUser, inData);
    }

    /// <summary>
    /// Adds one menu tab per vending machine, in list order.
    /// </summary>
    public static void Event_GenericVendor(Char_Data inUser, Char_Data inSeller, List<Addon_VendingMachine> allVendingMachines)
    {
        List<UI_PlayerMenu.MenuData> inData = new List<UI_PlayerMenu.MenuData>();
        for (int i = 0; i < allVendingMachines.Count; ++i)
            inData.Add(new UI_PlayerMenu.MenuData(allVendingMachines[i].Name, allVendingMachines[i].Type, allVendingMachines[i].Currency, inSeller, allVendingMachines[i].ReturnStock()));
        UI_PlayerMenu.CreateMenu(inUser, inData);
    }

    /// <summary>
    /// Kept so the later recovery and haircut callbacks, which receive only menu arguments, can use
    /// the doctor as narrator and seller.
    /// </summary>
    private static Combatant_Base rememberDoctor;
    public static void Event_Doctor(Combatant_Base inDoctor)
    {
        rememberDoctor = inDoctor;
        List<UI_MenuButtons.ListButtonInfo> menuList = new List<UI_MenuButtons.ListButtonInfo>();
        menuList.Add(new UI_MenuButtons.ListButtonInfo(new List<string> { "Recover Defeated Hirelings", null, null }, null, default, Event_Doctor_Hireling));
        menuList.Add(new UI_MenuButtons.ListButtonInfo(new List<string> { "Get a Cool Haircut", null, null }, null, default, Event_Doctor_Haircut));
        UI_MenuButtons listMenu = UI_MenuButtons.NewMenu(new List<string> { "Skinner's Services", "These knives are handy for dislodging bullets, but I can also whip up a pretty gnarly hairdo." }, null, new List<UI_MenuButtons.ButtonInfo> { new UI_MenuButtons.ButtonInfo("Nah, I'm good") });
        listMenu.AddFeature_List(menuList, 1);
        listMenu.Modify_WidthMin(450);
    }

    /// <summary>
    /// Same rule as the hire filter, but priced at the revival cost.
    /// </summary>
    private static bool CanSelect_ResurrectHireling(Char_Data inDude)
    {
        return Market_Main.CanAfford(Game_Manager.currentCareer, ReturnCostToRes(inDude)) && SpaceToHire();
    }
    /// <summary>
    /// Adds In Cloner for stored characters. Otherwise, while the revive timer is positive, it
    /// shows the time left; time_SecondsTilRevive is multiplied by 60 and rounded up for
    /// ConvertFramesToTime.
    /// </summary>
    private static void Format_ResurrectHireling(Char_Data inDude, UI_CharSelect inSelectMenu)
    {
        Format_PayToAddToRoster(inDude, inSelectMenu, ReturnCostToRes(inDude));
        if (Game_Manager.currentCareer.chars_Stored.Contains(inDude))
            inSelectMenu.ExtraDetailsText.text += "\n<color=#00FF00>In Cloner</color>";
        else if (inDude.time_SecondsTilRevive > 0)
            inSelectMenu.ExtraDetailsText.text += "\n<color=#AAAAAA>Discount:</color> <color=#DDDDDD>" + TextFormatter.ConvertFramesToTime(Mathf.CeilToInt(inDude.time_SecondsTilRevive * 60)) + "</color>";
    }
    /// <summary>
    /// Takes the hire cost (called with false) and divides it by 2 while the revive timer runs, or
    /// by 20 once it has run out, rounding up. A cost of 1000 gives 500 and then 50, so the
    /// Discount line shows the wait until the lower price.
    /// </summary>
    private static int ReturnCostToRes(Char_Data inDude)
    {
        return Mathf.CeilToInt(Market_Main.ReturnHireCost(inDude, false) / (inDude.time_SecondsTilRevive > 0 ? 2f : 20));
    }
    /// <summary>
    /// After payment and revival, a combatant in a vehicle starts leaving it, and a missing
    /// combatant is recreated at Respawn_HirelingRecover. A combatant then exists for the calls
    /// that follow.
    /// </summary>
    private static void ResurrectHireling(Char_Data selectedChar)
    {
        if (!Market_Main.AttemptPurchase(Game_Manager.currentCareer, ReturnCostToRes(selectedChar)))
            return;

        Career_Data.Hireling_ReviveMe(selectedChar);
        if (selectedChar.ReturnMyCombatant() && selectedChar.ReturnMyCombatant().currentVehicle)
            selectedChar.ReturnMyCombatant().currentVehicle.Leave_Start(selectedChar.ReturnMyCombatant());
        else if (!selectedChar.ReturnMyCombatant())
            RespawnHireling(selectedChar, currentManager.Respawn_HirelingRecover);
        selectedChar.ReturnMyCombatant().MakeUnbreakable();
        Audio_Manager.PlaySound(selectedChar.ReturnMyCombatant().ReturnVoiceSFX(VoiceTypes.Cheer));
        NPC_Area.AssignNewArea(selectedChar.ReturnMyCombatant(), NPC_Area.InteractTypes.Hireling, NPC_Area.InteractEvents.NONE);
        currentManager?.SendHirelingToActivity(selectedChar.ReturnMyCombatant());
        UI_CharSelect.RemoveSelectedCharacter();
    }
    /// <summary>
    /// Lists stored and dead characters with nulls removed. When none remain, the doctor speaks
    /// instead, with a line that depends on whether anyone is hired.
    /// </summary>
    public static void Event_Doctor_Hireling(object inTarget, bool inToggle)
    {
        UI_MenuButtons.CloseCurrentMenu();
        List<Char_Data> condemnedSet = new List<Char_Data>(Game_Manager.currentCareer.chars_Stored);
        condemnedSet.AddRange(Game_Manager.currentCareer.chars_Died);
        condemnedSet.RemoveAll(o => o == null);
        if (condemnedSet.Count == 0)
        {
            UI_Narration.NarrateLine(rememberDoctor, Game_Manager.currentCareer.chars_Hired.Count == 0 ? "Once you start <color=yellow>recruiting Hirelings through Bossman</color>, I'll be here to put those poor sods back together for you."
                : "Everyone looks <i>perfectly</i> healthy on site.\nCome see me if one of your lads kicks it while on a mission.", VoiceTypes.Grunt, true);
            return;
        }
        // Recovery uses the revival filter, price and format, and also passes FireRecruit_Confirm
        // as an extra handler.
        UI_CharSelect.CreateCharSelect(condemnedSet, 0, "RECOVER", CanSelect_ResurrectHireling, ResurrectHireling, null, Format_ResurrectHireling, FireRecruit_Confirm);
    }

    /// <summary>
    /// Hair stock is sold for cash by the remembered doctor, so Event_Doctor must have run first.
    /// </summary>
    public static void Event_Doctor_Haircut(object inTarget, bool inToggle)
    {
        UI_MenuButtons.CloseCurrentMenu();
        List<UI_PlayerMenu.MenuData> inData = new List<UI_PlayerMenu.MenuData>();
        inData.Add(new UI_PlayerMenu.MenuData("Styles", UI_PlayerMenu.MenuTypes.Hairstyles, Market_Main.Currency.Cash, rememberDoctor.myData, Market_Main.ReturnStoreStock_Hair(Game_Manager.currentCareer)));
        UI_PlayerMenu.CreateMenu(Career_Data.ReturnAllCharacters(), inData);
    }

    /// <summary>
    /// Runs when the phone interaction completes and first clears the phone's quest icon. With
    /// phoneUnavailable set, it plays the dead-line message and stops. Otherwise it plays the first
    /// matching conversation: final call, club meeting, first call, Machine history, or a generic
    /// hint. Each of the first four records a flag that stops it from matching again, so later
    /// calls move down the list.
    /// </summary>
    public static void NewArenaHint(Target_Object inSpeaker, Interactive_Base inTarget)
    {
        UI_Narration.EndAllNarrations();
        currentManager.PhoneHelper.allPurposes[0].Icon = null;
        currentManager.PhoneHelper.RemoveQuestIcon();
        if (currentManager.phoneUnavailable)
        {
            UI_Narration.NarrateLine(null, "<i><color=grey>*There is no one on the other end of the hotline.*</color></i>", VoiceTypes.Grunt, true);
            Steam_Achievements.SetAchievement(Steam_Achievements.MPN_Achievements.Free_A_CallDoc);
            return;
        }

        // The doctor's lines are spoken by the phone NPC's created character.
        Combatant_Base currentDoctor = currentManager.PhoneNPC.ReturnMyCreatedChar();
        if (Career_Data.CheckWorldChangeRecord(Arena_Manager.ArenaProgress.DocWantsToTalk2) && !Career_Data.CheckWorldChangeRecord(Arena_Manager.ArenaProgress.ReadyForTheEnd)
            && !Career_Data.CheckWorldChangeRecord(Arena_Manager.ArenaProgress.FinalMission))
        {
            UI_Narration.NarrateLine(inSpeaker, "Is it time?", VoiceTypes.Dialogue, true);
            UI_Narration.NarrateLine(currentDoctor, "This is it. The <color=#88FF88>VendeVice</color> came through for us. The price was steep, but they've given us the location of the <color=#88FF88>Mandatus.</color>", VoiceTypes.Affirmative);
            UI_Narration.NarrateLine(inSpeaker, "Send me the address. I'll be right over.", VoiceTypes.Dialogue);
            UI_Narration.NarrateLine(currentDoctor, "Naturally. I'll be able to operate the Enmeshment Drive from the headquarters while you make contact.", VoiceTypes.Dialogue);
            UI_Narration.NarrateLine(currentDoctor, "Good luck with whatever comes next, " + inSpeaker.ReturnName() + ". This is everything we've been working toward.", VoiceTypes.Dialogue);
            Career_Data.UpdateWorldChangeRecord(Arena_Manager.ArenaProgress.ReadyForTheEnd, PriteVan.BoolOps.True);
        }
        else if (Career_Data.CheckWorldChangeRecord(Arena_Manager.ArenaProgress.DocWantsToTalk) && !Career_Data.CheckWorldChangeRecord(Arena_Manager.ArenaProgress.DocCallsYou)
            && !Career_Data.CheckWorldChangeRecord(Arena_Manager.ArenaProgress.RescueFence))
        {
            UI_Narration.NarrateLine(inSpeaker, "You rang?", VoiceTypes.Dialogue, true);
            UI_Narration.NarrateLine(currentDoctor, "We're on. Take the next bus out to North Central, and meet me at <color=white>Club Advent.</color>", VoiceTypes.Affirmative);
            UI_Narration.NarrateLine(inSpeaker, "Why, what's the plan?", VoiceTypes.Dialogue);
            UI_Narration.NarrateLine(currentDoctor, "It took a lot of coercion, but the <color=#FF8888>VendeVice</color> have agreed to a meeting. They know this city better than any other gang, and we'll need their help finding the <color=#88FF88>Mandatus.</color>", VoiceTypes.Dialogue);
            UI_Narration.NarrateLine(inSpeaker, "That sounds like expensive information. What's it going to cost us?", VoiceTypes.Dialogue);
            UI_Narration.NarrateLine(currentDoctor, "That depends on my negotiation skills. Finding and Enmeshing the Mandatus helps all of us. I need to prove that to them.", VoiceTypes.Dialogue);
            UI_Narration.NarrateLine(currentDoctor, "Don't take long, " + inSpeaker.ReturnName() + ". The meeting happens soon. See you there.", VoiceTypes.Dialogue);
            Career_Data.UpdateWorldChangeRecord(Arena_Manager.ArenaProgress.DocCallsYou, PriteVan.BoolOps.True);
        }
        else if (!Career_Data.CheckWorldChangeRecord(Arena_Manager.ArenaProgress.UsedPhone))
        {
            string inPreFix = Career_Data.CheckWorldChangeRecord(Arena_Manager.ArenaProgress.RescuePilot) ?
                "Sorry for the hold up, I've been a little busy. Progress is already being made." :
                "Alright Doc, we're in business. I'm ready to get started.";
            UI_Narration.NarrateLine(inSpeaker, inPreFix, VoiceTypes.Pain, true);
            UI_Narration.NarrateLine(currentDoctor, "Good. The plan is just like we discussed: get this place in working order, and establish a functioning enterprise out of it.", VoiceTypes.Dialogue);
            UI_Narration.NarrateLine(currentDoctor, "If you're ever uncertain about what to do next, give me a call. I'll be monitoring your progress remotely.\n\nGood luck, " + inSpeaker.ReturnName() + ".", VoiceTypes.Dialogue);
            Career_Data.UpdateWorldChangeRecord(Arena_Manager.ArenaProgress.UsedPhone, PriteVan.BoolOps.True);
        }
        else if (Career_Data.CheckWorldChangeRecord(Arena_Manager.ArenaProgress.HubComputers) && !Career_Data.CheckWorldChangeRecord("History_Machine"))
        {
            UI_Narration.NarrateLine(inSpeaker, "Looks like the guys finished building the Enmeshment Drive.", VoiceTypes.Dialogue, true);
            UI_Narration.NarrateLine(currentDoctor, "I picked those troopers out by hand, and trained them myself. The Drive will function, when the time comes.", VoiceTypes.Affirmative);
            UI_Narration.NarrateLine(inSpeaker, "All that stuff you told me about <color=#FF8888>The Machine</color>...how do you even <i>know</i> about that?", VoiceTypes.Grunt);
            UI_Narration.NarrateLine(currentDoctor, "I was told as much by somebody I can trust. But I can't tell you more than that. Even mentioning them to you puts them at risk.", VoiceTypes.Dialogue);
            UI_Narration.NarrateLine(inSpeaker, "You think I can't be trusted?", VoiceTypes.Pain);
            UI_Narration.NarrateLine(currentDoctor, "It's not trust, " + inSpeaker.ReturnName() + ". The more attention we put on the one who taught me of The Machine, the greater the consequences for all of us.", VoiceTypes.Dialogue);
            UI_Narration.NarrateLine(inSpeaker, "I don't think I understand.", VoiceTypes.Dialogue);
            UI_Narration.NarrateLine(currentDoctor, "That may be the best outcome, unfortunately. Don't give it too much thought—anything you're meant to know will reveal itself to you in time.", VoiceTypes.Dialogue);
            Career_Data.UpdateWorldChangeRecord("History_Machine", PriteVan.BoolOps.True);
        }
        else
        {
            // Generic hint: a random opener and reply, then a closing line. The closing line is
            // picked by the most advanced progress record, checked from FinalMission down to
            // LightsOn, with the default text when none is set.
            string[] inPreFixes = new string[] { "Hey, I'm lost. What's next?", "Got any directions for me?", "I'm stumped. What do I do?", "Doc. Gimme a hand." };
            UI_Narration.NarrateLine(inSpeaker, PriteVan.RandomElement(inPreFixes), VoiceTypes.Pain, true);
            inPreFixes = new string[] {"Already running into trouble, " + inSpeaker.ReturnName() + "?",
                "Not as easy as you'd think, is it?", "Alright " + inSpeaker.ReturnName() + ", let's figure this out.", "Need a hand? That's what I'm here for." };
            UI_Narration.NarrateLine(currentDoctor, PriteVan.RandomElement(inPreFixes), VoiceTypes.Laugh);
            string inPostFix = "You know the drill. Clear out this rat's nest of a building, get it in working order, and establish a functioning enterprise out of it.";
            if (Career_Data.CheckWorldChangeRecord(Arena_Manager.ArenaProgress.FinalMission))
                inPostFix = "When you're ready, we need to <color=yellow>Enmesh the Mandatus</color>. The Pilot can take you to the edge of <color=white>the Nowhere,</color> but you'll have to walk the rest of the way on your own.\n\nGood luck, " + inSpeaker.ReturnName() + ".";
            else if (Career_Data.CheckWorldChangeRecord(Arena_Manager.ArenaProgress.RescueFence))
                inPostFix = "Complete your remaining Helipad missions while I work with the <color=#88FF88>VendeVice</color>. When you're done, we'll <color=yellow>Enmesh the Mandatus</color> once and for all.";
            else if (Career_Data.CheckWorldChangeRecord(Arena_Manager.ArenaProgress.DocWantsToTalk))
                inPostFix = "I'm on my way to <color=white>Club Advent.</color> Take the bus; I'll meet you there.";
            else if (Career_Data.CheckWorldChangeRecord(Arena_Manager.ArenaProgress.RescueChef))
                inPostFix = "Complete your latest Helipad missions while I work on your next <color=yellow>Contract Mission.</color>";
            else if (Career_Data.CheckWorldChangeRecord(Arena_Manager.ArenaProgress.FirstMission))
                inPostFix = "Continue running <color=yellow>Helipad missions</color> with the Pilot. As with the Sleeper Bed, you'll need to complete all checkpoints in order to clear a stage and unlock the next <color=yellow>Contract Mission</color>.";
            else if (Career_Data.CheckWorldChangeRecord(Arena_Manager.ArenaProgress.RescuePilot))
                inPostFix = "Begin running <color=yellow>Helipad missions</color> with the Pilot. As with the Sleeper Bed, you'll need to complete all checkpoints in order to clear a stage and unlock the next <color=yellow>Contract Mission</color>.";
            else if (Career_Data.CheckWorldChangeRecord(Arena_Manager.ArenaProgress.CleanUp))
                inPostFix = "<color=#88FF88>Bossman</color> should have instructions for you. He's usually in the lobby downstairs, isn't he?";
            else if (Career_Data.CheckWorldChangeRecord(Arena_Manager.ArenaProgress.FirstSleeper))
                inPostFix = "Continue to use the <color=yellow>Sleeper Bed</color> until you've completed all checkpoints. This will clear the stage and unlock your first <color=yellow>Contract Mission.</color>";
            else if (Career_Data.CheckWorldChangeRecord(Arena_Manager.ArenaProgress.BaseSecure))
                inPostFix = "Try out the <color=yellow>Sleeper Bed</color> located in the <color=yellow>Gymnasium</color>.";
            else if (Career_Data.CheckWorldChangeRecord(Arena_Manager.ArenaProgress.LightsOn))
                inPostFix = "Go speak with that odd fellow waiting for you in the lobby. He may be of some use to us.";
            UI_Narration.NarrateLine(currentDoctor, inPostFix, VoiceTypes.Dialogue);
            inPreFixes = new string[] {"Thanks Doc.", "Appreciate it.", "Fantastic. Thanks." };
            UI_Narration.NarrateLine(inSpeaker, PriteVan.RandomElement(inPreFixes), VoiceTypes.Pain);
        }
    }

    /// <summary>
    /// Returns true only during an arena stage; the current stage's mode is checked before the
    /// cast.
    /// </summary>
    public static bool UpgradeUnlocked(ArenaStageUpgrades inUpgrade)
    {
        return Stage_Manager.currentStage && Stage_Manager.currentStage.ReturnGameMode() == GameModes.Arena && UpgradeUnlocked(Stage_Manager.currentStage as StatCard_Stage_Arena, inUpgrade);
    }
    /// <summary>
    /// Contract stages never get upgrades. Warchest access needs FirstSleeper. Summoning minions
    /// needs RescueChef and a stage whose MaxPlayerSquadSize is not 0.
    /// </summary>
    public static bool UpgradeUnlocked(StatCard_Stage_Arena inStage, ArenaStageUpgrades inUpgrade)
    {
        if (inStage.ArenaMode == Arena_Manager.ArenaMode.Contract)
            return false;
        switch (inUpgrade)
        {
            case ArenaStageUpgrades.WarchestAccess:
                return Career_Data.CheckWorldChangeRecord(Arena_Manager.ArenaProgress.FirstSleeper);
            case ArenaStageUpgrades.SummonMinions:
                return Career_Data.CheckWorldChangeRecord(Arena_Manager.ArenaProgress.RescueChef) && inStage.MaxPlayerSquadSize != 0;
            default: return false;
        }
    }

    /// <summary>
    /// EnterHQ passes each NPC's membership in this set to its level-up check and then clears the
    /// set.
    /// </summary>
    public static HashSet<Char_Data> NPCsAtLevelCap = new HashSet<Char_Data>();

    /// <summary>
    /// Asks for confirmation, and the imprint button runs ImprintPlayer.
    /// </summary>
    public static void Event_Imprint()
    {
        List<string> menuLines = new List<string>();
        menuLines.Add("Imprint Character");
        menuLines.Add("<i>Are you sure?</i> Your character will start all progress from the beginning, but will gain an <color=white><b>Imprint,</b></color> making them stronger on further playthroughs.\n\n<color=red><i>[You may quit now to continue playing]</i></color>");
        List<UI_MenuButtons.ButtonInfo> menuButtons = new List<UI_MenuButtons.ButtonInfo>();
        menuButtons.Add(new UI_MenuButtons.ButtonInfo("<color=#77FF77>Imprint Me!</color>", ImprintPlayer));
        menuButtons.Add(new UI_MenuButtons.ButtonInfo("Nevermind", null));
        UI_MenuButtons.NewMenu(menuLines, null, menuButtons);
    }

    /// <summary>
    /// Starts the scene's cutscene found by the serial imprint, and returns false when no such
    /// cutscene exists.
    /// </summary>
    private static bool ImprintPlayer()
    {
        Cutscene.Cutscene_Instance imprintCutscene = Event_Manager.ReturnObjectBySerialAndType<Cutscene.Cutscene_Instance>("imprint");
        if (!imprintCutscene)
            return false;
        imprintCutscene.BeginCutscene();
        return true;
    }
}
