/*
 * Holds the tuning for one arena sequence and turns a wave index into rewards and enemy squads.
 * GenerateWaveInfo derives squad size, unit cap and spawn pacing from difficulty, checkpoint, tier
 * and mode. GenerateWave hands that to ConvertWaveToSquads, which lays every unit type out in one
 * ordered list, cuts it into squads, arms and imprints each character, and adds any boss due this
 * wave to the last squad. The squads then fill a WaveContainer along with the cap and pacing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;


[System.Serializable]
public class Arena_Wave_Sequence
{
    [HideInInspector]
    public string EditorName = "WAVE";

    [Space(10)]
    public int Cash = 100;
    public int XP = 100;
    public float WaveMult_Cash = .25f;
    public float WaveMult_XP = .25f;


    [Space(10)]
    public int TotalWaves = 5;
    public WaveCharacter_Arena[] Units = new WaveCharacter_Arena[0];
    [Space(10)]
    public SingleCharacter[] Bosses = new SingleCharacter[1];

    public int ReturnReward_Cash(int inWave, GameDifficulty inDifficulty) {
        // Example: Cash 100, WaveMult_Cash .25 and wave 4 give 100 + 100 = 200 before the
        // difficulty factor, so 180 at difficulty 0 and 200 at difficulty 1; the XP formula works
        // the same way.
        return Mathf.FloorToInt((Cash + (Cash * WaveMult_Cash * inWave)) * DifficultyMult(inDifficulty));
    }
    public int ReturnReward_XP(int inWave, GameDifficulty inDifficulty) {
        return Mathf.FloorToInt((XP + (XP * WaveMult_XP * inWave)) * DifficultyMult(inDifficulty));
    }
    static float DifficultyMult(GameDifficulty inDifficulty) {
        // Difficulty 0 maps to 0.9 and each further enum step adds 0.1.
        return .9f + (((int)inDifficulty) / 10f);
    }
    public int ReturnEscrowAmount(int inWave, GameDifficulty inDifficulty) {
        // Three quarters of the floored cash reward, floored again: a 200 reward gives 150.
        return Mathf.FloorToInt(ReturnReward_Cash(inWave, inDifficulty) * .75f);
    }

    public struct WaveInfo{
            public int wave;
            public int checkpoint;
            public int tier;
            public int imprints;
            public bool amInfiniteSequence;
            public Arena_Manager.ArenaMode mode;

            public int squadSizeMax;
            public int maxUnits;
            public float spawnFrequencySlowdown;

            /// <summary>
            /// Private, so outside this struct a filled WaveInfo comes from GenerateWaveInfo; the
            /// size fields start neutral for it to overwrite.
            /// </summary>
            WaveInfo(int inWave, int inCheckpoint, int inTier, bool amInfinite, int inImprints, Arena_Manager.ArenaMode inMode){
                wave = inWave;
                checkpoint = inCheckpoint;
                tier = inTier;

                mode = inMode;

                imprints = inImprints;

                squadSizeMax = 0;
                maxUnits = 0;
                spawnFrequencySlowdown = 1f;

                amInfiniteSequence = amInfinite;
            }
            public static WaveInfo GenerateWaveInfo(int inWave, int inCheckpoint, int inTier, bool amInfinite, int inImprints, Arena_Manager.ArenaMode inMode){

                WaveInfo myWave = new WaveInfo(inWave, inCheckpoint, inTier, amInfinite, inImprints, inMode);
                //squad size scales with checkpoint
                myWave.squadSizeMax = (Stage_Manager.CurrentDifficultyInt + 1) + Mathf.RoundToInt(inCheckpoint / 3) + Mathf.RoundToInt(inTier / 4);
                // The sum above uses integer division, so the rounding changes nothing; e.g.
                // difficulty 1, checkpoint 7 and tier 9 give 2 + 2 + 2 = 6, which the clamp keeps
                // within 2..7.
                myWave.squadSizeMax = Mathf.Clamp(myWave.squadSizeMax, 2, 7);

                myWave.spawnFrequencySlowdown = 1f;
                // Base cap of 5 plus one per three waves, never above 10; wave 9 gives 8.
                myWave.maxUnits = Mathf.Min(10, 5 + (inWave / 3)); 

                switch (inMode) {
                    case Arena_Manager.ArenaMode.Decimation:
                        //mod for specifically Decimation mode
                        myWave.spawnFrequencySlowdown = .5f;
                        break;
                    // Siege trades squad size for count: a max squad of 6 becomes ceil(2.4) = 3, a
                    // cap of 8 becomes 12, and spawn pacing is multiplied by 3.
                    case Arena_Manager.ArenaMode.Siege:
                        //mod for specifically Siege mode
                        myWave.squadSizeMax = Mathf.CeilToInt(myWave.squadSizeMax / 2.5f);
                        myWave.maxUnits = Mathf.CeilToInt(myWave.maxUnits * 1.5f);
                        myWave.spawnFrequencySlowdown = 3;
                        break;
                    default:
                        
                        break;
                }

                return myWave;
            }
        }

    public WaveContainer GenerateWave(WaveInfo inWaveInfo) {
        WaveContainer myContainer = new WaveContainer();

        myContainer.remainingSquads.AddRange(ConvertWaveToSquads(inWaveInfo));
        myContainer.RecountTotalUnits();

        myContainer.SetMaxUnits(inWaveInfo.maxUnits);
        myContainer.SpawnFrequencyMult = inWaveInfo.spawnFrequencySlowdown;
        return myContainer;
    }
    List<Squad_Main> ConvertWaveToSquads(WaveInfo inWaveInfo){
        List<int> unitsAdded = new List<int>();

        // First pass: build one ordered list of Units indices, one entry per unit to spawn; each
        // type's count is its Total plus the floored per-wave addition, never below zero.
        for (int j = 0; j < Units.Length; j++) {
            int amToAdd = Units[j].UnitType.Total;
            amToAdd += Mathf.FloorToInt(Units[j].AddUnitsPerWave * inWaveInfo.wave);
            amToAdd = Mathf.Max(0, amToAdd);

            int expectedTotal = unitsAdded.Count + amToAdd;
            for (float i = 0; i < amToAdd; i += 1) {
                float insertPosition = unitsAdded.Count * Units[j].UnitType.GenerationScale;
                // A GenerationScale of 1 appends a type's units after those already placed, while
                // lower values spread them through the list; the first fraction is integer
                // division, and i is a float. Example: three of type 0 at scale 1 give [0,0,0];
                // three of type 1 at scale 0 (expectedTotal 6) insert at 1, 3 and 5, giving
                // [0,1,0,1,0,1].
                insertPosition += (((expectedTotal - amToAdd) / amToAdd) * (1-Units[j].UnitType.GenerationScale));
                insertPosition += (((i / amToAdd) * (1-Units[j].UnitType.GenerationScale)) * expectedTotal);
                unitsAdded.Insert(Mathf.RoundToInt(insertPosition), j);
            }

        }

        int totalUnits = unitsAdded.Count;

        //we've done a first pass to generate a flat list of all units to evenly space their entrance
        //now we need to allot each dude to a squad
        List<List<int>> squadRoster = new List<List<int>>();
        List<int> buildingSquad = new List<int>();
        // Second pass: take units from the end of the list and prepend them to the squad being
        // built. A squad closes when the list runs out or it reaches
        // Wave_Generator.ReturnSquadCap; squads are also prepended, so the roster keeps the list's
        // order.
        while (unitsAdded.Count > 0) {
            buildingSquad.Insert(0, unitsAdded[unitsAdded.Count - 1]);
            unitsAdded.RemoveAt(unitsAdded.Count - 1);

            if (unitsAdded.Count == 0 || 
                buildingSquad.Count >= Wave_Generator.ReturnSquadCap(inWaveInfo.squadSizeMax, totalUnits, (unitsAdded.Count + buildingSquad.Count), Units[0].UnitType.GenerationScale)
                ) {
                squadRoster.Insert(0, buildingSquad);
                buildingSquad = new List<int>();
            }
        }
        squadRoster.RemoveAll(o => o.Count == 0);


        /// WEAPONS SETUP ///
        Dictionary<WaveCharacter_Arena, List<StatCard_Weapon>> WaveUnitWeapons = new Dictionary<WaveCharacter_Arena, List<StatCard_Weapon>>();
        for (int k = 0; k < Units.Length; k++) {
            if(Units[k].UnitType.Type.WeaponPreference != WeaponCategories.Unarmed) {
                // Weapon tier grows with sequence tier, one step per three waves and one per ten
                // levels; Mindless types are halved and the first type loses 2. Example: tier 2,
                // wave 6 and level 15 give 5, then 3 for type 0, so minTier = min(5, -2) = -2; a
                // total of 12 caps minTier at 5.
                int totalTier = inWaveInfo.tier + (inWaveInfo.wave/3) + Mathf.FloorToInt(Units[k].UnitType.Type.Level / 10f);
                if (Stats_Manager.HaveBehavior(Units[k].UnitType.Type, BehaviorList.Mindless)) {
                    totalTier /= 2;
                }
                if(k == 0) {//makes the basic units, who could otherwise clear the arena early, weaker
                    totalTier -= 2;
                }

                int minTier = Mathf.Min(5, totalTier - 5);
                WaveUnitWeapons.Add(Units[k], Catalog_Weapons.ReturnWaveWeapons(Units[k].UnitType.Type.WeaponPreference, minTier, totalTier));
                // Types with no matching weapons are dropped, so every remaining key has at least
                // one weapon.
                if(WaveUnitWeapons[Units[k]].Count == 0) {
                    WaveUnitWeapons.Remove(Units[k]);
                }
            }
        }
        int totalRiflemen = 0;
        int riflemensToCreateAssaultRifles = 3;  //# of riflemen per assault rifle created
        //assemble final squad
        List<Squad_Main> squads = new List<Squad_Main>();
        string squadNote = "";
        string squadText = "";
        for (int i = 0; i < squadRoster.Count; i++) {
            Squad_Main squad = Squad_Main.CreateSquad(Factions.Enemy, squads.Count + "_ARENA_SQUAD_" + PriteVan.randNum(9999));
            squads.Add(squad);

            squadNote = "";
            for (int j = 0;j < squadRoster[i].Count; j++) {
                Char_Data newDude = Char_Data.CreateCharacter(Units[squadRoster[i][j]].UnitType.Type);

                squad.AddMember(newDude);

                bool willHaveWeapon = true;
                // This counter runs across all squads. Of every three basic units, the first gets
                // a wave weapon and the next two do not.
                if(squadRoster[i][j] == 0) {
                    willHaveWeapon = totalRiflemen == 0;
                    totalRiflemen++;
                    if (totalRiflemen >= riflemensToCreateAssaultRifles) {
                        totalRiflemen = 0;
                    }
                }

                if(willHaveWeapon && WaveUnitWeapons.ContainsKey(Units[squadRoster[i][j]]) && WaveUnitWeapons[Units[squadRoster[i][j]]].Count > 0) {
                    // Prefer weapons whose genre the character's card lists; a card with no
                    // genres, or no match, uses the type's whole list.
                    List<StatCard_Weapon> theseWeapons = newDude.myCard.ItemGenres.Count == 0 ? WaveUnitWeapons[Units[squadRoster[i][j]]] : WaveUnitWeapons[Units[squadRoster[i][j]]].FindAll(o => newDude.myCard.ItemGenres.Contains(o.Genre));
                    if (theseWeapons.Count == 0) {
                        theseWeapons = WaveUnitWeapons[Units[squadRoster[i][j]]];
                    }
                    Wave_Generator.GiveItem(newDude, 0, theseWeapons.RandomElement());
                }
                Wave_Generator.AssignAllDefaultWeapons(newDude);

                //imprint me
                newDude.ApplyImprint(inWaveInfo.imprints);

                

                squadNote += "<color=" + ReturnColor(squadRoster[i][j]) + ">" + Units[squadRoster[i][j]].UnitType.Type.ShortName.Substring(0, Mathf.Min(1, Units[squadRoster[i][j]].UnitType.Type.ShortName.Length)) + "</color>";
                }
            squadText += "{" + squadNote + "}";
        }

        //add bosses
        string bossText = "";
        List<SingleCharacter> myBosses = new List<SingleCharacter>();
        for (int i = 0; i < Bosses.Length; i++) {
            float bossPosit = (i + 1f) / Bosses.Length;
            // Boss i lands on wave ceil(TotalWaves * (i + 1) / Bosses.Length) - 1, spreading
            // bosses evenly with the last on wave TotalWaves - 1; 5 waves and 2 bosses give waves
            // 2 and 4.
            if(Mathf.CeilToInt(TotalWaves * bossPosit) - 1 == inWaveInfo.wave) {
                myBosses.Add(Bosses[i]);
            }
        }

        for(int i = 0; i < myBosses.Count; i++){
            if (myBosses[i].Type == null) { continue; }
            // A boss wave with no regular squads still gets one squad; bosses join the last squad
            // and are given a Boss controller.
            if (squads.Count == 0) { squads.Add(Squad_Main.CreateSquad(Factions.Enemy, squads.Count + "_ARENA_SQUAD_" + PriteVan.randNum(9999))); }
            Char_Data spawnedBoss = Wave_Generator.CreateSingleCharacter(myBosses[i], squads[squads.Count - 1]);
            spawnedBoss.ApplyImprint(inWaveInfo.imprints);
            spawnedBoss.ReserveController(Controller_Base.NewController(Controller_Base.ControllerType.Boss));
            bossText += "<color=blue>BOSS: <color=white>" + myBosses[i].Type.ShortName + "</color></color> ";
        }

        return squads;
    }

    static string[] debug_ColorArray = { "white", "orange", "red", "green", "cyan", "purple", "yellow" };
    static string ReturnColor(int i) {
        // Indices beyond the table reuse its last color.
        return debug_ColorArray[Mathf.Min(i, debug_ColorArray.Length-1)];
    }
}
