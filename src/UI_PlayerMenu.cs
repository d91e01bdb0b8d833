/*
 * Runs a full-screen character menu for equipping, storing, buying, selling, training skills,
 * modding weapons and changing looks. One of the static CreateMenu overloads closes any open menu,
 * loads a prefab and calls Init, which builds one tab per MenuData entry. Choosing a tab fills the
 * master and filter item lists, and choosing a filter hands one list to UI_ItemList. Selecting an
 * icon opens a stats window and resets the action button, and PressBuy acts by menu type and ends
 * in PressBuy_PostEvents. Closing settles pending sales, re-applies stats to combatants, unpauses
 * and saves; the static currentPlayerMenu points at whichever menu was opened last.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Anim = Anim_CharacterPacks;

public class UI_PlayerMenu : MonoBehaviour
{
    #region // Properties

    /// <summary>
    /// Menu kinds. Equipped is pinned to zero, and the values after it count up from there. None is
    /// the state before Init runs, and Start uses it to detect a menu that was never set up.
    /// </summary>
    public enum MenuTypes { None = -100, Equipped = 0, Storage, Sell, Buy, Skills, Hairstyles, Workbench, Colorizer, SkinPicker, Swatches }

    // STORAGE ---
    public static UI_PlayerMenu currentPlayerMenu;

    /// <summary>
    /// The two Dummies entries are fixed in role: index 0 previews the current user and index 1
    /// shows the vendor, when the menu target is a character.
    /// </summary>
    [Header("Menu Things")]
    public UI_ItemList ItemList;
    public UI_Character[] Dummies;

    public UI_Stats_Character myStats_Char;
    /// <summary>
    /// Index 0 shows the item being looked at and index 1 shows the item it would replace. When the
    /// selected icon is already equipped, index 1 is used alone (see SelectIcon_Item).
    /// </summary>
    public UI_StatsItemWindow[] myStats_Items = new UI_StatsItemWindow[2];
    public UI_StatsSkillWindow myStats_Skills;
    public UI_StatsColorPicker myStats_Color;

    public Image TokenIcon;
    public Text Cash;
    public Text Tokens;

    public Toggle DefaultTab;
    /// <summary>
    /// Seconds of scene real time that must pass between two vendor voice lines in SellerReact.
    /// </summary>
    private static float TimeBetweenVendorSpeak = 600f;

    public UI_Ref_Storage Prefab_XP;
    /// <summary>
    /// Built once, on the first visit to the Skills tab, then only refreshed. This keeps repeated
    /// tab switches from creating duplicate XP displays.
    /// </summary>
    private List<XPIcon> myXPIcons = new List<XPIcon>();

    public UI_Ref_Storage Prefab_AttribBuy;
    private AttributeMenu AttribBuyMenu;

    public List<AnimationClip> SellerReactions = new List<AnimationClip>();
    public GameObject SwapDudes;

    [Header("Item List Things")]
    [Space(10)]
    public Text Category;

    /// <summary>
    /// Everything the current tab can show. It is cleared on every tab change, and the two filter
    /// lists below are carved out of it.
    /// </summary>
    private List<DataObject> ItemMasterList = new List<DataObject>();
    private List<Char_Data> UserMasterList = new List<Char_Data>();

    /// <summary>
    /// myUser is the character being viewed and changes with ChangeCharacter. myPlayer stays the
    /// first entry of UserMasterList, and it is the one whose cash and tokens are charged or paid
    /// in most branches.
    /// </summary>
    private Char_Data myUser;
    private Char_Data myPlayer;
    private int userIndex = 0;
    private List<string> buySay = new List<string>();

    public MenuData CurrentMenuData;
    private List<MenuData> AllMenuData;

    /// <summary>
    /// Holds the frame number of the last tab or filter change. CanPlayMenuSound compares it with
    /// the current frame so the several toggle events fired in one frame play only one click.
    /// </summary>
    private float frame_LastChangeTab = -1f;
    private MenuTypes currentMenuType = MenuTypes.None;
    private Toggle lastTab;

    private UI_ItemIcon selectedIcon;
    private Color color_HoldPrompt = new Color(0.9f, 0.764f, 0.764f);
    private Color color_HoldPrompt_On = new Color(0.264f, 0.9f, 0.264f);
    private float frame_LastVendorTalk = 0f;

    /// <summary>
    /// Remembers the chosen filter toggle per tab, keyed by the MenuData value itself. Because
    /// MenuData is a struct, two tabs whose fields are all equal would share a key, and the Add in
    /// Init would throw.
    /// </summary>
    private Dictionary<MenuData, Toggle> lastFilter_ByTab = new Dictionary<MenuData, Toggle>();
    /// <summary>
    /// Points at whichever of the two filter lists the last filter button chose.
    /// </summary>
    private List<DataObject> ref_ItemList_Current;
    private List<DataObject> ItemList_Filter1 = new List<DataObject>();
    private List<DataObject> ItemList_Filter2 = new List<DataObject>();

    /// <summary>
    /// Describes one tab: its kind, an optional label, the currency prices are shown in, the object
    /// being worked on (a vendor character or the weapon on the workbench), the stock to buy from,
    /// and which core filter to open first.
    /// </summary>
    public struct MenuData
    {
        // Public
        public Market_Main.Currency Currency;
        public DataObject Target;
        public string Name;
        public MenuTypes Type;
        public Market_Main.ShoppingList Stock;
        public int StartFilter;

        // Constructor
        public MenuData(MenuTypes inType, DataObject inTarget)
        { // SPECIFIC
            Name = "";
            Type = inType;
            // Sell tabs get one out-of-range currency value and every other kind gets another.
            // Neither one is a named member, so comparisons against Cash or Tokens in UpdateCash
            // and PressBuy are false for menus built this way.
            Currency = (Market_Main.Currency)(inType == MenuTypes.Sell ? -99 : -100);
            Target = inTarget;
            Stock = null;
            StartFilter = 0;
        }
        public MenuData(string inName, MenuTypes inType, Market_Main.Currency inCurrency = Market_Main.Currency.None, DataObject inTarget = null, Market_Main.ShoppingList inStock = null, int inStartFilter = 0)
        {
            Name = inName;
            Type = inType;
            Currency = inCurrency;
            Target = inTarget;
            Stock = inStock;
            StartFilter = inStartFilter;
        }
    }
    /// <summary>
    /// Added at runtime to each cloned tab toggle, so Tab_AllPurpose can read back which MenuData
    /// that toggle stands for.
    /// </summary>
    private class TabInfo : MonoBehaviour
    {
        public MenuData linkedMenuData;
        public void Init(MenuData inData)
        {
            linkedMenuData = inData;
        }
    }

    #endregion

    // GETTERS & SETTERS -------------------------------------------------
    #region // Getters & Setters

    #region // Menu Things

    public static bool CanPlayMenuSound()
    {
        // False only within the frame where a tab or filter was last changed. On the opening
        // frame, Init stamps the frame so the automatic first tab selection stays silent.
        return currentPlayerMenu.frame_LastChangeTab != UnityEngine.Time.frameCount;
    }

    #endregion

    #region // Menu

    /// <summary>
    /// The career's shared warchest is the inventory for every user in the menu, not a
    /// per-character store.
    /// </summary>
    private Inventory_Main UserInventory { get { return Game_Manager.currentCareer.myWarchest; } }
    private Market_Main.ShoppingList BuyablesList { get { return CurrentMenuData.Stock; } }
    private DataObject myTarget { get { return CurrentMenuData.Target; } }

    #endregion

    #endregion

    // CREATE ------------------------------------------------------------
    #region // Create

    // Create Menus
    public static void CreateMenu(Char_Data inUser, MenuData inMenu)
    { List<Char_Data> newUsers = new List<Char_Data>(); newUsers.Add(inUser); List<MenuData> newMenus = new List<MenuData>(); newMenus.Add(inMenu); CreateMenu(newUsers, newMenus); }
    /// <summary>
    /// Uses the caller's list directly rather than copying it, so the menu keeps a reference to
    /// that list.
    /// </summary>
    public static void CreateMenu(List<Char_Data> inUsers, MenuData inMenu)
    { List<Char_Data> newUsers = inUsers; List<MenuData> newMenus = new List<MenuData>(); newMenus.Add(inMenu); CreateMenu(newUsers, newMenus); }
    public static void CreateMenu(Char_Data inUser, List<MenuData> inMenus)
    { List<Char_Data> newUsers = new List<Char_Data>(); newUsers.Add(inUser); CreateMenu(newUsers, inMenus); }
    /// <summary>
    /// Only one player menu exists at a time, so an open one is closed (and its pending sales
    /// settled) before the new prefab is built. Init runs straight after Instantiate, before the
    /// new object's Start.
    /// </summary>
    public static void CreateMenu(List<Char_Data> inUsers, List<MenuData> inMenus)
    {
        if (currentPlayerMenu) { currentPlayerMenu.CloseMe(); }
        // The script sits on a child of the loaded prefab. CloseMe later destroys
        // transform.parent, which removes the whole instance.
        UI_PlayerMenu newMenu = ((GameObject)Instantiate(Resources.Load("UI/Menus/Camera_PlayerMenu"))).GetComponentInChildren<UI_PlayerMenu>();
        newMenu.Init(inUsers, inMenus);
    }

    #endregion

    // BASIC --------------------------------------------------------------
    #region // Unity Fuctions

    private void Start()
    {
        // Start runs after Init in the normal flow, so currentMenuType is already set. It stays
        // None only when the prefab came into being without CreateMenu, and such a menu hides both
        // dummies and closes itself at once.
        if (currentMenuType == MenuTypes.None) { Dummies[0].gameObject.SetActive(false); Dummies[1].gameObject.SetActive(false); CloseMe(); }
        // Backdates the last vendor talk by 600 - 180 = 420 seconds. The interval check in
        // SellerReact therefore counts 420 of its 600 seconds as already passed when the menu
        // opens, instead of zero.
        frame_LastVendorTalk = Game_Manager.timeInSceneReal - TimeBetweenVendorSpeak + 180f;
    }

    private void Update()
    {
        // The cancel key closes the menu from any tab.
        if (UI_Keystrokes.ReserveButton_MenuCancel()) { CloseMe(); }

        // Each frame, the three modifier hints light up while their key is held. They match the
        // keys read by Check_Equip (Shift for the off hand, Ctrl to stow) and PressBuy (Alt to
        // equip a purchase).
        ItemList.Text_HoldCtrl.color = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl) ? color_HoldPrompt_On : color_HoldPrompt;
        ItemList.Text_HoldShift.color = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift) ? color_HoldPrompt_On : color_HoldPrompt;
        ItemList.Text_HoldAlt.color = Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt) ? color_HoldPrompt_On : color_HoldPrompt;
    }

    #endregion

    // OPEN & CLOSE -------------------------------------------------------
    #region // Activation

    private void Init(List<Char_Data> inUsers, List<MenuData> inMenus)
    {
        // Preparation
        currentPlayerMenu = this;
        // Pauses with this menu as the owner, and CloseMe later unpauses with the same owner.
        Game_Manager.PauseGame(this);
        UserMasterList = inUsers;
        AllMenuData = inMenus;
        userIndex = 0;
        // The first menu is current during setup, but the tab that is switched on below is the
        // last one created.
        CurrentMenuData = inMenus[0];

        // Both fields start at the first user. ChangeCharacter later moves only myUser, so
        // payments keep coming from the first user.
        myUser = myPlayer = UserMasterList[0];
        // Stamping this frame makes CanPlayMenuSound false, so the tab and filter selection
        // triggered below during opening plays no click.
        frame_LastChangeTab = UnityEngine.Time.frameCount;

        // Create Tabs
        Toggle newTab = null;
        // The template toggle is hidden and only its clones are shown. Each clone is positioned to
        // match the template.
        DefaultTab.gameObject.SetActive(false);
        for (int z = 0; z < inMenus.Count; z++)
        {
            newTab = Instantiate(DefaultTab);
            UI_Ref_Storage.MatchNewToOriginal(newTab.transform, DefaultTab.transform);
            newTab.GetComponentInChildren<Text>().text = MenuName(inMenus[z]);

            newTab.gameObject.AddComponent<TabInfo>().Init(inMenus[z]);
            // Overwritten on every pass, so after the loop it holds the last menu's type. That
            // matches the tab turned on after the loop.
            currentMenuType = inMenus[z].Type;
            // Seeds each tab's remembered filter with the core filter named by StartFilter. An
            // index past the end of CoreFilters would throw here.
            lastFilter_ByTab.Add(inMenus[z], ItemList.CoreFilters[inMenus[z].StartFilter]);
        }

        // Set Initial Menu
        RefreshMenu(false);
        AttribBuyMenu = AttributeMenu.Init(Prefab_AttribBuy);
        // Turning the last tab off and on again forces its value-changed event even if it was
        // already on. That event is expected to reach Tab_AllPurpose and fill the first view.
        newTab.isOn = false; newTab.isOn = true;

        // In shop-style menus, everything already in the warchest is recorded as owned at the
        // start, which item pricing and icon colours read through amStartedOwned.
        if (currentMenuType == MenuTypes.Buy || currentMenuType == MenuTypes.Sell || currentMenuType == MenuTypes.Swatches)
        {
            ItemList.StartedOwned.UnionWith(UserInventory.myItems);
            Audio_Manager.PlaySound_Menu("event:/MechanicalFoley/Door Rings/Store Bell Ring Electric", 1f);
        }
        else
        {
            Audio_Manager.PlaySound_Menu("event:/Menu Sounds/GraphicsWipeIn", 1f);
        }
    }

    // Start Menu
    private string MenuName(MenuData inData)
    {
        // A non-empty custom name wins. Otherwise the tab is labelled from its type.
        if (inData.Name != "") { return inData.Name; }

        switch (inData.Type)
        {
            case MenuTypes.None: return "";
            case MenuTypes.Equipped: return "Equipped";
            case MenuTypes.Storage: return "Storage";
            case MenuTypes.Sell: return "Sell";
            case MenuTypes.Buy: return "Buy";
            case MenuTypes.Skills: return "Training";
            case MenuTypes.Swatches: return "Swatches";
            case MenuTypes.Workbench: return "Workbench";
            case MenuTypes.Colorizer: return "Colorizer";
            case MenuTypes.SkinPicker: return "Customize";
            case MenuTypes.Hairstyles: return "Styles";
        }

        // Reached only for a type value outside the listed cases, and it still gives the tab a
        // visible non-empty label.
        return "  ";
    }

    // Game Object
    public void RefreshMenu(bool refreshCharacter)
    {
        // These list flags depend on currentMenuType, so this has to run after the type has been
        // updated for the new tab.
        ItemList.ToggleAvailableOnSort = currentMenuType == MenuTypes.Skills;
        ItemList.GhostOutlineOnly = currentMenuType == MenuTypes.Colorizer;
        ItemList.NoPriceShown = currentMenuType == MenuTypes.Colorizer;

        // Close open menus
        myStats_Items[0].CloseMe();
        myStats_Items[1].CloseMe();
        myStats_Skills.CloseMe();
        myStats_Color.CloseMe();

        Prefab_XP.gameObject.SetActive(false);
        // The XP row is shown only for core characters. The template icon itself stays hidden, and
        // clones made in Tab_Skills are what is displayed.
        Prefab_XP.transform.parent.gameObject.SetActive(Game_Manager.currentCareer.chars_Core.Contains(myUser));
        // Shows the add-attribute button in place of the level display whenever the current user
        // has a pending increase.
        SetBuyAttributeButton(myUser.pendingAttributeIncrease != null && myUser.pendingAttributeIncrease.Count > 0);

        // Set current things
        SwapDudes.SetActive(UserMasterList.Count > 1);
        ItemList.ClearGhostAndHighlightItems();
        // Rebuilding the preview models is skipped when Init calls this, because the first tab
        // selection rebuilds them through FormatMenu.
        if (refreshCharacter) { Format_Characters(); }
        UpdateCash();
        myStats_Char.InitNewChar(myUser);
    }

    // Close Self
    private void CloseMe()
    {
        // Automatically store equipment / cancel sale
        foreach (Item_Data delta in ItemList.SalesLimbo)
        {
            // This is the same call the Sell branch uses to take an item out of the warchest with
            // no destination. Anything still waiting as a sale is therefore taken from the
            // inventory here, and its spawned object is despawned.
            Market_Main.MakePurchase(delta, null, UserInventory);
            if (delta.myItemObject) { delta.myItemObject.DeSpawn(); }
        }

        // Apply stats to skill-related things
        if (currentMenuType == MenuTypes.Skills
            )
        { for (int i = 0; i < UserMasterList.Count; i++)
                if (
                    UserMasterList[i].ReturnMyCombatant()
                    )
                {
                UserMasterList[i].ReturnMyCombatant().SetCoreSkillValues();
                UserMasterList[i].ReturnMyCombatant().SetSubSkillValues();
                UserMasterList[i].ReturnMyCombatant().myType_Character.ApplyArmorEncumbranceStats();
                Anim.SetAnimations_Startup(UserMasterList[i].ReturnMyCombatant());
                if (UserMasterList[i].ReturnMyCombatant().myHealthUI) { UserMasterList[i].ReturnMyCombatant().myHealthUI.ValueReset(); }
                }
        }

        // Apply stats to workbench things
        if (currentMenuType == MenuTypes.Workbench && ItemList.PurchaseLimbo.Count + ItemList.SalesLimbo.Count > 0)
        { ((Item_Data_Held)myTarget).haveBeenModded = true; }

        // Apply to all char's held weapons
        for (int i = 0; i < UserMasterList.Count; i++)
            if (UserMasterList[i].ReturnMyCombatant()) { UserMasterList[i].ReturnMyCombatant().myType_Character.HeldItemUpdateInfo(true); }
        // Called once after every user's held items are refreshed, so the commit sees the final
        // loadouts.
        Arena_Manager.CommitAllHeldWeapons_Heist();

        // Close Menu
        Game_Manager.UnpauseGame(this);
        // Destroy takes effect at the end of the frame, so the save, the close sound and the
        // vendor goodbye below still run on this object.
        Destroy(transform.parent.gameObject);
        Game_Manager.SaveCareer();
        UI_ButtonEvents.MenuSound(Audio_Manager.ButtonSounds.Close);

        // Seller says goodbye
        if (Dummies[1].myDummyClone)
        {
            // The goodbye line is skipped while the vendor is already speaking, so voices never
            // overlap.
            if (!Dummies[1].myDummyClone.VoiceAlreadyPlaying())
            {
                Dummies[1].myDummyClone.PlayVoice_Narration(VoiceTypes.Affirmative);
            }
        }
    }

    // Characters
    public void ChangeCharacter(int inDir)
    {
        // With a single user the arrows are hidden and this does nothing.
        if (UserMasterList.Count <= 1) { return; }
        // Wraps around both ends. With three users at index 0, a step of -1 gives index 2, and
        // from index 2 a step of +1 gives 0.
        userIndex += inDir;
        if (userIndex < 0) { userIndex = UserMasterList.Count - 1; }
        else if (userIndex >= UserMasterList.Count) { userIndex = 0; }

        myUser = UserMasterList[userIndex];
        RefreshMenu(true);
        // Re-fires the current tab so its lists are rebuilt for the new user, such as their
        // equipped items or their skills.
        ReapplyToggle_Tab(ref lastTab);

        Audio_Manager.PlaySound_Menu("event:/Menu Sounds/BonusSweetener", 1f);
    }

    #endregion

    // FORMATTING ---------------------------------------------------------
    #region // Formatting

    // General
    private void FormatMenu(MenuTypes inType)
    {
        // Runs after a tab's lists are built: it refreshes the character and currency, relabels
        // the core filters, resets the action button and then re-fires the remembered filter,
        // which populates the visible list.
        RefreshMenu(true);
        Format_Tabs();
        Format_BuyButton();
        ReapplyToggle_Filter(ref lastFilter_ByTab);
    }

    // Characters
    private void Format_Characters()
    {
        // Hero
        if (myUser != null)
        {
            // Snapshots both hands of both item slots plus the thrown item, so they can be cleared
            // or replaced just for building the preview and then put back.
            Item_Data_Held[] myHeldItems = new Item_Data_Held[5]
            { myUser.itemSlots[0][0], myUser.itemSlots[0][1], myUser.itemSlots[1][0], myUser.itemSlots[1][1], myUser.itemThrown };

            // Clear held things for dummay
            if (currentMenuType != MenuTypes.Equipped && currentMenuType != MenuTypes.Storage)
            {
                myUser.itemSlots[0][0] = null;
                myUser.itemSlots[0][1] = null;
                myUser.itemSlots[1][0] = null;
                myUser.itemSlots[1][1] = null;
                myUser.itemThrown = null;
            }

            // Add the Workbench's current weapon at least to the dummy
            if (currentMenuType == MenuTypes.Workbench)
            { myUser.itemSlots[0][0] = myTarget as Item_Data_Held; }

            Dummies[0].CreateCharacter(myUser);
            Dummies[0].LinkInventory(UserInventory);

            // Puts the real loadout back, so the character data ends unchanged by the preview.
            myUser.itemSlots[0][0] = myHeldItems[0];
            myUser.itemSlots[0][1] = myHeldItems[1];
            myUser.itemSlots[1][0] = myHeldItems[2];
            myUser.itemSlots[1][1] = myHeldItems[3];
            myUser.itemThrown = myHeldItems[4] as Item_Data_RangedWeapon;

            // Hides any hat on the preview in the hair menu so the hairstyle can be seen.
            if (currentMenuType == MenuTypes.Hairstyles)
            { Dummies[0].myDummyClone.DespawnArmor(Catalog_Armor.ArmorSlots.Hat); }
        }
        else
        { Dummies[0].gameObject.SetActive(false); }

        // Seller
        if (myTarget != null && myTarget.AmType_Character())
        {
            Dummies[1].gameObject.SetActive(true);
            Dummies[1].CreateCharacter((Char_Data)myTarget);
            Dummies[1].textCharName.gameObject.SetActive(false);
        }
        else
        { Dummies[1].gameObject.SetActive(false); }
    }

    // Tabs
    private void Format_Tabs()
    {
        // The first two core filters are reused with different labels per menu type. For example,
        // they read OWNED and TRAIN on the Skills tab.
        Text[] WeaponArmor = new Text[2] { ItemList.CoreFilters[0].GetComponentInChildren<Text>(), ItemList.CoreFilters[1].GetComponentInChildren<Text>() };
        ItemList.CoreFilters[0].gameObject.SetActive(true);
        ItemList.CoreFilters[1].gameObject.SetActive(true);

        switch (currentMenuType)
        {
            case MenuTypes.Equipped: WeaponArmor[0].text = "WEAPONS"; WeaponArmor[1].text = "ARMOR";
                                     ItemList.Descript_Category.text = ("EQUIPPED"); break;
            case MenuTypes.Storage:  WeaponArmor[0].text = "WEAPONS"; WeaponArmor[1].text = "ARMOR";
                                     ItemList.Descript_Category.text = ("WARCHEST"); break;
            case MenuTypes.Sell:     WeaponArmor[0].text = "WEAPONS"; WeaponArmor[1].text = "ARMOR";
                                     ItemList.Descript_Category.text = ("MY INVENTORY"); break;
            case MenuTypes.Buy:      WeaponArmor[0].text = "WEAPONS"; WeaponArmor[1].text = "ARMOR";
                                     ItemList.Descript_Category.text = ("STORE INVENTORY"); break;

            case MenuTypes.Hairstyles:
                // Tabs with one list and no split hide both core filter buttons.
                ItemList.CoreFilters[0].gameObject.SetActive(false);
                ItemList.CoreFilters[1].gameObject.SetActive(false);
                // The hair tab is titled from the first menu's name rather than the current one.
                ItemList.Descript_Category.text = AllMenuData[0].Name.ToUpper();
                break;

            case MenuTypes.Skills:
                WeaponArmor[0].text = "OWNED"; WeaponArmor[1].text = "TRAIN";
                ItemList.Descript_Category.text = ("SKILLS"); break;

            case MenuTypes.Workbench:
                ItemList.CoreFilters[0].gameObject.SetActive(false); 
                ItemList.CoreFilters[1].gameObject.SetActive(false);
                ItemList.Descript_Category.text = ("WORKBENCH"); break;

            case MenuTypes.Swatches:
                ItemList.CoreFilters[0].gameObject.SetActive(false); 
                ItemList.CoreFilters[1].gameObject.SetActive(false);
                ItemList.Descript_Category.text = "COLOR SWATCHES";
                break;

            case MenuTypes.Colorizer:
                ItemList.CoreFilters[0].gameObject.SetActive(false);
                ItemList.CoreFilters[1].gameObject.SetActive(false);
                ItemList.Descript_Category.text = "COLORIZER";
                break;

            // The skin picker keeps only the first filter, relabelled SKINS.
            case MenuTypes.SkinPicker:
                WeaponArmor[0].text = "SKINS";
                ItemList.CoreFilters[1].gameObject.SetActive(false);
                ItemList.Descript_Category.text = "CUSTOMIZE";
                break;
        }
    }

    // Rearrange the buy button
    public void Format_BuyButton()
    {
        // When this ends true, and not every item is accessible, the button is disabled outside
        // the hub stage. Each case below decides whether its action counts as restricted in that
        // way.
        bool shouldAdjustForSkins = true;

        // Empty
        if (!ItemList.SelectedItem)
        {
            ItemList.BuyButton.GetComponentInChildren<Text>().text = "EMPTY";
            ItemList.EnableBuy(false);
            return;
        }

        switch (currentMenuType)
        {
            // ---

            case MenuTypes.Equipped:        // DROP BUTTON
                // On the Equipped tab the button only ever drops.
                bool availableToDrop = ((Item_Data)ItemList.SelectedItem.myData).CanDropToFloor();
                ItemList.BuyButton.GetComponentInChildren<Text>().text = availableToDrop ? "DROP" : "CAN'T DROP";
                ItemList.EnableBuy(availableToDrop);
                shouldAdjustForSkins = false; break;

            // ---

            case MenuTypes.Storage:


                // Storage has three outcomes, drop, unequip or equip, plus a weight check that
                // overrides the label.
                bool onSale = false;
                bool maxedOut = false;
                bool dropOption = false;
                bool ctrlSwap = false;
                string swapText = "EQUIP";

                Item_Data ownedItemData = (Item_Data)ItemList.SelectedItem.myData;
                // For an equipped item, the action is allowed unless it is armour whose slot the
                // user can't equip to. For an item in storage, it is allowed when the user can
                // equip it and the icon isn't marked unavailable.
                onSale = ItemList.SelectedItem.amEquipped ?
                         (!ownedItemData.AmType_Armor() || myUser.ReturnCanEquipToSlot(((Item_Data_Armor)ownedItemData).myArmorSlot)) :
                         (ownedItemData.CanEquip(myUser) && !ItemList.SelectedItem.AmUnavailable);

                // Only armour can hit the weight limit. Equipped armour is checked for removal and
                // stored armour for adding, and a failed check shows WEIGHT MAX and disables the
                // button.
                maxedOut = ownedItemData.AmType_Armor() && !(ItemList.SelectedItem.amEquipped ? myUser.RetunWeightMaxAllowUnequip((Item_Data_Armor)ownedItemData) : myUser.ReturnWeightMaxAllowEquip((Item_Data_Armor)ownedItemData));
                // Only equipped, unregistered items that can go to the floor are dropped instead
                // of unequipped.
                dropOption = ItemList.SelectedItem.amEquipped && ownedItemData.CanDropToFloor() && !ownedItemData.amRegistered;
                // The Ctrl hint appears for stored weapons, except ranged weapons that use the
                // grenade slot.
                ctrlSwap = !ItemList.SelectedItem.amEquipped && ownedItemData.AmType_Weapon() && (ownedItemData.AmType_Ranged() ? !((Item_Data_RangedWeapon)ownedItemData).amGrenadeSlot : true);
                // Label priority: WEIGHT MAX, then DROP, then UNEQUIP or EQUIP.
                swapText = (maxedOut ? "WEIGHT MAX" : (dropOption ? "DROP" : (ItemList.SelectedItem.amEquipped ? "UNEQUIP" : "EQUIP")));
                // Whether Storage counts as restricted is left to the arena's rules for this item
                // and action.
                shouldAdjustForSkins = !Arena_Manager.CanAccessWarchestInStage(ownedItemData, dropOption);

                ItemList.BuyButton.GetComponentInChildren<Text>().text = swapText;
                ItemList.EnableBuy(!maxedOut && (onSale || dropOption));
                ItemList.Info_HoldShiftCtrlEquip.SetActive(ItemList.BuyButton.interactable && ctrlSwap);
                break;
            
            // ---

            case MenuTypes.Sell:            // SELL
                // Selling moves an item into sales limbo, and pressing again cancels. Cancelling
                // needs the player to afford the buy-back.
                ItemList.BuyButton.GetComponentInChildren<Text>().text = ItemList.SelectedItem.amSalesLimbo ? "CANCEL SALE" : "SELL";
                ItemList.EnableBuy(!ItemList.SelectedItem.amSalesLimbo || ItemList.SelectedItem.myData.CanAfford(myPlayer, CurrentMenuData.Currency));
                break;

            // ---

            case MenuTypes.Buy:             // BUY
                // Buying needs the icon not to be unavailable and the player to afford the price
                // in this menu's currency. Buying is exempt from the hub-only restriction.
                ItemList.BuyButton.GetComponentInChildren<Text>().text = ItemList.SelectedItem.AmUnavailable ? "UNAVAILABLE" : "BUY";
                ItemList.EnableBuy(!ItemList.SelectedItem.AmUnavailable && ItemList.SelectedItem.myData.CanAfford(myPlayer, CurrentMenuData.Currency));
                shouldAdjustForSkins = false;

                // The Alt-to-equip hint follows the button, and PressBuy checks the hint's active
                // state before auto-equipping.
                ItemList.Info_HoldAltEquip.SetActive(ItemList.BuyButton.interactable);
                break;

            // ---

            case MenuTypes.Skills:          // TRAIN SKILL
                ItemList.BuyButton.GetComponentInChildren<Text>().text = ItemList.SelectedItem.AmUnavailable ? "UNAVAILABLE" : "TRAIN SKILL";
                ItemList.EnableBuy(Check_CanBuySkill((Skill_Data)ItemList.SelectedItem.myData));
                break;

            // ---

            case MenuTypes.Workbench:       // ATTACH
                // The selection was already checked at the top of the method, so the else branch
                // is the path that runs.
                if (!ItemList.SelectedItem)
                {
                    ItemList.BuyButton.GetComponentInChildren<Text>().text = "ATTACH";
                    ItemList.EnableBuy(false);
                }
                else
                {
                    Item_Data_RangedWeapon targetedWeapon = myTarget as Item_Data_RangedWeapon;
                    Item_Data_WeaponAddon selectedAddon = ItemList.SelectedItem.myData as Item_Data_WeaponAddon;
                    AddonLocations selectedAddonLocation = Catalog_Weapons.ReturnAddonLocation(targetedWeapon.myAddonConfig, selectedAddon.myAddonType);

                    // The cost is the trade-in difference against the part already in that
                    // location. For example, a 300 part replacing a 120 part needs 180.
                    bool canPurchase = Market_Main.CanAfford(myUser, ReturnTradeInPrice(ItemList.SelectedItem.myData as Item_Data_WeaponAddon));
                    // A part whose type can't be detached, and which is on the weapon now, shows
                    // CAN'T REMOVE.
                    bool displaysRemoveButButIsCantRemove = Catalog_Weapons.PartIsUnattachable(selectedAddon.myAddonType) && targetedWeapon.myAddons.ContainsValue(selectedAddon);

                    // An unequipped part whose location is already filled is a swap.
                    bool trySwap = !ItemList.SelectedItem.amEquipped && targetedWeapon.myAddons.ContainsKey(selectedAddonLocation);
                    ItemList.BuyButton.GetComponentInChildren<Text>().text = (ItemList.SelectedItem.AmUnavailable ? "UNAVAILABLE" :
                                                                              (!ItemList.SelectedItem.amEquipped ? (trySwap ? "SWAP PARTS" : "ATTACH") :
                                                                              (displaysRemoveButButIsCantRemove ? "CAN'T REMOVE" : "REMOVE")));

                    // A part in sales limbo (removed this session) can be re-attached regardless
                    // of cash. Anything else needs the trade-in to be affordable.
                    ItemList.EnableBuy(!(ItemList.SelectedItem.amEquipped && displaysRemoveButButIsCantRemove) && !ItemList.SelectedItem.AmUnavailable && (ItemList.SelectedItem.amSalesLimbo || canPurchase));
                }
                break;

            // ---

            case MenuTypes.Swatches:
                ItemList.BuyButton.GetComponentInChildren<Text>().text = ItemList.SelectedItem.AmUnavailable ? "ALREADY OWNED" : "BUY";
                ItemList.EnableBuy(!ItemList.SelectedItem.AmUnavailable && ItemList.SelectedItem.myData.CanAfford(myUser, CurrentMenuData.Currency));
                // In debug builds these cosmetic tabs are exempt from the hub-only restriction.
                shouldAdjustForSkins = !Debug.isDebugBuild;
                break;

            // ---

            case MenuTypes.Colorizer:       // APPLY TEXT
                ItemList.BuyButton.GetComponentInChildren<Text>().text = ItemList.SelectedItem.AmUnavailable ? "UNAVAILABLE" : "APPLY";
                // Applying needs a non-zero cost from the colour window. An unchanged colour gives
                // a zero cost, which keeps the button off.
                ItemList.EnableBuy(!ItemList.SelectedItem.AmUnavailable && myStats_Color.ReturnCost() > 0);
                shouldAdjustForSkins = !Debug.isDebugBuild;
                break;

            // ---

            case MenuTypes.SkinPicker:      // APPLY TEXT
                ItemList.BuyButton.GetComponentInChildren<Text>().text = "APPLY";
                int cost = myStats_Color.ReturnCost(); bool userTintChanged = !myStats_Color.ColorMatch_Blood() || !myStats_Color.ColorMatch_UserTint();
                // Enabled when the skin differs from the user's current one or either colour was
                // changed, and the first user can afford the colour window's cost.
                ItemList.EnableBuy((userTintChanged || !myUser.IsCurrentSkin(((SkinsData)ItemList.SelectedItem.myData).myCard)) && Market_Main.CanAfford(myPlayer, cost, CurrentMenuData.Currency));
                shouldAdjustForSkins = !Debug.isDebugBuild;
                break;

            // ---

            case MenuTypes.Hairstyles:
                // The equipped hairstyle offers REMOVE, which is always enabled. Others need to be
                // available and affordable.
                ItemList.BuyButton.GetComponentInChildren<Text>().text = ItemList.SelectedItem.AmUnavailable ? "UNAVAILABLE" : (ItemList.SelectedItem.amEquipped ? "REMOVE" : "APPLY");
                ItemList.EnableBuy(ItemList.SelectedItem.amEquipped || (!ItemList.SelectedItem.AmUnavailable && ItemList.SelectedItem.myData.CanAfford(myPlayer, CurrentMenuData.Currency)));
                shouldAdjustForSkins = !Debug.isDebugBuild;
                break;
        }

        // When every item is accessible, nothing is restricted. Otherwise a restricted action is
        // blocked anywhere but the hub.
        shouldAdjustForSkins &= !Market_Main.AllItemsAccessible();
        if (shouldAdjustForSkins && !Stage_Manager.currentStage.AmHub) { ItemList.BuyButton.GetComponentInChildren<Text>().text = "DISABLED"; ItemList.EnableBuy(false); }
    }

    #endregion

    // BUTTON PRESSES -------------------------------------------------------
    #region // Button Presses

    // Re-apply toggle
    private void ReapplyToggle_Tab(ref Toggle inToggle)
    {
        // Clears the stored toggle through the ref before flipping, so Tab_AllPurpose's same-tab
        // guard doesn't ignore the re-fire. For example, ChangeCharacter passes lastTab itself.
        Toggle currentToggle = inToggle;
        inToggle = null;
        // Off then on, so the value-changed event fires even though the toggle was already on.
        currentToggle.isOn = false; currentToggle.isOn = true;
    }
    private void ReapplyToggle_Filter(ref Dictionary<MenuData, Toggle> inToggleDict)
    {
        // If no filter is remembered for this tab, the first core filter is turned on instead.
        if (!inToggleDict[CurrentMenuData]) { ItemList.CoreFilters[0].isOn = true; return; }

        Toggle currentToggle = inToggleDict[CurrentMenuData];
        // Cleared for the same reason as in ReapplyToggle_Tab: Filter_Pressed ignores the toggle
        // that is already remembered.
        inToggleDict[CurrentMenuData] = null;
        currentToggle.isOn = false; currentToggle.isOn = true;
    }

    // Buy Button
    public void PressBuy()
    {
        // Ignored while the item list still has a pending selection frame, so a click that is
        // still selecting an icon doesn't also trigger the action.
        if (ItemList.frame_Select >= 0f) { return; }
        ItemList.ClearGhostAndHighlightItems();
        // Kept in a field because later steps, and PressBuy_PostEvents, need the icon even after
        // the list is resorted or the icon removed.
        selectedIcon = ItemList.SelectedItem;
        DataObject itemToBuy = selectedIcon.myData;

        switch (currentMenuType)
        {
            // --- EQUIPPED

            case MenuTypes.Equipped: Check_Unequip(itemToBuy as Item_Data, true); break;

            // --- STORAGE

            case MenuTypes.Storage:
                // In storage, one button both unequips equipped items and equips stored ones.
                if (selectedIcon.amEquipped) { Check_Unequip(itemToBuy as Item_Data, false); }
                else { Check_Equip(itemToBuy as Item_Data); }
                break;

            // --- SELL

            case MenuTypes.Sell:
                // A sale is reversible until the menu closes: the first press pays the player and
                // moves the item into sales limbo, and a second press charges the same price back
                // and cancels the sale.
                bool isInSalesLimbo = selectedIcon.amSalesLimbo;

                // Cancelling fails with an error sound if the player can't afford the buy-back.
                // Nothing else changes in that case.
                if (isInSalesLimbo && !Market_Main.AttemptPurchase(myPlayer, (itemToBuy as Item_Data).StorePrice(selectedIcon.amStartedOwned, CurrentMenuData.Currency), CurrentMenuData.Currency)) { Audio_Manager.PlaySound_Menu("event:/Menu Sounds/Blips For Squad/ERROR", 1f); return; }
                if (!isInSalesLimbo) { myPlayer.myCash += (itemToBuy as Item_Data).StorePrice(selectedIcon.amStartedOwned, CurrentMenuData.Currency); }
                UpdateCash();
                if (!isInSalesLimbo)
                {
                    // If the item came from purchase limbo (bought this session), selling it takes
                    // it out of the warchest and off the lists at once. Otherwise it waits in
                    // sales limbo until CloseMe.
                    if (selectedIcon.SetLimbo_Purchase(false))
                    {
                        Market_Main.MakePurchase(itemToBuy as Item_Data, null, UserInventory);
                        RemoveItemFromAllListsAndIcons(itemToBuy, selectedIcon);
                    }
                    else { selectedIcon.SetLimbo_Sales(true); }
                }
                else
                { selectedIcon.SetLimbo_Sales(false); }

                UI_ButtonEvents.MenuSound(Audio_Manager.ButtonSounds.BuySell);
                break;

            // --- BUY

            case MenuTypes.Buy:
                if (!Market_Main.AttemptPurchase(myPlayer, (itemToBuy as Item_Data).StorePrice(selectedIcon.amStartedOwned, CurrentMenuData.Currency), CurrentMenuData.Currency)) { Audio_Manager.PlaySound_Menu("event:/Menu Sounds/Blips For Squad/ERROR", 1f); return; }
                // Stores marked DoNotRemoveOnBuy keep their entry and hand over a cloned armour
                // piece or weapon. Otherwise the bought entry itself leaves the shop lists.
                if (BuyablesList.DoNotRemoveOnBuy) { itemToBuy = itemToBuy.AmType_Armor() ? (DataObject)Catalog_Armor.CloneArmor((Item_Data_Armor)itemToBuy) : Catalog_Weapons.CloneWeapon((Item_Data_Held)itemToBuy); }
                else { RemoveItemFromAllListsAndIcons(itemToBuy, selectedIcon); }

                (itemToBuy as Item_Data).RegisterMe();
                // Items bought with any currency other than cash gain the Worthless trait.
                if (CurrentMenuData.Currency != Market_Main.Currency.Cash) { (itemToBuy as Item_Data).myBasicTraits.Add(ItemTraits.Worthless); }
                // Moves the item into the warchest. The stock is passed as the source only when
                // the entry was actually removed from the shop.
                Market_Main.MakePurchase(itemToBuy as Item_Data, UserInventory, BuyablesList.DoNotRemoveOnBuy ? null : BuyablesList);
                UpdateCash();

                ItemList.PurchaseLimbo.Add(itemToBuy);
                UI_ButtonEvents.MenuSound(Audio_Manager.ButtonSounds.BuySell);

                // Holding Alt while the hint is showing equips the purchase right away, then
                // reselects the icon if it still exists.
                if ((Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt)) && ItemList.Info_HoldAltEquip.gameObject.activeSelf) { Check_Equip(itemToBuy as Item_Data); if (selectedIcon) { ItemList.SelectIcon(selectedIcon); } }
                break;

            // --- SKILL TRAINING

            case MenuTypes.Skills:
                if (!Check_CanBuySkill((Skill_Data)itemToBuy)) { Audio_Manager.PlaySound_Menu("event:/Menu Sounds/Blips For Squad/ERROR", 1f); return; }

                // After training, the skill's icon leaves the list and the skill moves from the
                // train list to the owned list, so switching filters shows it in the right place.
                Catalog_Skills.BuySkill(myUser, ((Skill_Data)itemToBuy).myCard, true, true, true, true);
                ItemList.RemoveIcon(selectedIcon);
                ItemList_Filter1.Add(selectedIcon.myData);
                ItemList_Filter2.Remove(selectedIcon.myData);
                for (int i = 0; i < myXPIcons.Count; i++) { myXPIcons[i].UpdateIcon(myUser); }

                // Training can grant attribute increases, so the picker opens at once when any are
                // pending.
                AttributePurchasePopup();

                UI_ButtonEvents.MenuSound(Audio_Manager.ButtonSounds.Learn);
                if (myUser.ReturnMyCombatant() && myUser.ReturnMyCombatant().myHealthUI) { myUser.ReturnMyCombatant().myHealthUI.ValueReset(); }
                break;

            // --- WORKBENCH

            case MenuTypes.Workbench:
                Item_Data_RangedWeapon targetedWeapon = myTarget as Item_Data_RangedWeapon;
                Item_Data_WeaponAddon selectedAddon = itemToBuy as Item_Data_WeaponAddon;
                AddonLocations selectedAddonLocation = Catalog_Weapons.ReturnAddonLocation(targetedWeapon.myAddonConfig, selectedAddon.myAddonType);
                // Attaching charges the trade-in difference against any part already in that
                // location, and the replaced part's icon is marked unequipped.
                if (!selectedIcon.amEquipped)
                {
                    // Cost
                    Item_Data alreadyEquippedAddon = targetedWeapon.myAddons.ContainsKey(selectedAddonLocation) ? targetedWeapon.myAddons[selectedAddonLocation] : null;
                    if (!Market_Main.AttemptPurchase(myPlayer, ReturnTradeInPrice(selectedAddon, alreadyEquippedAddon), CurrentMenuData.Currency)) { Audio_Manager.PlaySound_Menu("event:/Menu Sounds/Blips For Squad/ERROR", 1f); return; }
                    if (alreadyEquippedAddon != null) { targetedWeapon.myAddons[selectedAddonLocation].linkedIcon?.EquipMe(false); }

                    // Equip
                    targetedWeapon.AttachAddon(selectedAddon);
                    // Limbo bookkeeping. A part that was removed this session is taken back out of
                    // SalesLimbo. A new part is added to PurchaseLimbo. A replaced part leaves
                    // PurchaseLimbo if it was bought this session, or else goes into SalesLimbo.
                    if (!ItemList.SalesLimbo.Remove(selectedIcon.myData)) { ItemList.PurchaseLimbo.Add(selectedIcon.myData); }
                    if (alreadyEquippedAddon != null && !ItemList.PurchaseLimbo.Remove(alreadyEquippedAddon)) { ItemList.SalesLimbo.Add(alreadyEquippedAddon); }

                    // Fires once a wand has six or more addon locations filled.
                    if (targetedWeapon.myWeaponCat == WeaponCategories.Wand && targetedWeapon.myAddons.Keys.Count >= 6) { Steam_Achievements.SetAchievement(Steam_Achievements.MPN_Achievements.Free_A_WandComplete); }
                }
                else
                {
                    // Core parts listed on the weapon can't be removed. Returning here skips the
                    // post-events.
                    if (targetedWeapon.addonsCore.Contains(itemToBuy.myCardName)) { return; } // Cannot remove core parts
                    // The refund uses the part's store price without this menu's currency
                    // argument.
                    myPlayer.myCash += (itemToBuy as Item_Data).StorePrice(selectedIcon.amStartedOwned);
                    
                    // Remove
                    targetedWeapon.RemoveAddon(selectedAddonLocation);
                    if (!ItemList.PurchaseLimbo.Remove(selectedIcon.myData)) { ItemList.SalesLimbo.Add(selectedIcon.myData); }
                }
                selectedIcon.EquipMe(!selectedIcon.amEquipped);
                UpdateCash();

                // Apply visuals & stats
                Item_Ranged weaponObject = ((Item_Data)myTarget).myItemObject.amRanged;
                weaponObject.myData.CalculateStats();
                if (weaponObject.myData.myPrice > 0) { weaponObject.myData.SetPrice(); }
                weaponObject.ApplyStats_Ranged();
                weaponObject.UpdateAddonObjects();
                myUser.ReturnMyCombatant().ApplyStartingAmmo();
                weaponObject.ResetAmmo();

                // Show in model
                Dummies[0].myDummyClone.ReturnUsedWeapon(0).LinkedRanged.UpdateAddonObjects();
                if (selectedIcon.amEquipped)
                {
                    GameObject heldItemObject = Dummies[0].myDummyClone.ReturnUsedWeapon(0).LinkedHeld.gameObject;
                    UI_Character.SetLayersToUI(heldItemObject);
                    Dummies[0].SetLights(heldItemObject);
                    
                }
                // Re-seats hands on the preview, since attachments can change the grip.
                Dummies[0].myDummyClone.AssignOffHandTask();
                Dummies[0].myDummyClone.AssignItemHandPivot(0, Item_AnimController.defaultSnapSpeed);

                // Confirm
                
                Audio_Manager.PlaySound("event:/Menu Sounds/Equipment Medium Menu FX", 1.1f);
                Audio_Manager.PlaySound("event:/Menu Sounds/MenuReload", 1f);
                Audio_Manager.PlaySound_Menu("event:/MechanicalFoley/Servo/Servo", 0.6f);

                break;

            // --- COLORIZER

            case MenuTypes.Colorizer:
                // The price comes from the colour window, which also holds the chosen colours that
                // FinishColorizing applies.
                int cost_Colorizer = myStats_Color.ReturnCost();
                if (!Market_Main.AttemptPurchase(myPlayer, cost_Colorizer, CurrentMenuData.Currency)) { Audio_Manager.PlaySound_Menu("event:/Menu Sounds/Blips For Squad/ERROR", 1f); return; }
                UpdateCash();

                Item_Data_Armor armorColorize = itemToBuy as Item_Data_Armor;
                armorColorize.haveBeenTinted = true;

                myStats_Color.FinishColorizing(armorColorize);
                ItemList.ClearGhostAndHighlightItems();
                
                // A spawned armour object refreshes its colours to match the new tint.
                if (armorColorize.myItemObject) { ((Item_Armor)armorColorize.myItemObject).ResetColorsAndAltMaterial(); }

                Audio_Manager.PlaySound("event:/Menu Sounds/Equipment Medium Menu FX", 1.1f);
                Steam_Achievements.SetAchievement(Steam_Achievements.MPN_Achievements.Free_A_UseColorizer);
                break;

            // --- SWATCHES

            case MenuTypes.Swatches:
                // Tokens are spent without checking the result. The button is enabled only when
                // CanAfford passes (see Format_BuyButton).
                Market_Main.SpendCurrency(myPlayer, ((SwatchData)itemToBuy).myCard.TokenCost, Market_Main.Currency.Tokens);
                UpdateCash();

                // Owning a swatch means its card name is in the career list. Tab_Swatches marks
                // such names unavailable.
                Game_Manager.currentCareer.myColorSwatches.Add(itemToBuy.myCardName);
                selectedIcon.ToggleAvailable(false);
                UI_ButtonEvents.MenuSound(Audio_Manager.ButtonSounds.BuySell);
                break;

            // --- SKIN PICKER

            case MenuTypes.SkinPicker:
                Market_Main.SpendCurrency(myPlayer, myStats_Color.ReturnCost(), Market_Main.Currency.Tokens);
                UpdateCash();

                myUser.ApplySkin(((SkinsData)itemToBuy).myCard);
                myStats_Color.FinishColorizing(myUser);
                // The skin goes to both the character data and any live combatant, whose body part
                // colours are then swapped to match.
                if (myUser.ReturnMyCombatant()) { myUser.ReturnMyCombatant().ApplySkin(((SkinsData)itemToBuy).myCard); Part_BodyPart.SwapAllColors(myUser.ReturnMyCombatant()); }

                // Only one skin can be current, so every equipped icon is cleared before the
                // chosen one is marked.
                foreach (DataObject delta in ItemList.EquippedItems) { if (delta.linkedIcon) delta.linkedIcon.amEquipped = false; }
                ItemList.EquippedItems.Clear();
                selectedIcon.EquipMe(true);

                Audio_Manager.PlaySound_Menu("event:/Combat/Bloody/NeckBreak", 1f);
                Audio_Manager.PlaySound_Menu("event:/Combat/Bloody/Squish", 1f);
                Steam_Achievements.SetAchievement(Steam_Achievements.MPN_Achievements.Free_A_UseMirror);
                break;

            // --- HAIRSTYLES

            case MenuTypes.Hairstyles:
                // Removing the current hairstyle is free. Applying a new one must be paid first.
                if (!selectedIcon.amEquipped && !Market_Main.AttemptPurchase(myPlayer, (itemToBuy as Item_Data).StorePrice(selectedIcon.amStartedOwned, CurrentMenuData.Currency), CurrentMenuData.Currency)) { Audio_Manager.PlaySound_Menu("event:/Menu Sounds/Blips For Squad/ERROR", 1f); return; }

                if (selectedIcon.amEquipped)
                {
                    // Removal clears hair from the preview, the character data and any live
                    // combatant.
                    Dummies[0].myDummyClone.DespawnArmor(Catalog_Armor.ArmorSlots.Hair);
                    myUser.RemoveArmor(Catalog_Armor.ArmorSlots.Hair);
                    if (myUser.ReturnMyCombatant()) { myUser.ReturnMyCombatant().DespawnArmor(Catalog_Armor.ArmorSlots.Hair); }
                    selectedIcon.EquipMe(false);
                }
                else
                {
                    foreach (DataObject delta in ItemList.EquippedItems) { if (delta.linkedIcon) delta.linkedIcon.amEquipped = false; }
                    ItemList.EquippedItems.Clear();
                    // The preview gets a clone, so the store entry itself is never worn.
                    Dummies[0].EquipArmor(Catalog_Armor.CloneArmor((Item_Data_Armor)itemToBuy));
                    selectedIcon.EquipMe(true);
                }
                UpdateCash();

                Audio_Manager.PlaySound("event:/Combat/Melee/PowerTools/Chainsaw/PN2ChainsawSwing", 0.9f);
                UI_ButtonEvents.MenuSound(Audio_Manager.ButtonSounds.BuySell, 0.7f);
                break;
        }

        PressBuy_PostEvents();
    }
    // Post-Button Effects
    private void PressBuy_PostEvents()
    {
        SellerReact();
        Format_BuyButton();
        // Full stat and encumbrance re-application runs only where the action could change the
        // user's own loadout or stats, so it is skipped for Buy, Sell, SkinPicker, Swatches and
        // Workbench.
        if (myUser.ReturnMyCombatant() && currentMenuType != MenuTypes.Buy && currentMenuType != MenuTypes.Sell && currentMenuType != MenuTypes.SkinPicker && currentMenuType != MenuTypes.Swatches && currentMenuType != MenuTypes.Workbench)
        {
            myUser.ReturnMyCombatant().ApplyAllStats();
            myUser.ReturnMyCombatant().myType_Character.ApplyArmorEncumbranceStats();
        }
        myStats_Char.Refresh();
        ItemList.SortIcons();
        ItemList.ResetIconColors();
        // Clears the UI focus so keyboard or controller input doesn't stay on the pressed button.
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
        // Reselects only when the list's selection is still the icon acted on. An icon removed by
        // the action is left unselected.
        if (selectedIcon == ItemList.SelectedItem) { ItemList.SelectIcon(selectedIcon); }
    }

    // Price of selling current item when trying to buy new item
    private int ReturnTradeInPrice(Item_Data_WeaponAddon selectedAddon)
    {
        // Finds the location the selected part would occupy on the target weapon and whatever part
        // sits there now, then defers to the two-item overload.
        AddonLocations selectedAddonLocation = Catalog_Weapons.ReturnAddonLocation((myTarget as Item_Data_RangedWeapon).myAddonConfig, selectedAddon.myAddonType);
        Item_Data_WeaponAddon alreadyEquippedAddon = (myTarget as Item_Data_RangedWeapon).myAddons.ContainsKey(selectedAddonLocation) ? ((Item_Data_RangedWeapon)myTarget).myAddons[selectedAddonLocation] : null;
        return ReturnTradeInPrice(selectedAddon, alreadyEquippedAddon);
    }
    // By items themselves
    private int ReturnTradeInPrice(Item_Data selectedItem, Item_Data currentItem)
    { return selectedItem.StorePrice(selectedItem.linkedIcon.amStartedOwned, CurrentMenuData.Currency) - (currentItem == null ? 0 : currentItem.StorePrice(currentItem.linkedIcon.amStartedOwned, CurrentMenuData.Currency)); }

    #endregion
     
    // PRIVATE FUCTIONS ----------------------------------------------------
    #region // Private Functions

    // Seller React
    private void SellerReact()
    {
        // Needs a vendor dummy and at least one reaction clip, or nothing plays.
        if (!Dummies[1].myDummyClone || SellerReactions.Count == 0) { return; }

        Dummies[1].myDummyClone.PlayAsEmote(SellerReactions.RandomElement());

        // Talk Anim
        if (PriteVan.RealTimerFrameReached(frame_LastVendorTalk, TimeBetweenVendorSpeak) && !Dummies[1].myDummyClone.VoiceAlreadyPlaying())
        {
            Dummies[1].myDummyClone.PlayVoice_Narration(currentMenuType == MenuTypes.Buy ? VoiceTypes.Buy : (currentMenuType == MenuTypes.Sell ? VoiceTypes.Sell : VoiceTypes.Affirmative));
            frame_LastVendorTalk = Game_Manager.timeInSceneReal;
        }
    }

    #endregion
     
    // BUTTON EVENTS -------------------------------------------------------
    #region // Events

    // Equip/Drop Item
    private void Check_Equip(Item_Data inItem)
    {
        // --- Checker
        if (inItem.AmType_Weapon())
        {
            // True only for ranged weapons that use the grenade slot. Those go to the thrown slot,
            // and -1 marks that no hand is used.
            bool isRanged = inItem.AmType_Ranged() && ((Item_Data_RangedWeapon)inItem).amGrenadeSlot;
            // Shift puts the weapon in the off hand, but only if the preview already holds
            // something in hand 0. Ctrl picks the second hip slot unless the weapon has NoStow.
            int handToEquipTo = isRanged ? -1 : (((Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) && Dummies[0].myDummyClone.ReturnHeld_Item(0))) ? 1 : 0;
            int hipToEquipTo = ((Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)) && !((Item_Data_Held)inItem).myWeaponTraits.Contains(WeaponTraits.NoStow)) ? 1 : 0;

            // A live combatant that can't collect into the chosen slot blocks the equip with an
            // error.
            if (myUser.ReturnMyCombatant() && !myUser.ReturnMyCombatant().CanCollectItem(hipToEquipTo)) { Audio_Manager.PlaySound_Menu("event:/Menu Sounds/Blips For Squad/ERROR", 1f); return; }

            // HoldInOffHand forces the off hand. Otherwise a Shift request falls back to hand 0
            // when the main hand is busy and the off hand can't take this weapon.
            if (((Item_Data_Held)inItem).myWeaponTraits.Contains(WeaponTraits.HoldInOffHand)) { handToEquipTo = 1; }
            else if (handToEquipTo == 1 && Dummies[0].myDummyClone.AmHoldItem(0) && !Dummies[0].myDummyClone.myData.ReturnCanPickupOffhand((Item_Data_Held)inItem, hipToEquipTo)) { handToEquipTo = 0; }

            if (inItem.myItemObject) { inItem.myItemObject.DeSpawn(); }
            if (!Arena_Manager.IsCommittedWeapon(inItem)) { myUser.SetDefaultAmmo((Item_Data_Held)inItem); }

            // Equipping returns whatever it pushed out of the slot or hand. A thrown equip is
            // wrapped in a one-element array so both paths share the loop below.
            Item_Data_Held[] unequippedItems = isRanged ? (new Item_Data_RangedWeapon[1] { Dummies[0].EquipThrown((Item_Data_RangedWeapon)inItem, false) }) : Dummies[0].EquipItem((Item_Data_Held)inItem, hipToEquipTo, handToEquipTo);

            inItem.ApplyDataToMyWeaponObject();
            // Displaced items that are registered go back to storage, and unregistered ones are
            // dropped. The item being equipped is skipped if it shows up in the result.
            for (int i = 0; i < unequippedItems.Length; i++) { if (unequippedItems[i] != null && unequippedItems[i] != inItem) { if (unequippedItems[i].amRegistered) { UnequipAction((Item_Data)unequippedItems[i]); } else { DropAction((Item_Data)unequippedItems[i]); } } }
            if (inItem.linkedIcon) { inItem.linkedIcon.EquipMe(true); }
            Audio_Manager.PlaySound(Weapon_Stats.ReturnSound(((Item_Held)inItem.myDummyItem).myStats, WeaponSounds.Equip), 0.7f);
        }
        else if (inItem.AmType_Armor())
        {
            // Armour is equipped first and then checked. If the displaced piece can't be
            // unequipped or would be destroyed by it, the popup explains why and the displaced
            // piece is equipped back.
            Item_Data_Armor unequippedArmor = Dummies[0].EquipArmor((Item_Data_Armor)inItem, false);
            if (unequippedArmor != null && (unequippedArmor.ReturnDestroyOnUnequip() || !unequippedArmor.CanUnequip()))
            {
                Audio_Manager.PlaySound_Menu("event:/Menu Sounds/Blips For Squad/ERROR", 1f);
                // The message depends on which rule blocked the swap. An item that can't be
                // unequipped is checked first.
                string warning = !unequippedArmor.CanUnequip() ?   "Looks like that slot is taken by an item\n" +
                                                                   "this character cannot unequip."          :

                                                                   "Looks like that slot is taken by an item\n" +
                                                                   "this character doesn't want to drop.\n" +
                                                                         "\nUnequip the <color=red>" + unequippedArmor.ReturnMenuIconName() + "</color> first.";

                UI_MenuButtons.NewMenu(
                    new List<string> { "Whoops!" , warning },
                    null,
                    new List<UI_MenuButtons.ButtonInfo> { new UI_MenuButtons.ButtonInfo("Darn") }
                );
                unequippedArmor = Dummies[0].EquipArmor(unequippedArmor);
            }
            else
            {
                // Allow item swap if unequipping is allowed
                if (unequippedArmor != null && unequippedArmor != inItem)
                { if (unequippedArmor.amRegistered) { UnequipAction(unequippedArmor); } else { DropAction(unequippedArmor); } }

                if (inItem.linkedIcon) { inItem.linkedIcon.EquipMe(true); }
            }

            Audio_Manager.PlaySound("event:/Menu Sounds/Equipment Medium Menu FX", 1.1f);
        }
    }
    // Unequip Item
    private void Check_Unequip(Item_Data inItem, bool amDrop)
    {
        // Unregistered items are always dropped rather than stored, but only items that can go to
        // the floor are ever dropped. For example, an unregistered item that can't drop ends with
        // amDrop false and is unequipped.
        amDrop |= !inItem.amRegistered;
        amDrop &= inItem.CanDropToFloor();

        // --- Destroy On Unequip
        if (inItem.ReturnDestroyOnUnequip())
        {
            Audio_Manager.PlaySound_Menu("event:/Menu Sounds/Blips For Squad/ERROR", 1f);

            string reason = !inItem.amRegistered ? "This <color=red>" + inItem.ReturnMenuIconName() + "</color> is unregistered, and kinda junky if you ask me."
                                                 : myUser.ReturnFirstName() + " is very attached to the <color=red>" + inItem.ReturnMenuIconName() + "</color>." +
                                                   "\nThey'd rather no one have it than give it up.";

            UI_MenuButtons.NewMenu(
                new List<string> { "Destroy Equipment?" , reason + "\n\nUnequipping this piece of equipment\n will destroy it. Are you sure?" },
                null,
                new List<UI_MenuButtons.ButtonInfo> { new UI_MenuButtons.ButtonInfo("Yes", amDrop ? new UI_MenuButtons.ButtonAction(DropAction) : new UI_MenuButtons.ButtonAction(UnequipAction)), new UI_MenuButtons.ButtonInfo("Cancel") }
            );
            return;
        }

        // --- Equipped
        if (amDrop) { DropAction(inItem); } else { UnequipAction(inItem); }
    }
    // Unequip Actions
    private bool UnequipAction()
    { if (UnequipAction((Item_Data)ItemList.SelectedItem.myData)) { myStats_Char.Refresh(); return true; } return false; }
    private bool DropAction()
    { if (DropAction((Item_Data)ItemList.SelectedItem.myData)) { myStats_Char.Refresh(); return true; } return false; }
    private bool UnequipAction(Item_Data inItem)
    {
        if (inItem.AmType_Weapon())
        {
            // A weapon is found by slot and hand. A slot of -1 means it isn't held, and then it is
            // only removed if it is the thrown item. Data is pulled from the weapon object before
            // unequipping.
            Char_Data.ItemSlot itemSlot = myUser.ReturnItemSlot((Item_Data_Held)inItem);
            inItem.GetDataFromMyWeaponObject();
            if (itemSlot.slot > -1) { Dummies[0].UnequipItem(itemSlot.slot, itemSlot.hand); }
            else if (myUser.ReturnAmHeldThrowable(inItem)) { Dummies[0].UnequipThrown(); }
            Audio_Manager.PlaySound("event:/Menu Sounds/Equipment Light Menu FX", 1.1f);
            UI_ButtonEvents.MenuSound(Audio_Manager.ButtonSounds.Equip);

        }
        else if (inItem.AmType_Armor())
        {
            // Armour is taken off only if it is actually the piece in its slot.
            if (myUser.ReturnArmor(((Item_Data_Armor)inItem).myArmorSlot) == inItem)
            { Dummies[0].UnequipArmor(((Item_Data_Armor)inItem).myArmorSlot); }
            Audio_Manager.PlaySound("event:/Menu Sounds/Equipment Medium Menu FX", 1.1f);
            UI_ButtonEvents.MenuSound(Audio_Manager.ButtonSounds.Equip);
        }
        // Items destroyed on unequip are deleted from the warchest and every list after removal,
        // and the post-events run here because PressBuy may not reach them for this item.
        if (inItem.ReturnDestroyOnUnequip())
        {
            UserInventory.RemoveItem(inItem);
            UI_ButtonEvents.MenuSound(Audio_Manager.ButtonSounds.Equip);
            Audio_Manager.PlaySound_Menu("event:/Combat/Executions/ExectionGore", 1f);
            RemoveItemFromAllListsAndIcons(inItem);
            PressBuy_PostEvents();
        }
        if (inItem.linkedIcon) { inItem.linkedIcon.EquipMe(false); }
        return true;
    }
    private void RemoveItemFromAllListsAndIcons(DataObject inItem)
    {
        // Uses the item's own icon. PressBuy passes the icon explicitly where it has it.
        RemoveItemFromAllListsAndIcons(inItem, inItem.linkedIcon);
    }
    private void RemoveItemFromAllListsAndIcons(DataObject inItem, UI_ItemIcon inIcon)
    {
        // Removes the item from the master list and both filter lists as well as the visible
        // icons, so a later filter switch can't bring it back.
        ItemMasterList.Remove(inItem);
        ItemList_Filter1.Remove(inItem);
        ItemList_Filter2.Remove(inItem);
        ItemList.RemoveIcon(inIcon);
    }
    private bool DropAction(Item_Data inItem)
    {
        // Only weapons can be dropped. False tells the popup callback that nothing happened.
        if (!inItem.AmType_Weapon()) { return false; }

        Char_Data.ItemSlot itemSlot = myUser.ReturnItemSlot((Item_Data_Held)inItem);
        // A held throwable is destroyed on the preview, and the live combatant drops it. Otherwise
        // a weapon found in a slot is destroyed from that hand and dropped by the combatant.
        if (inItem.AmType_Thrown() && Dummies[0].myData.ReturnAmHeldThrowable(inItem)) { Dummies[0].myDummyClone.DestroyThrown(); if (Dummies[0].myRealWorldCombatant) { Dummies[0].myRealWorldCombatant.DropThrowable(); } }
        else if (itemSlot.slot >= 0) { Dummies[0].myDummyClone.DestroyHeld(itemSlot.slot, itemSlot.hand); if (Dummies[0].myRealWorldCombatant) { Dummies[0].myRealWorldCombatant.DropHeld((Item_Held)inItem.myItemObject); } }
        UI_ButtonEvents.MenuSound(Audio_Manager.ButtonSounds.Equip);
        Audio_Manager.PlaySound(Weapon_Stats.ReturnSound(((Item_Held)inItem.myDummyItem).myStats, WeaponSounds.Stow), 0.7f);
        RemoveItemFromAllListsAndIcons(inItem);
        return true;
    }

    #endregion

    // OTHER ----------------------------------------------------------
    #region // Other

    // Cash
    private void UpdateCash()
    {
        // Shows the first user's cash. When items are free, it shows UNLIMITED, or nothing when
        // everything is also accessible.
        Cash.text = TextFormatter.ConvertToDollars(myPlayer.myCash, true);
        if (Market_Main.AllItemsFree()) { Cash.text = Market_Main.AllItemsAccessible() ? "" : "UNLIMITED"; }

        TokenIcon.gameObject.SetActive(true);
        Tokens.gameObject.SetActive(true);
        // Tokens show when the menu trades in tokens, or when its currency isn't cash and the
        // career has had a token before or the viewed user holds some. The count shown is the
        // first user's.
        if (CurrentMenuData.Currency == Market_Main.Currency.Tokens || CurrentMenuData.Currency != Market_Main.Currency.Cash && (Game_Manager.currentCareer.Token_GotFirstOne || myUser.myTokens > 0))
        { Tokens.text = "<size=38>x </size>" + myPlayer.myTokens; }
        else
        { TokenIcon.gameObject.SetActive(false); Tokens.gameObject.SetActive(false); }
    }

    // Attribute Increases -------------------------
    #region // Attribute Increases

    // Levelup !
    public void AttributePurchasePopup()
    {
        // Only the first pending increase is offered. Each pick in Event_ClickAddAttribute reopens
        // the picker for the next one until the list is empty.
        if (myUser.pendingAttributeIncrease == null || myUser.pendingAttributeIncrease.Count == 0) { return; }
        SetBuyAttributeButton(false);
        AttribBuyMenu.CreateButtons(myUser.pendingAttributeIncrease[0], myUser);
    }
    public void Event_OpenAttributePopup()
    {
        // Assumes the pending list exists, unlike AttributePurchasePopup, which also accepts null.
        if (myUser.pendingAttributeIncrease.Count == 0) { return; }
        AttributePurchasePopup();
        UI_ButtonEvents.MenuSound(Audio_Manager.ButtonSounds.Learn);
    }
    public void Event_ClickAddAttribute(Button inButton)
    {
        // Applies the chosen attribute and closes the picker, then opens the next pending one or
        // hides the add button.
        AttribBuyMenu.ClickButton(inButton);
        myStats_Char.Refresh();
        if (myUser.pendingAttributeIncrease.Count > 0) { AttributePurchasePopup(); } else { SetBuyAttributeButton(false); }
        UI_ButtonEvents.MenuSound(Audio_Manager.ButtonSounds.Learn);
    }
    private void SetBuyAttributeButton(bool amOn)
    {
        // The add-attribute button and the level display swap places.
        myStats_Char.AddAttribute.gameObject.SetActive(amOn);
        myStats_Char.valueLevel.transform.parent.gameObject.SetActive(!amOn);
    }

    #endregion

    // STATS

    // Have Skill
    private bool Check_CanBuySkill(Skill_Data inSkill)
    { return Game_Manager.currentCareer.chars_Core.Contains(myUser) && inSkill.CanAfford(myUser) && !ItemList.SelectedItem.AmUnavailable && !myUser.mySkills.Contains(inSkill.mySkill) && !myUser.mySpecialTraits.Contains(inSkill.mySkill); }

    #region // Buttons ------------------------------------------

    // GENERAL

    private bool Filter_Pressed(Toggle inToggle)
    {
        // Ignores the off half of a toggle change and a re-press of the filter already remembered
        // for this tab. Both ReapplyToggle methods clear the memory to get past this guard.
        if (!inToggle.isOn || inToggle == lastFilter_ByTab[CurrentMenuData]) { return false; }
        lastFilter_ByTab[CurrentMenuData] = inToggle;

        // All four filter panels are hidden first. Each filter method then shows only the panel it
        // needs.
        ItemList.Filters[0].SetActive(false);
        ItemList.Filters[1].SetActive(false);
        ItemList.Filters[2].SetActive(false);
        ItemList.Filters[3].SetActive(false);

        if (CanPlayMenuSound()) { UI_ButtonEvents.MenuSound(Audio_Manager.ButtonSounds.Main); }
        frame_LastChangeTab = UnityEngine.Time.frameCount;

        return true;
    }

    // Filters
    public void Filter_Group1(Toggle inToggle)
    {
        // The first filter uses list 1: owned items, weapons or owned skills, depending on the
        // menu type.
        if (!Filter_Pressed(inToggle)) { return; }
        ref_ItemList_Current = ItemList_Filter1;
        switch (currentMenuType)
        {
            case MenuTypes.Skills:      Filter_SkillsOwned(inToggle); break;
            case MenuTypes.Workbench:   Filter_ModWeapons(inToggle); break;
            case MenuTypes.Colorizer:   Filter_ColorPicker(inToggle); break;
            case MenuTypes.Swatches:    Filter_Swatches(inToggle, 0); break;
            case MenuTypes.SkinPicker:  Filter_SkinPicker(inToggle, 0); break;
            case MenuTypes.Hairstyles:  Filter_Hairstyles(inToggle); break;
            default:                    Filter_InvWeapons(inToggle); break;
        }
    }
    public void Filter_Group2(Toggle inToggle)
    {
        if (!Filter_Pressed(inToggle)) { return; }

        // The second filter uses list 2: armour or skills to train. Workbench, Colorizer,
        // SkinPicker and Hairstyles show the same list from either button.
        ref_ItemList_Current = ItemList_Filter2;
        switch (currentMenuType)
        {
            case MenuTypes.Skills:      Filter_SkillsAll(inToggle); break;
            case MenuTypes.Workbench:   Filter_ModWeapons(inToggle); break;
            case MenuTypes.Colorizer:   Filter_ColorPicker(inToggle); break;
            case MenuTypes.Swatches:    Filter_Swatches(inToggle, 1); break;
            case MenuTypes.SkinPicker:  Filter_SkinPicker(inToggle, 0); break;
            case MenuTypes.Hairstyles:  Filter_Hairstyles(inToggle); break;
            default:                    Filter_InvArmor(inToggle); break;
        }
    }

    // Actual Filters
    private void Filter_InvWeapons(Toggle inToggle)
    {
        myStats_Items[0].CloseMe();
        myStats_Items[1].CloseMe();
        ItemList.currentChecker = ItemList.ToggleCheck_WeaponType;
        ItemList.Filters[0].SetActive(true);
        // Prices show only in buy and sell tabs. The icon formatter is the buy one only on the Buy
        // tab.
        ItemList.NoPriceShown = !(currentMenuType == MenuTypes.Buy || currentMenuType == MenuTypes.Sell);
        ItemList.PopulateList(ItemList_Filter1, myUser, new System.Action(SelectIcon_Item), currentMenuType == MenuTypes.Buy ? new UI_ItemList.FormatIconAction(FormatIcon_BuyItem) : new UI_ItemList.FormatIconAction(FormatIcon_OwnedItem));
    }
    private void Filter_InvArmor(Toggle inToggle)
    {
        myStats_Items[0].CloseMe();
        myStats_Items[1].CloseMe();
        ItemList.currentChecker = ItemList.ToggleCheck_ArmorType;
        ItemList.Filters[1].SetActive(true);
        ItemList.NoPriceShown = !(currentMenuType == MenuTypes.Buy || currentMenuType == MenuTypes.Sell);
        ItemList.PopulateList(ItemList_Filter2, myUser, new System.Action(SelectIcon_Item), currentMenuType == MenuTypes.Buy ? new UI_ItemList.FormatIconAction(FormatIcon_BuyItem) : new UI_ItemList.FormatIconAction(FormatIcon_OwnedItem));
    }
    private void Filter_Swatches(Toggle inToggle, int inFilter)
    {
        myStats_Items[0].CloseMe();
        myStats_Items[1].CloseMe();
        myStats_Color.CloseMe();
        ItemList.NoPriceShown = false;
        // The first swatch filter lists colour swatches and selects with the swatch window. The
        // second lists every entry that isn't a swatch and selects like a normal item.
        ItemList.PopulateList(ItemMasterList.FindAll(delegate (DataObject o) { return o.AmType_ColorSwatch() == (inFilter == 0); }), myUser, inFilter == 0 ? new System.Action(SelectIcon_BuySwatch) : new System.Action(SelectIcon_Item), new UI_ItemList.FormatIconAction(FormatIcon_BuyItem));
    }

    // SKILLS

    private void Filter_SkillsOwned(Toggle inToggle)
    {
        myStats_Skills.CloseMe();
        ItemList.currentChecker = ItemList.ToggleCheck_Skill;
        ItemList.Filters[2].SetActive(true);
        // Owned skills hide prices, and the train list shows them.
        ItemList.NoPriceShown = true;
        ItemList.PopulateList(ItemList_Filter1, myUser, new System.Action(SelectIcon_Skill), new UI_ItemList.FormatIconAction(FormatIcon_OwnedSkill));
    }
    private void Filter_SkillsAll(Toggle inToggle)
    {
        myStats_Skills.CloseMe();
        ItemList.currentChecker = ItemList.ToggleCheck_Skill;
        ItemList.Filters[2].SetActive(true);
        ItemList.NoPriceShown = false;
        ItemList.PopulateList(ItemList_Filter2, myUser, new System.Action(SelectIcon_Skill), new UI_ItemList.FormatIconAction(FormatIcon_BuySkill));
    }

    // WORKBENCH

    private void Filter_ModWeapons(Toggle inToggle)
    {
        myStats_Items[0].CloseMe();
        myStats_Items[1].CloseMe();
        ItemList.currentChecker = ItemList.ToggleCheck_Addons;
        ItemList.Filters[3].SetActive(true);
        ItemList.NoPriceShown = false;
        // Workbench lists the whole master list, attached and available parts alike, priced by
        // trade-in in FormatIcon_Mod.
        ItemList.PopulateList(ItemMasterList, myUser, new System.Action(SelectIcon_WeaponAddon), new UI_ItemList.FormatIconAction(FormatIcon_Mod));
    }

    // COLORIZER

    private void Filter_ColorPicker(Toggle inToggle)
    {
        myStats_Color.CloseMe();
        ItemList.currentChecker = ItemList.ToggleCheck_ArmorType;
        ItemList.Filters[1].SetActive(true);
        // Armour appears without prices. The colour window supplies the cost when an item is
        // selected.
        ItemList.NoPriceShown = true;
        ItemList.PopulateList(ItemMasterList, myUser, new System.Action(SelectIcon_ColorPicker), new UI_ItemList.FormatIconAction(FormatIcon_ColorPicker));
    }

    // SKIN PICKER

    private void Filter_SkinPicker(Toggle inToggle, int inFilter)
    {
        myStats_Items[0].CloseMe();
        myStats_Items[1].CloseMe();
        myStats_Color.CloseMe();
        ItemList.currentChecker = ItemList.ToggleCheck_SkinPicker;
        ItemList.NoPriceShown = false;
        ItemList.PopulateList(ItemMasterList, myUser, new System.Action(SelectIcon_Skin), new UI_ItemList.FormatIconAction(FormatIcon_Skin));
    }

    // HAIRSTYLES
    private void Filter_Hairstyles(Toggle inToggle)
    {
        myStats_Items[0].CloseMe();
        myStats_Items[1].CloseMe();
        // Hair uses the owned-item formatter and keeps the previous item checker.
        ItemList.PopulateList(ItemMasterList, myUser, new System.Action(SelectIcon_Hairstyles), new UI_ItemList.FormatIconAction(FormatIcon_OwnedItem));
    }

    // TABS

    public void Tab_EXIT(Toggle inToggle) 
    {
        CloseMe();
    }
    public void Tab_AllPurpose(Toggle inToggle)
    {
        // Reacts only when a tab turns on and differs from the last one, since deselecting the old
        // tab fires the same event.
        if (!inToggle.isOn || inToggle == lastTab) { return; }
        lastTab = inToggle;

        CurrentMenuData = inToggle.GetComponent<TabInfo>().linkedMenuData;
        currentMenuType = CurrentMenuData.Type;

        // Clears the per-tab state before the type-specific builder refills it. StartedOwned isn't
        // cleared, so owned marks build up across tabs.
        ItemMasterList.Clear();
        ItemList.StartUnavailable.Clear();
        ItemList.EquippedItems.Clear();
        ItemList.SelectedItem = null;
        switch (currentMenuType)
        {
            case MenuTypes.Equipped:    Tab_Equipped(); break;
            case MenuTypes.Storage:     Tab_Inventory(); break;
            case MenuTypes.Buy:         Tab_Buy(); break;
            case MenuTypes.Sell:        Tab_Sell(); break;
            case MenuTypes.Skills:      Tab_Skills(); break;
            case MenuTypes.Workbench:   Tab_WeaponAddons(); break;
            case MenuTypes.Colorizer:   Tab_ColorPicker(); break;
            case MenuTypes.Swatches:    Tab_Swatches(); break;
            case MenuTypes.SkinPicker:  Tab_SkinPicker(); break;
            case MenuTypes.Hairstyles:  Tab_Hairstyles(); break;
        }

        if (CanPlayMenuSound()) { UI_ButtonEvents.MenuSound(Audio_Manager.ButtonSounds.Main); }
        frame_LastChangeTab = UnityEngine.Time.frameCount;
        FormatMenu(currentMenuType);
    }

    private void Tab_Equipped()
    {
        // Both lists come from what the user is wearing and holding, split into weapons and
        // armour.
        ItemList.EquippedItems.UnionWith(myUser.ReturnAllEquippedAndWornItems(true));
        ItemMasterList.AddRange(ItemList.EquippedItems);
        ItemList.StartedOwned.UnionWith(ItemMasterList);
        ItemList_Filter1 = ItemMasterList.FindAll(delegate (DataObject o) { return o.AmType_Weapon(); });
        ItemList_Filter2 = ItemMasterList.FindAll(delegate (DataObject o) { return o.AmType_Armor(); });
    }
    private void Tab_Inventory()
    {
        ItemMasterList.AddRange(UserInventory.myItems);
        ItemList.EquippedItems.UnionWith(myUser.ReturnAllEquippedAndWornItems(true));
        ItemMasterList.AddRange(ItemList.EquippedItems);
        ItemList.StartedOwned.UnionWith(ItemMasterList);
        // Weapons already spent in the arena, and items this user can't equip, start unavailable.
        ItemList.StartUnavailable.UnionWith(Arena_Manager.ReturnSpentWeapons());
        ItemList.StartUnavailable.UnionWith(ItemMasterList.FindAll(delegate(DataObject o) { return !o.CanEquip(myUser); }));
        ItemList_Filter1 = ItemMasterList.FindAll(delegate (DataObject o) { return o.AmType_Weapon(); });
        ItemList_Filter2 = ItemMasterList.FindAll(delegate (DataObject o) { return o.AmType_Armor(); });
    }
    private void Tab_Buy()
    {
        ItemMasterList.AddRange(BuyablesList.myContents);
        // With tier enforcement, until the career reaches the mode's highest tier, items above the
        // career's tier start unavailable. Black-market items are exempt.
        if (BuyablesList.EnforceTier && Game_Manager.currentCareer.highestTier < StatCard_Stage.ReturnHighestTier(Game_Manager.currentCareer.careerGameMode)) { ItemList.StartUnavailable.UnionWith(ItemMasterList.FindAll(delegate (DataObject o) { return ((Item_Data)o).myCard.ForSale != StatCard_Item.Store.Blackmarket && !o.CanBuyByTier(Game_Manager.currentCareer); })); }

        ItemList_Filter1 = ItemMasterList.FindAll(delegate (DataObject o) { return o.AmType_Weapon(); });
        ItemList_Filter2 = ItemMasterList.FindAll(delegate (DataObject o) { return o.AmType_Armor(); });
    }
    private void Tab_Sell()
    {
        ItemMasterList.AddRange(UserInventory.myItems);
        ItemList_Filter1 = ItemMasterList.FindAll(delegate (DataObject o) { return o.AmType_Weapon(); });
        ItemList_Filter2 = ItemMasterList.FindAll(delegate (DataObject o) { return o.AmType_Armor(); });
    }
    private void Tab_Skills()
    {
        // The four XP displays (unarmed, melee, ranged, acrobatic) are created on the first visit
        // and updated on every visit.
        if (myXPIcons.Count == 0)
        { foreach (XP.Types delta in new List<XP.Types> { XP.Types.Unarmed, XP.Types.Melee, XP.Types.Ranged, XP.Types.Acrobatic }) { myXPIcons.Add(XPIcon.NewIcon(delta, Prefab_XP)); } }

        for (int i = 0; i < myXPIcons.Count; i++) { myXPIcons[i].UpdateIcon(myUser); }

        ItemMasterList.AddRange(Catalog_Skills.allSkills);
        // Special traits are added as skill entries built from their origin skill, so they appear
        // alongside the catalogue.
        foreach (SkillsList delta in myUser.mySpecialTraits) { ItemMasterList.Add(new Skill_Data(Catalog_Skills.ReturnOriginSkill(delta))); }
        // Skills whose prerequisite state is Have go to the owned list, and every other skill goes
        // to the train list.
        ItemList_Filter1 = ItemMasterList.FindAll(delegate (DataObject o) { return o.AmType_Skill() && Catalog_Skills.ReturnHaveSkillPrereq(((Skill_Data)o).myCard, myUser) == UI_Skills.SkillIcon.StepsOfOwnership.Have; });
        ItemList_Filter2 = ItemMasterList.FindAll(delegate (DataObject o) { return o.AmType_Skill() && Catalog_Skills.ReturnHaveSkillPrereq(((Skill_Data)o).myCard, myUser) != UI_Skills.SkillIcon.StepsOfOwnership.Have; });
    }
    private void Tab_WeaponAddons()
    {
        HashSet<StatCard_WeaponAddon> availableAddons = new HashSet<StatCard_WeaponAddon>();

        // With the Tinkerer origin trait, every addon under tier 100 that fits a valid location on
        // this weapon and lacks NoTinkerer is offered. Otherwise only the weapon card's own addon
        // list is offered.
        if (Career_Data.HaveOriginTrait(SkillsList.Tinkerer))
        {
            HashSet<AddonLocations> validLocations = Catalog_Weapons.AllowedLocations(myTarget as Item_Data_RangedWeapon);
            availableAddons.UnionWith(new List<StatCard_WeaponAddon>(StatCard_Base.ReturnAllAddons()).FindAll(delegate (StatCard_WeaponAddon o) { return o.Tier < 100 && validLocations.Contains(Catalog_Weapons.ReturnAddonLocation(((Item_Data_RangedWeapon)myTarget).myAddonConfig, o.Type)) && !o.Traits.Contains(WeaponTraits.NoTinkerer); }));
        }
        else
        { availableAddons.UnionWith(((StatCard_Ranged)(myTarget as Item_Data).myCard).ReturnAddonCards()); }

        // The target must be a ranged weapon, since its attached parts are read straight away.
        Item_Data_RangedWeapon myWeapon = myTarget.AmType_Ranged() ? myTarget as Item_Data_RangedWeapon : null;
        ItemMasterList.AddRange(myWeapon.myAddons.Values);
        ItemList.EquippedItems.UnionWith(myWeapon.myAddons.Values);
        ItemList.StartedOwned.UnionWith(myWeapon.myAddons.Values);
        List<Item_Data_WeaponAddon> toCompare = new List<Item_Data_WeaponAddon>(myWeapon.myAddons.Values);
        // Tier limits are ignored once the career reaches the mode's highest tier or every item is
        // accessible.
        bool ignoreStartLimitedWeapons = Game_Manager.currentCareer.highestTier >= StatCard_Stage.ReturnHighestTier(Game_Manager.currentCareer.careerGameMode) || Market_Main.AllItemsAccessible();
        foreach (StatCard_WeaponAddon delta in new HashSet<StatCard_WeaponAddon>(availableAddons))
        {
            StatCard_WeaponAddon thisAddon = delta.OrOverride();
            // Cards already attached, matched by name after any override, are skipped so each part
            // appears once. Every other card is generated as a store item at the career's highest
            // tier.
            if (toCompare.Find(delegate (Item_Data_WeaponAddon o) { return o.myCardName == thisAddon.name; }) == null)
            {
                Item_Data_WeaponAddon deltaConfig = thisAddon.GenerateForStore(Game_Manager.currentCareer.highestTier) as Item_Data_WeaponAddon;
                ItemMasterList.Add(deltaConfig);
                if (!ignoreStartLimitedWeapons && !deltaConfig.CanBuyByTier(Game_Manager.currentCareer)) { ItemList.StartUnavailable.Add(deltaConfig); }
            }
        }
    }
    private void Tab_ColorPicker()
    {
        ItemList.EquippedItems.UnionWith(myUser.ReturnAllEquippedAndWornItems(true, true));
        ItemMasterList.AddRange(ItemList.EquippedItems);
        // Inventory armour is offered only while the first user is viewed. Non-armour entries are
        // then removed, and armour that can be neither tinted nor styled starts unavailable.
        if (myUser == UserMasterList[0]) { ItemMasterList.AddRange(UserInventory.myItems); }
        ItemMasterList.RemoveAll(delegate (DataObject o) { return !o.AmType_Armor(); });
        ItemList.StartUnavailable.UnionWith(ItemMasterList.FindAll(delegate (DataObject o) { return !o.MyCard_Armor().CanBeTinted() && !o.MyCard_Armor().CanBeStyled(); }));
    }
    private void Tab_Swatches()
    {
        ItemMasterList.AddRange(BuyablesList.myContents);
        // Swatches whose card names the career already owns start unavailable, and their button
        // reads ALREADY OWNED.
        ItemList.StartUnavailable.UnionWith(ItemMasterList.FindAll(delegate (DataObject o) { return Game_Manager.currentCareer.myColorSwatches.Contains(o.myCardName); }));

    }
    private void Tab_SkinPicker()
    {
        SkinsData[] allSkins = SkinsData.ReturnAllSkins(true);
        ItemMasterList.AddRange(allSkins);
        for (int i = 0; i < allSkins.Length; i++)
        {
            // The equipped skin is the stored one, or the default when the user has none. Default
            // skins are always marked owned.
            if ((!myUser.HasSkin() && allSkins[i].myCard.AmDefault) || myUser.mySkin_Storage == allSkins[i].myCard.name)
            { ItemList.EquippedItems.Add(allSkins[i]); ItemList.SetDefaultIconByData(allSkins[i]); }

            if (allSkins[i].myCard.AmDefault) { ItemList.StartedOwned.Add(allSkins[i]); }
        }
    }
    private void Tab_Hairstyles()
    {
        ItemMasterList.AddRange(BuyablesList.myContents);

        Item_Data currentHair = myUser.ReturnArmor(Catalog_Armor.ArmorSlots.Hair);
        // Store entries sharing a card name with the current hair are marked equipped.
        ItemList.EquippedItems.Clear(); if (currentHair != null) { ItemList.EquippedItems.UnionWith(ItemMasterList.FindAll(delegate (DataObject o) { return currentHair.myCardName == o.myCardName; })); }
        if (BuyablesList.EnforceTier && Game_Manager.currentCareer.highestTier < StatCard_Stage.ReturnHighestTier(Game_Manager.currentCareer.careerGameMode)) { ItemList.StartUnavailable.UnionWith(ItemMasterList.FindAll(delegate (DataObject o) { return !o.CanBuyByTier(Game_Manager.currentCareer); })); }

        // Store hair is tinted to match the user's current hair. Its glass is copied only when the
        // fourth component of the current glass is above zero.
        if (myUser.armorSlots.ContainsKey(Catalog_Armor.ArmorSlots.Hair))
        {
            foreach (DataObject o in ItemMasterList)
            { if (o.AmType_Armor()) { Item_Data_Armor hairData = (Item_Data_Armor)o; hairData.myTint = myUser.armorSlots[Catalog_Armor.ArmorSlots.Hair].myTint; hairData.myTint2 = myUser.armorSlots[Catalog_Armor.ArmorSlots.Hair].myTint2; if (myUser.armorSlots[Catalog_Armor.ArmorSlots.Hair].myGlass[3] > 0) { hairData.myGlass = myUser.armorSlots[Catalog_Armor.ArmorSlots.Hair].myGlass; } } }
        }
    }

    // FORMATTING

    private void FormatIcon_BuyItem(UI_ItemIcon inIcon)
    { inIcon.SetColor(inIcon.AmUnavailable ? 4 : (inIcon.AmFilteredOff ? 2 : (inIcon.myData.CanAfford(myPlayer, CurrentMenuData.Currency) ? 0 : 1)), ItemList.SelectedItem == inIcon); }
    /// <summary>
    /// Colour index: unavailable and not equipped 4; filtered off and not equipped 2; equipped and
    /// destroyed on unequip 1; equipped or bought this session 3; not being sold and either not a
    /// committed arena weapon or out of ammo 0; anything else 5.
    /// </summary>
    private void FormatIcon_OwnedItem(UI_ItemIcon inIcon) 
    { inIcon.SetColor((inIcon.amEquipped || !inIcon.AmUnavailable ? (inIcon.amEquipped || !inIcon.AmFilteredOff ? ((inIcon.amEquipped && ((Item_Data)inIcon.myData).ReturnDestroyOnUnequip()) ? 1 : ((inIcon.amEquipped || inIcon.amPurchaseLimbo) ? 3 : ((!inIcon.amSalesLimbo && (!Arena_Manager.IsCommittedWeapon((Item_Data)inIcon.myData) || !((Item_Data)inIcon.myData).HaveAmmo(true))) ? 0 : 5))) : 2) : 4), ItemList.SelectedItem == inIcon); }
    /// <summary>
    /// Skills: unavailable 4, owned 3, filtered off 2, affordable 0, otherwise 1.
    /// </summary>
    private void FormatIcon_BuySkill(UI_ItemIcon inIcon) { inIcon.SetColor(inIcon.AmUnavailable ? 4 : (!inIcon.amEquipped ? (inIcon.AmFilteredOff ? 2 : (inIcon.myData.CanAfford(myUser) ? 0 : 1)) : 3), ItemList.SelectedItem == inIcon); }
    private void FormatIcon_OwnedSkill(UI_ItemIcon inIcon) { inIcon.SetColor((inIcon.AmFilteredOff ? 2 : 0), ItemList.SelectedItem == inIcon); }
    /// <summary>
    /// Parts: attached 3, unavailable 4, filtered off 2, trade-in above the user's cash 1, started
    /// owned 5, otherwise 0.
    /// </summary>
    private void FormatIcon_Mod(UI_ItemIcon inIcon) { inIcon.SetColor(inIcon.amEquipped ? 3 : (inIcon.AmUnavailable ? 4 : (inIcon.AmFilteredOff ? 2 : (ReturnTradeInPrice(inIcon.myData as Item_Data_WeaponAddon) > myUser.myCash ? 1 : (inIcon.amStartedOwned ? 5 : 0)))), ItemList.SelectedItem == inIcon); }
    private void FormatIcon_ColorPicker(UI_ItemIcon inIcon) { inIcon.SetColor(inIcon.AmUnavailable ? 4 : (inIcon.amEquipped ? 3 : (inIcon.AmFilteredOff ? 2 : 0)), ItemList.SelectedItem == inIcon); }
    /// <summary>
    /// Skins: the current one 3, started owned 5. Any other skin is coloured as a shop item.
    /// </summary>
    private void FormatIcon_Skin(UI_ItemIcon inIcon) { if (inIcon.amEquipped) { inIcon.SetColor(3, ItemList.SelectedItem == inIcon); } else if (inIcon.amStartedOwned) { inIcon.SetColor(5, ItemList.SelectedItem == inIcon); } else { FormatIcon_BuyItem(inIcon); } }

    // SELECT AN ICON

    public void SelectIcon_Item()
    {
        // An equipped item uses window 1 alone. A stored or shop item uses window 0, and window 1
        // shows what it would replace: the main-hand weapon, or the armour in the same slot, or
        // closes when there is none.
        myStats_Items[ItemList.SelectedItem.amEquipped ? 1 : 0].OpenMe((Item_Data)ItemList.SelectedItem.myData, myUser, ItemList.SelectedItem.amEquipped, ItemList.SelectedItem.amStartedOwned, CurrentMenuData);

        if (ItemList.SelectedItem.amEquipped) { myStats_Items[0].CloseMe(); }
        else
        {
            if (ItemList.SelectedItem.myData.AmType_Weapon()) { if (myUser.itemSlots[0][0] != null) { myStats_Items[1].OpenMe(myUser.itemSlots[0][0], myUser, true, true, CurrentMenuData); } else { myStats_Items[1].CloseMe(); } }
            else if (ItemList.SelectedItem.myData.AmType_Armor()) { Item_Data_Armor newArmor = (Item_Data_Armor)ItemList.SelectedItem.myData; if (myUser.armorSlots.ContainsKey(newArmor.myArmorSlot) && myUser.armorSlots[newArmor.myArmorSlot] != null) { myStats_Items[1].OpenMe(myUser.armorSlots[newArmor.myArmorSlot], myUser, true, true, CurrentMenuData); } else { myStats_Items[1].CloseMe(); } }
        }
        Format_BuyButton();
    }
    public void SelectIcon_WeaponAddon()
    {
        // An attached part is compared against the whole weapon. An unattached part is compared
        // against the part in its location, or against the weapon when that location is empty.
        myStats_Items[0].OpenMe((Item_Data)ItemList.SelectedItem.myData, myUser, ItemList.SelectedItem.amEquipped, ItemList.SelectedItem.amStartedOwned, CurrentMenuData);
        if (ItemList.SelectedItem.amEquipped) 
        { myStats_Items[1].OpenMe(myTarget as Item_Data, myUser, true, true, CurrentMenuData); }
        else 
        {
            AddonLocations partLocation = Catalog_Weapons.ReturnAddonLocation((myTarget as Item_Data_RangedWeapon).myAddonConfig, ((Item_Data_WeaponAddon)ItemList.SelectedItem.myData).myAddonType);
            if ((myTarget as Item_Data_RangedWeapon).myAddons.ContainsKey(partLocation))
            { myStats_Items[1].OpenMe((myTarget as Item_Data_RangedWeapon).myAddons[partLocation], myUser, true, (myTarget as Item_Data_RangedWeapon).myAddons[partLocation].linkedIcon.amStartedOwned, CurrentMenuData); }
            else { myStats_Items[1].OpenMe(myTarget as Item_Data, myUser, true, true, CurrentMenuData); }
        }
        Format_BuyButton();
    }
    public void SelectIcon_Skill()
    {
        myStats_Skills.OpenMe((Skill_Data)ItemList.SelectedItem.myData, myUser, Game_Manager.currentCareer.chars_Core.Contains(myUser));
        Format_BuyButton();
    }
    public void SelectIcon_ColorPicker()
    {
        // Unavailable items close the colour window rather than open it with nothing to apply.
        if (ItemList.SelectedItem.AmUnavailable) { myStats_Color.CloseMe(); }
        else { myStats_Color.OpenMe(ItemList.SelectedItem.myData, myUser, CurrentMenuData.Currency); }
        Format_BuyButton();
    }
    public void SelectIcon_BuySwatch()
    {
        myStats_Color.OpenMe(ItemList.SelectedItem.myData, myUser, CurrentMenuData.Currency);
        Format_BuyButton();
    }
    public void SelectIcon_Skin()
    {
        myStats_Color.OpenMe(ItemList.SelectedItem.myData, myUser, CurrentMenuData.Currency);
        // The skin is previewed on the dummy straight away, and the dummy's layers, lights and
        // body colours are refreshed so the menu camera shows it.
        Dummies[0].myDummyClone.ApplySkin(((SkinsData)ItemList.SelectedItem.myData).myCard);
        Debug.Log("Selected " + ((SkinsData)ItemList.SelectedItem.myData).myCard.name + " == " + ((SkinsData)ItemList.SelectedItem.myData).myCard.AltModels.Length);
        UI_Character.SetLayersToUI(Dummies[0].myDummyClone.myTransform);
        Dummies[0].SetLightsAll();
        Part_BodyPart.SwapAllColors(Dummies[0].myDummyClone);
        Format_BuyButton();
    }
    public void SelectIcon_Hairstyles()
    {
        SelectIcon_Item();
        // The equipped hairstyle shows a cost of zero, which matches removal being free in
        // PressBuy.
        if (ItemList.SelectedItem.amEquipped) { myStats_Items[1].UpdateCost(0); }
    }

    #endregion

    // Workbenches.....
    public static void UseWorkbench_SelectWeaponMenu(Char_Data inUser, Interactive_Main inWorkbench, bool amWand)
    {
        List<UI_MenuButtons.ListButtonInfo> toReturn = new List<UI_MenuButtons.ListButtonInfo>();
        List<Item_Data> possibleItems = new List<Item_Data>();
        possibleItems.AddRange(inUser.ReturnAllWeapons());
        // A weapon is selectable when it takes attachments and its magic-with-Arcane status
        // matches the menu: a wand menu accepts magic weapons of an Arcane user, and a weapon menu
        // accepts the rest. Every weapon is listed, and unselectable ones are dimmed halfway to
        // black.
        foreach (Item_Data delta in possibleItems) { if (delta.AmType_Weapon()) { Item_Data_Held deltaWeapon = (Item_Data_Held)delta; bool canTakeAddons = deltaWeapon.myCard.CanTakeAttachments() && (deltaWeapon.MyCard_Weapon().Genre == ItemGenre.Magic && inUser.mySpecialTraits.Contains(SkillsList.Arcane)) == amWand; toReturn.Add(new UI_MenuButtons.ListButtonInfo(new List<string> { deltaWeapon.ReturnMenuIconName(), null, null }, new List<Color> { Color.Lerp(Color.white, Color.black, canTakeAddons ? 0f : 0.5f) }, new UI_MenuButtons.SpriteInfo(deltaWeapon.ReturnMenuIcon(), Color.Lerp(deltaWeapon.ReturnMenuIconColor(), Color.black, canTakeAddons ? 0f : 0.5f)), new UI_MenuButtons.ListButtonAction(UseWorkbench_SelectWeapon), null, deltaWeapon, UI_MenuButtons.ButtonStyle.Medium, canTakeAddons)); } }
        // Fails only when the user has no weapons at all, since unselectable weapons still fill
        // the list.
        if (toReturn.Count == 0) { inWorkbench.FailUse("No valid " + (amWand ? "wands" : "weapons") + "!"); return; }

        UI_MenuButtons menu = UI_MenuButtons.NewMenu(
            new List<string> { "Modify " + (amWand ? "Wand" : "Weapon") + "\nComponents", "Select a " + (amWand ? "wand" : "weapon") + " to begin modifying it." },
            null,
            new List<UI_MenuButtons.ButtonInfo> { new UI_MenuButtons.ButtonInfo("Nevermind") }
        );
        menu.AddFeature_List(toReturn);
        menu.Modify_WidthMin(450);
    }
    private static void UseWorkbench_SelectWeapon(object inTarget, bool inToggle)
    { UI_MenuButtons.CloseCurrentMenu(); MenuData configuration = new MenuData("Workbench", MenuTypes.Workbench, Market_Main.Currency.Cash, inTarget as DataObject, null, 0); CreateMenu(Game_Manager.currentCareer.chars_Core[0], configuration); }

    // XP
    public class XPIcon : MonoBehaviour
    {
        public XP.Types myType;

        public Image myImage;
        public Text myText;

        // Create new XP Display
        public static XPIcon NewIcon(XP.Types inType, UI_Ref_Storage inPrefab)
        {
            UI_Ref_Storage newIcon = Instantiate(inPrefab);
            UI_Ref_Storage.MatchNewToOriginal(newIcon.transform, inPrefab.transform);
            XPIcon newXP = newIcon.gameObject.AddComponent<XPIcon>();
            newXP.myImage = newIcon.Images[0];
            newXP.myText = newIcon.Text[0];
            newXP.myType = inType;

            // The icon comes from the XP card named after the type, tinted with the type colour.
            // The text uses that colour moved three quarters of the way to white.
            newXP.myImage.sprite = StatCard_Base.ReturnCardByName<StatCard_XP>(inType.ToString()).Icon;
            Color xpColor = XP.ReturnTypeColor(inType);
            newXP.myImage.color = xpColor;
            newXP.myText.color = Color.Lerp(xpColor, Color.white, 0.75f);

            return newXP;
        }

        // Update XP
        public void UpdateIcon(Char_Data inChar) { myText.text = (inChar.myXP != null && inChar.myXP.ContainsKey(myType)) ? TextFormatter.ConvertToCommas(inChar.myXP[myType].current) : "0"; }
    }

    // Attribute Menu ---
    public class AttributeMenu : MonoBehaviour
    {
        public AttributeIncrease linkedIncrease;
        public Char_Data myChar;
        public Dictionary<Button, AttributeList> listButtons = new Dictionary<Button, AttributeList>();
        private UI_Ref_Storage myRefs;

        public static AttributeMenu Init(UI_Ref_Storage inAttribMenu)
        {
            // Attaches to the template and hides it and its button, which act only as sources for
            // clones.
            AttributeMenu newMenu = inAttribMenu.gameObject.AddComponent<AttributeMenu>();
            newMenu.myRefs = inAttribMenu;
            inAttribMenu.gameObject.SetActive(false);
            inAttribMenu.Buttons[0].gameObject.SetActive(false);
            return newMenu;
        }

        // Create button set
        public void CreateButtons(AttributeIncrease inIncrease, Char_Data inChar)
        {
            // Preparation
            linkedIncrease = inIncrease;
            myChar = inChar;
            gameObject.SetActive(true);

            // Clear old list
            List<Button> removeList = new List<Button>(listButtons.Keys);
            // Previous buttons are destroyed before the new set is built. Entries whose objects
            // are already gone are just dropped from the list.
            while (removeList.Count > 0) { if (removeList[0]) { Destroy(removeList[0].gameObject); } removeList.RemoveAt(0); }
            listButtons.Clear();

            // Set new list
            foreach (AttributeList delta in inIncrease.Attributes)
            {
                Button newButton = Instantiate(myRefs.Buttons[0]);
                UI_Ref_Storage.MatchNewToOriginal(newButton.transform, myRefs.Buttons[0].transform);
                UI_Ref_Storage buttonRefs = newButton.GetComponent<UI_Ref_Storage>();

                buttonRefs.Text[0].text = delta.ToString();
                // Each button shows the attribute name and the increase value, for example "+2"
                // for a value of 2.
                buttonRefs.Text[1].text = "+" + inIncrease.Value;

                listButtons.Add(newButton, delta);
            }
        }
        public void ClickButton(Button inButton)
        {
            // The button must come from the latest CreateButtons call. The picker hides after one
            // purchase.
            AttributeList selectedAttribute = listButtons[inButton];
            AttributeIncrease.BuyAttribute(myChar, linkedIncrease, selectedAttribute);
            gameObject.SetActive(false);
        }
    }

    #endregion
}
