/*
 * Runs a laser hazard whose beam grows and shrinks with its enabled state, damages characters it
 * touches, and redraws its line and impact particles. Update_Toggle eases maxSizeMod toward 1 or
 * 0, shows or hides the line past a 10% threshold, then calls FindWallContact. FindWallContact
 * casts with the delegate chosen in Init, applies hits, and finishes with SetLine.
 */
using UnityEngine;
using static PriteVan;

public class Hazard_LaserBeam : Hazard_Toggleable
{
    [Space(10f)]
    [Header("__LASER VARS__")]
    public bool CosmeticLaserOnly;
    public LineRenderer LaserLine;
    private Transform laserTransform;
    public ParticleSystem LaserImpact;
    private Transform particleTransform;
    public float MaxRange = 100f;
    public float Damage;
    [Range(0,1f)]
    public float Piercing;
    public float Knockback;
    public DamageType DamageType;
    public float LaserWidth;
    [Range(0f, 1f)]
    public float LaserRecallSpeed = 0.08f;
    
    private Vector3 myStartForward_Local;
    public float RandomOffset;
    public bool NoRandomYAxis;

    private Vector3 myAimAt;
    /// <summary>
    /// Beam extent factor eased between 0 and 1; it scales both the cast distance and the drawn
    /// length, and no contact is checked below 0.1.
    /// </summary>
    private float maxSizeMod;

    [FMODUnity.EventRef]
    public string HitSound;
    public GameObject HitEffect;

    private Vector3 lastWallHit;
    private RaycastHit[] allHits;
    private RaycastHit thisHit;
    private PartLogger hitPart;

    protected override void Init()
    {
        base.Init();

        myStartForward_Local = myTransform.InverseTransformDirection(transform.forward);

        // A positive LaserWidth switches to a sphere cast of that radius, so a wide beam can
        // strike things a thin ray would pass beside.
        LaserPhysicsCheck = DetectContact_Line;
        if (LaserWidth > 0)
        {
            LaserPhysicsCheck = DetectContact_Sphere;
        }

        laserTransform = LaserLine.transform;
        particleTransform = LaserImpact.transform;
        SetState(AutomatorEnabled);
    }
    protected override void Update_Toggle()
    {
        base.Update_Toggle();

        amUp = AutomatorEnabled && (!OnlyRunDuringWaves || !Wave_Manager.NoWavesActive());
        // With LaserRecallSpeed 0.08 and timeScaled 1, rising from 0 gives 0.08 then about 0.154,
        // so the line appears on the second update.
        maxSizeMod = Mathf.Lerp(maxSizeMod, amUp ? 1 : 0, LaserRecallSpeed * Game_Manager.timeScaled);

        if (LaserLine.enabled != amUp && amUp == maxSizeMod > 0.1f) //Boiled down so that it remains off until the laser rises at least 10%, and remains on until it drops again.
        {
            LaserImpact.gameObject.SetActive(amUp);
            LaserLine.enabled = amUp;
        }

        FindWallContact();
    }

    public override void SetAutomation(BoolOps inBool)
    {
        base.SetAutomation(inBool);
        if (AutomatorEnabled)
        {
            SetState(true);
        }
    }
    private void OnDisable()
    {
    }
    private void OnEnable()
    {
        ResetAim();
    }

    private void ResetAim()
    {
        Vector3 offset = randVect(RandomOffset);
        if (NoRandomYAxis)
        {
            offset.y = 0;
        }
        
        // The stored direction is weighted by 10 before the random offset is added, so the offset
        // tilts the aim rather than replacing it.
        myTransform.forward = myTransform.TransformDirection(myStartForward_Local) * 10 + offset;
        FindWallContact();
    }

    public void FindWallContact()
    {
        if (maxSizeMod >= 0.1f && LaserPhysicsCheck())
        {
            // The endpoint is pulled back 0.1 units toward the emitter so the line end and
            // particles sit just off the struck surface.
            lastWallHit = thisHit.point - myTransform.forward * 0.1f;

            if (!CosmeticLaserOnly)
            {
                if (thisHit.collider.tag == "CharacterPart")
                {
                    hitPart = thisHit.collider.GetComponent<PartLogger>();
                    // Skips parts with no character type, owners already ragdolled, and characters
                    // still in their entrance; this runs on every contact check, so HitPart can be
                    // called again on later updates while these hold.
                    if (hitPart.myType_Char && !hitPart.myOwner.amRagdoll && !hitPart.myType_Char.myChar.currentEntrance)
                    {
                        if (Combat_CharacterHit.HitPart(hitPart, new HitData().SetValues(Damage, Piercing, DamageType, DamageSource.Hazard, myTransform.forward, -1, thisHit.point, -myTransform.forward, Factions.None, null, null)))
                        {
                            Audio_Manager.PlaySound(HitSound, thisHit.point);
                            if (HitEffect)
                            {
                                Instantiate(HitEffect, lastWallHit, myTransform.rotation);
                            }
                            // Velocity is read before AttemptRagdoll, and knockback pushes against
                            // that motion plus one unit up rather than along the beam; a still
                            // body gets only the upward push.
                            Vector3 previousVel = hitPart.myOwner.myRigidbody.velocity;
                            if (hitPart.myType_Char)
                            {
                                hitPart.myType_Char.myChar.AttemptRagdoll();
                                if (hitPart.myType_Char.myChar.amRagdoll)
                                {
                                    hitPart.myType_Char.myChar.myAnimator.ApplyRagdollVelocity(-previousVel.normalized * Knockback + Vector3.up);
                                    hitPart.myType_Char.myChar.myAnimator.ApplyRagdollSpin(Knockback);
                                }
                            }
                        }
                    }
                }
            }            
        }
        else
        {
            // With no contact, or below 0.1, the beam simply ends at MaxRange scaled by
            // maxSizeMod, e.g. 100 × 0.5 = 50 units out.
            lastWallHit = laserTransform.position + (laserTransform.forward * MaxRange * maxSizeMod);
        }
        SetLine();
    }

    delegate bool LaserCheck();
    LaserCheck LaserPhysicsCheck;

    bool DetectContact_Line()
    {
        return Physics.Raycast(laserTransform.position, myTransform.forward, out thisHit, MaxRange * maxSizeMod, (int)Cam_Main.bulletPathLayer);
    }
    bool DetectContact_Sphere()
    {
        return Physics.SphereCast(laserTransform.position, LaserWidth, myTransform.forward, out thisHit, MaxRange * maxSizeMod, (int)Cam_Main.bulletPathLayer);
    }

    public void SetLine()
    {
        // Divides the world distance by lossyScale.z to express it in the line transform's units:
        // a 20-unit gap with Z scale 2 gives 10.
        LaserLine.SetPosition(1, Vector3.forward * (laserTransform.position - lastWallHit).magnitude / laserTransform.lossyScale.z);
        particleTransform.position = lastWallHit;
        particleTransform.forward = -laserTransform.forward;

    }
}
