/*
 * Builds and runs a character's skill window: one icon per catalog skill, a detail pane for the
 * selected skill, XP totals and a submenu for choosing pending attribute increases. Each icon kind
 * is cloned from a hidden template that PrepIcons sets up from scene references, so PrepIcons must
 * run before any NewIcon call. RefreshIcons works out each skill's ownership stage for the current
 * character, applies the tab filters and reorders the icons by stage. Clicking an icon stores it
 * as clickedIcon and rebuilds the detail pane; learning a skill or choosing an attribute runs the
 * refresh steps again.
 */
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

public class UI_Skills : UI_Window
{
    /// <summary>
    /// These lists hold the clones this window created, so each rebuild destroys the old entries
    /// before adding new ones.
    /// </summary>
    List<SkillIcon> mySkillIcons = new List<SkillIcon>();
    List<CostIcon> myCostIcons = new List<CostIcon>();
    List<XPIcon> myXPIcons = new List<XPIcon>();
    List<RectTransform> myPrereqIcons = new List<RectTransform>();
    private Char_Data myChar;
    public Text valueTitle;

    public UI_Ref_Storage skillIconRef;
    public RectTransform rectCostIcon;
    private SkillIcon clickedIcon;

    public UI_Ref_Storage XPIconRef;
    public RectTransform rectPrereqName;

    public class SkillIcon : MonoBehaviour {
        /// <summary>
        /// The declared order matters: StepsColors shades the stages from white to black by index,
        /// and RefreshIcons groups the icons by stage in this order.
        /// </summary>
        public enum StepsOfOwnership { Have, Ready, Next, Invalid }
        public StatCard_Skill myCard;
        public UI_Skills myMenu;
        public StepsOfOwnership myOwnership;
        public Transform myTransform;
        public Text myName;
        public Text myType;
        Color myTypeColor;
        public Image myFrame;
        public Image myBG;
        public RectTransform myOwnedCheck;
        public RectTransform myUnfinished;
        public Text myTier;
        public Button myButton;
        public Image myXPBar;
        public Color[] myXPBarColors = new Color[2];
        /// <summary>
        /// Both statics are shared by every SkillIcon, and SetPlaceholderIcon replaces them each
        /// time it runs.
        /// </summary>
        public static SkillIcon placeholderSkillIcon;
        public static Dictionary<StepsOfOwnership, Color> StepsColors;
        void Start() {
            UpdateVisibility();
        }

        void Update() {
            UpdateVisibility();
        }

        /// <summary>
        /// Hides the label group when the icon's y plus its parent's y falls outside the open range
        /// (-600, 600); an icon at -400 inside content at -300 sums to -700 and is hidden. Update
        /// calls this every frame, so the labels follow scrolling.
        /// </summary>
        void UpdateVisibility() {
            this.myName.transform.parent.gameObject.SetActive(this.myTransform.localPosition.y + this.myTransform.parent.localPosition.y < 600 &&
                                                              this.myTransform.localPosition.y + this.myTransform.parent.localPosition.y > -600);
        }

        /// <summary>
        /// Turns the prefab into the hidden template by wiring fields from fixed indexes of the
        /// storage arrays, so the prefab's Text, Images, Colors, Transforms and Buttons must be
        /// filled in that order. With four stages the shades are i/3: Have is white, Ready is 1/3
        /// of the way to black, Next is 2/3 and Invalid is black.
        /// </summary>
        public static void SetPlaceholderIcon(UI_Ref_Storage inPrefab, UI_Skills inMenu) {
            SkillIcon tIcon = inPrefab.gameObject.AddComponent<SkillIcon>();
            tIcon.myMenu = inMenu;
            tIcon.myTransform = inPrefab.transform;
            tIcon.myName = inPrefab.Text[0];
            tIcon.myType = inPrefab.Text[1];
            tIcon.myTier = inPrefab.Text[2];
            tIcon.myBG = inPrefab.Images[0];
            tIcon.myFrame = inPrefab.Images[1];
            tIcon.myXPBar = inPrefab.Images[2];
            tIcon.myXPBarColors[0] = inPrefab.Colors[0];
            tIcon.myXPBarColors[1] = inPrefab.Colors[1];
            tIcon.myOwnedCheck = inPrefab.Transforms[0];
            tIcon.myUnfinished = inPrefab.Transforms[1];
            tIcon.myButton = inPrefab.Buttons[0];
            tIcon.gameObject.SetActive(false);
            placeholderSkillIcon = tIcon;
            StepsColors = new Dictionary<StepsOfOwnership, Color>();
            StepsOfOwnership[] tSteps = Enum.GetValues(typeof(StepsOfOwnership)) as StepsOfOwnership[];
            for (int i = 0; i < tSteps.Length; i++) {
                StepsColors.Add(tSteps[i], Color.Lerp(Color.white, Color.black, (i * 1f) / ((tSteps.Length) - 1)));
            }
        }

