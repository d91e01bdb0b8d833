/*
 * Holds one inventory's items in a set, plus a list copy that carries them through serialization
 * because the set itself is marked non-serialized. Before saving, ConvertItemsToStorage copies the
 * set into the list. After loading, ConvertItemsFromStorage rebuilds the set and clears the list.
 * The static ItemCardChecker overloads reload each item's stat card through
 * AssignItemCardsAndReturnBroken, then drop or null out items whose card fails to load and log
 * what was removed. The instance overload also refunds hair armor before running that check on the
 * whole set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Inventory_Main
{
    /// <summary>
    /// Because this is a set, adding an item that is already present does nothing, and enumeration
    /// order isn't fixed.
    /// </summary>
    [System.NonSerialized] public HashSet<Item_Data> myItems = new HashSet<Item_Data> ();
    public List<Item_Data> myItemStorage;
    public float timerReplenish;
    public bool AmShoppingList;
    public Inventory_Main(){}
    public Inventory_Main(bool inShoppingList)
    {
        AmShoppingList = inShoppingList;
    }

    public void ConvertItemsToStorage()
    {
        myItemStorage = new List<Item_Data>(myItems);
    }

    public void ConvertItemsFromStorage()
    {
        // A null storage list yields an empty set. Clearing the list afterwards leaves the set as
        // the only live copy until the next save.
        myItems = new HashSet<Item_Data> (myItemStorage ?? new List<Item_Data>());
        myItemStorage = null;
    }

    public string DisplayContents()
    {
        // Builds a count prefix followed by each card name and a separator, so two items give
        // "[2]A / B / ". Names follow the set's enumeration order.
        string displayString = "[" + myItems.Count + "]";
        foreach (Item_Data item in myItems)
        {
            displayString += item.myCardName + " / ";
        }
        return displayString;
    }

    public bool Contains(Item_Data inItem)
    {
        return myItems.Contains(inItem);
    }
    /// <summary>
    /// Linear scan over the set that compares each item's myCard with the given card.
    /// </summary>
    public bool Contains(StatCard_Item inItemCard)
    {
        foreach (Item_Data item in myItems)
        {
            if(item.myCard == inItemCard)
                return true;
        }
        return false;
    }

    public void Clear()
    {
        myItems.Clear();
    }

    public void ItemCardChecker(Career_Data inCareer)
    {
        if(myItems == null)
            myItems = new HashSet<Item_Data>();

        if(myItems.Count == 0)
            return;
        
        // Armor whose card name contains "hair" in any letter case is collected first and removed
        // after the loop, because removing from the set while enumerating it would throw.
        List<Item_Data> foundHair = new List<Item_Data>();
        int count = 0;
        foreach (Item_Data item in myItems)
        {
            if(!(item.AmType_Armor() && item.myCardName.ToLower().Contains("hair")))
                continue;
            foundHair.Add(item);
            count+=item.ReturnCost();
        }
        if(foundHair.Count > 0)
        {
            myItems.RemoveWhere(o => foundHair.Contains(o));
            // The refund is the sum of each removed item's ReturnCost, and it goes to the first
            // core character's cash.
            inCareer.chars_Core[0].myCash += count;
            Debug.LogWarning("<color=yellow>Got Back <color=#00FF00>"+count+"</color> for " + foundHair.Count + " Hair in Inventory</color>");
        }
        // Copies the set into a list so the list overload can remove broken items, then rebuilds
        // the set from what survives.
        myItems = new HashSet<Item_Data>(ItemCardChecker(new List<Item_Data>(myItems),true));
    }
    // used to take a new scriptableobject reference and add references to its broken links:

    public static Item_Data ItemCardChecker(Item_Data inItem, bool returnNullIfBroken)
    {
        List<Item_Data> within = new List<Item_Data> ();
        within.Add(inItem);
        // With returnNullIfBroken true, a broken item is removed from this one-element list,
        // leaving it empty, so null comes back. With false, the item is replaced by null in place,
        // the count stays 1, and the item itself is returned.
        if(ItemCardChecker(within, returnNullIfBroken).Count == 0)
            return returnNullIfBroken ? null : inItem;
        return inItem;
    }
    public static List<Item_Data> ItemCardChecker(List<Item_Data> inItems, bool removeBrokenItemsFromList)
    {
        List<Item_Data> foundBrokenItems = AssignItemCardsAndReturnBroken(inItems);
        if(foundBrokenItems.Count == 0)
            return inItems;
        string comment = "  > <color=red> Removing <color=white>" + foundBrokenItems.Count + "</color> Items (with broken Stat Card Links):</color> (Remove From List? " + removeBrokenItemsFromList.ToString() + ")";
        for (; foundBrokenItems.Count > 0; )
        {
            // Removal shortens the list. The other branch keeps positions by writing null at the
            // item's first index, and AssignItemCardsAndReturnBroken later skips those nulls.
            if(removeBrokenItemsFromList)
                inItems.Remove(foundBrokenItems[0]);
            else
                inItems[inItems.IndexOf(foundBrokenItems[0])] = null; 
            comment += "\n   >> <color=#AA3333>" + foundBrokenItems[0].myName + "</color> <color=white>" + foundBrokenItems[0].myCardName + "</color>";
            foundBrokenItems.RemoveAt(0);
        }
        Debug.Log(comment);
        return inItems;
    }

    public static Dictionary<Catalog_Armor.ArmorSlots, Item_Data_Armor> ItemCardChecker(Dictionary<Catalog_Armor.ArmorSlots, Item_Data_Armor> inItemList, bool removeBrokenItemsFromList)
    {
        // Values are upcast to Item_Data so the shared broken-card check can run on them.
        List<Item_Data> foundBrokenItems = AssignItemCardsAndReturnBroken(new List<Item_Data>(System.Array.ConvertAll(new List<Item_Data_Armor>(inItemList.Values).ToArray(), o => (Item_Data)o)));
        List<Catalog_Armor.ArmorSlots> foundBrokenKeys = new List<Catalog_Armor.ArmorSlots> ();
        // Keys are gathered first and removed in a second loop, because removing from a dictionary
        // while enumerating its keys throws.
        foreach (Catalog_Armor.ArmorSlots i in inItemList.Keys)
        {
            if(foundBrokenItems.Contains(inItemList[i]))
                foundBrokenKeys.Add(i);
        }
        for (; foundBrokenKeys.Count > 0; foundBrokenKeys.RemoveAt(0))
        {
            Debug.Log("<color=red> Removing Item with broken Stat Card Link:</color><color=white>"+inItemList[foundBrokenKeys[0]].myCardName+"</color>");
            inItemList.Remove(foundBrokenKeys[0]);
        }
        return inItemList;
    }
    public static List<Item_Data> AssignItemCardsAndReturnBroken(List<Item_Data> inItems)
    {
        List<Item_Data> result = new List<Item_Data> ();
        foreach (Item_Data item in inItems)
        {
            // Null entries, such as those left by the list overload, are neither reloaded nor
            // reported.
            if(item == null)
                continue;
            try
            {
                // A card that loads as null, or that throws while loading, marks the item broken.
                // Only items with a loaded card get FixFromStorage.
                item.myCard = item.LoadCardFromResources();
                if(item.myCard == null)
                    result.Add(item);
                else
                    item.FixFromStorage();
            }
            catch
            {result.Add(item);} // card prob doesnt exist, aka new data catalog prob
        }
        return result;
    }

    // Constructors n shit ================================================================

    public static Inventory_Main CreateInventory()
    {
        // no changes to list just make .myData then pass off to constructor
        return new Inventory_Main();
    }
    public static Inventory_Main CreateInventory(bool amShoppingList)
    {
        // no changes to list just make .myData then pass off to constructor
        return new Inventory_Main(amShoppingList);
    }

    public static Inventory_Main CreateInventory(Item_Data[] inItems)
    {
        // A null array gives an empty inventory, and duplicate entries in the array collapse to
        // one item.
        return new Inventory_Main // no changes to list just make .myData then pass off to constructor
        {
            myItems = new HashSet<Item_Data> (inItems ?? new Item_Data[0]),
        };
    }

    public void AddItem(Item_Data inItem)
    {
        myItems.Add(inItem);
    }
    /// <summary>
    /// Each item goes through AddItem, so items already in the set are ignored.
    /// </summary>
    public void AddItems(IEnumerable<Item_Data> inItems)
    {
        foreach (Item_Data item in inItems)
        {
            AddItem(item);
        }
    }
    public void RemoveItem(Item_Data inItem)
    {
        myItems.Remove(inItem);
    }
    public int returnUnequippedItemCount()
    {
        int count =  0;
        for(int i = 0; i<myItems.Count; i++)
        {count++;}
        return count;
    }
}
