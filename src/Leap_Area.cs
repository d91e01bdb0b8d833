/*
 * Turns a trigger volume into a vaulting zone: a qualifying character entering it is sent to
 * vault, either along its own movement direction with the height removed or toward the nearest
 * point of the nearest attached cover.
 */
using System.Collections.Generic;
using UnityEngine;
using static PriteVan;

public class Leap_Area : MonoBehaviour
{
    [Header("REMEMBER: Force waypoints to see each other through area!")]
    public bool NPCsOnly = true;
    public bool NoZeds = true;

    [Header("Use this when the cover has no collider!")]
    [Space(10)]
    public List<Cover_Main> AttachedCover = new List<Cover_Main>();

    private Collider myCollider;
    
    // Start is called before the first frame update
    void Start()
    {
        myCollider = GetComponent<Collider>();
        // Removing the renderers hides the volume at runtime while its collider keeps raising
        // trigger events.
        Destroy(GetComponent<MeshRenderer>());
        Destroy(GetComponent<Renderer>());
    }

    private void OnTriggerEnter(Collider collider)
    {
        if (collider.tag != "Character") return;
        
        var character = collider.GetComponent<Combatant_Base>();
        // Vaulting happens only for a character in the Base state that is on the floor, and
        // respects the NPC-only and no-mindless options.
        if (character.myState != StateList.Base || !character.amTouchingFloor 
                                                           || (NPCsOnly && !character.myController.AmType_NPC()) 
                                                           || (NoZeds && character.am_Mindless)) return;
        
        // With no attached cover, vaulting uses the character's direction with the vertical part
        // removed.
        if (AttachedCover.Count == 0)
        {
            character.AttemptVaulting(ReturnVectorNoY(character.calculatedDirection));
            return;
        }
        
        // Picks the cover closest to the character, then that cover's closest cover point, so the
        // vault aims at a point rather than a direction.
        var chosenWorldObject = ReturnClosestWorldObject(AttachedCover.ConvertAll(o=>(World_Object)o), character.Position) as Cover_Main;
        var closestCoverPoint = chosenWorldObject.ReturnMyClosestCoverPoint(character.Position);
        
        character.BeginVaulting(closestCoverPoint);
    }

}
