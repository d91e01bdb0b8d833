/*
 * Holds a custom campaign's card data as serialized strings. Several of these strings are paired
 * with a [NonSerialized] _REF field for the object they name, so only the names are saved. The
 * overrides tie the card to StatCard_CustomCampaign: cards are looked up by name, created from
 * Filename, and values are copied through Converter_SC in either direction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/*====================================================================================================================*/
// CARD - CUSTOM CAMPAIGN
/*====================================================================================================================*/
[Serializable]
public class MadCard_Campaign : MadCard_ASSET
{
    public string StartStage;
    [NonSerialized] public StatCard_Stage_Custom StartStage_REF;
    public string ColdOpenScene;
    public string ColdOpenDifficulty;
    [NonSerialized] public GameDifficulty ColdOpenDifficulty_REF;
    public string MenuIcon;
    [NonSerialized] public Sprite MenuIcon_REF;
    public string[] LoadScreenTips;
    public List<string> Hubs;
    [NonSerialized] public List<StatCard_Stage_Custom> Hubs_REF;

    /// <summary>
    /// Campaigns name custom stages, so they sort after the stage records (100).
    /// </summary>
    public override int TypePriority() { return 101; }
    public override StatCard_Base ReturnStatCard(string inName) { return StatCard_Base.ReturnCardByName<StatCard_CustomCampaign>(inName); }
    /// <summary>
    /// MyCard_Obj is cast with as, so a card of any other type reaches Converter_SC as null.
    /// </summary>
    public override void Apply_RootCardValues() { Converter_SC.ApplyToMadCard(this, MyCard_Obj as StatCard_CustomCampaign); }
    public override void Apply_StatCardValues() { Converter_SC.ApplyToStatCard(MyCard_Obj as StatCard_CustomCampaign, this); }
    protected override StatCard_Base CreateStatCard() { return Converter_SC.NewCard<StatCard_CustomCampaign>(Filename); }
}
