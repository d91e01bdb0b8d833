/*
 * Declares the saved data records for each card type, one class per kind of card, all derived from
 * MadCard_ASSET. Each record keeps its persisted values as plain fields, mostly strings or string
 * lists, beside [NonSerialized] _REF fields of the matching runtime types. Serializers that honor
 * that attribute skip those fields, so they hold their type's default until something assigns
 * them. Each class marked [Serializable] binds itself to one StatCard type through the same four
 * overrides: a name lookup via StatCard_Base.ReturnCardByName, two transfers through Converter_SC
 * that pass this record and MyCard_Obj in opposite argument order, and creation from Filename via
 * Converter_SC.NewCard. Some classes also override TypePriority or DefaultRoot, and the stage
 * classes share their fields through an inheritance chain.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using static StatCard_AnimSet;

/// <summary>
/// Record for the StatCard_DoT card type. Its string and string-list fields are the saved form, and
/// each field followed by a _REF field has a runtime counterpart that is not serialized and keeps
/// its type's default value until assigned.
/// </summary>
[Serializable] // CARD - DoT
public class MadCard_DoT : MadCard_ASSET
{
    public float Damage;
    public float Duration;
    public float DamageTick;
    public string DamageType;
    [NonSerialized] public DamageType DamageType_REF;
    /// <summary>
    /// Effects and Effects_REF are separate lists, and nothing in this class keeps their counts or
    /// order in step. The code that fills the _REF list from the names decides what happens to
    /// missing or unknown names.
    /// </summary>
    public List<string> Effects;
    [NonSerialized] public List<DoT_Manager.Effects> Effects_REF;

    /// <summary>
    /// ReduceActions and EndActions both resolve to DoT_Manager.ResolutionConditions, but they are
    /// kept as two independent name lists, each with its own _REF list.
    /// </summary>
    public List<string> ReduceActions;
    [NonSerialized] public List<DoT_Manager.ResolutionConditions> ReduceActions_REF;
    public List<string> EndActions;
    [NonSerialized] public List<DoT_Manager.ResolutionConditions> EndActions_REF;

    public List<string> Debuffs;
    [NonSerialized] public List<Buffs_Manager.BuffEffects> Debuffs_REF;
    public string AttachPart;
    [NonSerialized] public ModelParts AttachPart_REF;
    /// <summary>
    /// FlashColor, Chance and NoBlood have no _REF companion: they are serialized as they are and
    /// need no resolving step.
    /// </summary>
    public Color FlashColor;
    public float Chance;
    public bool NoBlood;
    /// <summary>
    /// EffectConstant and EffectDamage name two distinct GameObjects, and each resolves into its
    /// own non-serialized _REF field.
    /// </summary>
    public string EffectConstant;
    [NonSerialized] public GameObject EffectConstant_REF;
    public string EffectDamage;
    [NonSerialized] public GameObject EffectDamage_REF;

    /// <summary>
    /// Looks up a card of type StatCard_DoT by name. This uses the same card type as the casts and
    /// the NewCard call in the three methods below, so changing one means changing all four.
    /// </summary>
    public override StatCard_Base ReturnStatCard(string inName) { return StatCard_Base.ReturnCardByName<StatCard_DoT>(inName); }    
    /// <summary>
    /// Casts MyCard_Obj with 'as', so if it is not a StatCard_DoT the converter receives null
    /// rather than an exception being thrown here. In this call the record comes first and the card
    /// second.
    /// </summary>
    public override void Apply_RootCardValues() { Converter_SC.ApplyToMadCard(this, MyCard_Obj as StatCard_DoT); }
    /// <summary>
    /// Uses the same pair as the line above but in reversed argument order, card first and record
    /// second, through the ApplyToStatCard overload for StatCard_DoT.
    /// </summary>
    public override void Apply_StatCardValues() { Converter_SC.ApplyToStatCard(MyCard_Obj as StatCard_DoT, this); }
    /// <summary>
    /// Builds a fresh StatCard_DoT via Converter_SC.NewCard, passing Filename, which this class
    /// inherits because it does not declare it.
    /// </summary>
    protected override StatCard_Base CreateStatCard() { return Converter_SC.NewCard<StatCard_DoT>(Filename); }
}


/// <summary>
/// Record for StatCard_Origin cards. It mixes plain values such as Imprints and AttributeBonuses
/// with name references and nested JSON-shaped lists, and each of those references and lists pairs
/// with a _REF field of runtime objects.
/// </summary>
[Serializable] // CARD - Origin
public class MadCard_Origin : MadCard_ASSET
{
    public int Imprints;

    public string LinkedCharacter;
    [NonSerialized] public StatCard_Character LinkedCharacter_REF;

    /// <summary>
    /// Swatch is one string, and the two runtime lists below it are named Colors_REF and
    /// ColorPairs_REF rather than Swatch_REF, so a search for a Swatch_REF field finds nothing.
    /// </summary>
    public string Swatch;
    [NonSerialized] public List<ColorSolo> Colors_REF;
    [NonSerialized] public List<ColorPair> ColorPairs_REF;

    public List<string> DefaultArmor;
    [NonSerialized] public List<StatCard_Armor> DefaultArmor_REF;
    /// <summary>
    /// DefaultUniforms is stored as Converter_SC.UniformWearable_JSON entries rather than names,
    /// and it pairs with a list of UniformWearable objects.
    /// </summary>
    public List<Converter_SC.UniformWearable_JSON> DefaultUniforms;
    [NonSerialized] public List<UniformWearable> DefaultUniforms_REF;
    public List<string> SpecialSkills;
    [NonSerialized] public List<StatCard_Skill> SpecialSkills_REF;
    /// <summary>
    /// SkillFocus and SkillWeakness are strings whose runtime form is Catalog_Skills.SkillGroups,
    /// and each resolved value exists only in its non-serialized field.
    /// </summary>
    public string SkillFocus;
    [NonSerialized] public Catalog_Skills.SkillGroups SkillFocus_REF;
    public string SkillWeakness;
    [NonSerialized] public Catalog_Skills.SkillGroups SkillWeakness_REF;
    /// <summary>
    /// Buffs is stored as Converter_SC.BonusStats_JSON entries, the same stored shape as the Buffs
    /// field of the Corpus record.
    /// </summary>
    public List<Converter_SC.BonusStats_JSON> Buffs;
    [NonSerialized] public List<BonusStats> Buffs_REF;
    /// <summary>
    /// AttributeBonuses is a plain int list with no runtime counterpart, so it is saved and loaded
    /// as it is.
    /// </summary>
    public List<int> AttributeBonuses;

    /// <summary>
    /// The runtime field for the weapon list is singular, WarchestWeapon_REF, unlike
    /// WarchestWeapons, so code that refers to it must use that exact spelling.
    /// </summary>
    public List<string> WarchestWeapons;
    [NonSerialized] public List<StatCard_Weapon> WarchestWeapon_REF;
    public List<string> WarchestGear;
    [NonSerialized] public List<StatCard_Armor> WarchestGear_REF;

    public string Icon;
    [NonSerialized] public Sprite Icon_REF;
    public override StatCard_Base ReturnStatCard(string inName) { return StatCard_Base.ReturnCardByName<StatCard_Origin>(inName); }
    public override void Apply_RootCardValues() { Converter_SC.ApplyToMadCard(this, MyCard_Obj as StatCard_Origin); }
    public override void Apply_StatCardValues() { Converter_SC.ApplyToStatCard(MyCard_Obj as StatCard_Origin, this); }
    protected override StatCard_Base CreateStatCard() { return Converter_SC.NewCard<StatCard_Origin>(Filename); }
    /// <summary>
    /// Returns 15 in place of the base value. In this file only the stage base class returns a
    /// higher number, 100.
    /// </summary>
    public override int TypePriority() { return 15; }
}


/// <summary>
/// Record for StatCard_Corpus cards, holding an icon, a color, buff and death-event lists in
/// JSON-shaped form, and a damage multiplier.
/// </summary>
[Serializable] // CARD - Corpus
public class MadCard_Corpus : MadCard_ASSET
{
    /// <summary>
    /// Icon is a single string, but its runtime field Icons_REF is a Sprite array, so the resolved
    /// form holds an array and not one sprite.
    /// </summary>
    public string Icon;
    [NonSerialized] public Sprite[] Icons_REF;
    public Color Color;
    public List<Converter_SC.BonusStats_JSON> Buffs;
    [NonSerialized] public List<BonusStats> Buffs_REF;
    /// <summary>
    /// DeathEvents are stored as Converter_SC.DeathEvents_JSON entries and pair with a
    /// non-serialized list of DeathEvents objects.
    /// </summary>
    public List<Converter_SC.DeathEvents_JSON> DeathEvents;
    [NonSerialized] public List<DeathEvents> DeathEvents_REF;
    public float DamageMultiplier;

    public override StatCard_Base ReturnStatCard(string inName) { return StatCard_Base.ReturnCardByName<StatCard_Corpus>(inName); }
    public override void Apply_RootCardValues() { Converter_SC.ApplyToMadCard(this, MyCard_Obj as StatCard_Corpus); }
    public override void Apply_StatCardValues() { Converter_SC.ApplyToStatCard(MyCard_Obj as StatCard_Corpus, this); }
    protected override StatCard_Base CreateStatCard() { return Converter_SC.NewCard<StatCard_Corpus>(Filename); }
    /// <summary>
    /// Returns 1, the same priority as the animation-profile and execution records.
    /// </summary>
    public override int TypePriority() { return 1; }

    /// <summary>
    /// Reads LibraryStorageList.Library.Default_Corpus on every access instead of caching it, so
    /// the value follows whatever the shared library holds at that moment.
    /// </summary>
    public override StatCard_Base DefaultRoot { get { return LibraryStorageList.Library.Default_Corpus; } }
}


/// <summary>
/// Record for StatCard_Skin cards. It holds purchase data (Cost, CanBuy), menu presentation, and
/// lists of alternate body parts and material swaps.
/// </summary>
[Serializable] // CARD - Skin
public class MadCard_Skin : MadCard_ASSET
{
    public int Cost;
    public bool CanBuy;
    public string MenuIcon;
    [NonSerialized] public Sprite MenuIcon_REF;
    public Color MenuColor;
    public List<string> AltParts;
    [NonSerialized] public List<Part_BodyPart> AltParts_REF;
    /// <summary>
    /// AltMaterials is stored as Converter_SC.MaterialSwap_JSON entries and resolves into
    /// StatCard_Character.MaterialSwaps objects.
    /// </summary>
    public List<Converter_SC.MaterialSwap_JSON> AltMaterials;
    [NonSerialized] public List<StatCard_Character.MaterialSwaps> AltMaterials_REF;
    public override StatCard_Base ReturnStatCard(string inName) { return StatCard_Base.ReturnCardByName<StatCard_Skin>(inName); }
    public override void Apply_RootCardValues() { Converter_SC.ApplyToMadCard(this, MyCard_Obj as StatCard_Skin); }
    public override void Apply_StatCardValues() { Converter_SC.ApplyToStatCard(MyCard_Obj as StatCard_Skin, this); }
    protected override StatCard_Base CreateStatCard() { return Converter_SC.NewCard<StatCard_Skin>(Filename); }
}


/// <summary>
/// Record for StatCard_SkillGroup cards. IncludeGroup names other skill-group cards, so its runtime
/// list holds cards of the same type this record maps to.
/// </summary>
[Serializable] // CARD - Skill Group
public class MadCard_SkillGroup : MadCard_ASSET
{
    public List<string> Skills;
    [NonSerialized] public List<SkillsList> Skills_REF;

    public List<string> IncludeGroup;
    [NonSerialized] public List<StatCard_SkillGroup> IncludeGroup_REF;

    public override StatCard_Base ReturnStatCard(string inName) { return StatCard_Base.ReturnCardByName<StatCard_SkillGroup>(inName); }
    public override void Apply_RootCardValues() { Converter_SC.ApplyToMadCard(this, MyCard_Obj as StatCard_SkillGroup); }
    public override void Apply_StatCardValues() { Converter_SC.ApplyToStatCard(MyCard_Obj as StatCard_SkillGroup, this); }
    protected override StatCard_Base CreateStatCard() { return Converter_SC.NewCard<StatCard_SkillGroup>(Filename); }
}


/// <summary>
/// Record for StatCard_VoiceSet cards. Every field is a single string with no _REF companion, so
/// any resolving of these values happens outside this class.
/// </summary>
[Serializable] // CARD - Voice Set
public class MadCard_VoiceSet : MadCard_ASSET
{
    public string Angry;
    public string Attack;
    public string BigAttack;
    public string Cheer;
    public string Laugh;
    public string Affirmative;
    public string Dialogue;
    public string Grunt;
    public string Pain;
    public string Death;
    public string Gasp;
    public string Buy;
    public string Sell;
    public string Interact;

    public override StatCard_Base ReturnStatCard(string inName) { return StatCard_Base.ReturnCardByName<StatCard_VoiceSet>(inName); }
    public override void Apply_RootCardValues() { Converter_SC.ApplyToMadCard(this, MyCard_Obj as StatCard_VoiceSet); }
    public override void Apply_StatCardValues() { Converter_SC.ApplyToStatCard(MyCard_Obj as StatCard_VoiceSet, this); }
    protected override StatCard_Base CreateStatCard() {  return Converter_SC.NewCard<StatCard_VoiceSet>(Filename); }

    /// <summary>
    /// Returns the shared library's Default_Voice on each read. This is one of four record types in
    /// this file that override DefaultRoot.
    /// </summary>
    public override StatCard_Base DefaultRoot { get { return LibraryStorageList.Library.Default_Voice; } }
}


/// <summary>
/// Record for StatCard_SoundPack cards. Like the voice set, its eight fields are plain strings with
/// no runtime companions.
/// </summary>
[Serializable] // CARD - Sound Pack
public class MadCard_SoundPack : MadCard_ASSET
{
    public string Hit;
    public string HitLight;
    public string Drop;
    public string Swing;
    public string SwingLight;
    public string Equip;
    public string Stow;
    public string Block;

    public override StatCard_Base ReturnStatCard(string inName) { return StatCard_Base.ReturnCardByName<StatCard_SoundPack>(inName); }
    public override void Apply_RootCardValues() { Converter_SC.ApplyToMadCard(this, MyCard_Obj as StatCard_SoundPack); }
    public override void Apply_StatCardValues() { Converter_SC.ApplyToStatCard(MyCard_Obj as StatCard_SoundPack, this); }
    protected override StatCard_Base CreateStatCard() { return Converter_SC.NewCard<StatCard_SoundPack>(Filename); }
}


/// <summary>
/// Record for StatCard_Chatter cards. It holds text formatting (font, style, size, color) plus
/// string arrays grouped by situation.
/// </summary>
[Serializable] // CARD - Chatter
public class MadCard_Chatter : MadCard_ASSET
{
    public string Font;
    [NonSerialized] public Font Font_REF;
    /// <summary>
    /// Style is kept as text and resolved to a UnityEngine.FontStyle. Because that is an enum,
    /// Style_REF holds the enum's zero value until assigned, not null.
    /// </summary>
    public string Style;
    [NonSerialized] public FontStyle Style_REF;
    public int Size;
    public Color Color;

    /// <summary>
    /// Each of these arrays is serialized directly, and any of them may be null or empty; this
    /// class does not check for either.
    /// </summary>
    public string[] WakeUp;
    public string[] Spawned;
    public string[] Chasing;
    public string[] Waiting;
    public string[] Attacking;
    public string[] Wounded;
    public string[] Died;
    public string[] FriendDied;
    public string[] EnemyDown;

    public override StatCard_Base ReturnStatCard(string inName) { return StatCard_Base.ReturnCardByName<StatCard_Chatter>(inName); }
    public override void Apply_RootCardValues() { Converter_SC.ApplyToMadCard(this, MyCard_Obj as StatCard_Chatter); }
    public override void Apply_StatCardValues() { Converter_SC.ApplyToStatCard(MyCard_Obj as StatCard_Chatter, this); }
    protected override StatCard_Base CreateStatCard() { return Converter_SC.NewCard<StatCard_Chatter>(Filename); }

    /// <summary>
    /// Returns the shared library's Default_Chatter on each read, with no caching.
    /// </summary>
    public override StatCard_Base DefaultRoot { get { return LibraryStorageList.Library.Default_Chatter; } }
}


/// <summary>
/// Record for StatCard_Swatch cards. Its ColorSolos and ColorPairs arrays are serialized as they
/// are, while the Origin record keeps lists of the same element types only in non-serialized
/// fields.
/// </summary>
[Serializable] // CARD - Clothing Swatch
public class MadCard_Swatch : MadCard_ASSET
{
    public int TokenCost;
    public string MenuIcon;
    [NonSerialized] public Sprite MenuIcon_REF;
    public Color MenuColor;
    public bool CanBuy;
    public ColorSolo[] ColorSolos;
    public ColorPair[] ColorPairs;

    public override StatCard_Base ReturnStatCard(string inName) { return StatCard_Base.ReturnCardByName<StatCard_Swatch>(inName); }
    public override void Apply_RootCardValues() { Converter_SC.ApplyToMadCard(this, MyCard_Obj as StatCard_Swatch); }
    public override void Apply_StatCardValues() { Converter_SC.ApplyToStatCard(MyCard_Obj as StatCard_Swatch, this); }
    protected override StatCard_Base CreateStatCard() { return Converter_SC.NewCard<StatCard_Swatch>(Filename); }
}


/// <summary>
/// Record whose card type is StatCard_Textures, not a type named after this class. The numbered
/// Textures, Materials, Objects and Sprites lists are generic slots, and each string list pairs
/// with the _REF list of the same name.
/// </summary>
[Serializable] // CARD - Visuals
public class MadCard_VisualStockpile : MadCard_ASSET
{
    public string ContainerObj;
    [NonSerialized] public GameObject ContainerObj_REF;
    public List<string> Textures1;
    [NonSerialized] public List<Texture2D> Textures1_REF;
    public List<string> Textures2;
    [NonSerialized] public List<Texture2D> Textures2_REF;
    public List<string> Textures3;
    [NonSerialized] public List<Texture2D> Textures3_REF;
    public List<string> Textures4;
    [NonSerialized] public List<Texture2D> Textures4_REF;
    public List<string> Materials1;
    [NonSerialized] public List<Material> Materials1_REF;
    public List<string> Materials2;
    [NonSerialized] public List<Material> Materials2_REF;
    public List<string> Materials3;
    [NonSerialized] public List<Material> Materials3_REF;
    public List<string> Materials4;
    [NonSerialized] public List<Material> Materials4_REF;
    public List<string> Objects1;
    [NonSerialized] public List<GameObject> Objects1_REF;
    public List<string> Objects2;
    [NonSerialized] public List<GameObject> Objects2_REF;
    public List<string> Sprites1;
    [NonSerialized] public List<Sprite> Sprites1_REF;
    /// <summary>
    /// Colors needs no resolving, so it has no _REF list.
    /// </summary>
    public List<Color> Colors;
    /// <summary>
    /// StatCards_REF is typed as StatCard_Base, so it can hold entries of any card type, and
    /// callers must cast an entry to use members of its concrete type.
    /// </summary>
    public List<string> StatCards;
    [NonSerialized] public List<StatCard_Base> StatCards_REF;

    /// <summary>
    /// The lookup searches StatCard_Textures, the same type used by both converter casts and by
    /// NewCard below.
    /// </summary>
    public override StatCard_Base ReturnStatCard(string inName) { return StatCard_Base.ReturnCardByName<StatCard_Textures>(inName); }
    public override void Apply_RootCardValues() { Converter_SC.ApplyToMadCard(this, MyCard_Obj as StatCard_Textures); }
    public override void Apply_StatCardValues() { Converter_SC.ApplyToStatCard(MyCard_Obj as StatCard_Textures, this); }
    protected override StatCard_Base CreateStatCard() { return Converter_SC.NewCard<StatCard_Textures>(Filename); }
}


/// <summary>
/// Record for StatCard_Animation cards. It holds clips referenced by name, clip pairs stored as
/// Converter_SC.AnimationPair_JSON, linked animation cards, and raw bool and float arrays that are
/// saved as they are.
/// </summary>
[Serializable] // CARD - Animations
public class MadCard_Animations : MadCard_ASSET
{
    public List<string> Clips;
    [NonSerialized] public List<AnimationClip> Clips_REF;
    public List<Converter_SC.AnimationPair_JSON> ClipPairs;
    /// <summary>
    /// ClipPairs resolve here to AnimationPairBasic, while the execution record resolves the same
    /// AnimationPair_JSON shape to AnimationPair.
    /// </summary>
    [NonSerialized] public List<AnimationPairBasic> ClipPairs_REF;
    public int RequiredCore;
    /// <summary>
    /// LinkedGroups refers to other StatCard_Animation cards, the same card type this record maps
    /// to.
    /// </summary>
    public List<string> LinkedGroups;
    [NonSerialized] public List<StatCard_Animation> LinkedGroups_REF;
    public bool[] BoolVals;
    public float[] FloatVals;

    public override StatCard_Base ReturnStatCard(string inName) { return StatCard_Base.ReturnCardByName<StatCard_Animation>(inName); }
    public override void Apply_RootCardValues() { Converter_SC.ApplyToMadCard(this, MyCard_Obj as StatCard_Animation); }
    public override void Apply_StatCardValues() { Converter_SC.ApplyToStatCard(MyCard_Obj as StatCard_Animation, this); }
    protected override StatCard_Base CreateStatCard() { return Converter_SC.NewCard<StatCard_Animation>(Filename); }
}


/// <summary>
/// Record for StatCard_AnimSet cards. Nearly every field names a StatCard_Animation card and has a
/// matching _REF field. The fields are grouped as base movement, death and stun, emotes, per-action
/// overrides, core override lists and special moves.
/// </summary>
[Serializable] // CARD - Animation Profile
public class MadCard_AnimationProfile : MadCard_ASSET
{
    public string Idle;
    [NonSerialized] public StatCard_Animation Idle_REF;
    public string Walk;
    [NonSerialized] public StatCard_Animation Walk_REF;
    public string Run;
    [NonSerialized] public StatCard_Animation Run_REF;
    public string Dash;
    [NonSerialized] public StatCard_Animation Dash_REF;
    public string Pickup;
    [NonSerialized] public StatCard_Animation Pickup_REF;
    public string LandFall;
    [NonSerialized] public StatCard_Animation LandFall_REF;
    public string Stand;
    [NonSerialized] public StatCard_Animation Stand_REF;
    public string DeathBody;
    [NonSerialized] public StatCard_Animation DeathBody_REF;
    public string DeathHead;
    [NonSerialized] public StatCard_Animation DeathHead_REF;
    public string StunBody;
    [NonSerialized] public StatCard_Animation StunBody_REF;
    public string StunHead;
    [NonSerialized] public StatCard_Animation StunHead_REF;
    public string EmoteIdle;
    [NonSerialized] public StatCard_Animation EmoteIdle_REF;
    public string EmoteCombat;
    [NonSerialized] public StatCard_Animation EmoteCombat_REF;
    public string EmoteWakeUp;
    [NonSerialized] public StatCard_Animation EmoteWakeUp_REF;
    public string EmoteHunt;
    [NonSerialized] public StatCard_Animation EmoteHunt_REF;
    public string EmoteMad;
    [NonSerialized] public StatCard_Animation EmoteMad_REF;
    public string OverrideGrapple;
    [NonSerialized] public StatCard_Animation OverrideGrapple_REF;
    public string OverrideUnarmed;
    [NonSerialized] public StatCard_Animation OverrideUnarmed_REF;
    public string OverrideMelee;
    [NonSerialized] public StatCard_Animation OverrideMelee_REF;
    public string OverrideMelee2h;
    [NonSerialized] public StatCard_Animation OverrideMelee2h_REF;
    public string OverrideRanged;
    [NonSerialized] public StatCard_Animation OverrideRanged_REF;
    public string OverrideBlock;
    [NonSerialized] public StatCard_Animation OverrideBlock_REF;
    public string OverrideDashAttack;
    [NonSerialized] public StatCard_Animation OverrideDashAttack_REF;
    public string OverrideDashSpecial;
    [NonSerialized] public StatCard_Animation OverrideDashSpecial_REF;
    public string OverrideDodge;
    [NonSerialized] public StatCard_Animation OverrideDodge_REF;
    public string OverrideChargeUp;
    [NonSerialized] public StatCard_Animation OverrideChargeUp_REF;
    public string OverrideShove;
    [NonSerialized] public StatCard_Animation OverrideShove_REF;
    public string OverrideHeadLeap;
    [NonSerialized] public StatCard_Animation OverrideHeadLeap_REF;
    public string OverrideCounterMvM;
    [NonSerialized] public StatCard_Animation OverrideCounterMvM_REF;
    public string OverrideCounterMvU;
    [NonSerialized] public StatCard_Animation OverrideCounterMvU_REF;
    public string OverrideCounterUvM;
    [NonSerialized] public StatCard_Animation OverrideCounterUvM_REF;
    public string OverrideCounterUvU;
    [NonSerialized] public StatCard_Animation OverrideCounterUvU_REF;
    public string OverrideSnapDodge;
    [NonSerialized] public StatCard_Animation OverrideSnapDodge_REF;
    /// <summary>
    /// The core override entries are lists, so each slot can name several StatCard_Animation cards.
    /// </summary>
    public List<string> OverrideCoreUnarmed;
    [NonSerialized] public List<StatCard_Animation> OverrideCoreUnarmed_REF;
    public List<string> OverrideCoreMelee;
    [NonSerialized] public List<StatCard_Animation> OverrideCoreMelee_REF;
    public List<string> OverrideCoreMeleeDual;
    [NonSerialized] public List<StatCard_Animation> OverrideCoreMeleeDual_REF;
    /// <summary>
    /// The stored name ends in 2h, but its runtime field is OverrideCoreMelee2Hand_REF, unlike the
    /// single-value OverrideMelee2h and OverrideMelee2h_REF pair above.
    /// </summary>
    public List<string> OverrideCoreMelee2h;
    [NonSerialized] public List<StatCard_Animation> OverrideCoreMelee2Hand_REF;
    public List<string> OverrideCoreDodge;
    [NonSerialized] public List<StatCard_Animation> OverrideCoreDodge_REF;
    public string UnarmedTiedUp;
    [NonSerialized] public StatCard_Animation UnarmedTiedUp_REF;
    public string RearSmash;
    [NonSerialized] public StatCard_Animation RearSmash_REF;
    public string Bullrush;
    [NonSerialized] public StatCard_Animation Bullrush_REF;
    public string SpawnIn;
    [NonSerialized] public StatCard_Animation SpawnIn_REF;
    public string Congratulate;
    [NonSerialized] public StatCard_Animation Congratulate_REF;    
    public string SpecialAngry;
    [NonSerialized] public StatCard_Animation SpecialAngry_REF;
    /// <summary>
    /// FootstepSFX and FallLandSFX are string arrays with no _REF fields, so they are saved and
    /// loaded as they are.
    /// </summary>
    public string[] FootstepSFX;
    public string[] FallLandSFX;
    /// <summary>
    /// The lookup type is StatCard_AnimSet, not a type named after this class, and the casts and
    /// NewCard below use it too.
    /// </summary>
    public override StatCard_Base ReturnStatCard(string inName) { return StatCard_Base.ReturnCardByName<StatCard_AnimSet>(inName); }
    public override void Apply_RootCardValues() { Converter_SC.ApplyToMadCard(this, MyCard_Obj as StatCard_AnimSet); }
    public override void Apply_StatCardValues() { Converter_SC.ApplyToStatCard(MyCard_Obj as StatCard_AnimSet, this); }
    protected override StatCard_Base CreateStatCard() { return Converter_SC.NewCard<StatCard_AnimSet>(Filename); }
    /// <summary>
    /// Returns 1, the same as the Corpus and Execution records.
    /// </summary>
    public override int TypePriority() { return 1; }
    /// <summary>
    /// Returns the shared library's Default_AnimSet on each read.
    /// </summary>
    public override StatCard_Base DefaultRoot { get { return LibraryStorageList.Library.Default_AnimSet; } }
}


/// <summary>
/// Record for StatCard_Execution cards. It holds two sets of animation pairs, ClipPairs and
/// NoKillPairs, and the selection, condition and rule values that go with them.
/// </summary>
[Serializable] // CARD - Execution
public class MadCard_Execution : MadCard_ASSET
{
    public List<Converter_SC.AnimationPair_JSON> ClipPairs;
    [NonSerialized] public List<AnimationPair> ClipPairs_REF;
    public List<Converter_SC.AnimationPair_JSON> NoKillPairs;
    [NonSerialized] public List<AnimationPair> NoKillPairs_REF;
    /// <summary>
    /// Source, SelectColor, Conditions and SpecialRule are text forms whose runtime types belong to
    /// Execution_Manager, Controller_Player and StatCard_Execution, and each resolved value lives
    /// only in its non-serialized field.
    /// </summary>
    public string Source;
    [NonSerialized] public Execution_Manager.Source Source_REF;
    public int Urgency;
    public string SelectColor;
    [NonSerialized] public Controller_Player.SelectionColors SelectColor_REF;
    public List<string> Conditions;
    [NonSerialized] public List<Execution_Manager.Conditions> Conditions_REF;
    public float[] ScaleDifference;
    /// <summary>
    /// Keycard names a StatCard_Item card, while Urgency, ScaleDifference and CheckOffHand are
    /// plain values that are saved as they are.
    /// </summary>
    public string Keycard;
    [NonSerialized] public StatCard_Item Keycard_REF;
    public bool CheckOffHand;
    public string SpecialRule;
    [NonSerialized] public StatCard_Execution.SpecialRules SpecialRule_REF;

    public override StatCard_Base ReturnStatCard(string inName) { return StatCard_Base.ReturnCardByName<StatCard_Execution>(inName); }
    public override void Apply_RootCardValues() { Converter_SC.ApplyToMadCard(this, MyCard_Obj as StatCard_Execution); }
    public override void Apply_StatCardValues() { Converter_SC.ApplyToStatCard(MyCard_Obj as StatCard_Execution, this); }
    protected override StatCard_Base CreateStatCard() { return Converter_SC.NewCard<StatCard_Execution>(Filename); }
    /// <summary>
    /// Returns 1, as the Corpus and animation-profile records also do.
    /// </summary>
    public override int TypePriority() { return 1; }
}


/*====================================================================================================================*/
// CARD - PARENT STAGE
/*====================================================================================================================*/
public class MadCard_STAGE : MadCard_ASSET
{
    /// <summary>
    /// These fields are shared by every stage record; the classes below inherit them from
    /// MadCard_STAGE, either directly or through MadCard_Stage_CAMPAIGN.
    /// </summary>
    public bool Enabled;
    public string SceneName;
    public int Tier;
    public string[] Music;
    public string[] LoadScreenTips;
    /// <summary>
    /// Returns 100. None of the stage subclasses below override TypePriority, so Story, Arena and
    /// Custom records all report 100, the highest value returned in this file.
    /// </summary>
    public override int TypePriority() { return 100; }
}


