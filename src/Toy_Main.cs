/*
 * A physics toy that may start asleep and plays a throttled impact sound on hard collisions. It
 * also offers static helpers for hitting or nudging any rigidbody.
 */
using UnityEngine;
using FMODUnity;

using static UnityEngine.Mathf;

public class Toy_Main : Mobile_Object
{
    [EventRef] public string ImpactSound;
    public bool StartAsleep = true;

    private float lastFrame_PlaySound = 10; // start high so you can't play collision sound coming into room

    private void Start()
    {
        Init_MobileObject();

        if(myRigidbody && StartAsleep)
        {
            myRigidbody.Sleep(); // must go AFTER rb initializes by birthing in the room
        }
    }

    private void Update()
    {
        // movement is physics-based for most objects
    }

    public static void ApplyRigidbodyHit(Rigidbody inRB, Vector3 inForce, Vector3 inPoint)
    {
        inRB.maxAngularVelocity = 25;
        // Keeps a quarter of the raw force and three quarters of the force divided by mass, since
        // VelocityChange ignores mass. With mass 4 and force 8 this gives 2 + 1.5 = 3.5.
        inForce = Vector3.Lerp(inForce,inForce/inRB.mass,0.75f);
        // Velocity = Force / Mass × Time of Impact.
        inRB.AddForceAtPosition(inForce, inPoint, ForceMode.VelocityChange);
        // Spins the body around the horizontal axis perpendicular to the force, scaled by a random
        // factor between -5 and 5.
        inRB.AddTorque(-Vector3.Cross(inForce,Vector3.up)*PriteVan.randNum(-5,5),ForceMode.VelocityChange);
    }
    public static void ApplyRagdollNudgeToToy(Rigidbody inRB, Vector3 inForce, Vector3 inPoint)
    {
        // Only a body that is exactly still gets nudged. The impulse is 2.5% of the force plus a
        // small upward lift.
        if(inRB.velocity != Vector3.zero)
            return;
        inRB.maxAngularVelocity = 25;
        inRB.AddForceAtPosition(inForce*0.025f + Vector3.up*0.25f, inPoint, ForceMode.Impulse);
    }
    private void OnCollisionEnter (Collision collision)
    {
        if((bool)myRigidbody && PriteVan.RealTimerFrameReached(lastFrame_PlaySound,15))
        {
            // The sound needs a squared relative speed above 30, about 5.5 units per second.
            // Volume scales with it: 100 gives 0.4, and 250 or more gives full volume.
            if(collision.relativeVelocity.sqrMagnitude>30
            && !myRigidbody.isKinematic)
            {
                Audio_Manager.PlaySound(ImpactSound,collision.contacts[0].point, Clamp01(collision.relativeVelocity.sqrMagnitude/250f));
                lastFrame_PlaySound = Game_Manager.timeInSceneReal;
            }
        }
        
    }
}
