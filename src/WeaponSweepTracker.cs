/*
 * Tracks one melee swing per attacker hand as a component on the attacker. On each RunSweeps call
 * it sphere-casts the band between the blade's previous and current pose, and applies damage,
 * knockback and wall hits to whatever it crosses. NewSweep creates or restarts a tracker and fixes
 * its damage, knockback, layer and radius settings. RunSweep ends the tracker once the weapon, the
 * owner's state or the swing flag changes. lastStartPoint and lastDir carry the blade pose between
 * sweeps, and TargetsHit stops repeat hits within a sweep.
 */
using System.Collections.Generic;
using UnityEngine;

public class WeaponSweepTracker : MonoBehaviour
{
    public List<Transform> TargetsHit = new List<Transform>();
    Target_Object myOwner;
    Weapon_Stats myWeapon;
    StateList lockedState;
    Vector3 lastDir, lastStartPoint;
    Vector3 lastMeleePointPos = Vector3.one * 9999;
    static readonly float sphereTestRadius = 0.5f;
    float thisRadius;
    List<RaycastHit> allHits = new List<RaycastHit>();
    Vector3[] defaultPoints = new Vector3[2];
    Vector3[] defaultDirs = new Vector3[2];
    public int myHand;

    DamageSource mySource;
    float myDmgMod, myKnockbackMod;
    bool amPowerAttack, hitsAreGrazes, canHitTerrain, endIfSweepGoesShort;
    int layerMask;

    public bool AdoptMeleeTarget = false;
    HitData myHitData;
    bool skippedFirstCheck;

    float frame_Started;