// CARD - STAGE - Campaign
public class MadCard_Stage_CAMPAIGN : MadCard_STAGE
{
    /// <summary>
    /// These fields are shared by the Story and Custom stage records. This class overrides none of
    /// the card methods itself, so the card type and the conversions come only from those
    /// subclasses.
    /// </summary>
    public bool WipeSquadOnVictory;
    /// <summary>
    /// RequiredCharacters and BonusCharacters use the same stored StageCharacterSet_JSON shape but
    /// resolve into separate StageCharacterSet lists.
    /// </summary>
    public List<Converter_SC.StageCharacterSet_JSON> RequiredCharacters;
    [NonSerialized] public List<StageCharacterSet> RequiredCharacters_REF;
    public List<Converter_SC.StageCharacterSet_JSON> BonusCharacters;
    [NonSerialized] public List<StageCharacterSet> BonusCharacters_REF;
    /// <summary>
    /// PrizeLoadout and PrizeWardrobe name cards of two distinct types, StatCard_Loadout and
    /// StatCard_Loadout_Wardrobe.
    /// </summary>
    public List<string> PrizeLoadout;
    [NonSerialized] public List<StatCard_Loadout> PrizeLoadout_REF;
    public List<string> PrizeWardrobe;
    [NonSerialized] public List<StatCard_Loadout_Wardrobe> PrizeWardrobe_REF;
}

