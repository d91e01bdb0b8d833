/*
 * Three animator hooks drive a crusher hazard. The lowering state checks the smash zone for a
 * large, living combatant and, if it finds one, seats that character in the smasher's vehicle and
 * narrates a warning. The resist state raises the pillars flag, shakes the camera and switches the
 * SmasherAlarms toggles on until the state exits. The slam state kills every combatant in the
 * zone.
 */
using UnityEngine;
using System.Collections.Generic;

public class Mec_Toggle_CrusherLowering : StateMachineBehaviour
{
    private Toggleable_Unique_Smasher mySmasher;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!mySmasher)
        {
            mySmasher = animator.GetComponent<Toggleable_Unique_Smasher>();
        }
        List<Combatant_Base> charsInMe = mySmasher.mySmashZone.ReturnObjectsInMeByType<Combatant_Base>();
        // Takes the first entry that still exists, is scaled above 2 and is alive, and a null list
        // gives no pick. For example, with scales 1.5 and 2.5 in the zone, only the 2.5 one
        // qualifies.
        Combatant_Base diggedCharacter = charsInMe != null ? charsInMe.Find(o => o && o.MyScale > 2f && !o.AmDead()) : null;
        if (diggedCharacter != null)
        {
            mySmasher.SetState(2);
            // The seat goes three quarters of the way from the vehicle to the character, so a
            // vehicle at x=0 and a character at x=4 put it at x=3. It also takes the character's
            // facing before the handoff.
            mySmasher.mySmashVehicle.SitPoint.position = Vector3.Lerp(mySmasher.mySmashVehicle.myTransform.position, diggedCharacter.myTransform.position, 0.75f);
            mySmasher.mySmashVehicle.SitPoint.rotation = diggedCharacter.myTransform.rotation;
            mySmasher.mySmashVehicle.GiveCharacterToMe(diggedCharacter);
            UI_Narration.NarrateLine(mySmasher.WarningChatter.OrOverride(), "SAFETY-BOT", "## <i><b>WARNING!</b></i> <color=white>OBSTRUCTION IN COMPRESSOR AREA! SAFETY ARMS DEPLOYED</color> ##", VoiceTypes.Angry, false);
        }
    }
}

public class Mec_Toggle_CrusherResist : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetBool("pillarsActive", true);
        Cam_Main.CamShake(50f, animator.transform.position);
        // The lookup is repeated on exit rather than cached, so toggles tagged with this serial
        // are found afresh each time.
        var myPresses = Event_Manager.ReturnObjectsBySerialAndType<Toggleable_Main>("SmasherAlarms");
        foreach (Toggleable_Main togMain in myPresses)
        {
            togMain.SetState(true);
        }
    }
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetBool("pillarsActive", false);
        var myPresses = Event_Manager.ReturnObjectsBySerialAndType<Toggleable_Main>("SmasherAlarms");
        foreach (Toggleable_Main togMain in myPresses)
        {
            togMain.SetState(false);
        }
    }
}

public class Mec_Toggle_CrusherSLAM : StateMachineBehaviour
{
    private Toggleable_Unique_Smasher mySmasher;
    
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (!mySmasher)
        {
            mySmasher = animator.GetComponent<Toggleable_Unique_Smasher>();
        }
        List<Combatant_Base> charsInMe = mySmasher.mySmashZone.ReturnObjectsInMeByType<Combatant_Base>();
        foreach (Combatant_Base myChar in charsInMe)
        {
            myChar.KillMe(KillSource.Hazard);
        }
    }
}
