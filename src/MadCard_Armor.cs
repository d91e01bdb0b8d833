/*
 * Holds an armor card's stats, slot, traits, tints and effect names, each name paired with a
 * non-serialized resolved value, and maps them onto StatCard_Armor. Lookup picks a slot before
 * searching by name, and object resolution either borrows another armor card's object or loads a
 * MadObj_Armor and copies its material and mesh alternatives.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class MadCard_Armor : MadCard_ITEM
{
    public float Protection;

    public float Encumbrance;

    public string Slot;
    [NonSerialized] public Catalog_Armor.ArmorSlots Slot_REF;

    public bool DisablePartOnEquip;

    public List<string> Traits;
    [NonSerialized] public List<ArmorTraits> Traits_REF;

    public string Swatch;
    [NonSerialized] public List<ColorSolo> Colors_REF;
    [NonSerialized] public List<ColorPair> ColorPairs_REF;

    public List<Color> TintsPrimary;

    public List<Color> TintsSecondary;

    public List<Color> TintsGlass;

    [NonSerialized] public List<MaterialSet> MaterialSets;
    [NonSerialized] public List<MaterialSet> MaterialSets_REF;
    [NonSerialized] public List<Mesh> MeshSets;
    [NonSerialized] public List<Mesh> MeshSets_REF;

    public string AltDamageType;
    [NonSerialized] public DamageType AltDamageType_REF;

    public List<string> Executions;
    [NonSerialized] public List<StatCard_Execution> Executions_REF;

    public List<Converter_SC.DeathEvents_JSON> DeathEvents;
    [NonSerialized] public List<DeathEvents> DeathEvents_REF;
    #region Bottom

    public override StatCard_Base ReturnStatCard(string inName)
    {
        // Prefers the already resolved slot; while it is still NONE, the Slot string is converted,
        // passing Outfit and true to ConvertToEnum.
        var pickedSlot = Slot_REF != Catalog_Armor.ArmorSlots.NONE ? Slot_REF : Converter_SC.ConvertToEnum(Slot, Catalog_Armor.ArmorSlots.Outfit, true);
        return StatCard_Base.ReturnCardByName(inName, pickedSlot);
    }

    public override void Apply_RootCardValues()
    {
        Converter_SC.ApplyToMadCard(this, MyCard_Obj as StatCard_Armor);
    }

    public override void Apply_StatCardValues()
    {
        Converter_SC.ApplyToStatCard(MyCard_Obj as StatCard_Armor, this);
    }

    public override void ApplyObjRef()
    {
        // Unlike the ranged and melee cards, there is no fallback to the previous ObjRef_REF: if
        // neither branch below finds an object it ends up null.
        ObjRef_REF = this.BorrowRefFromOtherStatCard<StatCard_Armor>(ObjRef);

        if (ObjRef_REF != null)
        {
            // With a borrowed object the resolved material and mesh lists are emptied, while
            // MaterialSets and MeshSets keep their previous contents.
            MaterialSets_REF.Clear();
            MeshSets_REF.Clear();
        }
        else
        {
            var temp = Converter_MO.ReturnMadObjByName<MadObj_Armor>(ObjRef);
            if (temp)
            {
                ObjRef_REF = temp.gameObject;
                MaterialSets = new List<MaterialSet>(temp.MaterialAlts);
                MeshSets = new List<Mesh> (temp.MeshAlts);
            }
        }
    }

    protected override StatCard_Base CreateStatCard() => Converter_SC.NewCard<StatCard_Armor>(Filename);

    public override int TypePriority() => 6;

    public override StatCard_Base DefaultRoot => LibraryStorageList.Library.Default_Armor;

    #endregion
}
