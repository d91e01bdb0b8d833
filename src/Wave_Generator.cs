/*
 * Builds an enemy wave from serialized wave settings. It expands each unit type's count into one
 * ordered character list, cuts that list into squads, creates the squad and character objects, and
 * hands out a shared weapon stock according to each squad's draft rule. It then inserts preset
 * squads and places bosses. Stock-armed and preset characters alike end in
 * AssignAllDefaultWeapons, which fills the primary and sidearm from the character's card and
 * switches slot once a primary is held. The serializable classes after the generator hold the
 * settings it reads.
 */
using System.Collections.Generic;
using UnityEngine;

public class Wave_Generator
{
    /// <summary>
    /// Returns squads in spawn order, or null when inWaveData is null.
    /// </summary>
    public static List<Squad_Main> GenerateWave(WaveSpawn inWaveData, Factions inFaction, AI_Wakeup.AlertStatus inAlert)
    {
        if (inWaveData == null)
        {
            return null;
        }

        //Create the unit generation values, and render down to a single list.
        List<StatCard_Character> _generatedWave = new List<StatCard_Character>();

        // The copy lets empty entries be dropped without touching inWaveData.UnitTypes. The colour
        // lookup uses this filtered list, while the squad cap reads the unfiltered UnitTypes[0].
        List<WaveCharacter> tempWaveData = new List<WaveCharacter>(inWaveData.UnitTypes);
        tempWaveData.RemoveAll(o => o == null || o.Type == null);

        float tempFloat = 0;
        int alreadyFilledSpots = 0;

        foreach (WaveCharacter tempGenerate in tempWaveData)
        {
            // After this type is placed the list holds alreadyFilledSpots entries, so after the
            // last type this is the total character count that ReturnSquadCap divides by.
            alreadyFilledSpots = _generatedWave.Count + tempGenerate.Total;
            for (float i = 0; i < tempGenerate.Total; i++)
            {
                // The position blends appending (weight GenerationScale) with spreading this type
                // evenly over the whole list (weight 1 - GenerationScale). The middle term divides
                // ints. Example at scale 0 with two types of 2 units: A lands at 0 then 1; B lands
                // at 2/2 = 1, then at 1 + 0.5 * 4 = 3, giving A B A B. At scale 1 each index
                // equals the current count, so types follow in list order.
                tempFloat = (_generatedWave.Count) * tempGenerate.GenerationScale;
                tempFloat = tempFloat + (((alreadyFilledSpots - tempGenerate.Total) / tempGenerate.Total) * (1 - tempGenerate.GenerationScale));
                tempFloat = tempFloat + ((i / tempGenerate.Total) * (1 - tempGenerate.GenerationScale) * (alreadyFilledSpots));

                if (tempGenerate.Type)
                {
                    _generatedWave.Insert(Mathf.RoundToInt(tempFloat), tempGenerate.Type);
                }
            }
        }

        //Process this character list into squads.
        List<List<StatCard_Character>> _wavesSquads = new List<List<StatCard_Character>>();
        List<StatCard_Character> _tempSquad = new List<StatCard_Character>();

        // Units are popped from the end and prepended to both the squad and the squad list, so
        // member and squad order match the generated order while squads are cut from the back.
        // Remaining plus current-squad units stays fixed while one squad fills, so the cap changes
        // only between squads.
        while (_generatedWave.Count > 0)
        {
            _tempSquad.Insert(0, _generatedWave[_generatedWave.Count - 1]);
            _generatedWave.RemoveAt(_generatedWave.Count - 1);

            // Example: max 4, scale 0.5, 8 units. The back squad closes at 4 (2 + 2 * 8/8), the
            // next at 3 (2 + 2 * 4/8), and reaching the list's start closes a front squad of 1.
            if (_generatedWave.Count == 0 || _tempSquad.Count >= ReturnSquadCap(inWaveData.MaxSquadSize, alreadyFilledSpots, _generatedWave.Count + _tempSquad.Count, inWaveData.UnitTypes[0].GenerationScale))
            {
                _wavesSquads.Insert(0, _tempSquad);
                _tempSquad = new List<StatCard_Character>();
            }
        }

        //Check for potentially unnecessary short squads, and apply some refinement.
        for (int i = 0; i < _wavesSquads.Count - 1; i++)
        {
            // A squad below half size that fits into the next one is merged into it. Continuing
            // the example, [1, 3, 4]: 1 is under round(4/2) = 2 and 1 + 3 fits 4, so the result is
            // [0, 4, 4], then [4, 4] after removal. Otherwise units shift from squad i to squad i
            // + 1 until i is no larger, e.g. 4 and 2 become 3 and 3.
            if ((_wavesSquads[i].Count < Mathf.RoundToInt(inWaveData.MaxSquadSize / 2.0f)) && _wavesSquads[i].Count + _wavesSquads[i + 1].Count <= inWaveData.MaxSquadSize)
            {
                _wavesSquads[i + 1].InsertRange(0, _wavesSquads[i]);
                _wavesSquads[i].Clear();
            }
            else
            {
                while (_wavesSquads[i].Count > _wavesSquads[i + 1].Count)
                {
                    int rZ = _wavesSquads[i].Count - 1;
                    _wavesSquads[i + 1].Insert(0, _wavesSquads[i][rZ]);
                    _wavesSquads[i].RemoveAt(rZ);
                }
            }
        }

        //Remove any Empty Squads from the List.
        _wavesSquads.RemoveAll(o => o.Count == 0);

        //Create our actual Squads and Members from the List.
        List<Squad_Main> _generatedSquads = new List<Squad_Main>();
        string tempString = "";
        string listString = "";
        string[] compColors = new string[] { "white", "orange", "red", "green", "cyan", "purple", "black" };

        foreach (List<StatCard_Character> squadder in _wavesSquads)
        {
            // The squad name joins the squad index, "_WaveSquad_", the faction and the value of
            // PriteVan.randNum(9999).
            Squad_Main tempSquad = Squad_Main.CreateSquad(inFaction, _generatedSquads.Count + "_WaveSquad_" + inFaction + "_" + PriteVan.randNum(9999));
            _generatedSquads.Add(tempSquad);

            tempString = "";

            foreach (StatCard_Character dude in squadder)
            {
                tempSquad.AddMember(Char_Data.CreateCharacter(dude));

                // The index of the unit type picks a colour. Only seven colours exist, so an
                // eighth unit type wraps back to the first. A card with no short name shows no
                // letter.
                int tempInt = tempWaveData.IndexOf(tempWaveData.Find(o => o.Type == dude));
                tempString = tempString + "<color=" + compColors[tempInt % compColors.Length] + ">" + dude.ShortName.Substring(0, Mathf.Min(1, dude.ShortName.Length)) + "</color>";
            }

            // Each squad adds a brace-wrapped run of coloured initials.
            listString = listString + "{" + tempString + "}";
        }

        //Create a list of all weapons available to hand out.
        List<StatCard_Weapon> _weaponList = new List<StatCard_Weapon>();

        // The seed carries across stock entries and rises by one per loadout draw. A negative seed
        // is passed unchanged on every draw.
        int seedValue = inWaveData.WeaponStock_RandomSeed;
        //Fill the weapon stock from each loadout.
        for (int i = 0; i < inWaveData.WeaponStock.Count; i++)
        {
            if (inWaveData.WeaponStock[i].Loadout != null)
            {
                int tempInt = inWaveData.WeaponStock[i].Count;
                int loadCount = inWaveData.WeaponStock[i].Loadout.ReturnFinalWeaponCount();

                // Draws whole loadouts, and only the remainder from the last, until Count is
                // covered. A zero-weapon loadout adds nothing.
                while (tempInt > 0 && loadCount > 0)
                {
                    // Example: Count 5 with a 2-weapon loadout draws with 5, 3 and 1, using seeds
                    // 10, 11 and 12 when the seed starts at 10.
                    _weaponList.AddRange(inWaveData.WeaponStock[i].Loadout.ReturnAllWeaponsByRandomSeed(tempInt, seedValue));
                    tempInt = tempInt - loadCount;

                    if (seedValue >= 0)
                    {
                        seedValue = seedValue + 1;
                    }
                }
            }
            else
            {
                // A stock entry with no loadout adds Count null entries. AssignWeaponToCharacter
                // consumes one as it would a weapon but gives nothing, so that character keeps
                // only its card defaults.
                _weaponList.AddRange(new StatCard_Weapon[inWaveData.WeaponStock[i].Count]);
            }
        }

        List<WeaponDraft> _wepDrafts = new List<WeaponDraft>(inWaveData.WeaponDrafts);
        // With SquadNumber sorted from high to low, the loop below can walk squads from last to
        // first and pop drafts off the front.
        _wepDrafts.Sort((WeaponDraft a, WeaponDraft b) => b.SquadNumber.CompareTo(a.SquadNumber));

        //Determine each squad's draft method, if any.
        for (int i = _generatedSquads.Count - 1; i >= 0; i--)
        {
            // Drafts numbered above the current squad are discarded, and a draft applies only to
            // the squad whose index equals its SquadNumber. Example: drafts {0, 2} over squads 0
            // to 2 apply to squads 2 and 0, and squad 1 gets None. When two drafts share a number,
            // only the one sorted first applies.
            while (_wepDrafts.Count > 0 && _wepDrafts[0].SquadNumber > i)
            {
                _wepDrafts.RemoveAt(0);
            }

            WeaponDraft.DraftTypes tempDraft = (_wepDrafts.Count > 0 && _wepDrafts[0].SquadNumber == i) ? _wepDrafts[0].Type : WeaponDraft.DraftTypes.None;
            List<Char_Data> tempmemList = new List<Char_Data>(_generatedSquads[i].myRoster);

            for (int ii = tempmemList.Count - 1; ii >= 0; ii--)
            {
                // Members are visited last to first and take weapons from the stock's end with
                // removal. A weapon goes to slot 0 when inAlert differs from the enum's default
                // value, else to slot 1.
                AssignWeaponToCharacter(tempmemList[ii], _weaponList, tempDraft, (inAlert != default(AI_Wakeup.AlertStatus) ? 0 : 1), true);
            }
        }

        //Create any pre-set squads
        for (int i = 0; i < inWaveData.CustomSquads.Count; i++)
        {
            if (inWaveData.CustomSquads[i].UnitSpawn.Count == 0)
            {
                continue;
            }

            // Preset squads are made after drafting, so their members get only their listed items
            // plus card defaults.
            Squad_Main tempSquad = Squad_Main.CreateSquad(inFaction, _generatedSquads.Count + "_CustomSquad_" + inFaction);

            for (int ii = 0; ii < inWaveData.CustomSquads[i].UnitSpawn.Count; ii++)
            {
                CreateSingleCharacter(inWaveData.CustomSquads[i].UnitSpawn[ii], tempSquad);
            }

            // A SpawnOrder at or past the end appends the squad.
            _generatedSquads.Insert((inWaveData.CustomSquads[i].SpawnOrder < _generatedSquads.Count ? inWaveData.CustomSquads[i].SpawnOrder : _generatedSquads.Count), tempSquad);
        }

        //Create any pre-set Bosses.
        for (int i = 0; i < inWaveData.Bosses.Count; i++)
        {
            // Bosses are spread across squads by ratio, and the last boss always joins the last
            // squad. Example: with 4 squads and 2 bosses, the indices are ceil(3 * 0.5) = 2 and
            // ceil(3 * 1) = 3.
            float bossRatio = (i + 1) * 1.0f / inWaveData.Bosses.Count;
            // With no squads, a boss squad is created and added to the returned list.
            if (_generatedSquads.Count == 0) { _generatedSquads.Add(Squad_Main.CreateSquad(inFaction, _generatedSquads.Count + "_BossSquad_" + inFaction)); }
            Squad_Main tempSquad = _generatedSquads[Mathf.CeilToInt((_generatedSquads.Count - 1) * bossRatio)];

            // Each boss is created in the chosen squad and has a Boss controller reserved.
            CreateSingleCharacter(inWaveData.Bosses[i], tempSquad).ReserveController(Controller_Base.NewController(Controller_Base.ControllerType.Boss));
        }

        return _generatedSquads;
    }

