using System;
using System.Collections.Generic;
using UnityEngine;
using static PriteVan;

/// <summary>
/// Converts mod JSON cards into runtime events and missions and stores them in static lookups.
/// ClearAllEvents must be called before a fresh load, or old entries block new cards with the same
/// Filename.
/// </summary>
public static class Converter_Event
{
    // -- LISTS -- //
    private static Dictionary<string, Event_Ticket> MasterList_Events = new Dictionary<string, Event_Ticket>();
    /// <summary>
    /// Both lists are keyed by the card's Filename, not its display name. ReturnEvent and
    /// ReturnMission must be given that Filename.
    /// </summary>
    private static Dictionary<string, Mission_Instance> MasterList_Missions = new Dictionary<string, Mission_Instance>();
    // --------------------------------------------------------------------- //

    /// <summary>
    /// Converts the inputed EventCard and MissionCard objects into their
    /// in-game versions by adding them to the internal Lists.
    /// </summary>
    public static void ConvertEventCards(List<EventCard> inEvents, List<MissionCard> inMissions) 
    {
        // Assess //
        Debug.Log("<color=#3388AA>      === Beginning Conversion [<color=#BB99FF>" + inEvents.Count + "</color> Events] [<color=#BB99FF>" + inMissions.Count + "</color> Missions] === </color>");

        // Convert Events //
        foreach (EventCard E in inEvents)
        {
            // The first card with a given Filename wins, and later ones are only logged. A card
            // whose conversion throws is never added, so a later card with the same Filename can
            // still register. The lists are static and keep their entries between calls until
            // ClearAllEvents runs, so converting the same cards twice without clearing reports
            // every one as taken.
            if (!MasterList_Events.ContainsKey(E.Filename)) { RegisterEvent(E); }
            else { Mod_Manager.AddToLog(" > FAILED: " + E.Filename + " - EventCard Filename already taken!", Mod_Manager.LogType.Standard); }
        }

        // Convert Missions //
        foreach (MissionCard M in inMissions)
        {
            // Duplicate handling is the same as for events. Keys use the default case-sensitive
            // string comparison, so names that differ only in case both register.
            if (!MasterList_Missions.ContainsKey(M.Filename)) { RegisterMission(M); }
            else { Mod_Manager.AddToLog(" > FAILED: " + M.Filename + " - MisisonCard Filename already taken!", Mod_Manager.LogType.Standard); }
        }

        // Conclude //
        Debug.Log("<color=#3388AA>      ======================================== </color>");
    }

    /// <summary>
    /// Attempts to convert an EventCard instance into an
    /// Event_Ticket instance. This Event Ticket is used in-game.
    /// </summary>
    private static void RegisterEvent(EventCard inEvent)
    {
        // Attempt //
        try
        {
            // Convert Event //
            MasterList_Events.Add(inEvent.Filename, Convert(inEvent));

            // Log Conversion Success //
            Debug.Log("<color=#89BBDD>Registered</color> <color=#CCFFAA>EVENT</color> <color=white>" + inEvent.Filename + "</color>");
        }
        catch (Exception e) { Debug.LogWarning("<color=red>REGISTRATION FAIL</color> <color=#FFBBBB>EVENT</color> <color=white>" + inEvent.Filename + "</color> \n " + e); }
    }

    /// <summary>
    /// Attempts to convert an MissionCard instance into an
    /// Mission_Instance instance. This Mission Ticket is used in-game.
    /// </summary>
    private static void RegisterMission(MissionCard inMission)
    {
        // Attempt //
        try
        {
            // Convert Misison //
            MasterList_Missions.Add(inMission.Filename, Convert(inMission));

            // Log Conversion Success //
            Debug.Log("<color=#89BBDD>Registered</color> <color=#FFAACC>MISSION</color> <color=white>" + inMission.Filename + "</color>");
        }
        catch (Exception e) { Debug.LogWarning("<color=red>REGISTRATION FAIL</color> <color=#FFBBBB>MISSION</color> <color=white>" + inMission.Filename + "</color> \n " + e); }
    }
    // -------------------------------------------------------- //

    /// <summary>
    /// Returns true/false if the inputted name has an Event_Ticket
    /// in the Master List or not.
    /// </summary>
    public static bool HaveEvent(string inName) { return (inName != null && MasterList_Events.ContainsKey(inName) && MasterList_Events[inName] != null); }

