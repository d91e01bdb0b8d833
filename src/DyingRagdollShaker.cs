/*
 * Shakes a dying combatant's ragdoll by applying torque impulses to chosen rigidbodies each frame
 * for a limited span of scaled time. ApplyDyingRagdollShaker adds the component, registers it in
 * the combatant's myRagdollShakers and sets its settings, and Start sizes the per-part arrays
 * before the first Update. Parts in parts_Rand get torque in a random direction, parts in
 * parts_Spin get torque around the world x axis, and force may decay once a third of the span has
 * passed. EndMe unregisters and removes the component, and ApplyElectrocution and ApplyBurning are
 * preset callers.
 */
using System.Collections.Generic;
using UnityEngine;

public class DyingRagdollShaker : MonoBehaviour
{
    private Combatant_Base myChar;

    private float currentForce;
    private float forceDiminish;
    private float frame_Start;
    private float frame_End;

    private Rigidbody[] parts_Rand;
    private Rigidbody[] parts_Spin;

    private Vector3[] vel_Rand;
    private Vector3[] vel_Spin;

    /// <summary>
    /// Runs before Start, so frame_Start and the velocity arrays are set later. The duration is
    /// added to the scaled scene time to give frame_End.
    /// </summary>
    public static void ApplyDyingRagdollShaker(
        Combatant_Base inDude,
        Rigidbody[] inParts_Rand,
        Rigidbody[] inParts_Spin,
        float shakeAmount,
        float duration,
        float inDiminish,
        float inRandom)
    {
        DyingRagdollShaker ContactForceShaker = inDude.gameObject.AddComponent<DyingRagdollShaker>();
        inDude.myRagdollShakers.Add(ContactForceShaker);
        ContactForceShaker.myChar = inDude;
        ContactForceShaker.currentForce = shakeAmount;
        ContactForceShaker.forceDiminish = inDiminish;
        ContactForceShaker.frame_End = Game_Manager.timeInSceneScaled + duration;
        ContactForceShaker.parts_Rand = inParts_Rand;
        ContactForceShaker.parts_Spin = inParts_Spin;
        ContactForceShaker.RandomAdjust = inRandom;
    }
    /// <summary>
    /// At 1 or above, ReturnChangeForce always re-rolls the direction on every frame.
    /// </summary>
    private float RandomAdjust = 1;

    private void Start()
    {
        frame_Start = Game_Manager.timeInSceneScaled;
        vel_Rand = new Vector3[parts_Rand.Length];
        vel_Spin = new Vector3[parts_Spin.Length];
    }

    private void Update()
    {
        if (!myChar || currentForce <= 0 || PriteVan.ScaledTimerFrameReached(frame_End))
        {
            EndMe();
            return;
        }

        for (int i = 0; i < parts_Rand.Length; i++)
        {
            if (parts_Rand[i] && !parts_Rand[i].isKinematic)
            {
                // A zero entry means no direction has been picked yet, so the first frame always
                // picks one. The magnitude grows less than linearly: ApplyElectrocution's force of
                // 4 gives (15*4)^0.75, about 21.6.
                if (vel_Rand[i] == Vector3.zero || ReturnChangeForce())
                {
                    vel_Rand[i] = PriteVan.randVect().normalized * Mathf.Pow(15 * currentForce, 3f / 4f);
                }
                parts_Rand[i].AddTorque(vel_Rand[i], ForceMode.Impulse);
            }
        }

        for (int i = 0; i < parts_Spin.Length; i++)
        {
            if (parts_Spin[i] && !parts_Spin[i].isKinematic)
            {
                if (vel_Spin[i] == Vector3.zero || ReturnChangeForce())
                {
                    // Burning's force of 3 gives (6.5*3)^0.75, about 9.3, around the world x axis.
                    vel_Spin[i] = Vector3.right * Mathf.Pow(6.5f * currentForce, 3f / 4f);
                }
                parts_Spin[i].AddTorque(vel_Spin[i], ForceMode.Impulse);
            }
        }

        // Decay is gated by the timer check on a third of the span measured from frame_Start,
        // which is 120 for Burning's 360. MoveTowards lowers the force by forceDiminish per scaled
        // step and stops at zero, and zero force ends the shaker on the next Update.
        if (forceDiminish > 0 && PriteVan.ScaledTimerFrameReached(frame_Start, (frame_End - frame_Start) / 3f))
        {
            currentForce = Mathf.MoveTowards(currentForce, 0, forceDiminish * Game_Manager.timeScaled);
        }
    }

    private bool ReturnChangeForce()
    {
        // Below 1, RandomAdjust acts as a chance per frame scaled by time; for example, Burning's
        // 0.3 at timeScaled 1 gives RandomChance(0.3).
        return RandomAdjust >= 1 || PriteVan.RandomChance(RandomAdjust * Game_Manager.timeScaled);
    }

    private void EndMe()
    {
        if (myChar)
        {
            myChar.myRagdollShakers.Remove(this);
        }
        Destroy(this);
    }

    public static void ApplyElectrocution(Combatant_Base inDude)
    {
        ApplyDyingRagdollShaker(inDude, new Rigidbody[5] { inDude.myAnimator_Character.CoreParts[1], inDude.myAnimator_Character.InvisParts[0], inDude.myAnimator_Character.InvisParts[2], inDude.myAnimator_Character.InvisParts[4], inDude.myAnimator_Character.InvisParts[6] }, new Rigidbody[0], 4, 120f, 0, 1);
    }

    public static void ApplyBurning(Combatant_Base inDude)
    {
        ApplyDyingRagdollShaker(inDude, new Rigidbody[2] { inDude.myAnimator_Character.InvisParts[6], inDude.myAnimator_Character.InvisParts[4] }, new Rigidbody[4] { inDude.myAnimator_Character.CoreParts[0], inDude.myAnimator_Character.CoreParts[1], inDude.myAnimator_Character.CoreParts[2], inDude.myAnimator_Character.CoreParts[3] }, 3, 360f, 0.01f, 0.3f);
    }
}
