using UnityEngine;
using System.Linq;
using System.Collections.Generic;

//████ ENTITY ███████████████████████████████████████████████████████████████████
public class MadCard_ENTITY : MadCard_ASSET
{
    public string ObjRef;

    // CHARACTER APPAREL =======================================================
    public List<Converter_SC.Reskin_JSON> Reskins;

    //-------------------------------------------------------------------------------
    public override void ApplyObjRef()
    {
    }

    [System.NonSerialized]
    public GameObject ObjRef_REF;

    /// <summary>
    /// Examines an already-loaded StatCard and fetches a linked GameObject from any healthy JSON variables of another StatCard
    /// If the string is blank or just a marker, RETURNS NULL.
    /// </summary>
    public GameObject BorrowRefFromOtherStatCard<T>(string inRef) where T : StatCard_Entity
    {
        // Only refs beginning with "*" borrow; "*Goon" looks up the card named "Goon".
        if (inRef == null || inRef == "" || inRef.Substring(0, 1) != "*")
            return null;

        // Replace strips every "*", not just the leading one.
        var NewCard = StatCard_Base.ReturnCardByName<T>(inRef.Replace("*", ""));
        // Null when no card of type T matches.
        return (NewCard) ? NewCard.myRef : null;
    }
}
