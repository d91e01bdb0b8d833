/*
 * Watches a ragdoll and calls PutMeToSleep on its animator once the ragdoll has come to rest.
 * ApplySleepRegulator fills allMovingParts with CoreParts[1] and DigitParts[0] to [3], and Update
 * reads exactly these five entries, so both arrays must be at least that long. The component
 * removes itself when the animator or head is gone or AmRagdollJoints returns false.
 */
using System.Collections.Generic;
using UnityEngine;

public class SleepRegulator : MonoBehaviour
{
    Char_AnimController myAnimator;
    List<Rigidbody> allMovingParts;

    private void Update()
    {
        if (!myAnimator ||
            !myAnimator.myHead ||
            !myAnimator.AmRagdollJoints())
        {
            Destroy(this);
            return;
        }

        // The physics sleep state of the first body gates the check. After that, the summed
        // squared linear speed must be under 2 and the summed squared angular speed under 4 times
        // timeScaled, so the angular limit tightens when scaled time runs slower.
        if (allMovingParts[0].IsSleeping())
        {
            if (allMovingParts[0].velocity.sqrMagnitude +
                allMovingParts[1].velocity.sqrMagnitude +
                allMovingParts[2].velocity.sqrMagnitude +
                allMovingParts[3].velocity.sqrMagnitude +
                allMovingParts[4].velocity.sqrMagnitude < 2)
            {
                if (allMovingParts[0].angularVelocity.sqrMagnitude +
                    allMovingParts[1].angularVelocity.sqrMagnitude +
                    allMovingParts[2].angularVelocity.sqrMagnitude +
                    allMovingParts[3].angularVelocity.sqrMagnitude +
                    allMovingParts[4].angularVelocity.sqrMagnitude < (4 * Game_Manager.timeScaled))
                {
                    myAnimator.PutMeToSleep();
                }
            }
        }
    }

    public static void ApplySleepRegulator(Combatant_Base inChar)
    {
        SleepRegulator SleepReg = inChar.gameObject.AddComponent<SleepRegulator>();
        SleepReg.allMovingParts = new List<Rigidbody>();
        SleepReg.myAnimator = inChar.myAnimator_Character;
        SleepReg.allMovingParts.Add(inChar.myAnimator_Character.CoreParts[1]);
        SleepReg.allMovingParts.Add(inChar.myAnimator_Character.DigitParts[0]);
        SleepReg.allMovingParts.Add(inChar.myAnimator_Character.DigitParts[1]);
        SleepReg.allMovingParts.Add(inChar.myAnimator_Character.DigitParts[2]);
        SleepReg.allMovingParts.Add(inChar.myAnimator_Character.DigitParts[3]);
    }
}
