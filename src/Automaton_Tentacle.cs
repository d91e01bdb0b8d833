/*
 * Runs a tentacle enemy's own body: Init builds its Controller_Tentacle, moves UnparentBase out
 * from under this transform, plays "Start" on the optional life/death animator and picks a random
 * idle pose and drift. Each update drifts that pose, sometimes emotes while alert, and once dead
 * waits 180 scaled frames before destroying the life/death animator's object and despawning. Hits
 * wake it into combat and may set the attacker as its kill target. KillMe plays "End" on the same
 * animator before the later cleanup removes it.
 */
using UnityEngine;

public class Automaton_Tentacle : Automaton_Base {

    [Header("\t-----TENTACLE-----")]
    public Transform UnparentBase;
    public Animator LifeDeathPlay;
    /// <summary>
    /// Current "IdleBlend" animator value, wrapped back into the 0–1 range in UpdateFunction.
    /// </summary>
    protected float idleBlend;
    /// <summary>
    /// Drift added per scaled step: randNum(1,10)/10000 gives a size of 0.0001 to 0.001, with a
    /// random sign.
    /// </summary>
    protected float idleBlendAmount;
    
    
    public override void Init(Room_Main inRoom)
    {
        base.Init(inRoom);
        myController = Controller_Base.NewController<Controller_Tentacle>();
        myController.SetConnection(this);
        myAnimator.SetFacingGoal(myTransform.forward);
        // Gives UnparentBase the same parent as this transform. Unity's SetParent keeps its world
        // position by default.
        UnparentBase.SetParent(myTransform.parent);
        if (LifeDeathPlay)
        {
            LifeDeathPlay.Play("Start");
        }
        // Starts each instance at its own random point in the idle blend, from 0 to 1.
        idleBlend = PriteVan.randNum(0f, 100f) / 100f;
        idleBlendAmount = PriteVan.randNum(1f, 10f)/10000f * (PriteVan.RandomChance(0.5f) ? -1 : 1);
        myAnimator.myAnim.SetFloat("IdleBlend", idleBlend);
        Controller_Base.SetAlertStatus(myController, Aware);
        myAnimator.myUp = myTransform.up;
    }

    protected override void UpdateFunction()
    {
        base.UpdateFunction();
        // Example: a blend of 0.9998 plus a drift of 0.0005 at timeScaled 1 gives 1.0003, which
        // wraps to 0.0003.
        idleBlend += idleBlendAmount * Game_Manager.timeScaled;
        if (idleBlend > 1)
        {
            idleBlend -= 1;
        }
        if (idleBlend < 0)
        {
            idleBlend += 1f;
        }
        myAnimator.myAnim.SetFloat("IdleBlend", idleBlend);
        if (myController.myAlertStatus != AI_Wakeup.AlertStatus.Unaware && myState == StateList.Base)
        {
            // About a 0.1% chance per scaled step, and only while alert and in Base state, to play
            // one of the numbered emotes.
            if (PriteVan.RandomChance(0.001f * Game_Manager.timeScaled))
            {
                PlayEmote("Emote" + PriteVan.randNum(1, 3), 0.3f);
            }
        }
        // 3 * 60 scaled frames after death, the life/death animator's object is destroyed and the
        // tentacle despawns.
        if (myState == StateList.Dead && PriteVan.ScaledTimerFrameReached(myFrame_Died, 3 * 60))
        {
            if (LifeDeathPlay)
            {
                GameObject.Destroy(LifeDeathPlay.gameObject);
            }
            DeSpawn();
        }
    }


    public override float ReturnFacingSpinSpeed()
    {
        // It turns slowly during melee. Otherwise the turn speed shrinks with size, for example 15
        // / 2 = 7.5 at scale 2.
        return (myState == StateList.Melee) ? 1.5f : 15f/MyScale;
    }


    public override void RegulateLookPoint()
    {
        if (myController.myAlertStatus == AI_Wakeup.AlertStatus.Unaware)
        {
            // While unaware it looks 100 units straight ahead instead of at a target.
            lookPoint = myTransform.position + myTransform.forward * 100;
        } else
        {
            base.RegulateLookPoint();
        }
    }
    

    public override void TookAHit(float inDmg, Target_Object inAttacker, DamageType inType, DamageSource inSource, bool hitWeakSpot)
    {
        base.TookAHit(inDmg, inAttacker, inType, inSource, hitWeakSpot);
        // Any hit wakes an unaware tentacle straight into combat.
        if (myController.myAlertStatus == AI_Wakeup.AlertStatus.Unaware)
        {
            Controller_Base.SetAlertStatus(myController, AI_Wakeup.AlertStatus.Combat);
        }
        // The attacker becomes the kill target only if it is within hand-to-hand range, the
        // faction check allows attacking it, and there is no current target or that target is
        // dead.
        if (inAttacker != null && Combat_Manager.ReturnInRange_H2H(this, inAttacker))
        {
            if (myController.myKillTarget == null || !Combat_Manager.ReturnInRange_H2H(this, inAttacker) || myController.myKillTarget.AmDead())
            {
                if (Combat_Manager.FactionIsAttackable(this, inAttacker))
                {
                    AI_Manager.SetKillTarget(myController, inAttacker);
                }
            }
        }
        // The pain emote plays only from Base state.
        if (myState == StateList.Base)
        {
            PlayEmote("Pain", true);
        }
    }

    public override void KillMe(Target_Object inKiller, KillSource inSource = KillSource.NONE)
    {
        base.KillMe(inKiller, inSource);
        if (LifeDeathPlay)
        {
            LifeDeathPlay.Play("End");
        }
    }


    public override void EndAction()
    {
        base.EndAction();
        // Sets a new random idle pose on the animator as each action ends.
        myAnimator.myAnim.SetFloat("IdleBlend", PriteVan.randNum(0f, 100f) / 100f);
    }
}
