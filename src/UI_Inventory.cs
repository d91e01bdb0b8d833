/*
 * Runs an inventory window that lists the items of one of three tabs (the other party's inventory,
 * the character's worn items, or the pack) as icons, and turns clicks on two action buttons into
 * equip, unequip, buy, sell, take, give or drop actions chosen by the profile context. Init must
 * run first: it links the profile, stores the two inventories and creates the button and tab
 * components once. Clicking a tab sets the static InvTab.currentTab and calls ApplyTab, which
 * rebuilds the icons through DisplayInventory and re-types the buttons. Selecting an icon enables
 * the buttons and prices it; OnClickEquip checks the action, may ask for confirmation, and
 * ClickEquipCheck applies it. selectedIcon, clickedEquipButton, transactionCost and soldItems are
 * shared by these steps.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using UnityEngine.EventSystems;
public class UI_Inventory : UI_Window
{
    /// <summary>
    /// Index 0 is the inventory the Pack tab shows. Index 1 is the one the Theirs tab shows, and
    /// its timerReplenish drives the store restock widget. Buy, Take, Sell and Give move items
    /// between these two slots.
    /// </summary>
    public Inventory_Main[] myTargetInventories;
    public Text valueTitle;
    [HideInInspector]
    public UI_InvIcon selectedIcon;
    [HideInInspector]
    public List<UI_InvIcon> myIcons;
    public RectTransform myIconContainer;
    /// <summary>
    /// Template that NewIcon clones. Start hides it, and every clone is parented beside it.
    /// </summary>
    public UI_InvIcon defaultIcon;
    public Scrollbar myScrollbar;
    /// <summary>
    /// Only the first two entries get an EquipButton, at indices 0 and 1. Those indices select the
    /// action in EquipButton.SetType.
    /// </summary>
    public RectTransform[] allEquipButtons;
    private EquipButton[] myEquipButtons;
    /// <summary>
    /// Entries 0, 1 and 2 become the Theirs, Equipped and Pack tabs, in that order. NextTab cycles
    /// through them in the same order.
    /// </summary>
    public Toggle[] allTabToggles;
    private List<InvTab> myTabButtons;
    /// <summary>
    /// Makes the first Update call SortIcons once and then never again.
    /// </summary>
    private bool startupUpdatesComplete;
    /// <summary>
    /// Copied into each icon's render texture before the item model is rendered over it.
    /// </summary>
    public Texture2D originalIconBG;
    public Text myCapacity;
    /// <summary>
    /// Holds the price of the selected icon. It is enabled only in the Store context.
    /// </summary>
    public Text myBuySellAmount;
    public List<UI_StatsItemWindow> myItemStatsWindows;
    /// <summary>
    /// Restock widget. Buttons[0] is the restock button, Images[0] shows when a restock is
    /// available, Images[1] and Transforms[0] show while waiting, and Text[0] shows the countdown.
    /// </summary>
    public UI_Ref_Storage myReplenishStore;
    /// <summary>
    /// Rank order used by the sort comparer. The match is on the exact runtime type, so a type not
    /// in the list ranks -1 and sorts before everything else.
    /// </summary>
    public List<Type> SortTypes;

    /// <summary>
    /// Creates the icon list, the sold-item set and the sort order before any Unity callback runs.
    /// The sort order is ranged weapons, then other held items, then armor, then plain Item_Data.
    /// </summary>
    public UI_Inventory()
    {
        myIcons = new List<UI_InvIcon>();
        soldItems = new HashSet<Item_Data>();
        List<Type> nSortTypes = new List<Type>();
        nSortTypes.Add(typeof(Item_Data_RangedWeapon));
        nSortTypes.Add(typeof(Item_Data_Held));
        nSortTypes.Add(typeof(Item_Data_Armor));
        nSortTypes.Add(typeof(Item_Data));
        SortTypes = nSortTypes;
    }
    /// <summary>
    /// The profile is linked first because UpdateTitle reads its current character. The inventories
    /// are stored before any tab display reads them. UpdateReplenish then shows or hides the
    /// restock widget for this context, and any stat windows left open are closed.
    /// </summary>
    public void Init(Inventory_Main[] inInventories, UI_Profile inProfile, UI_Profile.ProfileContext inContext)
    {
        LinkToUIProfile(inProfile);
        myTargetInventories = inInventories;
        UpdatePeripherals(inContext);
        UpdateReplenish();
        CloseAllStatWindows();
    }
    /// <summary>
    /// Used when the profile switches character. It retitles the window, swaps in the new
    /// inventories and redraws whichever tab is current, so InvTab.currentTab must already be set.
    /// </summary>
    public void UpdateMe_CharacterRefresh(Inventory_Main[] inInventories, UI_Profile.ProfileContext inContext)
    {
        UpdateTitle(inContext);
        myTargetInventories = inInventories;
        ApplyTab();
    }
    public void OpenMe()
    {
        gameObject.SetActive(true);
    }
    /// <summary>
    /// Besides hiding the window, this drops the current selection through the icon's own
    /// DeselectMe.
    /// </summary>
    public void CloseMe()
    {
        gameObject.SetActive(false);
        if (selectedIcon)
            selectedIcon.DeselectMe();
    }
    /// <summary>
    /// Hides the template so that only the clones made by NewIcon appear in the list.
    /// </summary>
    void Start()
    {
        defaultIcon.gameObject.SetActive(false);
    }
    /// <summary>
    /// The one-time sort runs on the first frame. Pressing Tab cycles the tabs, and in a store the
    /// restock countdown is refreshed every frame.
    /// </summary>
    void Update()
    {
        if (!startupUpdatesComplete)
        {
            SortIcons();
            startupUpdatesComplete = true;
        }
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            InvTab.NextTab();
        }
        if (linkUI_Profile.myContext == UI_Profile.ProfileContext.Store)
        {
            CheckReplenishButton();
        }
    }
    /// <summary>
    /// Base, Combat and Storage title the window with the current character's first name
    /// upper-cased plus "'S INVENTORY". Store and Loot use fixed titles, and any other context
    /// leaves the text as it was.
    /// </summary>
    public void UpdateTitle(UI_Profile.ProfileContext inContext)
    {
        if (inContext == UI_Profile.ProfileContext.Base || inContext == UI_Profile.ProfileContext.Combat || inContext == UI_Profile.ProfileContext.Storage)
        {
            valueTitle.text = linkUI_Profile.currentChar.ReturnFirstName().ToUpper() + "'S INVENTORY";
        }
        if (inContext == UI_Profile.ProfileContext.Store)
        {
            valueTitle.text = "QUARTERMASTER";
        }
        if (inContext == UI_Profile.ProfileContext.Loot)
        {
            valueTitle.text = "LOOT";
        }
    }
    /// <summary>
    /// The first call creates the button and tab components and turns a starting tab's toggle on.
    /// Later calls only redraw through ApplyTab. The tab labels and their hidden or locked state
    /// come from InvTab.Init, so they keep the context of the first call.
    /// </summary>
    public void UpdatePeripherals(UI_Profile.ProfileContext inContext)
    {
        UpdateTitle(inContext);
        if (myEquipButtons == null)
        {
            myEquipButtons = new EquipButton[allEquipButtons.Length];
            myEquipButtons[0] = allEquipButtons[0].gameObject.AddComponent<EquipButton>().Init(this, 0, inContext);
            myEquipButtons[1] = allEquipButtons[1].gameObject.AddComponent<EquipButton>().Init(this, 1, inContext);
        }
        if (myTabButtons == null)
        {
            myTabButtons = new List<InvTab>();
            myTabButtons.Add(allTabToggles[0].gameObject.AddComponent<InvTab>().Init(this, InvTab.TabType.Theirs, inContext));
            myTabButtons.Add(allTabToggles[1].gameObject.AddComponent<InvTab>().Init(this, InvTab.TabType.Equipped, inContext));
            myTabButtons.Add(allTabToggles[2].gameObject.AddComponent<InvTab>().Init(this, InvTab.TabType.Pack, inContext));
            // Contexts that have another party (Store, Storage, Loot) open on the Theirs tab. Base
            // and Combat open on the Equipped tab.
            if (inContext == UI_Profile.ProfileContext.Store || inContext == UI_Profile.ProfileContext.Storage || inContext == UI_Profile.ProfileContext.Loot)
            {
                myTabButtons[0].GetComponent<Toggle>().isOn = true;
            }
            else
            {
                myTabButtons[1].GetComponent<Toggle>().isOn = true;
            }
        }
        else
        {
            ApplyTab();
        }
        // The price text is shown only in a store and is cleared each time.
        myBuySellAmount.enabled = inContext == UI_Profile.ProfileContext.Store;
        ResetBuySellCost();
    }

    /// <summary>
    /// Rebuilds every icon from scratch. A null inventory with the Equipped tab current shows the
    /// current character's equipped and worn items. Any other null returns early, after the old
    /// icons have already been wiped. The icons are then sorted and tinted for affordability, the
    /// capacity text is set, and any price, stat windows and model previews from the old list are
    /// cleared.
    /// </summary>
    public void DisplayInventory(Inventory_Main inInventory)
    {
        if (myIcons.Count > 0)
        {
            WipeInventoryIcons();
        }
        // Reads the static current tab, so a tab must have been clicked or set before a null
        // inventory is passed.
        bool amEquippedTab = inInventory == null && InvTab.currentTab.myType == InvTab.TabType.Equipped;
        HashSet<Item_Data> targetItems = null;
        if (amEquippedTab)
        {
            targetItems = linkUI_Profile.currentChar.ReturnAllEquippedAndWornItems(true, true);
        }
        else if (inInventory != null)
        {
            targetItems = inInventory.myItems;
        }
        else { return; }
        // The set is copied to an array so that the items and the batch-rendered textures share
        // the same index.
        Item_Data[] itemArray = new Item_Data[targetItems.Count];
        targetItems.CopyTo(itemArray);
        RenderTexture[] icons = ReturnIconImages(itemArray, originalIconBG);
        for (int i = 0; i < itemArray.Length; i++)
        {
            NewIcon(itemArray[i], icons[i]);
        }
        SortIcons();
        ColorIcons();
        // The count includes icons hidden by the type filter, so 12 items show "12/Unlimited"
        // whatever filter is on.
        myCapacity.text = myIcons.Count + "/Unlimited";
        ResetBuySellCost();
        CloseAllStatWindows();
        CancelGhosting();
        CancelHighlighting();
    }
    /// <summary>
    /// Does nothing once the restock button is interactable. Otherwise it refreshes the countdown,
    /// and when ReturnStoreReplenishButton turns true it calls UpdateReplenish, which makes the
    /// button interactable so that later frames stop here.
    /// </summary>
    public void CheckReplenishButton()
    {
        if (myReplenishStore.Buttons[0].interactable)
        {
            return;
        }
        myReplenishStore.Text[0].text = TextFormatter.ConvertFramesToTime(Mathf.FloorToInt(myTargetInventories[1].timerReplenish + 60), 2);
        //Adding one second here. It's not that I am fuzzy on the actual calculations, more like it should round positively, like it used to. When the timer hits zero, it should be replenished already.
        if (ReturnStoreReplenishButton())
        {
            UpdateReplenish();
        }
    }
    /// <summary>
    /// The widget exists only in the Store context. The button, the two images and the waiting
    /// transform all follow ReturnStoreReplenishButton, and the countdown text is set in the same
    /// way as in CheckReplenishButton.
    /// </summary>
    public void UpdateReplenish()
    {
        myReplenishStore.gameObject.SetActive(linkUI_Profile.myContext == UI_Profile.ProfileContext.Store);
        if (!myReplenishStore.gameObject.activeSelf) { return; }
        myReplenishStore.Buttons[0].interactable = ReturnStoreReplenishButton();
        myReplenishStore.Images[0].gameObject.SetActive(myReplenishStore.Buttons[0].interactable);
        myReplenishStore.Images[1].gameObject.SetActive(!myReplenishStore.Buttons[0].interactable);
        myReplenishStore.Transforms[0].gameObject.SetActive(!myReplenishStore.Buttons[0].interactable);
        myReplenishStore.Text[0].text = TextFormatter.ConvertFramesToTime(Mathf.FloorToInt(myTargetInventories[1].timerReplenish + 60), 2);
    }
    /// <summary>
    /// True once the store timer reaches zero or below, and always true in a debug build.
    /// </summary>
    public bool ReturnStoreReplenishButton()
    {
        return myTargetInventories[1].timerReplenish <= 0 || Debug.isDebugBuild;
    }
    /// <summary>
    /// Only works in a store. It replaces the store inventory with a new one from Career_Data in
    /// both the profile's altInventory and slot 1, and redraws the list if the store tab is
    /// showing. It then restarts the timer so the button disables again, plays a sound and saves
    /// the career.
    /// </summary>
    public void ReplenishStore()
    {
        if (linkUI_Profile.myContext != UI_Profile.ProfileContext.Store) { return; }
        linkUI_Profile.altInventory = myTargetInventories[1] = Career_Data.ReturnStore(0, true);
        if (InvTab.currentTab.myType == InvTab.TabType.Theirs)
        {
            ApplyTab(InvTab.TabType.Theirs);
        }
        myTargetInventories[1].timerReplenish = 36000;
        UpdateReplenish();
        UI_ButtonEvents.MenuSound(Audio_Manager.ButtonSounds.Close);
        Game_Manager.SaveCareer();
    }

    /// <summary>
    /// Destroys the GameObject of every icon and starts a new list. selectedIcon is not touched
    /// here.
    /// </summary>
    public void WipeInventoryIcons()
    {
        for (int i = 0; i < myIcons.Count; i++)
        {
            Destroy(myIcons[i].gameObject);
        }
        myIcons = new List<UI_InvIcon>();
    }
    /// <summary>
    /// A null texture makes the method render one just for this item. Passing false to SetParent
    /// keeps the template's local layout values. The new icon follows the current type filter but
    /// is not sorted, so callers sort afterwards, as DisplayInventory and ClickEquipCheck do.
    /// </summary>
    public UI_InvIcon NewIcon(Item_Data inItem, RenderTexture inTex2D)
    {
        UI_InvIcon newIcon = Instantiate(defaultIcon) as UI_InvIcon;
        if (inTex2D == null)
        {
            inTex2D = ReturnIconImages(new Item_Data[] { inItem }, originalIconBG)[0];
        }
        newIcon.InitIcon(this, inItem, inTex2D);
        newIcon.transform.SetParent(defaultIcon.transform.parent, false);
        newIcon.gameObject.SetActive(true);
        myIcons.Add(newIcon);
        DecideEnableItem(newIcon);
        return newIcon;
    }
    /// <summary>
    /// The selection is cleared before DeselectMe runs, and the icon leaves the list before it is
    /// destroyed, so later index lookups no longer see it.
    /// </summary>
    public void RemoveIcon(UI_InvIcon inIcon)
    {
        if (inIcon == selectedIcon)
        {
            selectedIcon = null;
        }
        inIcon.DeselectMe();
        myIcons.Remove(inIcon);
        Destroy(inIcon.gameObject);
    }
    /// <summary>
    /// List.Sort is not stable, so icons of the same type rank may change order between sorts.
    /// Sibling indices are assigned from 1 upward in sorted order.
    /// </summary>
    public void SortIcons()
    {
        myIcons.Sort(UI_Inventory_ItemSortTypes);
        int i = 1;
        foreach (UI_InvIcon icon in myIcons)
        {
            icon.transform.SetSiblingIndex(i);
            i++;
        }
    }
    /// <summary>
    /// Compares the SortTypes rank of the two items' runtime types. For example, a ranged weapon
    /// (rank 0) against armor (rank 2) returns -1, so the ranged weapon comes first. Two items with
    /// the same rank return 0.
    /// </summary>
    int UI_Inventory_ItemSortTypes(UI_InvIcon a, UI_InvIcon b)
    {
        if (SortTypes.IndexOf(a.myLinkedItem.GetType()) == SortTypes.IndexOf(b.myLinkedItem.GetType()))
        {
            return 0;
        }
        else if (SortTypes.IndexOf(a.myLinkedItem.GetType()) > SortTypes.IndexOf(b.myLinkedItem.GetType()))
        {
            return 1;
        }
        return -1;
    }
    /// <summary>
    /// An icon is marked Unavailable only in a store, on the Theirs tab, when Market_Main says the
    /// current character cannot afford its modified price. The price is computed with the resale
    /// flag set for items sold this session; every other icon is Available.
    /// </summary>
    private void ColorIcons()
    {
        Char_Data compareChar = linkUI_Profile.currentChar;//Since this is just used to compare, not do any calcs, we don't really need to recalc a combatchar.
        foreach (UI_InvIcon icon in myIcons)
        {
            icon.SetMyActive(linkUI_Profile.myContext != UI_Profile.ProfileContext.Store || InvTab.currentTab.myType != InvTab.TabType.Theirs || Market_Main.CanAfford(compareChar, Market_Main.ReturnModifiedPlayerResale(compareChar, soldItems.Contains(icon.myLinkedItem), icon.myItemCost)) ? UI_InvIcon.ButtonActive.Available : UI_InvIcon.ButtonActive.Unavailable);
        }
    }
    /// <summary>
    /// Filled only by the Sell action. An item in this set is priced with the resale flag even on
    /// the Theirs tab, both in ColorIcons and in AdjustBuySellCost.
    /// </summary>
    protected HashSet<Item_Data> soldItems;

    /// <summary>
    /// Renders one 128x128 texture per item using a temporary icon camera placed far from the
    /// scene, plus a temporary light. An item whose card has a model reference gets that model
    /// posed in front of the camera; any other item renders an empty object, so only the background
    /// shows. Null items leave a null entry in the result. The camera and light are destroyed
    /// before the method returns.
    /// </summary>
    public static RenderTexture[] ReturnIconImages(Item_Data[] inItems, Texture2D iconBG)
    {
        RenderTexture[] nTex2D = new RenderTexture[inItems.Length];
        Camera cameraRef = (Instantiate(Resources.Load("Cameras/Camera_InvIcon")) as GameObject).GetComponent<Camera>();
        cameraRef.enabled = true;
        cameraRef.transform.position = new Vector3(5000, 9000, -5000);
        Light nLight = new GameObject().AddComponent<Light>();
        nLight.color = Color.white;
        nLight.intensity = 1.6f;
        nLight.transform.forward = Vector3.forward + Vector3.left * 0.3f + Vector3.down;

        for (int i = 0; i < inItems.Length; i++)
        {
            if (inItems[i] != null)
            {
                GameObject newItem;
                GameObject objRef = null;
                // The card is read only when the item has a card name, and its model only when the
                // card exists.
                if (inItems[i].myCardName != null)
                {
                    StatCard_Item SC = inItems[i].myCard;
                    if (SC)
                    {
                        objRef = SC.myRef;
                    }
                }
                if (objRef != null)//use card
                {
                    // Spawns the model at the camera and faces it along the camera's left axis.
                    // The next steps move it forward and turn it for the shot.
                    newItem = Instantiate(objRef, cameraRef.transform.position, Quaternion.LookRotation(-cameraRef.transform.right, Vector3.up)) as GameObject;
                    Item_Main tRef = newItem.GetComponent<Item_Main>();
                    if (tRef)
                    {
                        tRef.Init(inItems[i] as Item_Data_Held);//Might error out with non-held item types. If that's true, change the card's folder to payload.
                    }
                    newItem.transform.position += cameraRef.transform.forward * 2;//Under presumption the camera is exactly 2M away.
                    // Armor is laid face-up toward the camera and tilted 10 degrees about two
                    // axes.
                    if (inItems[i].ReturnIsType(typeof(Item_Data_Armor)))
                    {
                        newItem.transform.rotation = Quaternion.LookRotation(cameraRef.transform.up, cameraRef.transform.forward);//Facing up.
                        newItem.transform.Rotate(Vector3.forward, 10);
                        newItem.transform.Rotate(Vector3.right, -10);
                    }
                    else
                    {
                        // Other items are turned 50 degrees, tipped 5 degrees and pulled back
                        // along their own forward by a tenth of their collider width. This needs a
                        // Collider on the spawned model. Melee weapons are then rotated a further
                        // 90 degrees.
                        newItem.transform.Rotate(Vector3.up, -50);
                        newItem.transform.Rotate(Vector3.right, -5);
                        newItem.transform.position -=
                            newItem.transform.forward * (newItem.GetComponent<Collider>().bounds.size.x * 0.1f);
                        if (tRef && tRef.amHeld && tRef.amHeld.myStats.WeaponCategory == WeaponCategories.Melee)
                        {
                            newItem.transform.Rotate(Vector3.right, 90);
                        }
                    }
                    // Removes the live held-item behaviour so the posed model stays a still prop.
                    Destroy(newItem.GetComponent<Item_Held>());
                }
                else//Use item.
                {
                    newItem = new GameObject();
                    newItem.transform.position = cameraRef.transform.position;
                    newItem.transform.rotation = Quaternion.LookRotation(-cameraRef.transform.right, Vector3.up);
                }

                ConvertItemToGUI(newItem, true, true, 0.35f, new Color(0.8f, 0.8f, 0.8f, 1), nLight);
                // Each item gets its own new render texture, and the camera is pointed at it
                // before rendering.
                nTex2D[i] = cameraRef.targetTexture = new RenderTexture(128, 128, 16);
                nTex2D[i].Create();

                cameraRef.targetTexture.name = inItems[i].myName;
                // The background is blitted into the texture first, and the camera then draws the
                // model over it.
                Graphics.Blit(iconBG, cameraRef.targetTexture);
                cameraRef.Render();
                // Destroy happens only at the end of the frame, so the model is moved 100 units
                // aside to keep it out of the next item's render in this loop.
                newItem.transform.position += Vector3.right * 100;
                Destroy(newItem);
            }
        }
        // The camera is given a throwaway 2x2 target and rendered once, so the last icon texture
        // is no longer its target when the camera is destroyed.
        cameraRef.targetTexture = new RenderTexture(2, 2, 0);
        cameraRef.Render();
        RenderTexture.active = null;
        Destroy(nLight.gameObject);
        Destroy(cameraRef.gameObject);
        return nTex2D;
    }

    /// <summary>
    /// Turns a live item object into a menu-display model. Particle systems and Effect_Room objects
    /// are removed, every renderer moves to the GUI layer with cloned materials using the menu
    /// shader and outline, and the Rigidbody is removed. For icons, skinned meshes are swapped for
    /// static ones.
    /// </summary>
    public static void ConvertItemToGUI(GameObject inItem, bool amIcon, bool glowOutline, float inOutlineThickness, Color inOutlineColor, Light inLight)
    {
        var ItemPS = inItem.GetComponentsInChildren<ParticleSystem>();
        foreach (var z in ItemPS)
        {
            Destroy(z);
        }
        var itemEffect = inItem.GetComponentsInChildren<Effect_Room>();
        foreach (var z in itemEffect)
        {
            Destroy(z.gameObject);
            //Don't want those little trail indicators in icons.
        }
        // The outline colour is set only when glowOutline is true, but the outline thickness is
        // written on every material.
        Renderer[] modelParts = inItem.GetComponentsInChildren<Renderer>();
        for (int i = 0; i < modelParts.Length; i++)
        {
            modelParts[i].gameObject.layer = LayerMask.NameToLayer("GUI");
            Material[] modelSlots = Effects_ObjectVisuals.ReturnMaterialCloned_Array(modelParts[i].sharedMaterials);//I need to clone materials so they don't replace all instances of a shared material.
            for (int j = 0; j < modelSlots.Length; j++)
            {
                if (modelSlots[j])
                {
                    UI_Character.ApplyMenuShader(modelSlots[j], inLight);
                    if (glowOutline)
                    {
                        modelSlots[j].SetColor("_OutlineColor", inOutlineColor);
                    }
                    modelSlots[j].SetFloat("_Outline", inOutlineThickness);
                }
            }
            modelParts[i].sharedMaterials = modelSlots;
            // A SkinnedMeshRenderer and a MeshRenderer cannot share a GameObject. The skinned one,
            // and any Cloth depending on it, must therefore be removed with DestroyImmediate
            // before the MeshRenderer is added. A deferred Destroy would still be present at that
            // point.
            if (amIcon && modelParts[i].GetComponent<SkinnedMeshRenderer>())
            {
                SkinnedMeshRenderer oldSMR = modelParts[i].GetComponent<SkinnedMeshRenderer>();
                // Read after the cloned materials were assigned to this renderer, so the static
                // copy keeps the cloned and shaded materials.
                Material[] targetMats = oldSMR.sharedMaterials;
                Mesh targetMesh = oldSMR.sharedMesh;
                Cloth deadCloth = modelParts[i].GetComponent<Cloth>();
                GameObject smrObject = modelParts[i].gameObject;
                if (deadCloth)
                {
                    DestroyImmediate(deadCloth);
                }
                DestroyImmediate(oldSMR);
                smrObject.AddComponent<MeshRenderer>().sharedMaterials = targetMats;
                // An existing MeshFilter is reused, and one is added only when none is present.
                MeshFilter nFilter = smrObject.GetComponent<MeshFilter>();
                if (nFilter == null)
                {
                    nFilter = smrObject.AddComponent<MeshFilter>();
                }
                nFilter.sharedMesh = targetMesh;
            }
        }
        if (inItem.GetComponent<Rigidbody>())
        {
            Destroy(inItem.GetComponent<Rigidbody>());
        }
    }

    /// <summary>
    /// Component added to each of the two action buttons. Its index (0 or 1), together with the
    /// context and the current tab, picks its action in SetType, and the window calls
    /// CanRunEquipEvent and then ClickEquipEvent with it.
    /// </summary>
    public class EquipButton : MonoBehaviour
    {
        private Button myButton;
        private Text myText;
        private Image myArrowL, myArrowR, myFrame, myFrameSelect;
        public enum EquipType { Equip, Unequip, Buy, Sell, Take, Give, Drop, None }
        public EquipType myType;
        private int myIndex;
        private Text myTip;
        private UI_Inventory myInventoryUI;
        /// <summary>
        /// Needs child objects named Frame, FrameGlow, Text, ArrowL, ArrowR and Tip, plus a Button
        /// on the same object. If a child is missing, the chained GetComponent call throws. The tip
        /// starts hidden.
        /// </summary>
        public EquipButton Init(UI_Inventory inUI, int inButtonIndex, UI_Profile.ProfileContext inContext)
        {
            myInventoryUI = inUI;
            myButton = GetComponent<Button>();
            myFrame = transform.Find("Frame").GetComponent<Image>();
            myFrameSelect = transform.Find("FrameGlow").GetComponent<Image>();
            myText = transform.Find("Text").GetComponent<Text>();
            myArrowL = transform.Find("ArrowL").GetComponent<Image>();
            myArrowR = transform.Find("ArrowR").GetComponent<Image>();
            myTip = transform.Find("Tip").GetComponent<Text>();
            myTip.enabled = false;
            myIndex = inButtonIndex;
            return this;
        }

        /// <summary>
        /// Maps the context, tab and index to an action. In a store, button 0 always sells and
        /// button 1 buys. In Combat, only the Equipped tab has actions (Unequip and Drop). A
        /// context not listed leaves the previous action in place. The button is then relabelled
        /// and disabled until an icon is selected.
        /// </summary>
        public void SetType(UI_Profile.ProfileContext inContext, InvTab.TabType inTab)
        {
            if (inContext == UI_Profile.ProfileContext.Store)
            {
                if (inTab == InvTab.TabType.Theirs)
                {
                    if (myIndex == 0)
                    {
                        myType = EquipType.Sell;
                    }
                    if (myIndex == 1)
                    {
                        myType = EquipType.Buy;
                    }
                }
                if (inTab == InvTab.TabType.Equipped)
                {
                    if (myIndex == 0)
                    {
                        myType = EquipType.Sell;
                    }
                    if (myIndex == 1)
                    {
                        myType = EquipType.Buy;
                    }
                }
                if (inTab == InvTab.TabType.Pack)
                {
                    if (myIndex == 0)
                    {
                        myType = EquipType.Sell;
                    }
                    if (myIndex == 1)
                    {
                        myType = EquipType.Buy;
                    }
                }
            }
            else if (inContext == UI_Profile.ProfileContext.Storage)
            {
                if (inTab == InvTab.TabType.Theirs)
                {
                    if (myIndex == 0)
                    {
                        myType = EquipType.Take;
                    }
                    if (myIndex == 1)
                    {
                        myType = EquipType.Equip;
                    }
                }
                if (inTab == InvTab.TabType.Equipped)
                {
                    if (myIndex == 0)
                    {
                        myType = EquipType.Give;
                    }
                    if (myIndex == 1)
                    {
                        myType = EquipType.Unequip;
                    }
                }
                if (inTab == InvTab.TabType.Pack)
                {
                    if (myIndex == 0)
                    {
                        myType = EquipType.Give;
                    }
                    if (myIndex == 1)
                    {
                        myType = EquipType.Equip;
                    }
                }
            }
            else if (inContext == UI_Profile.ProfileContext.Base)
            {
                if (inTab == InvTab.TabType.Theirs)
                {
                    if (myIndex == 0)
                    {
                        myType = EquipType.None;
                    }
                    if (myIndex == 1)
                    {
                        myType = EquipType.None;
                    }
                }
                if (inTab == InvTab.TabType.Equipped)
                {
                    if (myIndex == 0)
                    {
                        myType = EquipType.Unequip;
                    }
                    if (myIndex == 1)
                    {
                        myType = EquipType.Drop;
                    }
                }
                if (inTab == InvTab.TabType.Pack)
                {
                    if (myIndex == 0)
                    {
                        myType = EquipType.Equip;
                    }
                    if (myIndex == 1)
                    {
                        myType = EquipType.Drop;
                    }
                }
            }
            else if (inContext == UI_Profile.ProfileContext.Combat)
            {
                if (inTab == InvTab.TabType.Theirs)
                {
                    if (myIndex == 0)
                    {
                        myType = EquipType.None;
                    }
                    if (myIndex == 1)
                    {
                        myType = EquipType.None;
                    }
                }
                if (inTab == InvTab.TabType.Equipped)
                {
                    if (myIndex == 0)
                    {
                        myType = EquipType.Unequip;
                    }
                    if (myIndex == 1)
                    {
                        myType = EquipType.Drop;
                    }
                }
                if (inTab == InvTab.TabType.Pack)
                {
                    if (myIndex == 0)
                    {
                        myType = EquipType.None;
                    }
                    if (myIndex == 1)
                    {
                        myType = EquipType.None;
                    }
                }
            }
            else if (inContext == UI_Profile.ProfileContext.Loot)
            {
                if (inTab == InvTab.TabType.Theirs)
                {
                    if (myIndex == 0)
                    {
                        myType = EquipType.Equip;
                    }
                    if (myIndex == 1)
                    {
                        myType = EquipType.Take;
                    }
                }
                if (inTab == InvTab.TabType.Equipped)
                {
                    if (myIndex == 0)
                    {
                        myType = EquipType.Unequip;
                    }
                    if (myIndex == 1)
                    {
                        myType = EquipType.Give;
                    }
                }
                if (inTab == InvTab.TabType.Pack)
                {
                    if (myIndex == 0)
                    {
                        myType = EquipType.Equip;
                    }
                    if (myIndex == 1)
                    {
                        myType = EquipType.Give;
                    }
                }
            }
            NameMe(inContext);
            SetTipText(inContext);
            SetArrows(inContext);
            SetEquipActive(false);
        }
        /// <summary>
        /// The label is the action name in capitals, for example Unequip becomes "UNEQUIP" and None
        /// becomes "NONE". Give in Storage reads "STORE".
        /// </summary>
        public void NameMe(UI_Profile.ProfileContext inContext)
        {
            myText.text = myType.ToString().ToUpper();
            if (inContext == UI_Profile.ProfileContext.Storage && myType == EquipType.Give)
            {
                myText.text = "STORE";
            }
        }
        /// <summary>
        /// Only the Equip action has a tip, listing the Shift, Ctrl and Alt modifiers that
        /// CanRunEquipEvent and ClickEquipEvent read.
        /// </summary>
        public void SetTipText(UI_Profile.ProfileContext inContext)
        {
            if (myType == EquipType.Equip)
            {
                myTip.text = "*Hold <color=white>SHIFT</color> to equip to off-hand";
                myTip.text += "\n*Hold <color=white>CTRL</color> to stow on back.";
                myTip.text += "\n*Hold <color=white>ALT</color> to equip thrown weapons to your grenade slot.";
            }
            else
            {
                myTip.text = "";
            }
        }
        /// <summary>
        /// Exactly one arrow shows. It is the left arrow for Give, for Sell, and for Equip in Base,
        /// and the right arrow for everything else.
        /// </summary>
        public void SetArrows(UI_Profile.ProfileContext inContext)
        {
            myArrowL.enabled = myType == EquipType.Give || myType == EquipType.Sell || (inContext == UI_Profile.ProfileContext.Base && myType == EquipType.Equip);
            myArrowR.enabled = !myArrowL.enabled;
        }
        /// <summary>
        /// An inactive button is tinted with the button's disabled colour moved 20% toward white.
        /// The glow frame is always hidden here and comes back only through RollOver.
        /// </summary>
        public void SetEquipActive(bool inActive)
        {
            myButton.interactable = inActive;
            if (inActive)
            {
                myText.color = myFrame.color = myArrowL.color = myArrowR.color = myFrameSelect.color = Color.white;
            }
            else
            {
                myText.color = myFrame.color = myArrowL.color = myArrowR.color = Color.Lerp(myButton.colors.disabledColor, Color.white, 0.2f);
            }
            myFrameSelect.enabled = false;
        }
        /// <summary>
        /// Any action is refused with a sound while the character's world combatant is not in the
        /// Base state. For Equip with Shift held, offHand is 1. If a weapon already sits at
        /// (backStow, 0), the pair must pass the dual-wield and one-handed checks. Alt on a thrown
        /// weapon sets offHand to -1, which skips that check. Buy succeeds only if
        /// Market_Main.AttemptPurchase accepts transactionCost, and None returns false.
        /// </summary>
        public bool CanRunEquipEvent(UI_Character inTarget, Item_Data_Held inItem)
        {
            if (inTarget.myRealWorldCombatant && inTarget.myRealWorldCombatant.myState != StateList.Base)
            {
                UI_ButtonEvents.MenuSound(Audio_Manager.ButtonSounds.Exit);
                return false;
            }
            if (myType == EquipType.Equip)
            {
                int offHand = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift) ? 1 : 0;
                int backStow = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl) ? 1 : 0;
                if (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt))
                {
                    if (inItem != null && inItem.myWeaponCat == WeaponCategories.Thrown)
                    {
                        offHand = -1;
                    }
                }
                // Example: Shift held and Ctrl released gives offHand 1 and backStow 0, so the
                // item in slot 0, hand 0 is checked against the new one.
                if (offHand == 1 && inTarget.myDummyClone.ReturnItem(backStow, 0))//If a backStow index and a "true" offHand value are next to each other, you're trying to dual wield.
                {
                    if (!inTarget.myData.ReturnCanDual(inTarget.myDummyClone.ReturnItem(backStow, 0).myData, inItem) || !inTarget.myData.ReturnCanWieldOneHanded(inTarget.myDummyClone.ReturnItem(backStow, 0).myData))
                    {
                        UI_ButtonEvents.MenuSound(Audio_Manager.ButtonSounds.Exit);
                        return false;
                    }
                }
                return true;
            }
            else if (myType == EquipType.Unequip)//Don't need specific tests for backstow. This is handled by the InvIcon; It selects the back Item, rather than the default weapon.
            {
                return true;
            }
            else if (myType == EquipType.Drop)//Don't need specific tests for backstow. This is handled by the InvIcon; It selects the back Item, rather than the default weapon.
            {
                return true;
            }
            else if (myType == EquipType.Sell)
            {
                return true;
            }
            else if (myType == EquipType.Buy)
            {
                return Market_Main.AttemptPurchase(inTarget.myData, myInventoryUI.transactionCost);
            }
            else if (myType == EquipType.Take)
            {
                return true;
            }
            else if (myType == EquipType.Give)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Applies the action and returns whether it succeeded, which tells ClickEquipCheck to
        /// remove the icon. Unequip, Sell or Give on a destroy-on-unequip item only unequips it, so
        /// nothing moves to the other inventory. Equip from the Theirs tab first moves the item
        /// across, and an item that is neither held nor armor falls through to false.
        /// </summary>
        public bool ClickEquipEvent(UI_Character inTarget, Item_Data inItem)
        {
            if ((myType == EquipType.Unequip || myType == EquipType.Sell || myType == EquipType.Give) && inItem.ReturnDestroyOnUnequip())
            {
                AttemptUnequipAction(inTarget, inItem);
                UI_ButtonEvents.MenuSound(Audio_Manager.ButtonSounds.Equip);
                return true;
            }
            if (myType == EquipType.Equip)
            {
                bool amFromLoader = InvTab.currentTab.myType == InvTab.TabType.Theirs;
                if (amFromLoader)
                {
                    Market_Main.MakePurchase(myInventoryUI.selectedIcon.myLinkedItem, myInventoryUI.myTargetInventories[0], myInventoryUI.myTargetInventories[1]);
                }

                if (inItem.ReturnIsType(typeof(Item_Data_Held)))
                {
                    // Off-hand is used only when Shift is held and the main hand already holds an
                    // item. Otherwise the item goes to the main hand.
                    var offHand = (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) && inTarget.myDummyClone.ReturnHeld_Item(0) ? 1 : 0;
                    var backStow = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl) ? 1 : 0;
                    if (!inTarget.myDummyClone.myData.ReturnMyCombatant().CanCollectItem(backStow))
                    {
                        Audio_Manager.PlaySound("event:/MechanicalFoley/Moving Fan/Moving Fan Buzzer", 0.6f);
                        return false;
                    }
                    if (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt))
                    {
                        if ((inItem as Item_Data_Held).myWeaponCat == WeaponCategories.Thrown)
                        {
                            offHand = -1;
                        }
                    }
                    Item_Data_Held[] allOldItems;
                    if (offHand < 0)
                    {
                        allOldItems = new Item_Data_RangedWeapon[] { inTarget.EquipThrown(inItem as Item_Data_RangedWeapon, false) };
                    }
                    else
                    {
                        allOldItems = inTarget.EquipItem(inItem as Item_Data_Held, backStow, offHand, false);
                    }
                    // Displaced items get icons, except when equipping from the Theirs tab. In
                    // that case the visible list belongs to the other inventory.
                    foreach (var oldItem in allOldItems)
                    {
                        if (oldItem != null && !amFromLoader)
                        {
                            myInventoryUI.NewIcon(oldItem, null);
                        }
                    }
                    Audio_Manager.PlaySound("event:/Foley/Char Movement/Equipment Light", 0.6f);
                    return true;
                }
                else if (inItem.ReturnIsType(typeof(Item_Data_Armor)))
                {
                    // If the displaced armor cannot be unequipped, it is equipped again straight
                    // away. That second call returns the piece just tried, which therefore gets
                    // its icon back, and a dialog explains the refusal.
                    var destroyItem = inTarget.EquipArmor((Item_Data_Armor)inItem, false);
                    if (destroyItem != null && destroyItem.ReturnDestroyOnUnequip())
                    {
                        destroyItem = inTarget.EquipArmor(destroyItem, false);
                        var nMessage = new List<string>() { "Whoops!", "Looks like that slot is taken by an item\nthis character doesn't want to drop." };
                        List<UI_MenuButtons.ButtonInfo> nInfo4Butts = new List<UI_MenuButtons.ButtonInfo>();
                        nInfo4Butts.Add(new UI_MenuButtons.ButtonInfo("Darn", null));
                        UI_MenuButtons.NewMenu(nMessage, null, nInfo4Butts);
                    }
                    if (destroyItem != null && !amFromLoader)
                    {
                        myInventoryUI.NewIcon(destroyItem, null);
                    }
                    Audio_Manager.PlaySound("event:/Foley/Char Movement/Equipment Medium", 0.6f);
                    return true;
                }
            }
            else
            {
                if (myType == EquipType.Unequip)
                {
                    UI_ButtonEvents.MenuSound(Audio_Manager.ButtonSounds.Equip);
                    return AttemptUnequipAction(inTarget, inItem);
                }
                else if (myType == EquipType.Drop)
                {
                    UI_ButtonEvents.MenuSound(Audio_Manager.ButtonSounds.Equip);

                    if (!AttemptDropAction(inTarget, inItem))
                    {
                        return false;
                    }
                    return true;
                }
                else if (myType == EquipType.Sell)
                {
                    AttemptUnequipAction(inTarget, inItem);
                    myInventoryUI.soldItems.Add(myInventoryUI.selectedIcon.myLinkedItem);
                    Market_Main.MakePurchase(myInventoryUI.selectedIcon.myLinkedItem, myInventoryUI.myTargetInventories[1], myInventoryUI.myTargetInventories[0]);
                    inTarget.myData.myCash += myInventoryUI.transactionCost;
                    myInventoryUI.linkUI_Profile.UpdateCash();
                    UI_ButtonEvents.MenuSound(Audio_Manager.ButtonSounds.BuySell);
                    return true;
                }
                else if (myType == EquipType.Buy)
                {
                    Market_Main.MakePurchase(myInventoryUI.selectedIcon.myLinkedItem, myInventoryUI.myTargetInventories[0], myInventoryUI.myTargetInventories[1]);
                    myInventoryUI.linkUI_Profile.UpdateCash();
                    UI_ButtonEvents.MenuSound(Audio_Manager.ButtonSounds.BuySell);
                    return true;
                }
                else if (myType == EquipType.Take)
                {
                    Market_Main.MakePurchase(myInventoryUI.selectedIcon.myLinkedItem, myInventoryUI.myTargetInventories[0], myInventoryUI.myTargetInventories[1]);
                    UI_ButtonEvents.MenuSound(Audio_Manager.ButtonSounds.Equip);
                    return true;
                }
                else if (myType == EquipType.Give)
                {
                    AttemptUnequipAction(inTarget, inItem);
                    Market_Main.MakePurchase(myInventoryUI.selectedIcon.myLinkedItem, myInventoryUI.myTargetInventories[1], myInventoryUI.myTargetInventories[0]);
                    UI_ButtonEvents.MenuSound(Audio_Manager.ButtonSounds.Equip);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Held items are unequipped from their slot and hand if held, otherwise from the thrown
        /// slot if they are the held throwable. Armor is unequipped only when it is the piece
        /// currently worn in its slot. In any other case it returns false, as for a pack item.
        /// </summary>
        public bool AttemptUnequipAction(UI_Character inTarget, Item_Data inItem)
        {
            if (inItem.ReturnIsType(typeof(Item_Data_Held)))
            {
                var slotPos = inTarget.myData.ReturnItemSlot((Item_Data_Held)inItem);
                if (slotPos.slot >= 0)
                {
                    inTarget.UnequipItem(slotPos.slot, slotPos.hand, false);
                    return true;
                }
                else if (inTarget.myData.ReturnAmHeldThrowable(inItem))
                {
                    inTarget.UnequipThrown(false);
                    return true;
                }
            }
            else if (inItem.ReturnIsType(typeof(Item_Data_Armor)))
            {
                var armRef = (Item_Data_Armor)inItem;
                if (inTarget.myData.ReturnArmor(armRef.myArmorSlot) == armRef)
                {
                    inTarget.UnequipArmor(armRef.myArmorSlot, false);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Only held items can be dropped. An equipped item is removed from the menu clone and,
        /// when the character has a world combatant, dropped from it. An unequipped item is spawned
        /// in the world at the combatant's central point in its room. Both paths return true, even
        /// when there is no world combatant.
        /// </summary>
        public bool AttemptDropAction(UI_Character inTarget, Item_Data inItem)
        {
            if (!inItem.ReturnIsType(typeof(Item_Data_Held)))
            {
                Debug.Log("Drop! Not held item type: " + inItem.myName);
                return false;
            }

            var slotPos = inTarget.myData.ReturnItemSlot((Item_Data_Held)inItem);
            if (slotPos.slot >= 0)//It's held.
            {
                Debug.Log("Item was Equipped");
                inTarget.myDummyClone.DestroyHeld(slotPos.slot, slotPos.hand);
                if (inTarget.myRealWorldCombatant)
                {
                    inTarget.myRealWorldCombatant.DropHeld((inItem.myItemObject as Item_Held));
                }
                return true;
            }
            else
            {

                Debug.Log("Item was  NOT Equipped");
                if (inTarget.myRealWorldCombatant)
                {
                    Item_Held.CreateHeld(inItem as Item_Data_Held, inTarget.myRealWorldCombatant.myAnimator.ReturnCentralPoint().position, default(Quaternion), inTarget.myData.ReturnMyCombatant().myRoom);
                }
                return true;//Drop item that isn't held.
            }
        }
        /// <summary>
        /// The tip and glow appear only over an interactable button. Leaving hides the glow in any
        /// case and hides the tip only when the button is interactable.
        /// </summary>
        public void RollOver()
        {
            if (myButton.interactable)
            {
                myTip.enabled = true;
                myFrameSelect.enabled = true;
            }
        }
        public void RollOut()
        {
            myFrameSelect.enabled = false;
            if (myButton.interactable)
            {
                myTip.enabled = false;
            }
        }
    }

    /// <summary>
    /// Component added to each tab toggle. currentTab is static, so it is shared by every tab and
    /// every inventory window, and it is what ApplyTab, ColorIcons and the button logic read.
    /// </summary>
    public class InvTab : MonoBehaviour
    {
        public enum TabType { Theirs, Equipped, Pack }
        public TabType myType;
        public UI_Inventory myInventory;
        private Text myText;
        private Toggle myToggle;
        public static InvTab currentTab;

        /// <summary>
        /// Needs a Text and a Toggle on the same GameObject. The label and enabled state are set
        /// once, here.
        /// </summary>
        public InvTab Init(UI_Inventory inInv, TabType inType, UI_Profile.ProfileContext inContext)
        {
            myInventory = inInv;
            myType = inType;
            myText = GetComponent<Text>();
            myToggle = GetComponent<Toggle>();
            NameMe(inContext);
            DisableTabs(inContext);
            return this;
        }
        /// <summary>
        /// The Theirs tab is labelled for Store, Storage or Loot. In any other context it gets
        /// "ERROR", which DisableTabs uses to hide that tab.
        /// </summary>
        public void NameMe(UI_Profile.ProfileContext inContext)
        {
            if (myType == TabType.Theirs)
            {
                if (inContext == UI_Profile.ProfileContext.Store)
                {
                    myText.text = "STORE";
                }
                else if (inContext == UI_Profile.ProfileContext.Storage)
                {
                    myText.text = "STORAGE";
                }
                else if (inContext == UI_Profile.ProfileContext.Loot)
                {
                    myText.text = "LOOT";
                }
                else
                {
                    myText.text = "ERROR";
                }
            }
            else if (myType == TabType.Equipped)
            {
                myText.text = "WORN";
            }
            else if (myType == TabType.Pack)
            {
                myText.text = "PACK";
            }
        }
        /// <summary>
        /// The Equipped tab is always interactable, and the Pack tab is locked only in Combat.
        /// </summary>
        public void DisableTabs(UI_Profile.ProfileContext inContext)
        {
            if (myType == TabType.Theirs)
            {
                myToggle.gameObject.SetActive(myText.text != "ERROR");
            }
            else if (myType == TabType.Equipped)
            {
                myToggle.interactable = true;
            }
            else if (myType == TabType.Pack)
            {
                myToggle.interactable = !(inContext == UI_Profile.ProfileContext.Combat);
            }
        }
        /// <summary>
        /// Repeated clicks on the current tab are ignored, so the list is not rebuilt for nothing.
        /// </summary>
        public void ClickTab()
        {
            if (currentTab == this)
            {
                return;
            }
            currentTab = this;
            myInventory.ApplyTab(myType);
        }
        /// <summary>
        /// Cycles through the tabs that are interactable and active, in creation order, and wraps
        /// to the first. In Combat only Equipped qualifies, so index 0 moves to 1, wraps to 0 and
        /// reselects itself. The switch happens by turning the next toggle on.
        /// </summary>
        public static void NextTab()
        {
            var localList = currentTab.myInventory.myTabButtons.FindAll((InvTab o) => o.myToggle.IsInteractable() && o.isActiveAndEnabled);
            int currentIndex = localList.IndexOf(currentTab);
            int targetIndex = (currentIndex + 1);
            if (targetIndex >= localList.Count)
            {
                targetIndex = 0;
            }
            Debug.Log("Swapped tabs to " + targetIndex + " from " + currentIndex + " of total valid " + localList.Count);
            localList[targetIndex].myToggle.isOn = true;
        }
    }

    /// <summary>
    /// Preview models put on the menu character by ApplyGhosting, and the worn item tinted by
    /// ApplyHighlighting. CancelGhosting and CancelHighlighting undo them and clear these fields.
    /// </summary>
    public Item_Main[] ghostedItems;
    public Item_Main highlightedItem;

    public void OnClickEquip(Button inButton)
    {
        // Stored so that ClickEquipCheck, run directly or later from the destroy dialog's Yes
        // button, knows which button was pressed.
        clickedEquipButton = inButton.GetComponent<EquipButton>();
        // The selected item is cast to Item_Data_Held, so armor arrives as null. Only the Equip
        // branch reads the item, and it skips the thrown check when the item is null.
        if (selectedIcon && clickedEquipButton.CanRunEquipEvent(linkUI_Profile.linkUI_Character, selectedIcon.myLinkedItem as Item_Data_Held))
        {
            // Previews are cleared before the action, so they do not stay on the character after
            // the equipment changes.
            CancelGhosting();
            CancelHighlighting();
            if (ReturnRunEquipEventImmediately(selectedIcon.myLinkedItem, clickedEquipButton))
            {
                ClickEquipCheck();
            }
        }
    }

    /// <summary>
    /// Type filter. 0 shows all, 1 ranged weapons, 2 held items that are not ranged, 3 armor, and
    /// any other value hides every icon.
    /// </summary>
    int sortCategory;

    /// <summary>
    /// The filter only toggles icon visibility. Icons stay in myIcons and still count toward the
    /// capacity text.
    /// </summary>
    public void OnClickToggleItemSort(int i)
    {
        sortCategory = i;
        DecideEnableAllItems();
    }

    private void DecideEnableAllItems()
    {
        foreach (var i in myIcons)
        {
            DecideEnableItem(i);
        }
    }
    private void DecideEnableItem(UI_InvIcon inIcon)
    {
        var targetObj = inIcon.gameObject;
        switch (sortCategory)
        {
            case 0:
                targetObj.SetActive(true);
                break;
            case 1:
                targetObj.SetActive(inIcon.myLinkedItem.ReturnIsType(typeof(Item_Data_RangedWeapon)));
                break;
            case 2:
                targetObj.SetActive(inIcon.myLinkedItem.ReturnIsType(typeof(Item_Data_Held)) && !inIcon.myLinkedItem.ReturnIsType(typeof(Item_Data_RangedWeapon)));
                break;
            case 3:
                targetObj.SetActive(inIcon.myLinkedItem.ReturnIsType(typeof(Item_Data_Armor)));
                break;
            default:
                targetObj.SetActive(false);
                break;
        }
    }

    private EquipButton clickedEquipButton;
    /// <summary>
    /// Runs the stored button's action on the selected item. On success it removes that icon,
    /// re-sorts while keeping the scrollbar position, refreshes the price and tints, and selects
    /// the icon now at the old index, or the one before it. For example, removing index 4 of 5
    /// selects index 3, and removing the only icon selects nothing. It always returns true so it
    /// can serve as a dialog callback.
    /// </summary>
    public bool ClickEquipCheck()
    {
        if (clickedEquipButton.ClickEquipEvent(linkUI_Profile.linkUI_Character, selectedIcon.myLinkedItem))
        {
            int neIndex = myIcons.IndexOf(selectedIcon);
            RemoveIcon(selectedIcon);
            float temp = myScrollbar.value;
            SortIcons();
            myScrollbar.value = temp;
            ResetBuySellCost();
            ColorIcons();
            CloseAllStatWindows();
            if (neIndex >= myIcons.Count)
            {
                neIndex -= 1;
            }
            if (neIndex > -1)
            {
                myIcons[neIndex].SelectMe();
            }
        }
        return true;
    }

    /// <summary>
    /// Only Unequip of a destroy-on-unequip item is held back for the confirmation dialog. Sell and
    /// Give of such an item run straight away.
    /// </summary>
    public bool ReturnRunEquipEventImmediately(Item_Data inItem, EquipButton inEquipButton)
    {
        if (inEquipButton.myType == EquipButton.EquipType.Unequip)
        {
            if (inItem.ReturnDestroyOnUnequip())
            {
                Choice_DestroyArmor();
                return false;//Return false so it doesn't equip until you choose.
            }
        }
        return true;
    }

    public void OnRollOverEquip(Button inButton)
    {
        inButton.GetComponent<EquipButton>().RollOver();
    }
    public void OnRollOutEquip(Button inButton)
    {
        inButton.GetComponent<EquipButton>().RollOut();
    }

    /// <summary>
    /// Selecting an icon enables the buttons for this context and prices the item.
    /// </summary>
    public void IconSelected(UI_InvIcon inIcon)
    {
        selectedIcon = inIcon;
        CheckEquipButtonActive();
        AdjustBuySellCost(inIcon);
    }
    public void IconDeselected(UI_InvIcon inIcon)
    {
        selectedIcon = null;
        DeactivateAllEquip();
        ResetBuySellCost();
        CancelGhosting();
        CancelHighlighting();
    }

    /// <summary>
    /// The starting values depend on whether an icon is selected, but every listed context
    /// overwrites them. In a store, button 0 (Sell) is enabled off the Theirs tab and button 1
    /// (Buy) only on it. Combat enables only button 1.
    /// </summary>
    public void CheckEquipButtonActive()
    {
        bool[] flagEquipActive = new bool[] { selectedIcon != null, selectedIcon != null };
        if (linkUI_Profile.myContext == UI_Profile.ProfileContext.Store)
        {
            flagEquipActive = new bool[] { InvTab.currentTab.myType != InvTab.TabType.Theirs, InvTab.currentTab.myType == InvTab.TabType.Theirs };
        }
        else if (linkUI_Profile.myContext == UI_Profile.ProfileContext.Storage)
        {
            flagEquipActive = new bool[] { true, true };
        }
        else if (linkUI_Profile.myContext == UI_Profile.ProfileContext.Base)
        {
            flagEquipActive = new bool[] { true, true };
        }
        else if (linkUI_Profile.myContext == UI_Profile.ProfileContext.Combat)
        {
            flagEquipActive = new bool[] { false, true };
        }
        else if (linkUI_Profile.myContext == UI_Profile.ProfileContext.Loot)
        {
            flagEquipActive = new bool[] { true, true };
        }
        for (int i = 0; i < flagEquipActive.Length; i++)
        {
            myEquipButtons[i].SetEquipActive(flagEquipActive[i]);
        }
    }
    public void DeactivateAllEquip()
    {
        for (int i = 0; i < myEquipButtons.Length; i++)
        {
            myEquipButtons[i].SetEquipActive(false);
        }
    }

    /// <summary>
    /// Price of the selected icon, set by AdjustBuySellCost. Buy checks it and Sell credits it.
    /// </summary>
    protected int transactionCost;
    public void ResetBuySellCost()
    {
        myBuySellAmount.text = "";
    }
    /// <summary>
    /// Items on the player's side, or sold this session, are priced with the resale flag. Other
    /// store items use the full price. If a Theirs item costs more than the character's cash, the
    /// text turns a half-red tint. The price is computed even outside a store, where the text
    /// object stays hidden.
    /// </summary>
    public void AdjustBuySellCost(UI_InvIcon inIcon)
    {
        myBuySellAmount.gameObject.SetActive(inIcon && linkUI_Profile.myContext == UI_Profile.ProfileContext.Store);
        if (inIcon.gameObject.activeSelf)
        {
            var compareChar = linkUI_Profile.linkUI_Character.myDummyClone.myData;
            var markerType = InvTab.currentTab.myType != InvTab.TabType.Theirs || soldItems.Contains(inIcon.myLinkedItem) ? 0 : 1;
            transactionCost = Market_Main.ReturnModifiedPlayerResale(compareChar, markerType == 0, inIcon.myItemCost);
            myBuySellAmount.text = inIcon.myLinkedItem.myNameShort + ": ";
            myBuySellAmount.text += TextFormatter.ConvertToDollars(transactionCost);
            if (InvTab.currentTab.myType == InvTab.TabType.Theirs && transactionCost > linkUI_Profile.currentChar.myCash)
            {
                myBuySellAmount.color = (Color.white + Color.red) / 2;
            }
            else
            {
                myBuySellAmount.color = Color.white;
            }
        }
    }

    /// <summary>
    /// Shows a preview of the item on the menu character. Held items preview in slot 0 and armor in
    /// its own slot, and the result is kept so CancelGhosting can remove it.
    /// </summary>
    public void ApplyGhosting(Item_Data inItem)
    {
        var ghostTarget = linkUI_Profile.linkUI_Character;
        if (inItem.ReturnIsType(typeof(Item_Data_Held)))
        {
            ghostedItems = ghostTarget.EquipItem_Ghost(inItem as Item_Data_Held, 0, false);
        }
        if (inItem.ReturnIsType(typeof(Item_Data_Armor)))
        {
            ghostedItems = ghostTarget.EquipArmor_Ghost(inItem as Item_Data_Armor, false);
        }
    }

    public void ApplyHighlighting(Item_Data inItem)
    {
        var highTarget = linkUI_Profile.linkUI_Character.myDummyClone;
        var flagColor = ColorCategories.Highlight;
        if (inItem.ReturnIsType(typeof(Item_Data_Armor)))
        {
            // Highlights the worn piece in the same armor slot, tinted red when unequipping it
            // would destroy it. An empty slot highlights nothing.
            var checkArmor = highTarget.ReturnArmor((inItem as Item_Data_Armor).myArmorSlot);
            if (checkArmor != null && checkArmor.myData.ReturnDestroyOnUnequip())
            {
                flagColor = ColorCategories.Red;
            }
            highlightedItem = checkArmor;
        }
        else
        {
            // A held item is looked up on the menu clone, first in its hand slots and then in the
            // thrown slot.
            var checkSpot = highTarget.myData.ReturnItemSlot(inItem as Item_Data_Held);
            if (checkSpot.slot >= 0)
            {
                highlightedItem = highTarget.ReturnItem(checkSpot.slot, checkSpot.hand);
            }
            else if (inItem == highTarget.myData.itemThrown)
            {
                highlightedItem = highTarget.ReturnThrown_Item();
            }
        }
        // The found item is tinted on the UI layer at intensity 1.5. CancelHighlighting resets it
        // to no colour at intensity 1.
        if (highlightedItem)
        {
            Effects_ObjectVisuals.ApplyColor(highlightedItem.gameObject, flagColor, true, LayerMask.NameToLayer("UI"), 1.5f);
        }
    }
    /// <summary>
    /// Does nothing when there is no preview or its first entry is already destroyed. The first
    /// entry's type decides whether the weapon or the armor preview is undone.
    /// </summary>
    public void CancelGhosting()
    {
        if (ghostedItems == null || ghostedItems.Length ==0 || !ghostedItems[0])
        {
            return;
        }
        var unequipTarget = linkUI_Profile.linkUI_Character;
        if (typeof(Item_Held).IsAssignableFrom(ghostedItems[0].GetType()))
        {
            unequipTarget.UnequipWeapon_Ghost(ghostedItems);
        }
        if (typeof(Item_Armor).IsAssignableFrom(ghostedItems[0].GetType()))
        {
            unequipTarget.UnequipArmor_Ghost(ghostedItems);
        }
        ghostedItems = null;
    }
    public void CancelHighlighting()
    {
        if (highlightedItem == null)
        {
            return;
        }
        Effects_ObjectVisuals.ApplyColor(highlightedItem.gameObject, ColorCategories.None, true, LayerMask.NameToLayer("UI"), 1f);
        highlightedItem = null;
    }

    public void OnClickSwap()
    {
        linkUI_Profile.linkUI_Character.SwapWeapons_Menu();
    }

    /// <summary>
    /// Clears the EventSystem selection after switching, so the toggle does not stay selected.
    /// </summary>
    public void OnClickToggle(Toggle inToggle)
    {
        inToggle.GetComponent<InvTab>().ClickTab();
        EventSystem.current.SetSelectedGameObject(null);
    }

    public void ApplyTab()
    {
        ApplyTab(InvTab.currentTab.myType);
    }
    /// <summary>
    /// Redraws the list for the given tab and then re-types both buttons. Re-typing also disables
    /// them until an icon is selected again. Before UpdatePeripherals has created the buttons, only
    /// the list is drawn.
    /// </summary>
    public void ApplyTab(InvTab.TabType inTab)
    {
        if (inTab == InvTab.TabType.Equipped)
        {
            DisplayInventory(null);
        }
        else if (inTab == InvTab.TabType.Pack)
        {
            DisplayInventory(myTargetInventories[0]);
        }
        else if (inTab == InvTab.TabType.Theirs)
        {
            DisplayInventory(myTargetInventories[1]);
        }
        if (myEquipButtons == null) { return; }
        foreach (var eb in myEquipButtons)
        {
            eb.SetEquipActive(false);
            eb.SetType(linkUI_Profile.myContext, inTab);
        }
    }

    /// <summary>
    /// Yes runs ClickEquipCheck with the button stored by OnClickEquip, and Cancel closes the
    /// dialog without acting. The text names the selected item, so an icon must be selected when
    /// this opens.
    /// </summary>
    public void Choice_DestroyArmor()
    {
        var nMessage = new List<string>() { "Destroy Equipment?", linkUI_Profile.currentChar.ReturnFirstName() + " is very attached to the " + selectedIcon.myLinkedItem.myName + ".\nThey'd rather no one have it than give it up.\n\nUnequipping this piece of equipment\n will destroy it. Are you sure?" };
        List<UI_MenuButtons.ButtonInfo> nInfo4Butts = new List<UI_MenuButtons.ButtonInfo>();
        nInfo4Butts.Add(new UI_MenuButtons.ButtonInfo("Yes", ClickEquipCheck));
        nInfo4Butts.Add(new UI_MenuButtons.ButtonInfo("Cancel"));
        UI_MenuButtons.NewMenu(nMessage, null, nInfo4Butts);
    }

    /// <summary>
    /// Null or destroyed entries are skipped, and every other stat window is closed.
    /// </summary>
    public void CloseAllStatWindows()
    {
        for (int i = 0; i < myItemStatsWindows.Count; i++)
        {
            if (myItemStatsWindows[i])
            {
                myItemStatsWindows[i].CloseMe();
            }
        }
    }

    public void DisplayItemStats(Item_Data inItem)
    {
    }

}
