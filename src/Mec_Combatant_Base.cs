/*
 * Runs on entry to each animator state and keeps the combatant's game state in step with the
 * animator. A Base-tagged state ends any action still running. A grapple-tagged state ragdolls the
 * character unless it is in a synced grapple that has a target. During melee, entering a different
 * state restarts the attack.
 */
using UnityEngine;

public class Mec_Combatant_Base : Mec_Target_Default
{
    protected Combatant_Base myCombatant;
    private bool haveCombatant;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!haveCombatant)
        {
            haveCombatant = true;
            myCombatant = animator.GetComponent<Combatant_Base>();
        }
        if (stateInfo.IsTag("Base"))
        {
            if (myCombatant.myState != StateList.Base)
            {
                myCombatant.EndAction();
            }
        }
        else if (stateInfo.IsTag("grapple"))
        {
            if (myCombatant.myState != StateList.Grapple || !myCombatant.amSynched || myCombatant.grappleCurrent == null)
            {
                myCombatant.ApplyRagdoll();
            }
        }
        // The hash is stored on every entry. Re-entering the same state leaves it unchanged, so
        // the melee attack is not restarted.
        if (myCombatant.myState == StateList.Melee && myCombatant.prevMecanimStateHash != stateInfo.fullPathHash)
        {
            Combat_Manager.ResetMeleeAttack(myCombatant);
            Combat_Manager.BeginAttackAnimation(myCombatant);
        }
        myCombatant.prevMecanimStateHash = stateInfo.fullPathHash;
    }
}
