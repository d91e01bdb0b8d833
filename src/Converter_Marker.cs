/*
 * Turns editor-placed Marker components into runtime objects built from library prefabs, then
 * links them together and removes the markers. Call the public methods in order: RunScan, then
 * RunConversion, then EndConversion. RunScan collects markers under the given roots into the
 * shared static ScannedMarkers list and sorts them. RunConversion sends each marker through
 * ConvertToMarkerObject, which picks a ReplaceMarker overload by marker type, instantiates a
 * prefab at the marker's pose and copies its fields. Each new object is stored on the marker's
 * CreatedObject, so later conversions and EndConversion's FinalizeMarker can resolve links between
 * markers. FinalizeMarker then fills path, patrol, boss-phase and cutscene links and destroys
 * every marker.
 */
using Cutscene;
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Converter_Marker
{
    /// <summary>
    /// Shared by all three phases. It is only emptied in EndConversion, so calling RunScan twice
    /// without EndConversion in between adds the same markers again.
    /// </summary>
    private static List<Marker> ScannedMarkers = new List<Marker>();
    /// <summary>
    /// Markers are sorted ascending by this value, and any type not listed gets 0. Zone_Spawner's
    /// 500 puts it after Marker_Character and Marker_Squad (both 0), so their CreatedObject already
    /// exists when the spawner zone links to them. Lookup uses the exact runtime type, so a
    /// subclass of Zone_Spawner would fall back to 0.
    /// </summary>
    private static Dictionary<Type, int> SortPriorityByType = new Dictionary<Type, int>()
    {
        { typeof(Marker), -100 },
        { typeof(Zone_Spawner), 500 }
    };
    /// <summary>
    /// Gives the default loadout card name for each pool when a WeaponLoadout_STP has no usable
    /// MadCard. Names are looked up as written, including the double spaces. Unarmed has no name. A
    /// pool missing from this table makes the indexer throw KeyNotFoundException, which
    /// RunConversion catches and logs.
    /// </summary>
    private static Dictionary<WeaponLoadout_STP.LoadoutPools, string> LoadoutsByDisplayName = new Dictionary<WeaponLoadout_STP.LoadoutPools, string>() {
        { WeaponLoadout_STP.LoadoutPools.Unarmed, null },
        { WeaponLoadout_STP.LoadoutPools.Melee_ALL, "Melee ALL" },
        { WeaponLoadout_STP.LoadoutPools.Melee_HUGE, "Melee HUGE" },
        { WeaponLoadout_STP.LoadoutPools.Melee_T2, "Melee T2" },
        { WeaponLoadout_STP.LoadoutPools.Melee_T4, "Melee T4" },
        { WeaponLoadout_STP.LoadoutPools.Melee_T6, "Melee T6" },
        { WeaponLoadout_STP.LoadoutPools.Melee_T8, "Melee T8" },
        { WeaponLoadout_STP.LoadoutPools.MERCs_T3, "MERCs T3" },
        { WeaponLoadout_STP.LoadoutPools.MERCs_T5, "MERCs T5" },
        { WeaponLoadout_STP.LoadoutPools.NEXUS_T5, "NEXUS T5" },
        { WeaponLoadout_STP.LoadoutPools.NEXUS_T6_Melee, "NEXUS T6 Melee" },
        { WeaponLoadout_STP.LoadoutPools.NEXUS_T7_Ranged, "NEXUS T7 Ranged" },
        { WeaponLoadout_STP.LoadoutPools.NEXUS_T8, "NEXUS T8" },
        { WeaponLoadout_STP.LoadoutPools.Ranged_ALL, "Ranged ALL" },
        { WeaponLoadout_STP.LoadoutPools.Ranged_T2_Pistol, "Ranged T2  [Pistol]" },
        { WeaponLoadout_STP.LoadoutPools.Ranged_T3_Pistol, "Ranged T3  [Pistol+]" },
        { WeaponLoadout_STP.LoadoutPools.Ranged_T5_Pistol_Shot, "Ranged T5  [Pistol+Shot]" },
        { WeaponLoadout_STP.LoadoutPools.Ranged_T5_SMG, "Ranged T5  [SMG]" },
        { WeaponLoadout_STP.LoadoutPools.Ranged_T7_SMG, "Ranged T7  [SMG+]" },
        { WeaponLoadout_STP.LoadoutPools.Ranged_T8_Rifle, "Ranged T8  [Rifle]" },
        { WeaponLoadout_STP.LoadoutPools.ROBOT_T3, "ROBOT T3" },
        { WeaponLoadout_STP.LoadoutPools.Street_T2_Toughs, "Street T2 (Toughs)" },
        { WeaponLoadout_STP.LoadoutPools.Street_T5_Hunters, "Street T5 (Hunters)" },
        { WeaponLoadout_STP.LoadoutPools.Tools_T1, "Tools T1" },
        { WeaponLoadout_STP.LoadoutPools.Tools_T3_MERC, "Tools T3 (MERC)" },
        { WeaponLoadout_STP.LoadoutPools.Tools_T4_BANDIT, "Tools T4 (BANDIT)" },
        { WeaponLoadout_STP.LoadoutPools.Tools_T6, "Tools T6" },
    };

    #region MARKER -> OBJECT Conversion


    /// <summary>
    /// Passing true to GetComponentsInChildren includes markers on inactive objects, so disabled
    /// markers are converted too and keep their inactive state. Markers from every root are
    /// appended before one sort. List.Sort is not stable, so markers with equal priority may not
    /// keep their hierarchy order.
    /// </summary>
    public static void RunScan(GameObject[] inRootObjs)
    {
        foreach (var curRootObj in inRootObjs)
            ScannedMarkers.AddRange(curRootObj.GetComponentsInChildren<Marker>(true));
        ScannedMarkers.Sort((a, b) => ReturnSortPriority(a.GetType()).CompareTo(ReturnSortPriority(b.GetType())));
    }
    /// <summary>
    /// Exact-type lookup. For example, typeof(Zone_Spawner) gives 500, typeof(Marker_Item) gives 0,
    /// and typeof(Marker) gives -100.
    /// </summary>
    private static int ReturnSortPriority(Type inType)
    {
        return SortPriorityByType.ContainsKey(inType) ? SortPriorityByType[inType] : 0;
    }


    /// <summary>
    /// Each marker is converted inside its own try, so an exception only logs that marker and the
    /// loop continues. The summary line is added only after a successful conversion. The count
    /// printed is the size of the whole list, failures included.
    /// </summary>
    public static void RunConversion()
    {
        string byTypeLog = "";
        foreach(Marker curMarker in ScannedMarkers)
        {
            try
            {
                ConvertToMarkerObject(curMarker);
                    
                byTypeLog += "  > Converting [<color=white>" + curMarker.name + "</color>] as Proxy Type (<color=white>" + curMarker.GetType() + "</color>)\n";
            }
            catch (Exception e) { Debug.LogError(" == MARKER ERROR == " + e); }

        }
        Debug.Log(" >> All <color=white>Marker</color> Conversions: [" + ScannedMarkers.Count +"]\n" + byTypeLog);
    }


    /// <summary>
    /// Must run after RunConversion, because FinalizeMarker reads CreatedObject links across all
    /// markers. Every scanned marker is finalized and its GameObject destroyed, even if its
    /// conversion failed.
    /// </summary>
    public static void EndConversion()
    {
        foreach (Marker curMarker in ScannedMarkers)
        {
            FinalizeMarker(curMarker);
        }
        ScannedMarkers.Clear();
    }


    /// <summary>
    /// The type checks run in order and the first match wins, so derived marker types must be
    /// tested before their bases. Marker_Boss and Marker_Player are passed on as Marker_Character
    /// further down, so they are checked before Marker_Character. Otherwise they would take the
    /// plain character branch.
    /// </summary>
    public static void ConvertToMarkerObject(Marker inMarker)
    {
        MonoBehaviour converted = null;


        if (typeof(Marker_Waypoint).IsAssignableFrom(inMarker.GetType()))
        {
            converted = ReplaceMarker(inMarker as Marker_Waypoint);
        }
        else
        if (typeof(Marker_Boss).IsAssignableFrom(inMarker.GetType()))
        {
            converted = ReplaceMarker(inMarker as Marker_Boss);
        }
        else
        if (typeof(Marker_Player).IsAssignableFrom(inMarker.GetType()))
        {
            converted = ReplaceMarker(inMarker as Marker_Player);
        }
        else
        if (typeof(Marker_Character).IsAssignableFrom(inMarker.GetType()))
        {
            converted = ReplaceMarker(inMarker as Marker_Character);
        }
        else
        if (typeof(Marker_Dummy).IsAssignableFrom(inMarker.GetType()))
        {
            converted = ReplaceMarker(inMarker as Marker_Dummy);
        }
        else
        if (typeof(Marker_Squad).IsAssignableFrom(inMarker.GetType()))
        {
            converted = ReplaceMarker(inMarker as Marker_Squad);
        }
        else
        if (typeof(Marker_Item).IsAssignableFrom(inMarker.GetType()))
        {
            converted = ReplaceMarker(inMarker as Marker_Item);
        }

        else
        // ~~~ ZONES ~~~
        if (typeof(Zone_Camera).IsAssignableFrom(inMarker.GetType()))
        {
            converted = ReplaceMarker(inMarker as Zone_Camera);
        }
        else
        if (typeof(Zone_Dead).IsAssignableFrom(inMarker.GetType()))
        {
            converted = ReplaceMarker(inMarker as Zone_Dead);
        }
        else
        if (typeof(Zone_OffLimits).IsAssignableFrom(inMarker.GetType()))
        {
            converted = ReplaceMarker(inMarker as Zone_OffLimits);
        }
        else
        if (typeof(Zone_Spawner).IsAssignableFrom(inMarker.GetType()))
        {
            converted = ReplaceMarker(inMarker as Zone_Spawner);
        }
        else
        if (typeof(Zone_Event).IsAssignableFrom(inMarker.GetType()))
        {
            converted = ReplaceMarker(inMarker as Zone_Event);
        }
        else
        // ~~~ MISC ~~~
        if (typeof(Marker_StageStart).IsAssignableFrom(inMarker.GetType()))
        {
            // A null result means the stage card was not found. The method returns without logging
            // an error and without setting CreatedObject.
            converted = ReplaceMarker(inMarker as Marker_StageStart);
            if (!converted)
                return;
        }
        else
        if (typeof(Marker_Cutscene).IsAssignableFrom(inMarker.GetType()))
        {
            // Cutscene markers are built by Converter_Cutscene. As with the stage starter, a null
            // result returns silently.
            converted = Converter_Cutscene.ReplaceMarker(inMarker as Marker_Cutscene);
            if (!converted)
                return;
        }

        // Reached when no branch matched the marker's type, or when a ReplaceMarker overload
        // returned null. In both cases the marker keeps no CreatedObject.
        if (!converted)
        {
            Debug.LogError($"ERROR! Cannot swap Marker {inMarker.name} of type {inMarker.GetType()} ...nothing to proxy!");
            Mod_Manager.AddToLog("  ! ERROR: Marker named \"" + inMarker.name + "\" could not find object to replace.", Mod_Manager.LogType.Standard);
            return;
        }
        ApplyBaseMonoBehaviourValues(converted, inMarker);
    }


    /// <summary>
    /// Setting CreatedObject here is what lets later conversions (spawner zones, door links) and
    /// FinalizeMarker find this marker's replacement. The active state is copied from the marker's
    /// own activeSelf, not its hierarchy state.
    /// </summary>
    public static void ApplyBaseMonoBehaviourValues(MonoBehaviour inNewMonoBehaviour, Marker inMarker)
    {
        inNewMonoBehaviour.name = inMarker.name;
        inMarker.CreatedObject = inNewMonoBehaviour;
        inNewMonoBehaviour.gameObject.SetActive(inMarker.gameObject.activeSelf);
    }
    /// <summary>
    /// Called right after Instantiate in every local ReplaceMarker overload. The serial number is
    /// copied only when the new object is a World_Object, while the enabled flag and active state
    /// are always mirrored from the marker.
    /// </summary>
    public static void SetCoreValues(Marker inMarker, MonoBehaviour inObj)
    {
        // SERIAL NUMBER
        if(typeof(World_Object).IsAssignableFrom(inObj.GetType()))
            (inObj as World_Object).SerialNumber = inMarker.SerialNumber;
        inObj.enabled = inMarker.enabled;
        inObj.gameObject.SetActive(inMarker.gameObject.activeSelf);
    }



    #region WORLD OBJECTS



    #region MARKERS


    #region MAPPING

    /// <summary>
    /// Picks the prefab from the waypoint's Type. Standard and any unlisted value both produce a
    /// path node.
    /// </summary>
    private static Room_Point ReplaceMarker(Marker_Waypoint inMarker)
    {
        Room_Point swapResource;
        switch (inMarker.Type)
        {
            case Marker_Waypoint.MarkerType.Sniper:
                swapResource = LibraryStorageList.Library.Mrkr_SniperNode;
                break;
            case Marker_Waypoint.MarkerType.Spawn:
                swapResource = LibraryStorageList.Library.Mrkr_SpawPoint;
                break;

            case Marker_Waypoint.MarkerType.Standard:
            default:
                swapResource = LibraryStorageList.Library.Mrkr_PathNode;
                break;
        }
        // This rotates the marker itself before instantiating. LookRotation(up, right) makes the
        // new forward equal the marker's old up and the new up equal its old right, so the
        // prefab's forward axis lines up with the marker's up axis. The marker is destroyed later,
        // so this change does not last.
        inMarker.transform.rotation = Quaternion.LookRotation(inMarker.transform.up, inMarker.transform.right);

        // SET UP REFERENCES
        Room_Point newNode;
        // The node is parented to the marker's parent, not to the marker, so it survives when
        // FinalizeMarker destroys the marker's GameObject.
        newNode = MonoBehaviour.Instantiate(swapResource, inMarker.transform.position, inMarker.transform.rotation, inMarker.transform.parent);
        SetCoreValues(inMarker, newNode);
        newNode.floatingPoint = inMarker.Floating;

        return newNode;
    }

    #endregion


    #region SPAWNING

    /// <summary>
    /// Shared by the character, boss and squad conversions. Patrol paths are not built here because
    /// they reference waypoint objects that may not exist yet; FinalizeMarker adds them.
    /// </summary>
    private static void SetDataAssignerValues(Marker_DataAssigner inMarker, DataAssigner inObj)
    {
        inObj.myFaction = inMarker.Faction;
        inObj.alertStatus = inMarker.Alertness;
        inObj.SpawnEnabled = inMarker.SpawnEnabled;

        // CHATTER
        if (inMarker.Chatter != null)
        {
            // Built only when the marker has chatter. A null SpeakLine becomes an empty string,
            // and the animation clip is resolved through Converter_SC.ConvertToGameAsset.
            inObj.spawnChatter = new SpawnChatter_Action.SpawnChatter(ChatterTypes.NONE)
            {
                myChatter = inMarker.Chatter.SpeakLine ?? "",
                myAnim = Converter_SC.ConvertToGameAsset(inMarker.Chatter.AnimClip, null, Storage_GameAssets.LoadAnim, LibraryStorageList.Library.AnimClips),
                secondDelay = inMarker.Chatter.SecondsDelay,
                amNarrative = inMarker.Chatter.Narrative,
                playInCombat = inMarker.Chatter.PlayInCombat,
            };
        }


        // PATROL PATH
        if (inMarker.PatrolParams != null)
        {
            // Only the two flags are copied now. FinalizeMarker adds the paths to
            // myPatrolParameters later, under the same PatrolParams != null condition, so that
            // object always exists when it is needed.
            inObj.myPatrolParameters = new PatrolParameters() {

                NeverWander = inMarker.PatrolParams.NeverWander,
                FollowLeader = inMarker.PatrolParams.FollowLeader,
            };
        }
    }

    #region CHARACTER
    /// <summary>
    /// Called by both the character and boss conversions after SetDataAssignerValues.
    /// </summary>
    private static void SetCharacterAssignerValues(Marker_Character inMarker, Char_DataAssigner inObj)
    {
        // Card resolution goes MadCard first, then the Character enum name with "__" turned into a
        // space, then "Specter". For example, an enum value named A__B looks up "A B".
        inObj.myType = ReturnCardFromMarker<StatCard_Character>(inMarker.MadCard, inMarker.Character.ToString().Replace("__", " "), "Specter");
        inObj.myControlType = inMarker.Controller;
        inObj.DisplayedName = inMarker.CustomName;
        inObj.AssignSerialNumber = inMarker.AssignSerialNumber ?? "";

        // EQUIPMENT
        inObj.WipeDefaultHeld = inMarker.ClearDefaultWeapons;
        // Index 0 is the right hand and 1 the left. An empty name leaves that slot null.
        inObj.itemsHeld = new StatCard_Weapon[] {
            (inMarker.Held_R != "") ? StatCard_Base.ReturnCardByName<StatCard_Weapon>(inMarker.Held_R) : null,
            (inMarker.Held_L != "") ? StatCard_Base.ReturnCardByName<StatCard_Weapon>(inMarker.Held_L) : null,
        };
        inObj.itemsBack = new StatCard_Weapon[] {
            (inMarker.Stow_R != "") ? StatCard_Base.ReturnCardByName<StatCard_Weapon>(inMarker.Stow_R) : null,
            (inMarker.Stow_L != "") ? StatCard_Base.ReturnCardByName<StatCard_Weapon>(inMarker.Stow_L) : null,
        };
        // The 'as' cast leaves itemThrown null when the named weapon is not a StatCard_Thrown.
        inObj.itemThrown = (inMarker.Thrown == "") ? null : StatCard_Base.ReturnCardByName<StatCard_Weapon>(inMarker.Thrown) as StatCard_Thrown;
        // The array matches the length of Worn. Null or empty entries leave null gaps at their
        // index, so positions line up with the marker.
        inObj.itemsWorn = new StatCard_Armor[inMarker.Worn.Length];
        for (int I = 0; I < inMarker.Worn.Length; I++) {            
            if(inMarker.Worn[I] != null && inMarker.Worn[I] != "")
            {
                inObj.itemsWorn[I] = StatCard_Base.ReturnCardByName<StatCard_Armor>(inMarker.Worn[I]);
            }
        }
        // The keycard name is passed without the empty-string check used for weapons.
        inObj.myKeycard = StatCard_Base.ReturnCardByName<StatCard_Collectible>(inMarker.Keycard);

        // TRAITS , BEHAVIORS
        inObj.AddTraits = new List<TraitList>(inMarker.AddTraits);
        inObj.RemoveTraits = new List<TraitList>(inMarker.RemoveTraits);
        inObj.AddBehaviors = new List<BehaviorList>(inMarker.AddBehaviors);
        inObj.RemoveBehaviors = new List<BehaviorList>(inMarker.RemoveBehaviors);
        inObj.RemoveSkills = new List<SkillsList>(inMarker.RemoveSkills);
        inObj.AddModules = new List<string>(inMarker.AddModules);

        // SPAWN
        if (inMarker.SpawnFromDoor)
            inObj.SpawnToEntranceOrVehicle = inMarker.SpawnFromDoor.CreatedObject as Person_Repository;

        // These five flags are copied unchanged from the marker.
        inObj.amEssential = inMarker.AmEssential;
        inObj.FixedInPlace = inMarker.FixedInPlace;
        inObj.canPlayerSquad = inMarker.ToPlayerSquad;
        inObj.PermanentSquadmate = inMarker.PermanentSquadmate;
        inObj.amInvincible = inMarker.AmInvincible;

    }


    /// <summary>
    /// Setup order is core values, then shared data-assigner values, then character values, all on
    /// the Mrkr_Spawner prefab instance.
    /// </summary>
    private static Char_DataAssigner ReplaceMarker(Marker_Character inMarker)
    {
        // SET UP REFERENCES
        Char_DataAssigner newAssigner;
        newAssigner = MonoBehaviour.Instantiate(LibraryStorageList.Library.Mrkr_Spawner,
                                                inMarker.transform.position, inMarker.transform.rotation, inMarker.transform.parent);

        SetCoreValues(inMarker, newAssigner);
        SetDataAssignerValues(inMarker, newAssigner);
        SetCharacterAssignerValues(inMarker, newAssigner);
        return newAssigner;
    }
    /// <summary>
    /// Runs the normal character conversion, then forces the controller type and faction to Player.
    /// This overrides whatever Controller and Faction the marker set.
    /// </summary>
    private static Char_DataAssigner ReplaceMarker(Marker_Player inMarker)
    {
        // SET PLAYER DEFAULTS
        Char_DataAssigner newAssigner = ReplaceMarker(inMarker as Marker_Character);
        newAssigner.myControlType = Controller_Base.ControllerType.Player;
        newAssigner.myFaction = Factions.Player;
        return newAssigner;
    }
    #endregion
    #region BOSS
    /// <summary>
    /// Uses the same three setup steps as a character, on the Mrkr_Boss prefab.
    /// </summary>
    private static Boss_DataAssigner ReplaceMarker(Marker_Boss inMarker)
    {
        // SET UP REFERENCES
        Boss_DataAssigner newAssigner;
        newAssigner = MonoBehaviour.Instantiate(LibraryStorageList.Library.Mrkr_Boss,
                                                inMarker.transform.position, inMarker.transform.rotation, inMarker.transform.parent);

        SetCoreValues(inMarker, newAssigner);
        SetDataAssignerValues(inMarker, newAssigner);
        SetCharacterAssignerValues(inMarker, newAssigner);


        // BOSS SPECIFICS
        newAssigner.AllPatterns = new List<BossPatternData>();
        // Patterns are added in marker order. FinalizeMarker depends on this, because it matches
        // AllPatterns[I] on the assigner with AllPatterns[I] on the marker to attach phase nodes.
        foreach (BossPatternData_STP cur in inMarker.AllPatterns)
            newAssigner.AllPatterns.Add(Extract_BossPattern(cur));
        // The defeat speech and stagger-death flag are copied unchanged from the marker.
        newAssigner.BossDefeatSpeech = inMarker.BossDefeatSpeech;
        newAssigner.StaggerDeath = inMarker.StaggerDeath;

        return newAssigner;
    }
    /// <summary>
    /// Copies each pattern field one to one and converts the completion event through
    /// Converter_Event.ReturnEvent. PhaseNodes is left unset here; FinalizeMarker fills it once
    /// waypoints exist.
    /// </summary>
    private static BossPatternData Extract_BossPattern(BossPatternData_STP inConvert)
    {
        return new BossPatternData()
        {
            BossSays = inConvert.BossSays,
            WipleModulesEachPattern = inConvert.WipeModulesEachPattern,
            ConstantModules = inConvert.ConstantModules,
            RemoveModules = inConvert.RemoveModules,
            PhaseModules = inConvert.PhaseModules,
            OneShots = inConvert.OneShots,
            BehaviorAdd = inConvert.BehaviorAdd,
            BehaviorRemove = inConvert.BehaviorRemove,
            TraitAdd = inConvert.TraitAdd,
            TraitRemove = inConvert.TraitRemove,
            PatternBonuses = inConvert.PatternBonuses,
            CompletionEvent = Converter_Event.ReturnEvent(inConvert.CompletionEvent)
        };
    }
    #endregion
    #region SQUAD
    /// <summary>
    /// Squads get core and shared data-assigner values but no character values, then the wave
    /// settings below.
    /// </summary>
    private static Squad_DataAssigner ReplaceMarker(Marker_Squad inMarker)
    {
        // SET UP REFERENCES
        Squad_DataAssigner newAssigner;
        newAssigner = MonoBehaviour.Instantiate(LibraryStorageList.Library.Mrkr_Squad,
                                                inMarker.transform.position, inMarker.transform.rotation, inMarker.transform.parent);

        SetCoreValues(inMarker, newAssigner);
        SetDataAssignerValues(inMarker, newAssigner);

        // SQUAD SPECIFICS
        newAssigner.SecondsInRoomTilSpawn = inMarker.SecondsInRoomTilSpawn;
        // Null door entries stay as null entries, so the list keeps the marker's order and length.
        // A door whose CreatedObject is missing or not a Person_Repository also gives null.
        newAssigner.SpawnToEntranceOrVehicle = inMarker.SpawnFromDoors.ConvertAll(o => o != null ? o.CreatedObject as Person_Repository : null);
        // These enum casts map by underlying integer value, so the marker-side and game-side enums
        // must keep the same numbering.
        newAssigner.SpawnRequirement = (Squad_DataAssigner.SpawnRules)inMarker.SpawnRequirement;
        newAssigner.SpawnRestriction = (Squad_DataAssigner.SpawnRules)inMarker.SpawnRestriction;
        newAssigner.SpawnFrequencySlowdownMult = inMarker.SpawnFrequencySlowdownMult;
        newAssigner.NeverendingWaves = inMarker.NeverendingWaves;
        newAssigner.SpawnDuringCutscenes = inMarker.SpawnDuringCutscenes;
        newAssigner.IgnoreFactionAllyCount = inMarker.IgnoreFactionAllyCount;
        // The wave spawn type is also cast by integer value into Wave_Manager.TandemTypes.
        newAssigner.WaveSpawnType = (Wave_Manager.TandemTypes)inMarker.WaveSpawnType;
        newAssigner.MissionWaveStart = inMarker.StartText;
        newAssigner.MissionWaveStart_Sub = inMarker.StartText_Sub;
        newAssigner.MissionWaveEnd = inMarker.EndText;
        newAssigner.MissionWaveEnd_Sub = inMarker.EndText_Sub;
        // Each wave list is mapped through the private Convert extension overloads below, chosen
        // by the list's element type.
        newAssigner.Wave = new WaveSpawn() { 
            MaxSquadSize = inMarker.Wave.MaxSquadSize, 
            MaxUnitCount = inMarker.Wave.MaxUnitCount,


            UnitTypes = inMarker.Wave.WaveUnits.ConvertAll(o => Convert(o)),
            WeaponStock = inMarker.Wave.WeaponStock.ConvertAll(o => Convert(o)),
            WeaponStock_RandomSeed = inMarker.Wave.WeaponStock_RandomSeed,
            WeaponDrafts = inMarker.Wave.WeaponDrafts.ConvertAll(o => Convert(o)),
            Bosses = inMarker.Wave.Bosses.ConvertAll(o => Convert(o)),
            CustomSquads = inMarker.Wave.CustomSquads.ConvertAll(o => Convert(o))
        };

        return newAssigner;
    }
    #endregion
    /// <summary>
    /// A dummy becomes a background character built from the Mrkr_BGChar prefab. It uses the same
    /// card fallback chain as spawned characters.
    /// </summary>
    private static Char_Background ReplaceMarker(Marker_Dummy inMarker)
    {
        // SET UP REFERENCES
        Char_Background newMarker = MonoBehaviour.Instantiate(LibraryStorageList.Library.Mrkr_BGChar, inMarker.transform.position, inMarker.transform.rotation, inMarker.transform.parent);
        SetCoreValues(inMarker, newMarker);

        // CHARACTER ASSIGNER
        newMarker.Type = ReturnCardFromMarker<StatCard_Character>(inMarker.MadCard, inMarker.Character.ToString().Replace("__", " "), "Specter");

            // UNIFORM/EQUIP
        if (inMarker.AdditionalArmor != null && inMarker.AdditionalArmor.Length != 0)
            newMarker.AdditionalArmor = Converter_SC.ConvertToStatCardList(new List<string>(inMarker.AdditionalArmor), new List<StatCard_Armor>());
        // Uniforms are extracted through Converter_SC.Extract_List with
        // Converter_SC.Extract_Uniform as the per-item conversion.
        newMarker.Uniforms = Converter_SC.Extract_List(inMarker.Uniforms, new List<UniformWearable>(), new Converter_SC.ExtractAction_List<UniformWearable, Converter_SC.UniformWearable_JSON>(Converter_SC.Extract_Uniform));
        // Entries are appended to the prefab's existing HeldInHands list. An empty name adds a
        // null slot.
        foreach (string cur in inMarker.HeldInHands )
            newMarker.HeldInHands.Add((cur != "") ? StatCard_Base.ReturnCardByName<StatCard_Weapon>(cur) : null);

        // ANIMATION
        newMarker.DefaultAnim = (inMarker.PlayStates.Length == 0) ? 0 : inMarker.PlayStates.RandomElement();
        newMarker.StartAnim = (inMarker.StartStates.Length == 0) ? "" : inMarker.StartStates.RandomElement();
        newMarker.RandomizeStartTime = inMarker.RandomizeStartTime;
        newMarker.PlaySounds = inMarker.PlaySounds;
        newMarker.RemoveColliders = inMarker.RemoveColliders;
        newMarker.AmHittable = inMarker.AmHittable;
        // An override controller is built only when a base controller is set and either every clip
        // is to be replaced or a replacement list exists.
        if (inMarker.Controller && (inMarker.ReplaceAll || inMarker.ReplaceAnims != null))
        {
            // The override wraps the marker's controller and gets the suffix "_OVERRIDE" so the
            // two can be told apart by name.
            newMarker.myController = new AnimatorOverrideController(inMarker.Controller);
            newMarker.myController.name = inMarker.Controller.name + "_OVERRIDE";
            // get all current anims
            List<KeyValuePair<AnimationClip, AnimationClip>> animationPairs = new List<KeyValuePair<AnimationClip, AnimationClip>>();
            for (int I = 0; I < newMarker.myController.animationClips.Length; I++)
            {
                // With ReplaceAll, every clip in the controller is a candidate. Otherwise only
                // non-null clips that appear in ReplaceAnims are.
                if (inMarker.ReplaceAll || (newMarker.myController.animationClips[I] != null && inMarker.ReplaceAnims.Contains(newMarker.myController.animationClips[I])))
                {
                    // The replacement is the game asset with the same clip name. When none is
                    // found the pair is skipped, so the original clip stays in use.
                    AnimationClip replaceClip = Converter_SC.ConvertToGameAsset(newMarker.myController.animationClips[I].name, null, Storage_GameAssets.LoadAnim, LibraryStorageList.Library.AnimClips);
                    if(replaceClip)
                      animationPairs.Add(new KeyValuePair<AnimationClip, AnimationClip>(newMarker.myController.animationClips[I], replaceClip));
                }
            }
            (newMarker.myController as AnimatorOverrideController).ApplyOverrides(animationPairs);
        }


        return newMarker;
    }
    #endregion
    #region ITEM
    /// <summary>
    /// Items come from the Mrkr_Item prefab and map one to one from the marker's fields.
    /// </summary>
    private static Item_DataAssigner ReplaceMarker(Marker_Item inMarker)
    {
        Item_DataAssigner newMarker = MonoBehaviour.Instantiate(LibraryStorageList.Library.Mrkr_Item, inMarker.transform.position, inMarker.transform.rotation, inMarker.transform.parent);
        SetCoreValues(inMarker, newMarker);
        // This overwrites any serial number SetCoreValues set, using the marker's
        // AssignSerialNumber instead.
        newMarker.SerialNumber = inMarker.AssignSerialNumber;
        // The item is looked up by MadCard through StatCard_Item.ReturnItemByName_Weapon_Collect.
        newMarker.myItem = StatCard_Item.ReturnItemByName_Weapon_Collect(inMarker.MadCard);
        newMarker.physicsStartOn = inMarker.PhysicsOn;
        newMarker.preserveParent = inMarker.SpawnIntoParent;
        newMarker.extraMags = inMarker.BonusMags;
        newMarker.SpawnForce_World = inMarker.SpawnForce;
        return newMarker;
    }
    #endregion
    #endregion


    #region ZONES

    /// <summary>
    /// Camera zones copy settings, re-home the camera point, and swap the prefab's default box
    /// collider for the marker's trigger colliders.
    /// </summary>
    private static Camera_Area ReplaceMarker(Zone_Camera inZone)
    {
        Camera_Area newMarker = MonoBehaviour.Instantiate(LibraryStorageList.Library.Zone_Camera, inZone.transform.position, inZone.transform.rotation, inZone.transform.parent);
        SetCoreValues(inZone, newMarker);
        newMarker.amOn = inZone.AmActive;
        newMarker.Priority = inZone.Priority;
        newMarker.IgnoreWhenMultiplayer = inZone.IgnoreWhenMultiplayer;
        newMarker.TransitionFrames = inZone.TransitionFrames;

        // CAMERA
        newMarker.CameraStationary = inZone.StationaryModifier <= 0;
        // The prefab's camera point is reparented to the zone root first. Only then is the local
        // pose copied from the marker's camera point, so both are measured in the same root space.
        newMarker.CameraPoint.transform.SetParent(newMarker.transform);
        newMarker.CameraPoint.transform.localPosition = inZone.CameraPoint.transform.localPosition;
        newMarker.CameraPoint.transform.localRotation = inZone.CameraPoint.transform.localRotation;
        newMarker.CameraTarget.transform.localPosition = Vector3.zero;
        newMarker.CameraTarget.transform.localRotation = new Quaternion();

        // DELETE DEFAULT
        Collider defaultCol = newMarker.GetComponentInChildren<BoxCollider>();
        // Destroy takes effect at the end of the frame, so the tag is cleared first. The collider
        // then stops counting as tagged during the rest of this frame.
        defaultCol.tag = "Untagged";
        GameObject.Destroy(defaultCol.gameObject);

        // MOVE COLLIDERS
        foreach(Collider curCol in inZone.GetComponentsInChildren<Collider>())
        {
            // Only trigger colliders move to the new zone and are tagged "Area". SetParent keeps
            // their world placement. Non-trigger colliders stay on the marker and are destroyed
            // with it in FinalizeMarker.
            if (curCol.isTrigger) {
                curCol.transform.SetParent(newMarker.transform);
                curCol.tag = "Area";
            }
        }
        // MOVEMENT
        newMarker.StationaryModifier = inZone.StationaryModifier;
        newMarker.InfluenceMultiplier = inZone.Influence;
        newMarker.InfluenceByDistance = inZone.InfluenceByDistance;
        newMarker.InfluenceDistanceStart = inZone.InfluenceDistanceStart;
        newMarker.X_Axis_Use = inZone.AxisMult_X;
        newMarker.Y_Axis_Use = inZone.AxisMult_Y;
        newMarker.Z_Axis_Use = inZone.AxisMult_Z;
        // True when any axis multiplier is positive. For example, multipliers X=0, Y=1, Z=0 give
        // true, and all zeros give false.
        newMarker.IgnoreUseAxesForDistanceCheck = inZone.AxisMult_X > 0 || inZone.AxisMult_Y > 0 || inZone.AxisMult_Z > 0;

        newMarker.SnapCamOnEnter = inZone.SnapCamOnEnter;
        newMarker.SnapCamOnExit = inZone.SnapCamOnEnter;
        // Set to true no matter what the marker says.
        newMarker.SnapCamOnStartIn = true;

        // ZONE CUTOFF
        newMarker.DistanceCutoff = inZone.DistanceCutoff;
        // The cutoff distance and its aspect-ratio tracking are copied from the marker.
        newMarker.CutoffUsesAspectRatio = inZone.CutoffTracksAspectRatio;

        return newMarker;
    }

    #region AREA

    /// <summary>
    /// Shared base step for every Event_Area zone. Local scale is copied so the new area has the
    /// same size as the marker volume.
    /// </summary>
    private static void SetValues(AreaZone inZone, Event_Area inObj)
    {
        SetCoreValues(inZone, inObj);
        inObj.transform.localScale = inZone.transform.localScale;


    }

    #region SPAWNER
    /// <summary>
    /// Links only to characters and squads that were already converted. The Zone_Spawner sort
    /// priority makes sure they were.
    /// </summary>
    private static Event_Area_Spawn ReplaceMarker(Zone_Spawner inZone)
    {
        Event_Area_Spawn newObj = MonoBehaviour.Instantiate(LibraryStorageList.Library.Zone_Spawn,
                                                inZone.transform.position, inZone.transform.rotation, inZone.transform.parent);
        SetValues(inZone, newObj);


        // FILL UNTIL CAPACITY REACHED
        newObj.LinkedSpawners = new List<DataAssigner>();
        // Null entries and markers without a CreatedObject are skipped, so this list can be
        // shorter than the marker's lists.
        foreach (Marker_Character cur_C in inZone.EnableCharacters)
            if (cur_C != null && cur_C.CreatedObject)
                newObj.LinkedSpawners.Add(cur_C.CreatedObject as Char_DataAssigner);
        foreach (Marker_Squad cur_S in inZone.EnableSquads)
            if (cur_S != null && cur_S.CreatedObject)
                newObj.LinkedSpawners.Add(cur_S.CreatedObject as Squad_DataAssigner);

        // The spawn buffer is copied unchanged into timeBetweenSpawns.
        newObj.timeBetweenSpawns = inZone.SpawnBuffer;

        return newObj;
    }
    #endregion
    #region TASK/EVENT 
    /// <summary>
    /// Task and event zones from the Zone_Event prefab.
    /// </summary>
    private static Event_Area ReplaceMarker(Zone_Event inZone)
    {
        Event_Area newObj = MonoBehaviour.Instantiate(LibraryStorageList.Library.Zone_Event,
                                                inZone.transform.position, inZone.transform.rotation, inZone.transform.parent);
        SetValues(inZone, newObj);
        newObj.PlayerOnly = inZone.PlayerOnly;

        // The zone's completion event is converted by Converter_Event.ReturnEvent.
        newObj.CompletionEvent = Converter_Event.ReturnEvent(inZone.TaskEvent);
        // ADD ALL TASKS
        foreach(Zone_Event.ZoneTask cur in inZone.Tasks)
            newObj.allPurposes.Add(Converter_Event.Convert(cur));

        return newObj;
    }
    #endregion
    #endregion
    #region RESTRICTED
    /// <summary>
    /// The upcasts pick the AreaZone/Event_Area overload, so the base area setup runs first.
    /// Calling SetValues with the original types would choose this same method again.
    /// </summary>
    private static void SetValues(RestrictedZone inZone, OffLimitZone inObj)
    {
        SetValues(inZone as AreaZone, inObj as Event_Area);
        inObj.DisableWeapons = inZone.DisableWeapons;
        inObj.linkedEntrances = new List<Entrance_Base>();
        // Only doors whose CreatedObject already exists are linked. Null or unconverted doors are
        // skipped.
        foreach (ProxyObj_Door cur_D in inZone.SendTo)
            if (cur_D != null && cur_D.CreatedObject)
                inObj.linkedEntrances.Add(cur_D.CreatedObject as Entrance_Base);
        inObj.PickFromClosest = inZone.SendToClosest;
    }

    /// <summary>
    /// Dead zones add their damage and removal settings on top of the restricted-zone values.
    /// </summary>
    private static Event_Area_DeadDrop ReplaceMarker(Zone_Dead inZone)
    {
        Event_Area_DeadDrop newObj = MonoBehaviour.Instantiate(LibraryStorageList.Library.Zone_Dead,
                                               inZone.transform.position, inZone.transform.rotation, inZone.transform.parent);
        SetValues(inZone, newObj);

        newObj.SendToEntrance = inZone.SendToEntrance;
        newObj.AutoKill = inZone.AutoKill;
        newObj.DealDamage = inZone.DealDamage;
        newObj.RemoveFromGameOnDeath = inZone.RemoveFromGameOnDeath;
        newObj.TraumaDamage = inZone.TraumaDamage;
        newObj.CorpusDamage = inZone.CorpusDamage;
        // The damage-over-time card is looked up by name.
        newObj.ApplyDoT = StatCard_Base.ReturnCardByName<StatCard_DoT>(inZone.ApplyDoT);


        return newObj;
    }
    /// <summary>
    /// Off-limits zones add teleport, removal and despawn-effect settings on top of the
    /// restricted-zone values.
    /// </summary>
    private static Event_Area_OffLimits ReplaceMarker(Zone_OffLimits inZone)
    {
        Event_Area_OffLimits newObj = MonoBehaviour.Instantiate(LibraryStorageList.Library.Zone_OffLimits,
                                                inZone.transform.position, inZone.transform.rotation, inZone.transform.parent);
        SetValues(inZone, newObj);

        newObj.Teleport = inZone.Teleport;
        newObj.Remove = inZone.Remove;
        newObj.DespawnEffect = inZone.DespawnEffect;

        return newObj;
    }
    #endregion
    #endregion

    #region MISC
    /// <summary>
    /// The stage card is looked up before any object is created. When it is missing, null is
    /// returned and nothing is instantiated.
    /// </summary>
    private static Stage_Starter ReplaceMarker(Marker_StageStart inStarter)
    {
        // The lookup asks for StatCard_Stage_Custom, and the result is stored as a StatCard_Stage.
        StatCard_Stage foundStage = Converter_SC.ConvertToStatCard<StatCard_Stage_Custom>(inStarter.Stage);

        if (!foundStage)
            return null;

        Stage_Starter newStarter = MonoBehaviour.Instantiate(LibraryStorageList.Library.Mrkr_StageStart,
                                                inStarter.transform.position, inStarter.transform.rotation, inStarter.transform.parent);
        SetCoreValues(inStarter, newStarter);
        newStarter.Stage = foundStage;
        // World-change requirements, forbidden world changes and the quest-marker flag are copied
        // unchanged.
        newStarter.Prerequisites_WorldChanges = inStarter.WorldChanges_PrerReq;
        newStarter.Forbidden_WorldChanges = inStarter.WorldChanges_Forbid;
        newStarter.PlaceQuestMarkerIfUnbeaten = inStarter.AmQuestIfUnbeaten;


        return newStarter;
    }
    #endregion

    /// <summary>
    /// Runs after every marker has been converted, so links that point at other markers' created
    /// objects can be resolved in any order.
    /// </summary>
    private static void FinalizeMarker(Marker inMarker)
    {
        // Markers with no created object skip every link step, but they are still destroyed below.
        if (inMarker.CreatedObject) {

            // FORCED NODES
            if (typeof(Path_Node).IsAssignableFrom(inMarker.CreatedObject.GetType()) && (inMarker as Marker_Waypoint).ForceConnect != null)
            {
                // Forced links are added only to targets whose created object has a Path_Node
                // component. Null or unconverted targets are skipped.
                Path_Node myNode = (inMarker.CreatedObject as Path_Node);
                foreach (Marker_Waypoint cur_M in (inMarker as Marker_Waypoint).ForceConnect)
                    if (cur_M != null && cur_M.CreatedObject && cur_M.CreatedObject.GetComponent<Path_Node>())
                        myNode.ForceCanSeeTheseNodes.Add((Path_Node)cur_M.CreatedObject);
            }

            // PATROL

            if (typeof(DataAssigner).IsAssignableFrom(inMarker.CreatedObject.GetType()) && (inMarker as Marker_DataAssigner).PatrolParams != null)
            {
                // myPatrolParameters was created in SetDataAssignerValues under the same
                // PatrolParams != null test, so it exists here.
                DataAssigner myObj = inMarker.CreatedObject as DataAssigner;
                foreach (PatrolPath_STP cur_Path in (inMarker as Marker_DataAssigner).PatrolParams.PatrolPaths)
                {
                    // Each marker path becomes one PatrolPath. Its points are converted to
                    // Room_Point objects in marker order.
                    myObj.myPatrolParameters.myPatrolPaths.Add(new PatrolPath() {
                        GenerateReturnPath = cur_Path.GenerateReturnPath,
                        LoopPath = cur_Path.LoopPath,
                        AllPathPoints = ConvertToNodes<Room_Point>(cur_Path.PathPoints)
                    });
                }
            }
            // BOSS PATTERNS
            if (typeof(Boss_DataAssigner).IsAssignableFrom(inMarker.CreatedObject.GetType()))
            {
                // Phase nodes are matched by index, which relies on ReplaceMarker(Marker_Boss)
                // building AllPatterns in the marker's order.
                Boss_DataAssigner myBoss = inMarker.CreatedObject as Boss_DataAssigner;
                for (int I = 0; I < myBoss.AllPatterns.Count; I++)
                {
                    myBoss.AllPatterns[I].PhaseNodes = ConvertToNodes<Path_Node>((inMarker as Marker_Boss).AllPatterns[I].PhaseWaypoints);
                }
            }


            // CUTSCENE
            if(typeof(Cutscene_Instance).IsAssignableFrom(inMarker.CreatedObject.GetType()) && (inMarker as Marker_Cutscene).StartZone)
            {
                (inMarker.CreatedObject as Cutscene_Instance).Area = (inMarker as Marker_Cutscene).StartZone.CreatedObject as Event_Area;
            }
        }
        // MISC.
        GameObject.Destroy(inMarker.gameObject);
    }

    /// <summary>
    /// A null marker gives a null entry, so the result keeps the input's length and order. The
    /// explicit cast means a created object of another type throws InvalidCastException.
    /// </summary>
    private static List<T> ConvertToNodes<T>(Marker_Waypoint[] inArray) where T : Room_Point
    {
        List<T> newList = new List<T>();
        foreach (Marker_Waypoint curNode in inArray)
            newList.Add(curNode ? (T)curNode.CreatedObject : default);
        return newList;
    }
    #endregion


    /// <summary>
    /// Tries three names in turn. First inMadCard, unless it is null, "" or "NONE". Then inDefault,
    /// then inFallback. A null fallback returns null when the first two fail. For example, MadCard
    /// "NONE" with no card named inDefault resolves the card named inFallback.
    /// </summary>
    private static T ReturnCardFromMarker<T>(string inMadCard, string inDefault, string inFallback) where T : StatCard_Base
    {
        T proxyCard = (inMadCard == null || inMadCard == "" || inMadCard == "NONE") ? null : StatCard_Base.ReturnCardByName<T>(inMadCard);
        if (proxyCard == null)
        {
            proxyCard = StatCard_Base.ReturnCardByName<T>(inDefault);
            if (proxyCard == null)
            {
                if (inFallback == null)
                    return null;
                proxyCard = StatCard_Base.ReturnCardByName<T>(inFallback);
            }
        }
        return proxyCard;
    }
    #region EXTRACTION CONVERSION

    /// <summary>
    /// Wave units use the same card fallback chain as placed characters. Total and GenerationScale
    /// are copied unchanged.
    /// </summary>
    private static WaveCharacter Convert(this WaveCharacter_STP inWC)
    {
        return new WaveCharacter()
        {
            Type = ReturnCardFromMarker<StatCard_Character>(inWC.MadCard, inWC.Character.ToString().Replace("__", " "), "Specter"),
            Total = inWC.Total,
            GenerationScale = inWC.GenerationScale
        };
    }
    /// <summary>
    /// The default card name comes from LoadoutsByDisplayName, and there is no final fallback, so
    /// the result can be null.
    /// </summary>
    private static WeaponLoadout Convert(this WeaponLoadout_STP inWC)
    {
        return new WeaponLoadout()
        {
            Loadout = ReturnCardFromMarker<StatCard_Loadout>(inWC.MadCard, LoadoutsByDisplayName[inWC.Loadout], null),
            Count = inWC.Count
        };
    }
    /// <summary>
    /// The draft type is mapped by integer value between the two enums.
    /// </summary>
    private static WeaponDraft Convert(this WeaponDraft_STP inWC)
    {
        return new WeaponDraft()
        {
            Type = (WeaponDraft.DraftTypes)(int)inWC.Type,
            SquadNumber = inWC.SquadNumber
        };
    }
    /// <summary>
    /// Each equipment name is looked up separately. The throwable is null when the named card is
    /// not a StatCard_Thrown.
    /// </summary>
    private static SingleCharacter Convert(this SingleCharacter_STP inWC)
    {
        return new SingleCharacter()
        {
            Type = ReturnCardFromMarker<StatCard_Character>(inWC.MadCard, inWC.Character.ToString().Replace("__", " "), "Specter"),
            SerialNumber = inWC.SerialNumber,
            Weapon = StatCard_Base.ReturnCardByName<StatCard_Weapon>(inWC.Weapon),
            Sidearm = StatCard_Base.ReturnCardByName<StatCard_Weapon>(inWC.Sidearm),
            Throwable = StatCard_Base.ReturnCardByName<StatCard_Weapon>(inWC.Throwable) as StatCard_Thrown,
            Key = StatCard_Base.ReturnCardByName<StatCard_Collectible>(inWC.Key),
            Gear = inWC.Gear.ConvertAll(o => StatCard_Base.ReturnCardByName<StatCard_Armor>(o))
        };
    }
    /// <summary>
    /// Each squad unit goes through the SingleCharacter_STP overload above. Spawn order is copied
    /// unchanged.
    /// </summary>
    private static WaveSquad Convert(this WaveSquad_STP inWC)
    {
        return new WaveSquad()
        {
            SpawnOrder = inWC.SpawnOrder,
            UnitSpawn = inWC.SquadUnits.ConvertAll(o => Convert(o))
        };
    }
    #endregion

    #endregion
}
