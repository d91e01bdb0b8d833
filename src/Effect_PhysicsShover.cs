/*
 * Shoves any rigidbody that hits this object: it gets a fixed velocity along the first contact
 * normal, tilted upward, and is moved ahead by a quarter of that velocity. When this object has a
 * non-kinematic rigidbody, the other body also gains the collision's relative velocity scaled by
 * velocityMult.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;

public class Effect_PhysicsShover : MonoBehaviour
{
    public float fixedShoveAmount = 25, velocityMult = 1;

    Rigidbody myRigidbody;

	void Awake ()
    {
        myRigidbody = GetComponent<Rigidbody>();
	}

    private void OnCollisionEnter(Collision collision)
    {
        // Colliders without a rigidbody are ignored.
        if (!collision.rigidbody) { return; }
        
        collision.rigidbody.WakeUp();
        // The direction is not normalized: a normal of (1,0,0) with the default 25 gives (25,
        // 6.25, 0).
        collision.rigidbody.velocity = (collision.contacts[0].normal + Vector3.up * 0.25f) * fixedShoveAmount;
        collision.rigidbody.MovePosition(collision.rigidbody.position + (collision.rigidbody.velocity * 0.25f));

        Debug.DrawRay(collision.contacts[0].point, collision.contacts[0].normal * fixedShoveAmount, Color.yellow, 10);

        if (myRigidbody && !myRigidbody.isKinematic)
        {
            collision.rigidbody.velocity += collision.relativeVelocity * velocityMult;
            Debug.DrawRay(collision.contacts[0].point, collision.relativeVelocity * velocityMult, Color.yellow, 10);
        }
    }
}
