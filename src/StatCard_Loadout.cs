/*
 * Card holding a stockpile of weapon cards, plus other loadouts whose stockpiles it can borrow. It
 * can generate item data, give the first five weapons to a character's hand slots and throwable
 * slot, count or shuffle the combined pool, and resolve loadout cards from names.
 */
using UnityEngine;
using System.Collections.Generic;

public class StatCard_Loadout : StatCard_Base
{
    public int Tier = 3;
    public List<StatCard_Weapon> WeaponsStockpile = new List<StatCard_Weapon>();
    public List<StatCard_Loadout> BorrowedLoadouts = new List<StatCard_Loadout>();

    public List<T> SpawnMyWeapons<T>() where T : Item_Data
    {
        List<T> newList = new List<T>();
        foreach (var gun in WeaponsStockpile)
        {
            // The as cast adds null for any weapon whose data is not a T.
            newList.Add(gun.GenerateMe() as T);
        }
        return newList;
    }
    public List<StatCard_Weapon> ReturnAllWeaponsByRandomSeed()
    {
        // 9999 is clamped down to the pool size, and a seed of -1 leaves the global random state
        // unseeded.
        return ReturnAllWeaponsByRandomSeed(9999, -1);
    }
    public List<StatCard_Weapon> ReturnAllWeaponsByRandomSeed(int inQuantity, int inSeed)
    {
        // Builds the pool from this stockpile followed by every borrowed stockpile, shuffles it
        // and returns the first inQuantity entries.
        List<StatCard_Weapon> newList;
        newList = new List<StatCard_Weapon>(WeaponsStockpile);
        for (int i = 0; i < BorrowedLoadouts.Count; i++)
        {
            newList.AddRange(BorrowedLoadouts[i].WeaponsStockpile);

        }

        inQuantity = Mathf.Clamp(inQuantity, 0, newList.Count);

        // The global Random state is saved, and only restored when a seed was applied, so seeded
        // calls repeat without disturbing other random use.
        Random.State rand;
        rand = Random.state;

        if (inSeed > 0)
            Random.InitState(inSeed);

        for (int i = 0; i < newList.Count; i++)
        {
            StatCard_Weapon temp = newList[i];
            // Fisher–Yates shuffle. Index i swaps with a random index from i to the end, since
            // Range with ints excludes its upper bound.
            int randomIndex = Random.Range(i, newList.Count);
            newList[i] = newList[randomIndex];
            newList[randomIndex] = temp;
        }

        newList = newList.GetRange(0, inQuantity);

        if (inSeed > 0)
            Random.state = rand;
        return newList;
    }

    public int ReturnFinalWeaponCount()
    {
        int count = WeaponsStockpile.Count;
        for (int i = 0; i < BorrowedLoadouts.Count; i++)
        {
            // Null borrowed entries are skipped in the count.
            if (BorrowedLoadouts[i])
                count += BorrowedLoadouts[i].WeaponsStockpile.Count;


        }
        return count;
    }

    /// <summary>
    /// Stockpile slots 0–3 go to HoldItem as (0,0), (0,1), (1,0) and (1,1). Slot 4 becomes the
    /// throwable. Null entries are skipped, and borrowed loadouts are not used.
    /// </summary>
    public void GiveToCharacterAsLoadout(Char_Data inChar)
    {
        if (WeaponsStockpile.Count > 0 && WeaponsStockpile[0])
            inChar.HoldItem(0, 0, Catalog_Weapons.GenerateHeld(WeaponsStockpile[0]));
        if (WeaponsStockpile.Count > 1 && WeaponsStockpile[1])
            inChar.HoldItem(0, 1, Catalog_Weapons.GenerateHeld(WeaponsStockpile[1]));
        if (WeaponsStockpile.Count > 2 && WeaponsStockpile[2])
            inChar.HoldItem(1, 0, Catalog_Weapons.GenerateHeld(WeaponsStockpile[2]));
        if (WeaponsStockpile.Count > 3 && WeaponsStockpile[3])
            inChar.HoldItem(1, 1, Catalog_Weapons.GenerateHeld(WeaponsStockpile[3]));



        if (WeaponsStockpile.Count > 4 && WeaponsStockpile[4])
            inChar.HoldThrowable(Catalog_Weapons.GenerateWeapon_Thrown(WeaponsStockpile[4] as StatCard_Thrown));


    }

    static public List<StatCard_Loadout> ReturnAllCardsFromStrings(List<string> inLoadouts)
    {
        List<StatCard_Loadout> loadouts = new List<StatCard_Loadout>();

        for (int i = 0; i < inLoadouts.Count; i++)
        {
            // Each name is looked up with the "Story" argument, and entries are added even when
            // the lookup returns nothing.
            loadouts.Add(ReturnCardByName<StatCard_Loadout>(inLoadouts[i], "Story"));
        }

        return loadouts;
    }
}
