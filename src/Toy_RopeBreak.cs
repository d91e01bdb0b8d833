using System.Collections.Generic;
using UnityEngine;

public class Toy_RopeBreak : MonoBehaviour
{
    public List<GameObject> AllRopePieces = new List<GameObject>();

    /// <summary>
    /// Runs on any broken joint on this object and only once, because the component destroys itself
    /// afterwards.
    /// </summary>
    private void OnJointBreak (float breakForce)
    {
        // can happen if you hit it with a high velocity item
        for (int i = 0; i < AllRopePieces.Count; i++)
        {
            AllRopePieces[i].layer=LayerMask.NameToLayer("Debris");
        }
        // Removes only this component, not the rope pieces.
        Destroy(this);
    }
}
