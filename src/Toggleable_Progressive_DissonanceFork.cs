/*
 * Runs a multi-phase scripted machine built on Toggleable_Progressive. Phase methods called from
 * outside play or crossfade animator states and choose which per-frame routine runs after the base
 * toggle update. Only the first Gestalt phase installs one: it counts plugged outlets and flips a
 * powered flag at two or more, crossfading to Fire or Shake. FireLaser hits the first Gestalt when
 * it lines up on x, otherwise makes the third Gestalt react, and otherwise narrates a targeting
 * error and unplugs every outlet. Sounds come from SoundEvents by index and play 30 units below
 * the machine.
 */
using UnityEngine;

// A toggleable that progresses through 3 phases. Each phase has 2-3 sub stages. The progress is analagoues with the items in the scene.
// 1st item becomes machine, 2nd and 3rd jumpstart machine, etc all crossfading between each other. No save stuff, just phase progress

public class Toggleable_Progressive_DissonanceFork : Toggleable_Progressive
{
    public Automaton_GestaltFinal   LinkedGestalt; // reference to Gestalt
    public Automaton_GestaltFinal3  LinkedGestalt3; // reference to Gestalt
    public Char_Background          LinkedJeb; // reference to jeb
    /// <summary>
    /// Outlets whose plugs power the machine in the first phase; a missed shot unplugs all of them.
    /// </summary>
    public Interactive_PowerOutlet[] AllOutlets; // For checking plugin
    public Item_DataAssigner_Special_PowerCord[] MyPlugSpawns; // DropPlugs
    public StatCard_Chatter         SystemVoice; // Who is speaking when failure occurs
    public Cutscene.Cutscene_Instance FirstFireCutscene; // Cutscene to run on first laser fire
    public ParticleSystem           BlastEffect; // Effect associated with badly firing laser
    /// <summary>
    /// Index 0 plays on activation, 1 on power-up, 2 on a laser hit, and 3 on power loss, a miss
    /// and DisableLaser, so at least four entries are read.
    /// </summary>
    [FMODUnity.EventRef]
    public string[]                 SoundEvents;

    private bool amPowered;

    void Start()
    {
    }

    private delegate void Update_Phases();
    /// <summary>
    /// Starts as the empty routine, so nothing runs per frame until Phase_Gestalt1 installs its
    /// check.
    /// </summary>
    private Update_Phases UpdatePhase = Update_None;

    // Send custom updates to forkie
    protected override void Update_Toggle()
    {
        base.Update_Toggle();
        UpdatePhase();
    }

    static void Update_None()
    { }

    void Update_Gestalt1()
    {
        // Check for power applied
        int outletsOn = 0;
        for (int i = 0; i < AllOutlets.Length; i++)
        {
            if (AllOutlets[i].AmPlugged())
                outletsOn++;
        }

        // Acts only when the wanted state differs from amPowered. Dropping from two plugged
        // outlets to one turns power off once, not every frame.
        if ((outletsOn >= 2) != amPowered)
        {
            amPowered = !amPowered;
            if (amPowered)
            {
                myAnimator.CrossFade("Fire", 0.01F);
                Audio_Manager.PlaySound(SoundEvents[1], myTransform.position + Vector3.down * 30, 2);
            }
            else
            {
                myAnimator.CrossFade("Shake", 0.01F);
                DisableLaser();
                Audio_Manager.PlaySound(SoundEvents[3], myTransform.position + Vector3.down * 30, 2);
            }
        }
    }

    public override void SetState(bool inActive)
    {
        base.SetState(inActive);
        if (inActive)
        {
            Audio_Manager.PlaySound(SoundEvents[0], myTransform.position + Vector3.down * 30, 2);
        }
    }

    public void Phase_Gestalt1()
    {
        // Start play anim
        myAnimator.Play("Start");
        UpdatePhase = Update_Gestalt1;
        Debug.Log("-------------------- FORK: PHASE GESTALT1");
    }

    public void Phase_Gestalt2()
    {
        // Clears any pending TriggerMe before jumping back to Start.
        myAnimator.ResetTrigger("TriggerMe");
        myAnimator.Play("Start");
        // Later phases clear the routine, which stops the outlet power checks.
        UpdatePhase = Update_None;
        Debug.Log("-------------------- FORK: PHASE GESTALT2");
    }

    public void Phase_Gestalt2_b()
    {
        myAnimator.Play("Gestalt2");
        UpdatePhase = Update_None;
        Debug.Log("-------------------- FORK: PHASE GESTALT2b");
    }

    public void Phase_Phobos()
    {
        myAnimator.Play("Start");
        UpdatePhase = Update_None;
        Debug.Log("-------------------- FORK: PHASE Phobos");
    }

    public void Phase_Gestalt3()
    {
        myAnimator.CrossFade("Gestalt3", 0.01F);
        UpdatePhase = Update_None;
        Debug.Log("-------------------- FORK: PHASE GESTALT3");
    }

    public void DropPlugs()
    {
        // Calls DropPlug on each spawn, then switches on the toggles owning the first two outlets;
        // this needs at least two outlets.
        for (int i = 0; i < MyPlugSpawns.Length; i++)
        {
            MyPlugSpawns[i].DropPlug();
        }
        
        AllOutlets[0].GetComponentInParent<Toggleable_Main>().SetState(PriteVan.BoolOps.True);
        AllOutlets[1].GetComponentInParent<Toggleable_Main>().SetState(PriteVan.BoolOps.True);
    }

    public void FireLaser()
    {
        // Alignment is checked on world x only, exclusive on both sides. With the fork at x 50, a
        // Gestalt at 59 is hit but one at 60 is not.
        if (LinkedGestalt && LinkedGestalt.isActiveAndEnabled && LinkedGestalt.myTransform.position.x < myTransform.position.x + 10 && LinkedGestalt.myTransform.position.x > myTransform.position.x - 10)
        {
            LinkedGestalt.LaserHit();
            if (FirstFireCutscene)
            {
                // Nulls the reference after enabling, so the cutscene starts only on the first
                // hit.
                FirstFireCutscene.enabled = true;
                FirstFireCutscene.gameObject.SetActive(true);
                FirstFireCutscene = null;
            }
            Audio_Manager.PlaySound(SoundEvents[2], myTransform.position + Vector3.down * 30, 2);
        }
        else if (LinkedGestalt3 && LinkedGestalt3.isActiveAndEnabled)
        {
            // The third Gestalt reacts with no position check.
            LinkedGestalt3.PainReact();
        }
        else
        {
            // A miss narrates an error as the system voice and disconnects every outlet.
            UI_Narration.NarrateLine(SystemVoice.OrOverride(), "TARGETING SYSTEM", "** <i>ERROR!!</i>  UPLINK WITH TARGET FAILED *", VoiceTypes.Angry, true);
            for (int i = 0; i < AllOutlets.Length; i++)
            {
                AllOutlets[i].DisconnectPlug();
            }
            Audio_Manager.PlaySound(SoundEvents[3], myTransform.position + Vector3.down * 30, 2);
        }
    }

    public void DisableLaser()
    {
        Audio_Manager.PlaySound(SoundEvents[3], myTransform.position + Vector3.down * 30, 2);
    }
}
