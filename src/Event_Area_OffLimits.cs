/*
 * Handles a trigger area that drops held items and characters that enter it. OffLimitZone supplies
 * the shared parts: toggling every collider on the object, matching a character against an
 * AffectCharacters category, and choosing one of the linked entrances.
 * Event_Area_OffLimits.TriggerEnter uses these parts. A weapon is dropped. A character matching
 * Teleport falls to a chosen entrance. A character matching Remove falls with Removal. thisDude
 * and targetEntrance are fields that are overwritten on each entry, so FindValidEntrance must run
 * before targetEntrance is read.
 */
using static PriteVan;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class OffLimitZone : Event_Area
{
    public bool PickFromClosest = false;

    protected Combatant_Base thisDude;
    protected Collider[] allColliders;
    protected Entrance_Base targetEntrance;
    private List<Entrance_Base> possibleEntrances;
    [Space(15)]
    [Header("\tOFF-LIMIT VALUES")]
    public bool DisableWeapons = true;
    [Space(10)]
    public List<Entrance_Base> linkedEntrances = new List<Entrance_Base>();

    public enum AffectCharacters { None, Everyone, NonEssentials, Essentials, PlayerSquad, Bosses, NotWaterproof }

    protected void DisableWeapon(Collider inCollider, bool removeFromGame)
    {
        var thisItem = inCollider.GetComponent<Item_Held>();
        // The item falls only when it has no owner or its owner has already run its kill.
        // removeFromGame is passed through to the fall.
        if (!thisItem.myOwner || thisItem.myOwner.HaveRunKillMe) { thisItem.FallToDeath(removeFromGame); }
    }

    protected override void InitArea()
    {
        base.InitArea();

        // Caches the colliders for SetCollidersActive, which does nothing while this cache is
        // still null.
        allColliders = GetComponents<Collider>();
    }

    /// <summary>
    /// The category decides which single test applies. NotWaterproof matches only characters that
    /// lack Swimmer and are outside the player squad, so an unskilled player-squad member is not
    /// matched.
    /// </summary>
    protected static bool CheckMatch(Combatant_Base inChar, AffectCharacters inParam)
    {
        if (inParam == AffectCharacters.None) { return false; }
        if (inParam == AffectCharacters.Everyone) { return true; }
        if (inParam == AffectCharacters.Bosses && inChar.myController.AmType_Boss()) { return true; }
        if (inParam == AffectCharacters.NotWaterproof && !inChar.HaveVocation(VocationList.Swimmer) && !Squad_Main.AmPlayerSquad(inChar.myData.mySquad)) { return true; }
        if (inParam == AffectCharacters.PlayerSquad && Squad_Main.AmPlayerSquad(inChar.myData.mySquad)) { return true; }
        if (inParam == AffectCharacters.Essentials && inChar.amEssential) { return true; }
        if (inParam == AffectCharacters.NonEssentials && !inChar.amEssential) { return true; }
        return false;
    }

    public void SetCollidersActive(bool inEnable)
    {
        if (allColliders != null)
        {
            for (int i = 0; i < allColliders.Length; i++) { allColliders[i].enabled = inEnable; }
        }
    }

    protected void FindValidEntrance(Combatant_Base inDude)
    {
       
        // Cleared first so that a failed search leaves null, which the caller tests before moving
        // the character.
        targetEntrance = null;
        possibleEntrances = linkedEntrances.FindAll(o => o != null && o.EntranceCanReceiveCharacter(inDude.myData));

        // A dead character that can be condemned gets no entrance, so the caller skips its
        // teleporting fall.
        if (Health_Manager.ReturnCharacterDead(inDude) && Decay_Manager.ReturnCanCondemnCharacter(inDude)) { return; }

        if (possibleEntrances.Count >= 1)
        {
            if (PickFromClosest)
            {
                // Sorts by squared horizontal distance to each entrance's first spawn point,
                // ignoring height. For example, with the character at (0,5,0), an entrance at
                // (3,0,4) gives 25 and one at (1,9,1) gives 2, so the second is picked.
                possibleEntrances.Sort((a, b) => (PriteVan.ReturnVectorNoY(inDude.Position - a.SpawnPoints[0].position)).sqrMagnitude.CompareTo((PriteVan.ReturnVectorNoY(inDude.Position - b.SpawnPoints[0].position)).sqrMagnitude));
                targetEntrance = possibleEntrances[0];
            }
            else
            {
                targetEntrance = possibleEntrances.RandomElement();
            }
        }
    }
}



public class Event_Area_OffLimits : OffLimitZone
{
    [Space(15)]
    [Header("\tCATCHUP VARS")]
    public AffectCharacters Teleport;
    public AffectCharacters Remove;
    public GameObject DespawnEffect;

    public override bool TriggerEnter(Collider inCollider)
    {
        if (!(base.TriggerEnter(inCollider))) { return false; }

        if (inCollider.tag == "Weapon")
        {
            // Weapons are removed from the game only when the Remove category is not None.
            if (DisableWeapons) { DisableWeapon(inCollider, Remove != AffectCharacters.None); }
        }
        else if (inCollider.tag == "Character")
        {
            thisDude = inCollider.GetComponent<Combatant_Base>();
            // Ignores colliders with no Combatant_Base, characters that have a currentRepository,
            // and characters in another room when this area belongs to a room.
            if (!thisDude || thisDude.currentRepository || (myRoom && thisDude.myRoom != myRoom)) { return false; }

            if (CheckMatch(thisDude, Teleport))
            {
                if (thisDude.myRoom == Cam_Main.currentRoom && DespawnEffect) { thisDude.TeleportPoof(DespawnEffect, 0, false); }
                FindValidEntrance(thisDude);

                // Dead characters land with Death intensity, living ones with SafeFall.
                var param = (Health_Manager.ReturnCharacterDead(thisDude) ? Combatant_Base.FallIntensity.Death : Combatant_Base.FallIntensity.SafeFall);
                if (targetEntrance) { thisDude.FallToDeath(param, targetEntrance); }
            }
            else if (CheckMatch(thisDude, Remove))
            {
                thisDude.FallToDeath(Combatant_Base.FallIntensity.Removal, null);  
            }
        }
        // Reports true even for a character that matched neither category.
        return true;
    }

   

}
