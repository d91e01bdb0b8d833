/*
 * A mech-arm enemy built on the tentacle automaton that can start hidden and untargetable, then
 * wake up and later tear itself down. Init makes it intangible and excludes it from attacks while
 * Aware is 0, and WakeUpActions undoes that, switches animation layer 1 from "Off" to "On", enters
 * Stun and swaps the Wakeup_Off and Wakeup_On objects. KillMe shakes the camera, moves the death
 * effects into the room's debris, turns off a linked toggle, then despawns.
 */
using System.Collections.Generic;
using UnityEngine;

public class Automaton_MechArm : Automaton_Tentacle {
	
	[Space(20f)]
	[Header("	-----MECH ARM-----")]
    public List<GameObject> DeathEffects = new List<GameObject>();
    public List<Target_Object> WakeupAllies = new List<Target_Object>();
    public bool StartIntangibleIfUnaware;
    public Rigidbody WakeupSignDrop;
    public List<GameObject> Wakeup_Off = new List<GameObject>();
    public List<GameObject> Wakeup_On = new List<GameObject>();

    public Toggleable_Main LinkedDeathToggle;



   

    public override void Init(Room_Main inRoom) {
        base.Init(inRoom);

        if (StartIntangibleIfUnaware) {
            if (Aware == 0) {
                MakeIntangible();
                this.ConsiderForAttack = false;
            }
        }
        // Layer 1 is set to "Off" whether or not the arm started intangible.
        myAnimator.SetLayerAnimation("Off",1);
    }

    public override bool RidingPlatform() {
        return true;
    }

    public override float ReturnFacingSpinSpeed() {
        // Outside melee the turn speed shrinks with scale, so a MyScale of 2 gives 4; in melee it
        // is fixed at 1.
        if (myState != StateList.Melee) {
            return 8f/MyScale;
        }

        return 1f;
    }

    public override void TookAHit(float inDmg, Target_Object inAttacker, DamageType inType, DamageSource inSource, bool hitWeakSpot) {
        base.TookAHit(inDmg, inAttacker, inType, inSource, hitWeakSpot);

        if (myState == StateList.Base) {
            // The flicker only plays while the arm is in its Base state.
            myAnimator.SetLayerAnimation("Flicker",1);
        }
    }
	
	 public void WakeUpActions() {
        if (WakeupSignDrop) {
            WakeupSignDrop.constraints = RigidbodyConstraints.None;
            // VelocityChange ignores mass, so the sign gets exactly 3 up and 2 along negative
            // world forward.
            WakeupSignDrop.AddForce(Vector3.up *3 + Vector3.forward * -2, ForceMode.VelocityChange);
            WakeupSignDrop.AddTorque(new Vector3(1,5,-5), ForceMode.VelocityChange);
        }

        myAnimator.SetLayerAnimationFade("Emote" + PriteVan.randNum(1, 3).ToString(),0f);
        myAnimator.SetLayerAnimation("On",1);

        SetState(StateList.Stun);

    if (StartIntangibleIfUnaware) {
        EndIntangible();
        ConsiderForAttack = true;
    }

        for (int i = 0; i < Wakeup_Off.Count; i++) {
            Wakeup_Off[i].SetActive(false);
        }

        for (int i = 0; i < Wakeup_On.Count; i++) {
            Wakeup_On[i].SetActive(true);
        }
    }

   
    public override void KillMe(Target_Object inKiller, KillSource inSource) {
        base.KillMe(inKiller, inSource);

        Cam_Main.CamShake(60f,myTransform.position);
        
        for (int i = 0; i < DeathEffects.Count; i++) {
            DeathEffects[i].SetActive(true);
            // The effects are reparented before DeSpawn so they stay under the room's debris
            // rather than this object.
            DeathEffects[i].transform.SetParent(myRoom.allDebris);
        }


        if (LinkedDeathToggle) {
            LinkedDeathToggle.SetState(false);
        }

        DeSpawn();
    }

}
