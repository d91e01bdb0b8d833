/*
 * Animation event handler that hides or shows the first child Renderer it finds: an argument of 0
 * enables it and any other value disables it. The Renderer is looked up on the first call and kept
 * for later calls.
 */
using UnityEngine;

public class AnimEvent_FuckUnity_Fixer : MonoBehaviour
{
    Renderer fuckUnity;
    public void Event_FuckUnityRopeFix (int inFuckUnity)
    {
        fuckUnity = fuckUnity ?? this.gameObject.GetComponentInChildren <Renderer> ();

        fuckUnity.enabled = inFuckUnity == 0 ? true : false;
    }
}
