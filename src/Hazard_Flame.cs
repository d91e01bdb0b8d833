/*
 * Cycles a flame hazard between on and off using scaled-frame timers, stepped through
 * Update_Toggle. While off, it pulses a warning particle and sound a set number of times before
 * flipping on, and each flip restarts the timer and warning count. Waves, room focus and the
 * automator flag can pause the cycle. A pause resets the timer startDelay frames ahead, so the
 * cycle restarts late. Animation events switch the fire particle and the avoid area.
 */
using UnityEngine;
using FMODUnity;

public class Hazard_Flame : Hazard_Toggleable
{
    public bool DisableAutomatorAfterBurst;

    [Space(10)]
    public ParticleSystem warningParticle;
    public ParticleSystem activeParticle;

    public GameObject AvoidArea;

    [EventRef]
    public string warningSound;

    public float timeOn = 180;
    public float timeOff = 180;
    public float warnings = 2;
    public float warningTime = 30;

    public float startDelay = 60;

    [Space(10)]
    float myFrame_LastChange = -1;
    int warningsFired;

    void ResetLastChange()
    {
        myFrame_LastChange = Game_Manager.timeInSceneScaled + startDelay;
    }


    void Awake()
    {
        if (warningParticle)
            warningParticle.gameObject.SetActive(false);
        if (activeParticle)
            activeParticle.gameObject.SetActive(false);

        Init();
        PulseWarning(false);
        ResetLastChange();

        if (StartUp)
            AnimEvent_EnableFire();
    }

    public override void SetAutomation(PriteVan.BoolOps inBool)
    {
        base.SetAutomation(inBool);
        ResetLastChange();
    }

    protected override void Update_Toggle()
    {
        base.Update_Toggle();

        // The cycle pauses in three cases: waves are required but none are running, the room is
        // not in focus, or automation is off while the flame is down. The timer and warnings reset
        // so the cycle restarts cleanly. A wave-only flame that is up is forced off.
        if ((OnlyRunDuringWaves && Wave_Manager.NoWavesActive())
            || (!RunWhenRoomNotFocus && myRoom != Cam_Main.currentRoom)
            || (!AutomatorEnabled && !amUp))
        {
            warningsFired = 0;
            ResetLastChange();
            if (OnlyRunDuringWaves && amUp)
                SetState(false);
            return;
        }

        float myTimeRef = amUp ? timeOn : timeOff;

        if (PriteVan.ScaledTimerFrameReached(myFrame_LastChange, myTimeRef))
        {
            // While up, a timeOn of -1 or less never switches the flame off. While down, this
            // check always passes.
            if (myTimeRef > -1 || !amUp)
            {
                if (!amUp && warningsFired <= warnings && warnings > 0)
                {
                    // Counts frames past timeOff in steps of warningTime. With 2 warnings every 30
                    // frames, warnings fire at 0 and 30 frames past timeOff. The third step at 60
                    // fires nothing but pushes warningsFired past warnings, so the next frame
                    // takes the else branch and lights the fire.
                    if (warningsFired <= Mathf.FloorToInt((Game_Manager.timeInSceneScaled - myFrame_LastChange - timeOff) / warningTime))
                    {
                        warningsFired++;
                        if (warningsFired <= warnings)
                        {
                            PulseWarning(true);
                            Audio_Manager.PlaySound(warningSound, myTransform.position, 1, myRoom);
                        }
                    }
                }
                else
                {
                    myFrame_LastChange = Game_Manager.timeInSceneScaled;
                    SetState(!amUp);
                    // This is cleared after every flip, so once the flame is back down the pause
                    // check above holds it, giving a single on-off burst.
                    if (DisableAutomatorAfterBurst)
                        AutomatorEnabled = false;
                    warningsFired = 0;
                }
            }
        }
    }

    public void AnimEvent_EnableFire()
    {
        if (!activeParticle)
            return;

        activeParticle.gameObject.SetActive(true);
        activeParticle.Play(true);

        if (AvoidArea)
            AvoidArea.SetActive(true);
    }

    public void AnimEvent_DisableFire()
    {
        if (!activeParticle)
            return;

        // The object is activated even when stopping, so Stop runs on an active particle system.
        activeParticle.gameObject.SetActive(true);
        activeParticle.Stop(true);

        if (AvoidArea)
            AvoidArea.SetActive(false);
    }

    public void PulseWarning(bool inActive)
    {
        if (!warningParticle)
            return;

        // The avoid area follows the warning as well as the fire. Because of the early return
        // above, this only happens when a warning particle exists.
        if (AvoidArea)
            AvoidArea.SetActive(inActive);

        warningParticle.gameObject.SetActive(true);

        if (inActive)
            warningParticle.Play(true);
        else
            warningParticle.Stop(true);
    }
}
