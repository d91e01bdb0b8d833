/*
 * On Awake, fills TargetRigidbody from this GameObject's Rigidbody unless one was assigned.
 */
using UnityEngine;

public class Actuator_PHYSICS : MonoBehaviour
{
    public Rigidbody TargetRigidbody;

    void Awake()
    {
        if (!TargetRigidbody)
            TargetRigidbody = GetComponent<Rigidbody>();
    }
}
