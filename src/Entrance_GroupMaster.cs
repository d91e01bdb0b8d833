/*
 * Acts as a dispatcher that never holds characters itself and hands each one to a chosen entrance
 * instead. Forced entrances take priority, filtered by IgnoreSpawnDisabled and OnlyPickEmptyDoors.
 * Without forced entrances it picks at random among room entrances whose positions lie inside
 * myArea's bounds. failEntranceSafety is the fallback when none qualify.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SubClass;

public class Entrance_GroupMaster : Person_Repository
{
    [Space(20), Header("GROUPMASTER")]
    public Collider myArea;
    public Entrance_Base failEntranceSafety;
    public List<Entrance_Base> myForcedEntrances = new List<Entrance_Base>();
    public bool IgnoreSpawnDisabled;
    public bool OnlyPickEmptyDoors;
    /// <summary>
    /// Frame of the last area search. It starts at -1, so the first call always searches.
    /// </summary>
    private float myFrame_SearchedForDoors = -1;
    private List<Entrance_Base> validEntrances;

    #region Basics

    protected override void Awake_Default()
    {
        base.Awake_Default();

        // Removing the renderer hides the area volume in play, while its collider bounds stay
        // usable for the search.
        if (myArea)
            Destroy(myArea.GetComponent<Renderer>());
    }

    public override bool AcceptMultipleOccupants()
    {
        return true;
    }

    #endregion

    public override void GiveCharacterToMe(Combatant_Base inChar)
    {
        // Drops destroyed or unassigned entries, using Unity's overloaded null check, before any
        // are picked.
        myForcedEntrances.RemoveAll(o => { return o == false; });

        if (myForcedEntrances.Count > 0)
        {
            validEntrances =
                myForcedEntrances.FindAll(o => { return (IgnoreSpawnDisabled || o.disableSpawn == false)
                                                        && (!OnlyPickEmptyDoors || o.HaveOccupants() == false); });

            (validEntrances.Count > 0 ? PriteVan.RandomElement(validEntrances) : PriteVan.RandomElement(myForcedEntrances)).GiveCharacterToMe(inChar);

            return;
        }

        // The area search result is reused for every character given in the same frame. For
        // example, five characters spawned together cost one search.
        if (myFrame_SearchedForDoors != Time.frameCount)
            validEntrances =
                myRoom.myEntrances.FindAll(o => { return (IgnoreSpawnDisabled || o.disableSpawn == false) && myArea.bounds.Contains(o.myTransform.position); });

        myFrame_SearchedForDoors = Time.frameCount;

        if (validEntrances.Count == 0)
            failEntranceSafety.GiveCharacterToMe(inChar);

        else
            PriteVan.RandomElement(validEntrances).GiveCharacterToMe(inChar);
    }
}
