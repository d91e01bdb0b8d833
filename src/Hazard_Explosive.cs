/*
 * Turns a destructible object into a bomb that detonates after a delay. Damage that drops health
 * to zero, or an impact fast enough, condemns it: warning objects switch on, linked colliders are
 * condemned, and it either explodes at once or counts down in scaled frames. The Update delegate
 * switches from an idle method to a countdown method. The countdown warns nearby dodgers 40 frames
 * early, then calls DestroyMe, which spawns the area explosion and effect before the base
 * destruction. An explosion striking it after its health is gone pulls the detonation earlier, so
 * nearby bombs chain.
 */
using UnityEngine;
using System.Collections.Generic;

public class Hazard_Explosive : Destructible_Object
{
    public StatCard_Explosion myExplosion;
    public GameObject SplodeEffect;
    /// <summary>
    /// A value of -1 means not condemned yet. Contact and OnCollisionEnter check it so the
    /// countdown starts only once.
    /// </summary>
    private float myFrame_BlowUpOn = -1;
    public float FramesBeforeSplode;
    public Transform SplodeFromPoint;
    [Tooltip("Sheriff Bossfight: Ignore that he's invincible so we can drop crap on em?")]
    public bool ignoreInvincible;
    [Tooltip("How fast must the impact be before I explode?")]
    public float VelocityExplosion = 9999f;
    [Tooltip("What turns ON (particles, etc) when I am about to splode?")]
    public List<GameObject> BoutToExplodeObjects = new List<GameObject>();
    public bool flashOnTrigger = true;

    DestructibleUpdate myUpdate;

    delegate void DestructibleUpdate();

    protected override void Init()
    {
        base.Init();
        if (!SplodeFromPoint)
            SplodeFromPoint = myTransform;
    }


    void Awake()
    {
        // Set in Awake so Update has a delegate to call before any condemnation.
        myUpdate = Update_None;
    }

    void Update()
    {
        myUpdate();
    }


    void Update_None()
    {

    }

    bool warnedDodge = false;
    void Update_Condemned()
    {
        // Sends the group dodge warning once, 40 scaled frames before detonation, over a radius 3
        // units wider than the blast. Returning here skips the detonation check for that frame.
        if (!warnedDodge && PriteVan.ScaledTimerFrameReached(myFrame_BlowUpOn - 40))
        {
            Hazard_DodgeAI.HandleGroupDodgePoint(SplodeFromPoint.position, myRoom, myExplosion.Range + 3, true);
            warnedDodge = true;
            return;
        }
        if (PriteVan.ScaledTimerFrameReached(myFrame_BlowUpOn))
        {
            DestroyMe();
            // Returns to idle so DestroyMe is not requested again every frame.
            myUpdate = Update_None;
        }
    }

    public override bool Contact(HitData inHitData)
    {
        base.Contact(inHitData);

        if (Health <= 0)
        {
            if (myFrame_BlowUpOn == -1)
                CondemnMe();

            // Min keeps whichever time is sooner. For example, a detonation set for frame 300, hit
            // by an explosion at frame 250 that rolls 15, moves to frame 265. The dodge warning is
            // sent now because the shortened fuse may skip the 40-frame early warning.
            if (inHitData.myDamageSource == DamageSource.Explosion)
            {
                Hazard_DodgeAI.HandleGroupDodgePoint(SplodeFromPoint.position, myRoom, myExplosion.Range + 3, true);
                warnedDodge = true;
                myFrame_BlowUpOn = Mathf.Min(myFrame_BlowUpOn, Game_Manager.timeInSceneScaled + PriteVan.randNum(10, 20));
            }
        }
        return true;
    }

    protected override void CheckFlashHit()
    {
        // Only an object with health left shows the hit flash. A dead one shows the white condemn
        // flash instead, if flashOnTrigger is set.
        if (Health > 0)
            base.CheckFlashHit();
    }


    void OnCollisionEnter(Collision inCollision)
    {
        if (myFrame_BlowUpOn == -1)
        {
            if (inCollision.relativeVelocity.sqrMagnitude >= (VelocityExplosion * VelocityExplosion))
            {
                CondemnMe();
            }
        }
    }


    public void CondemnMe()
    {
        for (int i = 0; i < BoutToExplodeObjects.Count; i++)
        {
            BoutToExplodeObjects[i].SetActive(true);
        }

        // Drains the list from the front, marking each linked collider as condemned, so the list
        // is empty afterwards.
        while (myLinkedColliders.Count > 0)
        {
            myLinkedColliders[0].amCondemned = true;
            myLinkedColliders.RemoveAt(0);
        }

        // A delay of zero or less detonates immediately and leaves myFrame_BlowUpOn at -1.
        if (FramesBeforeSplode <= 0)
        {
            DestroyMe();
        }
        else
        {
            if (flashOnTrigger)
                FlashColor(Color.white, 6, 3);

            myFrame_BlowUpOn = Game_Manager.timeInSceneScaled + FramesBeforeSplode;
            myUpdate = Update_Condemned;
        }
    }



    public override void DestroyMe()
    {
        // This guard means the explosion and effect spawn only once, even if several paths reach
        // this method.
        if (amDestroyed)
            return;

        if (myExplosion)
            Bullet_Main.CreateAOE(SplodeFromPoint.position, Vector3.up, myExplosion, myRoom, null, ignoreInvincible);
        if (SplodeEffect)
            Instantiate(SplodeEffect, myTransform.position, myTransform.rotation, myRoom.allDebris);

        base.DestroyMe();
    }

}