/// <summary>
/// Record for StatCard_Stage_Story cards. It adds no fields, so all of its data comes from
/// MadCard_Stage_CAMPAIGN and MadCard_STAGE.
/// </summary>
[Serializable] // CARD - STAGE - Story
public class MadCard_Stage_Story : MadCard_Stage_CAMPAIGN
{
    public override StatCard_Base ReturnStatCard(string inName) { return StatCard_Base.ReturnCardByName<StatCard_Stage_Story>(inName); }
    public override void Apply_RootCardValues() { Converter_SC.ApplyToMadCard(this, MyCard_Obj as StatCard_Stage_Story); }
    public override void Apply_StatCardValues() { Converter_SC.ApplyToStatCard(MyCard_Obj as StatCard_Stage_Story, this); }
    protected override StatCard_Base CreateStatCard() { return Converter_SC.NewCard<StatCard_Stage_Story>(Filename); }
}


/// <summary>
/// Record for StatCard_Stage_Arena cards. It derives from MadCard_STAGE directly, so it has none of
/// the campaign character or prize fields.
/// </summary>
[Serializable] // CARD - STAGE - Arena
public class MadCard_Stage_Arena : MadCard_STAGE
{
    public int MaxHirelings;
    public float EnemySquadMult;
    public float MaxEnemyMult;
    public string WaveName;
    /// <summary>
    /// WaveSequences is a list of ArenaWave_JSON entries, while InfiniteSequence holds a single
    /// entry of the same shape, and each resolves to Arena_Wave_Sequence runtime data.
    /// </summary>
    public List<Converter_SC.ArenaWave_JSON> WaveSequences;
    [NonSerialized] public List<Arena_Wave_Sequence> WaveSequences_REF;
    public Converter_SC.ArenaWave_JSON InfiniteSequence;
    [NonSerialized] public Arena_Wave_Sequence InfiniteSequence_REF;

