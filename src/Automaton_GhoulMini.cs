/*
 * Defines a small ghoul enemy that fires volleys at the foes in its room and bursts into a gory
 * explosion on death. Init pairs it with a Controller_GhoulMini and adds the room's sniper nodes
 * to its phase points. RangedEvent takes a snapshot of the room's foes when an "aut" event starts,
 * and FireRound then cycles through that snapshot one round at a time. KillMe warns nearby dodging
 * units before the base kill runs, and HeadSplode plays the effects, deals the DeathSplode area
 * damage and calls DeSpawn.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Automaton_GhoulMini : Automaton_Ghoul
{
	// // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // //
	// VARIABLES
	public GameObject FullBodyDeathReplacement;
	/// <summary>
	/// Stats for the death blast; its Range also sizes the dodge warning in KillMe, which spreads 4
	/// units wider.
	/// </summary>
	public StatCard_Explosion DeathSplode;
	// // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // //
	public override void Init(Room_Main inRoom)
	{
		base.Init(inRoom);
		// The controller is created after base.Init, and SetConnection hands it this unit so its
		// phase logic starts in Start.
		myController = Controller_Base.NewController<Controller_GhoulMini>();
		myController.SetConnection(this);
		myAnimator.myAnim.SetTrigger("AdvanceFast");
		// Sniper nodes become candidate perches, and the controller picks an active one at random.
		PhasePoints1.AddRange(myRoom.mySniperNodes);
		// Appends a random number in brackets so the log lines from FindATarget can tell instances
		// apart.
		name += " [" + PriteVan.randNum(10000, 99999) + "]";
	}
	// // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // //
	protected override void UpdateFunction()
	{
		base.UpdateFunction();
	}
	// // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // //
	private List<Target_Object> myHeatseekTargets = new List<Target_Object>();
	// // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // //
	public override void HeadSplode()
	{
		CancelFlash();
		SplodeEffects();
		// The blast is created before DeSpawn, while the body aim point still sits where the ghoul
		// died, because DeSpawn lifts the object 200 units.
		Bullet_Main.CreateAOE(ReturnAimPoint_Default().position, Vector3.up, DeathSplode, myRoom, this, false, true);
		DeSpawn();
	}
	// // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // //
	void SplodeEffects()
	{
		Audio_Manager.PlaySound("/Combat/Bloody/Dismember", 2f);
		Audio_Manager.PlaySound("/Combat/Executions/ExectionGore", 1f);
		Audio_Manager.PlaySound("/Combat/Explosions/Small Blast", 1f);

		// Throws the head's first bashing gore toward the head's left side, the opposite of its
		// right vector.
		Gore_PartChunks.GenerateGore(myBodyPartsBySlot[ModelParts.Head].myGore_Bashing[0], this, ModelParts.Head, -ReturnAimPoint_Head().right, 30, 1f, 1f);
		// Body and stuff: Large
		Wounds_System.GenerateGibs(ReturnAimPoint_Default().position, Vector3.up * 2f, 50f, true, this, false, 50, 5f);
		Wounds_System.GenerateGibs(ReturnAimPoint_Head().position, -ReturnAimPoint_Default().right + Vector3.up, 100f, true, this, false, 50, 25f);
		Wounds_System.GenerateGibs(ReturnAimPoint_Default().position + ReturnAimPoint_Default().right * 0.5f, ReturnAimPoint_Default().right + Vector3.up, 150f, true, this, false, 4, 0.5f);
		Wounds_System.ApplyBloodSprays(this, ReturnPartByType_REDUNDANT(ModelParts.Head), 50, ReturnAimPoint_Head().position + ReturnAimPoint_Head().right, -myTransform.forward, ReturnAimPoint_Head().forward, DamageType.Explosive, true, true);
		Wounds_System.ApplyBloodSprays(this, ReturnPartByType_REDUNDANT(ModelParts.Body), 50, ReturnAimPoint_Default().position + ReturnAimPoint_Default().right, Vector3.up, ReturnAimPoint_Default().forward, DamageType.Explosive, true, true);
		Wounds_System.ApplyBloodSpraySpurt(ReturnAimPoint_Default(), ReturnAimPoint_Default().position, - ReturnAimPoint_Default().right, 50, MyBlood, 360, myRoom, MyBloodSpray);
		Instantiate(FullBodyDeathReplacement, ReturnAimPoint_Default().position, new Quaternion(), myTransform.parent);
	}
	public override void DeSpawn()
	{
		// Old Hes
		Destroy(myAnimator.myArmature.gameObject);
		Destroy(myBodyPartsBySlot[ModelParts.Head].gameObject);
		// Moves the remains 200 units up, away from where the body stood, while Unity's deferred
		// Destroy calls wait for the end of the frame.
		transform.position += Vector3.up * 200;
		// old self
		myRigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousSpeculative;
		// Kinematic, with collision detection off and asleep, so the body neither falls nor
		// touches anything for the rest of the frame.
		myRigidbody.isKinematic = true;
		myRigidbody.detectCollisions = false;
		myRigidbody.useGravity = true;
		myRigidbody.Sleep();
		this.enabled = false;
		// Unity defers Destroy to the end of the frame, so myCollider can still be disabled on the
		// next lines.
		Destroy(myCollider);
		gameObject.layer = 0;
		myCollider.enabled = false;
		myAnimator.myAnim.enabled = false;
		myAnimator.myAnim.runtimeAnimatorController = null;
		Destroy(myAnimator.myAnim);
		Destroy(myAnimator);
		// A missing or already destroyed claimer tests false here, so Destroy is only called on a
		// live one.
		if (myTargetClaimer)
		{
			Destroy(myTargetClaimer);
		}
		// Destroy(this) is deferred too, so leaving the room and the unregister calls below still
		// run on this instance.
		Destroy(this);
		if (myRoom)
		{
			myRoom.LeaveRoom(this);
		}
		myCollider.enabled = false;
		UnRegisterFromEventAreas();
		DeselectObject();
		RemoveSerialNumber();
		RemoveQuestIcon();
	}
	// // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // //
	public override void KillMe(Target_Object inKiller, KillSource inSource)
	{
		// Gives the room a group dodge point at this position before the base kill, e.g. a Range
		// of 6 yields a radius of 10.
		Hazard_DodgeAI.HandleGroupDodgePoint(myTransform.position, myRoom, DeathSplode.Range + 4, true);
		Combat_Manager.DangerAttackFlash(this);
		base.KillMe(inKiller, inSource);
	}
	// // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // //
	protected override void MoveMe(Vector3 inDir)
	{
		// Keeps the current vertical velocity and adds a slice of gravity each call: with gravity
		// -9.81 and timeScaled 1, a unit at rest gets y = -0.245.
		inDir.y = myRigidbody.velocity.y + Physics.gravity.y * 0.025f * Game_Manager.timeScaled;
		base.MoveMe(inDir);
	}
	// // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // //
	public override void RangedEvent(string inCat)
	{
		// Lowercasing makes the prefix and "end" checks case-insensitive.
		inCat = inCat.ToLower();
		// "AutoFire" refreshes the list, but "AutoFireEnd" does not. inCat needs at least three
		// characters, or Substring throws.
		if (inCat.Substring(0, 3) == "aut" && !inCat.Contains("end"))
		{
			// The snapshot is taken when the volley starts, so foes that arrive later are left out
			// until the next such event.
			myHeatseekTargets = Combat_Manager.ReturnAllTargetsInRoom(this, Combat_Manager.TargetType.Foe);
		}
		base.RangedEvent(inCat);
	}
	// // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // // //
	public override void FireRound(Weapon_Simulated inWeapon)
	{
		Target_Object myHeatseekTarget = null;
		// With an empty list the target stays null, and the round goes up and forward.
		if (myHeatseekTargets.Count > 0)
		{
			myHeatseekTarget = myHeatseekTargets[0];
			// Rotates the list round-robin: [A, B, C] fires at A and becomes [B, C, A], so
			// successive rounds spread across the foes.
			myHeatseekTargets.Add(myHeatseekTargets[0]);
			myHeatseekTargets.RemoveAt(0);
		}
		// Adds unit up to the unit direction toward the target, which tilts the shot upward, and
		// fires from the first ranged point.
		inWeapon.FireRound(true, myHeatseekTarget, Vector3.up + (myHeatseekTarget ? (myHeatseekTarget.myTransform.position - myTransform.position).normalized : myTransform.forward), inWeapon.RangedPoints[0].position);
	}
}