    /// <summary>
    /// The cap equals inMaxSquadSize while every unit is still unspawned and falls toward
    /// inMaxSquadSize * (1 - ratio) as the unspawned share drops. At ratio 0 it is always the max.
    /// A cap of 0 or less makes the caller close a squad after each unit.
    /// </summary>
    public static int ReturnSquadCap(int inMaxSquadSize, int totalCharacters, float unspawnedCharacters, float inSquadSizeRatio)
    {
        return Mathf.RoundToInt(inMaxSquadSize * (1 - inSquadSizeRatio) + (inMaxSquadSize * inSquadSizeRatio * (unspawnedCharacters / totalCharacters)));
    }

    public static Char_Data CreateSingleCharacter(SingleCharacter inCharInfo, Squad_Main inSquad)
    {
        // Missing info or a missing card creates nothing and returns null.
        if (inCharInfo == null || inCharInfo.Type == null) { return null; }

        Char_Data tempDude = Char_Data.CreateCharacter(inCharInfo.Type, inSquad);

        inSquad.AddMember(tempDude);

        // Card defaults go in first at slot 0. An explicit Weapon then goes into slot 0 and a
        // Sidearm into slot 1, each with a second copy in hand 1 when the dual-wield check passes.
        AssignAllDefaultWeapons(tempDude, 0);

        if (inCharInfo.Weapon)
        {
            tempDude.HoldItem(0, 0, inCharInfo.Weapon.GenerateMe() as Item_Data_Held);
            if (CanSpawnSecondDualWieldWeapon(tempDude, inCharInfo.Weapon))
            {
                tempDude.HoldItem(0, 1, inCharInfo.Weapon.GenerateMe() as Item_Data_Held);
            }
        }

        if (inCharInfo.Sidearm)
        {
            tempDude.HoldItem(1, 0, inCharInfo.Sidearm.GenerateMe() as Item_Data_Held);
            if (CanSpawnSecondDualWieldWeapon(tempDude, inCharInfo.Sidearm))
            {
                tempDude.HoldItem(1, 1, inCharInfo.Sidearm.GenerateMe() as Item_Data_Held);
            }
        }

        if (inCharInfo.Throwable)
        {
            tempDude.HoldThrowable(inCharInfo.Throwable.GenerateMe() as Item_Data_RangedWeapon);
        }

        if (inCharInfo.Key)
        {
            tempDude.HoldCollectible(Item_Collectible.GenerateCollectible_Data(inCharInfo.Key));
        }

        for (int i = 0; i < inCharInfo.Gear.Count; i++)
        {
            if (inCharInfo.Gear[i])
            {
                tempDude.EquipArmor(inCharInfo.Gear[i].GenerateMe() as Item_Data_Armor);
            }
        }

        // The serial number is reserved last, after all items are held.
        tempDude.ReserveSerialNumber(inCharInfo.SerialNumber);

        return tempDude;
    }