        /// <summary>
        /// Clones the template and fills in the card's text. The bracketed type label and its
        /// colour use only the first XP type of the skill tree.
        /// </summary>
        public static SkillIcon NewIcon(StatCard_Skill inCard, StepsOfOwnership inOwnership) {
            SkillIcon tIcon = Instantiate(SkillIcon.placeholderSkillIcon.gameObject).GetComponent<SkillIcon>();
            UI_Ref_Storage.MatchNewToOriginal(tIcon.transform, SkillIcon.placeholderSkillIcon.transform);
            tIcon.myCard = inCard;
            tIcon.myOwnership = inOwnership;
            tIcon.myName.text = inCard.FullName;
            tIcon.myTier.text = ReturnTierText(inCard);
            tIcon.myType.text = "[" + inCard.SkillTree.XP_Type[0].ToString() + "]";
            tIcon.myTypeColor = tIcon.myType.color = XP.ReturnTypeColor(inCard.SkillTree.XP_Type[0]);
            tIcon.myUnfinished.gameObject.SetActive(inCard.SkillUnavailable);

            return tIcon;
        }

        /// <summary>
        /// The background takes the stage shade but keeps its own alpha. The name is lifted 30%
        /// toward white, so Have stays white (r = 1) and Invalid becomes r = 0.3. The type colour
        /// greys by 0.8 - r^1.5: for Have that gives -0.2, which Color.Lerp clamps to 0, so the
        /// full colour shows; for Invalid it gives about 0.64, so the colour is mostly grey.
        /// </summary>
        public void SetOwnership(Char_Data inChar, StepsOfOwnership inOwnership) {
            this.myOwnership = inOwnership;
            this.myOwnedCheck.gameObject.SetActive(inOwnership == StepsOfOwnership.Have);
            Color tColor = StepsColors[inOwnership];
            tColor.a = this.myBG.color.a;
            this.myBG.color = tColor;
            this.myName.color = Color.Lerp(StepsColors[inOwnership], Color.white, 0.3f);
            this.myType.color = Color.Lerp(this.myTypeColor, Color.grey, 0.8f - Mathf.Pow(this.myName.color.r, 1.5f));
            this.myTier.color = Color.Lerp(this.myName.color, Color.black, (myCard.ReturnAmCore() ? 0.2f : 0.25f) * this.myName.color.r);
            // The XP bar shows only for Ready skills, and its colour tells whether the character
            // can afford the skill.
            myXPBar.gameObject.SetActive(inOwnership == StepsOfOwnership.Ready);
            myXPBar.color = (ReturnCanAfford(inChar) ? myXPBarColors[1] : myXPBarColors[0]);
            float aCurrent = 0;
            float aNeed = 0;
            // The cost is counted once per XP type. With two types, a cost of 100 and XP of 30 and
            // 90, the fill is 120/200 = 0.6, and Mathf.Min keeps it at or below 1.
            foreach (XP.Types i in myCard.SkillTree.XP_Type) {
                aNeed += myCard.XP_Cost;
                aCurrent += inChar.ReturnXP(i, true);
            }
            myXPBar.transform.localScale = new Vector3(Mathf.Min(1, aCurrent / aNeed), 1, 1);
        }

