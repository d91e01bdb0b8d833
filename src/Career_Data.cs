/*
 * Holds one save game's career: its roster lists, squad membership, inventory, stage records,
 * world-change flags, quests and where play resumes. Loading and saving go through a fixed pair of
 * steps. ConvertToStorage flattens live objects into names and IDs before writing.
 * ConvertFromStorage, run after reading, rebuilds them and fills any null collections with empty
 * ones. Most static helpers act on Game_Manager.currentCareer rather than a passed career, so they
 * assume the career being changed is the current one. Squad setup runs in order: CreateMySquad,
 * then InitPlayerSquad (which ends in PreInitCareerSquad), then PostInitCareerSquad once
 * combatants exist.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

[System.Serializable]
public class Career_Data
{
    /// <summary>
    /// When true, InitPlayerSquad logs how many saved squad IDs were matched to characters.
    /// </summary>
    public bool amTestCareer = false;
    /// <summary>
    /// ToString of the chosen value is used as the scene name, so each name must match a scene in
    /// the build; the numbers are never read here.
    /// </summary>
    private enum StartScenes { NONE, Story_Truckchase = 10, Story_Overworld_IndustrialSector = 11, Arena_0_Intro = 20, Arena_HQ = 21, InteractiveChamber = 30, Tutorial_MC2 = 40 };
    public enum QuitCommands { NONE, QUIT };

    public GameModes careerGameMode;
    public string uniqueID;

    public bool Token_GotFirstOne;
    public Game_Manager.ReleaseStatus careerReleaseVersion = Game_Manager.ReleaseStatus.Beta;
    public string myVersionUpdated = "", myVersionCreated = "", myVersionReceivedGift = "";

    /// <summary>
    /// Keyed by stage card name; read through ReturnStageDataByCard and the string overloads of
    /// HavePlayedStage and HaveBeatenStage.
    /// </summary>
    public Dictionary<string,StageSaveData> myStageData = new Dictionary<string, StageSaveData>();

    public List<Char_Data> chars_Core = new List<Char_Data>();
    public List<Char_Data> chars_Hired = new List<Char_Data>();
    public List<Char_Data> chars_ForSale = new List<Char_Data>();
    public List<Char_Data> chars_Died = new List<Char_Data>();
    /// <summary>
    /// May hold null slots: Hireling_FireHireling blanks a stored entry in place instead of
    /// removing it, and Hireling_KillMe refills the first null slot before appending.
    /// </summary>
    public List<Char_Data> chars_Stored = new List<Char_Data>();
    /// <summary>
    /// A set, so adding the same character twice has no effect; ConvertFromStorage replaces a null
    /// set with an empty one.
    /// </summary>
    public HashSet<Char_Data> chars_Condemned = new HashSet<Char_Data>();
    /// <summary>
    /// Pruned on load to characters still in chars_Core or chars_Hired, and cleared of a hireling
    /// when it is fired or dies.
    /// </summary>
    public HashSet<Char_Data> chars_Favorites = new HashSet<Char_Data>();
    public Inventory_Main myWarchest = new Inventory_Main(); //Stores are outdated: old refs in obsolete code, ignore
    public int Imprints;
    /// <summary>
    /// Not saved; it is rebuilt by CreateMySquad and filled from IDs_Squad, which is the saved form
    /// of membership.
    /// </summary>
    [NonSerialized] public Squad_Main mySquad;
    public int highestTier;

    public List<string> myColorSwatches = new List<string>();
    public List<string> myLoadouts = new List<string>();
    public List<string> myWardrobes = new List<string>();
    /// <summary>
    /// Stage names, newest first, capped at three by RecievedTokenInStage.
    /// </summary>
    public List<string> Token_LastStages = new List<string>();
    /// <summary>
    /// Saved origin names; myOriginHistory_Cards is the unsaved card form, rebuilt from these on
    /// load and written back by ImprintCareer.
    /// </summary>
    public List<string> OriginHistory = new List<string>();
    [NonSerialized] public List<StatCard_Origin> myOriginHistory_Cards = new List<StatCard_Origin>(); //CardBased version of previous origins
    /// <summary>
    /// Unique IDs of squad members, leader first; StoreSquadIDs writes it, while InitPlayerSquad
    /// and ReturnLastSquadleader read it.
    /// </summary>
    public List<string> IDs_Squad = new List<string>();
    public List<string> WorldChangeRecord = new List<string>();
    public List<string> ActiveMods = new List<string>();
    public List<Inventory_Main> myInventories = new List<Inventory_Main>();
    public List<string> TutorialRecord = new List<string>();
    public bool helpOn = true;

    public HQ_Stats arenaStats;
    public string StartScene, StartScene_Entry;
    public string QueuedStage;
    public string StoredHub;
    public string CampaignFilename;
    /// <summary>
    /// ConvertFromStorage resets this to NONE on every full load, so a quit request never carries
    /// into a new session.
    /// </summary>
    public QuitCommands QuitCommand;
    public string record_CreatedDate = "Ages Ago", record_LastPlayed, record_LastStage = "NONE";

    /// CAREER CLASS METHODS ///////////////////////////////////////////////
    #region Career
    //Sorting
    public static int SortByDate(Career_Data a, Career_Data b)
    {
        //Get Times
        string[] fullrecords = { a.record_LastPlayed, b.record_LastPlayed };
        // records keeps each stamp's bracketed time part, up to and including the space after the
        // closing bracket, and uses it as the last tie-breaker.
        string[] records = new string[2];
        int[] storedmonth = new int[2], storedday = new int[2], storedyear = new int[2];
        for (int x = 0; x < fullrecords.Length; x++)
        {
            // Each stamp is parsed as "[time] month/day/year", the shape made by UpdateTimePlayed.
            // The +2 skips the bracket and the space. Month and day are cut at each slash, and the
            // rest is the year. A stamp without that shape makes int.Parse or Substring throw.
            int splitpos = fullrecords[x].IndexOf("]") + 2;
            records[x] = fullrecords[x].Substring(0, splitpos);
            fullrecords[x] = fullrecords[x].Substring(splitpos);

            splitpos = fullrecords[x].IndexOf("/");
            storedmonth[x] = int.Parse(fullrecords[x].Substring(0, splitpos));
            fullrecords[x] = fullrecords[x].Substring(splitpos + 1);

            splitpos = fullrecords[x].IndexOf("/");
            storedday[x] = int.Parse(fullrecords[x].Substring(0, splitpos));
            fullrecords[x] = fullrecords[x].Substring(splitpos + 1);

            storedyear[x] = int.Parse(fullrecords[x]);
        }

        //Sort
        if (storedyear[0] != storedyear[1]) { return storedyear[1].CompareTo(storedyear[0]); }
        // Every comparison takes b's value first, so later stamps sort ahead. For example, years 7
        // and 5 for a and b give 5.CompareTo(7) = -1, and a sorts first. Equal dates fall back to
        // comparing the time strings the same way.
        if (storedmonth[0] != storedmonth[1]) { return storedmonth[1].CompareTo(storedmonth[0]); }
        if (storedday[0] != storedday[1]) { return storedday[1].CompareTo(storedday[0]); }
        return records[1].CompareTo(records[0]);
    }

    /// <summary>
    /// Prepares a career for writing. Every character in all five roster lists is converted, squad
    /// membership becomes IDs, and warchest items are converted. The last-played stamp is refreshed
    /// and ActiveMods is rebuilt from the mods Mod_Manager reports, skipping null entries.
    /// </summary>
    public static void ConvertToStorage(Career_Data inCareer)
    {
        List<List<Char_Data>> allCharSets = new List<List<Char_Data>>();
        allCharSets.Add(inCareer.chars_Core); allCharSets.Add(inCareer.chars_Hired); allCharSets.Add(inCareer.chars_ForSale); allCharSets.Add(inCareer.chars_Died); allCharSets.Add(inCareer.chars_Stored);
        foreach (List<Char_Data> aSet in allCharSets) { foreach (Char_Data aChar in aSet) { Char_Data.ConvertToStorage(aChar); } }

        // This must run while mySquad still holds live characters, because StoreSquadIDs reads the
        // roster to produce IDs_Squad.
        inCareer.StoreSquadIDs();
        inCareer.myWarchest.ConvertItemsToStorage();
        inCareer.record_LastPlayed = UpdateTimePlayed();
        inCareer.ActiveMods = new List<string>();
        foreach (var mod in Mod_Manager.ReturnAllMods(false))
        {
            if (mod == null) { continue; }
            inCareer.ActiveMods.Add(mod.Name);
        }
    }

    /// <summary>
    /// Changes the time played stamp after saving a Career
    /// </summary>
    public static string UpdateTimePlayed()
    {
        // The result has the shape "[time] date". SortByDate parses it back by position, so
        // changing this format also changes how careers sort.
        return "[" + TextFormatter.CreateTimeString() + "] " + TextFormatter.CreateDateString();
    }

    /// <summary>
    /// Rebuilds live data after a career is read. With formatCareerForPlay false, only the last
    /// squad leader is converted and the method returns before any inventory or collection repair,
    /// which is enough for a summary or preview. With it true, every character in the five roster
    /// lists is converted, followed by inventory, favorites, origin cards, quests and the quit
    /// command.
    /// </summary>
    public static void ConvertFromStorage(Career_Data inCareer, bool formatCareerForPlay)
    {
        string lastchange = ""; foreach (string s in inCareer.WorldChangeRecord) { lastchange += "<color=white>" + s + "</color> || "; }
        // This reads chars_Core[0], so a career with an empty core list throws here.
        if (!Saves_Manager.Debugs_MuteLoadCareer) { Debug.Log("<color=green>Successfully loaded </color><color=white>" + inCareer.chars_Core[0].myName + "</color><color=green>'s career.</color> \n " + lastchange); }

        List<Char_Data> allDudes = new List<Char_Data>();
        if (formatCareerForPlay)
        {
            if (inCareer.chars_Core != null) { allDudes.AddRange(inCareer.chars_Core); }
            if (inCareer.chars_Hired != null) { allDudes.AddRange(inCareer.chars_Hired); }
            if (inCareer.chars_ForSale != null) { allDudes.AddRange(inCareer.chars_ForSale); }
            if (inCareer.chars_Died != null) { allDudes.AddRange(inCareer.chars_Died); }
            if (inCareer.chars_Stored != null) { allDudes.AddRange(inCareer.chars_Stored); }
        }
        else { allDudes.Add(inCareer.ReturnLastSquadleader()); }
        // This drops the null slots that chars_Stored can hold before each character is converted.
        allDudes.RemoveAll(o => o == null);
        // The first character converted gets true as the third argument. When formatCareerForPlay
        // is true this is chars_Core[0]; otherwise it is the last squad leader.
        for (int i = 0; i < allDudes.Count; i++) { Char_Data.ConvertFromStorage(allDudes[i], inCareer, i == 0); }

        if (!formatCareerForPlay) { return; }

        //Inventory
        if (inCareer.myInventories.Count > 0 || inCareer.myWarchest == null) { inCareer.myWarchest = inCareer.myInventories[0]; }
        inCareer.myInventories.Clear();
        inCareer.myWarchest.ConvertItemsFromStorage();
        inCareer.myWarchest.ItemCardChecker(inCareer);

        //Character organization
        if (inCareer.chars_Condemned == null) { inCareer.chars_Condemned = new HashSet<Char_Data>(); }
        if (inCareer.chars_Favorites == null) { inCareer.chars_Favorites = new HashSet<Char_Data>(); }
        // Favorites only make sense for characters still on the roster, so dead, stored and
        // for-sale characters are dropped from the set.
        inCareer.chars_Favorites.RemoveWhere(o => !inCareer.chars_Core.Contains(o) && !inCareer.chars_Hired.Contains(o));

        if (inCareer.myStageData == null) { inCareer.myStageData = new Dictionary<string, StageSaveData>(); }
        if (inCareer.myColorSwatches == null) { inCareer.myColorSwatches = new List<string>(); }
        if (inCareer.OriginHistory == null) { inCareer.OriginHistory = new List<string>(); }
        if (inCareer.myOriginHistory_Cards == null) { inCareer.myOriginHistory_Cards = new List<StatCard_Origin>(); }
        // Rebuilds myOriginHistory_Cards from the saved names; names that no longer resolve to a
        // card are left out of the card list.
        inCareer.RefreshPreviousOriginList_StringsToCards();
        // Runs each saved quest's load action after the roster and inventory are rebuilt.
        inCareer.LoadAndApplyQuests();

        if (inCareer.ActiveMods == null) { inCareer.ActiveMods = new List<string>(); }

        inCareer.SetQuitCommand(QuitCommands.NONE);

        Debug.Log("<color=#99CC99>CAREER CLEAN-UP COMPLETE</color>");
    }

    /// <summary>
    /// Stamps missing release information and tracks the game version the career was last updated
    /// under.
    /// </summary>
    public static void VersionCheck(Career_Data inCareer)
    {
        // A career saved without a release status has the enum's default value and takes the
        // running game's status.
        if (inCareer.careerReleaseVersion == default(Game_Manager.ReleaseStatus)) { inCareer.careerReleaseVersion = Game_Manager.currentReleaseStatus; }

        string gameVersion = Game_Manager.ReturnGameVersion();
        if (inCareer.myVersionUpdated != gameVersion)
        {
            // A career that never recorded its creation version is marked as "Pre-" plus the
            // current version.
            if (inCareer.myVersionCreated == "") { inCareer.myVersionCreated = "Pre-" + gameVersion; }

            // In debug builds myVersionUpdated is left unchanged, so this branch runs again on
            // every load. Only release builds record the new version.
            if (Debug.isDebugBuild)
            {
                if (!Saves_Manager.Debugs_MuteLoadCareer)
                {
                    Debug.Log("<color=orange> Not Saving Changes in Dev Mode...doing testing and don't want to overwrite our guns!</color>");
                }
            }
            else { Debug.Log("<color=orange>" + inCareer.myVersionCreated + " Career updated from version </color><color=white>" + inCareer.myVersionUpdated + "</color><color=orange> to </color><color=white>" + gameVersion + "</color><color=green>...Saving!</color>"); inCareer.myVersionUpdated = gameVersion; }
        }
    }

    public static bool ReturnVersionIsCurrent(Career_Data inCareer)
    {
        return false;
    }

    //Creation
    public static Career_Data CreateCareer(GameModes inMode, Char_Data[] inChars = null)
    {
        // Builds a new career for the given mode. Any given characters are added as core
        // characters, a unique ID and a default start scene are set, and both the created and
        // last-played stamps are set to now.
        Career_Data myCareer = new Career_Data();
        myCareer.careerGameMode = inMode;
        myCareer.myVersionUpdated = myCareer.myVersionCreated = Game_Manager.ReturnGameVersion();
        myCareer.careerReleaseVersion = Game_Manager.currentReleaseStatus;

        if (inChars != null)
        {
            foreach (Char_Data data in inChars) { FormatCharacterForCareerAndAdd(data, myCareer); }
        }

        string careerUniqueID = "";
        // Tries again until TextFormatter returns a non-empty string.
        while (careerUniqueID == "") { careerUniqueID = TextFormatter.ReturnUniqueString("Career"); }
        myCareer.uniqueID = careerUniqueID;

        // For modes with no default scene, ReturnDefaultStartScene returns "" and SetStartScene
        // rejects it, so StartScene stays unset.
        SetStartScene(ReturnDefaultStartScene(myCareer), "", myCareer);

        myCareer.record_LastPlayed = myCareer.record_CreatedDate = UpdateTimePlayed();

        return myCareer;
    }

    //Record
    public bool HavePlayedStage(string inCard)
    {
        // Looks up by card name; a stage with no record counts as not played. Unlike the card
        // overload, this does not consult the dev completion override.
        return myStageData.ContainsKey(inCard) && myStageData[inCard].timesPlayed > 0;
    }
    public bool HaveBeatenStage(string inCard)
    {
        return myStageData.ContainsKey(inCard) && myStageData[inCard].timesWon > 0;
    }

    /// <summary>
    /// When the stage has no record, a new StageSaveData is built from this career and the card, so
    /// callers always get an object back.
    /// </summary>
    public StageSaveData ReturnStageDataByCard(StatCard_Stage inCard)
    {
        return myStageData.ContainsKey(inCard.name) ? myStageData[inCard.name] : new StageSaveData(this, inCard);
    }

    public bool HavePlayedStage(StatCard_Stage inCard)
    {
        return ReturnStageDataByCard(inCard).timesPlayed > 0;
    }

    /// <summary>
    /// Also counts a stage as beaten if DevSettings_SO lists it in CompletedStagesOverride.
    /// </summary>
    public bool HaveBeatenStage(StatCard_Stage inCard)
    {
        return ReturnStageDataByCard(inCard).timesWon > 0 || DevSettings_SO.CompletedStagesOverride.Contains(inCard);
    }

    public bool HaveBeatenStage(StatCard_Stage inCard, GameDifficulty diff)
    {
        // A stage counted only through the dev override still needs the difficulty in its own
        // difficultiesWon to pass.
        return HaveBeatenStage(inCard) && ReturnStageDataByCard(inCard).difficultiesWon.Contains(diff);
    }

    /// <summary>
    /// Returns Easy for unbeaten stages and as the floor. Otherwise it returns the largest won
    /// difficulty by enum order: with wins on Easy and Madness, Madness is returned if it orders
    /// higher.
    /// </summary>
    public GameDifficulty HighestDifficultyBeaten(StatCard_Stage inCard)
    {
        if (!HaveBeatenStage(inCard)) { return GameDifficulty.Easy; }

        GameDifficulty highestDiff = GameDifficulty.Easy;
        foreach (GameDifficulty i in ReturnStageDataByCard(inCard).difficultiesWon) { if (i > highestDiff) { highestDiff = i; } }
        return highestDiff;
    }

    public bool HaveBeatenStages(List<StatCard_Stage> inCards)
    {
        // An empty list returns true.
        foreach (StatCard_Stage card in inCards) { if (!HaveBeatenStage(card)) { return false; } }
        return true;
    }

    /// <summary>
    /// Records a finished attempt on the current career. The stage and every linked stage receive
    /// the same scores and result.
    /// </summary>
    public static void SetStagePlayed(StatCard_Stage inCard, GameDifficulty inDifficulty, StageSaveData inStageData, bool inWin)
    {
        // The check runs before the scores are written, so record_LastStage changes only on the
        // first win of a stage.
        if (inWin && !Game_Manager.currentCareer.HaveBeatenStage(inCard)) { Game_Manager.currentCareer.record_LastStage = inCard.FullName; }

        //Stage
        Game_Manager.currentCareer.UpdateStageData_Scores(inCard, inStageData, inDifficulty, inWin);

        //Linked Stages (like Invasions)
        foreach (StatCard_Stage linkedC in inCard.LinkedStageVictory) { Game_Manager.currentCareer.UpdateStageData_Scores(linkedC, inStageData, inDifficulty, inWin); }

        // Only wins on stages without the SideMission trait can raise highestTier, and it never
        // goes down.
        if (inWin && inCard && !inCard.Traits.Contains(StatCard_Stage.StageTraits.SideMission)) { Game_Manager.currentCareer.highestTier = Mathf.Max(Game_Manager.currentCareer.highestTier, inCard.Tier); }
    }

    /// <summary>
    /// Merges one attempt into the stage record. The best score keeps the maximum, time and kills
    /// keep the minimum, a win adds the difficulty, and the play and win counters go up.
    /// </summary>
    private void UpdateStageData_Scores(StatCard_Stage inCard, StageSaveData inStageData, GameDifficulty inDifficulty, bool inWin)
    {
        StageSaveData rec = ReturnStageDataByCard(inCard);
        
        rec.bestScore = Mathf.Max(rec.bestScore, inStageData.bestScore);
        // Lower is better for time and kills; -1 means no record yet, so the first result is taken.
        rec.bestTime = rec.bestTime < 0 ? inStageData.bestTime : Mathf.Min(rec.bestTime, inStageData.bestTime);
        rec.bestKills = rec.bestKills < 0 ? inStageData.bestKills : Mathf.Min(rec.bestKills, inStageData.bestKills);

        // difficultiesWon is added to on every win; repeated wins on one difficulty may add it
        // again, depending on that collection's type.
        if (inWin) { rec.difficultiesWon.Add(inDifficulty); }

        rec.timesPlayed++;
        if (inWin) { rec.timesWon++; }
    }

    /// <summary>
    /// Keeps a most-recent-first list of up to three stages. For example, with [A, B, C], a token
    /// in B gives [B, A, C], and a token in D gives [D, B, A].
    /// </summary>
    public void RecievedTokenInStage(StatCard_Stage inStage)
    {
        if (Token_LastStages == null) { Token_LastStages = new List<string>(); }
        Token_LastStages.Remove(inStage.name);
        Token_LastStages.Insert(0, inStage.name);
        while (Token_LastStages.Count > 3) { Token_LastStages.RemoveAt(Token_LastStages.Count - 1); }
    }

    /// CAREER ROSTER MODS
    public static List<Char_Data> ReturnAllCharacters()
    {
        // Covers only core and hired characters; for-sale, dead and stored ones are left out.
        List<Char_Data> allChars = new List<Char_Data>();

        allChars.AddRange(Game_Manager.currentCareer.chars_Core);
        allChars.AddRange(Game_Manager.currentCareer.chars_Hired);

        return allChars;
    }

    public static List<Char_Data> ReturnAllCharacters_Squad()
    {
        // Returns a copy, so callers can change the result without touching the squad roster.
        return new List<Char_Data>(Game_Manager.currentCareer.mySquad.myRoster);
    }

    /// <summary>
    /// Moves a recruit from the for-sale pool to the hired list without creating a duplicate entry,
    /// and locks it into the squad.
    /// </summary>
    public static void Hireling_HireRecruit(Char_Data inChar)
    {
        if (!Game_Manager.currentCareer.chars_Hired.Contains(inChar)) { Game_Manager.currentCareer.chars_Hired.Add(inChar); }
        Game_Manager.currentCareer.chars_ForSale.Remove(inChar);

        inChar.lockedIntoSquad = true;
    }

    /// <summary>
    /// Removes a hireling from every roster list. Its chars_Stored entry is set to null rather than
    /// removed, so other stored characters keep their positions.
    /// </summary>
    public static void Hireling_FireHireling(Char_Data inChar)
    {
        Game_Manager.currentCareer.chars_Hired.Remove(inChar);
        Game_Manager.currentCareer.chars_Favorites.Remove(inChar);
        Game_Manager.currentCareer.chars_ForSale.Remove(inChar);
        Game_Manager.currentCareer.chars_Died.Remove(inChar);
        if (Game_Manager.currentCareer.chars_Stored.Contains(inChar)) { Game_Manager.currentCareer.chars_Stored[Game_Manager.currentCareer.chars_Stored.IndexOf(inChar)] = null; }

        inChar.lockedIntoSquad = false;
    }

    /// <summary>
    /// Adds a character to the for-sale pool only if it is not already there.
    /// </summary>
    public static void Hireling_AddRecruitToPool(Char_Data inChar)
    {
        if (!Game_Manager.currentCareer.chars_ForSale.Contains(inChar)) { Game_Manager.currentCareer.chars_ForSale.Add(inChar); }
    }

    /// HIRELING METHODS
    public static void Hireling_KillMe(Char_Data inChar, bool amStowed)
    {
        // A stowed character leaves the medbay list and goes to the cloner (chars_Stored). It
        // reuses the first empty slot, appends if there is none, and has no revive timer.
        if (amStowed) //Put into cloner
        {
            Game_Manager.currentCareer.chars_Died.Remove(inChar);
            if (!Game_Manager.currentCareer.chars_Stored.Contains(inChar))
            {
                for (int i = 0; i < Game_Manager.currentCareer.chars_Stored.Count; i++)
                {
                    if (Game_Manager.currentCareer.chars_Stored[i] == null) { Game_Manager.currentCareer.chars_Stored[i] = inChar; break; }
                }
                if (!Game_Manager.currentCareer.chars_Stored.Contains(inChar)) { Game_Manager.currentCareer.chars_Stored.Add(inChar); }
                inChar.time_SecondsTilRevive = 0f;
                UI_Game.NewNotice("<color=#88FF88>" + inChar.myName + "</color> went to the Cloner!");
            }
        }
        else //Put into med
        {
            Game_Manager.currentCareer.chars_Stored.Remove(inChar);
            // A character already in chars_Died is not re-added and its timer is not restarted.
            if (!Game_Manager.currentCareer.chars_Died.Contains(inChar)) //Hireling who just died
            {
                // The medbay timer starts from 900 seconds, adjusted by the first core character's
                // HirelingRecoveryTime bonus and rounded down. TimeTick counts it down.
                int secondsToRevive = Mathf.FloorToInt(Bonus_Manager.ReturnValueWithBonus(Game_Manager.currentCareer.chars_Core[0], BonusType.HirelingRecoveryTime, 900));
                Game_Manager.currentCareer.chars_Died.Add(inChar);
                inChar.time_SecondsTilRevive = secondsToRevive;
                UI_Game.NewNotice("<color=#FF8888>" + inChar.myName + "</color> is healing in the Medbay!");
            }
        }

        // Makes sure the character ends up in the chosen list even when the branch above skipped
        // adding it because it was already present.
        List<Char_Data> storeToUse = amStowed ? Game_Manager.currentCareer.chars_Stored : Game_Manager.currentCareer.chars_Died;
        if (!storeToUse.Contains(inChar)) { storeToUse.Add(inChar); }
        Game_Manager.currentCareer.chars_Hired.Remove(inChar);
        Game_Manager.currentCareer.chars_Favorites.Remove(inChar);

        // Whichever path is taken, the character leaves the hired list and favorites, and its
        // corpus is broken.
        Health_Manager.BreakAllCorpus(inChar); 
    }

    /// <summary>
    /// Returns a dead or stored character to the hired list and regenerates its corpus. Only the
    /// first matching entry is removed from chars_Stored.
    /// </summary>
    public static void Hireling_ReviveMe(Char_Data inChar)
    {
        if (!Game_Manager.currentCareer.chars_Hired.Contains(inChar)) { Game_Manager.currentCareer.chars_Hired.Add(inChar); }
        Game_Manager.currentCareer.chars_Died.Remove(inChar);
        Game_Manager.currentCareer.chars_Stored.Remove(inChar);

        Health_Manager.RegenerateAllCorpus(inChar);
    }
    #endregion


    /// CAREER SQUAD METHODS ///////////////////////////////////////////////
    #region Squad
    public void CreateMySquad(bool forceNewSquad)
    {
        // Reuses the existing squad unless forceNewSquad is set or there is none. Either way, the
        // squad is relinked to this career, its inventory is emptied, and it is set up again as
        // the player squad.
        mySquad = forceNewSquad || mySquad == null ? Squad_Main.CreateSquad(Factions.Player, careerGameMode + " Player Squad") : mySquad;
        mySquad.linkedCareer = this;
        mySquad.squadInventory.Clear();
        Squad_Main.MakePlayerSquad(mySquad, careerGameMode);
    }

    /// <summary>
    /// Rebuilds the live squad from IDs_Squad. ApplySquad and RefreshSquad work on
    /// Game_Manager.currentCareer, so this career must be the current one.
    /// </summary>
    public void InitPlayerSquad(bool fillSquad)
    {
        CreateMySquad(false);

        //Find Squad
        string commentForDebug = "";
        List<Char_Data> newSquad = new List<Char_Data>();
        if (fillSquad)
        {
            List<Char_Data> rawSquad = new List<Char_Data>();
            // Only core and hired characters whose IDs are listed in IDs_Squad are picked up; IDs
            // with no matching character are skipped without error.
            rawSquad.AddRange(chars_Core.FindAll(o => IDs_Squad.Contains(o.myUniqueID)));
            rawSquad.AddRange(chars_Hired.FindAll(o => IDs_Squad.Contains(o.myUniqueID)));
            // Sorts found characters into IDs_Squad order, so the saved leader stays at index 0.
            rawSquad.Sort((a, b) => IDs_Squad.IndexOf(a.myUniqueID).CompareTo(IDs_Squad.IndexOf(b.myUniqueID)));

            while (rawSquad.Count > 0)
            {
                // Each member reserves the controller for its position, so the first member gets
                // joystick or bot slot 0, the second slot 1, and so on.
                rawSquad[0].ReserveController(Joystick_Manager.ReturnPlayerOrBotByJoystick(newSquad.Count));
                newSquad.Add(rawSquad[0]);
                commentForDebug += "[" + rawSquad[0].myUniqueID + "] ";
                rawSquad.RemoveAt(0);
            }
            // When no saved ID matched, the first core character forms a squad of one, as long as
            // one exists.
            if (newSquad.Count == 0) { if (chars_Core.Count > 0) { newSquad.Add(chars_Core[0]); } }
        }

        ApplySquad(newSquad);
        RefreshSquad();

        if (amTestCareer) //The Debug messages are nice to see in a send mode, but they get very noisy in a build
        {
            if (IDs_Squad.Count == 0) { Debug.LogWarning("No Squad IDs saved from last time!\n"); }
            else { Debug.Log("<color=#FFFFCC>Player Squad (" + mySquad.myRoster.Count + " of " + IDs_Squad.Count + " found): </color><color=white>" + commentForDebug + "</color>\n"); }
        }

        // Gives each member its squad serial number and reapplies bonuses; PostInitCareerSquad
        // must later use the same numbering for the combatants.
        PreInitCareerSquad();
    }

    /// <summary>
    /// Replaces the current career's squad members; the first character in the list becomes leader,
    /// and an empty list leaves the squad with no members.
    /// </summary>
    public static void ApplySquad(List<Char_Data> inNewSquad)
    {
        Game_Manager.currentCareer.mySquad.RemoveAllMembers();
        Game_Manager.currentCareer.mySquad.AddMembers(inNewSquad);
        if (inNewSquad.Count > 0) { Game_Manager.currentCareer.mySquad.MakeLeader(inNewSquad[0]); }
    }

    /// <summary>
    /// Writes the squad roster into IDs_Squad, leader first. With no live squad the saved IDs are
    /// kept as they are.
    /// </summary>
    public void StoreSquadIDs()
    {
        if (mySquad == null) { return; }
        IDs_Squad.Clear();
        string commentForDebug = "";
        try
        {
            foreach (Char_Data data in mySquad.myRoster)
            {
                commentForDebug += data.myName + " [" + data.myUniqueID + "] ";
                IDs_Squad.Add(data.myUniqueID);
            }
            Debug.Log("<color=#FFFFCC>Player Squadmate IDs saved (" + mySquad.myRoster.Count + " total): </color><color=white>" + commentForDebug + "</color>");
        }
        catch
        {
            // If reading any member fails, the list is cleared, so a partial list of IDs is never
            // saved.
            IDs_Squad.Clear();
            Debug.LogWarning("<color=#FF0000>Player Squadmate IDs FAILED TO SAVE!</color>");
        }
    }

    public Char_Data ReturnLastSquadleader()
    {
        // Only chars_Core is searched for the saved leader ID; a hired leader, or no saved IDs,
        // falls back to chars_Core[0].
        Char_Data squadLead = IDs_Squad.Count > 0 ? chars_Core.Find(o => o.myUniqueID == IDs_Squad[0]) : null;
        return squadLead == null ? chars_Core[0] : squadLead;
    }

    /// <summary>
    /// Numbers squad characters "PSQUAD0", "PSQUAD1" and so on by roster position and reapplies
    /// their bonuses.
    /// </summary>
    public void PreInitCareerSquad()
    {
        List<Char_Data> squadDudes = new List<Char_Data>(mySquad.myRoster);
        for (int i = 0; i < squadDudes.Count; i++)
        {
            squadDudes[i].ReserveSerialNumber("PSQUAD" + i);
            squadDudes[i].ReapplyAllBonuses();
        }
        Debug.Log("<color=orange>----------CAREER INIT [PRE]</color>");
    }

    public void PostInitCareerSquad()
    {
        PostInitCareerSquad(new List<Char_Data>(mySquad.myRoster));
    }

    /// <summary>
    /// Finishes setup on the spawned combatants. The index still advances past characters without a
    /// combatant, so each serial number matches the one reserved in PreInitCareerSquad.
    /// </summary>
    public void PostInitCareerSquad(List<Char_Data> squadDudes)
    {
        for (int i = 0; i < squadDudes.Count; i++)
        {
            Combatant_Base cData = squadDudes[i].ReturnMyCombatant();
            if (!cData) { continue; }

            cData.SetSerialNumber("PSQUAD" + i);
            cData.amEssential = true;
            // The death handler is cleared first, so modes other than Arena, Story and Custom end
            // up with none.
            cData.myAction_Death = null;
            if (Game_Manager.currentGameMode == GameModes.Arena) { cData.myAction_Death = Stage_Manager.DeathEvent_ArenaPlayer; }
            if (Game_Manager.currentGameMode == GameModes.Story) { cData.myAction_Death = Stage_Manager.DeathEvent_StoryPlayer; }
            if (Game_Manager.currentGameMode == GameModes.Custom) { cData.myAction_Death = Stage_Manager.DeathEvent_StoryPlayer; }
        }
        Debug.Log("<color=orange>----------CAREER INIT [POST]</color>");
    }

    /// <summary>
    /// Resets the squad for a new stage only in modes that have the SquadResetOnNewStage feature.
    /// It uses the current stage, or the previous one if there is no current stage.
    /// </summary>
    public static bool SetStoryModeSquadForNewStage(bool useDefaultLoadouts = true)
    {
        if (Game_Manager.currentCareer == null || !Game_Manager.IsGameModeFeature(Game_Manager.ModeFeatures.SquadResetOnNewStage, Game_Manager.currentCareer.careerGameMode)) return false;
        
        return SetStoryModeSquadForNewStage((Stage_Manager.currentStage ?? Stage_Manager.previousStage) as StatCard_Stage_CAMPAIGN, useDefaultLoadouts);
    }
    /// <summary>
    /// Rebuilds the squad from the stage's character cards for the current player count and applies
    /// the stage's default loadouts. A stage that is not a campaign stage becomes null through the
    /// cast and is rejected.
    /// </summary>
    static bool SetStoryModeSquadForNewStage(StatCard_Stage_CAMPAIGN inStage, bool useDefaultLoadouts)
    {
        if (!inStage)
        {
            Debug.LogWarning("<color=red>WARNING</color> Career doesn't see a Stage assigned. Did you forget to put one on the game manager?");
            return false;
        }

        //Set Squad
        Game_Manager.currentCareer.SetStorySquadFromCards(inStage.ReturnCharactersByPlayerCount());

        //Apply defaults
        if (useDefaultLoadouts) { Game_Manager.currentCareer.ResetSquadLoadouts(); }
        // Passing the stage lets characters with no loadout or wardrobe selected fall back to its
        // defaults.
        Game_Manager.currentCareer.ApplyLoadoutsToSquad(inStage, true, true);

        Spawn_Manager.CheckForTransitioningSquads();
        return true;
    }

    /// <summary>
    /// An empty list leaves both the squad and IDs_Squad untouched. Otherwise IDs_Squad is
    /// rewritten in card order, so the first card becomes leader, and the squad is rebuilt from it.
    /// </summary>
    public void SetStorySquadFromCards(List<StatCard_Character> inCharacters)
    {
        if (inCharacters.Count == 0) return;
     
        IDs_Squad.Clear();
        for (int i = 0; i < inCharacters.Count; i++)
        {
            Char_Data pData = CreateOrReturnSquadmateByCard(inCharacters[i], true);
            IDs_Squad.Add(pData.myUniqueID);
        }
        InitPlayerSquad(true);
    }

    /// <summary>
    /// Cards are compared after OrOverride on both sides, so a character made from an overridden
    /// card still matches. Only core characters are searched; with no match, a new character is
    /// created and added to core.
    /// </summary>
    public Char_Data CreateOrReturnSquadmateByCard(StatCard_Character inCard, bool resetStats)
    {
        inCard = inCard.OrOverride();

        for (int i = 0; i < chars_Core.Count; i++)
        {
            StatCard_Character coreCard = chars_Core[i].myCard.OrOverride();
            if (coreCard == inCard)
            {
                Debug.Log("<color=#AAFFAA>Found Core Character:</color> <color=white>" + chars_Core[i].myName + "</color>\n" + chars_Core[i].ReturnMyCombatant());
                if (resetStats) { Catalog_Characters.ResetCharacterValuesToStatCard(chars_Core[i], coreCard); }
                chars_Core[i].lockedIntoSquad = true;
                return chars_Core[i];
            }
        }

        //Fresh
        Char_Data freshDude = Char_Data.CreateCharacter(inCard);
        FormatCharacterForCareerAndAdd(freshDude, this);
        return freshDude;
    }

    /// <summary>
    /// Binds a character to the career, converts its skills into cards and card names, makes sure
    /// it has an ID, and appends it to chars_Core. It does not check for duplicates.
    /// </summary>
    public static void FormatCharacterForCareerAndAdd(Char_Data inData, Career_Data inCareer)
    {
        inData.lockedIntoSquad = true;
        inData.myCareer = inCareer;
        inData.mySkills_Cards = Catalog_Skills.ConvertSkillsToCards(inData.mySkills);
        inData.mySkillCards = Catalog_Skills.ConvertSkillsToCardNames(inData.mySkills_Cards);
        inData.CheckForID();
        inData.countWornArmor = inCareer.CharactersCountWornArmor();
        inCareer.chars_Core.Add(inData);

        // The log compares the list count with the count of distinct entries, so a mismatch shows
        // that the same character was added twice.
        Debug.Log("<color=#FFFF44>! ! !</color> <color=#88FFAA>Created Core Character:</color> <color=white>" + inData.myName + "</color>" + "\n Total Core Characters: " + inCareer.chars_Core.Count + " vs " + (new HashSet<Char_Data>(inCareer.chars_Core).Count));
    }

    public void ApplyLoadoutsToSquad(bool weapons, bool armor = true)
    {
        ApplyLoadoutsToSquad(null, weapons, armor);
    }
    /// <summary>
    /// Applies each member's selected loadout and wardrobe. An empty selection uses the backup
    /// stage's default or, with no backup, skips that member. "NONE" removes the loadout, or resets
    /// to default armor for wardrobes. Any other value is looked up as a card name.
    /// </summary>
    public void ApplyLoadoutsToSquad(StatCard_Stage_CAMPAIGN inStageForBackup, bool weapons, bool armor)
    {
        //Weapons and Items//
        if (weapons)
        {
            foreach (Char_Data data in mySquad.myRoster)
            {
                StatCard_Loadout selectedLoadout = null;

                if (data.mySelectedLoadout == null || data.mySelectedLoadout == "")
                {
                    if (inStageForBackup) { selectedLoadout = inStageForBackup.ReturnDefaultLoadoutByCharacter(data); }
                    else { continue; }
                }

                // Held items are destroyed before the new loadout is given, on both the data and
                // any spawned combatant, so items do not stack up over repeated calls.
                data.DestroyAllHeldItems();
                if (data.ReturnMyCombatant()) { data.ReturnMyCombatant().myType_Character.DestroyAllItems(); }

                selectedLoadout = selectedLoadout != null ? selectedLoadout : data.mySelectedLoadout == "NONE" ? null : StatCard_Loadout.ReturnCardByName<StatCard_Loadout>(data.mySelectedLoadout);
                if (selectedLoadout)
                {
                    Debug.Log("<color=#88FFBB>Applying loadout <color=yellow>" + selectedLoadout.name + "</color> to <color=white>" + data.myName + "</color></color>");
                    selectedLoadout.GiveToCharacterAsLoadout(data);
                    // When the character is already spawned, the items just given to the data are
                    // also given to its combatant.
                    if (data.ReturnMyCombatant()) { Char_DataAssigner.GiveAllHeld(data.ReturnMyCombatant()); }
                }
            }
        }

        //Armor//
        if (armor)
        {
            foreach(Char_Data data in mySquad.myRoster)
            {
                StatCard_Loadout_Wardrobe wardrobe = null;

                if (data.mySelectedWardrobe == null || data.mySelectedWardrobe == "")
                {
                    if (inStageForBackup) { wardrobe = inStageForBackup.ReturnDefaultWardrobeByCharacter(data); }
                    else { continue; }
                }

                wardrobe = wardrobe != null ? wardrobe : data.mySelectedWardrobe == "NONE" ? null : StatCard_Loadout_Wardrobe.ReturnWardrobeByName(data.mySelectedWardrobe);
                if (!wardrobe) { StatCard_Character.ResetCharacterDefaultArmor(data); }
                else { data.ReplaceArmor(wardrobe.ReturnWardrobeArmorList(data.myCard)); }

                // Resets the corpus using the wardrobe's bonus corpus track, if any;
                // WipeDefaultCorpus on the wardrobe decides whether the default corpus is cleared.
                data.ResetCorpus_CampaignCharacter(data.myCard, wardrobe ? Health_Manager.ReturnNewCorpusTrack(wardrobe.BonusCorpus) : null, false, wardrobe && wardrobe.WipeDefaultCorpus);
            }
        }
    }

    /// <summary>
    /// Sets each member's selections to the current campaign stage's defaults, or to "NONE" when
    /// there is no stage or no default. ApplyLoadoutsToSquad treats "NONE" as empty-handed.
    /// </summary>
    public void ResetSquadLoadouts()
    {
        Debug.LogWarning("<color=white>SQUAD LOADOUTS RESET!</color> Was this done because of a <color=yellow>WIPED SQUAD?</color>");
        foreach (Char_Data data in Game_Manager.currentCareer.mySquad.myRoster)
        {
            var loadout = !Stage_Manager.currentStage ? null : (Stage_Manager.currentStage as StatCard_Stage_CAMPAIGN).ReturnDefaultLoadoutByCharacter(data);
            var wardrobe = !Stage_Manager.currentStage ? null : (Stage_Manager.currentStage as StatCard_Stage_CAMPAIGN).ReturnDefaultWardrobeByCharacter(data);
            data.mySelectedLoadout = loadout ? loadout.name : "NONE";
            data.mySelectedWardrobe = wardrobe ? wardrobe.name : "NONE";
        }
    }
    #endregion

    /// OTHER CAREER METHODS ///////////////////////////////////////////////
    #region Other
    public bool CharactersCountWornArmor()
    {
        // Read by FormatCharacterForCareerAndAdd into each new character's countWornArmor.
        return Game_Manager.IsGameModeFeature(Game_Manager.ModeFeatures.CountWornArmor, careerGameMode);
    }

    public static bool HaveOriginTrait(SkillsList inTrait)
    {
        // Checks the first core character, so it needs a current career with at least one core
        // character.
        return HaveOriginTrait(inTrait, Game_Manager.currentCareer.chars_Core[0]);
    }

    public static bool HaveOriginTrait(SkillsList inTrait, Char_Data inUser)
    {
        return inUser.mySpecialTraits.Contains(inTrait);
    }

    /// <summary>
    /// Without a current career, debug builds with CheatGame enabled report the dev settings'
    /// imprint count; every other case returns 0.
    /// </summary>
    public static int ReturnImprints()
    {
        if (Game_Manager.currentCareer != null) { return Game_Manager.currentCareer.Imprints; }
        else if (Debug.isDebugBuild && DevSettings_SO.CurrentSettings.CheatGame) { return DevSettings_SO.CurrentSettings.Imprints; }

        return 0;
    }

    /// <summary>
    /// Carries identity and history from a previous career: the same uniqueID, its color swatches,
    /// and its origin history plus the previous leader's origins. The card list is then written
    /// back to the saved name list.
    /// </summary>
    public void ImprintCareer(Career_Data inPreviousCareer)
    {
        uniqueID = inPreviousCareer.uniqueID;
        myColorSwatches.AddRange(inPreviousCareer.myColorSwatches);

        AddOriginToHistory(inPreviousCareer.myOriginHistory_Cards);
        AddOriginToHistory(inPreviousCareer.chars_Core[0].myOrigins);
        RefreshPreviousOriginList_CardsToStrings();
    }

    public void AddOriginToHistory(List<StatCard_Origin> inOrigins)
    {
        myOriginHistory_Cards.AddRange(inOrigins);
    }
    /// <summary>
    /// Cards that fail to resolve by name are skipped.
    /// </summary>
    void RefreshPreviousOriginList_StringsToCards()
    {
        myOriginHistory_Cards.Clear();
        for (int i = 0; i < OriginHistory.Count; i++)
        {
            StatCard_Origin card = StatCard_Origin.ReturnCardByName<StatCard_Origin>(OriginHistory[i]);
            if (card) { myOriginHistory_Cards.Add(card); }
        }
        myOriginHistory_Cards.RemoveAll(o => o == null);
    }
    /// <summary>
    /// Null cards are skipped, so only real cards become names in OriginHistory.
    /// </summary>
    void RefreshPreviousOriginList_CardsToStrings()
    {
        OriginHistory.Clear();
        for (int i = 0; i < myOriginHistory_Cards.Count; i++)
        {
            if (myOriginHistory_Cards[i]) { OriginHistory.Add(myOriginHistory_Cards[i].name); }
        }
    }
    #endregion

    /// DEBUG CAREER METHODS ///////////////////////////////////////////////
    #region Debug Cheating
    public static void CheatCareerForTesting(Career_Data inCareer)
    {
    }

    /// <summary>
    /// Orders skill groups by preference and then levels the character one step at a time, so each
    /// level's skill purchase sees the earlier ones.
    /// </summary>
    public static void CheatCharacterLevel(Char_Data inDude, int inLevel)
    {
        //Prioritize Skills based on origin
        if (inDude.myOrigins.Count > 0 && inDude.Skill_Weakness != Catalog_Skills.SkillGroups.NONE && inDude.Skill_Focus != Catalog_Skills.SkillGroups.NONE)
        {
            // Focus comes first, every other group except the weakness comes next, and the
            // weakness is added last.
            inDude.mySkillPriorities = new List<Catalog_Skills.SkillGroups>() { inDude.Skill_Focus };
            inDude.mySkillPriorities.AddRange(Catalog_Skills.ReturnAllSkillGroups().FindAll(o => o != inDude.Skill_Focus && o != inDude.Skill_Weakness));
            inDude.mySkillPriorities.Insert(inDude.mySkillPriorities.Count, inDude.Skill_Weakness);
        }
        else
        {
            // Without an origin focus and weakness, priorities are all skill groups in random
            // order.
            inDude.mySkillPriorities = Catalog_Skills.ReturnAllSkillGroups();
            PriteVan.ShuffleList(inDude.mySkillPriorities);
        }

        //Set levels and spend free skill points
        List<StatCard_Skill> core = new List<StatCard_Skill>(), support = new List<StatCard_Skill>(), passive = new List<StatCard_Skill>();
        // The core, support and passive lists are shared across every level and passed by
        // reference, so AttemptBuySkillByLevel can see what earlier levels added.
        for (int i = 1; i <= inLevel; i++) { inDude.myLevel = i; Squad_Hireling.AttemptBuySkillByLevel(inDude, ref core, ref support, ref passive); }

        inDude.ResetCorpus_CampaignCharacter(true);
    }
    #endregion

    /// START SCENE METHODS ////////////////////////////////////////////////
    #region Scene
    public static string ReturnDefaultStartScene(Career_Data inCareer)
    {
        // Story starts in the industrial sector in demo builds and in the truck chase otherwise.
        // Arena starts at the intro until the career has 2 imprints, then at the HQ. Playground
        // and Tutorial each have one fixed scene.
        StartScenes scene = StartScenes.NONE;
        switch (inCareer.careerGameMode)
        {
            case GameModes.Story:
                scene = Game_Manager.AmDemoVersion() ? StartScenes.Story_Overworld_IndustrialSector : StartScenes.Story_Truckchase;
                break;
            case GameModes.Arena:
                scene = inCareer.Imprints < 2 ? StartScenes.Arena_0_Intro : StartScenes.Arena_HQ;
                break;
            case GameModes.Playground:
                scene = StartScenes.InteractiveChamber;
                break;
            case GameModes.Tutorial:
                scene = StartScenes.Tutorial_MC2;
                break;
            case GameModes.Custom:
                // An empty name makes SetStartScene return false without changing anything.
                return ""; //Should start on the menus/title
            default:
                return "";
        }

        return scene.ToString();
    }

    public void ResetStartScene_Arena(StatCard_Origin inOrigin)
    {
        string gotoScene = ReturnDefaultStartScene(this);
        // An origin flagged ForceBusRideOnFirstPlay sends a career that has never played it to the
        // arena intro, whatever the imprint count.
        if (inOrigin.ForceBusRideOnFirstPlay && !ReturnPlayedOriginBefore(inOrigin)) { gotoScene = StartScenes.Arena_0_Intro.ToString(); }
        SetStartScene(gotoScene, "", this);
    }

    public bool ReturnPlayedOriginBefore(StatCard_Origin inOrigin)
    {
        return OriginHistory.Contains(inOrigin.name);
    }

    public bool ReturnPlayedOriginBefore(string inCard)
    {
        return OriginHistory.Contains(inCard);
    }
    #endregion

    /// STORE METHODS /////////////////////////////////////////////////////
    #region Store
    public static Inventory_Main ReturnStore(int inStoreNumber, bool clearOldStore)
    {
        return null;
    }
    #endregion

    /// TIMED CAREER METHODS ///////////////////////////////////////////////
    #region Timed
    public static void TimeTick(float inTime)
    {
        // Counts down medbay revive timers by inTime seconds. A timer at or below 0 is set to
        // -999, so the notice shows once and negative timers are skipped after that.
        if (Game_Manager.currentCareer == null) { return; }
        for (int i = 0; i < Game_Manager.currentCareer.chars_Died.Count; i++)
        {
            if (Game_Manager.currentCareer.chars_Died[i].time_SecondsTilRevive >= 0f)
            {
                Game_Manager.currentCareer.chars_Died[i].time_SecondsTilRevive -= inTime;
                if (Game_Manager.currentCareer.chars_Died[i].time_SecondsTilRevive <= 0f)
                {
                    Game_Manager.currentCareer.chars_Died[i].time_SecondsTilRevive = -999; //this is pretty dumb...
                    UI_Game.NewNotice("<color=#88FF88>" + Game_Manager.currentCareer.chars_Died[i].myName + "</color> finished healing!");
                }
            }
        }
    }
    #endregion

    /// REFRESH SQUAD //////////////////////////////////////////////////////
    #region Refresh
    public enum RefreshList { TacBar, Trauma, OneCorpus, AllCorpus, Ammo, Respawn, CorpusByDifficulty }
    /// <summary>
    /// The default refresh is Respawn, TacBar, AllCorpus and Ammo, without changing combatant
    /// sprites.
    /// </summary>
    public static void RefreshSquad() { RefreshSquad(false); }
    public static void RefreshSquad(bool affectCombatantSprite)
    {
        List<RefreshList> allList = new List<RefreshList>();
        allList.Add(RefreshList.Respawn);
        allList.Add(RefreshList.TacBar);
        allList.Add(RefreshList.AllCorpus);
        allList.Add(RefreshList.Ammo);

        RefreshSquad(allList, affectCombatantSprite);
    }
    /// <summary>
    /// Each distinct roster member is refreshed once, even if it is listed twice, and the squad is
    /// then set up again as the player squad.
    /// </summary>
    public static void RefreshSquad(List<RefreshList> inList, bool affectCombatantSprite)
    {
        if (Game_Manager.currentCareer == null) { return; }

        foreach(Char_Data member in new HashSet<Char_Data>(Game_Manager.currentCareer.mySquad.myRoster))
        {
            RefreshCharacter(member, inList, affectCombatantSprite);
        }
        Squad_Main.MakePlayerSquad(Game_Manager.currentCareer.mySquad, Game_Manager.currentCareer.careerGameMode);
    }
    public static void RefreshCharacter(Char_Data character, bool affectCombatantSprite)
    {
        Char_Data member = character;
        List<RefreshList> allList = new List<RefreshList>();
        allList.Add(RefreshList.Respawn);
        allList.Add(RefreshList.TacBar);
        allList.Add(RefreshList.AllCorpus);
        allList.Add(RefreshList.Ammo);

        RefreshCharacter(member, allList, affectCombatantSprite);
    }
    /// <summary>
    /// Applies each requested refresh in turn. With affectCombatantSprite set and a spawned
    /// combatant, the combatant is acted on; otherwise only the character data changes.
    /// </summary>
    public static void RefreshCharacter(Char_Data character, List<RefreshList> inList, bool affectCombatantSprite)
    {
        //Regen
        if (inList.Contains(RefreshList.Respawn))
        {
            if (affectCombatantSprite && character.ReturnMyCombatant()) { character.ReturnMyCombatant().RegenerateMe(1, true); }
            else { Health_Manager.RegenerateAllCorpus(character, 0); }

            // This removes OneCorpus from the caller's list, so in RefreshSquad the removal also
            // applies to every later member.
            inList.Remove(RefreshList.OneCorpus);
        }
        //Tac
        if (inList.Contains(RefreshList.TacBar))
        {
            if (affectCombatantSprite && character.ReturnMyCombatant()) { Combat_Manager.RegenTac_Percent(character.ReturnMyCombatant(), 1.0f); }
            else { character.myTacbar = character.myTacbarMax; }
        }
        //Corpus
        if (inList.Contains(RefreshList.AllCorpus))
        {
            // AllCorpus, OneCorpus and CorpusByDifficulty are checked in that order and only the
            // first present one is used. Full and dead characters are not healed.
            if (!Health_Manager.ReturnCorpusFull(character) && !Health_Manager.ReturnCharacterDead(character))
            {
                if (affectCombatantSprite && character.ReturnMyCombatant()) { character.ReturnMyCombatant().HealMe(999, affectCombatantSprite); }
                else { Health_Manager.RegenerateAllCorpus(character); }
            }
        }
        else if (inList.Contains(RefreshList.OneCorpus))
        {
            if (!Health_Manager.ReturnCorpusFull(character) && !Health_Manager.ReturnCharacterDead(character))
            {
                // Heals up to one past the active corpus index. The Max(0, ...) keeps the data
                // path from getting a negative index.
                int healIndex = Health_Manager.ReturnActiveCorpusIndex(character.myCorpusTrack) + 1;
                if (affectCombatantSprite && character.ReturnMyCombatant()) { character.ReturnMyCombatant().HealMe(healIndex, affectCombatantSprite); }
                else { Health_Manager.RegenerateAllCorpus(character, Mathf.Max(0, healIndex)); }
            }
        }
        else if (inList.Contains(RefreshList.CorpusByDifficulty) && !Health_Manager.ReturnCorpusFull(character) && !Health_Manager.ReturnCharacterDead(character))
        {
            // Difficulty 0 or 1 heals everything (999); higher difficulties heal only one past the
            // active corpus index, like OneCorpus.
            int healIndex = Stage_Manager.CurrentDifficultyInt <= 1 ? 999 : Health_Manager.ReturnActiveCorpusIndex(character.ReturnMyCombatant()) + 1;
            if (affectCombatantSprite && character.ReturnMyCombatant()) { character.ReturnMyCombatant().HealMe(healIndex, affectCombatantSprite); }
            else { Health_Manager.RegenerateAllCorpus(character, Mathf.Max(0, healIndex)); }
        }
        //Trauma
        if (inList.Contains(RefreshList.Trauma) && character.ReturnMyCombatant()) { Health_Manager.ResetTrauma(character.ReturnMyCombatant()); }
        //Ammo
        if (inList.Contains(RefreshList.Ammo))
        {
            if (affectCombatantSprite && character.ReturnMyCombatant()) { character.ReturnMyCombatant().ApplyStartingAmmo(); }
            else { character.SetDefaultAmmo(); }
        }
        // Refreshes the health display of a living combatant so it shows the new corpus.
        if (character.ReturnMyCombatant() && character.ReturnMyCombatant().myHealthUI && !character.ReturnMyCombatant().AmDead()) { character.ReturnMyCombatant().myHealthUI.SetCorpus(); }
    }
    #endregion

    /// WORLD CHANGE RECORD ////////////////////////////////////////////////
    #region World Change Record
    public static bool UpdateWorldChangeRecord<T>(T inValue, PriteVan.BoolOps addValue_BoolOp) where T : struct, IConvertible
    {
        // Enum values are stored by name, so this shares entries with the string overload.
        return UpdateWorldChangeRecord(inValue.ToString(), addValue_BoolOp);
    }
    /// <summary>
    /// Applies the operator to whether the value is present now. A false result removes the value;
    /// a true result adds it if missing and checks for an achievement. It returns false only when
    /// there is no career or the value is empty.
    /// </summary>
    public static bool UpdateWorldChangeRecord(string inValue, PriteVan.BoolOps addValue_BoolOp)
    {
        if (Game_Manager.currentCareer == null || inValue == null || inValue == "") { return false; }

        if (!PriteVan.AlterBoolByOperator(Game_Manager.currentCareer.WorldChangeRecord.Contains(inValue), addValue_BoolOp))
        {
            Game_Manager.currentCareer.WorldChangeRecord.Remove(inValue); Debug.Log("Removing <color=green>" + inValue + "</color> from Career's Change Record");
        }
        else
        {
            if (!Game_Manager.currentCareer.WorldChangeRecord.Contains(inValue)) { Game_Manager.currentCareer.WorldChangeRecord.Add(inValue); Debug.Log("Adding <color=green>" + inValue + "</color> to Career's Change Record"); }

            Steam_Achievements.CheckAchievement_WorldChange(inValue);
        }

        // Runs after every change, including removals, so world-change conditions are checked
        // again.
        Event_Manager.CheckCondition(ConditionTypes.CheckWorldChange);

        return true;
    }

    public static bool CheckWorldChangeRecord<T>(T inValue) where T : struct, IConvertible
    {
        return CheckWorldChangeRecord(inValue.ToString());
    }
    public static bool CheckWorldChangeRecord(string inValue)
    {
        if (Game_Manager.currentCareer == null || inValue == null || inValue == "") { return false; }

        return Game_Manager.currentCareer.WorldChangeRecord.Contains(inValue);
    }

    /// <summary>
    /// An empty list returns true.
    /// </summary>
    public static bool CheckWorldChangeRecord_All(List<string> inValues)
    {
        foreach(string check in inValues) { if (!CheckWorldChangeRecord(check)) { return false; } }
        return true;
    }
    /// <summary>
    /// An empty list returns false.
    /// </summary>
    public static bool CheckWorldChangeRecord_Any(List<string> inValues)
    {
        foreach (string check in inValues) { if (CheckWorldChangeRecord(check)) { return true; } }
        return false;
    }
    #endregion

    //QUESTS
    public void StartQuest(QuestData inQuest, bool wipePrevCompletion)
    {
        // Adds a quest, first dropping any quest with the same ID so that only one per ID is kept;
        // wipePrevCompletion also clears that ID's completion result.
        if (AllQuests == null) { AllQuests = new List<QuestData>(); }
        if (wipePrevCompletion && CompletedQuests != null && CompletedQuests.ContainsKey(inQuest.myQuestID)) { CompletedQuests.Remove(inQuest.myQuestID); }

        AllQuests.RemoveAll(o => o.myQuestID == inQuest.myQuestID);
        if (!AllQuests.Contains(inQuest)) { AllQuests.Add(inQuest); }
    }
    /// <summary>
    /// Private but marked SerializeField so it is saved; LoadAndApplyQuests replays each quest's
    /// load action after loading.
    /// </summary>
    [SerializeField] List<QuestData> AllQuests;
    /// <summary>
    /// Maps quest ID to whether the quest last ended in victory; EndQuest overwrites earlier
    /// results.
    /// </summary>
    [SerializeField] Dictionary<QuestData.QuestIDs, bool> CompletedQuests;
    public QuestData GetQuest(QuestData.QuestIDs inQuest) 
    { 
        if (AllQuests != null) { foreach(QuestData q in AllQuests) { if(q.myQuestID == inQuest) { return q; } } }
        return null;
    }
    /// <summary>
    /// Null quests are removed before their load actions run.
    /// </summary>
    public void LoadAndApplyQuests()
    {
        if (AllQuests == null) { return; }

        AllQuests.RemoveAll(o => o == null);
        foreach (QuestData q in AllQuests) { q.RunLoadAction(); }
    }
    /// <summary>
    /// Records the quest's result and removes it from the active list. A victory also sets the
    /// world-change flag "QuestRecord_" plus the quest ID.
    /// </summary>
    public void EndQuest(QuestData inQuest, bool amVictory)
    {
        if (CompletedQuests == null) { CompletedQuests = new Dictionary<QuestData.QuestIDs, bool>(); }
        if (!CompletedQuests.ContainsKey(inQuest.myQuestID)) { CompletedQuests.Add(inQuest.myQuestID, amVictory); } else { CompletedQuests[inQuest.myQuestID] = amVictory; }

        if (amVictory) { UpdateWorldChangeRecord("QuestRecord_" + inQuest.myQuestID, PriteVan.BoolOps.True); }

        AllQuests.Remove(inQuest);
    }

    /// <summary>
    /// Looks up the campaign card named by CampaignFilename; an empty name or a missing card
    /// returns false.
    /// </summary>
    public bool GetCampaign(out StatCard_CustomCampaign outCampaign)
    {
        outCampaign = null;
        if(CampaignFilename == null || CampaignFilename == "") { return false; }

        outCampaign = StatCard_Base.ReturnCardByName<StatCard_CustomCampaign>(CampaignFilename);
        return outCampaign != null;
    }

    public static bool CareerHasQuitCommand(Career_Data inCareer, QuitCommands inCommand)
    {
        return inCareer.QuitCommand == inCommand;
    }
    public void SetQuitCommand(QuitCommands inCommand)
    {
        Debug.LogWarning("<color=#AAAADD>QUIT COMMAND</color> " + inCommand);
        QuitCommand = inCommand;
    }
    /// <summary>
    /// Only stages with MenuType_Custom are queued. A hub that is also in the current career's
    /// campaign hub list is remembered as StoredHub as well.
    /// </summary>
    public static void CheckAndSetQueuedStage(Career_Data inCareer, StatCard_Stage inStage)
    {
        if (!inStage) { return; }
        else if (!inStage.MenuType_Custom) { return; }

        Debug.LogWarning("<color=#00FF33>[=== <color=#44FF88>Setting Queued " + (inStage.AmHub ? "Hub" : "Stage") + "</color> ===] </color> (" + inStage.name + ")");
        inCareer.QueuedStage = inStage.name;

        if (inStage.AmHub && Game_Manager.currentCareer.GetCampaign(out var campaign) && campaign.Hubs.Contains(inStage)) { inCareer.StoredHub = inStage.name; }
    }
    /// <summary>
    /// Tries the custom stage type first and the story type second, so a name that exists as both
    /// resolves to the custom stage.
    /// </summary>
    public bool GetQueuedStage(out StatCard_Stage outCard)
    {
        outCard = null;
        if (!HaveQueuedStage()) { return false; }

        StatCard_Stage card = StatCard_Stage.ReturnCardByName<StatCard_Stage_Custom>(QueuedStage);
        if (card == null) { card = StatCard_Stage.ReturnCardByName<StatCard_Stage_Story>(QueuedStage); }
        outCard = card;
        return outCard != null;
    }
    bool HaveQueuedStage()
    {
        return QueuedStage != "" && QueuedStage != null;
    }

    /// <summary>
    /// Resolves StoredHub the same way GetQueuedStage resolves QueuedStage.
    /// </summary>
    public bool GetLastHub(out StatCard_Stage outCard)
    {
        outCard = null;
        if (!HaveLastHub()) { return false; }

        StatCard_Stage card = StatCard_Stage.ReturnCardByName<StatCard_Stage_Custom>(StoredHub);
        if (card == null) { card = StatCard_Stage.ReturnCardByName<StatCard_Stage_Story>(StoredHub); }
        outCard = card;
        return outCard != null;
    }
    bool HaveLastHub()
    {
        return StoredHub != "" && StoredHub != null;
    }

    public static bool SetStartScene(string inScene, string inEntrance = "")
    {
        return Career_Data.SetStartScene(inScene, inEntrance, Game_Manager.currentCareer);
    }
    /// <summary>
    /// Rejects a null career, an empty name and scenes the build doesn't have, leaving the old
    /// values in place; a null entrance is stored as "".
    /// </summary>
    public static bool SetStartScene(string inScene, string inEntrance, Career_Data inCareer)
    {
        if (inCareer == null || inScene == "") { return false; }
        if (!Game_Manager.GameTransitions.ReturnSceneExists(inScene)) { Debug.LogError("Tried setting Career's Start Scene as " + inScene + ", but that scene isn't available. It's either misspelled, or wasn't included in the build."); return false; }
        inCareer.StartScene = inScene != null ? inScene : "";
        inCareer.StartScene_Entry = inEntrance != null ? inEntrance : "";
        Debug.Log("<color=#66FF66>Career Start Scene set to:</color><color=white>" + inScene + "</color>" + "\n" + "<color=#33CC33>Entrance </color>" + "<color=white>" + (inEntrance != "" ? inEntrance : "NONE") + "</color>");
        return true;
    }

    /// <summary>
    /// Quitting goes to the menu when there is no career, when the current scene is the career's
    /// start scene, in an overworld hub, or in a custom stage that has no next stage.
    /// </summary>
    public static bool QuitGoesToMenu()
    {
        return Game_Manager.currentCareer == null ||
               Game_Manager.currentCareer.StartScene == Game_Manager.GameTransitions.NameOrPathOfCurrentScene() ||
               Stage_Manager.ReturnStageIsOverworldHub() ||
               (Stage_Manager.currentStage != null && Stage_Manager.currentStage.MenuType_Custom && !(Stage_Manager.currentStage as StatCard_Stage_Custom).GetNextStage(false, out var _, out var __));
    }

    public int ReturnMaxSquadmates()
    {
        switch (careerGameMode)
        {
            case GameModes.Story: return 4;
            // Arena reads the limit from arenaStats, so it must be set for Arena careers.
            case GameModes.Arena: return arenaStats.Value_Hireling_SquadMax;
            case GameModes.Custom: return 10;
            default: return 5;
        }
    }

    //Achievements
    static List<StatCard_Stage> StageCompletion_Story = new List<StatCard_Stage>();
    /// <summary>
    /// Both lists are filled by InitAllStageRecord; before that call they are empty.
    /// </summary>
    static List<StatCard_Stage> WaveCompletion_Arena = new List<StatCard_Stage>();
    public static void Achievements_CheckCompletion(StatCard_Stage inStage)
    {
        if (inStage) { Game_Manager.currentCareer.CheckCompletion(inStage); }
    }
    /// <summary>
    /// Only in modes with CompletionAchievements, and only once the given stage is beaten, sets its
    /// victory achievement and then checks whole-mode completion.
    /// </summary>
    void CheckCompletion(StatCard_Stage inStage)
    {
        if (!Game_Manager.IsGameModeFeature(Game_Manager.ModeFeatures.CompletionAchievements, careerGameMode)) { return; }
        if (!HaveBeatenStage(inStage)) { return; }

        Steam_Achievements.SetAchievement(inStage.VictoryAchievement);
        // Any unbeaten listed stage ends the check with no mode achievement. If all are beaten,
        // the normal achievement is set, and the Madness one only if every listed stage was won on
        // Madness. An empty list sets both.
        bool completed = true;

        // Story
        List<StatCard_Stage> stageList = null;
        Steam_Achievements.MPN_Achievements[] achievements = null;
        if (Game_Manager.currentCareer.careerGameMode == GameModes.Story)
        {
            stageList = StageCompletion_Story;
            achievements = new Steam_Achievements.MPN_Achievements[] { Steam_Achievements.MPN_Achievements.Win_Story_Normal, Steam_Achievements.MPN_Achievements.Win_Story_Mad };
        }
        // Arena
        if (Game_Manager.currentCareer.careerGameMode == GameModes.Arena)
        {
            stageList = WaveCompletion_Arena;
            achievements = new Steam_Achievements.MPN_Achievements[] { Steam_Achievements.MPN_Achievements.Win_Arena_Normal, Steam_Achievements.MPN_Achievements.Win_Arena_Mad };
        }
        
        // Error Handling
        if (stageList == null) { return; }

        // Main Check
        foreach (StatCard_Stage v in stageList)
        {
            // Check if not beaten
            if (!HaveBeatenStage(v)) { return; }
            // Check if beaten on Madness
            if (!myStageData[v.name].difficultiesWon.Contains(GameDifficulty.Madness)) { completed = false; }
        }

        // Activate Achievements
        Steam_Achievements.SetAchievement(achievements[0]);
        // Check Madness Side
        if (completed) { Steam_Achievements.SetAchievement(achievements[1]); }
    }
    /// <summary>
    /// Loads the story stage list and the arena wave list from named texture cards. Entries that
    /// are not stages become null through the cast, and arena waves in Contract mode are excluded
    /// from completion.
    /// </summary>
    public static void InitAllStageRecord()
    {
        StatCard_Textures storyRecordCard = StatCard_Base.ReturnCardByName<StatCard_Textures>("Record_AllStages_Story");
        StageCompletion_Story.Clear(); if (storyRecordCard) StageCompletion_Story.AddRange(storyRecordCard.StatCards.ConvertAll(o => o as StatCard_Stage));

        storyRecordCard = StatCard_Base.ReturnCardByName<StatCard_Textures>("Record_AllWaves_Arena");
        WaveCompletion_Arena.Clear(); if (storyRecordCard) WaveCompletion_Arena.AddRange(storyRecordCard.StatCards.ConvertAll(o => o as StatCard_Stage));
        WaveCompletion_Arena.RemoveAll(o => (o as StatCard_Stage_Arena).ArenaMode == Arena_Manager.ArenaMode.Contract);
    }
}
