/*
 * Cloth pieces stay disabled until a moving rigidbody enters the trigger. They are then flung by
 * its velocity and eased back to their original external acceleration. LateUpdate runs only after
 * the tear and turns itself off once every cloth has settled.
 */
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

public class Toy_Tearaway : MonoBehaviour
{
    public List<Cloth> EnableCloth = new List<Cloth>();
    [RangeAttribute(0,1)] public float Heaviness = 0.1f;
    [HideInInspector] public List<Vector3> StartForce = new List<Vector3>();
    [EventRef] public string TearSound;

    private bool done;

    private void Awake()
    {
        for (int i = 0; i < EnableCloth.Count; i++)
        {
            EnableCloth[i].enabled = false;
        }
        // Disabling the component stops LateUpdate, but Unity still delivers trigger messages, so
        // OnTriggerEnter can still fire.
        this.enabled = false;
    }
    private void OnTriggerEnter(Collider other)
    {
        Rigidbody myRB = other.GetComponent<Rigidbody>();
        if(!myRB || myRB.isKinematic)
            return;
        // Turning off the collider makes the tear happen once. StartForce gets one entry per
        // cloth, in the same order LateUpdate reads it.
        GetComponent<Collider>().enabled=false;
        for (int i = 0; i < EnableCloth.Count; i++)
        {
            EnableCloth[i].enabled = true;
            StartForce.Add(EnableCloth[i].externalAcceleration);
            // The new acceleration is twice the body's velocity plus half the old value, converted
            // into the cloth's local space.
            if(myRB)
                EnableCloth[i].externalAcceleration = EnableCloth[i].transform.InverseTransformDirection(myRB.velocity*2 + EnableCloth[i].externalAcceleration*0.5f);
        }
        Audio_Manager.PlaySound(TearSound,transform.position);
        this.enabled = true;
    }
    private void LateUpdate()
    {
        done=true;
        for (int i = 0; i < EnableCloth.Count; i++)
        {
            
            if(PriteVan.CheckInRange(EnableCloth[i].externalAcceleration, StartForce[i], 0.1f))
                EnableCloth[i].externalAcceleration = StartForce[i];
            else
            {
                // Each frame closes a fraction Heaviness × timeScaled × 0.25 of the gap, which at
                // 0.1 and a time scale of 1 is 2.5%. A cloth within 0.1 of its start value snaps
                // to it.
                EnableCloth[i].externalAcceleration=Vector3.Lerp(EnableCloth[i].externalAcceleration,StartForce[i],Heaviness*Game_Manager.timeScaled*0.25f);
                done=false;
            }
                
        }
        if(!done)
            return;
        this.enabled = false;
    }
}
