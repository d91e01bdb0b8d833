/*
 * Blends each tagged ragdoll part from its pose at the moment the component is added back to its
 * animated pose. Awake captures the local pose. LateUpdate runs after animation has written the
 * transform and mixes the captured and animated poses by a growing weight, until the weight nears
 * 1 or physics takes the body back.
 */
using UnityEngine;

public class RagdollEndAnimationBlender : Mobile_Object
{
    private Vector3 myLastPosition;
    private Quaternion myLastRotation;
    private float myTime;
    private float blendTime;
    public float blendRate;

    //Called before start...
#pragma warning disable IDE0051 // Remove unused private members
    private void Awake()
    {
        myTransform = transform;
        myRigidbody = GetComponent<Rigidbody>();
        myLastPosition = myTransform.localPosition;
        myLastRotation = myTransform.localRotation;
    }

    private void LateUpdate()
    {
        blendTime = Mathf.Min(blendTime + (blendRate * Game_Manager.timeScaled), 0.15f);
        // blendTime rises by blendRate up to a cap of 0.15, and myTime closes that fraction of its
        // gap to 1. At the default rate of 0.0444 and timeScaled 1, myTime goes 0.044, 0.129,
        // 0.245, and after that the gap shrinks by 15% per frame.
        myTime = Mathf.Lerp(myTime, 1, blendTime);
        if (myTime >= 0.99f || (myRigidbody && !myRigidbody.isKinematic))
        {
            Destroy(this);
            return;
        }

        myTransform.localPosition = Vector3.Lerp(myLastPosition, myTransform.localPosition, myTime);
        myTransform.localRotation = Quaternion.Slerp(myLastRotation, myTransform.localRotation, myTime);
    }
#pragma warning restore IDE0051 // Remove unused private members

    public static void ApplyAnimationBlender(Char_AnimController inAnimController)
    {
        ApplyAnimationBlender(inAnimController, 0.044444446f);
    }

    public static void ApplyAnimationBlender(Char_AnimController inAnimController, float inBlendRate)
    {
        RagdollEndAnimationBlender RagdollAccel;

        // Inactive children are included, but only rigidbodies tagged CharacterPart get a blender.
        Rigidbody[] AllChildren = inAnimController.myHips.GetComponentsInChildren<Rigidbody>(true);
        for (int i = 0; i < AllChildren.Length; i++)
        {
            if (AllChildren[i].gameObject.tag == "CharacterPart")
            {
                RagdollAccel = AllChildren[i].gameObject.AddComponent<RagdollEndAnimationBlender>();
                RagdollAccel.blendRate = inBlendRate;
            }
        }
    }
}