    public override StatCard_Base ReturnStatCard(string inName) { return StatCard_Base.ReturnCardByName<StatCard_Stage_Arena>(inName); }
    public override void Apply_RootCardValues() { Converter_SC.ApplyToMadCard(this, MyCard_Obj as StatCard_Stage_Arena); }
    public override void Apply_StatCardValues() { Converter_SC.ApplyToStatCard(MyCard_Obj as StatCard_Stage_Arena, this); }
    protected override StatCard_Base CreateStatCard() { return Converter_SC.NewCard<StatCard_Stage_Arena>(Filename); }
}


/// <summary>
/// Record for StatCard_Stage_Custom cards. It builds on the campaign fields and adds missions,
/// prerequisite and linked stages, hub settings, and the Leave_* destinations.
/// </summary>
[Serializable] // CARD - STAGE - Custom
public class MadCard_Stage_Custom : MadCard_Stage_CAMPAIGN
{
    public List<string> Missions;
    [NonSerialized] public List<Mission_Instance> Missions_REF;
    public string[] AdditionalObjectives;

    /// <summary>
    /// PrereqStages, PrereqStages_ToSee and LinkedStageVictory all name other StatCard_Stage_Custom
    /// cards, the same card type this record maps to.
    /// </summary>
    public List<string> PrereqStages;
    [NonSerialized] public List<StatCard_Stage_Custom> PrereqStages_REF;
    public List<string> PrereqStages_ToSee;
    [NonSerialized] public List<StatCard_Stage_Custom> PrereqStages_ToSee_REF;
    public List<string> LinkedStageVictory;
    [NonSerialized] public List<StatCard_Stage_Custom> LinkedStageVictory_REF;

