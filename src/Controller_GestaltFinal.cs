/*
 * Picks the Gestalt boss's moves each tick from a three-phase state machine. While the boss is in
 * Base state, the Combat phase rolls whether to act, then starts either a walk or, after enough
 * time since the last decision, a fingers, stomp or slap animation. Every chosen animation puts
 * the boss into Stun, so no new choice is made until it returns to Base. Start and FingerDefend
 * both give way to Combat once the boss is back in Base.
 */
using static PriteVan;
using UnityEngine;
using System.Collections.Generic;
public class Controller_GestaltFinal : Controller_Automaton
{
    public enum GestaltPhases
    {
        Start,
        Combat,
        FingerDefend,
    }
    /// <summary>
    /// Kept between ticks; it flips only once the boss is more than 10 units past the centre.
    /// </summary>
    private string walkDir = "R";
    /// <summary>
    /// Scaled time of the last fingers attack; after 600 scaled frames, fingers is forced.
    /// </summary>
    private float frame_LastFingers;
    private string[] JebSummonLines = { "These armaments should hold us over!", "Arm yourselves!", "I have requisitioned weapons!" };
    public override void Init()
    {
        base.Init();
    }
    public override void SetConnection(Automaton_Base inAutomaton)
    {
        base.SetConnection(inAutomaton);
        SetPhase(GestaltPhases.Start);
    }
    protected override void RunPhasesAdvancement()
    {
        if (IsPhase(GestaltPhases.Start))
        {
            if (myOwner.myState == StateList.Base)
            {
                SetPhase(GestaltPhases.Combat);
            }
        }
        else if (IsPhase(GestaltPhases.FingerDefend))
        {
            if (myOwner.myState == StateList.Base)
            {
                SetPhase(GestaltPhases.Combat);
            }
        }
    }
    public override void RunController()
    {
        base.RunController();
        if (CheckCancelRunControls())
        {
            return;
        }
        // Locker refills are checked on slow pulses during finger defense, before the Base check,
        // so they also run while the boss is stunned.
        if (IsPhase(GestaltPhases.FingerDefend) && IsPulseTimeSlow())
        {
            (myOwner as Automaton_GestaltFinal).CheckRespawnJebWeapons();
        }
        if (myAutomaton.myState != StateList.Base)
        {
            return;
        }
        RunPhasesAdvancement();
        if (IsPhase(GestaltPhases.Combat))
        {
            // The chance scales inversely with time scale: 0.05 / 1.001 is about 0.05 at normal
            // speed, and about 0.1 at half speed.
            if (RandomChance(0.05f / (0.001f + Game_Manager.timeScaled)))
            {
                if (myOwner.myTransform.position.x > (myOwner as Automaton_GestaltFinal).PhasePoints1[1].myPosition.x + 10f)
                {
                    walkDir = "L";
                }
                else if (myOwner.myTransform.position.x < (myOwner as Automaton_GestaltFinal).PhasePoints1[1].myPosition.x - 10f)
                {
                    walkDir = "R";
                }
                string animVal;
                // Attacks need 200 scaled frames since the last decision, after which the chance
                // is elapsed frames / 600, for example 0.5 at 300.
                if (ScaledTimerFrameReached(myFrame_LastDecision, 200) && RandomChance(ScaledTimeSinceFrame(myFrame_LastDecision) / 600))
                {
                    // Fingers needs at least one lost corpus, then either a 40% roll or 600 scaled
                    // frames since the last fingers attack.
                    if (myAdvancement >= 1 && (RandomChance(0.4f) || ScaledTimerFrameReached(frame_LastFingers, 10 * 60)))
                    {
                        animVal = "Fingers.FingerL" ;
                        myOwner.myAnimator.myAnim.SetTrigger("FingersDoneEventually");
                        frame_LastFingers = Game_Manager.timeInSceneScaled;
                    }
                    else
                    {
                        if (RandomChance(0.5f))
                        {
                            animVal = "Stomp";
                        }
                        else
                        {
                            animVal = "Slap";
                        }
                        // Side suffix: L if a random living player within 100 units is at lower x
                        // than the boss, otherwise R. With no such player, the side toward the
                        // centre is used.
                        List<Target_Object> sideCheck = Combat_Manager.ReturnAllTargetsInRange(myOwner, 100f, Combat_Manager.TargetType.Foe).FindAll(delegate (Target_Object o) { return !o.AmDead() && o.amPlayer; });
                        if(sideCheck.Count > 0)
                        {
                            animVal += PriteVan.RandomElement(sideCheck).myPosition.x < myOwner.myPosition.x ? "L" : "R";
                        }
                        else
                        {
                            animVal += myOwner.myTransform.position.x > myOwner.myType_Auto.PhasePoints1[1].myPosition.x ? "L" : "R";
                        }
                    }
                    myFrame_LastDecision = Game_Manager.timeInSceneScaled;
                }
                else
                {
                    animVal = "Walk" + walkDir;
                    (myOwner as Automaton_GestaltFinal).CheckRespawnJebWeapons();
                }
                myOwner.myAnimator.SetLayerAnimationFade(animVal, 0, 0.1f);
                // Stun blocks further choices until the animation returns the boss to Base.
                myOwner.SetState(StateList.Stun);
            }
        }
    }
}
