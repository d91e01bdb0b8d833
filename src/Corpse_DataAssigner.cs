/*
 * Spawns a character through the base assigner and turns it straight into a static corpse. Its
 * parts are made intangible and it is killed quietly. It is then placed at the assigner's
 * transform, optionally shoved, wounded and given a blood splat, and finally deactivated.
 */
using UnityEngine;
using SubClass;

public class Corpse_DataAssigner : Char_DataAssigner {

	[Space(10)]
	[Header("      CORPSE TRAITS")]

	[Range(0,100)]
	public float BodyDamage = 20;
	public Vector3 LocalShoveDir = Vector3.zero;
	public bool bloodOnFloor = true;

	public override void SpawnCharacter(string inDebug)
	{
		base.SpawnCharacter(inDebug); // Setups Character and PartLogger info.
		//? POST Setup Command
		BloodPoolChecker blood = null;
        foreach (PartLogger part in myCreatedChar.GetComponentsInChildren<PartLogger>()) {
			part.Vitality = PartLogger.PartVitality.Intangible;
		}
		myCreatedChar.GiveDeathFlag(DeathFlags.PermaQuiet);
		myCreatedChar.KillMe();
		myCreatedChar.amIncapacitated = false;
		// Passing the assigner's right as the up vector points the body's up axis along it, while
		// the body faces the assigner's forward.
		myCreatedChar.myAnimator.ReturnParentPoint().rotation = Quaternion.LookRotation(transform.forward,transform.right);
		myCreatedChar.myAnimator.ReturnParentPoint().position = transform.position;
		if (!LocalShoveDir.Equals(Vector3.zero)) { // If LocalShoveDir is set...
			myCreatedChar.myAnimator.ApplyRagdollVelocity(myCreatedChar.myTransform.TransformDirection(LocalShoveDir),false,true);
		}
		//? POST Setup Logic
		if (BodyDamage > 0) { Wounds_System.ApplyRandomStarterWounds(myCreatedChar,BodyDamage,DamageType.Slashing,true); }
		blood = myCreatedChar.GetComponent<BloodPoolChecker>();
		if (blood) {
			if (bloodOnFloor) {
				blood.CreateMySplat(1f);
			}
			else {
				Destroy(blood);
			}
		}
		myCreatedChar.DeactivateMe();
	}

	public override void SnapToFloor() {
		// Left empty so the corpse stays where the assigner put it.
		;
	}
}