    public bool AmHub;
    public bool IgnorePlayerDeathLoss;
    public string Snapshot;
    [NonSerialized] public Sprite Snapshot_REF;

    /// <summary>
    /// LinkedOverworld also refers to a StatCard_Stage_Custom card, while HubDifficulty resolves to
    /// a GameDifficulty value.
    /// </summary>
    public string LinkedOverworld;
    [NonSerialized] public StatCard_Stage_Custom LinkedOverworld_REF;
    public string HubDifficulty;
    [NonSerialized] public GameDifficulty HubDifficulty_REF;
    
    /// <summary>
    /// Each Leave_* group pairs a stage name, resolved into a StatCard_Stage_Custom _REF field,
    /// with a door string that has no _REF field and stays text.
    /// </summary>
    public string Leave_NeverWon_ToStage;
    [NonSerialized] public StatCard_Stage_Custom Leave_NeverWon_ToStage_REF;
    public string Leave_NeverWon_ToDoor;

    /// <summary>
    /// Leave_Forbid_WorldChange is a string with no runtime counterpart, unlike the stage field
    /// after it.
    /// </summary>
    public string Leave_Forbid_WorldChange;
    public string Leave_Forbid_ToStage;
    [NonSerialized] public StatCard_Stage_Custom Leave_Forbid_ToStage_REF;
    public string Leave_Forbid_ToDoor;