    /// <summary>
    /// Returns true/false if the inputted name has an Mission_Instance
    /// in the Master List or not.
    /// </summary>
    public static bool HaveMission(string inName) { return (inName != null && MasterList_Missions.ContainsKey(inName) && MasterList_Missions[inName] != null); }
    // ------------------------------------------------ //

    /// <summary>
    /// Returns an Event_Ticket in the Master List with the inpuuted
    /// name if there is one.
    /// </summary>
    public static Event_Ticket ReturnEvent(string inName)
    {
        // Have //
        if (HaveEvent(inName)) { return MasterList_Events[inName]; }

        // Missing //
        return null;
    }

    /// <summary>
    /// Returns a Mission_Instance in the Master List with the inpuuted
    /// name if there is one.
    /// </summary>
    public static Mission_Instance ReturnMission(string inName)
    {
        // Have //
        if (HaveMission(inName)) { return MasterList_Missions[inName]; }

        // Missing //
        return null;
    }
    // -------------------------------- //

    /// <summary>
    /// Clears all stored Event_Ticket and Mission_Instance instances 
    /// from the internal storage. MUST do this.
    /// </summary>
    public static void ClearAllEvents() { MasterList_Events.Clear(); MasterList_Missions.Clear(); }
    // ------------------------------------------------------- // 

    /// <summary>
    /// Fills an EventCard object from a json file.
    /// </summary>
    public static EventCard ApplyJSON(this EventCard inEvent, string inJsonObj)
    {
        // FromJsonOverwrite only replaces fields present in the JSON. Fields the JSON omits keep
        // whatever the instance already held.
        JsonUtility.FromJsonOverwrite(inJsonObj, inEvent);
        // The same instance is returned so the call can be chained after construction.
        return inEvent;
    }

    /// <summary>
    /// Fills an MissionCard object from a json file.
    /// </summary>
    public static MissionCard ApplyJSON(this MissionCard inMission, string inJsonObj)
    {
        // As for events, fields missing from the JSON are left untouched on the instance.
        JsonUtility.FromJsonOverwrite(inJsonObj, inMission);
        return inMission;
    }
    // ------------------------------ //

    // -- ENUMS -- //
    /// <summary>
    /// Returns the StatCard for a paramter by name where
    /// possible, or plugs the reference into the field if need be.
    /// </summary>
    public static StatCard_Base ReturnCardRef<T>(Event_System.Parameters inParam) where T : StatCard_Base
    {
        // The card is looked up by name only while CardRef1 is still null, and the result is
        // stored back on the parameter. After the first successful lookup, every later call
        // returns the cached card, even if CardRef_String changes. A failed lookup leaves CardRef1
        // null, so it is retried on the next call.
        if (inParam.CardRef1 == null && inParam.CardRef_String != null && inParam.CardRef_String != "")
        { inParam.CardRef1 = (StatCard_Base)StatCard_Base.ReturnCardByName<T>(inParam.CardRef_String); }
        // May still be null when no name is set or no card matches.
        return inParam.CardRef1;
    }

    /// <summary>
    /// Takes an inputted Event_System.Parameters class instance and
    /// attempts to convert its enum string name to the value asked
    /// for. The inputted generic is the enum type to convert to.
    /// If that conversion fails this method will return the enum
    /// value that already sits in the parameter.
    /// </summary>
    public static T ReturnEnum<T>(Event_System.Parameters inParam) where T : struct, IConvertible
    {
        // Have? //
        if (inParam.Enum_String != null && inParam.Enum_String != "" && 
            Converter_SC.ConvertToEnum(inParam.Enum_String, out T parsed, false)) { return parsed; }

        // Return Given //
        return (T)(object)inParam.Enum1;
    }
    // ------------ //

