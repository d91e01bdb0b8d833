/*
 * Drives a recoloring panel that previews tint, glow, alternate-material and alternate-mesh
 * choices on a dummy character and prices them. OpenMe resets the panel and builds toggle icons
 * for the available color pairs and solos, plus material and mesh sets for armor. It then replays
 * the remembered selections through the toggle events. Those events write the chosen values into
 * currentColors and currentAlt, repaint the dummy, and recompute the cost shown in tokens or cash.
 * CurrentToggles is the shared record of the selected icon per slot, and FinishColorizing copies
 * the picked values back onto the item or character.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_StatsColorPicker : MonoBehaviour
{
    #region Variables
    /// <summary>
    /// Preview character whose cloned armor slots and body parts receive the previewed color,
    /// material and mesh changes.
    /// </summary>
    public UI_Character Dummy;

    [Header("Visual Dictionaries")]
    public Text itemName;
    public Text changeCost;
    /// <summary>
    /// Template token icon; the cost display clones it once per token and keeps the clones in
    /// createdTokens.
    /// </summary>
    public GameObject TokenIcon;
    private List<GameObject> createdTokens = new List<GameObject>();
    public Image iconBG;
    /// <summary>
    /// Every icon this panel instantiates (color, material and mesh), so ClearOldIcons can destroy
    /// them all on the next opening.
    /// </summary>
    private List<UI_Ref_Storage> allColorIcons = new List<UI_Ref_Storage>();
    /// <summary>
    /// Selected icon per slot: 0 holds the tint pair, 2 the glass or blood solo, 3 the material set
    /// and 4 the mesh set. A null slot means nothing is picked there.
    /// </summary>
    private UI_Ref_Storage[] CurrentToggles = new UI_Ref_Storage[5];

    [Header("Primary Color Section")]
    public UI_Ref_Storage Prefab_Primary;
    public UI_Ref_Storage Prefab_Secondary;

    [Header("Tertiary Color Section")]
    public UI_Ref_Storage Prefab_Glass;

    [Header("Quattro Color Section")]
    public UI_Ref_Storage Prefab_Material;
    public UI_Ref_Storage Prefab_Mesh;

    [Header("Toggle Groups")]
    public Text Name_Tint, Name_Glow, Desc_Tint, Desc_Glow;
    public ToggleGroup Group_Tints, Group_Glow;
    public Button InvertSwatchButton;

    /// <summary>
    /// The tint colors below average each hue with grey, so red (1,0,0) becomes (0.75,0.25,0.25).
    /// </summary>
    [Header("Color Lists")]
    private static List<Color> UnlockedColors_Tint = new List<Color>() { (Color.red + Color.grey) / 2, (Color.green + Color.grey) / 2, (Color.blue + Color.grey) / 2, (Color.yellow + Color.grey) / 2, (Color.cyan + Color.grey) / 2 };
    private static List<Color> UnlockedColors_Glass = new List<Color>() { Color.red, Color.green, Color.blue, Color.yellow, Color.cyan };
    /// <summary>
    /// Candidate pairs and solos for the current opening, filled from the item or skin and from
    /// FindSwatches before icons are built.
    /// </summary>
    private List<ColorPair> myPairs = new List<ColorPair>();
    private List<ColorSolo> mySolos = new List<ColorSolo>();
    /// <summary>
    /// Armor slots on the dummy that color changes and UndoColoredGear act on: the item's own slot
    /// for armor, every slot the user has for a swatch.
    /// </summary>
    private List<Catalog_Armor.ArmorSlots> AffectedSlots = new List<Catalog_Armor.ArmorSlots>();
    /// <summary>
    /// ColorInfo components of the built icons; InvertColors walks allColorPairs, and OpenMe shows
    /// or hides sections by both counts.
    /// </summary>
    private List<ColorInfo> allColorSolos = new List<ColorInfo>();
    private List<ColorInfo> allColorPairs = new List<ColorInfo>();

    private Item_Data_Armor myItem;
    private SwatchData mySwatch;
    private Market_Main.Currency myCurrency;
    private DataObject myData;
    private Char_Data myUser;
    /// <summary>
    /// Set when a selected starting pair fails to match the stored tint in the current orientation;
    /// OpenMe acts on it only when the panel is not already inverted.
    /// </summary>
    private bool startSwatchIsInverted;
    /// <summary>
    /// Whether pair colors are shown and applied with Color1 and Color2 swapped. OpenMe does not
    /// reset it, so it carries over between openings.
    /// </summary>
    private bool swatchesInverted;
    /// <summary>
    /// True while OpenMe builds and restores selections. Each toggle handler here returns early
    /// while it is set, so setup cannot repaint the dummy or recompute the cost.
    /// </summary>
    private bool toggleLock;
    /// <summary>
    /// Names of the pair and solo picked in this session. An empty string means no new pick, which
    /// is how ReturnCost and FinishColorizing tell whether anything changed.
    /// </summary>
    private string pickedPair = "";
    private string pickedSolo = "";

    /// <summary>
    /// Color arrays in r,g,b,a order: index 0 is the primary tint, 1 the secondary tint and 2 glass
    /// or blood. On opening, defaultColors and currentColors point at the same arrays; picks
    /// replace entries in currentColors with fresh arrays, leaving the defaults as opened.
    /// </summary>
    [HideInInspector]
    public float[][] currentColors = new float[3][];
    [HideInInspector]
    public float[][] defaultColors = new float[3][];
    /// <summary>
    /// Alternate material index at 0 and mesh index at 1; armor openings clamp -1 up to 0.
    /// </summary>
    [HideInInspector]
    public int[] currentAlt = new int[] { -1, -1 };
    private int totalMaterials, totalMeshes;
    #endregion

    #region Prefaqb Options
    public void OpenMe(DataObject inData, Char_Data inUser, Market_Main.Currency inCurrency)
    {
        // Lock the handlers first so the invert step and the icon building below cannot run the
        // pick logic against half-built state.
        toggleLock = true;
        gameObject.SetActive(true);

        iconBG.enabled = false;

        // Previous selections are kept only when reopening the same data; different data starts
        // with every slot empty.
        if(myData != inData)
        {
            for(int i=0; i< CurrentToggles.Length; i++)
            {
                CurrentToggles[i] = null;
            }
        }

        myData = inData;
        myUser = inUser;
        myCurrency = inCurrency;
        // Cleared here and set again only by the armor overload, so ReturnCost prices non-token
        // changes for armor alone.
        myItem = null;

        TokenIcon.SetActive(false);

        // The prefabs are hidden templates; their parents are the visible sections, switched on
        // below by icon counts.
        Prefab_Primary.gameObject.SetActive(false);
        Prefab_Secondary.gameObject.SetActive(false);
        Prefab_Glass.gameObject.SetActive(false);
        Prefab_Material.gameObject.SetActive(false);
        Prefab_Mesh.gameObject.SetActive(false);

        Name_Tint.text = Name_Glow.text = "";

        ClearOldIcons();

        itemName.text = inData.myName;

        // Show a zero cost until a pick happens.
        UpdateCost(0);

        // Runs before the type-specific overload replaces AffectedSlots, so it resets the slots
        // the previous opening colored.
        UndoColoredGear();

        if (inData.AmType_Armor())
        {
            OpenMe(inData as Item_Data_Armor, inUser);
        }
        else if (inData.AmType_ColorSwatch())
        {
            OpenMe(inData as SwatchData, inUser);
        }
        else if (inData.AmType_Skin())
        {
            OpenMe(inData as SkinsData, inUser);
        }

        // Hide a section when this opening produced no icons for it. For example, an armor card
        // without glass regions gets no solo section.
        Prefab_Primary.transform.parent.gameObject.SetActive(allColorPairs.Count > 0);
        Prefab_Glass.transform.parent.gameObject.SetActive(allColorSolos.Count > 0);
        Prefab_Material.transform.parent.gameObject.SetActive(totalMaterials > 0);
        Prefab_Mesh.transform.parent.gameObject.SetActive(totalMeshes > 0);

        // Match the inversion state to the new icons. A reversed start runs the invert button's
        // click listeners, while an already inverted panel only swaps the freshly built pairs.
        // Both happen under toggleLock, so nothing is applied yet.
        if (!swatchesInverted && startSwatchIsInverted)
        {
            InvertSwatchButton.onClick.Invoke();
        }
        else if(swatchesInverted)
        {
            InvertColors();
        }
        toggleLock = false;

        // Replay each remembered selection through its toggle. Clearing the slot first gets past
        // the same-icon guard in the pick handlers, and switching off then on guarantees a value
        // change, so the listeners fire and repaint the dummy and cost.
        for (int i = 0; i < CurrentToggles.Length; i++)
        {
            if (CurrentToggles[i])
            {
                Toggle matchingToggle = CurrentToggles[i].Toggles[0];
                CurrentToggles[i] = null;

                matchingToggle.isOn = false;
                matchingToggle.isOn = true;
            }
        }
    }
    /// <summary>
    /// Swatch preview colors every armor slot the user has, starts from all-zero colors, and marks
    /// the swatch card's first pair and first solo as selected.
    /// </summary>
    private void OpenMe(SwatchData inSwatch, Char_Data inUser)
    {
        mySwatch = inSwatch;

        AffectedSlots.Clear();
        AffectedSlots.AddRange(inUser.armorSlots.Keys);

        // Each index shares one zero array between default and current, so removing a pick falls
        // back to no color.
        defaultColors[0] = currentColors[0] = new float[4];
        defaultColors[1] = currentColors[1] = new float[4];
        defaultColors[2] = currentColors[2] = new float[4];

        pickedPair = "";
        pickedSolo = "";

        for (int i = 0; i < inSwatch.myCard.ColorPairs.Length; i++)
        {
            CreateColor(Prefab_Primary, inSwatch.myCard.ColorPairs[i], i == 0, false);
        }

        for (int i = 0; i < inSwatch.myCard.Colors.Length; i++)
        {
            CreateColor(Prefab_Glass, inSwatch.myCard.Colors[i], i == 0, false);
        }
    }
    /// <summary>
    /// Armor preview lets tints be switched off, limits changes to the item's own slot, and starts
    /// from the item's stored colors, swatch names and alternate indexes.
    /// </summary>
    private void OpenMe(Item_Data_Armor inItem, Char_Data inUser)
    {
        myItem = inItem;
        Group_Tints.allowSwitchOff = Group_Glow.allowSwitchOff = true;

        AffectedSlots.Clear();
        AffectedSlots.Add(myItem.myArmorSlot);

        iconBG.enabled = true;
        iconBG.sprite = inItem.myCard.MenuIcon;

        defaultColors[0] = currentColors[0] = myItem.myTint;
        defaultColors[1] = currentColors[1] = myItem.myTint2;
        defaultColors[2] = currentColors[2] = myItem.myGlass;

        pickedPair = myItem.swatch_Tint;
        pickedSolo = myItem.swatch_Glass;

        myPairs.Clear();
        mySolos.Clear();

        // Unlocked swatches are added before the card's own, so their icons come first.
        FindSwatches(inUser);

        myPairs.AddRange(inItem.MyCard_Armor().Swatch_Pairs);
        mySolos.AddRange(inItem.MyCard_Armor().Swatch_Solos);

        // A card with no primary or secondary tint regions offers no pairs, and one with no glass
        // regions offers no solos.
        if(myItem.MyCard_Armor().Tint_Primary.Count +
            myItem.MyCard_Armor().Tint_Secondary.Count == 0)
        {
            myPairs.Clear();
        }
        if(myItem.MyCard_Armor().Tint_Glass.Count == 0)
        {
            mySolos.Clear();
        }

        for (int i = 0; i < myPairs.Count; i++)
        {
            // An icon is preselected only when its name equals the item's non-empty stored swatch
            // name. With duplicate names, the last one built wins.
            CreateColor(Prefab_Primary, myPairs[i], inItem.swatch_Tint != "" && inItem.swatch_Tint == myPairs[i].Name, false);
        }

        for (int i = 0; i < mySolos.Count; i++)
        {
            CreateColor(Prefab_Glass, mySolos[i], inItem.swatch_Glass != "" && inItem.swatch_Glass == mySolos[i].Name, false);
        }

        // Compares the selected pair with the stored tint in the current orientation; a mismatch
        // is treated as a reversed start.
        startSwatchIsInverted = CurrentToggles[0] && !ColorMatch_ArmorTint();

        // Clamp -1 to 0 so an icon shows as selected; ReturnCost treats a stored -1 and a current
        // 0 as no change.
        currentAlt[0] = Mathf.Max(0, myItem.altMatIndex);
        currentAlt[1] = Mathf.Max(0, myItem.altMeshIndex);

        for (int i = 0; i < inItem.MyCard_Armor().MaterialSets.Count; i++)
        {
            UI_Ref_Storage newIcon = Instantiate(Prefab_Material);
            UI_Ref_Storage.MatchNewToOriginal(newIcon.transform, Prefab_Material.transform);

            allColorIcons.Add(newIcon);

            // Labels are 1-based for display, while Integers keeps the 0-based index that
            // Event_PickMaterial reads.
            newIcon.Text[0].text = (i + 1).ToString();
            newIcon.Integers.Add(i);
            totalMaterials++;

            if(currentAlt[0] == i)
            {
                CurrentToggles[3] = newIcon;
            }
        }
        // Mesh icons follow the same scheme and record the selected one in slot 4.
        for (int i = 0; i < inItem.MyCard_Armor().MeshSets.Count; i++)
        {
            UI_Ref_Storage newIcon = Instantiate(Prefab_Mesh);
            UI_Ref_Storage.MatchNewToOriginal(newIcon.transform, Prefab_Mesh.transform);

            allColorIcons.Add(newIcon);

            newIcon.Text[0].text = (i + 1).ToString();
            newIcon.Integers.Add(i);
            totalMeshes++;

            if (currentAlt[1] == i)
            {
                CurrentToggles[4] = newIcon;
            }
        }
    }
    /// <summary>
    /// Skin preview: tints and blood cannot be switched off, and the candidates begin with a None
    /// pair and the character's own blood, both marked as defaults.
    /// </summary>
    private void OpenMe(SkinsData inSkin, Char_Data inUser)
    {
        //Can't uncolor your blood lmao
        Group_Tints.allowSwitchOff = Group_Glow.allowSwitchOff = false;

        Desc_Glow.text = "BLOOD";

        defaultColors[0] = currentColors[0] = inUser.myTint;
        defaultColors[1] = currentColors[1] = inUser.myTint2;
        defaultColors[2] = currentColors[2] = inUser.myBlood_Storage;

        myPairs.Clear();
        mySolos.Clear();
        // The None pair is fully clear and marked default-empty, so choosing it adds no token
        // cost.
        myPairs.Add(new ColorPair("None", Color.clear, Color.clear));
        mySolos.Add(new ColorSolo("Blood", inUser.myCard.Blood));

        FindSwatches(inUser);

        for (int i = 0; i < myPairs.Count; i++)
        {
            // Preselect None when the user has no tint; otherwise preselect any pair that matches
            // the user's tint in either order. CreateColor overwrites slot 0 each time, so the
            // last match wins.
            CreateColor(Prefab_Primary, myPairs[i], (i == 0 && inUser.myTint == null) || ColorMatch_UserTint(myPairs[i], true), i == 0);
        }

        for (int i = 0; i < mySolos.Count; i++)
        {
            CreateColor(Prefab_Glass, mySolos[i], ColorMatch_Blood(mySolos[i]), i==0);
        }

        startSwatchIsInverted = CurrentToggles[0] && !ColorMatch_UserTint();
    }
    #endregion

    #region Accessors
    public bool ColorMatch_Blood()
    {
        // With no solo selected, blood counts as unchanged.
        return CurrentToggles[2] ? ColorMatch_Blood(CurrentToggles[2].GetComponent<ColorInfo>().mySolo) : true;
    }
    private bool ColorMatch_Blood(ColorSolo inSolo)
    {
        return ArrayMatch(StatCard_Armor.ReturnColorAsArray(inSolo.Color1), myUser.myBlood_Storage);
    }
    public bool ColorMatch_UserTint()
    {
        // No selected pair counts as a mismatch.
        return CurrentToggles[0] ? ColorMatch_UserTint(CurrentToggles[0].GetComponent<ColorInfo>().myPair, false) : false;
    }
    private bool ColorMatch_UserTint(ColorPair inPair, bool checkBoth)
    {
        return ColorMatch_Tint(inPair, myUser.myTint, myUser.myTint2, checkBoth);
    }
    public bool ColorMatch_ArmorTint()
    {
        return CurrentToggles[0] ? ColorMatch_ArmorTint(CurrentToggles[0].GetComponent<ColorInfo>().myPair, false) : false;
    }
    private bool ColorMatch_ArmorTint(ColorPair inPair, bool checkBoth)
    {
        return ColorMatch_Tint(inPair, myItem.myTint, myItem.myTint2, checkBoth);
    }
    /// <summary>
    /// Checks a pair against two tint arrays. With checkBoth false, only one order is accepted:
    /// straight when not inverted, swapped when inverted. With checkBoth true, either order passes.
    /// For example, pair (A,B) against tints (B,A) returns false when not inverted with checkBoth
    /// false, and true with checkBoth true.
    /// </summary>
    private bool ColorMatch_Tint(ColorPair inPair, float[] tint1, float[] tint2, bool checkBoth)
    {
        if (!checkBoth && swatchesInverted || !ArrayMatch(StatCard_Armor.ReturnColorAsArray(inPair.Color1), tint1) || 
            !ArrayMatch(StatCard_Armor.ReturnColorAsArray(inPair.Color2), tint2))
        {
            if(checkBoth || swatchesInverted)
            {
                if(ArrayMatch(StatCard_Armor.ReturnColorAsArray(inPair.Color2), tint1))
                {
                    return ArrayMatch(StatCard_Armor.ReturnColorAsArray(inPair.Color1), tint2);
                }
            }

            return false;
        }
        return true;
    }
    /// <summary>
    /// Exact element-wise float comparison. Null arrays or differing lengths never match, so an
    /// unset tint never equals any swatch.
    /// </summary>
    private bool ArrayMatch(float[] inArray1, float[] inArray2)
    {
        if(inArray1 == null || inArray2 == null || inArray1.Length != inArray2.Length)
        {
            return false;
        }

        for(int i=0; i<inArray1.Length; i++)
        {
            if (inArray1[i] != inArray2[i])
            {
                return false;
            }
        }
        return true;
    }
    private void FindSwatches(Char_Data inUser)
    {
        // When every item is accessible, all swatch cards are offered. Otherwise the set is the
        // default swatch, origin swatches and the career's collected swatches.
        if (Market_Main.AllItemsAccessible())
        {
            ApplySwatches(new List<StatCard_Swatch>(StatCard_Base.ReturnAllCardsByType<StatCard_Swatch>()));
        }
        else
        {
            List<StatCard_Swatch> mySwatches = new List<StatCard_Swatch>();
            mySwatches.Add(StatCard_Base.ReturnCardByName<StatCard_Swatch>("0_Default"));

            // A user with no origins borrows the origin swatches of the career's first core
            // character.
            Char_Data template = inUser.myOrigins.Count == 0 ? Game_Manager.currentCareer.chars_Core[0] : inUser;
            for (int i = 0; i < template.myOrigins.Count; i++)
            {
                myPairs.AddRange(template.myOrigins[i].Swatch_Pairs);
                mySolos.AddRange(template.myOrigins[i].Swatch_Solos);
            }

            // Walks origin history from the end and adds the swatches of each origin not yet
            // counted. The user's current origins start in the list, and a repeated history entry
            // is added only once.
            List<StatCard_Origin> allOrigins = new List<StatCard_Origin>(inUser.myOrigins);
            for (int i = Game_Manager.currentCareer.myOriginHistory_Cards.Count - 1; i >= 0; i--)
            {
                if (!allOrigins.Contains(Game_Manager.currentCareer.myOriginHistory_Cards[i]))
                {
                    allOrigins.Add(Game_Manager.currentCareer.myOriginHistory_Cards[i]);

                    myPairs.AddRange(Game_Manager.currentCareer.myOriginHistory_Cards[i].Swatch_Pairs);
                    mySolos.AddRange(Game_Manager.currentCareer.myOriginHistory_Cards[i].Swatch_Solos);
                }
            }

            // Career swatches are looked up by name, and ApplySwatches skips any null entries.
            for (int i = 0; i < Game_Manager.currentCareer.myColorSwatches.Count; i++)
            {
                mySwatches.Add(StatCard_Base.ReturnCardByName<StatCard_Swatch>(Game_Manager.currentCareer.myColorSwatches[i]));
            }
            ApplySwatches(mySwatches);
        }
    }
    /// <summary>
    /// There is no de-duplication, so a pair offered by two sources gets two icons.
    /// </summary>
    private void ApplySwatches(List<StatCard_Swatch> inSwatches)
    {
        for (int i = 0; i < inSwatches.Count; i++)
        {
            if (inSwatches[i])
            {
                myPairs.AddRange(inSwatches[i].ColorPairs);
                mySolos.AddRange(inSwatches[i].Colors);
            }
        }
    }
    #endregion

    #region Buttons
    /// <summary>
    /// Flips the indicator image upside down and tints it red while inverted, then swaps every pair
    /// icon's colors.
    /// </summary>
    public void Button_InvertSwatches(Image inSelectImage)
    {
        swatchesInverted = !swatchesInverted;

        inSelectImage.transform.localScale = new Vector3(1, swatchesInverted ? -1 : 1, 1);
        inSelectImage.color = swatchesInverted ? Color.red : Color.white;

        InvertColors();
    }
    /// <summary>
    /// Swaps Color1 and Color2 on each ColorInfo, not on its source ColorPair, which keeps its
    /// order; ColorMatch_Tint relies on that and checks swatchesInverted instead.
    /// </summary>
    private void InvertColors()
    {
        for (int i = 0; i < allColorPairs.Count; i++)
        {
            Color priorColor = allColorPairs[i].Color1;
            allColorPairs[i].Color1 = allColorPairs[i].Color2;
            allColorPairs[i].Color2 = priorColor;
            allColorPairs[i].DisplayColors();
        }

        // Reapply the selected pair in its new order. The slot is emptied so ApplyColor's
        // same-icon guard passes, the toggle is reset without firing listeners, and the handler is
        // called directly. The slot is restored at the end because, under toggleLock, the handler
        // returns without recording it.
        if(CurrentToggles[0])
        {
            UI_Ref_Storage storedCurrent = CurrentToggles[0];
            CurrentToggles[0] = null;

            storedCurrent.Toggles[0].SetIsOnWithoutNotify(false);

            storedCurrent.Toggles[0].SetIsOnWithoutNotify(true);
            Event_PickColor_Primary(storedCurrent);

            CurrentToggles[0] = storedCurrent;
        }
    }
    /// <summary>
    /// Resets colors and alternate material on each affected slot present on the dummy. Slots whose
    /// card has material sets also get their UI layers and lights set again.
    /// </summary>
    private void UndoColoredGear()
    {
        foreach (Catalog_Armor.ArmorSlots thisSlot in AffectedSlots)
        {
            if (Dummy.myDummyClone.myArmorSlots.ContainsKey(thisSlot))
            {
                Dummy.myDummyClone.myArmorSlots[thisSlot].ResetColorsAndAltMaterial();

                if (Dummy.myDummyClone.myArmorSlots[thisSlot].myData.MyCard_Armor().MaterialSets.Count > 0)
                {
                    UI_Character.SetLayersToUI(Dummy.myDummyClone.myArmorSlots[thisSlot].gameObject);
                    Dummy.SetLights(Dummy.myDummyClone.myArmorSlots[thisSlot].gameObject);
                }
            }
        }
    }
    /// <summary>
    /// Clones a template icon, registers it for cleanup, and turns its toggle off silently so that
    /// creation fires no pick events.
    /// </summary>
    private UI_Ref_Storage CreateColor(UI_Ref_Storage inPrefab)
    {
        UI_Ref_Storage newColor = Instantiate(inPrefab);
        UI_Ref_Storage.MatchNewToOriginal(newColor.transform, inPrefab.transform);

        allColorIcons.Add(newColor);
        newColor.Toggles[0].SetIsOnWithoutNotify(false);

        return newColor;
    }
    private void CreateColor(UI_Ref_Storage inPrefab, ColorPair inPair, bool amCurrent, bool markAsDefault)
    {
        UI_Ref_Storage newColor = CreateColor(inPrefab);
        // Names follow build order, so the third pair is Pair2.
        newColor.name = "Pair" + allColorPairs.Count;

        ColorInfo newInfo = newColor.gameObject.AddComponent<ColorInfo>().Init(inPair, newColor, markAsDefault);
        allColorPairs.Add(newInfo);

        if (amCurrent)
        {
            CurrentToggles[0] = newColor;
        }
    }
    private void CreateColor(UI_Ref_Storage inPrefab, ColorSolo inSolo, bool amCurrent, bool markAsDefault)
    {
        UI_Ref_Storage newColor = CreateColor(inPrefab);
        newColor.name = "Solo" + allColorSolos.Count;

        ColorInfo newInfo = newColor.gameObject.AddComponent<ColorInfo>().Init(inSolo, newColor, markAsDefault);
        allColorSolos.Add(newInfo);

        if (amCurrent)
        {
            CurrentToggles[2] = newColor;
        }
    }
    /// <summary>
    /// With tokens, a skin costs its base price unless already equipped, plus one token for each
    /// changed, non-default pair or blood; an equipped skin with a new pair and new blood costs 2.
    /// Other token items cost their base price. Any other currency prices only armor changes.
    /// </summary>
    public int ReturnCost()
    {
        if (myCurrency == Market_Main.Currency.Tokens)
        {
            if (myData.AmType_Skin())
            {
                int total = myData.linkedIcon.amEquipped ? 0 : myData.ReturnCost();

                if (CurrentToggles[0] && !SelectedToggleIsDefaultEmpty(0) && !ColorMatch_UserTint())
                {
                    total++;
                }
                if (CurrentToggles[2] && !SelectedToggleIsDefaultEmpty(2) && !ColorMatch_Blood())
                {
                    total++;
                }

                return total;
            }
            else
            {
                return myData.ReturnCost();
            }
        }
        if (myItem == null)
            return 0;
        int colorPerPiece = 0;
        // A pair costs 150 when its name differs from the stored one, or when the name matches but
        // the colors no longer match in the current orientation, as after inverting.
        if (pickedPair != "")
        {
            if (pickedPair != myItem.swatch_Tint || (pickedPair == myItem.swatch_Tint && !ColorMatch_ArmorTint()))
            {
                colorPerPiece += 150;
            }
        }
        if (pickedSolo != "" && pickedSolo != myItem.swatch_Glass)
        {
            colorPerPiece += 200;
        }
        // A stored -1 and a current 0 both mean the base material, so that combination costs
        // nothing.
        if(currentAlt[0] != myItem.altMatIndex)
        {
            if (currentAlt[0] != 0 || myItem.altMatIndex != -1)
                colorPerPiece += 100;
        }
        if (currentAlt[1] != myItem.altMeshIndex)
        {
            if (currentAlt[1] != 0 || myItem.altMeshIndex != -1)
                colorPerPiece += 10;
        }

        // Scale by tier: at tier 5, a new pair and material give (150+100)*(1+5/5) = 500.
        colorPerPiece = Mathf.FloorToInt(colorPerPiece * (1+myItem.myCard.Tier / 5f));

        return colorPerPiece;
    }
    public bool SelectedToggleIsDefaultEmpty(int i)
    {
        return CurrentToggles[i] && CurrentToggles[i].GetComponent<ColorInfo>().amDefaultEmpty;
    }
    private void UpdateCost()
    {
        UpdateCost(ReturnCost());
    }
    /// <summary>
    /// Free-items mode shows every cost as zero.
    /// </summary>
    private void UpdateCost(int inNewCost)
    {
        if(Market_Main.AllItemsFree())
        {
            inNewCost = 0;
        }
        UpdateCost(inNewCost, changeCost, myCurrency, TokenIcon, createdTokens);
    }
    /// <summary>
    /// Renders a cost. Cash shows dollars, or greyed dashes for zero. Tokens show one cloned icon
    /// each, trimming or adding clones until the count matches, with FREE for zero. Any other
    /// currency shows no text. Leaving token mode destroys all token clones.
    /// </summary>
    public static void UpdateCost(int inCost, Text UI_Text, Market_Main.Currency inCurrency, GameObject tokenPrefab, List<GameObject> inTokenList)
    {
        if (inCurrency != Market_Main.Currency.Tokens)
        {
            while (inTokenList.Count > 0)
            {
                Destroy(inTokenList[0].gameObject);
                inTokenList.RemoveAt(0);
            }
        }
        if (inCurrency == Market_Main.Currency.Cash)
        {
            UI_Text.text = "COST: " + (inCost == 0 ? "---" : TextFormatter.ConvertToDollars(inCost));
            UI_Text.color = inCost == 0 ? Color.grey : Color.white;
        }
        else if (inCurrency == Market_Main.Currency.Tokens)
        {
            UI_Text.text = "COST: ";
            UI_Text.color = Color.white;

            while (inTokenList.Count > inCost)
            {
                Destroy(inTokenList[0].gameObject);
                inTokenList.RemoveAt(0);
            }
            while (inTokenList.Count < inCost)
            {
                // Clones are placed under the template's parent so they appear beside it.
                GameObject newIcon = GameObject.Instantiate(tokenPrefab, tokenPrefab.transform.parent);
                UI_Ref_Storage.MatchNewToOriginal(newIcon.transform, tokenPrefab.transform);

                inTokenList.Add(newIcon);
            }

            if (inCost == 0)
            {
                UI_Text.text += " FREE";
            }
        }
        else
        {
            UI_Text.text = "";
        }
    }
    public void CloseMe()
    {
        gameObject.SetActive(false);
    }
    /// <summary>
    /// Destroys every built icon and empties the icon info lists and section counters;
    /// CurrentToggles is left for OpenMe to manage.
    /// </summary>
    public void ClearOldIcons()
    {
        while(allColorIcons.Count > 0)
        {
            Destroy(allColorIcons[0].gameObject);
            allColorIcons.RemoveAt(0);
        }
        allColorSolos.Clear();
        allColorPairs.Clear();
        totalMaterials = totalMeshes = 0;
    }

    public void Event_PickColor_Primary(UI_Ref_Storage inToggle)
    {
        ApplyOrRemoveColor(inToggle, 0);
    }
    public void Event_PickColor_Glass(UI_Ref_Storage inToggle)
    {
        ApplyOrRemoveColor(inToggle, 2);
    }
    /// <summary>
    /// Shared handler for pair toggles (slot 0) and solo toggles (slot 2). Skin solos go to
    /// ApplyBlood whatever the toggle state; otherwise an on toggle applies and an off toggle
    /// removes. The cost and the buy button refresh afterwards.
    /// </summary>
    private void ApplyOrRemoveColor(UI_Ref_Storage inToggle, int i)
    {
        if (toggleLock)
        {
            return;
        }

        if (myData.AmType_Skin() && i > 0)
        {
            ApplyBlood(inToggle, i);
        }
        else if (inToggle.Toggles[0].isOn)
        {
            ApplyColor(inToggle, i);
        }
        else
        {
            RemoveColor(inToggle, i);
        }
        UpdateCost();

        UI_PlayerMenu.currentPlayerMenu.Format_BuyButton();
    }
    /// <summary>
    /// Only records the blood color and label. The dummy is not repainted and pickedSolo is not
    /// set, so the cost comes from ColorMatch_Blood instead.
    /// </summary>
    private void ApplyBlood(UI_Ref_Storage inToggle, int i)
    {
        if(CurrentToggles[i] == inToggle)
        {
            return;
        }

        CurrentToggles[i] = inToggle;
        ColorInfo myColorSolo = inToggle.GetComponent<ColorInfo>();

        currentColors[2] = new float[] { myColorSolo.Color1.r, myColorSolo.Color1.g, myColorSolo.Color1.b, myColorSolo.Color1.a };

        inToggle.Text[0].text = myColorSolo.myName;
    }
    private void ApplyColor(UI_Ref_Storage inToggle, int i)
    {
        // Ignores a toggle that is already recorded, so replays must clear the slot first.
        if (CurrentToggles[i] == inToggle)
        {
            return;
        }

        CurrentToggles[i] = inToggle;
        ColorInfo myColorPair = inToggle.GetComponent<ColorInfo>();

        // Reads the ColorInfo colors, so an inverted panel applies the swapped order. Fresh arrays
        // leave defaultColors untouched.
        if(myColorPair.amPair)
        {
            currentColors[0] = new float[] { myColorPair.Color1.r, myColorPair.Color1.g, myColorPair.Color1.b, myColorPair.Color1.a };
            currentColors[1] = new float[] { myColorPair.Color2.r, myColorPair.Color2.g, myColorPair.Color2.b, myColorPair.Color2.a };
            pickedPair = myColorPair.myName;
        }
        else
        {
            currentColors[2] = new float[] { myColorPair.Color1.r, myColorPair.Color1.g, myColorPair.Color1.b, myColorPair.Color1.a };
            pickedSolo = myColorPair.myName;
        }

        // Skins recolor body parts with the two tints only; armor applies all three arrays to each
        // affected slot present on the dummy.
        if (myData.AmType_Skin())
        {
            Part_BodyPart.SwapAllColors(Dummy.myDummyClone.myBodyPartsBySlot, currentColors[0], currentColors[1], true);
        }
        else
        {
            foreach (Catalog_Armor.ArmorSlots thisSlot in AffectedSlots)
            {
                if (Dummy.myDummyClone.myArmorSlots.ContainsKey(thisSlot))
                {
                    Dummy.myDummyClone.myArmorSlots[thisSlot].ApplyColorTint_Colorizer(currentColors[0], currentColors[1], currentColors[2]);
                }
            }
        }
        inToggle.Text[0].text = myColorPair.myName;
    }
    private void RemoveColor(UI_Ref_Storage inToggle, int i)
    {
        // An off event from an icon that is not the recorded one is ignored, so it cannot undo a
        // newer pick.
        if (CurrentToggles[i] != inToggle)
        {
            return;
        }

        CurrentToggles[i] = null;
        ColorInfo myColorPair = inToggle.GetComponent<ColorInfo>();

        // Revert the cleared part to the values the panel opened with and forget the picked name.
        if(myColorPair.amPair)
        {
            currentColors[0] = defaultColors[0];
            currentColors[1] = defaultColors[1];
            pickedPair = "";
        }
        else
        {
            currentColors[2] = defaultColors[2];
            pickedSolo = "";
        }

        // Skins set the body part tints to zero arrays; armor resets only the tint or only the
        // glow of each affected slot.
        if (myData.AmType_Skin())
        {
            Part_BodyPart.SwapAllColors(Dummy.myDummyClone.myBodyPartsBySlot, new float[4], new float[4], true);
        }
        else
        {
            foreach (Catalog_Armor.ArmorSlots thisSlot in AffectedSlots)
            {
                if (Dummy.myDummyClone.myArmorSlots.ContainsKey(thisSlot))
                {
                    if(myColorPair.amPair)
                    {
                        Dummy.myDummyClone.myArmorSlots[thisSlot].ResetColor_TintOnly();
                    }
                    else
                    {
                        Dummy.myDummyClone.myArmorSlots[thisSlot].ResetColor_Glow();
                    }
                }
            }
        }
        inToggle.Text[0].text = "";
    }

    public void Event_PickMaterial(UI_Ref_Storage inToggle)
    {
        // Works on myItem's armor slot, so it only applies to armor openings.
        if(toggleLock)
        {
            return;
        }
        if(CurrentToggles[3] == inToggle)
        {
            return;
        }

        CurrentToggles[3] = inToggle;
        currentAlt[0] = inToggle.Integers[0];

        // Outline colors from the first renderer's materials are saved before the swap, then
        // written back in order to the new materials that have the property. The first saved color
        // goes to the first outlined new material.
        List<Color> outLine = new List<Color>();
        foreach (Material mat in Dummy.myDummyClone.myArmorSlots[myItem.myArmorSlot].mySMRs[0].sharedMaterials)
        {
            if (mat.HasProperty("_OutlineColor"))
            {
                outLine.Add(mat.GetColor("_OutlineColor"));
            }
        }

        Dummy.myDummyClone.myArmorSlots[myItem.myArmorSlot].ApplyAltMaterials(currentAlt[0]);
        // Reapply the current colors so the new materials show the preview's picks.
        Dummy.myDummyClone.myArmorSlots[myItem.myArmorSlot].ApplyColorTint_Colorizer(currentColors[0], currentColors[1], currentColors[2]);
        UI_Character.SetLayersToUI(Dummy.myDummyClone.myArmorSlots[myItem.myArmorSlot].gameObject);
        Dummy.SetLights(Dummy.myDummyClone.myArmorSlots[myItem.myArmorSlot].gameObject);

        foreach(Material mat in Dummy.myDummyClone.myArmorSlots[myItem.myArmorSlot].mySMRs[0].sharedMaterials)
        {
            if(mat.HasProperty("_OutlineColor") && outLine.Count > 0)
            {
                mat.SetColor("_OutlineColor", outLine[0]);
                outLine.RemoveAt(0);
            }
        }

        UpdateCost();

        UI_PlayerMenu.currentPlayerMenu.Format_BuyButton();
    }
    public void Event_PickMesh(UI_Ref_Storage inToggle)
    {
        if (toggleLock)
        {
            return;
        }
        if (CurrentToggles[4] == inToggle)
        {
            return;
        }

        CurrentToggles[4] = inToggle;
        currentAlt[1] = inToggle.Integers[0];

        Dummy.myDummyClone.myArmorSlots[myItem.myArmorSlot].ApplyAltMesh(currentAlt[1]);

        UpdateCost();

        UI_PlayerMenu.currentPlayerMenu.Format_BuyButton();
    }
    /// <summary>
    /// Writes the preview back to an armor item. Swatch names are overwritten only by a non-empty
    /// pick, so removing a pick keeps the stored name. The alternate indexes are written as shown,
    /// so a stored -1 comes back as 0.
    /// </summary>
    public void FinishColorizing(Item_Data_Armor inArmor)
    {
        inArmor.myTint = currentColors[0];
        inArmor.myTint2 = currentColors[1];
        inArmor.myGlass = currentColors[2];

        if (pickedPair != "")
        {
            inArmor.swatch_Tint = pickedPair;
        }
        if (pickedSolo != "")
        {
            inArmor.swatch_Glass = pickedSolo;
        }

        inArmor.altMatIndex = currentAlt[0];
        inArmor.altMeshIndex = currentAlt[1];
    }
    public void FinishColorizing(Char_Data inUser)
    {
        inUser.myTint = currentColors[0];
        inUser.myTint2 = currentColors[1];
        inUser.myBlood_Storage = currentColors[2];

        inUser.SetBloodFromStorage();
    }
    #endregion

    /// <summary>
    /// Per-icon record attached to each color toggle. Color1 and Color2 are its own copies, which
    /// InvertColors swaps, while myPair and mySolo keep the source values used for matching.
    /// </summary>
    public class ColorInfo : MonoBehaviour
    {
        public bool amDefaultEmpty;
        public ColorPair myPair;
        public ColorSolo mySolo;
        public Color Color1, Color2;
        public bool amPair;
        public string myName;
        private UI_Ref_Storage linkedVisual;

        public ColorInfo Init(ColorPair inPair, UI_Ref_Storage inLinkedVisual, bool markAsDefault)
        {
            myPair = inPair;
            amPair = true;

            Init(myPair.Name, inLinkedVisual, markAsDefault, myPair.Color1, myPair.Color2);
            return this;
        }
        public ColorInfo Init(ColorSolo inSolo, UI_Ref_Storage inLinkedVisual, bool markAsDefault)
        {
            mySolo = inSolo;
            amPair = false;

            Init(mySolo.Name, inLinkedVisual, markAsDefault, mySolo.Color1, Color.clear);
            return this;
        }
        /// <summary>
        /// Solos pass Color.clear as the second color.
        /// </summary>
        private void Init(string inName, UI_Ref_Storage inLinkedVisual, bool markAsDefault, Color col1, Color col2)
        {
            myName = inName;
            amDefaultEmpty = markAsDefault;
            linkedVisual = inLinkedVisual;
            Color1 = col1;
            Color2 = col2;

            DisplayColors();
        }
        /// <summary>
        /// The first image shows Color1; a second image, when the icon has one, shows Color2.
        /// </summary>
        public void DisplayColors()
        {
            linkedVisual.Images[0].color = Color1;

            if (linkedVisual.Images.Count > 1)
            {
                linkedVisual.Images[1].color = Color2;
            }
        }
    }
}
