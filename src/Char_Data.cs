/*
 * Holds one character's state: card link, attributes, XP, cash, held weapons, worn armor, corpus
 * track, bonuses and cosmetics. ConvertToStorage flattens the non-serialized sets, origins, skills
 * and blood colour into arrays and names. ConvertFromStorage reverses that: it finds the card by
 * name, checks held and worn items, resets or rebuilds values, then recalculates armor, bonuses
 * and attributes in that order. Equipping goes through Bonus_Manager, and the bonus lists are
 * indexed both by type and by source object. Scene changes use a prepare/apply pair that stashes
 * controller, trauma, serial number and weapon state in non-serialized fields.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary> Contains top-level data for an individual character: stats, skills, items, armor and bonuses. </summary>
[Serializable]
public class Char_Data : DataObject
{

    #region PUBLIC VARIABLES

    /// <summary>
    /// Calls the base setup, then keeps the card as a StatCard_Character. The as-cast leaves myCard
    /// null when the card is of another kind, and most methods here dereference myCard.
    /// </summary>
    protected override void Init(StatCard_Base inCard) { base.Init(inCard); myCard = inCard as StatCard_Character; }
 public override bool AmType_Character() { return true; }

    /// <summary>
    /// Not serialized. ConvertFromStorage looks it up again from myCardName, and ConvertToStorage
    /// writes the card's name into myCardName before saving.
    /// </summary>
    [System.NonSerialized] public StatCard_Character myCard;
    public string mySelectedLoadout;
    public string mySelectedWardrobe;
    public Factions myTeam;
    [System.NonSerialized] public Squad_Main mySquad;
    public string debug_SquadName = "";

    public Inventory_Main myInventory;
    /// <summary>
    /// Keyed by slot. CheckWornItemsForValidity moves any piece whose own myArmorSlot differs from
    /// its key, so each value is expected to sit under its own slot.
    /// </summary>
    public Dictionary<Catalog_Armor.ArmorSlots, Item_Data_Armor> armorSlots = new Dictionary<Catalog_Armor.ArmorSlots, Item_Data_Armor>();
    /// <summary>
    /// Set only by AssignCombatant, and only for combatants that are not menu dummies.
    /// ReturnMyCombatant, the name methods and the scene-transition code read it.
    /// </summary>
    [System.NonSerialized] protected Combatant_Base myCharacterObject;
    [System.NonSerialized] public Career_Data myCareer;
    public bool lockedIntoSquad = false;

    /// <summary>
    /// Indexed [slot][hand]. Init builds two slots of two hands. Slot 0 is the held pair whose
    /// buffs become bonuses, and slot 1 is the stowed pair that SwapHeldAndStowed exchanges with
    /// it. Several methods index [0..1][0..1] directly, so they rely on the 2×2 shape.
    /// </summary>
    [HideInInspector] public Item_Data_Held[][] itemSlots;
    /// <summary>
    /// Thrown weapon slot. Its buffs count like those of slot 0 items, and it is refreshed together
    /// with them.
    /// </summary>
    [HideInInspector] public Item_Data_RangedWeapon itemThrown;

    /// <summary>
    /// Spare magazines per weapon, filled only by MaxOutSpareAmmo. HaveSpareMag accepts a null
    /// table or a missing key, but SpendSpareMag does not.
    /// </summary>
    private Dictionary<Item_Data, int> myReloadsRemaining;
    
    [HideInInspector] public Item_Data_Held myUnarmed;
    [HideInInspector] public Item_Data_Held myKick;
    [HideInInspector] public Item_Data_Held myHeadbutt;

    [System.NonSerialized] public Item_Data_Collectible itemKey;

    /// <summary>
    /// Extra health from imprints. MyHealth adds it to myHealth, and ApplyImprint and
    /// ApplyOriginAndResetFromStats write it.
    /// </summary>
    public float myHealth_Imprint = 0f;
    public Health_Manager.CorpusBlock[] myCorpusTrack;
    public float myHealth = 10;
    /// <summary>
    /// RecalculateTacBar sets current and max to the same value, so every recalculation also
    /// refills the bar.
    /// </summary>
    public float myTacbar, myTacbarMax;
    public float myTacbarMult;
    public float mySpeedBonus, mySpeedAccel, mySpeedDeAccel;
    public float myToughness;
    public float myScale = 1;
    public float myHeight = 1;

    public float myBaseArmor_Body;
    public float myBaseArmor_Head;

    /// <summary>
    /// When false, RecalculateArmorValues ignores worn pieces and worn armor gives no bonuses.
    /// ConvertFromStorage can switch it on from the career setting but never switches it off.
    /// </summary>
    public bool countWornArmor;
    /// <summary>
    /// Lets a character outside the player squad take the per-item ammo path in SetDefaultAmmo
    /// instead of the flat spare-magazine count.
    /// </summary>
    public bool countAmmoLikePlayer;

    // CHARACTER STATS
    public int myLevel = 0;
    /// <summary>
    /// May be null. Every XP method first passes it through Stats_Manager.InitXPDictionary and
    /// stores the result.
    /// </summary>
    public Dictionary<XP.Types, XP> myXP;
    public Dictionary<AttributeList, int> myAttributes;
    public List<AttributeIncrease> myAttributesBySkill;
    public List<AttributeIncrease> pendingAttributeIncrease;
    /// <summary>
    /// Rebuilt by SetAttribueActionValues. ApplyBonuses_CurrentCorpus gives no corpus bonus while
    /// this is null.
    /// </summary>
    [System.NonSerialized] public Dictionary<Stats_Manager.AttributeAction, float> myAttributeActionValues;
    public int myCash = 0;
    public int myCash_Career = 0;
    public int myTokens = 0;
    public int myTokens_Career = 0;
    public int myKills_Career = 0;
    public int myKills_Current = 0;
    public float time_SecondsTilRevive = 0;

    public string myTitle;
    [System.NonSerialized] public List<StatCard_Origin> myOrigins = new List<StatCard_Origin>();
    /// <summary>
    /// Serializable form of myOrigins as card names. ConvertToStorage fills it, and the Arena path
    /// of ConvertFromStorage turns it back into cards.
    /// </summary>
    public string[] myOrigins_Storage = null;


    [System.NonSerialized] public Color myBlood = Color.red;
    /// <summary>
    /// RGBA copy of myBlood. Null means nothing is stored yet, and SetBloodFromStorage then seeds
    /// it from the card's blood colour.
    /// </summary>
    public float[] myBlood_Storage = null;

    /// <summary>
    /// Four floats each. ConvertFromStorage recreates them as zero-filled arrays if they load as
    /// null.
    /// </summary>
    public float[] myTint = new float[4];
    public float[] myTint2 = new float[4];
    public string mySkin_Storage;

    /// <summary>
    /// Card names for mySkills. ConvertToStorage writes them, and the Arena path of
    /// ConvertFromStorage reads them back.
    /// </summary>
    public List<string> mySkillCards = new List<string>();
    [System.NonSerialized] public HashSet<SkillsList> mySkills = new HashSet<SkillsList>();
    [System.NonSerialized] public List<StatCard_Skill> mySkills_Cards = new List<StatCard_Skill>();

    public List<Catalog_Skills.SkillGroups> mySkillPriorities = null;
    public Catalog_Skills.SkillGroups Skill_Focus = Catalog_Skills.SkillGroups.NONE;
    public Catalog_Skills.SkillGroups Skill_Weakness = Catalog_Skills.SkillGroups.NONE;

    public WeaponCategories myWeaponPreference = WeaponCategories.None;

    [System.NonSerialized] public HashSet<TraitList> myTraits = new HashSet<TraitList>();
    [System.NonSerialized] public HashSet<BehaviorList> myBehaviors = new HashSet<BehaviorList>();
    [System.NonSerialized] public HashSet<SkillsList> mySpecialTraits = new HashSet<SkillsList>();
    [System.NonSerialized] public HashSet<VocationList> myVocations = new HashSet<VocationList>();

    /// <summary>
    /// Serializable arrays mirroring the four hash sets above. ConvertToStorage fills them, and the
    /// Arena load path sets them back to null once the sets are rebuilt.
    /// </summary>
    public TraitList[] myTraits_Storage;
    public BehaviorList[] myBehaviors_Storage;
    public SkillsList[] mySpecialTraits_Storage;
    public VocationList[] myVocations_Storage;

    public Dictionary<ModelParts, string> altPartsStorage = new Dictionary<ModelParts, string>();
    public Dictionary<ModelParts, string> altMaterialsStorage = new Dictionary<ModelParts, string>();

    [System.NonSerialized] public Dictionary<ModelParts, Part_BodyPart> myAltPartsRefs = new Dictionary<ModelParts, Part_BodyPart>();
    [System.NonSerialized] public Dictionary<ModelParts, Material> myAltMaterialRefs = new Dictionary<ModelParts, Material>();

    [System.NonSerialized] public StatCard_Chatter myCard_Chatter;
    public string myCard_Chatter_Storage;

    /// <summary>
    /// Set when the card can't be found by name, or when the catch in the public ConvertFromStorage
    /// receives an exception.
    /// </summary>
    [System.NonSerialized] public bool formatFailed = false;

    /// <summary>
    /// Only used to log a repeated conversion; it does not stop the conversion from running again.
    /// </summary>
    [System.NonSerialized] protected bool alreadyConverted = false;

    public float[] myArmorFromCard_Body = new float[2];
    public float[] myArmorFromCard_Head = new float[2];

    public float myEncumbrance = 0;
    /// <summary>
    /// CalculateEncumbranceDowngrades uses this as both the cap and the divisor.
    /// </summary>
    public int myEncumbranceMax_CalculatedOnCombatant = 0;
    public int myEncumbrance_DowngradeLevels = 0;
    /// <summary>
    /// Head and body protection after RecalculateArmorValues: base armor, plus worn pieces when
    /// countWornArmor is set.
    /// </summary>
    public float myProtection_Head;
    public float myProtection_Body;

    #endregion

    #region Stats Accessors

    /// <summary>
    /// Total health including the imprint bonus. The myHealth field alone leaves imprints out.
    /// </summary>
    public float MyHealth { get { return myHealth + myHealth_Imprint; } }

    /// <summary>
    /// Each earn method raises the current value and its career total by the same amount.
    /// </summary>
    public void Earn_Kills() { myKills_Career++; myKills_Current++; }
    public void Earn_Cash(int inCash) { myCash += inCash; myCash_Career += inCash; }
    public void Earn_Tokens(int inTokens) { myTokens += inTokens; myTokens_Career += inTokens; }

    public WeaponCategories ReturnWeaponPreference()
    {
        // None on the character means there is no personal override, so the card's preference is
        // used.
        if (myWeaponPreference == WeaponCategories.None) return myCard.WeaponPreference;
        return myWeaponPreference;
    }

    #endregion

    #region Introductory Methods

    /// <summary>
    /// Init runs after generation and replaces itemSlots with a fresh empty 2×2 array, so any slots
    /// set during generation are replaced.
    /// </summary>
    public static Char_Data CreateCharacter(StatCard_Character inCard)
    {
        Char_Data MyNew = Catalog_Characters.GenerateCharacter(inCard);
        MyNew.Init();
        return MyNew;
    }

    /// <summary>
    /// Same as the one-argument form, but joins the squad before Init when one is given. A null
    /// squad just skips that step.
    /// </summary>
    public static Char_Data CreateCharacter(StatCard_Character inCard, Squad_Main inSquad)
    {
        Char_Data MyNew = Catalog_Characters.GenerateCharacter(inCard);
        if (inSquad != null) inSquad.AddMember(MyNew);
        MyNew.Init();
        return MyNew;
    }

    public void Init() { SetSlotsAndHands(2, 2); }
    /// <summary>
    /// Links the combatant back to this data. Menu dummies get the link but are not stored, so they
    /// never become the combatant that names, controllers and health UI refer to. CleanBonuses then
    /// drops bonuses whose scene sources were destroyed.
    /// </summary>
    public void AssignCombatant(Combatant_Base inChar)
    {
        inChar.myData = this;
        if (inChar.amMenuDummy == false) myCharacterObject = inChar;
        CleanBonuses();
    }

    #endregion
    #region Setup & Maintenance

    /// <summary>
    /// The ID is built by TextFormatter from the card name followed by a '#' marker.
    /// </summary>
    protected override void AssignUniqueID()
    { myUniqueID = TextFormatter.ReturnUniqueString_Simple(myCardName + "#"); }

    /// <summary>
    /// Adds any default card skill the character lacks and logs each one. Extra skills the
    /// character already has are kept.
    /// </summary>
    public void ReconfirmMissingSkills()
    {
        // Get the card's default skills. Don't add them if they already exist!
        foreach (SkillsList a in myCard.ReturnAllSkills())
            if (mySkills.Contains(a) == false) { Debug.Log(myName + "(" + myUniqueID + ") missing " + a); mySkills.Add(a); }
    }
    /// <summary>
    /// Same repair for traits, behaviors and vocations from the card. It only adds and never
    /// removes; special traits are not checked here.
    /// </summary>
    public void ReconfirmMissingBehaviorsTraits()
    {
        foreach (TraitList a in myCard.Traits) if (myTraits.Contains(a) == false) { Debug.Log(myName + "(" + myUniqueID + ") missing " + a, myCard); myTraits.Add(a); }
        foreach (BehaviorList a in myCard.Behaviors) if (myBehaviors.Contains(a) == false) { Debug.Log(myName + "(" + myUniqueID + ") missing " + a, myCard); myBehaviors.Add(a); }
        foreach (VocationList a in myCard.Vocations) if (myVocations.Contains(a) == false) { Debug.Log(myName + "(" + myUniqueID + ") missing " + a, myCard); myVocations.Add(a); }
    }

    #endregion
    #region Setup & Maintenance 2

    public bool AmDead() { return Health_Manager.ReturnCharacterDead(this); }
    /// <summary>
    /// An empty short name, or a card named Arena or Hireling, makes the stored short name invalid,
    /// so the callers fall through to names derived from myName.
    /// </summary>
    public bool ReturnShortNameIsValid() { return myNameShort != "" && myCardName != "Arena" && myCardName != "Hireling"; }

    /// <summary>
    /// Priority: the spawned combatant's display name, then a valid stored short name, then a name
    /// built from the first word of ReturnFirstName. That word is split at each character equal to
    /// its upper-case form and rebuilt from whole parts up to 10 characters.
    /// </summary>
    public string ReturnNameShort()
    {
        // If this instance is in the world, use their name override instead!
        if (myCharacterObject && myCharacterObject.myPersonalInterface.myDisplayName != "") return myCharacterObject.myPersonalInterface.myDisplayName;

        if (ReturnShortNameIsValid()) return myNameShort;

        string MyString = ReturnFirstName();
        if (MyString.IndexOf(" ") > -1) MyString = MyString.Substring(0, MyString.IndexOf(" "));

        int myCutIndex = 0;List<string> myNameParts = new List<string>();
        // Index 0 is never tested, so the first letter never starts a new part. For "JohnSmith"
        // the split at 'S' gives "John" and "Smith", and the final part is added when i reaches
        // the length. Digits and punctuation equal their upper-case form, so they also split.
        for (int i = 1; i <= MyString.Length; i++)
        {
            if (i == MyString.Length) myNameParts.Add(MyString.Substring(myCutIndex, i - myCutIndex));
            else if (MyString.Substring(i, 1) == MyString.Substring(i, 1).ToUpper())
            {
                myNameParts.Add(MyString.Substring(myCutIndex, i - myCutIndex));
                myCutIndex = i;
            }
        }
        // Only reached for an empty string, since a non-empty one always adds its final part.
        if (myNameParts.Count == 0) myNameParts.Add(MyString);

        string myNewName = "";
        // Takes whole parts while the total stays within 10 characters. "John" plus "Smith" is 9
        // and is kept; a third part that would pass 10 stops the loop.
        while (myNameParts.Count > 0 && myNewName.Length + myNameParts[0].Length <= 10)
        {
            myNewName += myNameParts[0];
            myNameParts.RemoveAt(0);
        }
        // When even the first part is longer than 10, falls back to cutting the word itself, so
        // "Maximilianus" becomes "Maximilian".
        if (myNewName == "") myNewName = MyString.Length <= 10 ? MyString : MyString.Substring(0, 10);
        return myNewName;
    }
    /// <summary>
    /// A display name of five characters or fewer is returned whole, and a longer one up to its
    /// first space. Otherwise the valid short name is used, and failing that myName up to its first
    /// space.
    /// </summary>
    public string ReturnFirstName()
    {
        if (myCharacterObject && myCharacterObject.myPersonalInterface != null && myCharacterObject.myPersonalInterface.myDisplayName != "")
        {
            string returnStr = myCharacterObject.myPersonalInterface.myDisplayName;
            if (returnStr.Length <= 5) return returnStr;

            int returnSpace = returnStr.IndexOf(" ");
            if (returnSpace > -1) return returnStr.Substring(0, returnSpace);
            else return returnStr;
        }

        if (ReturnShortNameIsValid()) return myNameShort;

        int myFirstSpace = myName.IndexOf(" ");
        if (myFirstSpace > -1) return myName.Substring(0, myFirstSpace);
        else return myName;
    }

    /// <summary>
    /// Replaces the slot array with new empty arrays. Anything held before is simply dropped, with
    /// no RemoveItem call.
    /// </summary>
    public void SetSlotsAndHands(int inSlots, int inHands)
    {
        itemSlots = new Item_Data_Held[inSlots][];
        for (int i = 0; i < inSlots; i++) itemSlots[i] = new Item_Data_Held[inHands];
    }

    #endregion
    #region Storage

    /// <summary>
    /// Seeds storage from the card's blood colour with full alpha when nothing is stored, then
    /// builds myBlood from the four stored floats. This replaces the Color.red field default on
    /// loaded characters.
    /// </summary>
    public void SetBloodFromStorage()
    {
        if (myBlood_Storage == null)
        {
            myBlood_Storage = new float[] { myCard.Blood.r, myCard.Blood.g, myCard.Blood.b, 1 };
        }
        myBlood = new Color(myBlood_Storage[0], myBlood_Storage[1], myBlood_Storage[2], myBlood_Storage[3]);
    }
    public void StoreBlood()
    {
        // Alpha is stored too, so SetBloodFromStorage restores the exact colour.
        myBlood_Storage = new float[] { myBlood.r, myBlood.g, myBlood.b, myBlood.a };
    }

    /// <summary>
    /// Mutates and returns the same instance. It writes the card name, blood, origin names, skill
    /// card names and the four hash sets into serializable fields. Any null set is recreated as
    /// empty, so the storage arrays are never null after this call.
    /// </summary>
    public static Char_Data ConvertToStorage(Char_Data inData)
    {
        inData.myCardName = inData.myCard.name;

        inData.StoreBlood();

        if (inData.myOrigins != null)
        {
            inData.myOrigins_Storage = new string[inData.myOrigins.Count];
            for (int a = 0; a < inData.myOrigins.Count; a++) inData.myOrigins_Storage[a] = inData.myOrigins[a].name;
        }
        else inData.myOrigins_Storage = null;

        // Skills pass through card objects first, which refreshes mySkills_Cards, and then become
        // names for storage.
        inData.mySkills_Cards = Catalog_Skills.ConvertSkillsToCards(inData.mySkills);
        inData.mySkillCards = Catalog_Skills.ConvertSkillsToCardNames(inData.mySkills_Cards);

        if (inData.myTraits == null) inData.myTraits = new HashSet<TraitList>();
        inData.myTraits_Storage = new TraitList[inData.myTraits.Count];
        inData.myTraits.CopyTo(inData.myTraits_Storage);
        if (inData.myBehaviors == null) inData.myBehaviors = new HashSet<BehaviorList>();
        inData.myBehaviors_Storage = new BehaviorList[inData.myBehaviors.Count];
        inData.myBehaviors.CopyTo(inData.myBehaviors_Storage);
        if (inData.myVocations == null) inData.myVocations = new HashSet<VocationList>();
        inData.myVocations_Storage = new VocationList[inData.myVocations.Count];
        inData.myVocations.CopyTo(inData.myVocations_Storage);
        if (inData.mySpecialTraits == null) inData.mySpecialTraits = new HashSet<SkillsList>();
        inData.mySpecialTraits_Storage = new SkillsList[inData.mySpecialTraits.Count];
        inData.mySpecialTraits.CopyTo(inData.mySpecialTraits_Storage);

        // Do not erase itemSlots. This allows us to potentially persist weapons across expeditions (mostly for the rifles!)

        inData.CheckForID();
        return inData;
    }
    /// <summary>
    /// Records the career, then turns any exception thrown by the conversion into formatFailed plus
    /// an error log, so the exception does not reach the caller.
    /// </summary>
    public static void ConvertFromStorage(Char_Data inData, Career_Data inCareer, bool showDebug)
    {
        inData.myCareer = inCareer;
        try { ConvertFromStorage(inData, inCareer.careerGameMode, inCareer.CharactersCountWornArmor(), showDebug); }
        catch (System.Exception err) { inData.formatFailed = true; Debug.LogError("<color=red>Error Converting <color=orange>" + inData.myName + "</color> from storage!</color>  <color=grey>(Card: " + inData.myCardName + ")</color>\n" + err); }
    }
    /// <summary>
    /// Order matters. The card must resolve first, and HaveBonuses is cleared before items are
    /// checked. Values are then reset or rebuilt, and armor, bonuses and attributes are
    /// recalculated last, so the attribute pass sees the rebuilt bonuses.
    /// </summary>
    private static void ConvertFromStorage(Char_Data inData, GameModes inMode, bool calculateWornArmor, bool showDebug)
    {
        if (inData.alreadyConverted && inData.myCardName != "Hireling") Debug.Log("-----------------------------<color=#66FF77>" + inData.myName + " [already converted]</color>--------------------------------");
        inData.alreadyConverted = true;

        inData.myCard = StatCard_Base.ReturnCardByName<StatCard_Character>(inData.myCardName);

        if (Saves_Manager.Debugs_MuteLoadCareer == false && showDebug)
            Debug.Log("-----------------------------<color=" + (inData.myCard == null ? "#FF0000" : "#33FF44") + ">" + inData.myName + "</color>--------------------------------\nLast Played: " + inData.myCareer.record_LastPlayed);

        inData.formatFailed = inData.myCard == null;
        // A missing card leaves the rest of the data untouched and flagged.
        if (inData.formatFailed) return;

        // With HaveBonuses false, RemoveBonus and ClearBonuses_ByType return early, so the item
        // checks below cannot strip entries from half-built lists. ReapplyAllBonuses rebuilds
        // everything afterwards.
        inData.HaveBonuses = false;

        // Check on what items this guy is holding to ensure that they are valid, and clear-out ones that may not be! (A good idea!)
        inData.CheckHeldItemsForValidity();
        // Outside Arena mode the character is reset to its card values and default armor, and this
        // method does not read back the stored origins, skills, traits or vocations.
        if (inMode != GameModes.Arena)
        {
            Catalog_Characters.ResetCharacterValuesToStatCard(inData, inData.myCard);
            StatCard_Character.ResetCharacterDefaultArmor(inData);
            Debug.Log("<color=#FF4488>Values RESET to Card for </color>" + inData.myName);
        }
        else
        {
            if (inData.myOrigins_Storage != null)
            {
                inData.myOrigins = new List<StatCard_Origin>();
                for (int b = 0; b < inData.myOrigins_Storage.Length; b++) inData.myOrigins.Add(StatCard_Base.ReturnCardByName<StatCard_Origin>(inData.myOrigins_Storage[b]));
            }
            else inData.myOrigins = new List<StatCard_Origin>();
            inData.mySkills = Catalog_Skills.ConvertCardsToSkills(inData.mySkillCards);
            inData.mySkills_Cards = Catalog_Skills.ConvertSkillsToCards(inData.mySkills);

            // Due to changes in the skills/traits/behaviors/vocations, we need to confirm that the character has them all! Just to be safe...
            inData.ReconfirmMissingSkills();

            // A set that already holds entries wins over storage. Only a null or empty set is
            // rebuilt from its stored array, and the array is then cleared; the same pattern
            // repeats for each set.
            if (inData.myTraits_Storage == null) inData.myTraits_Storage = new TraitList[0];
            inData.myTraits = inData.myTraits != null && inData.myTraits.Count > 0 ? inData.myTraits : new HashSet<TraitList>(inData.myTraits_Storage);
            inData.myTraits_Storage = null;
            if (inData.myBehaviors_Storage == null) inData.myBehaviors_Storage = new BehaviorList[0];
            inData.myBehaviors = inData.myBehaviors != null && inData.myBehaviors.Count > 0 ? inData.myBehaviors : new HashSet<BehaviorList>(inData.myBehaviors_Storage);
            inData.myBehaviors_Storage = null;
            if (inData.myVocations_Storage == null) inData.myVocations_Storage = new VocationList[0];
            inData.myVocations = inData.myVocations != null && inData.myVocations.Count > 0 ? inData.myVocations : new HashSet<VocationList>(inData.myVocations_Storage);
            inData.myVocations_Storage = null;
            if (inData.mySpecialTraits_Storage == null) inData.mySpecialTraits_Storage = new SkillsList[0];
            inData.mySpecialTraits = inData.mySpecialTraits != null && inData.mySpecialTraits.Count > 0 ? inData.mySpecialTraits : new HashSet<SkillsList>(inData.mySpecialTraits_Storage);
            inData.mySpecialTraits_Storage = null;

            // Adds every origin's special skills. Any exception here, for example from an origin
            // card that is null, is logged and the load continues.
            try
            {
                // We're going to move these over anyways, it'll be the most reliable way to send over the right traits
                for (int a = 0; a < inData.myOrigins.Count; a++)
                    for (int b = 0; b < inData.myOrigins[a].SpecialSkills.Length; b++)
                        inData.mySpecialTraits.Add(inData.myOrigins[a].SpecialSkills[b].Skill);
            }
            catch (System.Exception err) { Debug.LogError("ERROR! Couldn't re-confirm this character's Special Origin Traits!\n" + err); }

            inData.ReconfirmMissingBehaviorsTraits();
            // Rebuilds the corpus from skills. Through ReplaceCorpusTrack this also refreshes the
            // corpus bonuses.
            inData.ResetCorpus_CampaignCharacter(true);

            // Wax off our old limbs
            Health_Manager.CleanCorpusOnLoad(inData.myCorpusTrack);

            // Ensure that the quick window has a valid short name!
            inData.myNameShort = inData.myName;

            // Validate items! Unregistered items are invalid!
            for (int b = 0; b <= 1; b++) for (int a = 0; a <= 1; a++)
                    if (inData.itemSlots[b][a] != null && inData.itemSlots[b][a].amRegistered == false) inData.itemSlots[b][a] = null;
            // An unregistered thrown weapon is dropped, like unregistered held items. The loop
            // above indexes [0..1][0..1], so it relies on the 2×2 slot shape.
            if (inData.itemThrown != null && inData.itemThrown.amRegistered == false) inData.itemThrown = null;
        }

        // Make sure that the character isn't using the default blood from the prefab!
        inData.SetBloodFromStorage();

        // The career setting can switch armor counting on, but a flag that is already set is never
        // cleared here.
        inData.countWornArmor = inData.countWornArmor || calculateWornArmor;
        inData.CheckWornItemsForValidity();
        inData.CleanAndRecalculateArmor();

        // Rebuilds every bonus from armor, held weapons, origins and the current corpus once the
        // armor values are final.
        inData.ReapplyAllBonuses();

        inData.UpdateStatsFromAttributes(true);

        if (inData.myTint == null) inData.myTint = new float[4];
        if (inData.myTint2 == null) inData.myTint2 = new float[4];

        inData.myXP = Stats_Manager.InitXPDictionary(inData.myXP);
        // Negative cash is replaced by floor((100 × (skills + 1))^1.1). With 9 skills that is
        // 1000^1.1 ≈ 1995.
        if (inData.myCash < 0) inData.myCash = Mathf.FloorToInt(Mathf.Pow(100 * (inData.mySkills.Count + 1), 1.1f));

        // Transition state left from before the save is discarded, so ApplySceneTransitionValues
        // and SetDefaultAmmo don't act on it.
        inData.amStoringTransitionValues = false;
        inData.sceneStorage_SN = "";
    }

    /// <summary>
    /// Runs each slot's hands through Inventory_Main.ItemCardChecker and writes the returned list
    /// back, so each slot array takes the checker's contents and length. The thrown weapon is
    /// checked on its own and becomes null if the result isn't a ranged weapon.
    /// </summary>
    public void CheckHeldItemsForValidity()
    {
        List<Item_Data> hands = new List<Item_Data>();
        hands.Add(myUnarmed); hands.Add(myHeadbutt); hands.Add(myKick);
        Inventory_Main.ItemCardChecker(hands, false);

        for (int i = 0; i < itemSlots.Length; i++)
        {
            List<Item_Data> items = Inventory_Main.ItemCardChecker(new List<Item_Data>(System.Array.ConvertAll(itemSlots[i], o2 => (Item_Data)o2)), false);
            itemSlots[i] = System.Array.ConvertAll(items.ToArray(), o2 => (Item_Data_Held)o2);
        }

        // Now check thrown weapons
        itemThrown = Inventory_Main.ItemCardChecker(itemThrown, true) as Item_Data_RangedWeapon;
    }
    /// <summary>
    /// Checks the armor, then re-slots any piece stored under a key other than its own myArmorSlot.
    /// Keys are copied first because the dictionary is edited inside the loop. Misplaced pieces are
    /// equipped afterwards, which can push out whatever already sits in their proper slot.
    /// </summary>
    public void CheckWornItemsForValidity()
    {
        // Check armor
        armorSlots = Inventory_Main.ItemCardChecker(armorSlots, true);

        // Confirm that armor is in the right slot!
        List<Catalog_Armor.ArmorSlots> MyKeys = new List<Catalog_Armor.ArmorSlots>(armorSlots.Keys);
        List<Item_Data_Armor> removedItems = new List<Item_Data_Armor>();
        foreach (Catalog_Armor.ArmorSlots key in MyKeys)
            if (armorSlots[key].myArmorSlot != key)
            {
                Debug.LogWarning(" > <color=white>" + myName + " found [<color=yellow>" + armorSlots[key].myCardName + "</color>] in slot <color=red>" + key + "</color>, moving to <color=#00FF00>" + (armorSlots[key].myArmorSlot) + "</color></color>");
                removedItems.Add(ReturnArmor(key));
                armorSlots.Remove(key);
            }
        foreach (Item_Data_Armor i in removedItems) EquipArmor(i);
    }

    #endregion
    #region Held and Equipped Items

    /// <summary> Returns all the items the character has both equipped and worn! Best used in making sure things are picked up! </summary>
    public HashSet<Item_Data> ReturnAllEquippedAndWornItems(bool includeUnremovable = false, bool includeHair = false)
    {
        // A set, so an item found twice is listed once. Hair-type armor (ArmorNotAnItem) is left
        // out unless includeHair is set, items destroyed on unequip are dropped unless
        // includeUnremovable is set, and nulls are always removed.
        HashSet<Item_Data> list = new HashSet<Item_Data>();
        list.UnionWith(ReturnAllWeapons());
        if (includeHair) list.UnionWith(new List<Item_Data_Armor>(armorSlots.Values));
        else list.UnionWith(new List<Item_Data_Armor>(armorSlots.Values).FindAll(o => o.ArmorNotAnItem() == false));
        list.RemoveWhere(o => o == null || (includeUnremovable == false && o.ReturnDestroyOnUnequip()));
        return list;
    }
    /// <summary> Returns all the weapons the character is holding in their hands and thrown weapon slot! </summary>
    public List<Item_Data> ReturnAllWeapons()
    {
        // Reads the four fixed 2×2 positions plus the thrown slot, and keeps only non-null items
        // whose card still exists.
        List<Item_Data> list = new List<Item_Data>();
        list.Add(itemSlots[0][0]); list.Add(itemSlots[0][1]);
        list.Add(itemSlots[1][0]); list.Add(itemSlots[1][1]);
        list.Add(itemThrown); 
        list = list.FindAll(o => o != null && o.myCard);
        return list;
    }

    public bool ReturnHoldingAnyItem()
    {
        for (int i = 0; i < itemSlots.Length; i++) if (ReturnHoldingAnyItem(i)) return true;
        return false;
    }
    public bool ReturnHoldingAnyItem(int inSlot)
    {
        for (int i = 0; i < itemSlots[inSlot].Length; i++) if (itemSlots[inSlot][i] != null) return true;
        return false;
    }
    /// <summary>
    /// Checks only hand 0 of each slot, which is the main hand.
    /// </summary>
    public bool ReturnHoldingAnyItem_MainHand()
    {
        for (int i = 0; i < itemSlots.Length; i++) if (ReturnHoldingAnyItem_MainHand(i)) return true;
        return false;
    }
    public bool ReturnHoldingAnyItem_MainHand(int inSlot)
    { return itemSlots[inSlot][0] != null; }

    /// <summary>
    /// Swaps whole slot arrays, so the stowed pair becomes held. RefreshBonuses_Weapons then drops
    /// every held-item bonus and gives them again for the new slot 0 and the thrown weapon.
    /// </summary>
    public void SwapHeldAndStowed()
    { Item_Data_Held[] swap = itemSlots[1]; itemSlots[1] = itemSlots[0]; itemSlots[0] = swap; RefreshBonuses_Weapons(); }

    /// <summary>
    /// Replacing an item goes through RemoveItem first, so the old item's bonuses leave. Only slot
    /// 0 items give bonuses, and a null item just empties the hand.
    /// </summary>
    public void HoldItem(int inSlot, int inHand, Item_Data_Held inItem)
    {
        if (itemSlots[inSlot][inHand] != null) RemoveItem(inSlot, inHand);
        itemSlots[inSlot][inHand] = inItem;
        if (inSlot == 0 && inItem != null && inItem.myCard.myBuffs.Count > 0) Bonus_Manager.GiveBonuses(this, inItem.myCard.myBuffs, inItem);
    }
    /// <summary>
    /// Mirrors HoldItem: bonuses are removed only for slot 0 and only when the card has buffs.
    /// </summary>
    public void RemoveItem(int inSlot, int inHand)
    {
        if (inSlot == 0 && itemSlots[inSlot][inHand] != null && itemSlots[inSlot][inHand].myCard != null && itemSlots[inSlot][inHand].myCard.myBuffs != null && itemSlots[inSlot][inHand].myCard.myBuffs.Count > 0)
            Bonus_Manager.RemoveBonuses(this, itemSlots[inSlot][inHand]);
        itemSlots[inSlot][inHand] = null;
    }
    public void RemoveAllItems() { for (int i = 0; i < itemSlots.Length; i++) for (int i2 = 0; i2 < itemSlots[i].Length; i2++) RemoveItem(i, i2); }

    public Item_Data ReturnItem(int inSlot, int inHand) { return itemSlots[inSlot][inHand]; }

    /// <summary>
    /// Matches by reference and returns ItemSlot(hand, slot), or (-1, -1) when the item is absent.
    /// A null argument matches the first empty hand.
    /// </summary>
    public ItemSlot ReturnItemSlot(Item_Data inItem)
    {
        for (int a = 0; a < itemSlots.Length; a++)
            for (int b = 0; b < itemSlots[a].Length; b++)
                if (inItem == itemSlots[a][b]) return new ItemSlot(b, a);
        return new ItemSlot(-1, -1);
    }

    /// <summary>
    /// Works like HoldItem for the thrown slot: the previous throwable's bonuses are removed before
    /// the new one's are given.
    /// </summary>
    public void HoldThrowable(Item_Data_RangedWeapon inItem)
    {
        if (itemThrown != null) RemoveThrowable();

        itemThrown = inItem;
        if (inItem != null && inItem.myCard != null && inItem.myCard.myBuffs.Count > 0) Bonus_Manager.GiveBonuses(this, inItem.myCard.myBuffs, inItem);
    }
    public void RemoveThrowable()
    {
        if (itemThrown != null && itemThrown.myCard != null && itemThrown.myCard.myBuffs != null && itemThrown.myCard.myBuffs.Count > 0) Bonus_Manager.RemoveBonuses(this, itemThrown);
        itemThrown = null;
    }

    /// <summary>
    /// Same as RemoveAllItems, plus clearing the thrown slot.
    /// </summary>
    public void DestroyAllHeldItems()
    {
        for (int i = 0; i < itemSlots.Length; i++) for (int i2 = 0; i2 < itemSlots[i].Length; i2++) RemoveItem(i, i2);
        RemoveThrowable();
    }
    public bool ReturnAmHeldThrowable(Item_Data inItem) { return inItem == itemThrown; }
    public void HoldCollectible(Item_Data_Collectible inCollectible)
    {
        itemKey = inCollectible;
    }
    #endregion
    #region Worn & Wearable Items

    /// <summary>
    /// Weightless or weight-reducing items are allowed outright. Otherwise the total after swapping
    /// out the slot's current piece must stay within twice the cap. For example, 10 carried, a cap
    /// of 8 and a new piece of 5 replacing one of 3 gives 12 ≤ 16, so it is allowed.
    /// </summary>
    public bool ReturnWeightMaxAllowEquip(Item_Data_Armor inItem)
    {
        if (inItem.myEncumbrance <= 0 || myEncumbrance + inItem.myEncumbrance - ReturnCurrentSlotItemEncumbrance(inItem.myArmorSlot) <= ReturnEncumbranceMax() * 2) return true;
        return false;
    }
    /// <summary>
    /// Only removing a negative-encumbrance piece can raise the total, so only that case is
    /// checked. With 14 carried and a cap of 8, removing a −3 piece gives 17 &gt; 16, so it is
    /// refused.
    /// </summary>
    public bool RetunWeightMaxAllowUnequip(Item_Data_Armor inItem)
    {
        if (inItem.myEncumbrance >= 0 || myEncumbrance - inItem.myEncumbrance <= ReturnEncumbranceMax() * 2) return true;
        return false;
    }

    /// <summary>
    /// Prefers the spawned combatant's cap and computes one from attributes only when no combatant
    /// exists.
    /// </summary>
    private float ReturnEncumbranceMax()
    {
        if (ReturnMyCombatant() != null) return ReturnMyCombatant().myType_Character.myMaxEncumbrance;
        else return Stats_Manager.ReturnAttributeActionCalc(this, Stats_Manager.AttributeAction.EncumbranceCap);
    }
    private float ReturnCurrentSlotItemEncumbrance(Catalog_Armor.ArmorSlots inSlot)
    {
        if (armorSlots.ContainsKey(inSlot) == false) return 0;
        return armorSlots[inSlot].myEncumbrance;
    }

    /// <summary>
    /// A slot accepts new armor when it is empty or when its current piece can be unequipped.
    /// </summary>
    public bool ReturnCanEquipToSlot(Catalog_Armor.ArmorSlots inSlot)
    {
        if (armorSlots.ContainsKey(inSlot) == false || armorSlots[inSlot].CanUnequip()) return true;
        return false;
    }

    /// <summary>
    /// Make sure to call RecalculateArmorValues(); after you call this!
    /// </summary>
    public void EquipArmor_DoNotRecalculateValues(Item_Data_Armor inArmor)
    {
        // A null piece, or the piece already in its slot, is a no-op. Any other piece in the slot
        // is removed with its bonuses first, and the new piece gives bonuses only when
        // countWornArmor is set.
        if (inArmor == null) return;

        Catalog_Armor.ArmorSlots MySlot = inArmor.myArmorSlot;
        if (inArmor == ReturnArmor(MySlot)) return;

        RemoveArmor_DoNotRecalculateValues(MySlot);

        if (countWornArmor) Bonus_Manager.GiveBonuses(this, inArmor.myCard.myBuffs, inArmor);

        armorSlots[MySlot] = inArmor;
    }
    /// <summary>
    /// For single changes. Batch callers use the DoNotRecalculate form and recalculate once at the
    /// end.
    /// </summary>
    public void EquipArmor(Item_Data_Armor inArmor)
    {
        EquipArmor_DoNotRecalculateValues(inArmor);
        RecalculateArmorValues();
    }
    /// <summary>
    /// Make sure to call RecalculateArmorValues() after calling this!
    /// </summary>
    public void RemoveArmor_DoNotRecalculateValues(Catalog_Armor.ArmorSlots inSlot)
    {
        // An empty slot is a no-op.
        if (ReturnArmor(inSlot) == null) return;
        Bonus_Manager.RemoveBonuses(this, armorSlots[inSlot]);
        armorSlots.Remove(inSlot);
    }
    public void RemoveArmor(Catalog_Armor.ArmorSlots inSlot)
    {
        RemoveArmor_DoNotRecalculateValues(inSlot);
        RecalculateArmorValues();
    }
    public void DestroyAllWornArmor()
    {
        armorSlots.Clear();
        RecalculateArmorValues();
    }

    public Item_Data_Armor ReturnArmor(Catalog_Armor.ArmorSlots inSlot) { if (armorSlots.ContainsKey(inSlot)) return armorSlots[inSlot]; else return null; }

    /// <summary>
    /// Copies the given pairs into the emptied dictionary without checking slots or giving bonuses,
    /// then recalculates.
    /// </summary>
    public void ReplaceArmor(Dictionary<Catalog_Armor.ArmorSlots, Item_Data_Armor> inArmorList)
    {
        armorSlots.Clear();
        foreach (Catalog_Armor.ArmorSlots slot in inArmorList.Keys) armorSlots.Add(slot, inArmorList[slot]);
        RecalculateArmorValues();
    }

    /// <summary>
    /// Each downgrade level is half the cap over the limit. With a cap of 10, carrying 15 gives 5 /
    /// 10 × 2 = 1 level, and carrying 16 gives 1.2, which rounds up to 2.
    /// </summary>
    public void CalculateEncumbranceDowngrades()
    {
        float myExtra = Mathf.Max(0, myEncumbrance - (float)myEncumbranceMax_CalculatedOnCombatant);
        myEncumbrance_DowngradeLevels = Mathf.CeilToInt(myExtra / myEncumbranceMax_CalculatedOnCombatant * 2);
    }

    private void ResetDefaultArmorValues()
    {
        myEncumbrance = 0;
        myProtection_Head = myBaseArmor_Head;
        myProtection_Body = myBaseArmor_Body;
    }
    /// <summary>
    /// Starts from base protection and zero encumbrance, so repeated calls don't stack. Slots
    /// listed in Combat_CharacterHit.HeadSlots add to head protection and every other slot adds to
    /// body protection.
    /// </summary>
    public void RecalculateArmorValues()
    {
        // BE CAREFUL! In order to change bonus armor, you need to remove the bonuses while this is still intact!
        ResetDefaultArmorValues();
        if (countWornArmor == false) return;

        foreach (Item_Data_Armor armor in armorSlots.Values)
        {
            if (Combat_CharacterHit.HeadSlots.Contains(armor.myArmorSlot)) myProtection_Head += armor.myProtection;
            else myProtection_Body += armor.myProtection;

            myEncumbrance += armor.myEncumbrance;
        }
    }

    #endregion
    #region Ammo

    /// <summary>
    /// Does nothing while transition values are stored, so ammo carried across a scene change is
    /// kept. Characters outside the player squad that don't count ammo like the player get 1 +
    /// floor(level / 5) spare magazines; level 12 gives 3. Player-side characters get per-item
    /// counts, with no base bonus for thrown or heavy weapons.
    /// </summary>
    public void SetDefaultAmmo()
    {
        if (amStoringTransitionValues) return;

        if (Squad_Main.AmPlayerSquad(mySquad) == false && countAmmoLikePlayer == false)
        {
            MaxOutSpareAmmo(1 + Mathf.FloorToInt(myLevel / 5f));
            return;
        }

        float myBonusAmmo = ReturnMyBonusAmmo();
        for (int s = 0; s < itemSlots.Length; s++) for (int i = 0; i < itemSlots[s].Length; i++)
                if (itemSlots[s][i] != null) SetDefaultAmmo(itemSlots[s][i], NoCoreAmmoForWeapon(itemSlots[s][i]) ? 0 : myBonusAmmo);
        if (itemThrown != null) SetDefaultAmmo(itemThrown, 0);
    }

    /// <summary>
    /// The NoMagazines trait comes first, then a mode that scales ammo by difficulty, and otherwise
    /// the ranged core skill level.
    /// </summary>
    private float ReturnMyBonusAmmo()
    {
        if (myTraits.Contains(TraitList.NoMagazines)) return 0;
        else if (Game_Manager.IsGameModeFeature(Game_Manager.ModeFeatures.BonusAmmoByDifficulty)) return Game_Manager.ReturnBonusAmmoByDifficulty();
        else return Catalog_Skills.ReturnCoreSkillLevel(this, Catalog_Skills.CoreSkillGroup_Ranged);
    }
    private bool NoCoreAmmoForWeapon(Item_Data_Held inItem)
    { return inItem.AmType_Thrown() || inItem.myWeaponCat == WeaponCategories.Heavy; }

    public void SetDefaultAmmo(Item_Data_Held inItem) { SetDefaultAmmo(inItem, NoCoreAmmoForWeapon(inItem) ? 0 : ReturnMyBonusAmmo()); }
    public void SetDefaultAmmo(Item_Data_Held inItem, float inBonusMags)
    {
        inItem.RefreshAmmo(ReturnFinalMagCount(inItem, inBonusMags));
    }
    /// <summary>
    /// Only ranged weapons with the default reload rule get magazines. The base is 4 minus myAmmo,
    /// floored at 0, then ×1.5 rounded up for non-explosive ammo, so myAmmo 2 gives 3. With modded
    /// myAmmo 4 and 2 bonus magazines, the bonus scales to 2 × 2 / 4 = 1, giving 3 + 3 × 1 = 6.
    /// </summary>
    private float ReturnFinalMagCount(Item_Data_Held inItem, float inBonusMags)
    {
        if (inItem.AmType_Ranged() == false || (inItem as Item_Data_RangedWeapon).myReloadRule != ReloadRules.Default) return 0;

        float totalMags = Mathf.Max(0, 4 - (inItem as Item_Data_RangedWeapon).myRangedStats.myAmmo);
        if ((inItem as Item_Data_RangedWeapon).myAmmoData.myCard_Explosion == null)
            totalMags = Mathf.Ceil(totalMags * 1.5f);

        // Applies only when bonuses exist. ExtraMags receives totalMags as its base value,
        // category bonuses add on top, and the thrown case replaces the whole bonus.
        if (HaveBonuses)
        {
            inBonusMags += Bonus_Manager.ReturnBonusValue(this, BonusType.ExtraMags, totalMags);

            switch (inItem.myWeaponCat)
            {
                case WeaponCategories.Pistol:
                case WeaponCategories.Revolver: inBonusMags += Bonus_Manager.ReturnBonusValue(this, BonusType.ExtraMags_Handgun, 0); break;
                case WeaponCategories.SMG:
                case WeaponCategories.Shotgun:
                case WeaponCategories.Rifle: inBonusMags += Bonus_Manager.ReturnBonusValue(this, BonusType.ExtraMags_Standard, 0); break;
                case WeaponCategories.Heavy: inBonusMags += Bonus_Manager.ReturnBonusValue(this, BonusType.ExtraMags_Heavy, 0); break;
                case WeaponCategories.Thrown:
                    inBonusMags = Bonus_Manager.ReturnBonusValue(this, BonusType.ExtraAmmo_Thrown, 1);
                    totalMags = 0; // By default, thrown weapons have no extra ammo by default, and then gain bonuses! Using the skill does not give you extra ammo!
                    break;
            }
        }

        // The 1f factor makes the base-to-modded ammo ratio a float division.
        inBonusMags *= (1f * (inItem as Item_Data_RangedWeapon).myRangedStats.myAmmo / (inItem as Item_Data_RangedWeapon).myRangedStats_Modded.myAmmo);
        // Max(1, …) lets bonus magazines count even when the base is 0, as it is for thrown
        // weapons.
        totalMags += Mathf.Max(1, totalMags) * inBonusMags;
        return Mathf.Max(0, totalMags);
    }

    /// <summary>
    /// Returns false for a missing table or an unknown weapon. SpendSpareMag below expects the key
    /// to exist and always returns true, so check here first.
    /// </summary>
    public bool HaveSpareMag(Item_Data_Held inWeapon)
    { return myReloadsRemaining != null && myReloadsRemaining.Count > 0 && myReloadsRemaining.ContainsKey(inWeapon) && myReloadsRemaining[inWeapon] > 0; }
    public bool SpendSpareMag(Item_Data_Held inWeapon)
    { myReloadsRemaining[inWeapon]--; return true; }

    /// <summary>
    /// Resets the spare table and sets every held item's ammo through RefreshAmmo(0). Spare entries
    /// of inMags go only to items whose type is exactly Item_Data_RangedWeapon, that have ammo data
    /// and that aren't Thrown. The thrown slot gets RefreshAmmo(0) but no spare entry.
    /// </summary>
    public void MaxOutSpareAmmo(int inMags)
    {
        if (myReloadsRemaining != null) myReloadsRemaining.Clear();
        else myReloadsRemaining = new Dictionary<Item_Data, int>();

        for (int s = 0; s < itemSlots.Length; s++) for (int i = 0; i < itemSlots[s].Length; i++)
            {
                if (itemSlots[s][i] == null) continue;

                itemSlots[s][i].RefreshAmmo(0);
                if (itemSlots[s][i].GetType() == typeof(Item_Data_RangedWeapon))
                {
                    Item_Data_RangedWeapon myHandItem = (Item_Data_RangedWeapon)itemSlots[s][i];
                    if (myHandItem.myAmmoData != null && myHandItem.myWeaponCat != WeaponCategories.Thrown) PriteVan.VerifyDictionaryKey(myReloadsRemaining, myHandItem, inMags);
                }
            }

        if (itemThrown != null) itemThrown.RefreshAmmo(0);
    }
    #endregion
    #region Item Limitations

    /// <summary>
    /// An empty main hand in that slot allows any offhand item. Otherwise the dual rules for the
    /// target's type apply.
    /// </summary>
    public bool ReturnCanPickupOffhand(Item_Data_Held inTargetItem, int inSlot = 0)
    {
        if (ReturnHoldingAnyItem_MainHand(inSlot))
        {
            if (inTargetItem.AmType_Ranged() == false) return ReturnCanDual_Melee(itemSlots[inSlot][0], inTargetItem);
            else return ReturnCanDual_Ranged(itemSlots[inSlot][0], inTargetItem);
        }
        return true;
    }

    public bool ReturnCanWieldOneHanded(Item_Data_Held inHoldable) { return ReturnCanWieldOneHanded(inHoldable, true); }
    /// <summary>
    /// A weapon is one-handed if it may go in the off hand, or if it isn't two-handed and its
    /// scaled size fits the WeaponSize value times the character's scale. The TwoHandOverride trait
    /// also counts when checkTwoHandOverride is set.
    /// </summary>
    public bool ReturnCanWieldOneHanded(Item_Data_Held inHoldable, bool checkTwoHandOverride)
    {
        return Catalog_Weapons.HasTrait(inHoldable, WeaponTraits.HoldInOffHand)
        || (inHoldable.myWeaponTraits.Contains(WeaponTraits.TwoHands) == false && inHoldable.mySize_Modded * inHoldable.myScale <= Stats_Manager.ReturnAttributeActionCalc(this, Stats_Manager.AttributeAction.WeaponSize) * myScale)
        || (checkTwoHandOverride && Stats_Manager.HaveTrait(this, TraitList.TwoHandOverride));
    }
    /// <summary>
    /// Too heavy when the item is large without BigWeapons, or when its scaled size passes 1.5× the
    /// WeaponSize value. Unlike the one-hand check, this limit ignores the character's scale.
    /// </summary>
    public bool ReturnWeaponTooHeavy(Item_Data_Held inHoldable)
    {
        return (ReturnItemSize_LARGE_orMore(inHoldable) && Stats_Manager.HaveSkill(this, SkillsList.BigWeapons) == false) || inHoldable.mySize_Modded * inHoldable.myScale > Stats_Manager.ReturnAttributeActionCalc(this, Stats_Manager.AttributeAction.WeaponSize) * 1.5f;
    }
    /// <summary>
    /// Besides an overweight main hand, the offhand is too heavy when it is large, or when it is
    /// medium (relative size from 3 up to 4) without AdvancedDualMelee.
    /// </summary>
    public bool ReturnDualMeleeTooHeavy(Item_Data_Held inHand0, Item_Data_Held inHand1)
    {
        return ReturnWeaponTooHeavy(inHand0) || ReturnItemSize_LARGE_orMore(inHand1) || ( ReturnItemSize_MEDIUM_orMore(inHand1) && !ReturnItemSize_LARGE_orMore(inHand1) && Stats_Manager.HaveSkill(this, SkillsList.AdvancedDualMelee) == false);
    }

    /// <summary>
    /// Picks the rule set from the offhand item's type, not the main hand's.
    /// </summary>
    public bool ReturnCanDual(Item_Data_Held inHand0, Item_Data_Held inHand1)
    {
        if (!inHand1.AmType_Ranged())
        { return ReturnCanDual_Melee(inHand0, inHand1); }
        else
        { return ReturnCanDual_Ranged(inHand0, inHand1); }
    }
    /// <summary>
    /// DualWieldOverride allows any pair. Otherwise the main hand must be one-handed, and the
    /// offhand must either have HoldInOffHand or be one-handed with DualMelee.
    /// </summary>
    public bool ReturnCanDual_Melee(Item_Data_Held inHand0, Item_Data_Held inHand1)
    { return myTraits.Contains(TraitList.DualWieldOverride) || (ReturnCanWieldOneHanded(inHand0) && (Catalog_Weapons.HasTrait(inHand1, WeaponTraits.HoldInOffHand) || (ReturnCanWieldOneHanded(inHand1) && Stats_Manager.HaveSkill(this, SkillsList.DualMelee)))); }
    /// <summary>
    /// A ranged offhand needs both items one-handed, plus either DualRanged with a medium or
    /// smaller offhand, or AdvancedDualRanged for any size.
    /// </summary>
    public bool ReturnCanDual_Ranged(Item_Data_Held inHand0, Item_Data_Held inHand1)
    { return myTraits.Contains(TraitList.DualWieldOverride) || (ReturnCanWieldOneHanded(inHand0) && ReturnCanWieldOneHanded(inHand1) && ((ReturnItemSize_MEDIUM_orLess(inHand1) && Stats_Manager.HaveSkill(this, SkillsList.DualRanged)) || Stats_Manager.HaveSkill(this, SkillsList.AdvancedDualRanged))); }

    /// <summary>
    /// Size bands on relative size: under 2 is tiny, from 3 is medium, and from 4 is large.
    /// </summary>
    public bool ReturnItemSize_LARGE_orMore(Item_Data inHoldable) { return ReturnItemRelativeSize(inHoldable) >= 4; }
    public bool ReturnItemSize_MEDIUM_orMore(Item_Data inHoldable) { return ReturnItemRelativeSize(inHoldable) >= 3; }
    public bool ReturnItemSize_MEDIUM_orLess(Item_Data inHoldable) { return !ReturnItemSize_LARGE_orMore(inHoldable); }
    public bool ReturnItemSize_SMALL_orLess(Item_Data inHoldable) { return !ReturnItemSize_MEDIUM_orMore(inHoldable); }
    public bool ReturnItemSize_TINY_orLess(Item_Data inHoldable) { return ReturnItemRelativeSize(inHoldable) < 2; }

    /// <summary>
    /// Divides the scaled size by the average of the character's scale and 1, so scale changes
    /// count half. Size 3 on a 1.5-scale character gives 3 / 1.25 = 2.4, which is below medium.
    /// </summary>
    public float ReturnItemRelativeSize(Item_Data inItem)
    {
        return inItem.mySize_Modded * inItem.myScale / Mathf.Lerp(myScale, 1, 0.5f);
    }

    #endregion
    #region Levels

    /// <summary>
    /// HaveXP compares against current XP, and ReturnXP returns earned XP unless inCurrentXP is
    /// set.
    /// </summary>
    public bool HaveXP(XP.Types inType, int inCheckNum) { myXP = Stats_Manager.InitXPDictionary(myXP); return myXP[inType].current >= inCheckNum; }
    public int ReturnXP(XP.Types inType, bool inCurrentXP) { myXP = Stats_Manager.InitXPDictionary(myXP); if (!inCurrentXP) return myXP[inType].earned; else return myXP[inType].current; }

    public void GiveXP(XP.Types inType, int inXP) { myXP = Stats_Manager.InitXPDictionary(myXP); myXP[inType].AddXP(inXP); }
    public void GiveXP_All(Dictionary<XP.Types, int> inXP) { myXP = Stats_Manager.InitXPDictionary(myXP); foreach (XP.Types type in inXP.Keys) GiveXP(type, inXP[type]); }
    /// <summary>
    /// True when any single XP type has reached the amount.
    /// </summary>
    public bool ReturnAtXP(int inXP) { myXP = Stats_Manager.InitXPDictionary(myXP); foreach (XP xp in myXP.Values) if (xp.current >= inXP) return true; return false; }

    /// <summary> Returns a list of the character's accessible XP types. Does not include unique types. </summary>
    public List<XP.Types> ReturnXP_Types() { myXP = Stats_Manager.InitXPDictionary(myXP); return new List<XP.Types>(myXP.Keys); }

    /// <summary>
    /// Levels up repeatedly while the type has enough current XP and the cap allows; a negative
    /// maxLevel means no cap. The cost of level × 250 is read on each pass, so at level 2 one
    /// level-up spends 500. The notice shows only if levelUpFail came in true and no level-up
    /// happened.
    /// </summary>
    public void CheckHirelingLevelUp(XP.Types inType, int maxLevel, bool levelUpFail)
    {
        while (HaveXP(inType, XpToLevelHireling()) && (maxLevel < 0 || myLevel < maxLevel))
        {
            myXP[inType].SpendXP(XpToLevelHireling());
            LevelUpHireling();
            levelUpFail = false;
        }
        if (levelUpFail) UI_Game.NewNotice("<color=#FF78A8>" + myName + "'s</color> level is maxed out!");
    }
    public void LevelUpHireling()
    {
        Squad_Hireling.LevelUpHireling(this);
        UI_Game.NewNotice("<color=#88FF88>" + myName + "</color> leveled up!");
    }
    public int XpToLevelHireling() { return myLevel * 250; }

    #endregion
    #region Stats Calculation

    /// <summary>
    /// Raises all four attributes by the same count, recalculates stats, and adds the count to
    /// imprint health. Zero or negative counts change nothing.
    /// </summary>
    public void ApplyImprint(int inImprints)
    {
        if (inImprints <= 0) return;

        myAttributes[AttributeList.Strength] += inImprints;
        myAttributes[AttributeList.Dexterity] += inImprints;
        myAttributes[AttributeList.Endurance] += inImprints;
        myAttributes[AttributeList.Tactics] += inImprints;
        UpdateStatsFromAttributes(true);

        myHealth_Imprint += inImprints;
    }
    /// <summary>
    /// Runs in order: sub-attributes, then action values, then the tac bar, which reads the
    /// TacBarSize action value.
    /// </summary>
    public void UpdateStatsFromAttributes(bool updateSubAttributes)
    {
        Stats_Manager.CalculateAllSubAttributes(myAttributes);
        SetAttribueActionValues();

        RecalculateTacBar();
    }
    /// <summary>
    /// Without TacticalNovice the bar is 0. Otherwise it is the TacBarSize value times
    /// myTacbarMult, and current is refilled to max.
    /// </summary>
    public void RecalculateTacBar()
    {
        myTacbar = myTacbarMax = Stats_Manager.HaveSkill(this, SkillsList.TacticalNovice) ? Stats_Manager.ReturnAttributeActionCalc(this, Stats_Manager.AttributeAction.TacBarSize) * myTacbarMult : 0;
    }

    /// <summary>
    /// Resets the character to the origin's character card and appends the origin rather than
    /// replacing earlier ones, then adds its special skills and bonuses. Attributes become card +
    /// origin bonus + imprints, so Strength 3 + 1 + 2 = 6. Origin armor and gear are then equipped
    /// as starter gear.
    /// </summary>
    public void ApplyOriginAndResetFromStats(StatCard_Origin inOrigin, int inImprints)
    {
        // Reset up the character values
        if (myOrigins == null) myOrigins = new List<StatCard_Origin>();
        myCard = inOrigin.CharacterType.OrOverride();
        Catalog_Characters.ResetCharacterValuesToStatCard(this, myCard);

        if (mySpecialTraits == null) mySpecialTraits = new HashSet<SkillsList>();
        myOrigins.Add(inOrigin);
        for (int i = 0; i < inOrigin.SpecialSkills.Length; i++) mySpecialTraits.Add(inOrigin.SpecialSkills[i].Skill);
        ApplyBonuses_Origin();

        // Now set the character's stats from the origin cards!
        Skill_Focus = inOrigin.SkillFocus;
        Skill_Weakness = inOrigin.SkillWeakness;

        int imprints = UI_CharCreator.AttribBonusByOrigin(inImprints, inOrigin);

        // Card and origin arrays are read in the order Strength, Endurance, Dexterity, Tactics.
        myAttributes[AttributeList.Strength] = myCard.Attributes[0] + inOrigin.AttributeBonuses[0] + imprints;
        myAttributes[AttributeList.Endurance] = myCard.Attributes[1] + inOrigin.AttributeBonuses[1] + imprints;
        myAttributes[AttributeList.Dexterity] = myCard.Attributes[2] + inOrigin.AttributeBonuses[2] + imprints;
        myAttributes[AttributeList.Tactics] = myCard.Attributes[3] + inOrigin.AttributeBonuses[3] + imprints;
        UpdateStatsFromAttributes(true);

        myHealth_Imprint = imprints;

        for (int i = 0; i < inOrigin.DefaultArmor.Length; i++)
            if (inOrigin.DefaultArmor[i] != null)
                EquipArmor(Catalog_Armor.GenerateArmor(inOrigin.DefaultArmor[i]).SetAsStarterGear() as Item_Data_Armor);

        foreach (UniformWearable gear in inOrigin.DefaultGear)
            if (gear != null) EquipArmor(gear.GenerateUniform().SetAsStarterGear() as Item_Data_Armor);
    }

    /// <summary>
    /// Copies the card reference and builds new sets, so later changes to either character's skills
    /// or traits don't affect the other.
    /// </summary>
    public void CopySerializedValues(Char_Data inCopyFrom)
    {
        myCard = inCopyFrom.myCard;
        mySkills = new HashSet<SkillsList>(inCopyFrom.mySkills);
        myTraits = new HashSet<TraitList>(inCopyFrom.myTraits);
        myBehaviors = new HashSet<BehaviorList>(inCopyFrom.myBehaviors);
        myVocations = new HashSet<VocationList>(inCopyFrom.myVocations);
        mySpecialTraits = new HashSet<SkillsList>(inCopyFrom.mySpecialTraits);
    }

    /// <summary>
    /// Reloads base armor from the card before recalculating, which drops any base changes made
    /// since.
    /// </summary>
    public void CleanAndRecalculateArmor()
    {
        myBaseArmor_Body = myCard.BaseArmor_Body;
        myBaseArmor_Head = myCard.BaseArmor_Head; 
        RecalculateArmorValues();
    }

    public void ResetCorpus_CampaignCharacter(bool corpusFromSkills) { ResetCorpus_CampaignCharacter(myCard, null, corpusFromSkills, false); }
    /// <summary>
    /// Builds the new track from the skill-based corpus or the card's blocks, or starts empty with
    /// skipDefaultCorpus, then appends any extra blocks. It installs the track and reinitializes
    /// the combatant's health display if there is one.
    /// </summary>
    public void ResetCorpus_CampaignCharacter(StatCard_Character inCard, Health_Manager.CorpusBlock[] additionalCorpus, bool corpusFromSkills, bool skipDefaultCorpus)
    {
        List<Health_Manager.CorpusBlock> corpusToAdd = skipDefaultCorpus ? new List<Health_Manager.CorpusBlock>() : new List<Health_Manager.CorpusBlock>(corpusFromSkills ? Catalog_Skills.ReturnCorpusBySkill(this) : Health_Manager.ReturnNewCorpusTrack(inCard.CorpusBlocks));
        if (additionalCorpus != null && additionalCorpus.Length > 0) corpusToAdd.AddRange(additionalCorpus);
        ReplaceCorpusTrack(corpusToAdd.ToArray());

        if (ReturnMyCombatant() && ReturnMyCombatant().myHealthUI) ReturnMyCombatant().myHealthUI.InitCorpus();
    }
    public void ReplaceCorpusTrack(StatCard_Character inCard) { ReplaceCorpusTrack(Health_Manager.ReturnNewCorpusTrack(inCard.CorpusBlocks)); }
    /// <summary>
    /// Replacing the track also swaps the corpus bonuses, so the active block's buffs follow the
    /// new track.
    /// </summary>
    public void ReplaceCorpusTrack(Health_Manager.CorpusBlock[] inTrack)
    {
        myCorpusTrack = inTrack;
        RefreshBonuses_CurrentCorpus();
    }

    /// <summary>
    /// The bonused value runs the raw attribute through the bonus type mapped to it and rounds to
    /// the nearest integer.
    /// </summary>
    public int ReturnAttribute(AttributeList inAttribute, bool withBonus)
    {
        if (!withBonus) return myAttributes[inAttribute];

        return Mathf.RoundToInt(Bonus_Manager.ReturnValueWithBonus(this, Stats_Manager.StatBonusesByAttribute[inAttribute], myAttributes[inAttribute]));
    }

    public void SetAttribueActionValues() { myAttributeActionValues = Stats_Manager.PackageAttributeActionStats(this); }

    /// <summary>
    /// Level grows just under linearly with skills: 9 skills gives 1 + ceil(3^0.95 ≈ 2.84) = 4, and
    /// no skills gives 1.
    /// </summary>
    public void CalculateLevel()
    {
        myLevel = 1 + Mathf.CeilToInt(Mathf.Pow(mySkills.Count / 3f, 0.95f));
    }

    #endregion
    #region Combat

    public void ConfirmedKill()
    {
        Earn_Kills();
    }

    #endregion
    #region Misc

    public Combatant_Base ReturnMyCombatant() { return myCharacterObject; }
    /// <summary>
    /// Also true for a reserved player controller, so a character between scenes still counts as
    /// the player.
    /// </summary>
    public bool ReturnAmPlayerCharacter() { return AmReservingPlayerController() || (ReturnMyCombatant() && ReturnMyCombatant().amPlayer); }

    /// <summary>
    /// Stashes controller, trauma, serial number and weapon object data for
    /// ApplySceneTransitionValues. Without a combatant, only the first corpus is regenerated and
    /// nothing is stored.
    /// </summary>
    public void PrepareForSceneTransition()
    {
        // Let's get rid of this stuff...since it normally isn't an issue except if you miss the encamper
        Health_Manager.RegenerateFirstCorpusOnly(this);

        if (myCharacterObject == null) return;

        // Clear blood dictionary before we write a new one
        sceneStorage_BloodTexture = new Dictionary<ModelParts, Texture2D>();

        ReserveController(myCharacterObject.myController);
        sceneStorage_Trauma = myCharacterObject.myTrauma;
        ReserveSerialNumber(myCharacterObject.SerialNumber);

        // Set all items
        for (int s = 0; s < itemSlots.Length; s++) for (int i = 0; i < itemSlots[s].Length; i++) 
                if (itemSlots[s][i] != null) itemSlots[s][i].GetDataFromMyWeaponObject();
        if (itemThrown != null) itemThrown.GetDataFromMyWeaponObject();

        amStoringTransitionValues = true;
    }

    /// <summary>
    /// The serial number is applied whether or not values are stored. The rest needs a prior
    /// PrepareForSceneTransition, which creates the blood texture dictionary cleared here; the flag
    /// guards that.
    /// </summary>
    public bool ApplySceneTransitionValues()
    {
        AssignReservedSerialNumberToSprite();

        // Only work if told...might need the SN if they already have a controller!
        if (amStoringTransitionValues == false) return false;

        // Remove stored values from routine!
        sceneStorage_BloodTexture.Clear();

        myCharacterObject.myTrauma = sceneStorage_Trauma;

        // Set all items
        for (int s = 0; s < itemSlots.Length; s++) for (int i = 0; i < itemSlots[s].Length; i++)
                if (itemSlots[s][i] != null) itemSlots[s][i].ApplyDataToMyWeaponObject();
        if (itemThrown != null) itemThrown.ApplyDataToMyWeaponObject();

        amStoringTransitionValues = false;
        return true;
    }

    #endregion
    #region Controller/SN Stuff

    public void ReserveSerialNumber(string inSN)
    {
        sceneStorage_SN = inSN;
    }
    /// <summary>
    /// Applies and clears the reserved serial number once a combatant exists. Otherwise it keeps
    /// the number for a later call.
    /// </summary>
    public void AssignReservedSerialNumberToSprite()
    {
        if (sceneStorage_SN != "" && myCharacterObject != null)
        {
            myCharacterObject.SetSerialNumber(sceneStorage_SN);
            sceneStorage_SN = "";
        }
    }

    /// <summary>
    /// Keeps the controller across the transition and points its owner at the current combatant. A
    /// null controller leaves any existing reservation untouched.
    /// </summary>
    public void ReserveController(Controller_Base inController)
    {
        if (inController == null) return;

        sceneStorage_Controller = inController;
        amReservingController = true;
        inController.myOwner = ReturnMyCombatant();
    }
    public void ReleaseController()
    {
        sceneStorage_Controller = null;
        amReservingController = false;
    }
    /// <summary>
    /// Initializes the stored controller, attaches it to the combatant, resets it and sets it
    /// Unaware, then releases the reservation. It needs myCharacterObject to be set.
    /// </summary>
    public bool ApplyReservedController()
    {
        if (amReservingController == false) return false;

        sceneStorage_Controller.Init();

        // Assign and reset the controller!
        myCharacterObject.AssignController(sceneStorage_Controller, true);
        sceneStorage_Controller.ResetController();
        Controller_Base.SetAlertStatus(sceneStorage_Controller, AI_Wakeup.AlertStatus.Unaware);

        ReleaseController();
        return true;
    }
    public bool AmReservingController() { return amReservingController; }
    /// <summary>
    /// Unowned also covers an owner that is null or destroyed, and an owner that is this
    /// character's own combatant.
    /// </summary>
    public bool AmReservingController_Unowned() { return AmReservingController() && (!sceneStorage_Controller.myOwner || sceneStorage_Controller.myOwner == ReturnMyCombatant()); }
    public bool AmReservingPlayerController() { return AmReservingController() && sceneStorage_Controller.AmType_Player(); }

    /// <summary>
    /// Static, so every character shares it. It only bridges the gap after ReleaseController nulls
    /// the instance field and before the return.
    /// </summary>
    private static Controller_Base temp_Controller = null;
    /// <summary>
    /// Hands out the reserved controller after Init and ResetController, and ends the reservation.
    /// </summary>
    public Controller_Base ClaimAndFormatReservedController()
    {
        temp_Controller = sceneStorage_Controller;
        sceneStorage_Controller.Init();
        sceneStorage_Controller.ResetController();
        ReleaseController();
        return temp_Controller;
    }


    #endregion
    #region Bonus Logic

    /// <summary>
    /// True while any bonus type has entries. RecalculateBonuses sets it, and ConvertFromStorage
    /// and ReapplyAllBonuses clear it.
    /// </summary>
    public bool HaveBonuses { get; private set; }

    /// <summary>
    /// Three lists: bonuses by type, a float[2] per type passed to
    /// Bonus_Manager.RecalculateBonuses, and bonuses by source object. GiveBonus and RemoveBonus
    /// keep all three in step.
    /// </summary>
    [System.NonSerialized] public Dictionary<BonusType, List<Bonus_Manager.Bonus>> myBonuses;
    [System.NonSerialized] public Dictionary<BonusType, float[]> myBonusValues;
    [System.NonSerialized] public Dictionary<object, List<Bonus_Manager.Bonus>> myBonuses_Source;
    [System.NonSerialized] private bool bonusesInitialized = false;

    private void InitBonusLists()
    {
        myBonuses = new Dictionary<BonusType, List<Bonus_Manager.Bonus>>();
        myBonusValues = new Dictionary<BonusType, float[]>();
        myBonuses_Source = new Dictionary<object, List<Bonus_Manager.Bonus>>();
        bonusesInitialized = true;
    }

    /// <summary>
    /// Empties the three lists, then gives bonuses again from worn armor, held weapons, origins and
    /// the current corpus.
    /// </summary>
    public void ReapplyAllBonuses()
    {
        if (bonusesInitialized == false) InitBonusLists();
        else { myBonuses.Clear(); myBonusValues.Clear(); myBonuses_Source.Clear(); }
        HaveBonuses = false;

        ApplyBonuses_Worn();
        ApplyBonuses_Weapons();
        ApplyBonuses_Origin();
        ApplyBonuses_CurrentCorpus();
    }
    /// <summary>
    /// Removes bonuses whose source is a MonoBehaviour that Unity has destroyed; the == null test
    /// uses Unity's destroyed-object check.
    /// </summary>
    public void CleanBonuses()
    {
        if (HaveBonuses == false) return;

        List<object> myKeys = new List<object>(myBonuses_Source.Keys).FindAll(o => typeof(MonoBehaviour).IsAssignableFrom(o.GetType()));
        foreach (object key in myKeys) 
            // Checking for objects that no longer exist in the scene, we're gonna remove all null instances!
            if (key as MonoBehaviour == null) RemoveBonus(key);
    }
    /// <summary>
    /// Worn armor counts only when countWornArmor is set.
    /// </summary>
    public void ApplyBonuses_Worn() { if (countWornArmor) foreach (Item_Data_Armor a in armorSlots.Values) Bonus_Manager.GiveBonuses(this, a.myCard.myBuffs, a); }
    /// <summary>
    /// Only held slot 0 and the thrown weapon give bonuses, since slot 1 is stowed.
    /// </summary>
    public void ApplyBonuses_Weapons() { for (int i = 0; i < 2; i++) if (itemSlots[0][i] != null) Bonus_Manager.GiveBonuses(this, itemSlots[0][i].myCard.myBuffs, itemSlots[0][i]); if (itemThrown != null) Bonus_Manager.GiveBonuses(this, itemThrown.myCard.myBuffs, itemThrown); }
    private void RefreshBonuses_ByObjects(Item_Data inNew, Item_Data inPrev) { if (!HaveBonuses) return; if (inPrev != null && inPrev.myCard.myBuffs.Count > 0 && myBonuses_Source.ContainsKey(inPrev)) RemoveBonus(inPrev); if (inNew != null && inNew.myCard.myBuffs.Count > 0) Bonus_Manager.GiveBonuses(this, inNew.myCard.myBuffs, inNew); }
    /// <summary>
    /// Clearing by Item_Data_Held also clears the thrown weapon's bonuses, which
    /// ApplyBonuses_Weapons then restores.
    /// </summary>
    public void RefreshBonuses_Weapons() { ClearBonuses_ByType(typeof(Item_Data_Held)); ApplyBonuses_Weapons(); }
    public void ApplyBonuses_Origin() { if (myOrigins != null) for (int a = 0; a < myOrigins.Count; a++) if (myOrigins[a]) Bonus_Manager.GiveBonuses(this, myOrigins[a].myBuffs, myOrigins[a]); }
    /// <summary>
    /// Dead characters and characters without action values get no corpus bonus. The active block
    /// is the bonus source.
    /// </summary>
    public void ApplyBonuses_CurrentCorpus() { if (!Health_Manager.ReturnCharacterDead(this) && myAttributeActionValues != null) Bonus_Manager.GiveBonuses(this, Health_Manager.ReturnActiveCorpus(this).myCard.myBuffs, Health_Manager.ReturnActiveCorpus(this)); }
    public void RefreshBonuses_CurrentCorpus() { ClearBonuses_ByType(typeof(Health_Manager.CorpusBlock)); ApplyBonuses_CurrentCorpus(); }
    /// <summary>
    /// Removes every source whose runtime type is the given type or derives from it.
    /// </summary>
    private void ClearBonuses_ByType(System.Type inType)
    {
        if (HaveBonuses == false) return;

        // We're clearing all bonus objects of a particular type! Ideally the object type of the bonus source!
        List<object> myKeys = new List<object>(myBonuses_Source.Keys).FindAll(o => o == null || inType.IsAssignableFrom(o.GetType()));

        for (int i = 0; i < myKeys.Count; i++) RemoveBonus(myKeys[i]);
    }

    /// <summary>
    /// Creates the lists if needed, then adds the bonus under its source and its type, creating the
    /// type's value slot on first use. It then recalculates that type, and the action values too
    /// for attribute types.
    /// </summary>
    public void GiveBonus(object inSource, Bonus_Manager.Bonus bonus)
    {
        if (bonusesInitialized == false) InitBonusLists();

        // Initialize distinct source lookup if it doesn't exist
        if (myBonuses_Source.ContainsKey(inSource) == false) myBonuses_Source.Add(inSource, new List<Bonus_Manager.Bonus>() { bonus });
        else myBonuses_Source[inSource].Add(bonus);

        // Initialize bonus type lookup if it doesn't exist
        if (myBonuses.ContainsKey(bonus.Type) == false) { myBonuses.Add(bonus.Type, new List<Bonus_Manager.Bonus>() { bonus } ); myBonusValues.Add(bonus.Type, new float[2]); }
        else myBonuses[bonus.Type].Add(bonus);

        RecalculateBonuses(bonus.Type, true);
    }
    /// <summary>
    /// Takes each of the source's bonuses out of its type list and deletes types left empty. If any
    /// removed type feeds attributes, action values are refreshed once at the end. Returns false
    /// when there are no bonuses or the source is unknown.
    /// </summary>
    public bool RemoveBonus(object inSource)
    {
        if (HaveBonuses == false || HasBonus_Source(inSource) == false) return false;

        bool needsAttributeRefresh = false;
        while (myBonuses_Source[inSource].Count > 0)
        {
            Bonus_Manager.Bonus myBonus = myBonuses_Source[inSource][0];
            myBonuses[myBonus.Type].Remove(myBonus);
            myBonuses_Source[inSource].RemoveAt(0);
            if (myBonuses[myBonus.Type].Count == 0) { myBonuses.Remove(myBonus.Type); myBonusValues.Remove(myBonus.Type); }

            needsAttributeRefresh |= RecalculateBonuses(myBonus.Type, false);
        }

        if (needsAttributeRefresh) SetAttribueActionValues();
        return myBonuses_Source.Remove(inSource);
    }

    public bool HasBonus_Source(object inSource)
    {
        return myBonuses_Source.ContainsKey(inSource);
    }

    /// <summary>
    /// HaveBonuses follows whether any type has entries. Types 701 to 710 inclusive return true
    /// whether or not they are present, so callers know action values need refreshing; type 705
    /// with recalcAttribsIfReq refreshes them at once.
    /// </summary>
    public bool RecalculateBonuses(BonusType type, bool recalcAttribsIfReq)
    {
        HaveBonuses = myBonuses.Count > 0;
        if (HaveBonuses && myBonuses.ContainsKey(type)) Bonus_Manager.RecalculateBonuses(myBonusValues, myBonuses, type);
        // Cool thing: all the attributes that affect BaseStat values are lined-up in order, so we can just check here!
        if (700 < (int)type && (int)type <= 710) { if (recalcAttribsIfReq) SetAttribueActionValues(); return true; }
        return false;
    }
    #endregion
    #region Cosmetics
    /// <summary>
    /// Keeps the given arrays themselves, not copies, so later changes to them show up in this
    /// character.
    /// </summary>
    public void ApplyTints(float[] inTint, float[] inTint2, Color inBlood)
    {
        myTint = inTint;
        myTint2 = inTint2;
        myBlood = inBlood;
    }
    /// <summary>
    /// A default skin is stored as an empty string, and IsCurrentSkin treats empty and null alike
    /// as the default.
    /// </summary>
    public void ApplySkin(StatCard_Skin inSkin)
    {
        mySkin_Storage = inSkin.AmDefault ? "" : inSkin.name;
    }
    public bool HasSkin() { return mySkin_Storage != null && mySkin_Storage != ""; }
    public bool IsCurrentSkin(StatCard_Skin inSkin) { return mySkin_Storage == inSkin.name || (inSkin.AmDefault && (mySkin_Storage == "" || mySkin_Storage == null)); }
    #endregion


    #region Scene Transition Storage

    /// <summary>
    /// Scene-transition stash that is never serialized. PrepareForSceneTransition and
    /// ReserveController fill it, and it is cleared when applied or on load.
    /// </summary>
    [System.NonSerialized] private bool amStoringTransitionValues;
    [System.NonSerialized] private Dictionary<ModelParts, Texture2D> sceneStorage_BloodTexture;
    [System.NonSerialized] private Controller_Base sceneStorage_Controller;
    [System.NonSerialized] private bool amReservingController;
    [System.NonSerialized] private float sceneStorage_Trauma;
    [System.NonSerialized] private string sceneStorage_SN = "";

    /// <summary>
    /// Position returned by ReturnItemSlot. The constructor takes the hand first and then the slot,
    /// the reverse of the itemSlots indexing.
    /// </summary>
    public struct ItemSlot
    {
        public int hand;
        public int slot;

        public ItemSlot(int inHand, int inSlot)
        {
            hand = inHand; slot = inSlot;
        }
    }
    #endregion
}
