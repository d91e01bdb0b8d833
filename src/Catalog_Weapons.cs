/*
 * Turns stat cards into runtime item data and files weapon cards by category and tier for wave
 * selection. Most Generate methods create an object through DataObject.NewData and hand it to the
 * matching ApplyStatsToWeapon or ApplyStatsToAmmo overload. That overload copies the card's stat
 * groups in turn, attaches fresh melee stats and, except for addons, recalculates. A new ranged
 * weapon rolls one addon per type from its card's core and default lists, while reapplying to an
 * existing one rebuilds the addons it already carries. CatalogAllWeapons fills the static tables
 * that ReturnWaveWeapons reads, so it has to run before tier queries.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class Catalog_Weapons
{
    /// <summary>
    /// Every catalogued card whose category is known, added before the tier and store filters, so
    /// it also holds out-of-range tiers and cards from any store.
    /// </summary>
    public static List<StatCard_Weapon> allWaveWeapons = new List<StatCard_Weapon>();
	/// <summary>
	/// Category, then tier, to cards; only tiers 0 to 100 from the Blackmarket, NONE and ArenaWave
	/// stores are filled in, and tier keys appear only when a card needs them.
	/// </summary>
	public static Dictionary<WeaponCategories, Dictionary<int, List<StatCard_Weapon>>> allWaveWeapons_TypeAndTier = new Dictionary<WeaponCategories, Dictionary<int, List<StatCard_Weapon>>>();
	/// <summary>
	/// Tier to cards under the same filters; keys 0 to 29 are created up front even if they stay
	/// empty.
	/// </summary>
	public static Dictionary<int, List<StatCard_Weapon>> allWaveWeapons_Tier = new Dictionary<int, List<StatCard_Weapon>>();
	/// <summary>
	/// Tier pool used when no category is asked for; it leaves out grenade-slot and shield cards,
	/// and a melee card outside the grenade slot passes both checks, so it appears twice in its
	/// tier.
	/// </summary>
	public static Dictionary<int, List<StatCard_Weapon>> allWaveWeapons_ArenaWave = new Dictionary<int, List<StatCard_Weapon>>();
	/// <summary>
	/// Highest key in allWaveWeapons_Tier after cataloguing, so at least 29 because of the
	/// pre-created keys.
	/// </summary>
	public static int MaxTiers = 0;

    /// <summary>
    /// Looks in myData.myWeaponTraits, the set ApplyWeaponStats copies from the card, not in the
    /// card itself.
    /// </summary>
    public static bool HasTrait(Item_Held inItem, WeaponTraits inTrait)
    {
        return inItem.myData.myWeaponTraits.Contains(inTrait);
    }

    public static bool HasTrait(Item_Data_Held inItem, WeaponTraits inTrait)
    {
        return inItem.myWeaponTraits.Contains(inTrait);
    }

    public static bool HasTrait(StatCard_Weapon inCard, WeaponTraits inTrait)
    {
        return inCard.Traits.Contains(inTrait);
    }


    /// <summary>
    /// Regenerates the weapon from its card through GenerateHeld and carries over only the price,
    /// so other state held on the original is not copied.
    /// </summary>
    public static Item_Data_Held CloneWeapon(Item_Data_Held inOriginal)
    {
        Item_Data_Held newHeld = GenerateHeld(inOriginal.myCard);
        newHeld.myPrice = inOriginal.myPrice;
        return newHeld;
    }

    //Generate Weapons

    static public Item_Data_Held GenerateHeld(StatCard_Item inCard)
    {
        // Null cards give null; weapon cards go to the card's own generator, and any other card
        // gets only the item stats (size, weight, card name and reference) with no CalculateStats.
        if (inCard == null) { return null; }
        if (inCard.ReturnIsType(typeof(StatCard_Weapon)))
        {
            return GenerateWeapon((StatCard_Weapon)inCard);
        }

        Item_Data_Held newHeld = DataObject.NewData<StatCard_Item, Item_Data_Held>(ref inCard);
        ApplyItemStats(inCard, newHeld);
        return newHeld;
    }

    static public Item_Data_Held GenerateWeapon(StatCard_Weapon inCard)
    {
        if (inCard == null) { return null; }

        // The as cast yields null when GenerateMe returns something that is not an Item_Data_Held.
        return inCard.GenerateMe() as Item_Data_Held;
    }

    static public Item_Data_Held GenerateWeapon_Melee(StatCard_Weapon inCard)
    {
        if (inCard == null) { return null; }
        Item_Data_Held newHeld = DataObject.NewData<StatCard_Weapon, Item_Data_Held>(ref inCard);
        ApplyStatsToWeapon(newHeld, inCard, true);
        return newHeld;
    }

    /// <summary>
    /// Picks the thrown or ranged overload from the card's runtime type, testing thrown first; a
    /// card matching neither check comes back from NewData with no stats applied.
    /// </summary>
    static public Item_Data_RangedWeapon GenerateWeapon_RangedAmbiguous(StatCard_WeaponStats_Additional inCard)
    {
        if (inCard == null) { return null; }
        Item_Data_RangedWeapon newRanged = DataObject.NewData<StatCard_WeaponStats_Additional, Item_Data_RangedWeapon>(ref inCard);
        
        if (inCard.ReturnIsType(typeof(StatCard_Thrown)))
        {
            Catalog_Weapons.ApplyStatsToWeapon(newRanged, inCard as StatCard_Thrown, true);
        }
        else if (inCard.ReturnIsType(typeof(StatCard_Ranged)))
        {
            Catalog_Weapons.ApplyStatsToWeapon(newRanged, inCard as StatCard_Ranged, true);
        }

        return newRanged;
    }

    static public Item_Data_RangedWeapon GenerateWeapon_Ranged(StatCard_Ranged inCard)
    {
        if (inCard == null) { return null; }
        Item_Data_RangedWeapon newRanged = DataObject.NewData<StatCard_Ranged, Item_Data_RangedWeapon>(ref inCard);
        ApplyStatsToWeapon(newRanged, inCard, true);
        return newRanged;
    }

    static public Item_Data_RangedWeapon GenerateWeapon_Thrown(StatCard_Thrown inCard)
    {
        if (inCard == null) { return null; }
        Item_Data_RangedWeapon newThrown = DataObject.NewData<StatCard_Thrown, Item_Data_RangedWeapon>(ref inCard);
        ApplyStatsToWeapon(newThrown, inCard, true);
        return newThrown;
    }

    static public Item_Data_RangedWeapon GenerateWeapon_Modded(StatCard_WeaponModded inCard)
    {
        // Unity's object truth test, so a missing or destroyed linked weapon gives null; inCard
        // itself is not null-checked.
        if(inCard.LinkedWeapon == false) { return null; }
        // Generated as a new weapon, so it has already rolled its required addons before the
        // card's listed addons are attached below.
        Item_Data_RangedWeapon baseWeapon = GenerateWeapon_Ranged(inCard.LinkedWeapon);

        for (int i = 0; i < inCard.Addons.Count; i++)
        {
            baseWeapon.AttachAddon(GenerateAddon(inCard.Addons[i]), true);
        }

        // Recalculated once after every listed addon is attached rather than per addon.
        baseWeapon.CalculateStats();
        return baseWeapon;
    }

    static public Item_Data_WeaponAddon GenerateAddon(StatCard_WeaponAddon inCard)
    {
        if (inCard == null) { return null; }
        Item_Data_WeaponAddon newWeaponAddon = DataObject.NewData<StatCard_WeaponAddon, Item_Data_WeaponAddon>(ref inCard);
        ApplyStatsToWeapon(newWeaponAddon, inCard, true);
        return newWeaponAddon;
    }


    //Apply Stats


    static public Melee_Stats GenerateMeleeStats(StatCard_Weapon inCard)
    {
        // Builds a new Melee_Stats on each call, so reapplying a card replaces the old melee stats
        // instead of editing them.
        if (inCard == null) { return null; }
        Melee_Stats inMelee = new Melee_Stats();
        inMelee.myDmg =                 inCard.MeleeDamage;
        inMelee.myArmorPiercing =       inCard.MeleeArmorPiercing;
        inMelee.myDefense =             inCard.MeleeDefense;
        inMelee.myDmgType =             inCard.MeleeDamageType;
        inMelee.myAmmoMelee =           inCard.MeleeAmmo;
        return inMelee;
    }
    /// <summary>
    /// Item stats, then weapon stats, then melee stats, with CalculateStats last so it runs on all
    /// three.
    /// </summary>
    static public void ApplyStatsToWeapon(Item_Data_Held inMelee, StatCard_Weapon inCard, bool amNew)
    {
        ApplyItemStats(inCard, inMelee);
        ApplyWeaponStats(inCard, inMelee);

        inMelee.myMeleeStats = GenerateMeleeStats(inCard);

        inMelee.CalculateStats();
    }

    /// <summary>
    /// Runs the four grouped copies in order, then the ranged-only flags, then settles the addon
    /// set before CalculateStats and UpdateDetails.
    /// </summary>
    static public void ApplyStatsToWeapon(Item_Data_RangedWeapon inRanged, StatCard_Ranged inCard, bool amNew)
    {
        ApplyItemStats(inCard, inRanged);
        ApplyWeaponStats(inCard, inRanged);
        ApplyRangedStats(inCard, inRanged);
        ApplyAdditionalStats(inCard, inRanged);

        inRanged.myMeleeStats = GenerateMeleeStats(inCard);

        inRanged.amAutomatic = inCard.Automatic;
        inRanged.amBreach = inCard.Breach;
        inRanged.haveAutofireWarmup = inCard.AutofireWarmup;
        inRanged.myAddonConfig = inCard.AddonConfig;
        inRanged.myReloadRule = inCard.ReloadRule;
        inRanged.myInfiniteReload = inCard.InfiniteReloads;


        // A new weapon rolls its addons from the card's lists; reapplying to an existing one keeps
        // its addons but rebuilds each from its current card through ScrubAddons.
        if (amNew)
        {
            AssignRequiredAddons(inCard, inRanged);
        }
        else
        {
            ScrubAddons(inRanged);
        }

        inRanged.CalculateStats();
        inRanged.UpdateDetails();
    }


    /// <summary>
    /// Same stat chain as the ranged overload but with no addon handling; only the grenade-slot
    /// flag is extra.
    /// </summary>
    static public void ApplyStatsToWeapon(Item_Data_RangedWeapon inThrown, StatCard_Thrown inCard, bool amNew)
    {
        ApplyItemStats(inCard, inThrown);
        ApplyWeaponStats(inCard, inThrown);
        ApplyRangedStats(inCard, inThrown);
        ApplyAdditionalStats(inCard, inThrown);

        inThrown.myMeleeStats = GenerateMeleeStats(inCard);

        inThrown.amGrenadeSlot = inCard.GrenadeSlotOnly;

        inThrown.CalculateStats();
        inThrown.UpdateDetails();
    }

    /// <summary>
    /// Addons skip ApplyWeaponStats and CalculateStats; their ranged and additional values land in
    /// myRangedStats, and the addon type is what ReturnAddonLocation maps to a mount point.
    /// </summary>
    static public void ApplyStatsToWeapon(Item_Data_WeaponAddon inAddon, StatCard_WeaponAddon inCard, bool amNew)
    {
        ApplyItemStats(inCard, inAddon);
        ApplyRangedStats(inCard, inAddon);
        ApplyAdditionalStats(inCard, inAddon);

        inAddon.myMeleeStats = GenerateMeleeStats(inCard);

        inAddon.myAddonType = inCard.Type;
    }


    //Duplicate Weapons


    static public Item_Data_Held DuplicateWeapon(Item_Data_Held inOriginal)
    {
        // Exact type comparison: only Item_Data_RangedWeapon itself takes the ranged path, and any
        // other held type, including subclasses, is duplicated as melee.
        if (inOriginal.GetType() == typeof(Item_Data_RangedWeapon)) { return DuplicateWeapon_Ranged((Item_Data_RangedWeapon)inOriginal); }
        return DuplicateWeapon_Melee(inOriginal);
    }

    /// <summary>
    /// Looks the card up again by stored name rather than using myCard, and unlike CloneWeapon does
    /// not carry the price over.
    /// </summary>
    static public Item_Data_Held DuplicateWeapon_Melee(Item_Data_Held inOriginal)
    {
        return GenerateWeapon_Melee(StatCard_Base.ReturnCardByName<StatCard_Weapon>(inOriginal.myCardName));
    }

    static public Item_Data_RangedWeapon DuplicateWeapon_Ranged(Item_Data_RangedWeapon inOriginal)
    {
        return GenerateWeapon_Ranged(StatCard_Base.ReturnCardByName<StatCard_Ranged>(inOriginal.myCardName));
    }
 

    //AMMO!


    static public Item_Data_Ammo GenerateAmmo(StatCard_Ammo inCard)
    {
        if (inCard == null) { return null; }
        Item_Data_Ammo newAmmo = DataObject.NewData<StatCard_Ammo, Item_Data_Ammo>(ref inCard);
        ApplyStatsToAmmo(newAmmo, inCard);
        return newAmmo;
    }

    /// <summary>
    /// Item, weapon and ranged stats come first because the size check further down reads the
    /// mySize that ApplyItemStats writes.
    /// </summary>
    static public void ApplyStatsToAmmo(Item_Data_Ammo inAmmo, StatCard_Ammo inCard)
    {
        ApplyItemStats(inCard, inAmmo);
        ApplyWeaponStats(inCard, inAmmo);
        ApplyRangedStats(inCard, inAmmo);

        inAmmo.myMeleeStats = GenerateMeleeStats(inCard);


        inAmmo.myShots = inCard.Shots;
        inAmmo.myShotSpread = inCard.ShotSpread;
        inAmmo.mySpeed = inCard.Speed;
        // The card packs the speed boost and its cap into one vector: x is the boost, y the
        // maximum.
        inAmmo.mySpeedBoost = inCard.SpeedBoost.x;
        inAmmo.mySpeedBoostMax = inCard.SpeedBoost.y;

        inAmmo.myAOERange = inCard.AOERange;

        inAmmo.myHeatseek = inCard.Heatseek;

        inAmmo.useGravity = inCard.UseGravity;
        inAmmo.gravity = inCard.GravityMultiplier;

        inAmmo.becomeDebrisOnHit = inCard.BecomeDebrisOnHit;
        inAmmo.impactUsesBulletNormal = inCard.ImpactUsesBulletNormal;
        // Card seconds are scaled by 60, so 2.5 seconds gives 150.
        inAmmo.explodeTime = inCard.ExplodeInSeconds * 60f;
        inAmmo.myDamageType = inCard.DamageType;

        ApplyStatsToAmmo_NonSerialized(inCard, inAmmo);

        inAmmo.myCasingSoundPath = inCard.CasingSound;
        inAmmo.myImpactSoundPath = inCard.ImpactSound;
        inAmmo.noSFXonHit = inCard.NoSFXOnHit;

        // Must run before mySize is zeroed: a card Size of 0 or less makes the ammo dodgeable, a
        // Size of 2 does not, and either way the ammo ends with mySize 0.
        inAmmo.canTacDodgeMe = inAmmo.mySize <= 0;
        inAmmo.mySize = 0;

        inAmmo.CalculateStats();
    }

    /// <summary>
    /// Copies the card's effect references and the three BuffEffect fields; ApplyStatsToAmmo calls
    /// it between the scalar stats and the sound paths.
    /// </summary>
    static public void ApplyStatsToAmmo_NonSerialized(StatCard_Ammo inCard, Item_Data_Ammo inAmmo)
    {
        inAmmo.myCasing =       inCard.Casing;
        inAmmo.myBullet =       inCard.Bullet;
        inAmmo.myRicochet =    inCard.ImpactSplosion;
        inAmmo.myHitCharEffect =inCard.HitCharacterSplosion;
        inAmmo.myFlare =        inCard.Flare;
        inAmmo.myCard_Explosion =inCard.Explosion;
        inAmmo.myCard_DoT =     inCard.DamageOverTimeEffect;

        inAmmo.myBuffEffect_Type =      inCard.BuffEffect.myEffect;
        inAmmo.myBuffEffect_Chance =    inCard.BuffEffect.myChance;
        inAmmo.myBuffEffect_Duration =    inCard.BuffEffect.myDuration;
    }



    //Apply Stats By GroupType
    static public void ApplyItemStats(StatCard_Item inCard, Item_Data_Held inData)
    {
        // Overwrites size and weight on each call, while myTraits is only created when missing and
        // is never cleared here.
        inData.mySize = inCard.Size;
        inData.myWeight = inCard.Weight;
        if (inData.myTraits == null) { inData.myTraits = new List<WeaponTraits>(); }

        // Both the name and the reference are kept: DuplicateWeapon and the attachment checks go
        // by myCardName, while ScrubAddons and AllowedLocations go through myCard.
        inData.myCardName = inCard.name;
        inData.myCard = inCard;
    }

    static public void ApplyWeaponStats(StatCard_Weapon inCard, Item_Data_Held inData)
    {
        inData.myWeaponCat = inCard.Category;
        inData.mySweepWidth = inCard.SweepWidth;
        // A fresh set copied from the card's traits each time, so duplicates collapse and later
        // changes to the set do not touch the card's list.
        inData.myWeaponTraits = new HashSet<WeaponTraits>(inCard.Traits);
    }

    /// <summary>
    /// Writes into the existing myRangedStats object, which this method does not create.
    /// </summary>
    static public void ApplyRangedStats(StatCard_WeaponStats_Base inCard, Item_Data_RangedCategory inData)
    {
        inData.myRangedStats.myDmg =                    inCard.Damage;
        inData.myRangedStats.myArmorPiercing =          inCard.ArmorPiercing;
        inData.myRangedStats.myRecoil =                 inCard.Recoil;
        inData.myRangedStats.myAccuracy =               inCard.Accuracy;
        inData.myRangedStats.myLoudness =               inCard.Loudness;
        inData.myRangedStats.myRange =                  inCard.Range;
    }

    static public void ApplyAdditionalStats(StatCard_WeaponStats_Additional inCard, Item_Data_RangedCategory inData)
    {
        inData.myRangedStats.myAmmo =                   inCard.Ammo;
        inData.myRangedStats.myBonusRounds =            inCard.BonusRounds;
        inData.myRangedStats.myRecovery =               inCard.Recovery;
        inData.myRangedStats.myROF =                    inCard.RateOfFire;
        inData.myRangedStats.myBurstFire =              inCard.BurstFire;
        inData.myRangedStats.myReliability =            inCard.Reliability;
        inData.myRangedStats.myReload =                 inCard.Reload;
        inData.myRangedStats.myStability =              inCard.Stability;

        // A card without a sound path leaves the current myUseSoundPath in place.
        if(inCard.mySoundPath != null) { inData.myUseSoundPath = inCard.mySoundPath; }

        inData.myRangedStats.myBonus_GravityMult =      inCard.Bonus_GravityMultiplier;
        inData.myRangedStats.myBonus_Heatseek =         inCard.Bonus_Heatseek;
        inData.myRangedStats.myBonus_Shots =            inCard.Bonus_Shots;
        inData.myRangedStats.myBonus_ShotSpread =       inCard.Bonus_ShotSpread;
        inData.myRangedStats.myBonus_Speed =            inCard.Bonus_Speed;
        inData.myRangedStats.myBonus_SpeedBoost =       inCard.Bonus_SpeedBoost.x;
        inData.myRangedStats.myBonus_SpeedBoostMax =    inCard.Bonus_SpeedBoost.y;
        inData.myRangedStats.myBonus_AOERange =        inCard.Bonus_AOERange;
    }


    static public void ScrubAddons(Item_Data_RangedWeapon inWeapon)
    {
        // Nothing to rebuild when the weapon carries no addons.
        if (inWeapon.myAddons.Values.Count == 0) { return; }
        // Copies the addons into a list of the base item type so Inventory_Main.ItemCardChecker
        // can process them; the weapon is then rebuilt from whatever that call returns.
        List<Item_Data> checkedAddons = Inventory_Main.ItemCardChecker(new List<Item_Data>(Array.ConvertAll(new List<Item_Data_WeaponAddon>(inWeapon.myAddons.Values).ToArray(), o => (Item_Data)o)), true);
        inWeapon.myAddons.Clear();

        for (int i = 0; i < checkedAddons.Count; i++)
        {
            // Stats are reapplied with amNew false, and each addon is reattached only after its
            // stats come from its card again.
            ApplyStatsToWeapon(checkedAddons[i] as Item_Data_WeaponAddon, checkedAddons[i].myCard as StatCard_WeaponAddon, false);
            inWeapon.AttachAddon(checkedAddons[i] as Item_Data_WeaponAddon, true);
        }
    }

    /// <summary>
    /// Maps each addon card the weapon's card offers through the weapon's myAddonConfig; types
    /// sharing a mount, such as Scope and RedDot on Rail, collapse into one entry.
    /// </summary>
    static public HashSet<AddonLocations> AllowedLocations(Item_Data_RangedWeapon inWeapon)
    {
        StatCard_Ranged myCard = inWeapon.myCard as StatCard_Ranged;
        HashSet<AddonLocations> allowedLocs = new HashSet<AddonLocations>();
        
        foreach (StatCard_WeaponAddon cAddon in myCard.ReturnAddonCards())
        {
            allowedLocs.Add(ReturnAddonLocation(inWeapon.myAddonConfig, cAddon.Type));
        }
        return allowedLocs;
    }

    /// <summary>
    /// Builds the permission sets and picks one addon per type. Trace: core has Scope A, Scope B
    /// and Magazine M, defaults have Scope C and Stock S. Core groups into Scope [A, B] and
    /// Magazine [M]; C is dropped because Scope is taken, and S opens Stock [S]; the random paring
    /// keeps one of A or B; three addons are attached.
    /// </summary>
    static public void AssignRequiredAddons(StatCard_Ranged inCard, Item_Data_RangedWeapon inWeapon)
    {
        // Both sets are replaced, not extended, so permissions from an earlier roll do not
        // survive.
        inWeapon.addonsAllowed =    new HashSet<string>();
        inWeapon.addonsCore =       new HashSet<string>();

		List<StatCard_WeaponAddon> cache = new List<StatCard_WeaponAddon>();
		Dictionary<WeaponAddons, List<StatCard_WeaponAddon>> tempCreation = new Dictionary<WeaponAddons, List<StatCard_WeaponAddon>>();

        //Populate Allowed & Core Addons
        FormatAddonList(ref cache, inCard.AllowedAddons,  inCard.AllowedGroups,   inWeapon.addonsAllowed,  false);
        // This call clears and refills the shared cache, so the grouping below sees the core list
        // (with group stockpiles dropped when core groups exist), not the allowed list built just
        // before; the allowed list only contributes names to addonsAllowed.
        FormatAddonList(ref cache, inCard.CoreAddons,     inCard.CoreGroups,      inWeapon.addonsCore,     true);

        //Add all Allowed Addons to Creation Dict
        AddAddonsToCreationDict(cache, tempCreation, false);


        //Add Default Addons (just extends the last lists with new ones)
        FormatAddonList(ref cache, inCard.DefaultAddons, inCard.DefaultGroups, inWeapon.addonsAllowed, false);
        // With skipExistingKeys set, default candidates only fill addon types the core addons have
        // not already claimed; default names also count as allowed.
        AddAddonsToCreationDict(cache, tempCreation, true);


        //Pare down the number of possible addons to 1
        foreach (WeaponAddons key in tempCreation.Keys)
        {
            // Removes random entries until one candidate remains for each addon type.
            while (tempCreation[key].Count > 1)
            {
                tempCreation[key].RemoveAt(PriteVan.randNum(tempCreation[key].Count - 1));
            }
        }


        foreach (WeaponAddons key in tempCreation.Keys)
        {
            // Every type present in the dictionary gets exactly one generated addon.
            inWeapon.AttachAddon(GenerateAddon(tempCreation[key][0]), true);
        }
    }

    /// <summary>
    /// Fills outList with the addons plus every non-null group's stockpile, records every non-null
    /// name in inStorage, and, when asked and groups exist, trims outList back to the direct
    /// addons; inStorage is only added to, never cleared.
    /// </summary>
    static private void FormatAddonList(ref List<StatCard_WeaponAddon> outList, List<StatCard_WeaponAddon> inAddons, List<StatCard_WeaponAddonGroup> inGroups, HashSet<string> inStorage, bool omitGroupsFromOutput)
    {
        outList.Clear();
        outList.AddRange(inAddons);
        for (int i = 0; i < inGroups.Count; i++)
        {
            // Unity null test: missing or destroyed groups are skipped.
            if (inGroups[i] == false) { continue; }
            outList.AddRange(inGroups[i].OrOverride().ReturnStockpile());
        }

        for (int i = 0; i < outList.Count; i++)
        {
            if (outList[i] == false) { continue; }
            inStorage.Add(outList[i].name);
        }

        // With no groups, outList already equals inAddons, so the rebuild is skipped.
        if (omitGroupsFromOutput && inGroups.Count > 0)
        {
            outList.Clear();
            outList.AddRange(inAddons);
        }
    }
    /// <summary>
    /// Groups addon cards by Type, keeping list order; with skipExistingKeys, types already in the
    /// dictionary are taken out of inList first.
    /// </summary>
    static private void AddAddonsToCreationDict(List<StatCard_WeaponAddon> inList, Dictionary<WeaponAddons, List<StatCard_WeaponAddon>> inDict, bool skipExistingKeys)
    {

        if (skipExistingKeys)
        {
            // RemoveAll mutates the caller's list, so the shared cache is consumed here; null
            // entries are kept and skipped by the later null check.
            inList.RemoveAll((o) => { return o != null && inDict.ContainsKey(o.Type); });
        }

        foreach (StatCard_WeaponAddon cAddon in inList)
        {
            if (cAddon == null) { continue; }
            if (inDict.ContainsKey(cAddon.Type) == false)
            {
                inDict.Add(cAddon.Type, new List<StatCard_WeaponAddon>());
            }
            inDict[cAddon.Type].Add(cAddon);
        }
    }
    /// <summary>
    /// Permission goes by card name against both sets, so an addon counts when it is allowed, core
    /// or default.
    /// </summary>
    static public bool ReturnWeaponCanUseAttachment(Item_Data_RangedWeapon inWeapon, StatCard_WeaponAddon inCard)
    {
        return inWeapon.addonsAllowed.Contains(inCard.name) || inWeapon.addonsCore.Contains(inCard.name);
    }
    static public bool ReturnWeaponCanUseAttachment(Item_Data_RangedWeapon inWeapon, Item_Data_WeaponAddon inAddon)
    {
        return inWeapon.addonsAllowed.Contains(inAddon.myCardName) || inWeapon.addonsCore.Contains(inAddon.myCardName);
    }

    /// <summary>
    /// Only the Wand configuration has its own table, and it falls back to the default mapping for
    /// types it does not list.
    /// </summary>
    static public AddonLocations ReturnAddonLocation(AddonConfiguration inConfig, WeaponAddons inAddon)
    {
        if(inConfig == AddonConfiguration.Wand) { return ReturnAddonLocation_Wand(inAddon); }
        return ReturnAddonLocation_Default(inAddon);
    }
    /// <summary>
    /// BarrelCap and Bayonet share Barrel2, Scope and RedDot share Rail, and any type not listed
    /// goes to Barrel1.
    /// </summary>
    static public AddonLocations ReturnAddonLocation_Default(WeaponAddons inAddon)
    {
        switch (inAddon)
        {
            case WeaponAddons.BarrelCap:
                return AddonLocations.Barrel2;
            case WeaponAddons.Bayonet:
                return AddonLocations.Barrel2;
            case WeaponAddons.Core:
                return AddonLocations.Barrel0;
            case WeaponAddons.Extension:
                return AddonLocations.Barrel1;
            case WeaponAddons.Stock:
                return AddonLocations.Butt;
            case WeaponAddons.Magazine:
                return AddonLocations.Mag;
            case WeaponAddons.Scope:
                return AddonLocations.Rail;
            case WeaponAddons.RedDot:
                return AddonLocations.Rail;
            default:
                return AddonLocations.Barrel1;
        }
    }

    /// <summary>
    /// Moves Magazine to Barrel2b and Bayonet to Butt beside Stock; BarrelCap stays on Barrel2.
    /// </summary>
    static public AddonLocations ReturnAddonLocation_Wand(WeaponAddons inAddon)
    {
        switch (inAddon)
        {
            case WeaponAddons.Magazine:
                return AddonLocations.Barrel2b;
            case WeaponAddons.BarrelCap:
                return AddonLocations.Barrel2;
            case WeaponAddons.Bayonet:
                return AddonLocations.Butt;
            case WeaponAddons.Stock:
                return AddonLocations.Butt;

            default:
                return ReturnAddonLocation_Default(inAddon);
        }
    }

    /// <summary>
    /// Core and Magazine count as unattachable; every other addon type does not.
    /// </summary>
    static public bool PartIsUnattachable(WeaponAddons inAddon)
    {
        return inAddon == WeaponAddons.Core || inAddon == WeaponAddons.Magazine;
    }

    /// <summary>
    /// Works out to 3600 / inROF: 600 gives 6 and 1200 gives 3, while 0 yields positive infinity
    /// because float division does not throw.
    /// </summary>
    static public float ROFtoFrames(float inROF)
    {
        return 1.0f / (inROF / 60.0f / 60.0f);
    }

    /// <summary>
    /// Bonus rounds are added once, not per magazine: 30 per mag, 3 mags and 1 bonus gives 91, all
    /// read from the modded stats.
    /// </summary>
    static public int ReturnFullWeaponAmmo(Item_Data_RangedWeapon inWeapon, int inMags)
    {
        return (inWeapon.myRangedStats_Modded.myAmmo * inMags) + inWeapon.myRangedStats_Modded.myBonusRounds;
    }


    //Weapon Categorization


    static public void CatalogAllWeapons()
    {
        // Rebuilds every table from scratch, so calling it again does not stack on earlier
        // results.
        allWaveWeapons.Clear();
        allWaveWeapons_TypeAndTier.Clear();
        allWaveWeapons_Tier.Clear();
        allWaveWeapons_ArenaWave.Clear();

        MaxTiers = 0;

		for (int i = 0; i < 30; i++)
		{
			allWaveWeapons_Tier.Add(i, new List<StatCard_Weapon>());
			allWaveWeapons_ArenaWave.Add(i, new List<StatCard_Weapon>());
		}




		// Every category gets an empty tier dictionary, so lookups by category find a key once
		// cataloguing has run.
		foreach (WeaponCategories cat in PriteVan.ReturnEnumArray<WeaponCategories>())
		{
			Dictionary<int, List<StatCard_Weapon>> catDict = new Dictionary<int, List<StatCard_Weapon>>();
			allWaveWeapons_TypeAndTier.Add(cat, catDict);

		}


		foreach (StatCard_Weapon cw in StatCard_Base.ReturnAllWeapons())
		{
            StatCard_Weapon card = cw.OrOverride();

			if (allWaveWeapons_TypeAndTier.ContainsKey(cw.Category))
			{
                allWaveWeapons.Add(card);
				int wTier = card.Tier;
				// Tiers outside 0 to 100 stay in allWaveWeapons but skip every tier table; tiers
				// 30 to 100 get keys created on demand below.
				if (wTier > 100 || wTier < 0) { continue; }

				// Only these three store settings are filed by tier.
				if (card.ForSale == StatCard_Item.Store.Blackmarket || card.ForSale == StatCard_Item.Store.NONE || card.ForSale == StatCard_Item.Store.ArenaWave)
				{
                    if (allWaveWeapons_TypeAndTier[card.Category].ContainsKey(wTier) == false)
                    {
                        allWaveWeapons_TypeAndTier[card.Category].Add(wTier, new List<StatCard_Weapon>());
                    }
                    if (allWaveWeapons_Tier.ContainsKey(wTier) == false)
                    {
                        allWaveWeapons_Tier.Add(wTier, new List<StatCard_Weapon>());
                    }
                    if (allWaveWeapons_ArenaWave.ContainsKey(wTier) == false)
                    {
                        allWaveWeapons_ArenaWave.Add(wTier, new List<StatCard_Weapon>());
                    }
                    allWaveWeapons_TypeAndTier[card.Category][wTier].Add(card);
                    allWaveWeapons_Tier[wTier].Add(card);
                    // Grenade-slot and shield cards stay out of the arena pool; melee is added
                    // again by the next check.
                    if (card.AmGrenadeSlot() == false && card.Category != WeaponCategories.Shield)
                    {
						allWaveWeapons_ArenaWave[wTier].Add(card);
					}
                    if (card.Category == WeaponCategories.Melee)
                    {
						allWaveWeapons_ArenaWave[wTier].Add(card);
					}
                }
            }
		}

        foreach (int tKey in allWaveWeapons_Tier.Keys)
        {
            MaxTiers = Mathf.Max(tKey, MaxTiers);
        }
    }

    /// <summary>
    /// WeaponCategories.None means no preference and uses the arena pool; any other category reads
    /// that category's tiers, which throws KeyNotFoundException if CatalogAllWeapons has not run.
    /// </summary>
    static public List<StatCard_Weapon> ReturnWaveWeapons(WeaponCategories inPref, int tier_Min, int tier_Max)
    {
        if (inPref != WeaponCategories.None) { return ReturnWaveWeapons(inPref, tier_Min, tier_Max, false); }
        return ReturnWaveWeapons_ArenaOnly(tier_Min, tier_Max);
    }

    static private List<StatCard_Weapon> ReturnWaveWeapons(WeaponCategories inCategory, int tier_Min, int tier_Max, bool returnAnyWeaponIfNone)
    {
        return ReturnWaveWeapons(allWaveWeapons_TypeAndTier[inCategory], tier_Min, tier_Max);
    }

    static public List<StatCard_Weapon> ReturnWaveWeapons_ArenaOnly(int tier_Min, int tier_Max)
    {
        return ReturnWaveWeapons(allWaveWeapons_ArenaWave, tier_Min, tier_Max);
    }

    /// <summary>
    /// Clamps the requested inclusive window to the non-empty tiers, sliding it down to keep its
    /// width when the top is cut. With non-empty tiers 0 to 5 and a request of 4 to 8, the width is
    /// 4, max becomes 5 and min becomes 1, so tiers 1 to 5 are returned.
    /// </summary>
    static private List<StatCard_Weapon> ReturnWaveWeapons(Dictionary<int, List<StatCard_Weapon>> inDictionary, int tier_Min, int tier_Max)
    {
        List<StatCard_Weapon> finalReturn = new List<StatCard_Weapon>();

        // Sentinels: if every tier is empty, max stays -1 and min ends at 999, so the loop adds
        // nothing and an empty list comes back.
        int tMin = 999;
        int tMax = -1;

        foreach (int tKey in inDictionary.Keys)
        {
            if (inDictionary[tKey].Count == 0) { continue; }
            if (tKey < tMin) { tMin = tKey; }
            if (tKey > tMax) { tMax = tKey; }
        }

        //Max and Min are inclusive
        float tierRange = tier_Max - tier_Min;        

        tier_Max = Mathf.Min(tier_Max, tMax);
        // Shifts the lower bound down by as much as the upper bound was cut, keeping the window
        // width.
        tier_Min = Mathf.Min(tier_Min, tier_Max - (int)tierRange);

        // A request wholly below the lowest non-empty tier ends empty: tiers 3 to 5 with a request
        // of 0 to 1 gives min 3 and max 1.
        tier_Min = Mathf.Max(tier_Min, tMin);

        // Empty tiers inside the window add nothing; the result is a new list, but it holds the
        // same card objects as the catalogue.
        for (int i = tier_Min; i <= tier_Max; i++)
        {
            if (inDictionary.ContainsKey(i))
            {
                finalReturn.AddRange(inDictionary[i]);
            }
        }
        return finalReturn;
    }

}