        public bool ReturnCanAfford(Char_Data inChar) {
            return Catalog_Skills.ReturnHaveSkillCostXP(myCard, inChar);
        }
    }

    public class CostIcon : MonoBehaviour {
        public static CostIcon placeholderCostIcon;
        public Text myCost;
        public Image myIcon;

        /// <summary>
        /// The template's children must be named "Icon" and "Value", and "Value" sits under "Icon".
        /// </summary>
        public static void SetPlaceholderIcon(RectTransform inRect) {
            CostIcon tIcon = inRect.gameObject.AddComponent<CostIcon>();
            tIcon.gameObject.SetActive(false);
            tIcon.myIcon = inRect.Find("Icon").GetComponent<Image>();
            tIcon.myCost = tIcon.myIcon.rectTransform.Find("Value").GetComponent<Text>();
            placeholderCostIcon = tIcon;
        }

        /// <summary>
        /// An owned skill shows "OWNED" and returns early, so the sprite and tints are left as
        /// cloned. Otherwise the cost is written with comma grouping, the sprite is swapped only if
        /// an XP card with the type's name exists, and an unaffordable cost is tinted halfway to
        /// red.
        /// </summary>
        public static CostIcon NewIcon(XP.Types inType, int inXP, bool canAfford, bool amOwned) {
            CostIcon tIcon = Instantiate(CostIcon.placeholderCostIcon.gameObject).GetComponent<CostIcon>();
            UI_Ref_Storage.MatchNewToOriginal(tIcon.transform, placeholderCostIcon.transform);
            if (amOwned) {
                tIcon.myCost.text = "OWNED";
                tIcon.myIcon.gameObject.SetActive(true);
                return tIcon;
            }
            tIcon.myCost.text = TextFormatter.ConvertToCommas(inXP);
            StatCard_XP tXP = StatCard_XP.ReturnCardByName<StatCard_XP>(inType.ToString());
            if (tXP) tIcon.myIcon.sprite = tXP.IconPlain;
            tIcon.myIcon.color = XP.ReturnTypeColor(inType);
            tIcon.myCost.color = (canAfford ? Color.white : Color.Lerp(Color.white, Color.red, 0.5f));

            return tIcon;
        }
    }

    public class XPIcon : MonoBehaviour {
        public static XPIcon placeholderXPIcon;
        public Char_Data myChar;
        public XP.Types myType;
        public Image myIcon;
        public Text myText;
        public static void SetPlaceholderIcon(UI_Ref_Storage inPrefab) {
            XPIcon tIcon = inPrefab.gameObject.AddComponent<XPIcon>();
            placeholderXPIcon = tIcon;
            tIcon.myIcon = inPrefab.Images[0];
            tIcon.myText = inPrefab.Text[0];
            tIcon.gameObject.SetActive(false);
        }

        /// <summary>
        /// The XP card lookup here has no null check, unlike CostIcon, so every type passed in
        /// needs a matching card. The icon moves 75% toward the type colour and keeps its own
        /// alpha.
        /// </summary>
        public static XPIcon NewIcon(Char_Data inChar, XP.Types inType) {
            XPIcon tIcon = Instantiate(placeholderXPIcon.gameObject).GetComponent<XPIcon>();
            UI_Ref_Storage.MatchNewToOriginal(tIcon.transform, placeholderXPIcon.transform);
            tIcon.myType = inType;
            tIcon.myChar = inChar;
            tIcon.myIcon.sprite = StatCard_Base.ReturnCardByName<StatCard_XP>(inType.ToString()).Icon;
            Color tColor = XP.ReturnTypeColor(inType);
            tIcon.myIcon.color = Color.Lerp(tIcon.myIcon.color, new Color(tColor.r,tColor.g,tColor.b, tIcon.myIcon.color.a), 0.75f);
            tIcon.UpdateIcon();

            return tIcon;
        }

        /// <summary>
        /// Shows the character's current XP for this type, not the earned total.
        /// </summary>
        public void UpdateIcon() {
            myText.text = TextFormatter.ConvertToCommas(myChar.myXP[myType].current);
        }
    }