    /// <summary>
    /// If this hand already has a tracker, only its hit list is cleared, so targets can be hit
    /// again. Otherwise a new component is added and registered in mySweeps.
    /// </summary>
    public static void NewSweep(Target_Object inAttacker, int inHand, bool inPowerAttack, bool endIfSweepShort)
    {
        if (ResetSweep(inAttacker, inHand))
            return;
        WeaponSweepTracker newTracker = inAttacker.gameObject.AddComponent<WeaponSweepTracker>();
        inAttacker.mySweeps.Add(newTracker);

        newTracker.frame_Started = Game_Manager.timeInSceneScaled;
        newTracker.myOwner = inAttacker;
        newTracker.myWeapon = inAttacker.ReturnUsedWeapon(inHand);
        newTracker.myHand = inHand;
        newTracker.lockedState = inAttacker.myState;

        newTracker.amPowerAttack = inPowerAttack;
        newTracker.canHitTerrain = inPowerAttack || newTracker.myWeapon.Trait_AmHuge;
        newTracker.endIfSweepGoesShort = endIfSweepShort;
        // Hits graze unless the attack is a power attack, the weapon is huge, or the weapon is a
        // slashing melee weapon used with the FollowThrough skill.
        newTracker.hitsAreGrazes = !inPowerAttack && !newTracker.myWeapon.Trait_AmHuge && (newTracker.myWeapon.MeleeDamageType != DamageType.Slashing || newTracker.myWeapon.WeaponCategory != WeaponCategories.Melee || !inAttacker.HaveSkill(SkillsList.FollowThrough));
        // Only a non-power attack by an attacker with no melee target may adopt the first
        // character it hits as that target.
        newTracker.AdoptMeleeTarget = !inPowerAttack && !inAttacker.myMeleeTarget;


        newTracker.mySource = newTracker.myWeapon.WeaponCategory == WeaponCategories.Melee ? DamageSource.Melee : DamageSource.Ranged;
        // Grazes imply a non-power attack, so the value is 1 for normal swings. Power attacks get
        // 2 with slashing weapons and 1.5 otherwise.
        newTracker.myDmgMod = newTracker.hitsAreGrazes || !inPowerAttack ? 1 : newTracker.myWeapon.MeleeDamageType == DamageType.Slashing ? 2 : 1.5f;
        // Sweep-ragdoll weapons get 999, blunt weapons 2 and all others 0.25.
        newTracker.myKnockbackMod = newTracker.myWeapon.Trait_SweepRagdolls ? 999 : (newTracker.myWeapon.MeleeDamageType == DamageType.Blunt) ? 2 : 0.25f;
        // One hit data object is reused for every target. ApplyHits overwrites its location and
        // direction, and changes its base damage only temporarily.
        newTracker.myHitData = Combat_Manager.GenerateHitData_H2H(newTracker.myOwner, Vector3.zero, newTracker.myDmgMod, newTracker.mySource, newTracker.myWeapon, !newTracker.hitsAreGrazes);
        newTracker.myHitData.myRangeMod = 0;


        newTracker.layerMask = (1 << LayerMask.NameToLayer("CharacterHits")) | (1 << LayerMask.NameToLayer("Obstacle")) | (1 << LayerMask.NameToLayer("TerrainObstacle"));
        if (newTracker.canHitTerrain)
            newTracker.layerMask = newTracker.layerMask | Cam_Main.bulletPathLayer;

        // A SweepWidth of 2 gives a 1.0 radius.
        newTracker.thisRadius = sphereTestRadius * newTracker.myWeapon.SweepWidth;
        newTracker.lastStartPoint = newTracker.GetStartPoint();
        newTracker.lastDir = newTracker.GetTestDir();

        inAttacker.inMeleeSwing = true;
    }
    public static bool ResetSweep(Target_Object inCombatant, int inHand)
    {
        for (int i = 0; i < inCombatant.mySweeps.Count; i++)
        {
            if (inCombatant.mySweeps[i].myHand == inHand)
            {
                inCombatant.mySweeps[i].TargetsHit.Clear();
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Walks backwards because EndMe removes each tracker from mySweeps.
    /// </summary>
    public static void EndSweep(Target_Object inCombatant)
    {
        for (int i = inCombatant.mySweeps.Count - 1; i >= 0; i--)
        {
            inCombatant.mySweeps[i].EndMe();
        }
    }
    public static void EndSweep(Target_Object inCombatant, int inHand)
    {
        for (int i = 0; i < inCombatant.mySweeps.Count; i++)
        {
            if (inCombatant.mySweeps[i].myHand == inHand)
                inCombatant.mySweeps[i].EndMe();
        }
    }
    public void EndMe()
    {
        myOwner?.mySweeps.Remove(this);
        Destroy(this);
    }
    public static void DisableFindMeleeTarget(Target_Object inCombatant, int inHand)
    {
        for (int i = 0; i < inCombatant.mySweeps.Count; i++)
        {
            if (inCombatant.mySweeps[i].myHand == inHand)
                inCombatant.mySweeps[i].AdoptMeleeTarget = false;
        }
    }
    public static void RunSweeps(Target_Object inUser)
    {
        for (int i = 0; i < inUser.mySweeps.Count; i++)
            inUser.mySweeps[i].RunSweep();
    }
    void RunSweep()
    {
        // Ends the sweep when any of these holds: the owner or weapon is gone, a combatant owner's
        // weapon is not linked-held, the weapon changed owner, the owner left the state the swing
        // began in, or the swing flag is off.
        if (!myOwner || myWeapon == null || ((!myWeapon.LinkedHeld && myOwner.myType_Combatant) || (myWeapon.Owner != myOwner || myOwner.myState != lockedState || !myOwner.inMeleeSwing)))
        {
            EndMe();
            return;
        }

        if (SweepIsValid())
        {
            ApplyHits(ReturnValidHits());
        }
    }
    /// <summary>
    /// The first call after creation never sweeps. Later a frame is also skipped when CheckInBox
    /// passes for the blade tip against its last position, using a size that shrinks as melee speed
    /// rises and grows with time scale. With endIfSweepGoesShort set, such a stall ends the sweep
    /// once RealTimerFrameReached(frame_Started, 6) holds.
    /// </summary>
    bool SweepIsValid()
    {
        if (!skippedFirstCheck)
        {
            skippedFirstCheck = true;
            return false;
        }
        if (PriteVan.CheckInBox(myWeapon.Return_MeleeEnd().position, lastMeleePointPos, (0.75f/myOwner.myAnimator.meleeSpeed) * Game_Manager.timeScaled))
        {
            if (endIfSweepGoesShort && PriteVan.RealTimerFrameReached(frame_Started, 6))
            {
                EndMe();
                return false;
            }
            lastMeleePointPos = myWeapon.Return_MeleeEnd().position;
            return false;
        }
        lastMeleePointPos = myWeapon.Return_MeleeEnd().position;
        return true;
    }
    List<RaycastHit> ReturnValidHits()
    {
        allHits.Clear();
        Vector3 Point_Start = GetStartPoint();
        Vector3 Dir_Start = GetTestDir();

        // A sharply turning, fast swing is split into intermediate blade poses, so the cast band
        // follows the arc rather than a straight chord.
        GetMedianPoints(Point_Start, lastStartPoint, Dir_Start, lastDir, out Vector3[] checkPoints, out Vector3[] checkDirs);

        for (int i = 0; i < checkPoints.Length - 1; i++)
        {
            Debug.DrawRay(checkPoints[i], Vector3.up * 0.25f, Color.red + Color.blue * 0.7f, 1);

            Vector3 checkPoint = checkPoints[i];
            Vector3 checkPoint_Next = checkPoints[i + 1];
            Vector3 checkDir = checkDirs[i];
            Vector3 checkDir_Next = checkDirs[i + 1];


            float wep = 0;
            Color doColor = checkPoints.Length > 2 ? Color.green : Color.blue;
            // Casts run from a point on each pose to the matching point on the next pose, stepping
            // from the start point toward the grip by one sphere diameter. Example: with length
            // 1.5 and radius 0.5, casts run at offsets 0 and 1.0. The step then clamps to 1.5,
            // which ends the loop.
            while (wep < myWeapon.Length_Melee)
            {
                checkPoint = checkPoints[i] + checkDir * wep;
                checkPoint_Next = checkPoints[i + 1] + checkDir_Next * wep;

                float hitDistance = (checkPoint_Next - checkPoint).magnitude;
                allHits.AddRange(Physics.SphereCastAll(checkPoint, thisRadius, (checkPoint_Next - checkPoint), hitDistance, layerMask));

                Debug.DrawRay(checkPoint, (checkPoint_Next - checkPoint), Color.Lerp(Color.red + doColor, doColor, wep / myWeapon.Length_Melee), 2f);
                wep = Mathf.Min(myWeapon.Length_Melee, wep + thisRadius * 2);
            }
        }

        // Unity reports a zero point for colliders that already overlap the sphere where a cast
        // begins, and those hits are dropped here.
        allHits.RemoveAll(o => o.point == Vector3.zero);

        // The pose is stored after casting, so the next sweep starts where this one ended.
        // swingDir feeds knockback direction.
        swingDir = (Point_Start - lastStartPoint);
        lastDir = Dir_Start;
        lastStartPoint = Point_Start;
        return allHits;
    }
    /// <summary>
    /// The start point sits one radius in from the blade tip toward the grip, and the test
    /// direction points from tip to grip.
    /// </summary>
    Vector3 GetStartPoint()
    {
        return myWeapon.Return_MeleeEnd().position + (myWeapon.Return_MeleeGrip().position - myWeapon.Return_MeleeEnd().position).normalized * thisRadius;
    }
    Vector3 GetTestDir()
    {
        return (myWeapon.Return_MeleeGrip().position - myWeapon.Return_MeleeEnd().position).normalized;
    }
    void GetMedianPoints(Vector3 inPoint_Start, Vector3 inPoint_Last, Vector3 inDir_Start, Vector3 inDir_Last, out Vector3[] checkPoints, out Vector3[] checkDirs)
    {
        float searchAngle = Vector3.Angle(inDir_Last, inDir_Start);

        // Turns under 20 degrees use no midpoints. Otherwise there is one midpoint per 2 units of
        // travel beyond the first unit, so 6 units give floor(5/2) = 2.
        int midPointCount = searchAngle < 20 ? 0 : (Mathf.FloorToInt(((inPoint_Start - inPoint_Last).magnitude-1) / 2));

        if (midPointCount<=0)
        {
            defaultPoints[0] = inPoint_Last;
            defaultPoints[1] = inPoint_Start;
            checkPoints = defaultPoints;

            defaultDirs[0] = inDir_Last;
            defaultDirs[1] = inDir_Start;
            checkDirs = defaultDirs;

            return;
        }


        checkPoints = new Vector3[2 + midPointCount];
        checkPoints[0] = inPoint_Last;
        checkPoints[checkPoints.Length - 1] = inPoint_Start;
        checkDirs = new Vector3[2 + midPointCount];
        checkDirs[0] = inDir_Last;
        checkDirs[checkDirs.Length - 1] = inDir_Start;

        Debug.DrawRay(myOwner.Position + Vector3.down * 2, -inDir_Last * 10, Color.green,1f);
        Debug.DrawRay(myOwner.Position + Vector3.down * 2, -inDir_Start * 10, Color.green,1f);

        // Example: a 45° turn with 2 midpoints gives t of 1/3 and 2/3, with directions turned 15°
        // and 30°. Each interpolated point is shifted 0.5 units opposite its direction, away from
        // the grip.
        for (int i = 1; i < checkPoints.Length - 1; i++)
        {
            float t = i / ((float)(checkPoints.Length - 1));
            checkDirs[i] = Vector3.RotateTowards(inDir_Last, inDir_Start, searchAngle * Mathf.Deg2Rad * t, 999);
            Debug.DrawRay(myOwner.Position + Vector3.down * 2, -checkDirs[i] * 10, Color.yellow, 1f);

            checkPoints[i] = Vector3.Lerp(inPoint_Last, inPoint_Start, t);
            checkPoints[i] -= checkDirs[i] * (searchAngle/90);
        }
    }
    Vector3 swingDir;
    int wallHitBuffer;
    public void ApplyHits(List<RaycastHit> myHits)
    {
        if (myHits.Count == 0)
            return;

        // Auto-type owners keep the buffer far above zero. For other owners it counts down once
        // per call that has hits, and it resets to 3 after a successful wall hit. ApplyWallHit's
        // seventh argument is true only at zero.
        if(myOwner.myType_Auto)
        {
            wallHitBuffer = 999;
        }
        else if(wallHitBuffer>0)
        {
            wallHitBuffer--;
        }
        for (int i = 0; i < myHits.Count; i++)
        {
            if (myHits[i].point == Vector3.zero)
                continue;
            if (TargetsHit.Contains(myHits[i].transform))
                continue;

            if (myHits[i].collider.tag == "CharacterPart")
            {
                PartLogger targetPart = myHits[i].collider.GetComponent<PartLogger>();

                // Skips non-vital parts, the owner's own parts and its current melee target's
                // parts. It also skips friendly targets, except when the owner is stunned or the
                // weapon is too hefty to wield, and characters this sweep already hit.
                if (!targetPart.AmVital ||
                    (targetPart.myOwner == myOwner ||
                    targetPart.myOwner == myOwner.myMeleeTarget) ||
                    ((lockedState != StateList.Stun && !myWeapon.Trait_TooHeftyToWield) && !Combat_Manager.TargetCanBeHitByAttacker(myOwner.myFaction,targetPart.myOwner))|| //Friendly Fire Check, ignored while stunned
                    TargetAlreadyHit(targetPart.myOwner))
                    continue;

                if(!Combat_Manager.CanSeeMeleeTarget(myOwner, targetPart.myOwner, Combat_Manager.DefaultSeeLayer, targetPart.myTransform.position))
                    continue;

                // The first eligible character becomes the melee target. If the hit lies within
                // about 41 degrees of the owner's facing (dot above 0.75), no damage is applied,
                // and the melee-target check above skips that character from then on.
                if (AdoptMeleeTarget && !myOwner.myMeleeTarget)
                {
                    myOwner.myMeleeTarget = targetPart.myOwner;
                    AdoptMeleeTarget = false;
                    if (Vector3.Dot(myOwner.myTransform.forward, PriteVan.ReturnVectorNoY(myHits[i].point - myOwner.ReturnAimPoint_Default().position).normalized) > 0.75f)
                        continue;
                }

                myHitData.myHitLocation = myHits[i].point;
                myHitData.myDir = lastDir;


                // Grazes halve the base damage for anyone other than the melee target, so 20
                // becomes 10. The stored value is restored afterwards for the next target.
                float tempDmg = myHitData.myDamageBase;
                if (hitsAreGrazes && targetPart.myOwner != myOwner.myMeleeTarget)
                {
                    myHitData.myDamageBase = myHitData.myDamageBase / 2;
                }
                if (Combat_CharacterHit.HitPart(targetPart, myHitData))
                {
                    if (amPowerAttack || myWeapon.Trait_SweepRagdolls)
                    {
                        // Knockback requires a character whose hit was not blocked and dealt
                        // damage. Its direction blends blade and swing with the line to the
                        // target, then lifts by scale minus one, so an owner scaled 1.5 adds 0.5
                        // up.
                        if (targetPart.myType_Char && myHitData.myHitResult.myFinalSeverity != Combat_CharacterHit.HitSeverity.Blocked && myHitData.myHitResult.totalDamage > 0)
                        {
                            Vector3 dir = lastDir + swingDir;
                            dir = Vector3.Lerp(dir, targetPart.myOwner.Position - myOwner.Position,0.5f);
                            dir.Normalize();
                            dir += Vector3.up * (myOwner.MyScale - 1);

                            Combat_Manager.CalculateAndApplyKnockback(myOwner, targetPart.myOwner, dir, myKnockbackMod, 0, 1.2f, Vector3.up* 0.25f);
                            if (targetPart.myOwner.amRagdoll)
                                Game_Manager.SlowMo_SinglePlayerOnly(0.1f, 0.95f, 1, targetPart.myOwner, null);
                        }
                    }

                    Combat_Manager.Melee_PostHit(myWeapon, myOwner, targetPart.myOwner, myHand, myHitData);
                }
                myHitData.myDamageBase = tempDmg;
                // The character is marked whether or not HitPart succeeded, which limits it to one
                // attempt per sweep.
                TargetsHit.Add(targetPart.myOwner.myTransform);
            }
            else if (canHitTerrain || myHits[i].collider.tag == "AttackableObject")
            {
                // Non-terrain objects are hit once per sweep. Terrain struck by too-hefty or huge
                // weapons shakes the camera by twice the melee damage and is never marked, so
                // later frames can strike it again.
                if (LayerMask.LayerToName(myHits[i].collider.gameObject.layer) != "Terrain")
                {
                    TargetsHit.Add(myHits[i].transform);
                }
                else
                {
                    if (myWeapon.Trait_TooHeftyToWield || myWeapon.Trait_AmHuge)
                    {
                        Cam_Main.CamShake(myWeapon.MeleeDamage * 2, myHits[i].point);
                    }
                    else { TargetsHit.Add(myHits[i].transform); }
                }

                if (Combat_Manager.ApplyWallHit(myHits[i], myOwner, myWeapon, mySource, true, 2, wallHitBuffer == 0, true))
                    wallHitBuffer = 3;

            }
            Debug.DrawRay(myHits[i].point, Vector3.up, Color.blue + Color.white * 0.5f, 2);
        }

    }
    /// <summary>
    /// Marks the object as hit on every sweep of the attacker that uses this weapon, so those
    /// sweeps skip it.
    /// </summary>
    public static void HitTarget(Target_Object inAttacker, World_Object inObj, Weapon_Stats inWeapon)
    {
        HitTarget(inAttacker, inObj.myTransform, inWeapon);
    }
    public static void HitTarget(Target_Object inAttacker, Transform inObj, Weapon_Stats inWeapon)
    {
        for (int i = 0; i < inAttacker.mySweeps.Count; i++)
        {
            if (inWeapon == inAttacker.mySweeps[i].myWeapon)
                inAttacker.mySweeps[i].TargetsHit.Add(inObj);
        }
    }
    /// <summary>
    /// Checks all of the attacker's sweeps that use this weapon, while the instance overload below
    /// checks only this sweep.
    /// </summary>
    public static bool TargetAlreadyHit(Target_Object inAttacker, World_Object inObj, Weapon_Stats inWeapon)
    {
        return TargetAlreadyHit(inAttacker, inObj.myTransform, inWeapon);
    }
    public static bool TargetAlreadyHit(Target_Object inAttacker, Transform inObj, Weapon_Stats inWeapon)
    {
        for (int i = 0; i < inAttacker.mySweeps.Count; i++)
        {
            if(inWeapon == inAttacker.mySweeps[i].myWeapon && inAttacker.mySweeps[i].TargetsHit.Contains(inObj))
                return true;
        }
        return false;
    }
    public bool TargetAlreadyHit(Target_Object inTarget)
    {
        return TargetsHit.Contains(inTarget.myTransform);
    }
}