    // -- CLASSES -- //
    /// <summary>
    /// Converts this EventCard instance into an
    /// Event_Ticket version.
    /// </summary>
    public static Event_Ticket Convert(EventCard inCard)
    {
        // Return //
        return new Event_Ticket()
        {
            Name = inCard.Filename ?? "",
            RepeatEvent = inCard.RepeatEvent,
            Conditions = Convert(inCard.Conditions),
            Actions = Convert(inCard.Actions)
        };
    }
    /// <summary>
    /// Returns all Conditions in this array as a list.
    /// </summary>
    private static List<Event_System.Condition> Convert(EventCard.Condition_JSON[] inArray)
    {
        // Create //
        List<Event_System.Condition> var = new List<Event_System.Condition>();

        // Load //
        if (inArray != null)
        {
            // Entries that are null or have no Type are skipped silently rather than failing the
            // event.
            foreach(EventCard.Condition_JSON CJ in inArray)
                if (CJ != null && CJ.Type != null) { var.Add(Convert(CJ)); }
        }
        // Always a list, empty when the array is null, so callers can iterate without null checks.
        return var;
    }
    /// <summary>
    /// Returns all Actions in this array as a list.
    /// </summary>
    private static List<Event_System.Action> Convert(EventCard.Action_JSON[] inArray)
    {
        // Create //
        List<Event_System.Action> var = new List<Event_System.Action>();

        // Load //
        if (inArray != null)
        {
            // Same filter as for conditions. An action without a Type never reaches
            // ReturnTypeCleaned, which would otherwise index the cleaning table with null.
            foreach (EventCard.Action_JSON AJ in inArray)
                if (AJ != null && AJ.Type != null) { var.Add(Convert(AJ)); }
        }
        // Always a list, never null.
        return var;
    }
    /// <summary>
    /// Sets all values for an Event_System.Paramter from a 
    /// EventCard.Parameter_JSON class.
    /// </summary>
    private static void SetValues(Event_System.Parameters inParam, EventCard.Parameter_JSON inParam_JSON)
    {
        // Core Values //
        inParam.Amount = inParam_JSON.Amount;
        // Null strings are stored as empty, so code reading these parameters can compare against
        // "" without a null check.
        inParam.Location = inParam_JSON.Location ?? "";
        inParam.SerialNumber = inParam_JSON.SerialNumber ?? "";

        // Stat Settings //
        inParam.myOperator = Converter_SC.ConvertToEnum(inParam_JSON.Operator, RelationalOps.GEqual, false);
        inParam.myBoolOp = Converter_SC.ConvertToEnum(inParam_JSON.BoolOp, BoolOps.Toggle, false);
        inParam.myMathOp = Converter_SC.ConvertToEnum(inParam_JSON.MathOp, MathOps.Add, false);
        inParam.Int1 = inParam_JSON.Int1;   inParam.Int2 = inParam_JSON.Int2;
        inParam.String1 = inParam_JSON.String1 ?? ""; inParam.String2 = inParam_JSON.String2 ?? ""; inParam.String3 = inParam_JSON.String3 ?? "";
        inParam.Bool1 = inParam_JSON.Bool1; inParam.Bool2 = inParam_JSON.Bool2;
        // Only the name is kept here. The card itself is resolved lazily by ReturnCardRef.
        inParam.CardRef_String = inParam_JSON.CardRef ?? "";
        // Kept as text so ReturnEnum can parse it into whichever enum type the caller asks for.
        inParam.Enum_String = inParam_JSON.Enum ?? "";

        // References //
        inParam.myCharacterPrimary = Convert(inParam_JSON.CharParam1);
        // The second character parameter is stored as the attacker.
        inParam.myCharacterAttacker = Convert(inParam_JSON.CharParam2);
        inParam.myItem = Convert(inParam_JSON.ItemParam);
        // The three task converters return null when the JSON has no task, so these purpose fields
        // may be null.
        inParam.myInteractivePurpose = Convert(inParam_JSON.TaskInteractive);
        inParam.myEventAreaPurpose = Convert(inParam_JSON.TaskZone);
        inParam.myTargetPurpose = Convert(inParam_JSON.TaskDestroy);
    }

    // - CONDITIONS - //
    /// <summary>
    /// Converts an EventCard.Condition_JSON instance to a
    /// Event_System condition instance.
    /// </summary>
    private static Event_System.Condition Convert(EventCard.Condition_JSON inCond)
    {
        // Create //
        Event_System.Condition Cond = new Event_System.Condition();

        // Set Values //
        SetValues(Cond.myParameters, inCond);

        // Set Cond Specfics //
        Cond.AmModEventCard = true;
        // The cleaned name is parsed instead of the raw Type. "RunMethod" is read as
        // "RunDynamicMethod", and "AchievementUnlock" is parsed as an empty string. Names that do
        // not parse fall back to ConditionTypes.None.
        Cond.myType = Converter_SC.ConvertToEnum(inCond.ReturnTypeCleaned(), ConditionTypes.None, false);
        // AmCheckpoint in the JSON sets CheckpointCondition.
        Cond.CheckpointCondition = inCond.AmCheckpoint; 
        Cond.TrueForever = inCond.TrueForever;

        // Return //
        return Cond;
    }
    // ---------------- //