    public class AttributeMenu : MonoBehaviour {
        public static UI_Ref_Storage placeholderAttribIcon;
        public Dictionary<Button, AttributeList> listButtons = new Dictionary<Button, AttributeList>();
        public AttributeIncrease linkedIncrease;
        public Char_Data myChar;
        /// <summary>
        /// The first button in the storage becomes the hidden button template. The menu object
        /// starts hidden, and the returned component is the one UI_Skills keeps.
        /// </summary>
        public static AttributeMenu Init(UI_Ref_Storage inRect) {
            placeholderAttribIcon = inRect.Buttons[0].GetComponent<UI_Ref_Storage>();
            placeholderAttribIcon.gameObject.SetActive(false);
            inRect.gameObject.SetActive(false);
            return inRect.gameObject.AddComponent<AttributeMenu>();
        }

        /// <summary>
        /// The keys are copied into a list before the buttons are destroyed, and the dictionary is
        /// then replaced. One button is made per attribute in the increase, labelled with the
        /// attribute and "+" and the increase's Value.
        /// </summary>
        public void CreateButtons(AttributeIncrease inIncrease, Char_Data inChar) {
            this.gameObject.SetActive(true);
            this.linkedIncrease = inIncrease;
            myChar = inChar;
            List<Button> tOldButtons = new List<Button>(listButtons.Keys);
            while (tOldButtons.Count > 0) {
                Destroy(tOldButtons[0].gameObject);
                tOldButtons.RemoveAt(0);
            }
            listButtons = new Dictionary<Button, AttributeList>();
            foreach (AttributeList a in inIncrease.Attributes) {
                Button tButton = Instantiate(placeholderAttribIcon.GetComponent<Button>()) as Button;
                UI_Ref_Storage.MatchNewToOriginal(tButton.transform, placeholderAttribIcon.transform);
                tButton.GetComponent<UI_Ref_Storage>().Text[0].text = a.ToString() + " +" + inIncrease.Value;
                listButtons.Add(tButton, a);
            }
        }

        /// <summary>
        /// The button must come from the latest CreateButtons call; any other key makes the
        /// dictionary lookup throw.
        /// </summary>
        public void ClickButton(Button inButton) {
            AttributeList tAttrib = listButtons[inButton];
            AttributeIncrease.BuyAttribute(myChar,linkedIncrease,tAttrib);
        }
    }

    /// <summary>
    /// These flags pick which ownership stages are visible; Tab_DisplayIcons sets them.
    /// </summary>
    bool showNext = true;
    bool showReady = true;
    bool showHave = true;
    public UI_Ref_Storage attributeBuy;
    [HideInInspector]
    public AttributeMenu myAttributeMenu;
    /// <summary>
    /// The order matters. The profile link comes first because DisableTabs and the detail pane read
    /// its context. PrepIcons comes before UpdateIcons because icons are cloned from its templates,
    /// and because UpdateIcons opens the detail pane, which reads myAttributeMenu. Both tab calls
    /// pass false, so the filters are applied once by SetShowAllIcons.
    /// </summary>
    public void Init (Char_Data inChar, UI_Profile inProfile) {
        LinkToUIProfile(inProfile);
        myChar = inChar;
        UpdateTitle();
        PrepIcons();
        UpdateIcons();
        CreateXPIcons();
        DisableTabs();
        Tab_DisplayIcons(1, false);
        Tab_DisplayTrees("All", false);
        SetShowAllIcons();
        UpdateAttributesMenu();
    }
    /// <summary>
    /// Keeps the existing skill icons and only recomputes their stages for the new character, while
    /// the XP icons are rebuilt.
    /// </summary>
    public void UpdateMe_CharacterRefresh(Char_Data inChar) {
        myChar = inChar;
        UpdateTitle();
        RefreshIcons();
        CreateXPIcons();
    }
    /// <summary>
    /// The null check skips the refresh when Init has not yet assigned a character.
    /// </summary>
    public void OpenMe() {
        this.gameObject.SetActive(true);
        if (myChar != null) RefreshIcons();
    }

