/*
 * Ranged weapon data that combines the base weapon, its attached addons and the ammo they select
 * into modded stats. Addons are kept one per location, and attaching or removing one calls
 * UpdateDetails to choose the shoot sound. CalculateStats rebuilds the modded ranged and melee
 * blocks, size, weight and myAmmoData from scratch, and the MyUsedStats_ overrides return those
 * modded blocks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Item_Data_RangedWeapon : Item_Data_RangedCategory
{
    public HashSet<string> addonsCore = new HashSet<string>();
    public HashSet<string> addonsAllowed = new HashSet<string>();
    public HashSet<string> addonsDefault = new HashSet<string>();
    public HashSet<AddonLocations> addonLocations = new HashSet<AddonLocations>();
    /// <summary>
    /// One addon per location. The key is the location AttachAddon computes from the addon
    /// configuration and addon type.
    /// </summary>
    public Dictionary<AddonLocations, Item_Data_WeaponAddon> myAddons = new Dictionary<AddonLocations, Item_Data_WeaponAddon>();

    public Ranged_Stats myRangedStats_Modded;
    public Melee_Stats myMeleeStats_Modded;

    public bool amAutomatic;
    public bool amBreach;
    public float haveAutofireWarmup;

    public Item_Data_Ammo myAmmoData;
    public bool amGrenadeSlot;
    public string myShootSoundPath;
    public AddonConfiguration myAddonConfig;
    public ReloadRules myReloadRule;
    public bool myInfiniteReload;
    public bool amPump;

    /// <summary>
    /// A higher number wins the shoot sound. Addon types missing from this table never supply it.
    /// </summary>
    private static Dictionary<WeaponAddons, int> AddonSFXPriority = new Dictionary<WeaponAddons, int>()
    {
        { WeaponAddons.BarrelCap, 10 },
        { WeaponAddons.Core, 9 },
        { WeaponAddons.Magazine, 8 },
        { WeaponAddons.Extension, 7 },
        { WeaponAddons.Bayonet, 6 },
        { WeaponAddons.Stock, 5 },
    };

    //Access
    public override Ranged_Stats MyUsedStats_Ranged()
    {
        // Returns the modded block, so the inherited ammo refill and error check use the
        // addon-adjusted magazine size.
        return myRangedStats_Modded;
    }
    public override Melee_Stats MyUsedStats_Melee()
    {
        return myMeleeStats_Modded;
    }
    public bool WeaponTakesAddons()
    {
        return (addonsAllowed.Count + addonsCore.Count > 0);
    }
    public bool AttachAddon(Item_Data_WeaponAddon inAddon, bool allowedOverride = false)
    {
        //No addon, not addonAllowed, return invalid
        if (inAddon == null || (!allowedOverride && !Catalog_Weapons.ReturnWeaponCanUseAttachment(this, inAddon)))
            return false;

        //Assign location
        inAddon.myLocation = Catalog_Weapons.ReturnAddonLocation(myAddonConfig, inAddon.myAddonType);

        //Remove any existing addons
        RemoveAddon(inAddon.myLocation, false);

        //THEN Attach new addon
        myAddons.Add(inAddon.myLocation, inAddon);

        // Only the sound is refreshed here; CalculateStats is a separate call.
        UpdateDetails();

        //Appended
        return true;
    }
    public bool RemoveAddon(AddonLocations inLocation, bool updateDetails = true)
    {
        //No match
        if (!myAddons.ContainsKey(inLocation))
            return false;

        myAddons.Remove(inLocation);

        if (updateDetails)
            UpdateDetails();

        return true;
    }

    //Modifications
    public void UpdateDetails()
    {
        // Starts from the weapon's own sound, which stays when no addon qualifies.
        myShootSoundPath = myUseSoundPath;

        int curSFXPriority = -1;
        foreach (Item_Data_WeaponAddon eachAddon in myAddons.Values)
        {
            // For example, a Magazine (8) and a Stock (5) that both have sounds leave the
            // magazine's sound in place. A BarrelCap (10) is the highest entry, so the loop stops
            // there.
            if (!String.IsNullOrEmpty(eachAddon.myUseSoundPath) && AddonSFXPriority.ContainsKey(eachAddon.myAddonType) && curSFXPriority < AddonSFXPriority[eachAddon.myAddonType])
            {
                myShootSoundPath = eachAddon.myUseSoundPath;
                curSFXPriority = AddonSFXPriority[eachAddon.myAddonType];

                if (eachAddon.myAddonType == WeaponAddons.BarrelCap)
                    break;
            }
        }
    }
    public override void CalculateStats()
    {
        //Init Lists
        myMeleeStats_Modded = new Melee_Stats();
        // Fresh blocks, so calling this again does not pile values on top of earlier results.
        myRangedStats_Modded = new Ranged_Stats();

        //Init Mod Stats
        mySize_Modded = 0;
        // These start at zero because ApplyModStatsToMe later adds the weapon's own size and
        // weight along with each source.
        myWeight_Modded = 0;

        //Init Values from base
        myRangedStats_Modded.myAmmo = myRangedStats.myAmmo;

        //---Ammo Stats
        //Factor from base weapon
        bool injectAllAmmoValues = myWeaponTraits.Contains(WeaponTraits.CountAllAmmoValues);
        // Needs myCard to be a StatCard_WeaponStats_Additional.
        StatCard_Ammo ammoSoure = ((StatCard_WeaponStats_Additional)myCard).AmmoType;

        //Does weapon have a magaine?
        foreach (Item_Data_WeaponAddon eachAddon in myAddons.Values)
        {
            // Only the first magazine addon counts. Its card always picks the ammo; without the
            // trait its magazine size replaces the weapon's.
            if (eachAddon.myAddonType == WeaponAddons.Magazine)
            {
                ammoSoure = eachAddon.MyCard_WeaponAddon().AmmoType;

                if (injectAllAmmoValues)
                    break;

                myRangedStats_Modded.myAmmo = eachAddon.myRangedStats.myAmmo;
                break;
            }
        }

        // A new ammo item is generated on each call.
        myAmmoData = Catalog_Weapons.GenerateAmmo(ammoSoure);

        // Only with CountAllAmmoValues do the weapon and its addons change the ammo's projectile
        // values.
        if (injectAllAmmoValues)
        {
            //Base items apply
            ApplyModStatsToAmmo(this, myAmmoData);

            foreach (Item_Data_WeaponAddon eachAddon in myAddons.Values)
            {
                ApplyModStatsToAmmo(eachAddon, myAmmoData);

                //Ammo counts are additive from base
                myRangedStats_Modded.myAmmo += eachAddon.myRangedStats.myAmmo;
            }

            //Ensure values are valid after mods
            myAmmoData.myShots = Mathf.Max(myAmmoData.myShots, 1);
            // Floors after the bonuses: at least 1 pellet and speed 1, no negative spread, homing,
            // gravity or boost, and a boost maximum no lower than the boost.
            myAmmoData.myShotSpread = Mathf.Max(myAmmoData.myShotSpread, 0);
            myAmmoData.myHeatseek = Mathf.Max(myAmmoData.myHeatseek, 0);
            myAmmoData.gravity = Mathf.Max(myAmmoData.gravity, 0);
            myAmmoData.mySpeed = Mathf.Max(myAmmoData.mySpeed, 1);
            myAmmoData.mySpeedBoost = Mathf.Max(myAmmoData.mySpeedBoost, 0);
            myAmmoData.mySpeedBoostMax = Mathf.Max(myAmmoData.mySpeedBoost, myAmmoData.mySpeedBoostMax);
        }

        //Calculate stats from myself and all addons and ammo
        List<Item_Data_RangedCategory> allModSources = new List<Item_Data_RangedCategory>();
        // The weapon, its ammo and every addon each add their stats once, and null entries are
        // skipped.
        allModSources.Add(this);
        allModSources.Add(myAmmoData);
        if (myAddons.Values.Count > 0)
            allModSources.AddRange(myAddons.Values);

        for (int i = 0; i < allModSources.Count; i++)
        {
            if (allModSources[i] == null)
                continue;

            ApplyModStatsToMe(allModSources[i]);
        }

        //Apply Ammo Damage
        myRangedStats_Modded.myDmg += myAmmoData.myRangedStats.myDmg * (myAmmoData.myShots - 1);
        // Turns the sum into damage per pellet while adding the ammo's damage for each extra
        // pellet. For example, 30 total with ammo damage 10 and 3 pellets gives (30 + 20) / 3 ≈
        // 16.67, and 1 pellet leaves the value unchanged.
        myRangedStats_Modded.myDmg /= myAmmoData.myShots;

        //Melee Damage Type
        myMeleeStats_Modded.myDmgType = ((myAddons.ContainsKey(AddonLocations.Barrel2) && myAddons[AddonLocations.Barrel2].myAddonType == WeaponAddons.Bayonet) ? myAddons[AddonLocations.Barrel2].myMeleeStats : myMeleeStats).myDmgType;

        //---Limits

        //Ranged
        myRangedStats_Modded.myDmg = Mathf.Max(1, myRangedStats_Modded.myDmg);
        myRangedStats_Modded.myAmmo = Mathf.Max(1, myRangedStats_Modded.myAmmo);
        myRangedStats_Modded.myROF = Mathf.Max(10, myRangedStats_Modded.myROF);

        //Percent
        myRangedStats_Modded.myRecoil = Mathf.Clamp(myRangedStats_Modded.myRecoil, 0, 100);
        myRangedStats_Modded.myRecovery = Mathf.Clamp(myRangedStats_Modded.myRecovery, 0, 100);
        // Accuracy is capped at 100 but has no lower bound.
        myRangedStats_Modded.myAccuracy = Mathf.Min(myRangedStats_Modded.myAccuracy, 100);
        myRangedStats_Modded.myLoudness = Mathf.Clamp(myRangedStats_Modded.myLoudness, 0, 100);
        myRangedStats_Modded.myReliability = Mathf.Clamp(myRangedStats_Modded.myReliability, 0, 100);

        //Melee
        myMeleeStats_Modded.myDmg = Mathf.Max(1, myMeleeStats_Modded.myDmg);
    }
    /// <summary>
    /// Adds one source's ranged, melee, size and weight values onto the modded totals.
    /// </summary>
    private void ApplyModStatsToMe(Item_Data_RangedCategory inAddon)
    {
        //Apply any any applyable mods to stats

        //Ranged
        myRangedStats_Modded.myDmg += inAddon.myRangedStats.myDmg;
        myRangedStats_Modded.myArmorPiercing += inAddon.myRangedStats.myArmorPiercing;
        myRangedStats_Modded.myROF += inAddon.myRangedStats.myROF;
        myRangedStats_Modded.myRecoil += inAddon.myRangedStats.myRecoil;
        myRangedStats_Modded.myRecovery += inAddon.myRangedStats.myRecovery;
        myRangedStats_Modded.myAccuracy += inAddon.myRangedStats.myAccuracy;
        myRangedStats_Modded.myLoudness += inAddon.myRangedStats.myLoudness;
        myRangedStats_Modded.myReliability += inAddon.myRangedStats.myReliability;
        myRangedStats_Modded.myReload += inAddon.myRangedStats.myReload;
        myRangedStats_Modded.myRange += inAddon.myRangedStats.myRange;

        //Melee
        myMeleeStats_Modded.myDmg += inAddon.myMeleeStats.myDmg;
        myMeleeStats_Modded.myArmorPiercing += inAddon.myMeleeStats.myArmorPiercing;

        //Misc
        mySize_Modded += inAddon.mySize;
        myWeight_Modded += inAddon.myWeight;
    }
    /// <summary>
    /// Adds one source's bonus fields onto the ammo's projectile values.
    /// </summary>
    private void ApplyModStatsToAmmo(Item_Data_RangedCategory inAddon, Item_Data_Ammo inAmmo)
    {
        //Ranged
        inAmmo.myShots += inAddon.myRangedStats.myBonus_Shots;
        inAmmo.myShotSpread += inAddon.myRangedStats.myBonus_ShotSpread;
        inAmmo.myHeatseek += inAddon.myRangedStats.myBonus_Heatseek;
        inAmmo.gravity += inAddon.myRangedStats.myBonus_GravityMult;
        inAmmo.mySpeed += inAddon.myRangedStats.myBonus_Speed;
        inAmmo.mySpeedBoost += inAddon.myRangedStats.myBonus_SpeedBoost;
        inAmmo.mySpeedBoostMax += inAddon.myRangedStats.myBonus_SpeedBoostMax;
        inAmmo.myAOERange += inAddon.myRangedStats.myBonus_AOERange;
    }
    public override void FixFromStorage()
    {
        base.FixFromStorage();
    }
    public override void SetPrice()
    {
        myPrice = Market_Main.ReturnPrice(this);
    }
    public override string ReturnBonusString()
    {
        return "[" + myRangedStats_Modded.myDmg + "]";
    }
    public override float ReturnSortOrder()
    {
        // The +100 sorts ranged weapons after held melee weapons and before armor.
        return base.ReturnSortOrder() + 100;
    }
    public override bool AmType_Ranged()
    {
        return true;
    }
    public override bool AmType_Thrown()
    {
        return (myWeaponCat == WeaponCategories.Thrown);
    }
    public override bool IconValid(Char_Data inBuyer)
    {
        // The icon stays valid when there is ammo, including on the live object, or when the arena
        // does not count this as a committed weapon.
        return (HaveAmmo(true) || !Arena_Manager.IsCommittedWeapon(this));
    }
}
