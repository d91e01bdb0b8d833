/*
 * Provides a stationary, invincible target that AI attackers can claim and hit with relentless
 * melee. It registers itself with its parent room and counts as dead whenever it is inactive in
 * the hierarchy. Disabling it clears its attackers, it is never a valid sniper target, and its
 * scale is the mean of local x and z.
 */
using UnityEngine;
using System.Collections.Generic;

public class Automaton_Empty : Target_Object
{
	public List<Transform> AttackFrom = new List<Transform>();
    public bool AttackersCanForgetMe = true;

    Health_Manager.CorpusBlock[] myCorpusTrack;
    
    void Start()
    {
        Init_TargetObject();

        myType_Empty = this;

        AI_TargetClaimer.ApplyTargetClaimer(this);
        myTargetClaimer.RelentlessMelee = true;



        GetComponentInParent<Room_Main>().GiveToRoom(this, false);

        myAnimator = GetComponent<AnimController_Base>();
        
        seenByCamera = actNormalWhileOffCamera = true;

        // A one-element array is exposed through MyCorpusTrack.
        myCorpusTrack = new Health_Manager.CorpusBlock[1];

        MakeInvincible();

        PostInit_TargetObject();

        myController.myOwner = this;

        ConsiderForAttack = true;
    }

    //Has to be bool because interface has to set it, even though we aren't looking to let it
    public override bool HaveRunKillMe
    {
        get
        {
            return AmDead();
        }
        set
        {

        }
    }

    public override bool AmDead()
    {
        return (!gameObject.activeInHierarchy);
    }

    public override Health_Manager.CorpusBlock[] MyCorpusTrack
    {
        get
        {
            return myCorpusTrack;
        }
    }

    void OnDisable()
    {
        AI_TargetClaimer.ClearMyAttackers(this);
    }

    public override bool AmValidSniperTarget()
    {
        return false;
    }

    public override bool AttackerCanForgetMe(bool attackerWasAttacked)
    {
        // Attackers may drop this target once it is inactive, or when forgetting is allowed and
        // the attacker was itself attacked.
        return !gameObject.activeSelf || ((AttackersCanForgetMe) && attackerWasAttacked);
    }

    public override float MyScale
    {
        get
        {
            return (myTransform.localScale.x + myTransform.localScale.z) / 2;
        }
    }
}
