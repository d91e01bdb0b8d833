/*
 * Runs a game-show arena of floor tiles that changes with progress. Init sets the starting toggles
 * and objects and sorts AllTiles by name into a row/column grid. SetState reads ProgressTotal (2,
 * 4, 6 or 8) to start tile sequences and set the hazard difficulty and drone count. Outside
 * cutscenes, Update_Toggle uses scaled timers and random chances to start hazards, cover, gift
 * boxes, one narration line and drones. The ActivateTiles/ActivateTile coroutines apply a state to
 * tiles and hold totalHazardWeight and HazardCount raised while it lasts. They then reset only the
 * tiles nothing else has changed since.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Engine_MurderTime : Toggleable_Progressive
{
    [Header("             _____ M U R D E R  T I M E ! _____")]
    [Space(20)]
    public List<Toggleable_Main> Togs_Off = new List<Toggleable_Main>();
    public List<GameObject> GO_Off = new List<GameObject>();
    public List<Toggleable_Main> Togs_Between = new List<Toggleable_Main>();
    public List<GameObject> GO_Between = new List<GameObject>();
    public List<Toggleable_Main> Togs_On = new List<Toggleable_Main>();
    public List<GameObject> GO_On = new List<GameObject>();

    [Space(10)] public Lootbox_Generator MyPresentSpawner = null;
    public Automaton_Drone DroneRef = null;
    public Transform[] DroneSpawn = null;
    /// <summary>
    /// Drones still to spawn in the current phase. SetState sets it and Update_Toggle counts it
    /// down one at a time.
    /// </summary>
    private int dronesToSpawn = 0;

    /// <summary>
    /// Set to 0–3 by SetState. It shortens the start grace period, widens the hazard pool and
    /// weight cap, limits cover, and minus one indexes TrickyLines and TrickyVoices.
    /// </summary>
    private int hazardDifficulty = 1;
    [Space(10)] public Char_Background TrickyDummy = null;
	/// <summary>
	/// TrickyLines and TrickyVoices are read in parallel: entry i of each is spoken together.
	/// </summary>
	public string[] TrickyLines = { "WILL THEY SURVIVE, FOLKS?? CAN THEY DO IT??!" , "HAY!! GET OUTTA HERE, PESKY DRONES!!" , "SHOO! SHOO, DRONES, SHOO!! GET OUTTA HERE!!\n\nI'M TRYIN'A RUN A GAMESHOW!!" , "JUST LIKE THE OLD DAYS, EH CHRISTOFF?!\n\nAAAAHAHAHAHA!!" };
    private readonly VoiceTypes[] TrickyVoices = { VoiceTypes.Laugh , VoiceTypes.BigAttack , VoiceTypes.BigAttack , VoiceTypes.Laugh };

    public List<Toggleable_Progressive_TrickyFloors> TrickyFloors_OuterRing;
    public List<Toggleable_Progressive_TrickyFloors> TrickyFloors_InnerRing;
    public List<Toggleable_Progressive_TrickyFloors> TrickyFloors_Island;
    public List<Toggleable_Progressive_TrickyFloors> TrickyFloors_Turrets;
    protected List<Toggleable_Progressive_TrickyFloors> TrickyFloors_Grey;

    public List<Toggleable_Progressive_TrickyFloors> TrickyFloors_Face1;
    public List<Toggleable_Progressive_TrickyFloors> TrickyFloors_Face2;

    public List<Toggleable_Progressive_TrickyFloors> AllTiles;
    /// <summary>
    /// Tile grid built in Init. The outer index is row − 1 and the inner index is column − 1,
    /// because each tile's RowColumn is 1-based.
    /// </summary>
    private List<List<Toggleable_Progressive_TrickyFloors>> AllTiles_RowAndColumn;

    /// <summary>
    /// Sum of the hazardValue of tile coroutines still running. A higher sum lowers the chance of a
    /// new hazard and caps how many can stack.
    /// </summary>
    private float totalHazardWeight = 0;
    /// <summary>
    /// Running activations per hazard type. Init adds a zero entry for every enum value, so the
    /// indexer lookups below find a key.
    /// </summary>
    private Dictionary<Toggleable_Progressive_TrickyFloors.TileHazard, int> HazardCount = new Dictionary<Toggleable_Progressive_TrickyFloors.TileHazard, int>();

    /// <summary>
    /// Scene-time stamps of the last hazard, gift, cover, phase change and drone. SetState resets
    /// all of them together.
    /// </summary>
    private float frame_LastHazard = 0;
    private float frame_LastGift = 0;
    private float frame_LastCover = 0;
    private float frame_LastStateChange = 0;
    private float frame_LastDrone = 0;
    /// <summary>
    /// Limits the mid-round narration to one line per phase; SetState clears it.
    /// </summary>
    private bool haveSpokenMidRound = false;

    protected override void Init()
    {
        base.Init();
        // Starting layout: the "Off" toggles and objects are on, and the "Between" and "On" ones
        // are off.
        for (int i = 0; i < Togs_Off.Count; i++)
            Togs_Off[i].SetState(true);
        for (int i = 0; i < Togs_Between.Count; i++)
            Togs_Between[i].SetState(false);
        for (int i = 0; i < Togs_On.Count; i++)
            Togs_On[i].SetState(false);


        for (int i = 0; i < GO_Off.Count; i++)
            GO_Off[i].SetActive(true);
        for (int i = 0; i < GO_Between.Count; i++)
            GO_Between[i].SetActive(false);
        for (int i = 0; i < GO_On.Count; i++)
            GO_On[i].SetActive(false);



        TrickyFloors_Grey = new List<Toggleable_Progressive_TrickyFloors>(TrickyFloors_OuterRing);
        TrickyFloors_Grey.AddRange(TrickyFloors_InnerRing);


        AllTiles_RowAndColumn = new List<List<Toggleable_Progressive_TrickyFloors>>();
        // Sorting by name groups tiles whose names contain " R<n> " into row order, for example
        // every " R1 " tile before the " R2 " tiles.
        AllTiles.Sort((a, b) => (a.name.CompareTo(b.name)));
        int rowNum = 0;
        for (int i = 0; i < AllTiles.Count; i++)
        {
            // A tile in the current row is appended, and its column is the row's new count. The
            // third tile of row 1 gets RowColumn(1, 3).
            if (AllTiles[i].name.Contains(" R" + rowNum.ToString() + " "))
            {
                AllTiles_RowAndColumn[rowNum-1].Add(AllTiles[i]);
                AllTiles[i].RowAndColumn = new RowColumn(rowNum, AllTiles_RowAndColumn[rowNum-1].Count);
            }
            else
            {
                // Otherwise the next row begins. The first tile moves rowNum from 0 to 1. A tile
                // that matches neither row stops the build, and later tiles get no grid place.
                rowNum++;
                if (!AllTiles[i].name.Contains(" R" + rowNum.ToString() + " "))
                {
                    Debug.Log("WARNING: We have no more tile matches, but we still have tiles!");
                    break;
                }
                AllTiles_RowAndColumn.Add(new List<Toggleable_Progressive_TrickyFloors>());
                AllTiles_RowAndColumn[rowNum-1].Add(AllTiles[i]);
                AllTiles[i].RowAndColumn = new RowColumn(rowNum, AllTiles_RowAndColumn[rowNum-1].Count);
            }
        }

        foreach (Toggleable_Progressive_TrickyFloors.TileHazard item in System.Enum.GetValues(typeof(Toggleable_Progressive_TrickyFloors.TileHazard)))
            HazardCount.Add(item, 0);
    }

    public override void SetState(bool inActive)
    {
        base.SetState(inActive);

        // Any positive weight means hazards are still running, so every tile is reset before the
        // new phase starts.
        if (totalHazardWeight > 0)
        {
            for (int i = 0; i < AllTiles.Count; i++)
                AllTiles[i].ResetTile();
        }

        haveSpokenMidRound = false;
        // Difficulty falls back to 0 and only the listed phases raise it. dronesToSpawn is left as
        // it was unless a phase sets it.
        hazardDifficulty = 0;
        switch (ProgressTotal)
        {
            case 2:
                if (TrickyDummy.myAnimator) TrickyDummy.myAnimator.Play("Point1", 0);
                // Phase 2 turns the island safe after 1 s, at 0.05 s per tile. The endDelay of -1
                // keeps the tiles from resetting.
                StartCoroutine(ActivateTiles(TrickyFloors_Island, 0, Toggleable_Progressive_TrickyFloors.TileState.Safe, Toggleable_Progressive_TrickyFloors.TileHazard.NONE, 1f, -1, 0.05f, false));
                hazardDifficulty = 1;
                break;
            case 4:
                // Phases 4 and 6 turn a whole ring into locked pits one tile per second after 3 s,
                // and the rings stay pits (endDelay -1).
                StartCoroutine(ActivateTiles(TrickyFloors_OuterRing, 0, Toggleable_Progressive_TrickyFloors.TileState.Pit, Toggleable_Progressive_TrickyFloors.TileHazard.NONE, 3f, -1, 1f, true));
                hazardDifficulty = 2;
                dronesToSpawn = 3;
                break;
            case 6:
                StartCoroutine(ActivateTiles(TrickyFloors_InnerRing, 0, Toggleable_Progressive_TrickyFloors.TileState.Pit, Toggleable_Progressive_TrickyFloors.TileHazard.NONE, 3f, -1, 1f, true));
                hazardDifficulty = 3;
                dronesToSpawn = 6;
                break;
            case 8:
                // Phase 8 unlocks every tile first so the following resets can restore the rings
                // and the island.
                for (int i = 0; i < AllTiles.Count; i++)
                    AllTiles[i].amLocked = false;

                StartCoroutine(ResetTiles(TrickyFloors_OuterRing, 0, 0.01f));
                StartCoroutine(ResetTiles(TrickyFloors_InnerRing, 0, 0.01f));
                StartCoroutine(ResetTiles(TrickyFloors_Island, 0, 0.01f));
                hazardDifficulty = 0;
                dronesToSpawn = 3;
                TrickyDummy.DislodgeFromCombatant();
                break;
        }

        // The component stays enabled only in the four phases; any other progress value leaves it
        // off with the dummy idling.
        enabled = ProgressTotal == 2 || ProgressTotal == 4 || ProgressTotal == 6 || ProgressTotal == 8;
        if (TrickyDummy.myAnimator) TrickyDummy.myAnimator.Play(!enabled ? "Idle" : "Lever" + PriteVan.randNum(1, 3), 0, 0.1f);

        // Every timer restarts at the phase change, so each delay in Update_Toggle counts from
        // here.
        frame_LastHazard = frame_LastGift = frame_LastStateChange = frame_LastCover = frame_LastDrone = Game_Manager.timeInSceneScaled;
        Debug.Log("<color=red>HAZARD DIFFICULTY: " + hazardDifficulty + "</color>, Progress is " + ProgressTotal);
    }
    protected override void Update_Toggle()
    {
        base.Update_Toggle();

        // Nothing runs during a cutscene or for a grace period after the phase change of 350 − 100
        // × difficulty: 250 at difficulty 1 and 50 at difficulty 3.
        if (Cutscene.Cutscene_Instance.currentCutscene || PriteVan.ScaledTimerFrameNotReached(frame_LastStateChange, 350 - (hazardDifficulty * 100)))
            return;
        
        if (hazardDifficulty > 0)
        {
            // A hazard fires at once when no weight is active. Otherwise it needs weight below 1 +
            // 2 × difficulty, at least 120 since the last hazard, and a roll whose chance grows
            // with time since that hazard and shrinks with weight. At difficulty 2, weight 2, 400
            // elapsed and timeScaled 1, that is 0.01 × 2 / 3 ≈ 0.0067 per call.
            if (totalHazardWeight == 0 || ((totalHazardWeight < 1 + (hazardDifficulty * 2)) && PriteVan.RandomChance(0.01f * Game_Manager.timeScaled * (PriteVan.ScaledTimeSinceFrame(frame_LastHazard) / 200f) / (1f + totalHazardWeight)) && PriteVan.ScaledTimerFrameReached(frame_LastHazard, 120)))
            {
                // Weighted pool: each type gets its limit minus its active count in slots. Fire is
                // limited to 2, pit squares (NONE) to 4, Electric to difficulty − 1 from
                // difficulty 2, and Turret to 2 only at difficulty 2. At difficulty 3 with one
                // fire active, that gives 1 Fire, 4 NONE and 2 Electric.
                List<Toggleable_Progressive_TrickyFloors.TileHazard> HazardPool = new List<Toggleable_Progressive_TrickyFloors.TileHazard>();
                for (int i = 0; i < 2 - HazardCount[Toggleable_Progressive_TrickyFloors.TileHazard.Fire]; i++)
                    HazardPool.Add(Toggleable_Progressive_TrickyFloors.TileHazard.Fire);
                for (int i = 0; i < 4 - HazardCount[Toggleable_Progressive_TrickyFloors.TileHazard.NONE]; i++)
                    HazardPool.Add(Toggleable_Progressive_TrickyFloors.TileHazard.NONE);
                if (hazardDifficulty >= 2)
                    for (int i = 0; i < hazardDifficulty - 1 - HazardCount[Toggleable_Progressive_TrickyFloors.TileHazard.Electric]; i++)
                        HazardPool.Add(Toggleable_Progressive_TrickyFloors.TileHazard.Electric);
                if (hazardDifficulty == 2)
                    for (int i = 0; i < hazardDifficulty - HazardCount[Toggleable_Progressive_TrickyFloors.TileHazard.Turret]; i++)
                        HazardPool.Add(Toggleable_Progressive_TrickyFloors.TileHazard.Turret);

                // A NONE pick falls through to the pit-square hazard.
                Toggleable_Progressive_TrickyFloors.TileHazard HazardChoice = PriteVan.RandomElement(HazardPool);
                if (HazardChoice == Toggleable_Progressive_TrickyFloors.TileHazard.Fire)
                    CallHazard_FireColumn();
                else if (HazardChoice == Toggleable_Progressive_TrickyFloors.TileHazard.Electric)
                    CallHazard_Electric();
                else if (HazardChoice == Toggleable_Progressive_TrickyFloors.TileHazard.Turret)
                    CallHazard_Turret();
                else
                    CallHazard_PitSquare();

                TrickyDummy.myAnimator.Play("Lever" + PriteVan.randNum(1, 3), 0, 0.1f);
            }
        }

        // Cover rolls with a chance that grows with time since the last cover, while active covers
        // number fewer than 3 − difficulty. That allows up to 3 at difficulty 0 and none at
        // difficulty 3.
        if (PriteVan.RandomChance(0.01f * Game_Manager.timeScaled * (PriteVan.ScaledTimeSinceFrame(frame_LastCover) / 300f)) && HazardCount[Toggleable_Progressive_TrickyFloors.TileHazard.Cover] < 3 - hazardDifficulty)
        {
            CallHazard_Cover();
            frame_LastCover = Game_Manager.timeInSceneScaled;
        }

        // Gift boxes spawn while the room holds fewer than 10 weapons, waiting 20 per weapon
        // already present. With 4 weapons the wait is 80; with none it is immediate.
        if (hazardDifficulty > 0 && myRoom.listWeapons.Count < 10 && PriteVan.ScaledTimerFrameReached(frame_LastGift, myRoom.listWeapons.Count * 20))
        {
            MyPresentSpawner.SpawnBoxes();
            frame_LastGift = Game_Manager.timeInSceneScaled;
        }

        // 3600 after the phase change, the dummy's linked character speaks the line and voice
        // picked by difficulty − 1, once per phase.
        if (hazardDifficulty > 0 && haveSpokenMidRound == false && PriteVan.ScaledTimerFrameReached(frame_LastStateChange, 3600))
        {
            haveSpokenMidRound = true;
            UI_Narration.NarrateLine(TrickyDummy.LinkedCutsceneDude.ReturnMyCreatedChar(), TrickyLines[hazardDifficulty-1], TrickyVoices[hazardDifficulty-1], false);
        }

        // From 3500 after the phase change, one drone spawns every 480 until the count runs out.
        // Each appears at a random DroneSpawn point with a random facing, parented to the room's
        // character container.
        if (dronesToSpawn > 0 && PriteVan.ScaledTimerFrameReached(frame_LastStateChange, 3500) && PriteVan.ScaledTimerFrameReached(frame_LastDrone, 480))
        {
            dronesToSpawn--;
            frame_LastDrone = Game_Manager.timeInSceneScaled;
            Instantiate(DroneRef, PriteVan.RandomElement(DroneSpawn).position, Quaternion.LookRotation(PriteVan.randFacingVect()), myRoom.allCharacters.transform);
        }
    }



    private IEnumerator ResetTiles(List<Toggleable_Progressive_TrickyFloors> inTiles, float startDelay, float betweenDelay)
    {
        // yield return does not end the coroutine; with an empty list the loops below simply do
        // nothing.
        if (inTiles.Count == 0)
            yield return true;

        // If ProgressTotal changes mid-run, the waits are skipped so the remaining tiles finish in
        // the same frame.
        int progressFailsafe = ProgressTotal;

        // Stamping tiles with this frame marks which group changed them last, which the reset
        // checks in ActivateTiles compare against.
        float currentFrame = Time.frameCount;
        frame_LastHazard = Game_Manager.timeInSceneScaled;

        for (int i = 0; i < inTiles.Count; i++)
            inTiles[i].frame_LastGroupChange = currentFrame;

        for (int i = 0; i < inTiles.Count; i++)
        {
            inTiles[i].ResetTile();
            if (betweenDelay > 0 && progressFailsafe == ProgressTotal)
                yield return new WaitForSeconds(betweenDelay);
        }

        yield return true;
    }

    private IEnumerator ActivateTiles(List<Toggleable_Progressive_TrickyFloors> inTiles, float hazardValue, Toggleable_Progressive_TrickyFloors.TileState inState, Toggleable_Progressive_TrickyFloors.TileHazard inHazard, float startDelay, float endDelay, float betweenDelay, bool lockTiles)
    {
        if (inTiles.Count == 0)
            yield return true;

        int progressFailsafe = ProgressTotal;

        float currentFrame = Time.frameCount;
        frame_LastHazard = Game_Manager.timeInSceneScaled;

        // Weight and count are raised before the start delay and stay raised until the tiles are
        // handled, which holds back new hazards meanwhile.
        totalHazardWeight += hazardValue;
        HazardCount[inHazard]++;

        if (startDelay > 0)
            yield return new WaitForSeconds(startDelay);


        for (int i = 0; i < inTiles.Count; i++)
            inTiles[i].frame_LastGroupChange = currentFrame;

        for (int i = 0; i < inTiles.Count; i++)
        {
            inTiles[i].TileAction(inState, inHazard);
            if (lockTiles)
                inTiles[i].amLocked = true;

            if (betweenDelay > 0 && progressFailsafe == ProgressTotal)
                yield return new WaitForSeconds(betweenDelay);
        }
        // Safe tiles are not reset, and an endDelay of zero or less leaves the tiles in their new
        // state.
        if (inState != Toggleable_Progressive_TrickyFloors.TileState.Safe && endDelay > 0)
        {
            if (progressFailsafe == ProgressTotal)
                yield return new WaitForSeconds(endDelay);

            for (int i = 0; i < inTiles.Count; i++)
            {
                // Only tiles still stamped by this activation, with the same state and hazard, are
                // reset. A tile that a later group has taken over keeps its newer state.
                if (inTiles[i].frame_LastGroupChange == currentFrame && inTiles[i].currentHazard == inHazard && inTiles[i].currentState == inState)
                    inTiles[i].ResetTile();

                if (betweenDelay > 0 && progressFailsafe == ProgressTotal)
                    yield return new WaitForSeconds(betweenDelay);
            }
        }

        // Releasing weight and count here lets Update_Toggle choose this hazard type again.
        totalHazardWeight -= hazardValue;
        HazardCount[inHazard]--;

        yield return true;
    }
    private IEnumerator ActivateTile(Toggleable_Progressive_TrickyFloors inTile, float hazardValue, Toggleable_Progressive_TrickyFloors.TileState inState, Toggleable_Progressive_TrickyFloors.TileHazard inHazard, float startDelay, float endDelay, bool lockTile)
    {
        // With no tile, for example when no safe starter exists, the coroutine ends before
        // touching weight or counts.
        if (!inTile)
            yield break;
        
        int progressFailsafe = ProgressTotal;

        float currentFrame = Time.frameCount;
        frame_LastHazard = Game_Manager.timeInSceneScaled;

        totalHazardWeight += hazardValue;
        HazardCount[inHazard]++;

        if (startDelay > 0 && progressFailsafe == ProgressTotal)
            yield return new WaitForSeconds(startDelay);

        inTile.frame_LastGroupChange = currentFrame;

        inTile.TileAction(inState, inHazard);
        if (lockTile)
            inTile.amLocked = true;

        if (endDelay > 0)
        {
            if (progressFailsafe == ProgressTotal)
                yield return new WaitForSeconds(endDelay);

            // The same ownership check as in ActivateTiles keeps this reset from undoing a newer
            // change to the tile.
            if (inTile.frame_LastGroupChange == currentFrame && inTile.currentHazard == inHazard && inTile.currentState == inState)
                inTile.ResetTile();
        }

        
        totalHazardWeight -= hazardValue;
        HazardCount[inHazard]--;

        yield return true;
    }

    /// <summary>
    /// Only the starter must be a safe tile from pickFrom. The returned row or column spans the
    /// whole grid, whatever the tiles' states, and each row needs at least the starter's column
    /// count.
    /// </summary>
    public List<Toggleable_Progressive_TrickyFloors> ReturnTiles_RowOrColumn(List<Toggleable_Progressive_TrickyFloors> pickFrom)
    {
        List<Toggleable_Progressive_TrickyFloors> returnMe = new List<Toggleable_Progressive_TrickyFloors>();

        Toggleable_Progressive_TrickyFloors starter = ReturnTile_SafeStarter(pickFrom);
        if (!starter)
            return returnMe;

        if (PriteVan.RandomFiftyFifty())
            returnMe.AddRange(AllTiles_RowAndColumn[starter.RowAndColumn.row-1]);
        else
            for (int i = 0; i < AllTiles_RowAndColumn.Count; i++)
                returnMe.Add(AllTiles_RowAndColumn[i][starter.RowAndColumn.column-1]);

        return returnMe;
    }
    public List<Toggleable_Progressive_TrickyFloors> ReturnTiles_Square(List<Toggleable_Progressive_TrickyFloors> pickFrom, int rowWidth, int colHeight)
    {
        List<Toggleable_Progressive_TrickyFloors> returnMe = new List<Toggleable_Progressive_TrickyFloors>();

        Toggleable_Progressive_TrickyFloors starter = ReturnTile_SafeStarter(pickFrom);
        if (!starter)
            return returnMe;

        // The square grows away from the nearer edge, and width steps through rows while height
        // steps through columns. In an 8×8 grid, a starter at row 2, column 6 gives rows 2–3 and
        // columns 6–5.
        int colModifier = starter.RowAndColumn.column > AllTiles_RowAndColumn[0].Count / 2 ? -1 : 1;
        int rowModifier = starter.RowAndColumn.row > AllTiles_RowAndColumn.Count / 2 ? -1 : 1;

        for (int height = 0; height < colHeight; height++)
            for (int width = 0; width < rowWidth; width++)
            {
                returnMe.Add(AllTiles_RowAndColumn[starter.RowAndColumn.row-1 + (width * rowModifier)][starter.RowAndColumn.column-1 + (height * colModifier)]);
            }

        return returnMe;
    }
    public List<Toggleable_Progressive_TrickyFloors> ReturnTiles_Random(List<Toggleable_Progressive_TrickyFloors> pickFrom, int total)
    {
        // Takes every safe tile, then removes random ones until total remain. If fewer are safe,
        // it returns all of them.
        List<Toggleable_Progressive_TrickyFloors> returnMe = pickFrom.FindAll(o => o.currentState == Toggleable_Progressive_TrickyFloors.TileState.Safe);
        while (returnMe.Count > total)
            returnMe.RemoveAt(PriteVan.randNum(returnMe.Count - 1));

        return returnMe;
    }
    private Toggleable_Progressive_TrickyFloors ReturnTile_SafeStarter(List<Toggleable_Progressive_TrickyFloors> pickFrom)
    {
        List<Toggleable_Progressive_TrickyFloors> safeOptions = pickFrom.FindAll(o => o.currentState == Toggleable_Progressive_TrickyFloors.TileState.Safe);
        if (safeOptions.Count == 0)
            return null;

        Toggleable_Progressive_TrickyFloors returnMe = PriteVan.RandomElement(safeOptions);
        // Clearing the temporary list does not affect the tile already picked.
        safeOptions.Clear();
        return returnMe;
    }

    private void CallHazard_FireColumn()
    {
        // Fire arms a row or column through a random safe island tile, 0.05 s apart, and resets it
        // after 14 s with weight 1.
        StartCoroutine(ActivateTiles(ReturnTiles_RowOrColumn(TrickyFloors_Island), 1, Toggleable_Progressive_TrickyFloors.TileState.Armed, Toggleable_Progressive_TrickyFloors.TileHazard.Fire, 0, 14, 0.05f, false));
    }
    private void CallHazard_PitSquare()
    {
        // 75% of the time a 2×2 block from an inner-ring starter becomes pits at once. Otherwise 4
        // random safe tiles anywhere drop 0.5 s apart. Either way they reset after 8 s.
        if (PriteVan.RandomChance(0.75f))
            StartCoroutine(ActivateTiles(ReturnTiles_Square(TrickyFloors_InnerRing, 2, 2), 1, Toggleable_Progressive_TrickyFloors.TileState.Pit, Toggleable_Progressive_TrickyFloors.TileHazard.NONE, 0, 8, 0f, false));
        else
            StartCoroutine(ActivateTiles(ReturnTiles_Random(AllTiles, 4), 1, Toggleable_Progressive_TrickyFloors.TileState.Pit, Toggleable_Progressive_TrickyFloors.TileHazard.NONE, 0, 8, 0.5f, false));
    }
    private void CallHazard_Cover()
    {
        // The cover count is min(4, 10 − 2 × difficulty − active covers); at difficulty 2 with 2
        // active that is min(4, 4) = 4. Its weight of 0 leaves the hazard cap unaffected.
        int total = Mathf.Min(4 , 10 - (hazardDifficulty * 2) - HazardCount[Toggleable_Progressive_TrickyFloors.TileHazard.Cover]);
        StartCoroutine(ActivateTiles(ReturnTiles_Random(AllTiles, total),
                                0,
                                Toggleable_Progressive_TrickyFloors.TileState.Armed,
                                Toggleable_Progressive_TrickyFloors.TileHazard.Cover,
                                0,
                                8,
                                0.5f,
                                false));
    }
    private void CallHazard_Electric()
    {
        // Electric arms one safe island tile for 16 s, and Turret below arms one safe inner-ring
        // tile for 12 s.
        StartCoroutine(ActivateTile(ReturnTile_SafeStarter(TrickyFloors_Island),
                                    1f,
                                    Toggleable_Progressive_TrickyFloors.TileState.Armed,
                                    Toggleable_Progressive_TrickyFloors.TileHazard.Electric,
                                    0,
                                    16,
                                    false));
    }
    private void CallHazard_Turret()
    {
        StartCoroutine(ActivateTile(ReturnTile_SafeStarter(TrickyFloors_InnerRing),
                                    1f,
                                    Toggleable_Progressive_TrickyFloors.TileState.Armed,
                                    Toggleable_Progressive_TrickyFloors.TileHazard.Turret,
                                    0,
                                    12,
                                    false));
    }
}