    public void CloseMe() {
        this.gameObject.SetActive(false);
    }

    public Image skillImage;
    public Image[] skillBGs;
    public void UpdateTitle() {
        valueTitle.text = myChar.ReturnFirstName().ToUpper() + "'S SKILLS";
    }

    public Text skillName;
    public Text skillType;
    public Text skillTier;
    public Text skillDescription;
    public Text skillInstructions;
    public Text skillAttributeGain;
    public Button skillBuyButton;
    /// <summary>
    /// A core skill gives "[Core n]" with n = CoreRank + 1, so CoreRank 1 shows "[Core 2]". Any
    /// other skill gives its tree's category name, looked up by Category index, followed by Tier +
    /// 1, so Tier 0 shows as 1.
    /// </summary>
    public static string ReturnTierText(StatCard_Skill inCard) {
        return "[" + (inCard.ReturnAmCore() ? "Core " + (inCard.CoreRank + 1) : inCard.SkillTree.Categories[inCard.Category] + " " + (inCard.Tier + 1)) + "]";
    }
    /// <summary>
    /// Does nothing until an icon has been clicked.
    /// </summary>
    public void UpdateDeetsWindow() {
        if (clickedIcon) UpdateDeetsWindow(clickedIcon);
    }

    /// <summary>
    /// Rebuilds the whole pane from the icon's card: the text, one cost icon per XP type, the tree
    /// art, the prerequisite list and the buy button's state.
    /// </summary>
    public void UpdateDeetsWindow(SkillIcon inIcon) {
        Color tColor = XP.ReturnTypeColor(inIcon.myCard.SkillTree.XP_Type[0]);
        skillName.text = inIcon.myCard.FullName;
        skillType.text = "[" + inIcon.myCard.SkillTree.XP_Type[0] + "]";
        skillTier.text = ReturnTierText(inIcon.myCard);
        this.skillType.color = tColor;
        this.skillDescription.text = inIcon.myCard.Description;
        this.skillInstructions.text = (inIcon.myCard.SkillUnavailable) ? "This skill is still in development, but you may still purchase it to advance along the " + inIcon.myCard.SkillTree.XP_Type[0] + " tree." : inIcon.myCard.Instructions;
        // Hides the instruction line when the text is empty.
        this.skillInstructions.gameObject.SetActive(this.skillInstructions.text != "");
        this.skillAttributeGain.text = inIcon.myCard.SkillTree.XP_Type[0].ToString() + " skills increase " + TextFormatter.ConvertArrayToCommaList(inIcon.myCard.SkillTree.Attributes,"or") + ".";
        while (myCostIcons.Count > 0) {
            Destroy(this.myCostIcons[0].gameObject);
            myCostIcons.RemoveAt(0);
        }
        foreach (XP.Types i in inIcon.myCard.SkillTree.XP_Type) {
            // Ownership is checked by card name against the character's skill list, which switches
            // the cost icon to its "OWNED" form.
            CostIcon tIcon = CostIcon.NewIcon(i, inIcon.myCard.XP_Cost, Catalog_Skills.ReturnHaveSkillCostXP(inIcon.myCard,myChar), myChar.mySkillCards.Contains(inIcon.myCard.name));
            myCostIcons.Add(tIcon);
        }

        // When there is no skill tree, the art is cleared and the backgrounds go white, each
        // keeping its alpha.
        if (inIcon.myCard.SkillTree) {
            skillImage.sprite = inIcon.myCard.SkillTree.IconPlain;
            skillImage.color = new Color(tColor.r, tColor.g, tColor.b, skillImage.color.a);
            foreach (Image i in skillBGs) {
                i.color = new Color(tColor.r, tColor.g, tColor.b, i.color.a);
            }
        } else {
            skillImage.sprite = null;
            foreach (Image i in skillBGs) {
                i.color = new Color(1,1,1, i.color.a);
            }
        }
        // The template is switched on so its clones start active, then switched off again after
        // the list is built.
        this.rectPrereqName.gameObject.SetActive(true);
        
        while (myPrereqIcons.Count > 0) {
            Destroy(myPrereqIcons[0].gameObject);
            myPrereqIcons.RemoveAt(0);
        }
        List<RectTransform> tPrereqObjects = new List<RectTransform>();
        List<StatCard_Skill> tPrereqCards = inIcon.myCard.ReturnPrerequisites();
        // An empty prerequisite list still gets one entry, "None", darkened 35% toward black.
        if (tPrereqCards.Count == 0) {
            RectTransform tParentText = Instantiate(rectPrereqName);
            tPrereqObjects.Add(tParentText);
            Text tText = tParentText.GetComponent<Text>();
            tText.text = "None";
            tText.color = Color.Lerp(tText.color, Color.black, 0.35f);
        }
        foreach (StatCard_Skill i in tPrereqCards) {
            RectTransform tParentText = Instantiate(rectPrereqName);
            tPrereqObjects.Add(tParentText);
            Text tText = tParentText.GetComponent<Text>();
            tText.text = "*" + i.SkillTree.ShortName + ": " + i.FullName;
            // Prerequisites the character lacks are tinted 30% toward red; owned ones keep the
            // template colour.
            tText.color = Color.Lerp(tText.color, Color.red, myChar.mySkillCards.Contains(i.name) ? 0f : 0.3f);
        }
        // Each clone is moved under the template's parent and given the template's local position,
        // rotation and scale.
        foreach (RectTransform i in tPrereqObjects) {
            myPrereqIcons.Add(i);
            i.SetParent(this.rectPrereqName.parent);
            i.transform.localPosition = this.rectPrereqName.transform.localPosition;
            i.transform.rotation = this.rectPrereqName.transform.rotation;
            i.transform.localScale = this.rectPrereqName.transform.localScale;
        }
        this.rectPrereqName.gameObject.SetActive(false);
        // The buy button appears only in the Base profile context. It is clickable only when the
        // skill is affordable, at the Ready stage, and no attribute choice is pending in the open
        // submenu.
        skillBuyButton.gameObject.SetActive(this.linkUI_Profile.myContext == UI_Profile.ProfileContext.Base);
        skillBuyButton.interactable = (inIcon.ReturnCanAfford(myChar) && inIcon.myOwnership == SkillIcon.StepsOfOwnership.Ready && !myAttributeMenu.gameObject.activeSelf);
    }
    