    public static bool CanSpawnSecondDualWieldWeapon(Char_Data inUser, StatCard_Weapon inWeapon)
    {
        // Spawning a second copy needs the SpawnDual trait, and for a TwoHands weapon
        // HeftyOverride as well.
        return Stats_Manager.HaveTrait(inUser, TraitList.SpawnDual) && (!inWeapon.Traits.Contains(WeaponTraits.TwoHands) || Stats_Manager.HaveTrait(inUser, TraitList.HeftyOverride));
    }

    public static void AssignWeaponToCharacter(Char_Data inDude, List<StatCard_Weapon> inWeapons, WeaponDraft.DraftTypes inDraft, int inSlot = 0, bool removeSelectedWeapon = false)
    {
        //If there are no more weapons to distribute, skip.
        if (inWeapons.Count > 0)
        {
            // The default pick is the last entry. IgnorePref has no case in the switch, so it
            // keeps this pick whatever the card prefers.
            int weaponChosen = inWeapons.Count - 1;

            if (inDraft == WeaponDraft.DraftTypes.InvertedPick)
            {
                weaponChosen = 0;
                // InvertedPick takes index 0 and then follows the None rules. Only a character
                // with no preference keeps the first entry; a category preference searches from
                // the end again.
                inDraft = WeaponDraft.DraftTypes.None;
            }

            switch (inDraft)
            {
                case WeaponDraft.DraftTypes.None:
                    if (inDude.myCard.WeaponPreference != WeaponCategories.None)
                    {
                        if (inDude.myCard.WeaponPreference == WeaponCategories.Unarmed)
                        {
                            // An Unarmed preference takes nothing, so nothing is removed from the
                            // list.
                            weaponChosen = -1;
                        }
                        else
                        {
                            // The index of the last weapon in the preferred category; with no
                            // match it falls back to the last entry.
                            weaponChosen = inWeapons.LastIndexOf(inWeapons.FindLast(o => o && o.Category == inDude.myCard.WeaponPreference));
                            if (weaponChosen == -1)
                            {
                                weaponChosen = inWeapons.Count - 1;
                            }
                        }
                    }

                    break;
                case WeaponDraft.DraftTypes.Melee:
                    // Any card that is not a StatCard_Ranged counts as melee.
                    weaponChosen = inWeapons.LastIndexOf(inWeapons.FindLast(o => o && !o.ReturnIsType(typeof(StatCard_Ranged))));
                    if (weaponChosen == -1)
                    {
                        weaponChosen = inWeapons.Count - 1;
                    }

                    break;
                case WeaponDraft.DraftTypes.Ranged:
                    weaponChosen = inWeapons.LastIndexOf(inWeapons.FindLast(o => o && o.ReturnIsType(typeof(StatCard_Ranged))));
                    if (weaponChosen == -1)
                    {
                        weaponChosen = inWeapons.Count - 1;
                    }

                    break;
                case WeaponDraft.DraftTypes.ForceUnarmed:
                    weaponChosen = -1;

                    break;
            }

            // A pick of -1 leaves the list unchanged. A null entry is removed without giving
            // anything.
            if (weaponChosen >= 0)
            {
                if (inWeapons[weaponChosen])
                {
                    // A NoStow weapon or a NeverStow character always uses slot 0.
                    GiveItem(inDude, (inWeapons[weaponChosen].Traits.Contains(WeaponTraits.NoStow) || Stats_Manager.HaveBehavior(inDude, BehaviorList.NeverStow)) ? 0 : inSlot, inWeapons[weaponChosen]);
                }

                if (removeSelectedWeapon)
                {
                    inWeapons.RemoveAt(weaponChosen);
                }
            }
        }

        // Card defaults are applied in every case, even with an empty list, using the caller's
        // inSlot rather than a forced slot 0.
        AssignAllDefaultWeapons(inDude, inSlot);
    }

