/*
 * Builds and registers a StatCard for an asset card. SetRootStatCard resolves Root to a source
 * card, falling back to DefaultRoot, then clones it under this Filename or creates a fresh card.
 * It looks up an existing card with the same Filename as an override, applies root values,
 * registers and logs. FormatFromLoad later applies object references and StatCard values only if
 * registration succeeded.
 */
using UnityEngine;

//████ THIS SERVES AS A CARD FOR ALL TYPES OF GAME ASSETS, LIKE ENTITIES OR ITEMS ███████████████████████████████
public class MadCard_ASSET : MadCard
{
    [System.NonSerialized]
    public StatCard_Base MyCard_Obj;

    public override void SetRootStatCard()
    {
        base.SetRootStatCard();

        StatCard_Base Source = ReturnStatCard(Root);
        if (Source == null)
            Source = DefaultRoot;
        OverrideCard = ReturnStatCard(Filename);
        // With no source card, CreateStatCard builds a new base card named after Filename.
        MyCard_Obj = (Source) ? Converter_SC.CloneCard(Source, Filename) : CreateStatCard();
        MyCard_Obj.AmMadCard = true;
        // New unless an override exists that is not itself new.
        MyCard_Obj.AmNewCard = (OverrideCard == null) || OverrideCard.AmNewCard;

        Apply_RootCardValues();
        RegisterSuccess = RegisterMe();

        // Logs FAILED, OVERRIDE or ADDED, then type priority over card priority, for example
        // "Priority (0/3)".
        Mod_Manager.AddToLog(" > " + ((!RegisterSuccess)
                                        ? "FAILED"
                                        : (OverrideCard)
                                              ? "OVERRIDE"
                                              : "ADDED")
                             + ": " + Filename + " (" + DisplayName + ")"
                             + "  >> Priority (" + TypePriority() + "/" + Priority + ") "
                             + (ParentCard == null ? "" : " (subchild of " + ParentCard.Filename + ")"),
                             Mod_Manager.LogType.Standard);
    }
    protected override void FormatFromLoad()
    {
        if (!RegisterSuccess)
        {
            Debug.Log("<color=#FF3333>REGISTRATION FAILED: </color> " + Filename);
            return;
        }

        ApplyObjRef();
        Apply_StatCardValues();
    }

    protected virtual bool RegisterMe()
    {
        return (Converter_SC.RegisterCard(MyCard_Obj, MyCard_Obj.GetType(), OverrideCard));
    }
    public virtual void ApplyObjRef()
    {

    }
    public virtual void Apply_StatCardValues()
    {
    }

    protected virtual StatCard_Base CreateStatCard()
    {
        return Converter_SC.NewCard<StatCard_Base>(Filename);
    }
}