    public void CreateXPIcons() {
        // The four listed types always get an icon; any other type is added once when its earned
        // XP is above zero.
        List<XP.Types> tFreeTypes = new List<XP.Types> { XP.Types.Unarmed, XP.Types.Melee, XP.Types.Ranged, XP.Types.Acrobatic };
        List<XP.Types> tXPTypes = tFreeTypes;
        foreach (XP.Types i in myChar.ReturnXP_Types()) {
            if (myChar.myXP[i].earned > 0 && !tXPTypes.Contains(i)) tXPTypes.Add(i);
        }
        while (myXPIcons.Count > 0) {
            Destroy(myXPIcons[0].gameObject);
            myXPIcons.RemoveAt(0);
        }

        for (int i = 0; i < tXPTypes.Count; i++) {
            myXPIcons.Add(XPIcon.NewIcon(myChar,tXPTypes[i]));
        }
    }
    public void PrepIcons() {
        SkillIcon.SetPlaceholderIcon(skillIconRef, this);
        CostIcon.SetPlaceholderIcon(rectCostIcon);
        XPIcon.SetPlaceholderIcon(XPIconRef);
        this.myAttributeMenu = AttributeMenu.Init(attributeBuy);
    }
    /// <summary>
    /// Every skill keyed in skillsByPrereq_Core gets an icon that starts as Invalid until
    /// RefreshIcons assigns its real stage. The first icon is then selected and shown, so the
    /// catalog needs at least one skill.
    /// </summary>
    public void UpdateIcons() {
        while (mySkillIcons.Count > 0) {
            Destroy(mySkillIcons[0].gameObject);
            mySkillIcons.RemoveAt(0);
        }
        foreach (StatCard_Skill i in Catalog_Skills.skillsByPrereq_Core.Keys) {
            SkillIcon tIcon = SkillIcon.NewIcon(i, SkillIcon.StepsOfOwnership.Invalid);
            mySkillIcons.Add(tIcon);
        }

        RefreshIcons();
        EventSystem.current.SetSelectedGameObject(mySkillIcons[0].gameObject);
        ClickIcon(mySkillIcons[0].myButton);
    }
    public void RefreshIcons() {
        List<SkillIcon> tShownIcons = new List<SkillIcon>();
        foreach (SkillIcon i in mySkillIcons) {
            // A skill the character owns by name is Have; any other skill gets the stage the
            // catalog derives from its prerequisites.
            SkillIcon.StepsOfOwnership tOwnship = myChar.mySkillCards.Contains(i.myCard.name) ? SkillIcon.StepsOfOwnership.Have : Catalog_Skills.ReturnHaveSkillPrereq(i.myCard, myChar);
            i.SetOwnership(myChar,tOwnship);
            this.SetShowIcon(i);
            if (i.gameObject.activeSelf) tShownIcons.Add(i);
        }

        // Entries are added in enum declaration order, and the sibling pass below walks these
        // keys. Hidden icons are sorted too, so their places stay steady when filters change.
        Dictionary<SkillIcon.StepsOfOwnership, List<SkillIcon>> tSortedIcons = new Dictionary<SkillIcon.StepsOfOwnership, List<SkillIcon>>();
        SkillIcon.StepsOfOwnership[] tSteps = Enum.GetValues(typeof(SkillIcon.StepsOfOwnership)) as SkillIcon.StepsOfOwnership[];
        for (int i = 0; i < tSteps.Length; i++) {
            tSortedIcons.Add(tSteps[i], new List<SkillIcon>());
        }


        foreach (SkillIcon i in mySkillIcons) {
            tSortedIcons[i.myOwnership].Add(i);
        }

        foreach (SkillIcon.StepsOfOwnership i in tSortedIcons.Keys) {
            // Within each stage, icons are ordered by the card's ReturnSortOrder value.
            tSortedIcons[i].Sort(delegate (SkillIcon a, SkillIcon b) {
                return a.myCard.ReturnSortOrder().CompareTo(b.myCard.ReturnSortOrder());
            });
        }

        // Numbering starts at 1, so sibling index 0 is left to whatever already holds it.
        int tSibIndex = 1;
        foreach (SkillIcon.StepsOfOwnership i in tSortedIcons.Keys) {
            for (int j = 0; j < tSortedIcons[i].Count; j++) {
                tSortedIcons[i][j].transform.SetSiblingIndex(tSibIndex);
                tSibIndex++;
            }
        }
    }

