/*
 * Shows or hides its game object from the current career's world-change record: every
 * RequiredChanges entry must be present and no ForbiddenChanges entry may be present.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("UNUSED/DO NO USE. Choose Object_WorldChange_Remover instead.")]

public class Event_WorldChangeObject : MonoBehaviour
{
    [Tooltip("If any of these are false, this object will be disabled. ")]
    public List<string> RequiredChanges = new List<string>();
    [Tooltip("If any of these are true, this object will be disabled. ")]
    public List<string> ForbiddenChanges = new List<string>();
    
    public static void FindAndInitializeAll()
    {
    }

    protected void Init()
    {
        // With no career, the object's active state is left as it is.
        if (Game_Manager.currentCareer == null)
        {
            Debug.LogWarning("WorldChangeObject cannot Init - there is no career!");
            return;
        }
        // Required changes are checked before forbidden ones, and the first failed check
        // deactivates the object and ends the method.
        foreach (string change in RequiredChanges)
        {
            if (!Game_Manager.currentCareer.WorldChangeRecord.Contains(change))
            {
                gameObject.SetActive(false); return;
            }
        }
        foreach (string change in ForbiddenChanges)
        {
            if (Game_Manager.currentCareer.WorldChangeRecord.Contains(change))
            {
                gameObject.SetActive(false); return;
            }
        }
        gameObject.SetActive(true);
    }
}
