/*
 * On Awake, activates each listed object, removing it from the list so it is not reused.
 */
using UnityEngine;
using System.Collections.Generic;

public class Object_SafetyEnable : Object_Remover {
    public List<GameObject> EnableObjects = new List<GameObject>();

    void Awake () {
        while(EnableObjects.Count > 0) {
            EnableObjects[0].SetActive(true);
            EnableObjects.RemoveAt(0);
        }
    }

}
