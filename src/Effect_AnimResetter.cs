/*
 * On its first LateUpdate, moves ObjectToHide 5000 units up, then disables and removes this
 * component so it acts once.
 */
using UnityEngine;

public class Effect_AnimResetter : MonoBehaviour
{
    [Header("Add to any animator being activated by another animation, so it resets his start animation and doesn't do one frame of T-pose")]
    public Animator myAnim;
    public Transform ObjectToHide;

    void LateUpdate()
    {
        ObjectToHide.position += Vector3.up * 5000f;
        enabled = false;
        Destroy(this);
    }
}
