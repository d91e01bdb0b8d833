/*
 * Pushes a living character's ragdoll parts around with randomly chosen accelerations on each
 * physics step. ApplyLivingRagdollAccelerator adds one component per RotateParts and MoveParts
 * entry and registers each one in the controller's allRagdollAccels list.
 * RemoveLivingRagdollAccelerator destroys them and clears that list. Each component also removes
 * itself once its character is killed or its rigidbody becomes kinematic.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LivingRagdollAccelerator : Mobile_Object
{
    private Combatant_Base myChar;

    private Vector3 ragdollRandomAccel_Rotate;
    private Vector3 ragdollRandomAccel_Move;

    private float rotateMult;
    private float moveMult;
    private float timeMult = 0.05f;
    private float randomReposition = 0.05f;

    private void Awake()
    {
        myRigidbody = GetComponent<Rigidbody>();
    }

    private void FixedUpdate()
    {
        if (!myChar || !myRigidbody || myRigidbody.isKinematic || myChar.HaveRunKillMe)
        {
            if (myChar)
            {
                myChar.myAnimator_Character.allRagdollAccels.Remove(this);
            }
            Destroy(this);
            return;
        }

        // A direction is picked again when it is unset, or with chance randomReposition on any
        // step.
        if (ragdollRandomAccel_Rotate == Vector3.zero || PriteVan.RandomChance(randomReposition))
        {
            ragdollRandomAccel_Rotate = PriteVan.randVect(10).normalized * 150;
        }
        if (ragdollRandomAccel_Move == Vector3.zero || PriteVan.RandomChance(randomReposition))
        {
            ragdollRandomAccel_Move = PriteVan.randVect(10).normalized * 100;
            // Clamping y to at least 10 makes every move push lean upward.
            ragdollRandomAccel_Move.y = Mathf.Max(10, ragdollRandomAccel_Move.y);
        }

        // Rotate parts keep moveMult at 0 and move parts keep rotateMult at 0, so each part gets
        // only torque or only force. With timeMult at 1.5, the torque reaches 150*8*1.5 = 1800
        // times rotateMult.
        myRigidbody.AddTorque(ragdollRandomAccel_Rotate * rotateMult * timeMult * 8, ForceMode.Acceleration);
        myRigidbody.AddForce(ragdollRandomAccel_Move * moveMult * timeMult * 4, ForceMode.Acceleration);

        // timeMult ramps toward 1.5 only while the part is slow (squared speed under 2) and drops
        // to 0 once it is fast, so pushes build up while the part is still and cut out as soon as
        // it moves. Starting from 0 at timeScaled 1, the ramp takes 300 steps.
        if (!myRigidbody || myRigidbody.velocity.sqrMagnitude < 2)
        {
            timeMult = Mathf.MoveTowards(timeMult, 1.5f, 0.005f * Game_Manager.timeScaled);
        }
        else
        {
            timeMult = 0;
        }
    }

    public static void ApplyLivingRagdollAccelerator(Char_AnimController inAnimController, Vector3 AgitationMultipliers)
    {
        // Any accelerator already registered blocks a second set, so repeated calls do not stack.
        if (inAnimController.allRagdollAccels.Count > 0)
        {
            return;
        }

        LivingRagdollAccelerator RagdollAccel;

        for (int i = 0; i < inAnimController.RotateParts.Length; i++)
        {
            RagdollAccel = inAnimController.RotateParts[i].gameObject.AddComponent<LivingRagdollAccelerator>();
            inAnimController.allRagdollAccels.Add(RagdollAccel);

            // AgitationMultipliers is read by index: x scales the push, y is the starting timeMult
            // and z is the chance of picking a new direction.
            RagdollAccel.rotateMult = AgitationMultipliers[0];
            RagdollAccel.timeMult = AgitationMultipliers[1];
            RagdollAccel.randomReposition = AgitationMultipliers[2];

            RagdollAccel.myChar = inAnimController.myCombatant;
        }

        for (int i = 0; i < inAnimController.MoveParts.Length; i++)
        {
            RagdollAccel = inAnimController.MoveParts[i].gameObject.AddComponent<LivingRagdollAccelerator>();
            inAnimController.allRagdollAccels.Add(RagdollAccel);

            RagdollAccel.moveMult = AgitationMultipliers[0];
            RagdollAccel.timeMult = AgitationMultipliers[1];
            RagdollAccel.randomReposition = AgitationMultipliers[2];

            RagdollAccel.myChar = inAnimController.myCombatant;
        }
    }

    public static void RemoveLivingRagdollAccelerator(Char_AnimController inAnimController)
    {
        if (inAnimController.allRagdollAccels.Count <= 0)
        {
            return;
        }

        foreach (LivingRagdollAccelerator rla in inAnimController.allRagdollAccels)
        {
            if (rla != null)
            {
                Destroy(rla);
            }
        }
        inAnimController.allRagdollAccels.Clear();
    }
}
