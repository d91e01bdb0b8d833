/*
 * Lets a cloth collide with characters only while they are inside this trigger, by adding and
 * removing their capsule colliders.
 */
using System.Collections.Generic;
using UnityEngine;

public class Toy_Drapes : MonoBehaviour
{
    public Collider myCollider;
    public Cloth myCloth;
    private CapsuleCollider[] removeColliders;
    private List<CapsuleCollider> contactColliders = new List<CapsuleCollider>();

    private void OnTriggerEnter(Collider other)
    {
        if(other.tag != "Character")
            return;
        contactColliders.AddRange(other.GetComponentsInChildren<CapsuleCollider>());
        // The cloth's collider array is reassigned whole after each change. A character entering
        // twice adds its capsules twice, and each exit removes one copy of each.
        myCloth.capsuleColliders = contactColliders.ToArray();
    }
    private void OnTriggerExit(Collider other)
    {
        if(other.tag != "Character")
            return;
        removeColliders = other.GetComponentsInChildren<CapsuleCollider>();
        for (int i = 0; i < removeColliders.Length; i++)
        {
            contactColliders.Remove(removeColliders[i]);
        }
        myCloth.capsuleColliders = contactColliders.ToArray();
    }
}
