/*
 * Pushes non-trigger rigidbodies inside the trigger each physics step with a velocity change, plus
 * a constant spin.
 */
using UnityEngine;

public class Zone_EffectArea : MonoBehaviour
{
    private float myMagnitude;

    public Vector3 ApplyVelocity = Vector3.zero;
    public Vector3 ApplyRotation = Vector3.zero;

    Combatant_Base dude;
    Rigidbody rb;

    void Start()
    {
        // The push is scaled by 4 once, here; calling Start again would scale it again.
        ApplyVelocity *= 4;
        myMagnitude = ApplyVelocity.magnitude;
    }

    private void OnTriggerStay(Collider inCollider)
    {
        if (inCollider.isTrigger)
        {
            return;
        }

        rb = inCollider.GetComponent<Rigidbody>();
        if (!rb || rb.constraints == RigidbodyConstraints.FreezeAll)
        {
            return;
        }

        // Strength falls from 1 at rest to 0 at the push speed and goes negative above it.
        float strength = myMagnitude > 0 ? 1 - (rb.velocity.magnitude / myMagnitude) : 1;
        float dot = Vector3.Dot(rb.velocity, ApplyVelocity);
        // Lerp clamps dot to 0..1, so a body moving against the push gets the full push. With push
        // (0,0,4) and velocity (0,0,2), strength is 0.5 and dot is 8, so the push is (0,0,2).
        Vector3 adjustedMove = Vector3.Lerp(ApplyVelocity, ApplyVelocity * strength, dot);
        // Compares the whole constraint value, so a partial freeze still receives force.
        if (rb.constraints != RigidbodyConstraints.FreezePosition)
        {
            rb.AddForce(adjustedMove, ForceMode.VelocityChange);
        }
        if (rb.constraints != RigidbodyConstraints.FreezeRotation)
        {
            rb.AddTorque(ApplyRotation, ForceMode.VelocityChange);
        }

    }
}
