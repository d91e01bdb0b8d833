/*
 * Holds a character card: level, movement, health and armor values, faction, effect and audio set
 * names, default weapons and armor, skills, traits and executions, with each name or name list
 * paired with a non-serialized resolved value. Lookup, value copying and creation all go through
 * StatCard_Character, and object resolution borrows another character's object or takes the
 * GameObject of a named Character_Ref, keeping the current one when both fail. Its priority of 10
 * sits above items, armor and weapons and below loadouts and wardrobes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class MadCard_Character : MadCard_ENTITY
{
    public bool Enabled;

    public int Level;

    public string Title;

    public float TacBar;

    public float Scale;

    public Vector3 Speed;

    public float SprintBonus;

    public string Faction;
    [NonSerialized] public Factions Faction_REF;

    public string DefaultControl;
    [NonSerialized] public Controller_Base.ControllerType DefaultControl_REF;

    public float Health;

    /// <summary>
    /// Only the name list is serialized; the resolved StatCard_Corpus list sits beside it at
    /// runtime, a pattern every List&lt;string&gt; with a _REF companion below follows.
    /// </summary>
    public List<string> CorpusBlocks;
    [NonSerialized] public List<StatCard_Corpus> CorpusBlocks_REF;

    public int[] Attributes;

    public float Toughness;

    public float ArmorBody;

    public float ArmorHead;

    public bool CountWornArmor;

    public string AnimationSet;
    [NonSerialized] public StatCard_AnimSet AnimationSet_REF;

    public string VoiceSet;
    [NonSerialized] public StatCard_VoiceSet VoiceSet_REF;

    public string TextChatter;
    [NonSerialized] public StatCard_Chatter TextChatter_REF;

    public Color Blood;

    public string Gibs;
    [NonSerialized] public StatCard_Textures Gibs_REF;

    public string Footprint;
    [NonSerialized] public Material Footprint_REF;

    public float DeactivateTime;

    public string BloodSpray;
    [NonSerialized] public StatCard_Textures BloodSpray_REF;

    public string BloodSpurt;
    [NonSerialized] public GameObject BloodSpurt_REF;

    public string FallPuff;
    [NonSerialized] public GameObject FallPuff_REF;

    /// <summary>
    /// The serialized name list resolves to an array rather than a list of GameObjects.
    /// </summary>
    public List<string> TeleportEffect;
    [NonSerialized] public GameObject[] TeleportEffect_REF;

    public string SlamExplode;
    [NonSerialized] public StatCard_Explosion SlamExplode_REF;

    public List<Color> TintsPrimary;

    public List<Color> TintsSecondary;

    public Color TintEffect;

    public string[] HitSFX;

    public List<string> Behaviors;
    [NonSerialized] public List<BehaviorList> Behaviors_REF;

    public List<string> Traits;
    [NonSerialized] public List<TraitList> Traits_REF;

    public List<string> Vocations;
    [NonSerialized] public List<VocationList> Vocations_REF;

    public bool FlankMe;

    public string WeaponPref;
    [NonSerialized] public WeaponCategories WeaponPref_REF;

    public string DefaultLoadout;
    [NonSerialized] public StatCard_Loadout DefaultLoadout_REF;

    /// <summary>
    /// Each default and unarmed weapon slot is a separate name resolving to its own
    /// StatCard_Weapon, so slots can name different cards or the same one.
    /// </summary>
    public string DefaultWeapon;
    [NonSerialized] public StatCard_Weapon DefaultWeapon_REF;

    public string DefaultOffHand;
    [NonSerialized] public StatCard_Weapon DefaultOffHand_REF;

    public string DefaultSidearm;
    [NonSerialized] public StatCard_Weapon DefaultSidearm_REF;

    public string DefaultThrown;
    [NonSerialized] public StatCard_Weapon DefaultThrown_REF;

    public string UnarmedReplacement;
    [NonSerialized] public StatCard_Weapon UnarmedReplacement_REF;

    public string Fist;
    [NonSerialized] public StatCard_Weapon Fist_REF;

    public string Kick;
    [NonSerialized] public StatCard_Weapon Kick_REF;

    public string Headbutt;
    [NonSerialized] public StatCard_Weapon Headbutt_REF;

    public bool CountAmmoLikePlayer;

    public List<string> DefaultArmor;
    [NonSerialized] public List<StatCard_Armor> DefaultArmor_REF;

    public List<string> WeaponGenres;
    [NonSerialized] public List<ItemGenre> WeaponGenres_REF;

    /// <summary>
    /// Uniform and AltMaterials serialize Converter_SC JSON helper entries rather than names, with
    /// the converted runtime entries kept in the _REF lists.
    /// </summary>
    public List<Converter_SC.UniformWearable_JSON> Uniform;
    [NonSerialized] public List<UniformWearable> Uniform_REF;

    public List<string> AltParts;
    [NonSerialized] public List<Part_BodyPart> AltParts_REF;

    public List<Converter_SC.MaterialSwap_JSON> AltMaterials;
    [NonSerialized] public List<StatCard_Character.MaterialSwaps> AltMaterials_REF;

    public List<string> Skills;
    [NonSerialized] public List<SkillsList> Skills_REF;

    public List<string> SkillGroups;
    [NonSerialized] public List<StatCard_SkillGroup> SkillGroups_REF;

    public List<string> RemovedSkills;
    [NonSerialized] public List<SkillsList> RemovedSkills_REF;

    /// <summary>
    /// SpecialSkills has no resolved companion; only the names are stored.
    /// </summary>
    public List<string> SpecialSkills;

    public List<string> ExecutionsOffensive;
    [NonSerialized] public List<StatCard_Execution> ExecutionsOffensive_REF;

    public List<string> ExecutionsDefensive;
    [NonSerialized] public List<StatCard_Execution> ExecutionsDefensive_REF;

    public string LifeEffect;
    [NonSerialized] public GameObject DeathEffect_REF;

    public string DeathEffect;
    [NonSerialized] public GameObject LifeEffect_REF;

    #region Bottom

    public override StatCard_Base ReturnStatCard(string inName)
    {
        return StatCard_Base.ReturnCardByName<StatCard_Character>(inName);
    }

    public override void Apply_RootCardValues()
    {
        Converter_SC.ApplyToMadCard(this, MyCard_Obj as StatCard_Character);
    }

    public override void Apply_StatCardValues()
    {
        // MyCard_Obj is cast with as, so a card of another type reaches ApplyToStatCard as null.
        Converter_SC.ApplyToStatCard(MyCard_Obj as StatCard_Character, this);
    }

    public override void ApplyObjRef()
    {
        // Falls back in order: an object borrowed from another character card, the GameObject of
        // the Character_Ref named ObjRef, then the existing ObjRef_REF, so a failed lookup leaves
        // it unchanged.
        ObjRef_REF = this.BorrowRefFromOtherStatCard<StatCard_Character>(ObjRef) ??
            Converter_MO.ReturnMadObjByName<Character_Ref>(ObjRef)?.gameObject ??
            ObjRef_REF;
    }

    protected override StatCard_Base CreateStatCard() => Converter_SC.NewCard<StatCard_Character>(Filename);

    public override int TypePriority() => 10;

    public override StatCard_Base DefaultRoot => LibraryStorageList.Library.Default_Character;
    #endregion
}
