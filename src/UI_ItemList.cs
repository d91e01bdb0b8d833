/*
 * Builds and drives a scrollable, filterable list of item icons and previews the selected item on
 * a dummy character. PopulateList clears old icons and creates one hidden icon per data object
 * from a prefab. It then reapplies the active filter toggles, flags icons from the ownership,
 * equip and limbo sets, sorts, and sets up the scrollbar. Only a window of icons around the
 * selection is active; SelectIcon recomputes that window and shifts the container. Once
 * PriteVan.RealTimerFrameReached reports the selection time, SelectIcon_Late ghosts or highlights
 * the item and runs the caller's select callback. Filter changes and removals set pendingSort,
 * which LateUpdate flushes as a single sort.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using UnityEngine;
using UnityEngine.UI;
using static UI_ItemList;

public class UI_ItemList : MonoBehaviour
{
    public UI_ItemIcon itemPrefab;
    public RectTransform ListContainer;
    public Scrollbar myScroller;

    public Text Descript_Category;
    public Text Descript_Toggle;
    public Text Deet_Empty;
    [Space(10)]
    public Button BuyButton;
    public List<GameObject> BuyEnabled = new List<GameObject>();

    public Toggle[] CoreFilters;
    public GameObject[] Filters;

    public List<UI_ItemIcon> AllIcons = new List<UI_ItemIcon>();
    /// <summary>
    /// Inclusive first and last AllIcons index of the icons currently set active around the
    /// selection.
    /// </summary>
    private int[] DisplayItemIndices = new int[2];
    /// <summary>
    /// Starting value only; PopulateList recomputes it from the panel height before any icons are
    /// built.
    /// </summary>
    private int MaxShowIcons = 21;

    public bool GhostOutlineOnly;
    public bool ToggleAvailableOnSort;
    public bool NoPriceShown;









    //OWNERSHIP CHECK
    public HashSet<DataObject> StartedOwned = new HashSet<DataObject>();
    public HashSet<DataObject> StartUnavailable = new HashSet<DataObject>();
    /// <summary>
    /// These sets are read in PopulateList, where every member with a linkedIcon gets its icon
    /// flagged; StartedOwned is also read per icon in AddIcon. Changing a set later does not touch
    /// existing icons.
    /// </summary>
    public HashSet<DataObject> EquippedItems = new HashSet<DataObject>();
    public HashSet<DataObject> SalesLimbo = new HashSet<DataObject>();
    public HashSet<DataObject> PurchaseLimbo = new HashSet<DataObject>();




    //HELP
    public GameObject Info_HoldShiftCtrlEquip;
    public GameObject Info_HoldAltEquip;
    public Text Text_HoldCtrl;
    public Text Text_HoldShift;
    public Text Text_HoldAlt;



    [Header("Linked Menu Elements")]
    [Space(10)]

    public UI_Character myDummy;
    /// <summary>
    /// Passed to IconValid when ToggleAvailableOnSort re-checks availability during a sort.
    /// </summary>
    private Char_Data myUser;
    [HideInInspector]
    public UI_ItemIcon SelectedItem;
    /// <summary>
    /// Remembers the selected position, so if the selected icon is destroyed the next sort selects
    /// whichever icon now sits at that index.
    /// </summary>
    private int selectedIndex;
    private DataObject preSelectedObject;
    private Action select_Action;
    private FormatIconAction formatIconAction;
    [HideInInspector]
    public float frame_Select = -1;
    private float framePress = -1;
    /// <summary>
    /// Holds Time.frameCount of a scrollbar drag, so SyncScrollBar does not write the value back in
    /// the same frame.
    /// </summary>
    private float frame_DragScrollbar = -1;
    private bool pendingSort;
    /// <summary>
    /// Called for every icon after each sort, so the caller can restyle icons against the new
    /// state.
    /// </summary>
    public delegate void FormatIconAction(UI_ItemIcon inIcon);



    //DUMMY MODEL SWITCHING
    private Item_Main[] ghostedItems;
    private Item_WeaponAddon ghostedAddon;
    public GameObject highlightedItem;



    /// <summary>
    /// Toggles are added here when applied, and the set is only emptied by ReapplyFilterToggles.
    /// </summary>
    private HashSet<UI_ItemList_FilterToggle> EnabledFilters = new HashSet<UI_ItemList_FilterToggle>();
    /// <summary>
    /// Invoked without a null check in SetToggledDetails, so it must be assigned before
    /// PopulateList or any toggle event.
    /// </summary>
    public ToggleAppliesCheck currentChecker;
    public delegate bool ToggleAppliesCheck(DataObject inData, int inEnum);






    /// <summary>
    /// Kept until ResetInitialSelection finds an icon holding this object, then cleared so later
    /// sorts use the default choice.
    /// </summary>
    public void SetDefaultIconByData(DataObject inData)
    {
        preSelectedObject = inData;
    }

    void Awake()
    {
        // The prefab is only a template for CreateIcon and must not show as a row itself.
        itemPrefab.gameObject.SetActive(false);
    }

    void Update()
    {
        // The branches form a priority chain, so at most one navigation action happens per frame.
        if (CheckKeyPress(KeyCode.PageDown))
        {
            PageUpDown(1);
        }
        else if (CheckKeyPress(KeyCode.PageUp))
        {
            PageUpDown(-1);
        }
        else if (CheckKeyPress(KeyCode.DownArrow))
        {
            MoveSelect(1);
        }
        else if (CheckKeyPress(KeyCode.UpArrow))
        {
            MoveSelect(-1);
        }
        else if (Input.mouseScrollDelta != Vector2.zero)
        {
            // Scroll speed grows with the power 1.5 of the wheel delta, and scrolling down moves
            // forward. Delta y of -2 gives floor(2.83) = 2 steps down, while +2 gives floor(-2.83)
            // = -3. Holding Shift multiplies the value by 5 before flooring.
            MoveSelect(Mathf.FloorToInt(Mathf.Pow(Mathf.Abs(Input.mouseScrollDelta.y), 1.5f) * (Input.mouseScrollDelta.y < 0 ? 1 : -1) * ((Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) ? 5 : 1)));
        }
        else if (Input.GetKeyDown(KeyCode.Home) && AllIcons.Count > 0)
        {
            // Home and End index the list directly, so they do nothing while it is empty.
            SelectIcon(AllIcons[0], true);
        }
        else if (Input.GetKeyDown(KeyCode.End) && AllIcons.Count > 0)
        {
            SelectIcon(AllIcons[AllIcons.Count - 1], true);
        }

        // The preview and callback wait until the selection has settled, so fast scrolling does
        // not re-equip ghost items every frame.
        if (PriteVan.RealTimerFrameReached(frame_Select, 6) && SelectedItem) { SelectIcon_Late(SelectedItem); }
    }

    void LateUpdate()
    {
        // Sort requests raised during the frame are batched into one sort here.
        if (pendingSort) { SortAndRefreshAllItems(); }
    }

    private bool CheckKeyPress(KeyCode inCode)
    {
        // Returns true on the press frame, and while the key is held, whenever
        // PriteVan.RealTimerFrameReached(framePress, 20) holds. framePress is reset only on the
        // press itself, not on repeats.
        if (Input.GetKeyDown(inCode) || (Input.GetKey(inCode) && PriteVan.RealTimerFrameReached(framePress, 20)))
        {
            if (Input.GetKeyDown(inCode))
            {
                framePress = Game_Manager.timeInSceneReal;
            }
            return true;
        }
        return false;
    }

    public void PageUpDown(int inDir)
    {
        // A page is one full visible window, clamped at the list ends by MoveSelect.
        MoveSelect(MaxShowIcons * inDir);
    }

    public void PopulateList(List<DataObject> inItems, Char_Data inUser, Action inSelectAction, FormatIconAction inFormatIcon)
    {
        myUser = inUser;
        select_Action = inSelectAction;
        formatIconAction = inFormatIcon;

        ClearAll();
        ResetHelp();

        // Rows that fit in the panel minus 60 units of padding. For example, a height of 690 and a
        // row height of 30 give 630 / 30 = 21.
        MaxShowIcons = Mathf.FloorToInt((((RectTransform)transform).rect.height - 60) / itemPrefab.Transforms[0].rect.height);
        // AllIcons was just emptied, so i matches each icon's position in the list, as AddIcon
        // requires.
        for (int i = 0; i < inItems.Count; i++)
        {
            AddIcon(inItems[i], i);
        }

        Deet_Empty.enabled = AllIcons.Count == 0;

        // Filters are applied before the state flags and the sort, so filtered icons receive their
        // sort penalty in the first sort.
        ReapplyFilterToggles();

        foreach (var item in EquippedItems)
        {
            if (item.linkedIcon != null) { item.linkedIcon.EquipMe(true); }
        }
        foreach (var item in SalesLimbo)
        {
            if (item.linkedIcon != null) { item.linkedIcon.SetLimbo_Sales(true); }
        }
        foreach (var item in PurchaseLimbo)
        {
            if (item.linkedIcon != null) { item.linkedIcon.SetLimbo_Purchase(true); }
        }
        foreach (var item in StartedOwned)
        {
            if (item.linkedIcon != null) { item.linkedIcon.SetStartedOwned(true); }
        }
        foreach (var item in StartUnavailable)
        {
            if (item.linkedIcon != null) { item.linkedIcon.ToggleAvailable(false); }
        }

        // Sorting also makes the first selection, through SortIcons and ResetInitialSelection.
        SortAndRefreshAllItems();

        FormatScrollBar();
    }

    public void AddIcon(DataObject inItem, int i)
    {
        // The index passed in must equal the icon's position in AllIcons, because the next line
        // looks the icon up by that index.
        AllIcons.Add(itemPrefab.CreateIcon(inItem, i, StartedOwned.Contains(inItem)));
        // Icons start hidden; only the window around the selection is activated by SelectIcon.
        AllIcons[i].gameObject.SetActive(false);
    }

    public void RemoveIcon(UI_ItemIcon inIcon, bool sortItemList = true)
    {
        if (!inIcon)
        {
            return;
        }

        // Removed by reference, since the stored indices after an earlier removal stay unchanged
        // until the next sort.
        AllIcons.Remove(inIcon);
        inIcon.DestroyMe();

        // A sort that is already pending is never cancelled by passing false.
        pendingSort = sortItemList || pendingSort;

        if (SelectedItem == inIcon)
        {
            SelectedItem = null;
        }
    }

    private void ResetInitialSelection()
    {
        if (AllIcons.Count == 0)
        {
            Deet_Empty.enabled = true;
            return;
        }

        if (preSelectedObject != null)
        {
            UI_ItemIcon pickedIcon = AllIcons.Find(o => o.myData == preSelectedObject);
            if (pickedIcon)
            {
                SelectIcon(pickedIcon);
                preSelectedObject = null;
                return;
            }
        }

        // For short lists, picks the middle icon, so 11 icons select index 5. Otherwise it takes
        // half a window, so with 21 visible rows and 30 icons it selects index 10.
        int selection = (AllIcons.Count - 1 <= MaxShowIcons ? (AllIcons.Count - 1) / 2 : Mathf.Min(HalfMaxIcons(), AllIcons.Count - 1));
        SelectIcon(AllIcons[selection]);
    }

    private void ResetHelp()
    {
        Info_HoldShiftCtrlEquip.SetActive(false);
        Info_HoldAltEquip.SetActive(false);
    }

    private void ClearAll()
    {
        // -1 stops SortIcons from restoring a position from the previous contents.
        selectedIndex = -1;
        while (AllIcons.Count > 0)
        {
            Destroy(AllIcons[0].gameObject);
            AllIcons.RemoveAt(0);
        }
        Descript_Category.enabled = true;
        Descript_Toggle.enabled = false;
        SelectedItem = null;
        // Resetting the window prevents later deactivation from indexing ranges of the destroyed
        // icons.
        DisplayItemIndices[0] = DisplayItemIndices[1] = 0;
        ClearGhostAndHighlightItems();
        EnableBuy(false);
    }

    public void EnableBuy(bool inOn) 
    {
        BuyButton.interactable = inOn;
        for (int i = 0; i < BuyEnabled.Count; i++)
        {
            BuyEnabled[i].SetActive(inOn);
        }
    }

    /* SORTING SECTION */
    private int ItemSort(UI_ItemIcon a, UI_ItemIcon b)
    {
        // The unique ID tie-break gives a fixed order for equal sort values, since List.Sort is
        // not stable.
        int x = SortVal(a).CompareTo(SortVal(b));
        return x != 0 ? x : a.myData.myUniqueID.CompareTo(b.myData.myUniqueID);
    }

    private float SortVal(UI_ItemIcon inIcon)
    {
        // Equipped and purchase-limbo icons are shifted down by 9000. Every other icon instead
        // adds its filtered-off and unavailable penalties.
        return inIcon.mySortValue + (inIcon.amEquipped || inIcon.amPurchaseLimbo ? -9000 : inIcon.filteredOffValue + inIcon.filteredUnavailableValue);
    }

    public void SortAndRefreshAllItems()
    {
        if (AllIcons.Count == 0) { return; }
        pendingSort = false;

        // The old window must be hidden before sorting renumbers the icons, or the wrong rows
        // would stay visible.
        DisableCurrentRangeOfItems();
        SortIcons();
        ResetIconColors();
    }

    public void SortIcons()
    {
        // Availability is refreshed first because it feeds filteredUnavailableValue in SortVal.
        if (ToggleAvailableOnSort)
        {
            for (int i = 0; i < AllIcons.Count; i++)
            {
                AllIcons[i].ToggleAvailable(AllIcons[i].myData.IconValid(myUser));
            }
        }
        AllIcons.Sort(ItemSort);

        // Keeps myIndex and the hierarchy order equal to the list position, which selection,
        // windowing and the scrollbar all depend on.
        for (int i = 0; i < AllIcons.Count; i++)
        {
            AllIcons[i].myIndex = i;
            AllIcons[i].transform.SetSiblingIndex(i);
        }

        // If the selected icon is gone, the icon now at the old position takes over.
        if (!SelectedItem || SelectedItem.amDestroyed)
        {
            if (selectedIndex > -1 && AllIcons.Count > selectedIndex)
            {
                SelectIcon(AllIcons[selectedIndex]);
                return;
            }
        }

        // A missing, destroyed or filtered-out selection falls back to the default or preselected
        // choice. Otherwise the existing selection is reapplied to rebuild the window.
        if (!SelectedItem || SelectedItem.amDestroyed || SelectedItem.AmFilteredOff)
        {
            ResetInitialSelection();
            return;
        }
        SelectIcon(SelectedItem);
    }

    public void ResetIconColors()
    {
        for (int i = 0; i < AllIcons.Count; i++)
        {
            formatIconAction?.Invoke(AllIcons[i]);
        }
    }
    /*/SORTING SECTION */

    public void MoveSelect(int inDir)
    {
        // Steps one icon at a time with clamping, so a large move stops at the ends. Index 3 moved
        // by -5 ends at 0.
        if (inDir == 0 || !SelectedItem)
        {
            return;
        }

        int dirElements = Mathf.Clamp(inDir, -1, 1);
        int moveTo = SelectedItem.myIndex;
        while (inDir != 0)
        {
            moveTo = Mathf.Clamp(moveTo + dirElements, 0, AllIcons.Count - 1);
            inDir -= dirElements;
        }

        if (UI_PlayerMenu.CanPlayMenuSound()) { Audio_Manager.PlaySound("event:/MechanicalFoley/PropaneJet/Pilot Light Click", 0.5f); }
        SelectIcon(AllIcons[moveTo]);
    }

    public void Event_SelectIcon(UI_ItemIcon inItem)
    {
        SelectIcon(inItem);
        if (UI_PlayerMenu.CanPlayMenuSound()) { Audio_Manager.PlaySound("event:/MechanicalFoley/PropaneJet/Pilot Light Click", 0.5f); }
    }

    public void SelectIcon(UI_ItemIcon inItem)
    {
        SelectIcon(inItem, false);
    }

    public void SelectIcon(UI_ItemIcon inItem, bool skipSameIconCheck)
    {
        // Reselecting the same icon skips deselect and reselect, so the delayed preview is not
        // restarted. The window is still rebuilt below.
        if (skipSameIconCheck || inItem != SelectedItem)
        {
            SelectedItem?.DeselectMe();
            SelectedItem = inItem;
            selectedIndex = inItem.myIndex;
            SelectedItem.SelectMe();

            frame_Select = Game_Manager.timeInSceneReal;
        }

        // Hides the old window before DisplayItemIndices is overwritten.
        DisableCurrentRangeOfItems();

        // The window spans half a page on each side, clamped to the list. Selecting index 2 with a
        // half-window of 10 and 30 icons activates 0 through 12.
        DisplayItemIndices[0] = Mathf.Clamp(SelectedItem.myIndex - HalfMaxIcons(), 0, AllIcons.Count - 1);
        DisplayItemIndices[1] = Mathf.Clamp(SelectedItem.myIndex + HalfMaxIcons(), 0, AllIcons.Count - 1);
        for (int i = DisplayItemIndices[0]; i <= DisplayItemIndices[1]; i++)
        {
            AllIcons[i].gameObject.SetActive(true);
        }


        // Counts rows missing above or below the window; the container is shifted by half a row
        // per missing row. At index 2 with a half-window of 10, overTop is -8, which gives -4 row
        // heights.
        int overTop = Mathf.Min(0, SelectedItem.myIndex - HalfMaxIcons());
        int overBottom = Mathf.Max(0, SelectedItem.myIndex + HalfMaxIcons() - AllIcons.Count + 1);

        ListContainer.localPosition = Vector3.zero;
        ListContainer.localPosition += Vector3.up * overTop * itemPrefab.Transforms[0].rect.height / 2;
        ListContainer.localPosition += Vector3.up * overBottom * itemPrefab.Transforms[0].rect.height / 2;
        SyncScrollBar();
    }

    private void SelectIcon_Late(UI_ItemIcon inItem)
    {
        // Resetting frame_Select to -1 makes the preview and callback run once per selection
        // change.
        HighlightOrGhostItem(SelectedItem.myData);
        select_Action?.Invoke();
        frame_Select = -1;
    }

    private int HalfMaxIcons()
    {
        // A window of 21 gives 10 rows on each side of the selection.
        return Mathf.FloorToInt((float)MaxShowIcons / 2);
    }

    private void DisableCurrentRangeOfItems()
    {
        if (AllIcons.Count == 0)
        {
            return;
        }

        // The window may point past a list that shrank through RemoveIcon, so each index is
        // bounds-checked and null-checked.
        for (int i = DisplayItemIndices[0]; i <= DisplayItemIndices[1]; i++)
        {
            if (AllIcons.Count > i && AllIcons[i])
            {
                AllIcons[i].gameObject.SetActive(false);
            }
        }
    }

    public void ClearGhostAndHighlightItems()
    {
        if (!myDummy)
        {
            return;
        }

        if (ghostedItems != null)
        {
            // The first ghost entry decides whether the ghosts are removed as a held weapon or as
            // armor.
            if (typeof(Item_Held).IsAssignableFrom(ghostedItems[0].GetType()))
            {
                myDummy.UnequipWeapon_Ghost(ghostedItems);
            }
            else if (typeof(Item_Armor).IsAssignableFrom(ghostedItems[0].GetType()))
            {
                myDummy.UnequipArmor_Ghost(ghostedItems);
            }
            ghostedItems = null;
        }

        if (ghostedAddon)
        {
            ClearGhostAddon();
        }

        if (highlightedItem)
        {
            Effects_ObjectVisuals.ApplyColor(highlightedItem, ColorCategories.None, true, LayerMask.NameToLayer("UI"));
            highlightedItem = null;
        }
    }

    private void HighlightOrGhostItem(DataObject inData)
    {
        if (!myDummy)
        {
            return;
        }

        ClearGhostAndHighlightItems();

        // Equipped items are already on the dummy, so they are highlighted in place; any other
        // item is ghosted onto it instead.
        if (inData.linkedIcon && inData.linkedIcon.amEquipped)
        {
            if (inData.AmType_WeaponAddon())
            {
                HighlightWeaponAddon(inData as Item_Data_WeaponAddon);
            }
            else if (inData.AmType_Weapon() || inData.AmType_Armor())
            {
                HighlightItem(inData as Item_Data);
            }
        }
        else
        {
            ghostedItems = null;
            ghostedAddon = null;
            if (inData.AmType_WeaponAddon())
            {
                ghostedAddon = GhostAddon(inData as Item_Data_WeaponAddon);
            }
            else if (inData.AmType_Weapon())
            {
                ghostedItems = myDummy.EquipItem_Ghost(inData as Item_Data_Held, 0, GhostOutlineOnly);
            }
            else if (inData.AmType_Armor())
            {
                ghostedItems = myDummy.EquipArmor_Ghost(inData as Item_Data_Armor, GhostOutlineOnly);
            }
        }

        if (inData.AmType_Armor())
        {
            // Armor in mutually exclusive slots is also updated on the clone, whichever branch ran
            // above.
            myDummy.myDummyClone.SetMutuallyExclusiveArmor_SelectedFromInventory((inData as Item_Data_Armor).myArmorSlot);
        }
    }

    private void HighlightItem(Item_Data inItem)
    {
        if (!inItem.myDummyItem)
        {
            return;
        }

        // Red marks an item that would be destroyed on unequip or cannot be unequipped; otherwise
        // it is green.
        ColorCategories myColor = inItem.ReturnDestroyOnUnequip() || !inItem.CanUnequip() ? ColorCategories.Red : ColorCategories.Green;
        Effects_ObjectVisuals.ApplyColor(inItem.myDummyItem.gameObject, myColor, true, LayerMask.NameToLayer("UI"), 1.5f, true);
        highlightedItem = inItem.myDummyItem.gameObject;
    }

    private void HighlightWeaponAddon(Item_Data_WeaponAddon inMod)
    {
        highlightedItem = null;

        // Only the addons on held slot 0's ranged weapon are searched; the last match found
        // becomes the highlight.
        foreach (var addon in myDummy.myDummyClone.ReturnHeld_Item(0).amRanged.myAddonsByLocation.Values)
        {
            if (addon.myData == inMod)
            {
                Effects_ObjectVisuals.ApplyColor(addon.gameObject, ColorCategories.Green, false, LayerMask.NameToLayer("UI"), 1.5f, true);
                highlightedItem = addon.gameObject;
            }
        }
    }

    private Item_WeaponAddon GhostAddon(Item_Data_WeaponAddon inMod)
    {
        Item_Ranged rangedInstance = myDummy.myDummyClone.ReturnHeld_Item(0).amRanged;
        AddonLocations addonLocation = Catalog_Weapons.ReturnAddonLocation(rangedInstance.myData.myAddonConfig, inMod.myAddonType);

        // Works on a copy, so the weapon's stored addon data keeps its real setup while the
        // preview swaps one location.
        Dictionary<AddonLocations, Item_Data_WeaponAddon> newDict = new Dictionary<AddonLocations, Item_Data_WeaponAddon>(rangedInstance.myData.myAddons);
        if (newDict.ContainsKey(addonLocation))
        {
            newDict[addonLocation] = inMod;
        }
        else
        {
            newDict.Add(addonLocation, inMod);
        }

        rangedInstance.UpdateAddonObjects(newDict);
        ResetGunAndOwner(rangedInstance);

        // A ghost is returned only if the object at that location really came from this addon's
        // data; otherwise nothing is tracked for clearing.
        if (rangedInstance.myAddonsByLocation.ContainsKey(addonLocation))
        {
            Item_WeaponAddon ghostedAddon = rangedInstance.myAddonsByLocation[addonLocation];
            if (ghostedAddon && ghostedAddon.myData == inMod)
            {
                Effects_ObjectVisuals.ApplyColor(ghostedAddon.gameObject, ColorCategories.ItemGhost, true, LayerMask.NameToLayer("UI"), LayerMask.NameToLayer("Item"), 1.5f, GhostOutlineOnly);
                myDummy.SetLights(ghostedAddon.gameObject);
                return ghostedAddon;
            }
        }
        return null;
    }

    private void ClearGhostAddon()
    {
        Item_Ranged rangedInstance = myDummy.myDummyClone.ReturnHeld_Item(0).amRanged;
        // Snapshots the current addon objects, so only the objects recreated by the rebuild
        // receive UI layers and lights.
        List<Item_WeaponAddon> addonsBeforeChange = new List<Item_WeaponAddon>(rangedInstance.myAddonsByLocation.Values);
        rangedInstance.UpdateAddonObjects();
        foreach (var newAddon in rangedInstance.myAddonsByLocation.Values)
        {
            if (!addonsBeforeChange.Contains(newAddon))
            {
                UI_Character.SetLayersToUI(newAddon.gameObject);
                myDummy.SetLights(newAddon.gameObject);
            }
        }
        ResetGunAndOwner(rangedInstance);
    }

    private void ResetGunAndOwner(Item_Ranged inWeapon)
    {
        // Every addon rebuild ends here, for both ghosting and clearing.
        inWeapon.myAnimator.snapToFinalLocation();
        myDummy.ResetCharacterAfterWeaponChange();
        inWeapon.DisableCollidersForMenu();
    }

    /* SCROLL ELEMENTS */
    private void FormatScrollBar()
    {
        // Lists that fit in about half a page get no scrollbar. With 21 rows, that means 11 icons
        // or fewer.
        if (AllIcons.Count <= Mathf.CeilToInt(MaxShowIcons / 2f))
        {
            myScroller.interactable = false;
            return;
        }
        else
        {
            myScroller.interactable = true;
            // The handle size is the visible fraction, capped at 0.75. For example, 21 rows over
            // 100 icons gives 0.21.
            myScroller.size = Mathf.Min((float)MaxShowIcons / AllIcons.Count, 0.75f);
            myScroller.numberOfSteps = MaxShowIcons/2 + Mathf.FloorToInt(myScroller.GetComponent<RectTransform>().rect.height) * 2;
        }
    }

    public void ScrollBarEvent()
    {
        if (AllIcons.Count == 0)
        {
            return;
        }

        frame_DragScrollbar = Time.frameCount;
        // Maps the scrollbar value onto an icon index. A value of 0.5 over 30 icons selects
        // floor(14.5) = 14.
        int iconToSelect = Mathf.FloorToInt((AllIcons.Count - 1) * myScroller.value);
        if (!SelectedItem || iconToSelect != SelectedItem.myIndex)
        {
            SelectIcon(AllIcons[iconToSelect]);
            if (UI_PlayerMenu.CanPlayMenuSound()) { Audio_Manager.PlaySound("event:/MechanicalFoley/PropaneJet/Pilot Light Click", 0.75f); }
        }
    }

    private void SyncScrollBar()
    {
        if (!SelectedItem || AllIcons.Count == 0 || frame_DragScrollbar == Time.frameCount)
        {
            return;
        }

        // The inverse of ScrollBarEvent; it sets the value silently so no drag event fires back.
        myScroller.SetValueWithoutNotify((float)(SelectedItem.myIndex) / (AllIcons.Count - 1));
    }

    /* FILTER TOGGLE SECTION */
    public void Toggle_RollOver(UI_ItemList_FilterToggle inToggle)
    {
        Descript_Category.enabled = false;
        Descript_Toggle.enabled = true;
        Descript_Toggle.text = inToggle.FilterName;
    }

    public void Toggle_RollOut(UI_ItemList_FilterToggle inToggle)
    {
        // Ignored if the pointer has already entered another toggle whose name replaced this one.
        if (Descript_Toggle.text != inToggle.FilterName)
        {
            return;
        }

        Descript_Category.enabled = true;
        Descript_Toggle.enabled = false;
        Descript_Toggle.text = "";
    }

    /* ON TOGGLE EVENTS */
    public void ToggleFilter(UI_ItemList_FilterToggle inToggle)
    {
        // Holding Shift adds or removes this filter alone; a plain click makes it the only active
        // filter.
        SetToggledDetails(inToggle, !Input.GetKey(KeyCode.LeftShift) && !Input.GetKey(KeyCode.RightShift));
    }

    private void SetToggledDetails(UI_ItemList_FilterToggle inToggle, bool disableOtherFilters)
    {
        // With a plain click, a toggle that was just switched off is turned back on. If it is the
        // only tracked filter nothing else changes; otherwise processing continues and the others
        // are switched off.
        if (!inToggle.myToggle.isOn && disableOtherFilters)
        {
            if (EnabledFilters.Count <= 1)
            {
                inToggle.myToggle.SetIsOnWithoutNotify(true);
                return;
            }
            else
            {
                inToggle.myToggle.SetIsOnWithoutNotify(true);
            }
        }

        pendingSort = true;
        // Each icon matching any of the toggle's enum values is switched on or off together with
        // the toggle.
        for (int i = 0; i < AllIcons.Count; i++)
        {
            for (int j = 0; j < inToggle.MyEnums.Length; j++)
            {
                if (currentChecker(AllIcons[i].myData, inToggle.MyEnums[j]))
                {
                    AllIcons[i].ToggleOn(inToggle.myToggle.isOn);
                }
            }
        }

        // Other filters are turned off without notification and reprocessed with false, so their
        // icons are hidden without a recursive exclusive pass.
        if (disableOtherFilters)
        {
            foreach (var filter in EnabledFilters)
            {
                if (filter != inToggle)
                {
                    filter.myToggle.SetIsOnWithoutNotify(false);
                    SetToggledDetails(filter, false);
                }
            }
        }

        if (inToggle)
        {
            EnabledFilters.Add(inToggle);
        }

        if (disableOtherFilters && UI_PlayerMenu.CanPlayMenuSound()) { UI_ButtonEvents.MenuSound(Audio_Manager.ButtonSounds.Main2); }
    }


    public bool ToggleCheck_WeaponType(DataObject inData, int inEnum)
    {
        return typeof(Item_Data_Held).IsAssignableFrom(inData.GetType()) && (int)((Item_Data_Held)inData).myWeaponCat == inEnum;
    }

    public bool ToggleCheck_ArmorType(DataObject inData, int inEnum)
    {
        return typeof(Item_Data_Armor).IsAssignableFrom(inData.GetType()) && (int)((Item_Data_Armor)inData).myArmorSlot == inEnum;
    }

    public bool ToggleCheck_Skill(DataObject inData, int inEnum)
    {
        return typeof(Skill_Data).IsAssignableFrom(inData.GetType()) && (int)((Skill_Data)inData).myCard.SkillTree.Group == inEnum;
    }

    public bool ToggleCheck_Addons(DataObject inData, int inEnum)
    {
        return typeof(Item_Data_WeaponAddon).IsAssignableFrom(inData.GetType()) && (int)((Item_Data_WeaponAddon)inData).myAddonType == inEnum;
    }

    public bool ToggleCheck_SkinPicker(DataObject inData, int inEnum)
    {
        // Enum value 0 matches skins that have alternate models; any other value matches skins
        // without them.
        return typeof(SkinsData).IsAssignableFrom(inData.GetType()) && inEnum == 0 == (((SkinsData)inData).myCard.AltModels.Length > 0);
    }

    private void ReapplyFilterToggles()
    {
        // The toggles that are on are collected first, then each toggle that is off is applied, so
        // its items start hidden.
        EnabledFilters.Clear();
        for (int i = 0; i < Filters.Length; i++)
        {
            if (Filters[i].activeSelf)
            {
                UI_ItemList_FilterToggle[] myToggles = Filters[i].GetComponentsInChildren<UI_ItemList_FilterToggle>();
                foreach (var toggle in myToggles)
                {
                    if (toggle.myToggle.isOn) { EnabledFilters.Add(toggle); }
                }

                foreach (var toggle in myToggles)
                {
                    if (!toggle.myToggle.isOn)
                    {
                        SetToggledDetails(toggle, false);
                    }
                }
            }
        }
    }
}
