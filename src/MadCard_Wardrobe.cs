/*
 * Serializable wardrobe card listing armor gear, uniform entries, extra corpus blocks and slots to
 * leave empty, each paired with a resolved runtime value, and mapping them onto
 * StatCard_Loadout_Wardrobe through Converter_SC.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class MadCard_Wardrobe : MadCard_ASSET
{
    public List<string> Gear;
    [NonSerialized] public List<StatCard_Armor> Gear_REF;

    /// <summary>
    /// Uniform entries are serialized as Converter_SC JSON helpers rather than names.
    /// </summary>
    public List<Converter_SC.UniformWearable_JSON> Uniform;
    [NonSerialized] public List<UniformWearable> Uniform_REF;

    public List<string> BonusCorpus;
    [NonSerialized] public List<StatCard_Corpus> BonusCorpus_REF;

    public bool WipeDefaultCorpus;

    public List<string> EmptySlots;
    [NonSerialized] public List<Catalog_Armor.ArmorSlots> EmptySlots_REF;

    #region Bottom

    public override StatCard_Base ReturnStatCard(string inName)
    {
        return StatCard_Base.ReturnCardByName<StatCard_Loadout_Wardrobe>(inName);
    }

    public override void Apply_RootCardValues()
    {
        Converter_SC.ApplyToMadCard(this, MyCard_Obj as StatCard_Loadout_Wardrobe);
    }

    public override void Apply_StatCardValues()
    {
        Converter_SC.ApplyToStatCard(MyCard_Obj as StatCard_Loadout_Wardrobe, this);
    }

    protected override StatCard_Base CreateStatCard() => Converter_SC.NewCard<StatCard_Loadout_Wardrobe>(Filename);

    /// <summary>
    /// Fixed at 15, the same value the loadout card returns.
    /// </summary>
    public override int TypePriority() => 15;

    #endregion
}