    public static void GiveItem(Char_Data inDude, int inSlot, StatCard_Weapon inCard)
    {
        GiveItem(inDude, inSlot, 0, inCard);
    }

    public static void GiveItem(Char_Data inDude, int inSlot, int inHand, StatCard_Weapon inCard)
    {
        // A card in the grenade slot becomes the throwable, ignoring slot and hand.
        if (inCard.AmGrenadeSlot())
        {
            inDude.HoldThrowable(inCard.GenerateMe() as Item_Data_RangedWeapon);
        }
        else
        {
            inDude.HoldItem(inSlot, inHand, inCard.GenerateMe() as Item_Data_Held);

            // Only hand-0 calls can add the second copy, so hand-1 calls never duplicate.
            if (inHand == 0 && CanSpawnSecondDualWieldWeapon(inDude, inCard))
            {
                inDude.HoldItem(inSlot, 1, inCard.GenerateMe() as Item_Data_Held);
            }
        }
    }

    public static void AssignAllDefaultWeapons(Char_Data inDude, int inSlot = 0)
    {
        // The primary step can switch inSlot through ref, so the sidearm lands in the other slot
        // once a primary is held. Example: inSlot 1 with a primary held puts the sidearm in slot
        // 0.
        AssignPrimaryToCharacter(inDude, ref inSlot);
        AssignSidearmToCharacter(inDude, inSlot);
    }