    string treeToShow;
    bool showAll = false;
    public void SetShowAllIcons() {
        foreach (SkillIcon i in mySkillIcons) {
            SetShowIcon(i);
        }
    }
    /// <summary>
    /// An icon shows only when its tree matches treeToShow or the filter is "All", and either
    /// showAll is set or its stage's flag is on. Invalid icons can appear only through showAll.
    /// </summary>
    public void SetShowIcon(SkillIcon inIcon) {
        GameObject tIcon = inIcon.gameObject;
        bool tShow = ((this.treeToShow == "All" || inIcon.myCard.SkillTree.ShortName == this.treeToShow) &&
                        (showAll ||
                        (this.showHave && inIcon.myOwnership == SkillIcon.StepsOfOwnership.Have)||
                        (this.showReady && inIcon.myOwnership == SkillIcon.StepsOfOwnership.Ready) ||
                        (this.showNext && inIcon.myOwnership == SkillIcon.StepsOfOwnership.Next))
                      );
        tIcon.SetActive(tShow);
    }

    /// <summary>
    /// The menu shows only while the character has pending increases, and it always offers the
    /// first one.
    /// </summary>
    public void UpdateAttributesMenu() {
        myAttributeMenu.gameObject.SetActive(myChar.pendingAttributeIncrease != null && myChar.pendingAttributeIncrease.Count > 0);
        if (myAttributeMenu.gameObject.activeSelf) {
            myAttributeMenu.CreateButtons(myChar.pendingAttributeIncrease[0], myChar);
        }
    }