    // - ACTIONS - //
    /// <summary>
    /// Converts an EventCard.Action_JSON instance to a
    /// Event_System Action instance.
    /// </summary>
    private static Event_System.Action Convert(EventCard.Action_JSON inAct)
    {
        // Create //
        Event_System.Action var = new Event_System.Action();

        // Set Values //
        SetValues(var.myParameters, inAct);

        // Set Event Specifics //
        var.AmModEventCard = true;
        // Action type names go through the same cleaning table. Names that do not parse fall back
        // to ActionTypes.None.
        var.myType = Converter_SC.ConvertToEnum(inAct.ReturnTypeCleaned(), ActionTypes.None, false);

        // Return //
        return var;
    }
    // ------------- //

    // Conversion Type Cleaners //
    /// <summary>
    /// A temporary fix in order to not synch names cross-code. Cleans
    /// condition/action names that won't match for use. 
    /// </summary>
    private static string ReturnTypeCleaned(this EventCard.Parameter_JSON thisParam)
    {
        // Clean if need be //
        if (CleanedTypes.ContainsKey(thisParam.Type)) { return CleanedTypes[thisParam.Type]; }

        // Don't fix //
        return thisParam.Type;
    }
    // Cleaner Dictionary //
    private static Dictionary<string, string> CleanedTypes = new Dictionary<string, string>()
    {
        { "AchievementUnlock", "" },
        { "RunMethod", "RunDynamicMethod" }
    };
    // ------------------ //
    // ------------------------ //

    // - INDIVIDUAL CLASSES - //
    /// <summary>
    /// Sets all values for an Event_System.Parameters_Object class from a 
    /// EventCard.ParamObject_JSON class.
    /// </summary>
    private static void SetValues(Event_System.Parameters_Object inParam, EventCard.ParamObject_JSON inParam_JSON)
    {
        // Core Values //
        inParam.SerialNumber = inParam_JSON.SerialNumber ?? "";

        // Stat Settings //
        inParam.myTargetType = Converter_SC.ConvertToEnum(inParam_JSON.Target, Event_System.TargetType.Any, false);
        // StartVelocity is copied unchanged.
        inParam.StartVelocity = inParam_JSON.StartVelocity;
    }
    /// <summary>
    /// Converts an EventCard.ParamCharacter_JSON instance to a 
    /// Event_System.Parameters_Character instance.
    /// </summary>
    private static Event_System.Parameters_Character Convert(EventCard.ParamCharacter_JSON inCharParam)
    {
        // Create //
        Event_System.Parameters_Character var = new Event_System.Parameters_Character();

        // Set Values //
        SetValues(var, inCharParam);

        // Set Specifics //
        var.Character = Converter_SC.ConvertToStatCard<StatCard_Character>(inCharParam.MadCard, null);
        // Faction text that does not parse defaults to Enemy.
        var.Faction = Converter_SC.ConvertToEnum(inCharParam.Faction, Factions.Enemy, false);
        var.Awake = inCharParam.Awake;
        // Characters from mod cards always spawn by card, whatever the JSON says.
        var.mySpawnType = Event_System.SpawnType.Card;

        // Return //
        return var;
    }
    /// <summary>
    /// Converts an EventCard.ParamItem_JSON instance to a 
    /// Event_System.Parameters_Item instance.
    /// </summary>
    private static Event_System.Parameters_Item Convert(EventCard.ParamItem_JSON inItemParam)
    {
        // Create //
        Event_System.Parameters_Item var = new Event_System.Parameters_Item();

        // Set Params //
        SetValues(var, inItemParam);

        // Setup //
        var.Item = Converter_SC.ConvertToStatCard<StatCard_Armor>(inItemParam.MadCard, null) ?? 
                   Converter_SC.ConvertToStatCard<StatCard_Weapon>(inItemParam.MadCard, null) ?? 
                   Converter_SC.ConvertToStatCard<StatCard_Collectible>(inItemParam.MadCard, null) ?? 
                   Converter_SC.ConvertToStatCard<StatCard_Item>(inItemParam.MadCard, null);
        var.AmQuest = inItemParam.AmQuest;
        var.Registered = inItemParam.Registered;
        // RandomSpawn picks a location per item; otherwise the items spawn together.
        var.mySpawnMethod = inItemParam.RandomSpawn ? Event_System.SpawnCharMethod.Random : Event_System.SpawnCharMethod.Together;

        // Return //
        return var;
    }
    // ------------------------------ //