    private static void AssignPrimaryToCharacter(Char_Data inDude, ref int inSlot)
    {
        // Only one source fills the primary: DefaultPrimary; else UnarmedReplacement when the main
        // hand is empty; else a one-weapon draw from DefaultLoadout with seed -1.
        if (inDude.myCard.DefaultPrimary)
        {
            inSlot = CheckForceSlot(inDude, inSlot, inDude.myCard.DefaultPrimary);
            ApplyItem(inDude, inSlot, 0, inDude.myCard.DefaultPrimary);
        }
        else if (inDude.myCard.UnarmedReplacement && !inDude.ReturnHoldingAnyItem_MainHand())
        {
            inSlot = CheckForceSlot(inDude, inSlot, inDude.myCard.UnarmedReplacement);
            ApplyItem(inDude, inSlot, 0, inDude.myCard.UnarmedReplacement);
        }
        else if (inDude.myCard.DefaultLoadout && inDude.myCard.WeaponPreference != WeaponCategories.Unarmed && inDude.myCard.DefaultLoadout.ReturnFinalWeaponCount() > 0)
        {
            List<StatCard_Weapon> tempList = inDude.myCard.DefaultLoadout.ReturnAllWeaponsByRandomSeed(1, -1);

            if (tempList.Count > 0)
            {
                // With no preference the first drawn weapon is used. Otherwise the first entry
                // that is null or in the preferred category is used, and a null result gives
                // nothing.
                StatCard_Weapon tempPeg = (inDude.myCard.WeaponPreference == WeaponCategories.None) ? tempList[0] : tempList.Find(o => o == null || o.Category == inDude.myCard.WeaponPreference);

                if (tempPeg)
                {
                    ApplyItem(inDude, inSlot, 0, tempPeg);
                }
            }
        }

        // DefaultSecondary goes to hand 1 of the same slot only when that slot's main hand holds
        // something or the card has HoldInOffHand.
        if (inDude.myCard.DefaultSecondary && (inDude.ReturnHoldingAnyItem_MainHand(inSlot) || inDude.myCard.DefaultSecondary.Traits.Contains(WeaponTraits.HoldInOffHand)))
        {
            ApplyItem(inDude, inSlot, 1, inDude.myCard.DefaultSecondary);
        }

        // The switch to the other slot checks what the slot holds now, so an item placed before
        // this call also triggers it.
        if (inDude.ReturnHoldingAnyItem_MainHand(inSlot))
        {
            inSlot = 1 - inSlot;
        }
    }

