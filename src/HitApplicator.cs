/*
 * Defers a combatant's hit reaction to LateUpdate. AssignHitApplicator adds the component once per
 * combatant and re-enables it. LateUpdate then resolves the stored myHitResult a single time, logs
 * any exception with context, and clears the result.
 */
using System;
using UnityEngine;

public class HitApplicator : MonoBehaviour
{
    Combatant_Base myChar;

    public Combat_CharacterHit.HitResult myHitResult;

    public static void AssignHitApplicator(Combatant_Base inTarget)
    {
        if (!inTarget.myHitApplicator)
        {
            inTarget.myHitApplicator = inTarget.gameObject.AddComponent<HitApplicator>();
            inTarget.myHitApplicator.myChar = inTarget;
        }
        inTarget.myHitApplicator.enabled = true;
    }

    void LateUpdate()
    {
        // The component disables itself before resolving, so it runs once per enable even if
        // ResolveHitReaction throws.
        enabled = false;
        try
        { Combat_CharacterHit.ResolveHitReaction(myChar, myHitResult); }
        catch (Exception e)
        {
            Debug.LogError(" ERROR: HitApplicator Failed during ResolveHitReaction() on frame " + Time.frameCount + " for " + (myChar ? myChar.name : "EMPTY") +
                    "\n " + (myHitResult == null ? "NO HIT RESULT" : myHitResult.totalDamage_Unaltered + " total damage") +
                    "\n " + (myChar == null ? "NO CHARACTER/OWNER" : myChar.timesHitMelee_BeforeAngry + " times") +
                    "\n " + e);
        }
        // The result is cleared even after a failure, so the same hit is never resolved twice.
        myHitResult = null;
    }
}