    // -- CUSTOM TASKS -- //
    // ~ Shared ~ //
    /// <summary>
    /// Sets the values of an EventPurpose class.
    /// </summary>
    private static void SetValues(EventPurpose inPurpose, ProxyObj_Interact.TaskBase inTask) 
    {
        // Details //
        inPurpose.SerialNumber = inTask.SerialNumber ?? "";
        // An empty TrackedEvent is stored as "" rather than null.
        inPurpose.TrackedEvent = inTask.TrackedEvent ?? "";
        inPurpose.Repeating = inTask.Repeating;
        // The JSON field RunTaskEvent controls whether the owner's interactive completion event
        // runs.
        inPurpose.RunOwnerInteractiveCompletionEvent = inTask.RunTaskEvent;

        // Completion //
        if (inTask.PopupComplete != null)
            inPurpose.SetPopupComplete(Converter_SC.CleanStringArray(inTask.PopupComplete, new string[0]), true);
    }
    // ~ Interactive ~ // 
    public static InteractivePurpose Convert(ProxyObj_Interact.InteractiveTask inTask) 
    {
        // Can't //
        if (inTask == null) { return null; }

        // Create //
        var Purpose = new InteractivePurpose();

        // Set Base //
        SetValues(Purpose, inTask);

        // Text //
        Purpose.Get_TextHighlight = inTask.HighlightText ?? "";
        Purpose.Get_TextUse = inTask.UseText ?? "";
        // Player selection colors are mapped onto UI color categories. Any value not listed,
        // including future ones, falls back to Blue.
        switch (inTask.UseColor)
        {
            case Controller_Player.SelectionColors.Highlight: { Purpose.Get_UseColor = ColorCategories.Highlight; break; }
            case Controller_Player.SelectionColors.Invalid: { Purpose.Get_UseColor = ColorCategories.Red; break; }
            case Controller_Player.SelectionColors.Important: { Purpose.Get_UseColor = ColorCategories.StoryInfo; break; }
            case Controller_Player.SelectionColors.NONE: { Purpose.Get_UseColor = ColorCategories.None; break; }
            default: { Purpose.Get_UseColor = ColorCategories.Blue; break;  }
        }

        // Settings //
        Purpose.Icon = Storage_GameAssets.LoadSprite(inTask.Icon);
        // Timing values are copied unchanged, with no range checks.
        Purpose.Get_TimeGoal = inTask.TimeGoal;
        Purpose.Get_TimeDisuse = inTask.TimeDisuse;
        Purpose.Get_TimeDelay = inTask.TimeDelay;
        Purpose.Get_StartBonus = inTask.TimeStartBonus;
        // The effect name is tried as a particle system first. Only when that fails is it loaded
        // as a plain GameObject.
        ParticleSystem Particle = Storage_GameAssets.LoadParticle(inTask.SuccessEffect);
        // SuccessBurst stays null if neither load finds the asset.
        Purpose.SuccessBurst = Particle != null ? Particle.gameObject : Storage_GameAssets.LoadGameObject(inTask.SuccessEffect);
        // Priority is stored negated, so a task Priority of 3 becomes -3 and a Priority of 0 stays
        // 0. Any code that compares priorities sees the order flipped from what the JSON gives.
        Purpose.Priority = 0 - inTask.Priority;
        Purpose.myAutoEvent = inTask.AutoEvent;
        Purpose.Locked = inTask.Locked;

        // Return //
        return Purpose;
    }
    // ~ Zone ~ //
    public static EventAreaPurpose Convert(Zone_Event.ZoneTask inTask)
    {
        // Can't //
        if (inTask == null) { return null; }

        // Create //
        EventAreaPurpose Purpose = new EventAreaPurpose();

        // Set Base //
        SetValues(Purpose, inTask);

        // Settings //
        Purpose.Track_SerialNumber = inTask.TrackSerialNumber ?? "";
        // Faction None means the task does not track by faction. See the track type choice below.
        Purpose.Track_Faction = inTask.TrackFaction;
        Purpose.RequiredAmount = inTask.Amount;
        // Track types are checked in a fixed order. TrackPlayer wins first. A non-empty serial
        // number comes next, then a faction other than None. None (any character) is used only when none of
        // these is set, so setting both a serial number and a faction tracks by serial number.
        Purpose.TrackThisType = inTask.TrackPlayer ? EventAreaPurpose.TrackType.Player :
                                Purpose.Track_SerialNumber != "" ? EventAreaPurpose.TrackType.SerialNumber :
                                Purpose.Track_Faction != Factions.None ? EventAreaPurpose.TrackType.Faction : EventAreaPurpose.TrackType.None;
        // TimerName is stored as "" when the JSON gives no name.
        Purpose.TimerName = inTask.TimerName ?? "";
        Purpose.TimerLength = inTask.TimerLength;
        Purpose.TrackOutsideArea = inTask.TrackOutsideArea;
        Purpose.DisplayTimer = inTask.DisplayTimer;

        // Return //
        return Purpose;
    }
    // ~ Target ~ //
    public static TargetPurpose Convert(CustomObj_Destructible.DestroyTask inTask) 
    {
        // Can't //
        if (inTask == null) { return null; }

        // Create //
        var Purpose = new TargetPurpose();

        // Set Base //
        SetValues(Purpose, inTask);

        // Settings //
        Purpose.Heal = inTask.Heal;
        // Heal timing is copied unchanged, with no range checks.
        Purpose.Heal_Wait = inTask.Heal_Wait;
        Purpose.Heal_Speed = inTask.Heal_Speed;

        // Return //
        return Purpose;
    }
    // --------------------- //
    // ---------------------- //