    private static void AssignSidearmToCharacter(Char_Data inDude, int inSlot)
    {
        if (inDude.myCard.DefaultSidearm)
        {
            ApplyItem(inDude, inSlot, 0, inDude.myCard.DefaultSidearm);
        }

        // A DefaultThrown is used only when it fits the grenade slot, which makes ApplyItem hold
        // it as the throwable.
        if (inDude.myCard.DefaultThrown && inDude.myCard.DefaultThrown.AmGrenadeSlot())
        {
            ApplyItem(inDude, inSlot, 0, inDude.myCard.DefaultThrown);
        }
    }

    private static int CheckForceSlot(Char_Data inDude, int inSlot, StatCard_Weapon inWeapon)
    {
        // Either flag forces slot 0, the same rule AssignWeaponToCharacter applies to stock
        // weapons.
        if (Stats_Manager.HaveBehavior(inDude, BehaviorList.NeverStow) || inWeapon.Traits.Contains(WeaponTraits.NoStow))
        {
            return 0;
        }

        return inSlot;
    }

    private static void ApplyItem(Char_Data inDude, int inSlot, int inHand, StatCard_Weapon inCard)
    {
        // Cards in the Unarmed category never create an item.
        if (inCard.Category == WeaponCategories.Unarmed) { return; }

        if (inCard.Category == WeaponCategories.Thrown && inCard.AmGrenadeSlot())
        {
            inDude.HoldThrowable(inCard.GenerateMe() as Item_Data_RangedWeapon);
        }
        else
        {
            // A HoldInOffHand card always goes to hand 1 of the slot as a single copy, whatever
            // inHand says.
            if (Catalog_Weapons.HasTrait(inCard, WeaponTraits.HoldInOffHand))
            {
                inDude.HoldItem(inSlot, 1, inCard.GenerateMe() as Item_Data_Held);
                return;
            }

            GiveItem(inDude, inSlot, inHand, inCard);
        }
    }
}

