/*
 * Forwards any trigger or collision contact with a Character-tagged object that carries a
 * Target_Object to the linked vessel's SensedTarget.
 */
using UnityEngine;

public class DriverSensor : DriverAction
{
    void Update()
    {
        
    }
    private void OnTriggerEnter(Collider other)
    {
        CheckCollision(other);
    }

    private void OnCollisionEnter(Collision collision)
    {
        CheckCollision(collision.collider);
    }
    private void CheckCollision(Collider inCollider)
    {
        // Unity still sends collision callbacks to disabled components, which is why enabled is
        // checked.
        if (!enabled || !inCollider.CompareTag("Character")) { return; }

        Target_Object chr = inCollider.GetComponent<Target_Object>();
        if (!chr) { return; }

        if (LinkedVessel)
        {
            LinkedVessel.SensedTarget(chr);
        }
    }
}