    public void RefreshXPIconsByType(XP.Types[] inTypes) {
        foreach (XP.Types i in inTypes) {
            foreach (XPIcon j in myXPIcons) {
                if (j.myType == i) j.UpdateIcon();
            }
        }
    }

    public void Tab_DisplayIcons(int showLevel) {
        Tab_DisplayIcons(showLevel, true);
    }

    /// <summary>
    /// Level 0, or any negative level, shows only Have. Level 1 shows Ready and Next. Level 2 or
    /// higher sets every flag, including showAll, so Invalid icons show as well. The UI selection
    /// is cleared afterwards.
    /// </summary>
    public void Tab_DisplayIcons(int showLevel, bool inResetDisplayIcons) {
        this.showHave = (showLevel != 1);
        this.showReady = (showLevel >= 1);
        this.showNext = (showLevel >= 1);
        this.showAll = (showLevel >= 2);
        if (inResetDisplayIcons) this.SetShowAllIcons();
        EventSystem.current.SetSelectedGameObject(null);
    }

    public void Tab_DisplayTrees(string showTree) {
        Tab_DisplayTrees(showTree, true);
    }

    /// <summary>
    /// showTree is compared with each tree's ShortName; the string "All" turns the tree filter off.
    /// </summary>
    public void Tab_DisplayTrees(string showTree, bool inResetDisplayIcons) {
        this.treeToShow = showTree;
        if (inResetDisplayIcons) this.SetShowAllIcons();
    }

    public Toggle[] myToggleTabs;
    /// <summary>
    /// Needs at least seven toggles. Toggles 1 and 2 work only in the Base context, and the initial
    /// choice falls back to toggle 0 when toggle 1 is unavailable; toggle 3 is also switched on.
    /// </summary>
    public void DisableTabs() {
        this.myToggleTabs[0].interactable = true;
        this.myToggleTabs[1].interactable = (linkUI_Profile.myContext == UI_Profile.ProfileContext.Base);
        this.myToggleTabs[2].interactable = (linkUI_Profile.myContext == UI_Profile.ProfileContext.Base);
        
        this.myToggleTabs[3].interactable = true;
        this.myToggleTabs[4].interactable = true;
        this.myToggleTabs[5].interactable = true;
        this.myToggleTabs[6].interactable = true;

        this.myToggleTabs[this.myToggleTabs[1].interactable ? 1:0].isOn = true;
        this.myToggleTabs[3].isOn = true;
    }

    /// <summary>
    /// The button must sit on the same object as a SkillIcon, as the cloned icons do.
    /// </summary>
    public void ClickIcon(Button inButton) {
        clickedIcon = inButton.GetComponent<SkillIcon>();
        UpdateDeetsWindow(clickedIcon);
        UI_ButtonEvents.MenuSound(Audio_Manager.ButtonSounds.Icon);
    }

    /// <summary>
    /// Stages are refreshed before the detail pane is rebuilt, so the pane reads the new ownership.
    /// Only the XP icons for the bought skill's tree types are updated.
    /// </summary>
    public void ClickLearn() {
        Catalog_Skills.BuySkill(myChar,clickedIcon.myCard,true,true,true,true);
        this.RefreshIcons();
        RefreshXPIconsByType(clickedIcon.myCard.SkillTree.XP_Type);
        UpdateDeetsWindow(clickedIcon);
        UpdateAttributesMenu();
        UI_ButtonEvents.MenuSound(Audio_Manager.ButtonSounds.Learn);
    }

    /// <summary>
    /// Running UpdateAttributesMenu after the purchase shows the next pending increase, or hides
    /// the menu when none remain.
    /// </summary>
    public void ClickAttribute(Button inButton) {
        myAttributeMenu.ClickButton(inButton);
        UpdateAttributesMenu();
        UI_ButtonEvents.MenuSound(Audio_Manager.ButtonSounds.Learn);
    }
}
