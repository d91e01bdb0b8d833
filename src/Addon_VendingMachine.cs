/*
 * Turns its object into a shop. Awake registers the component with an Interactive_Base or NPC_Area
 * on the same object. Start builds a shopping list from Stock, unless the object is on the UI
 * layer. OpenMenu passes that list, with the name, menu type, currency and start filter, to
 * UI_PlayerMenu.CreateMenu. CopyTo moves the settings onto another object and removes this
 * component.
 */
using System.Collections.Generic;
using UnityEngine;

public class Addon_VendingMachine : MonoBehaviour
{
    public string Name = "Buy";
    public List<StatCard_Base> Stock = new List<StatCard_Base>();
    public UI_PlayerMenu.MenuTypes Type = UI_PlayerMenu.MenuTypes.Buy;
    public Market_Main.Currency Currency = Market_Main.Currency.Cash;

    public int PlayerMenu_TabPriority = 0;
    public int PlayerMenu_StartFilter = 0;


    public bool AmShoppingList = true;
    public bool EnforceTierAvailability = true;


    private Market_Main.ShoppingList myItems;

    private void Awake()
    {
        Interactive_Base myInteractive = GetComponent<Interactive_Base>();
        if (myInteractive)
            myInteractive.LinkVendor(this);

        NPC_Area myNPC = GetComponent<NPC_Area>();
        if (myNPC)
            myNPC.LinkVendor(this);
    }
    private void Start()
    {
        // Objects on the UI layer skip building items, so ReturnStock gives null for them.
        if (gameObject.layer != LayerMask.NameToLayer("UI"))
            InitItems();
    }

    public Addon_VendingMachine CopyTo(GameObject inTarget)
    {
        Addon_VendingMachine myNewVendor = inTarget.AddComponent<Addon_VendingMachine>();
        myNewVendor.Name = Name;
        // Lists are reference types, so the new component shares this same Stock list instance
        // rather than a copy.
        myNewVendor.Stock = Stock;
        myNewVendor.Type = Type;
        myNewVendor.Currency = Currency;
        myNewVendor.PlayerMenu_TabPriority = PlayerMenu_TabPriority;
        myNewVendor.PlayerMenu_StartFilter = PlayerMenu_StartFilter;
        myNewVendor.AmShoppingList = AmShoppingList;
        myNewVendor.EnforceTierAvailability = EnforceTierAvailability;

        // myItems is not carried over; the new component builds its own from Stock when its Start
        // runs.
        Destroy(this);
        return myNewVendor;
    }


    /// <summary>
    /// 
    /// INTERNAL
    /// 
    /// </summary>
    private void InitItems()
    {
        myItems = new Market_Main.ShoppingList(AmShoppingList, EnforceTierAvailability);
        for (int i = 0; i < Stock.Count; i++)
        {
            // Only cards of type StatCard_Item or a subclass become store entries, through
            // GenerateForStore(0). Other card types, and items whose generation returns null, are
            // left out of the shopping list.
            DataObject Entry = typeof(StatCard_Item).IsAssignableFrom(Stock[i].GetType()) ? (Stock[i] as StatCard_Item).GenerateForStore(0) : null;
            if (Entry != null)
                myItems.AddItem(Entry);
        }
    }




    public Market_Main.ShoppingList ReturnStock()
    {
        return myItems;
    }
    public void OpenMenu(Combatant_Base inUser)
    {
        UI_PlayerMenu.CreateMenu(inUser.myData, new UI_PlayerMenu.MenuData(Name, Type, Currency, null, ReturnStock(), PlayerMenu_StartFilter));
    }
}
