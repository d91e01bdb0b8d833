/*
 * At Start, plays state hash 0 on layer 0 from normalized time TimelineStart, or from a random
 * point when it is 0.
 */
using UnityEngine;

public class Effect_Animator_RandomTimeStart : MonoBehaviour
{
    public Animator myAnimator;
    [Header("0 means Random")]
    [Range(0f,1f)]
    public float TimelineStart;

    // Use this for initialization
    void Start()
    {
        if (!myAnimator)
        {
            myAnimator = GetComponent<Animator>();
        }
        myAnimator.Play(0, 0, (TimelineStart == 0) ? Random.Range(0f, 1f) : TimelineStart);
    }
}
