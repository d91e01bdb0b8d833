/*
 * Keeps a door's blocking colliders in step with its animator. AdjustColliders disables the
 * Obstacle-layer colliders while ToggleMe is true and enables them when it is false. Start must
 * cache the colliders and animator before it is called.
 */
using UnityEngine;

public class Interactive_DoorCollider : MonoBehaviour
{
    private Collider[] allColliders;
    private Animator myAnimator;

    private void Start()
    {
        allColliders = gameObject.GetComponents<Collider>();
        myAnimator = gameObject.GetComponent<Animator>();
    }

    public void AdjustColliders()
    {
        for (int i = 0; i < allColliders.Length; i++)
            if (allColliders[i].gameObject.layer == LayerMask.NameToLayer("Obstacle"))
                allColliders[i].enabled = !myAnimator.GetBool("ToggleMe");
    }
}
