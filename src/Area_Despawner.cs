/*
 * Removes objects that enter this trigger: only tags in AllowedTags count, attackable objects are
 * destroyed through their TargetLink, and others carrying a World_Object are despawned.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
public class Area_Despawner : MonoBehaviour
{
    public List<String> AllowedTags = new List<string>();
    private void OnTriggerEnter(Collider other)
    {
        if (!AllowedTags.Contains(other.tag))
            return;
        //Is an attackable object
        if (other.tag == "AttackableObject") { other.GetComponent<TargetLink>().Destroy(); return; }
        World_Object obj = other.GetComponent<World_Object>();
        if (obj)
            obj.DeSpawn();
    }
}