[System.Serializable]
public class WaveSpawn
{
    /// <summary>
    /// This is the starting seed for stock draws. It advances per draw unless it is negative.
    /// </summary>
    public int WeaponStock_RandomSeed;
    /// <summary>
    /// Sets the squad cap and the half-size threshold below which a squad may merge into the next
    /// one.
    /// </summary>
    public int MaxSquadSize = 4;
    public int MaxUnitCount = 8;
    
    [SerializeField] public List<WaveCharacter> UnitTypes = new List<WaveCharacter>();
    [SerializeField] public List<WeaponLoadout> WeaponStock = new List<WeaponLoadout>();
    [SerializeField] public List<WeaponDraft> WeaponDrafts = new List<WeaponDraft>();
    [SerializeField] public List<SingleCharacter> Bosses = new List<SingleCharacter>();
    [SerializeField] public List<WaveSquad> CustomSquads = new List<WaveSquad>();
}

[System.Serializable]
public class WaveCharacter
{
    public StatCard_Character Type;
    public int Total;
    /// <summary>
    /// The first UnitTypes entry's value also serves as the size ratio for every squad cap.
    /// </summary>
    [Tooltip("The even-ness of squads having some of every Unit Type in it. At 0, all types will be spread evenly throughout. At 1, the higher levels won't generate until the ones below them are spent. At 0.5, squads will gradually decrease in lower level guys and increase in higher level ones as squads are formed."), Range(0, 1)] public float GenerationScale = 0.5f;
}

[System.Serializable]
public class WeaponLoadout
{
    public StatCard_Loadout Loadout;
    /// <summary>
    /// The number of weapons to draw from Loadout, or the number of empty entries to add when
    /// Loadout is null.
    /// </summary>
    public int Count;
}

[System.Serializable]
public class WeaponDraft
{
    /// <summary>
    /// IgnorePref has value 0, so a new draft defaults to it; it takes the last stock weapon
    /// regardless of preference. None is what squads without a matching draft receive.
    /// </summary>
    public enum DraftTypes
    {
        IgnorePref,
        Melee,
        Ranged,
        ForceUnarmed,
        InvertedPick,
        None = 50
    }

    public DraftTypes Type;
    /// <summary>
    /// A zero-based index among the generated squads only, counted before preset and boss squads
    /// are added.
    /// </summary>
    public int SquadNumber;
}

[System.Serializable]
public class SingleCharacter
{
    public StatCard_Character Type;
    public string SerialNumber;
    public StatCard_Weapon Weapon;
    public StatCard_Weapon Sidearm;
    public StatCard_Thrown Throwable;
    public StatCard_Collectible Key;
    public List<StatCard_Armor> Gear = new List<StatCard_Armor>();
}

[System.Serializable]
public class WaveSquad
{
    /// <summary>
    /// The insert position in the squad list; values past the end append.
    /// </summary>
    public int SpawnOrder;
    [SerializeField] public List<SingleCharacter> UnitSpawn = new List<SingleCharacter>();
}

[System.Serializable]
public class WaveCharacter_Arena
{
    [SerializeField] public WaveCharacter UnitType;
    [Tooltip("Flat amount of dudes to add to each wave.")] public float AddUnitsPerWave;
}
