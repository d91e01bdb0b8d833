/*
 * Sends Value to the named parameter on a Belvelia emitter whenever Value changes. Without an
 * emitter, the component disables itself.
 */
using UnityEngine;
using FMODUnity;

public class FMOD_Belvelia_Parameter_Animator : MonoBehaviour
{
    public string Param;
    public float Value;

    public StudioEventEmitter_Belvelia myEmitter;

    float prevVal;

    void Awake()
    {
        myEmitter = myEmitter ?? this.GetComponent<StudioEventEmitter_Belvelia>();

        if (!myEmitter)
            this.enabled = false;

    }

    void Update()
    {
        if (prevVal != Value)
            myEmitter.SetParameter(Param, Value);
        
        prevVal = Value;
    }
}
