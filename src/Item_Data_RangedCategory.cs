/*
 * Base for ranged weapons, ammo and addons, adding a Ranged_Stats block. It moves loaded rounds
 * and spare magazines between the data and the live Item_Ranged object: the Get method reads them,
 * and the Apply method writes them back and clears the stored values. Ranged_Stats holds the
 * additive ranged numbers.
 */
using System;
using UnityEngine;

[Serializable]
public class Item_Data_RangedCategory : Item_Data_Held
{
    public Ranged_Stats myRangedStats = new Ranged_Stats();

    //Access
    public virtual Ranged_Stats MyUsedStats_Ranged()
    {
        return myRangedStats;
    }
    public override void GetDataFromMyWeaponObject()
    {
        if (!myItemObject)
            return;

        // Rounds in limbo are folded into the stored count, so SetAmmo puts them back as loaded
        // rounds.
        store_AmmoRemaining = ((Item_Ranged)myItemObject).myAmmo + ((Item_Ranged)myItemObject).myAmmoLimbo;
        store_MagsRemaining = ((Item_Ranged)myItemObject).myExtraMags;
    }
    public override void ApplyDataToMyWeaponObject()
    {
        if (!myItemObject)
            return;

        //Error check
        if (store_MagsRemaining < 0)
        {
            // Negative magazines are paid for out of loose rounds. For example, 20 rounds with
            // -0.5 magazines of 30 gives 20 - 15 = 5 rounds and 0 magazines, and a negative result
            // floors at 0.
            store_AmmoRemaining = Mathf.FloorToInt(Mathf.Max(0, store_AmmoRemaining + store_MagsRemaining * MyUsedStats_Ranged().myAmmo));
            store_MagsRemaining = 0;
        }

        ((Item_Ranged)myItemObject).SetMags(store_MagsRemaining);
        ((Item_Ranged)myItemObject).SetAmmo(store_AmmoRemaining);

        store_AmmoRemaining = 0;
        store_MagsRemaining = 0;
    }
    public override void RefreshAmmo(float inMags)
    {
        // Fills one magazine by the used stats, which means the addon-adjusted size on ranged
        // weapons, and sets the spare magazine count.
        store_AmmoRemaining = MyUsedStats_Ranged().myAmmo;
        store_MagsRemaining = inMags;
    }
}

[Serializable]
public class Ranged_Stats
{
    public WeaponAddons myType;

    public float myDmg;
    public float myArmorPiercing;
    public int myAmmo;
    public int myBonusRounds;
    public float myRecoil;
    public float myRecovery;
    public float myROF;
    public int myBurstFire;
    public float myAccuracy;
    public float myLoudness;
    public float myReliability;
    public float myReload;
    public float myRange;

    public int myBonus_Shots;
    public float myBonus_ShotSpread;
    public float myBonus_Heatseek;
    public float myBonus_GravityMult;
    public float myBonus_Speed;
    public float myBonus_SpeedBoost;
    public float myBonus_SpeedBoostMax;
    public float myBonus_AOERange;

    public float myStability;

    /// <summary>
    /// Builds a new ammo item from the card and adds the magazine's stats onto that ammo's stats.
    /// The ammo's own projectile values go into the bonus fields, and the summed block is returned.
    /// </summary>
    public static Ranged_Stats ReturnMagAndAmmoMerged(StatCard_Ammo inAmmo, Ranged_Stats inMagStats)
    {
        Item_Data_Ammo newAmmo = Catalog_Weapons.GenerateAmmo(inAmmo);

        newAmmo.MyUsedStats_Ranged().myDmg += inMagStats.myDmg;
        newAmmo.MyUsedStats_Ranged().myArmorPiercing += inMagStats.myArmorPiercing;
        newAmmo.MyUsedStats_Ranged().myAmmo += inMagStats.myAmmo;
        newAmmo.MyUsedStats_Ranged().myBonusRounds += inMagStats.myBonusRounds;
        newAmmo.MyUsedStats_Ranged().myRecoil += inMagStats.myRecoil;
        newAmmo.MyUsedStats_Ranged().myRecovery += inMagStats.myRecovery;
        newAmmo.MyUsedStats_Ranged().myROF += inMagStats.myROF;
        newAmmo.MyUsedStats_Ranged().myBurstFire += inMagStats.myBurstFire;
        newAmmo.MyUsedStats_Ranged().myAccuracy += inMagStats.myAccuracy;
        newAmmo.MyUsedStats_Ranged().myLoudness += inMagStats.myLoudness;
        newAmmo.MyUsedStats_Ranged().myReliability += inMagStats.myReliability;
        newAmmo.MyUsedStats_Ranged().myReload += inMagStats.myReload;
        newAmmo.MyUsedStats_Ranged().myRange += inMagStats.myRange;

        newAmmo.MyUsedStats_Ranged().myBonus_Shots += newAmmo.myShots;
        newAmmo.MyUsedStats_Ranged().myBonus_ShotSpread += newAmmo.myShotSpread;
        newAmmo.MyUsedStats_Ranged().myBonus_Heatseek += newAmmo.myHeatseek;
        newAmmo.MyUsedStats_Ranged().myBonus_GravityMult += newAmmo.gravity;
        newAmmo.MyUsedStats_Ranged().myBonus_Speed += newAmmo.mySpeed;
        newAmmo.MyUsedStats_Ranged().myBonus_SpeedBoost += newAmmo.mySpeedBoost;
        newAmmo.MyUsedStats_Ranged().myBonus_AOERange += newAmmo.myAOERange;

        return newAmmo.MyUsedStats_Ranged();
    }
}
