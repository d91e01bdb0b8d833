/*
 * Runs a short-lived summoned automaton. Init gives it a Controller_Coinholder, spawns the summon
 * effect and keeps it stunned until SummonDone returns it to Base. Each frame it pushes its tail
 * rigidbodies toward a drifting random goal, and after 1500 scaled frames it unsummons itself.
 * Killing it drops a powerup token and spawns death effects before it despawns.
 */
using System.Collections.Generic;
using UnityEngine;

public class Automaton_Coinholder : Automaton_Base
{
    [SerializeField, Header("\t-----COINHOLDER-----"), Space(20)]
    public GameObject SummonEffect;
    public List<GameObject> DeathSplode;
    public FMODUnity.StudioEventEmitter_Belvelia HummAudio;
    public List<Rigidbody> TailBase;
    Vector3 tailMove;
    Vector3 tailGoal;

    public override void Init(Room_Main inRoom)
    {
        base.Init(inRoom);
        type_Coinholder = this;

        myController = Controller_Base.NewController<Controller_Coinholder>();
        myController.SetConnection(this);

        myAnimator.NoHeadLookAtTarget = true;
        myAnimator.SetFacingSpeed(.75f);

        Instantiate(SummonEffect, Position, Quaternion.LookRotation(Vector3.up), myTransform.parent);

        myState = StateList.Stun;
    }
    void SummonDone()
    {
        myState = StateList.Base;
    }
    public void Unsummonme()
    {
        myState = StateList.Stun;
        // Colliders are turned off and it is made intangible so nothing can hit it while the
        // Despawn animation plays.
        foreach (PartLogger p in myHitableParts)
        {
            p.myCollider.enabled = false;
        }
        MakeIntangible();

        Instantiate(SummonEffect, Position, Quaternion.LookRotation(Vector3.up), myTransform.parent);
        amUnsummoning = true;
        myAnimator.myAnim.Play("Despawn");
    }

    bool amUnsummoning = false;
    protected override void UpdateFunction()
    {
        base.UpdateFunction();

        // A new random tail goal is chosen only once tailMove has reached the current one, moving
        // at 0.05 per scaled frame.
        if (tailMove == tailGoal) { tailGoal = (PriteVan.randVect() / 2 - myTransform.forward + Vector3.up).normalized; }
        tailMove = Vector3.MoveTowards(tailMove, tailGoal, .05f * Game_Manager.timeScaled);

        for (int i = 0; i < TailBase.Count; i++)
        {
            // The divisor Mathf.Lerp(i + 1, 1, .75) equals 1 + 0.25·i, so the push shrinks down
            // the tail (1 for i = 0, 1.5 for i = 2) and grows with mass squared.
            TailBase[i].velocity += tailMove * 2 / Mathf.Lerp(i + 1, 1.00f, .75f) * (TailBase[i].mass * TailBase[i].mass);
        }

        // amUnsummoning prevents a second unsummon, and disabling the component stops later Update
        // calls.
        if (!amUnsummoning && PriteVan.ScaledTimerFrameReached(myFrame_Born, 1500)) { Unsummonme(); enabled = false; }
    }

    public override void KillMe(Target_Object inKiller, KillSource inSource)
    {
        // The token is spawned before base.KillMe runs.
        Item_Powerup_Token toke = Item_Powerup_Token.GeneratePowerup(Position, Quaternion.LookRotation(Vector3.up, myTransform.forward), myRoom);
        // The upward speed scales with the token's drag; for example, drag 2 gives 6 units upward.
        toke.myRigidbody.velocity = toke.myRigidbody.drag * Vector3.up * 3;

        base.KillMe(inKiller, inSource);
        for (int i = 0; i < DeathSplode.Count; i++)
        {
            Instantiate(DeathSplode[i], myAnimator.ReturnDeathEffectPoint().position, Quaternion.LookRotation(Vector3.up), myRoom.allDebris);
        }

        DeSpawn();
    }
    public override void TookAHit(float inDmg, Target_Object inAttacker, DamageType inType, DamageSource inSource, bool hitWeakSpot)
    {
        base.TookAHit(inDmg, inAttacker, inType, inSource, hitWeakSpot);

        StopMoving();
    }
}
