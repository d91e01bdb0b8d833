/*
 * Base for item cards, adding weight, size, tier, genre, store, price, buffs, menu icon and break
 * object to the entity fields and mapping them onto StatCard_Item. Subclasses that do not override
 * a member inherit these mappings, the item priority of 5 and the MadObj_Held object lookup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MadCard_ITEM : MadCard_ENTITY
{
    public float Weight;

    public float Size;

    public int Tier;

    public string Genre;
    [NonSerialized] public ItemGenre Genre_REF;

    public string Store;
    [NonSerialized] public StatCard_Item.Store Store_REF;

    public int CustomPrice;

    /// <summary>
    /// Buffs are serialized as Converter_SC JSON helper entries; Buffs_REF holds the BonusStats
    /// form at runtime.
    /// </summary>
    public List<Converter_SC.BonusStats_JSON> Buffs;
    [NonSerialized] public List<BonusStats> Buffs_REF;

    public string MenuIcon;
    [NonSerialized] public Sprite MenuIcon_REF;

    public string BreakObj;
    [NonSerialized] public GameObject BreakObj_REF;
    #region Bottom
    public override void Apply_RootCardValues()
    {
        Converter_SC.ApplyToMadCard(this, MyCard_Obj as StatCard_Item);
    }

    public override void Apply_StatCardValues()
    {
        Converter_SC.ApplyToStatCard(MyCard_Obj as StatCard_Item, this);
    }

    public override void ApplyObjRef()
    {
        ObjRef_REF = this.BorrowRefFromOtherStatCard<StatCard_Item>(ObjRef) ??
            Converter_MO.ReturnMadObjByName<MadObj_Held>(ObjRef)?.gameObject ??
            ObjRef_REF;
    }

    protected override StatCard_Base CreateStatCard() => Converter_SC.NewCard<StatCard_Item>(Filename);

    public override int TypePriority() => 5;

    #endregion
}