    // -- MISSIONS -- //
    // ~ Main ~ //
    /// <summary>
    /// Converts a MissionCard instance into an
    /// Mission_Instance instance.
    /// </summary>
    private static Mission_Instance Convert(MissionCard inCard)
    {
        // Create //
        var Mission = new Mission_Instance(inCard.Name)
        {
            mySerialNumber = inCard.SerialNumber, myDescription = inCard.Description, showMission = inCard.ShowMission, myCompletionText = inCard.EndText,
            CompletionXP = inCard.XP, CompletionCash = inCard.Cash,
            Conditions_Start = Convert(inCard.Conditions_Start), Actions_Exists = Convert(inCard.Actions_Exists), Actions_Start = Convert(inCard.Actions_Start),
            Actions_Success = Convert(inCard.Actions_Success), Actions_Failure = Convert(inCard.Actions_Failure)
        };

        // Convert Acts //
        Mission.Acts = new List<Mission_Act>();
        // Acts is iterated without a null check, unlike objectives. A null Acts array throws here,
        // and the catch in RegisterMission then leaves the whole mission unregistered.
        foreach (MissionCard.MissionAct_JSON MA in inCard.Acts) 
            Mission.Acts.Add(Convert(MA));

        // Return //
        return Mission;
    }
    /// <summary>
    /// Converts a MissionAct_JSON instance into an
    /// Mission_Act instance.
    /// </summary>
    private static Mission_Act Convert(MissionCard.MissionAct_JSON inAct)
    {
        // Create //
        Mission_Act MA = new Mission_Act(inAct.Name, inAct.Description)
        {
            Actions_Start = Convert(inAct.Actions_Start),
            Actions_Completion = Convert(inAct.Actions_Completed)
        };

        // Convert Objectives //
        MA.myObjectives = new List<Mission_Objective>();
        // Null objective entries are skipped. A null Objectives array still throws, which drops
        // the whole mission in RegisterMission.
        foreach (MissionCard.MissionObjective_JSON MO in inAct.Objectives)
            if (MO != null) { MA.myObjectives.Add(Convert(MO)); }

        // Return //
        return MA;
    }
    /// <summary>
    /// Converts a MissionObjective_JSON instance into an
    /// Mission_Objective instance.
    /// </summary>
    private static Mission_Objective Convert(MissionCard.MissionObjective_JSON inObjective)
    {
        // Create //
        Mission_Objective MO = new Mission_Objective(inObjective.Name)
        {
            amFailObjective = inObjective.CanFail, amHidden = inObjective.Hidden, TrackFirstCondition = inObjective.ShowProgress,
            Conditions_Completion = Convert(inObjective.Conditions_Completed), Actions_Completion = Convert(inObjective.Actions_Completed)
        };

        // Return //
        return MO;
    }
}