    /// <summary>
    /// The prerequisite group holds two stage names, Leave_PreReq_ReqStage and
    /// Leave_PreReq_ToStage, each with its own _REF field.
    /// </summary>
    public string Leave_PreReq_ReqStage;
    [NonSerialized] public StatCard_Stage_Custom Leave_PreReq_ReqStage_REF;
    public string Leave_PreReq_ToStage;
    [NonSerialized] public StatCard_Stage_Custom Leave_PreReq_ToStage_REF;
    public string Leave_PreReq_ToDoor;
    
    public string Leave_Victory_ToStage;
    [NonSerialized] public StatCard_Stage_Custom Leave_Victory_ToStage_REF;
    public string Leave_Victory_ToDoor;
    
    public string Leave_Default_ToStage;
    [NonSerialized] public StatCard_Stage_Custom Leave_Default_ToStage_REF;
    public string Leave_Default_ToDoor;

    public override StatCard_Base ReturnStatCard(string inName) { return StatCard_Base.ReturnCardByName<StatCard_Stage_Custom>(inName); }
    public override void Apply_RootCardValues() { Converter_SC.ApplyToMadCard(this, MyCard_Obj as StatCard_Stage_Custom); }
    public override void Apply_StatCardValues() { Converter_SC.ApplyToStatCard(MyCard_Obj as StatCard_Stage_Custom, this); }
    /// <summary>
    /// Builds a new StatCard_Stage_Custom from Filename, using the same type as the lookup and both
    /// casts above.
    /// </summary>
    protected override StatCard_Base CreateStatCard() { return Converter_SC.NewCard<StatCard_Stage_Custom>(Filename); }
}
